/*
 * Dialog whose grid is sized by the order rather than the dimension: each valid change of the
 * order box rebuilds one labelled column of two boxes for each of 0 to order-1. GetMatrix returns
 * order rows of two integers read from those boxes. The dimension box is only parsed. OK and
 * Cancel set DialogResult.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
namespace Fentero.Dialogs
{
	class MorrisConstructionControl:Form
	{
		Panel pan;
		Panel pan2;
		TextBox DimControl;
		TextBox OrderControl;
		int dim;
		int order;
		/// <summary>
		/// DimControl is filled before OrderControl, and only the second assignment builds the grid
		/// through tbx_TextChanged.
		/// </summary>
		public MorrisConstructionControl(int dim,int order)
		{
			Text="MorrisConrtructionControl";
			Bounds=new Rectangle(0,0,500,500);
			Label lbl=new Label();
			lbl.Bounds=new Rectangle(20,20,40,20);
			lbl.Text="Dim:";
			lbl.TextAlign=ContentAlignment.MiddleRight;
			TextBox tbx=new TextBox();
			tbx.Bounds=new Rectangle(60,20,40,20);
			tbx.TextChanged+=new EventHandler(tbx_TextChanged);
			DimControl=tbx;
			Controls.Add(lbl);
			Controls.Add(tbx);
			lbl=new Label();
			lbl.Bounds=new Rectangle(120,20,40,20);
			lbl.Text="Order:";
			lbl.TextAlign=ContentAlignment.MiddleRight;
			tbx=new TextBox();
			tbx.Bounds=new Rectangle(160,20,40,20);
			tbx.TextChanged+=new EventHandler(tbx_TextChanged);
			OrderControl=tbx;
			Controls.Add(lbl);
			Controls.Add(tbx);
			pan=new Panel();
			pan.AutoScroll=true;
			pan.Bounds=new System.Drawing.Rectangle(20, 50, Width-40,200);
			Controls.Add(pan);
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
			// Enter and Escape map to OK and Cancel; but_Click compares sender with these
			// properties.
			AcceptButton=btn;
			btn=new Button();
			btn.Text="Cancel";
			btn.Bounds=new System.Drawing.Rectangle(220,400,100,30);
			btn.Click+=new EventHandler(but_Click);
			Controls.Add(btn);
			CancelButton=btn;
			DimControl.Text=dim.ToString();
			OrderControl.Text=order.ToString();
		}
		/// <summary>
		/// Reads the grid the order handler builds: order columns of two boxes, column i from
		/// boxes i*2 and i*2+1. False when a box holds no number.
		/// </summary>
		public bool GetMatrix(out int dim, out int order ,out int[][] matrix)
		{
			// The dimension text is parsed only for the out value; the size of the returned matrix
			// comes from the order.
			if((int.TryParse(DimControl.Text,out dim)
			&& int.TryParse(OrderControl.Text,out order)))
			{
				matrix=new int [order][];
				bool allNumbers=true;
				for(int i=0;i<order;i++)
				{
					matrix[i]=new int[2];
					for(int j=0;j<2;j++)
					{
						allNumbers&=int.TryParse(pan2.Controls[i*2+j].Text,out matrix[i][j]);
					}
				}
				return allNumbers;
			}
			dim=order=0;
			matrix=null;
			return false;
		}
		void but_Click(object sender,System.EventArgs e)
		{
			if(sender==AcceptButton)
			{
				DialogResult=System.Windows.Forms.DialogResult.OK;
				return;
			}
			else if(sender==CancelButton)
			{
				DialogResult=System.Windows.Forms.DialogResult.Cancel;
				return;
			}
			switch(((Button)sender).Text)
			{
				case "Check":
					MessageBox.Show("Check not implemented");
					break;
			}
		}
		void tbx_TextChanged(object sender,System.EventArgs e)
		{
			if(sender==OrderControl)
			{
				if(int.TryParse(((TextBox)sender).Text,out order))
				{
					pan.Controls.Clear();
					int x=20;
					int y=0;
					// One "M NN" label per column, 60 pixels apart like the boxes below; order 3
					// gives M 00, M 01, M 02.
					for(int i=0;i<order;i++)
					{
						Label lbl=new Label();
						lbl.Text="M "+i.ToString("D2");
						lbl.Bounds=new Rectangle(x,y,50,20);
						x+=60;
						pan.Controls.Add(lbl);
					}
					if(pan2==null)
					{
						pan2=new Panel();
					}
					else
					{
						pan2.Controls.Clear();
					}
					pan2.Width=pan.Width;
					pan2.Height=pan.Height-30;
					pan2.AutoScroll=true;
					x=20;
					// The grid height is fixed at two boxes per column, and the dim field is
					// overwritten with 2 without touching DimControl's text.
					dim=2;
					for(int i=0;i<order;i++)
					{
						y=0;
						for(int j=0;j<dim;j++)
						{
							TextBox tbx=new TextBox();
							tbx.Bounds=new Rectangle(x,y,50,20);
							y+=30;
							pan2.Controls.Add(tbx);
						}
						x+=60;
					}
					pan2.Dock=DockStyle.Bottom;
					pan.Controls.Add(pan2);
					return;
				}
				else
				{
					MessageBox.Show("order wrong");
					return;
				}
			}
			else if(sender==DimControl)
			{
				// Only the field is set and the grid is not rebuilt; an empty box also shows
				// "dimension wrong".
				if(!int.TryParse(((TextBox)sender).Text,out dim))
				{
					MessageBox.Show("dimension wrong");
				}
			}
		}
	}
}
