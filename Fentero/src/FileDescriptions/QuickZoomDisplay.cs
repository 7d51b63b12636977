using System;
using System.Drawing;
using System.Windows.Forms;
namespace Fentero.FileDescriptions
{
	/// <summary>
	/// Shows an enlarged copy of what the matrix panel shows, redrawn when the panel's content
	/// or size changes.
	/// </summary>
	class QuickZoomDisplay:Panel
	{
		Control matrix;
		public QuickZoomDisplay(Control matrixPanel,SplitContainer container)
		{
			matrix=matrixPanel;
			Dock=DockStyle.Fill;
			DoubleBuffered=true;
			matrix.Layout+=delegate{ Invalidate(); };
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if(matrix.Width>0 && matrix.Height>0)
			{
				using(Bitmap bmp=new Bitmap(matrix.Width,matrix.Height))
				{
					matrix.DrawToBitmap(bmp,new Rectangle(0,0,matrix.Width,matrix.Height));
					DrawChildren(matrix,bmp,Point.Empty);
					e.Graphics.DrawImage(bmp,new Rectangle(0,0,2*matrix.Width,2*matrix.Height));
				}
			}
		}
		/// <summary>
		/// Draws the visible child controls of c where they stand, the front one last: under Mono,
		/// DrawToBitmap draws a control without its children.
		/// </summary>
		static void DrawChildren(Control c,Bitmap bmp,Point at)
		{
			for(int i=c.Controls.Count-1;i>=0;i--)
			{
				Control child=c.Controls[i];
				if(child.Visible)
				{
					Rectangle bounds=new Rectangle(at.X+child.Left,at.Y+child.Top,child.Width,child.Height);
					child.DrawToBitmap(bmp,bounds);
					DrawChildren(child,bmp,bounds.Location);
				}
			}
		}
	}
}
