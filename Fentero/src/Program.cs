/*
 * Starts the application with visual styles and runs the main form on an STA thread.
 */
using System;
using System.Windows.Forms;
namespace Fentero
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Fentero.Forms.FenteroForm());
		}
	}
}
