/*
 * Dialog that collects a dimension, an order and a grid of dim+1 columns with dim boxes each, and
 * whose GetMatrix hands the grid back transposed as dim rows of dim+1 values, the last column
 * labelled "add". Changing the dimension rebuilds the labels and boxes, while the order is only
 * parsed. OK and Cancel set DialogResult.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
namespace Fentero.Dialogs
{
	class LatinPrescriptionControl:Form
	{
		Panel pan;
		Panel pan2;
		TextBox DimControl;
		TextBox OrderControl;
		int dim;
		int order;
		/// <summary>
		/// The Text assignments at the end fire tbx_TextChanged, so pan has to exist before them;
		/// the grid for dim is built before the form is shown.
		/// </summary>
		public LatinPrescriptionControl(int dim,int order)
		{
			Text="LatinPrescriptionControl";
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
			tbx =new TextBox();
			tbx.Bounds=new Rectangle(160,20,40,20);
			tbx.TextChanged+=new EventHandler(tbx_TextChanged);
			OrderControl=tbx;
			Controls.Add (lbl);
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
			// OK answers Enter and Cancel answers Escape; but_Click recognises both by reference.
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
		/// Transposes the grid: pan2 column j holds dim boxes, so box j*dim+i goes to matrix[i][j].
		/// With dim 2, matrix[1][2] comes from box 5. False when a box holds no number.
		/// </summary>
		public bool GetMatrix(out int dim, out int order ,out int[][] matrix)
		{
			if((int.TryParse(DimControl.Text,out dim)
			&& int.TryParse(OrderControl.Text,out order)))
			{
				matrix=new int [dim][];
				bool allNumbers=true;
				for(int i=0;i<dim;i++)
				{
					matrix[i]=new int[dim+1];
					for(int j=0;j<=dim;j++)
					{
						allNumbers&=int.TryParse(pan2.Controls[j*dim+i].Text,out matrix[i][j]);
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
			if(sender==DimControl)
			{
				// There is no empty-text check here, so clearing the box shows "dimension wrong"
				// and keeps the old grid.
				if(int.TryParse(((TextBox)sender).Text,out dim))
				{
					pan.Controls.Clear();
					int x=20;
					int y=0;
					// dim+1 labels, "M 00" up to "M dim-1" and then "add", one over each box
					// column; dim 3 gives M 00, M 01, M 02, add.
					for(int i=0;i<dim+1;i++)
					{
						Label lbl=new Label();
						lbl.Text=i==dim? "add" : "M "+i.ToString("D2");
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
					// Boxes go in column by column, dim per column, so Controls index j*dim+i is
					// row i of column j, the index GetMatrix reads.
					for(int i=0;i<dim+1;i++)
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
					MessageBox.Show("dimension wrong");
					return;
				}
			}
			else if(sender==OrderControl)
			{
				// The order is only stored; an empty box also shows "order wrong".
				if(!int.TryParse(((TextBox)sender).Text,out order))
				{
					MessageBox.Show("order wrong");
					return;
				}
			}
		}
	}
}
