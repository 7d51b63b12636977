using System;
using System.Windows.Forms;
using TelroTro;
namespace Fentero.FileDescriptions
{
	/// <summary>
	/// A window on the naturally numbered (1, 2, ...) cube of the dimension and order, shown
	/// through the cube's own display and context menu.
	/// </summary>
	class hyCube:Form
	{
		public hyCube(int dim,int order)
		{
			HypercubeNumber<Numeric<int>,int> num=new HypercubeNumber<Numeric<int>,int>(1);
			Hypercube<Numeric<int>,int> cube=new Hypercube<Numeric<int>,int>(dim,order,ref num);
			Text=string.Format("Natural {0}: order {1}",dim==2?"square":"cube",order);
			Controls.Add(cube._tabControl(Text,false));
			Show();
		}
		/// <summary>
		/// A window on the cube, with the caption as its title.
		/// </summary>
		internal hyCube(Hypercube<Numeric<int>,int> cube,string caption)
		{
			Text=caption;
			Controls.Add(cube._tabControl(caption,false));
			Show();
		}
		/// <summary>
		/// Shows the cube as it now is on the "display" page.
		/// </summary>
		internal void Display(Hypercube<Numeric<int>,int> cube)
		{
			((TabControl)Controls[0]).TabPages[0].Controls[0].Text=cube.ToString();
		}
	}
}
