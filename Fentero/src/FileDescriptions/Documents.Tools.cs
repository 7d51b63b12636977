/*
 * Gives some documents their own behaviour on top of hyperManager. The calculator's ConsoleBox
 * builds a panel of boxes, a keypad and operator buttons in the matrix panel, and hands every
 * click to MagicCalculator under index 0. The field mode records which box was entered last, so
 * the keypad types into it. The tool documents override CreateHypercube: each opens a dialog and
 * shows its matrix in the console, opens a cube file or a spreadsheet, or runs a computation. The
 * combination iteration runs on its own thread and comes back to the console through Invoke.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Fentero.Dialogs;
using Fentero.Iterations;
using PrileVel;
using TelroTro;
namespace Fentero.FileDescriptions
{
	/// <summary>
	/// The calculator panel in matrixPanel: x, y, z, result and digits boxes, the "analitic" check
	/// box and Rational's display; the keypad types into the x, y or z box last entered, the
	/// operator buttons run their operation.
	/// </summary>
	partial class Hypercalculator
	{
		/// <summary>
		/// Starts at 'x' so the keypad types into x before any box is entered; entering "result" or
		/// "digits" sets it to 'r' or 'd', which SetValue receives as it is.
		/// </summary>
		char mode='x';
		public override void ConsoleBox(SplitContainer sc1,SplitContainer sc2)
		{
			// The base makes this document current, finds matrixPanel and clears it; it must come
			// first, since matrix is unset before it and the new panel would otherwise be cleared.
			base.ConsoleBox(sc1,sc2);
			Panel panel=new Panel();
			panel.Dock=DockStyle.Fill;
			string[] names={"x","y","z","result","digits"};
			TextBox[] boxes=new TextBox[names.Length];
			// Row i stands at y=10+25*i, so digits (i=4) is at y=110 and the check box row follows
			// at 135.
			for(int i=0;i<names.Length;i++)
			{
				Label lbl=new Label();
				lbl.Text=names[i];
				lbl.Bounds=new Rectangle(10,10+25*i,50,20);
				boxes[i]=new TextBox();
				boxes[i].Name=names[i];
				boxes[i].Text="0";
				boxes[i].Bounds=new Rectangle(60,10+25*i,300,20);
				// Copied into a local so each Enter handler keeps its own letter; a handler
				// reading names[i] would see i=5 after the loop and index past the array.
				char md=names[i][0];
				boxes[i].Enter+=delegate{ mode=md; };
				panel.Controls.Add(lbl);
				panel.Controls.Add(boxes[i]);
			}
			CheckBox analitic=new CheckBox();
			analitic.Text="analitic";
			analitic.Bounds=new Rectangle(60,135,100,20);
			panel.Controls.Add(analitic);
			// Display is static, so each call replaces it and only the panel built last holds the
			// live label.
			Rational.Display=new Label();
			Rational.Display.Bounds=new Rectangle(160,135,200,20);
			panel.Controls.Add(Rational.Display);
			// Passes the five boxes and the check box under index 0, the index the keypad and
			// operator buttons below also use.
			MagicCalculator.MagicCalculate(0,boxes,analitic);
			string[] keys={"7","8","9","4","5","6","1","2","3","0",".","+/-","clr"};
			for(int i=0;i<keys.Length;i++)
			{
				Button btn=new Button();
				btn.Text=keys[i];
				// Three columns: key i goes to column i%3, row i/3, so "clr" (i=12) lands at
				// column 0, row 4, at (380,110).
				btn.Bounds=new Rectangle(380+50*(i%3),10+25*(i/3),45,22);
				// mode is read at click time, so the key goes to the box entered last, not the one
				// current when the button was made.
				btn.Click+=delegate(object sender,EventArgs e){ MagicCalculator.SetValue(0,mode,((Button)sender).Text); };
				panel.Controls.Add(btn);
			}
			string[] opers={"+","-","*","/","%","^","root","Calculate","Exp","ln","++","--","!","!!",
				"AND","OR","XOR","Binomial","MagicSum","Factorize","R to x","R to y","R to z","x swap y","x swap z","y swap z"};
			for(int i=0;i<opers.Length;i++)
			{
				Button btn=new Button();
				btn.Text=opers[i];
				// Six columns of 90 pixels from y=165; the 26 operators take rows 0 to 4, the last
				// ("y swap z", i=25) at column 1, row 4, at (100,265).
				btn.Bounds=new Rectangle(10+90*(i%6),165+25*(i/6),85,22);
				btn.Click+=delegate(object sender,EventArgs e){ MagicCalculator.MagicCalculate(0,((Button)sender).Text); };
				panel.Controls.Add(btn);
			}
			// matrix is the matrixPanel the base call found.
			matrix.Controls.Add(panel);
		}
	}
	/// <summary>
	/// A chosen cube file of the cube folder in a HypercubeTabpage.
	/// </summary>
	partial class FenteRotructure
	{
		public override void CreateHypercube()
		{
			OpenFileDialog dialog=new OpenFileDialog();
			// The dialog opens in the cube folder held in FilePath.cv.
			dialog.InitialDirectory=FilePath.cv;
			if(dialog.ShowDialog()==DialogResult.OK)
			{
				// CreateDirectory leaves an existing Outputdir as it is, so choosing a second file
				// reuses the folder.
				string outputdir=Path.Combine(SetupMgr.Folder,"Outputdir");
				Directory.CreateDirectory(outputdir);
				TabControl tabs=new TabControl();
				tabs.Dock=DockStyle.Fill;
				tabs.TabPages.Add(new HypercubeTabpage(Path.GetDirectoryName(dialog.FileName),Path.GetFileName(dialog.FileName),outputdir));
				Form form=new Form();
				form.Text=dialog.FileName;
				form.Controls.Add(tabs);
				// Show is not modal, so several cube files can be open at once, each in its own
				// window.
				form.Show();
			}
		}
	}
	partial class HyperLatinSquare
	{
		public override void CreateHypercube()
		{
			LatinPrescriptionControl dialog=new LatinPrescriptionControl(3,4);
			// && asks GetMatrix only after OK; dim and order are discarded and only the rows m
			// reach the console.
			if(dialog.ShowDialog()==DialogResult.OK && dialog.GetMatrix(out int dim,out int order,out int[][] m))
			{
				ShowMatrix(m);
			}
		}
	}
	partial class Hypertraversaltools
	{
		public override void CreateHypercube()
		{
			KnightJumpControl dialog=new KnightJumpControl(3,4);
			// As in HyperLatinSquare, only the rows of m are shown, and nothing when the dialog is
			// cancelled or GetMatrix returns false.
			if(dialog.ShowDialog()==DialogResult.OK && dialog.GetMatrix(out int dim,out int order,out int[][] m))
			{
				ShowMatrix(m);
			}
		}
	}
	partial class HyperStructuretools
	{
		public override void CreateHypercube()
		{
			MorrisConstructionControl dialog=new MorrisConstructionControl(3,4);
			if(dialog.ShowDialog()==DialogResult.OK && dialog.GetMatrix(out int dim,out int order,out int[][] m))
			{
				ShowMatrix(m);
			}
		}
	}
	/// <summary>
	/// The spreadsheet of a cube of the Dim, Order and Power asked for, numbered naturally or by
	/// the production given.
	/// </summary>
	partial class HyperMagictools
	{
		public override void CreateHypercube()
		{
			SpreadsheetProductionControl dialog=new SpreadsheetProductionControl();
			if(dialog.ShowDialog()==DialogResult.OK)
			{
				// An empty production falls back to natural numbering, e.g. Order 5 gives "N_5".
				string prod=dialog.production==""?"N_"+dialog.Order:dialog.production;
				// Replacing cube means Get values and Put values from now on work on this cube.
				cube=new Hypercube<Numeric<int>,int>(dialog.Dim,dialog.Order,prod);
				cube.Power=dialog.Power;
				cube.ExcelSpreadsheet(prod,false);
			}
		}
	}
	partial class HyperGeometrytools
	{
		public override void CreateHypercube()
		{
			// Makes no cube: cube keeps whatever it held before.
			new Pythagoras().Test();
		}
	}
	/// <summary>
	/// The iteration runs for hours on its own thread; the console names its files when it ends.
	/// </summary>
	partial class HyperCombinationtools
	{
		Thread iteration;
		public override void CreateHypercube()
		{
			// Read on the UI thread when the tool is chosen, so the file names shown at the end
			// use this directory even if the current directory changes meanwhile.
			string dir=Directory.GetCurrentDirectory();
			iteration=new Thread(delegate()
			{
				new TesseractIteration();
				// Show sets the box's text, which has to run on the thread that owns the box,
				// hence Invoke from the worker thread.
				Console.Box.Invoke(new MethodInvoker(delegate
				{
					Show("Iteration",string.Join("\r\n",Path.Combine(dir,"tessersquares.txt"),Path.Combine(dir,"tessercubes.txt"),Path.Combine(dir,"tesseracts.txt")));
				}));
			});
			// A background thread does not keep the process alive, so closing the form ends the
			// hours-long run.
			iteration.IsBackground=true;
			iteration.Start();
		}
	}
	partial class HyperAlgebratools
	{
		public override void CreateHypercube()
		{
			// Made only for its side effect; the console then names the HTML file in the Documents
			// folder.
			new HypercubeTabpage.Order04Squares();
			Show("Order04Squares",Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),"SquaresOrder_4_Groups.html"));
		}
	}
}
