/*
 * Builds a form with a production text box, an editable dimension combo box offering 2 and 3,
 * order and power text boxes, and four buttons that all share one click handler. Values are parsed
 * only when OK is pressed, then copied into the public fields before DialogResult is set, which
 * closes the form when it was shown with ShowDialog. Callers should read Dim, Order, Power and
 * production after an OK result; production stays null until then.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
namespace Fentero.Dialogs
{
	/// <summary>
	/// Collects a production string together with the dimension (2 or 3), the order and the power.
	/// The public fields start at 2, 3 and 1 and are only overwritten on OK.
	/// </summary>
	class SpreadsheetProductionControl:Form
	{
		TextBox ProdControl;
		public int Dim;
		public int Order;
		public int Power;
		ComboBox dims;
		TextBox order;
		TextBox power;
		public string production;
		public SpreadsheetProductionControl()
		{
			Dim=2;
			Order=3;
			Power=1;
			Text="SpreadsheetProductionControl ";
			Bounds=new Rectangle(0,0,500,500);
			Label lbl=new Label();
			lbl.Bounds=new Rectangle(20,20,100,20);
			lbl.Text="Production:";
			lbl.TextAlign=ContentAlignment.MiddleRight;
			TextBox tbx=new TextBox();
			tbx.Bounds=new Rectangle(120,20,100,20);
			ProdControl=tbx;
			Controls.Add(lbl);
			Controls.Add(tbx);
			Label dimLabel=new Label();
			dimLabel.Text="dim:";
			Label orderLabel=new Label();
			orderLabel.Text="order:";
			Label powerLabel=new Label();
			powerLabel.Text="power:";
			dimLabel.Bounds=new Rectangle(20,50,100,20);
			orderLabel.Bounds=new Rectangle(20,80,100,20);
			powerLabel.Bounds=new Rectangle(20,110,100,20);
			Controls.Add(dimLabel);
			Controls.Add(orderLabel);
			Controls.Add(powerLabel);
			dims=new ComboBox();
			dims.Items.Add("2");
			dims.Items.Add("3");
			// Selecting index 0 makes dims.Text "2", so the combo box starts in step with the Dim
			// default.
			dims.SelectedIndex=0;
			dims.Bounds=new Rectangle(120,50,80,20);
			order=new TextBox();
			// The order box is seeded from the Order field (3), while power gets the literal "1"
			// to match Power.
			order.Text=Order.ToString();
			order.Bounds=new Rectangle(120,80,80,20);
			power=new TextBox();
			power.Text="1";
			power.Bounds=new Rectangle(120,110,80,20);
			Controls.Add(dims);
			Controls.Add(order);
			Controls.Add(power);
			Button btn=new Button();
			btn.Text="Check";
			btn.Bounds=new System.Drawing.Rectangle(20,400,100,30);
			btn.Click+=new EventHandler(but_Click);
			Controls.Add(btn);
			btn=new Button();
			btn.Text="OK";
			btn.Bounds=new System.Drawing.Rectangle(120,400,100,30);
			btn.Click+=new EventHandler(but_Click);
			Controls.Add(btn);
			// With AcceptButton and CancelButton set, Enter and Escape click these two buttons,
			// and the handler recognises them by reference rather than by caption.
			AcceptButton=btn;
			btn=new Button();
			btn.Text="Cancel";
			btn.Bounds=new System.Drawing.Rectangle(220,400,100,30);
			btn.Click+=new EventHandler(but_Click);
			Controls.Add(btn);
			CancelButton=btn;
			btn=new Button();
			btn.Text="Help";
			btn.Bounds=new System.Drawing.Rectangle(320,400,100,30);
			btn.Click+=new EventHandler(but_Click);
			Controls.Add(btn);
		}
		/// <summary>
		/// On non-numeric dim, order or power text OK says so and the dialog stays open with the
		/// fields unchanged.
		/// </summary>
		void but_Click(object sender,System.EventArgs e)
		{
			if(sender==AcceptButton)
			{
				// The non-short-circuit | runs all three TryParse calls even when an earlier one
				// fails, so d, o and p are each assigned before they are used below.
				if(!int.TryParse(dims.Text,out int d) | !int.TryParse(order.Text,out int o) | !int.TryParse(power.Text,out int p))
				{
					MessageBox.Show("dim, order or power wrong");
					return;
				}
				Dim=d;
				Order=o;
				Power=p;
				// Leading and trailing spaces are removed before the text is stored.
				production=ProdControl.Text.Trim();
				DialogResult=System.Windows.Forms.DialogResult.OK;
				return;
			}
			else if(sender==CancelButton)
			{
				// Cancel leaves Dim, Order, Power and production as they were before the dialog
				// opened.
				DialogResult=System.Windows.Forms.DialogResult.Cancel;
				return;
			}
			// Help and Check share this handler and are told apart by their caption text.
			switch(((Control)sender).Text)
			{
				case "Check":
					MessageBox.Show("not yet implemented");
					break;
				case "Help":
					// The help text is built line by line with CRLF endings and shown in one
					// message box.
					string str="An (currently) empty spreadsheet is generated for either square or cube\r\n";
					str+="All sums are in working condition, for a cube 8 sumsquares list supplement\r\n";
					str+="the sums listed alongside the listed cube layers, aside from the pilar sumsquare\r\n";
					str+="axial, monagonal, component permutations are implemented as well as panrelocation\r\n";
					str+="and digit changing using parameterfields provided\r\n";
					str+="same spreadsheet holding the given square or cube are obtained using right button\r\n";
					str+="on \"display\" tab page given selected square or cube\r\n";
					MessageBox.Show(str);
					break;
			}
		}
	}
}
