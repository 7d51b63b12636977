/*
 * Dialog that collects a dimension, an order and a grid of integers, then tests step vectors
 * against that grid. The dimension box rebuilds a panel of dim+1 columns with dim boxes each,
 * stored column after column, and both GetMatrix and the Check button read the boxes back by that
 * index. Check takes each column after the first as one matrix row, replaces each row in turn by
 * every step vector with entries -1, 0 or 1, and reports the determinants and their greatest
 * common divisors with the order. OK and Cancel only set DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using PrileVel;
namespace Fentero.Dialogs
{
	class KnightJumpControl:Form
	{
		Panel pan;
		Panel pan2;
		TextBox DimControl;
		TextBox OrderControl;
		int dim;
		int order;
		/// <summary>
		/// The Text assignments at the end fire tbx_TextChanged, which needs pan to exist already,
		/// so the grid for the given dim is built before the form is shown.
		/// </summary>
		public KnightJumpControl(int dim,int order)
		{
			Text="KnightJumpControl";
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
			// Enter clicks OK and Escape clicks Cancel; but_Click tells them apart by comparing
			// sender with these two properties.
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
		/// Reads dim and order back from the text boxes and fills a (dim+1) by dim matrix from pan2
		/// column by column, since pan2 holds dim boxes per column. With dim 2 that is 3 rows of 2,
		/// read from boxes 0..5. False when a box holds no number.
		/// </summary>
		public bool GetMatrix(out int dim, out int order ,out int[][] matrix)
		{
			if((int.TryParse(DimControl.Text,out dim)
			&& int.TryParse(OrderControl.Text,out order)))
			{
				matrix=new int [dim+1][];
				bool allNumbers=true;
				for(int i=0;i<=dim;i++)
				{
					matrix[i]=new int[dim];
					for(int j=0;j<dim;j++)
					{
						allNumbers&=int.TryParse(pan2.Controls[i*dim+j].Text,out matrix[i][j]);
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
					bool allNumbers=true;
					int [] vec=new int[dim];
					int [][] matrix =new int[dim][];
					for(int i=0;i<dim;i++)
					{
						matrix[i]=new int[dim];
					}
					// Box layout: indices 0 to dim-1 form the first column, so matrix row i starts
					// at box dim+i*dim; with dim 2, row 1 comes from boxes 4 and 5.
					for(int i=0;i<dim;i++)
					{
						allNumbers&=int.TryParse(pan2.Controls[i].Text,out vec[i]);
					} 
					for(int i=0;i<dim;i++)
					{
						for(int j=0;j<dim;j++)
						{
							allNumbers&=int.TryParse(pan2.Controls[dim+i*dim+j].Text,out matrix[i][j]);
						}
					}
					// If any box holds no number, Check does nothing and shows no message.
					if(allNumbers)
					{
						ColVector savedRow=new ColVector(dim);
						DimMatrix dimMatrix=new DimMatrix(dim,matrix);
						string str="Matrix "+dimMatrix.Determinant().ToString()+"\r\n";
						// k runs over the upper half of the 3^dim base-3 codes; each code, read
						// most significant digit first and shifted by -1, gives a vector in
						// {-1,0,1}^dim. With dim 2, ran is 9 and ran2 is 5, and k 5..8 gives
						// (0,1), (1,-1), (1,0), (1,1): one of each pair v and -v, without the zero
						// vector at k 4.
						int ran=(int)System.Math.Pow(3,dim);
						int ran2=((ran+1)/2);
						int [] index = new int[dim];
						Rational [,] jumpcheck=new Rational[dim,ran-ran2];
						for(int k=ran2; k<ran;k++)
						{
							int kk=k;
							for(int j=dim-1; j>=0;j--)
							{
								index[j]=(kk % 3)-1;
								kk/=3;
							}
							ColVector col=new ColVector(dim,index);
							// Cramer-style test: row i is swapped for the step vector, the
							// determinant is taken, then row i is put back from savedRow. The matrix
							// therefore ends unchanged, which the later dimMatrix.Determinant() call
							// relies on.
							for(int i=0;i<dim;i++)
							{
								for(int j=0;j<dim;j++)
								{
									savedRow.Vector[j]=dimMatrix.Matrix[i][j];
								}
								for(int j=0;j<dim;j++)
								{
									dimMatrix.Matrix[i][j]=col.Vector[j];
								}
								jumpcheck[i,k-ran2]=dimMatrix.Determinant();
								for(int j=0;j<dim;j++)
								{
									dimMatrix.Matrix[i][j]=savedRow.Vector[j];
								}
							}
						}
						List<Integer> gcdlist=new List<Integer>();
						for(int i=0; i<dim;i++)
						{
							for(int j=ran2; j<ran;j++)
							{
								// GCD of the order with the integer part of each determinant;
								// non-zero results go into gcdlist, which is kept ascending and
								// free of duplicates.
								Integer ins=Integer.GCD((Integer)order,jumpcheck[i,j-ran2].integer());
								if(ins!=0)
								{
									// j2 stops at the first entry larger than ins, so if the entry
									// before it equals ins the value is already present and is
									// skipped; otherwise it is appended at the end or inserted at
									// j2. Inserting 4 into [2,6] gives j2 1 and [2,4,6].
									int j2;
/**** find in the number allready present? ****/									
									for(j2=-1;++j2<gcdlist.Count && ins>=gcdlist[j2];);
									if(j2==0||ins!=gcdlist[j2-1])
									{
										if(j2==gcdlist.Count)
										{
											gcdlist.Add(ins);
										}
										else if(ins<gcdlist[j2])
										{
											gcdlist.Insert(j2,ins);
										}
									}
								}
								str+="Det "+i.ToString()+","+j.ToString()+" : "+jumpcheck[i,j-ran2].ToString()
								+"\t GCD("+order.ToString()+","+jumpcheck[i,j-ran2]+") = "+ins.ToString()+"\r\n";
							}
						}
						str+="GCDLIST\r\n";
						str+="\t GCD("+order.ToString()+","+dimMatrix.Determinant().ToString()+") = "+
						Integer.GCD((Integer)order,dimMatrix.Determinant().integer()).ToString()+"\r\n";
						for(int i=0;i<gcdlist.Count;i++)
						{
							str+=gcdlist[i].ToString()+"\r\n";
						}
						MessageBox.Show(str);						
					}
					break;
			}					
		}
		void tbx_TextChanged(object sender,System.EventArgs e)
		{
			if(sender==DimControl)
			{
				// An empty box is ignored without a message, so clearing it before typing a new
				// value keeps the old grid.
				if(((TextBox)sender).Text!="")
				{
					if(int.TryParse(((TextBox)sender).Text,out dim))
					{
						pan.Controls.Clear();
						int x=20;
						int y=0;
						// dim+2 labels at the same 60-pixel spacing as the box columns: "Pos" over
						// the first column, "vec 01" onward over the next dim, then a blank one;
						// dim 2 gives Pos, vec 01, vec 02 and a blank.
						for(int i=0;i<dim+2;i++)
						{
							Label lbl=new Label();
							lbl.Text= i==0 ? "Pos" : i==dim+1? "  " : "vec "+i.ToString("D2");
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
						// Boxes are added column by column, so box j of column i sits at Controls
						// index i*dim+j; GetMatrix and Check depend on that order.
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
			}
			else if(sender==OrderControl)
			{
				if(((TextBox)sender).Text!="")
				{
					if(!int.TryParse(((TextBox)sender).Text,out order))
					{
						MessageBox.Show("order wrong");
					}
				}
			}
		}
	}
}
