/*
 * A form that collects a dimension, an order, a name and an instruction in four text boxes and
 * returns them as two integers and one combined string. The dimension and order live in static
 * fields, so each new dialog opens with the values from the last successful GetInstruction call,
 * or 2 and 3 before any. The OK and Cancel buttons set DialogResult, and the caller then reads the
 * values through GetInstruction.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Fentero;
namespace Fentero.Dialogs{
	class NamedProductionControl : Form{
		#region Fields
		/// <summary>
		/// Shared by every instance of the form and rewritten only when GetInstruction succeeds.
		/// </summary>
		private static int Dim = 2;
		private static int Order  = 3;
		private TextBox DimControl;
		private TextBox OrderControl;
		private TextBox NamControl;
		private TextBox InstrControl;
		#endregion
		public NamedProductionControl()
		{
			int dm = Dim;
			int ord = Order;
			
			this.Text = "NamedProductionControl";
			this.Bounds = new Rectangle(0,0,500,500);
			
			Label lb = new Label();
			lb.Bounds = new Rectangle(20,20,40,20);
			lb.Text = "Dim:";
			lb.TextAlign = ContentAlignment.MiddleRight;
			TextBox tbx = new TextBox();
			tbx.Bounds = new Rectangle(60,20,40,20);
			tbx.TextChanged += new EventHandler(tbx_TextChanged);
			DimControl = tbx;
			this.Controls.Add(lb);
			this.Controls.Add(tbx);
			
			lb = new Label();
			lb.Bounds = new Rectangle(120,20,40,20);
			lb.Text = "Order:";
			lb.TextAlign = ContentAlignment.MiddleRight;
			tbx = new TextBox();
			tbx.Bounds = new Rectangle(160,20,40,20);
			tbx.TextChanged += new EventHandler(tbx_TextChanged);
			OrderControl = tbx;
			this.Controls.Add(lb);
			this.Controls.Add(tbx);
			
			lb = new Label();
			lb.Bounds = new Rectangle(20,60,80,20);
			lb.Text = "Name:";
			lb.TextAlign = ContentAlignment.MiddleRight;
			tbx = new TextBox();
			tbx.Bounds = new Rectangle(100,60,200,20);
			tbx.TextChanged += new EventHandler(tbx_TextChanged);
			tbx.Text = "Normal";
			NamControl = tbx;
			this.Controls.Add(lb);
			this.Controls.Add(tbx);
			
			lb = new Label();
			lb.Bounds = new Rectangle(20,90,80,20);
			lb.Text = "Instruction:";
			lb.TextAlign = ContentAlignment.MiddleRight;
			tbx = new TextBox();
			tbx.Bounds = new Rectangle(100,90,200,20);
			tbx.TextChanged += new EventHandler(tbx_TextChanged);
			tbx.Text = "N_2*N_2";
			InstrControl = tbx;
			this.Controls.Add(lb);
			this.Controls.Add(tbx);
			
			
			
			Button but = new Button();
			but.Text = "Check";
			but.Bounds = new Rectangle(20,400,100,30);
			but.Click += new EventHandler(but_Click);
			this.Controls.Add(but);
			
			
			but = new Button();
			but.Text = "OK";
			but.Bounds = new Rectangle(120,400,100,30);
			but.Click += new EventHandler(but_Click);
			this.Controls.Add(but);
			// As the AcceptButton, OK is clicked by pressing Enter, and but_Click recognises it by
			// comparing the sender with this property.
			AcceptButton = but;
			
			but = new Button();
			but.Text = "Cancel";
			but.Bounds = new Rectangle(220,400,100,30);
			but.Click += new EventHandler(but_Click);
			this.Controls.Add(but);
			// Escape clicks Cancel, which but_Click also identifies through this property.
			CancelButton = but;
			this.DimControl.Text = dm.ToString();
			this.OrderControl.Text = ord.ToString();
		}
		public bool GetInstruction(out int dim,out int order,out string instruction)
		{
			// False on empty or non-numeric text; the statics are updated only if both parse.
			if(!int.TryParse(DimControl.Text,out dim) | !int.TryParse(OrderControl.Text,out order))
			{
				// Both TryParse calls have already run, because | does not short-circuit, so dim
				// and order are assigned as out parameters even when the first parse fails.
				instruction = null;
				return false;
			}
			Dim = dim;
			Order = order;
			// With the default text this gives "Normal: N_2*N_2".
			instruction = NamControl.Text+": "+ InstrControl.Text;
			return true;
		}
		void tbx_TextChanged(object sender,EventArgs e)
		{
		}
		void but_Click(object sender,EventArgs e)
		{
			// Setting DialogResult closes a form opened with ShowDialog, and that call returns the
			// value.
			if(sender == AcceptButton)
			{
				DialogResult = DialogResult.OK;
				return;
			}
			if(sender == CancelButton)
			{
				DialogResult = DialogResult.Cancel;
				return;
			}
			switch(((Button)sender).Text){
				case "Check": 
					break;
				default:break;
			}
		}
	}
}
