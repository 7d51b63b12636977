using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Fentero.Dialogs;
using Intellisense;
using TelroTro;
namespace Fentero.FileDescriptions
{
	/// <summary>
	/// A document with a console. The console shows the document's description (from the
	/// descriptions file, under the class name) or, in mode "FileSetup", a setup file to edit.
	/// </summary>
	class hyperManager
	{
		/// <summary>
		/// The console text box; contentHeight is 30 in portrait and 20 in landscape, and the
		/// console's Height follows it.
		/// </summary>
		public class HyperConsole
		{
			public RichTextBox Box;
			public int contentHeight;
			public HyperConsole(string caption)
			{
				Box=new RichTextBox();
				Box.Name=caption;
				Box.Dock=DockStyle.Fill;
				contentHeight=SetupMgr.Landscape?20:30;
			}
			public int Height
			{
				get { return contentHeight*10; }
			}
			public void contentFocus()
			{
				Box.Focus();
			}
		}
		internal static hyperManager Current;
		public HyperConsole Console;
		internal Hypercube<Numeric<int>,int> cube;		// the last cube Tools > Hypercube made
		hyCube window;									// the cube window CreateHypercube opened
		protected Control matrix;						// the form's matrixPanel
		IntellisenseTextBox editor;						// the Develop editor, saved before a restart
		string mode;
		string language;
		string file;
		bool changed;
		public hyperManager(string consolecaption)
		{
			Console=new HyperConsole(consolecaption);
			Console.Box.TextChanged+=Box_TextChanged;
			language=SetupMgr.Language;
			ShowNormal();
		}
		/// <summary>
		/// Edits of the description go to the descriptions; edits of a setup file mark it changed.
		/// </summary>
		void Box_TextChanged(object sender,EventArgs e)
		{
			if(IsMode("Normal"))
			{
				DescriptionsMgr.Set(GetType().Name,language,Console.Box.Text);
			}
			else if(IsMode("FileSetup"))
			{
				changed=true;
			}
		}
		/// <summary>
		/// Makes this the document whose console the form shows.
		/// </summary>
		public virtual void ConsoleBox(SplitContainer sc1,SplitContainer sc2)
		{
			Current=this;
			matrix=sc2.Panel1.Controls["matrixPanel"];
			matrix.Controls.Clear();
		}
		/// <summary>
		/// The font file holds one font, e.g. "Courier New, 10pt".
		/// </summary>
		public void SetFonts(string fontFile)
		{
			Console.Box.Font=(Font)new FontConverter().ConvertFromInvariantString(File.ReadAllText(fontFile).Trim());
		}
		public void ConsoleFocus()
		{
			Console.contentFocus();
		}
		public bool IsMode(string md)
		{
			return mode==md;
		}
		public void LoadSetup()
		{
			file=SetupMgr.Chosen;
			mode="FileSetup";
			Console.Box.Text=File.ReadAllText(file);
			changed=false;
		}
		/// <summary>
		/// Writes the setup file edited in the console, and rereads the settings it holds.
		/// </summary>
		public void SaveSetup()
		{
			if(IsMode("FileSetup"))
			{
				File.WriteAllText(file,Console.Box.Text);
				changed=false;
				SetupMgr.Load();
				DescriptionsMgr.Load();
			}
		}
		/// <summary>
		/// Asks the question of e when the setup file in the console has changed; saves on yes.
		/// </summary>
		public void Changed(TextChangedEventArgs e)
		{
			if(changed && IsMode("FileSetup") && MessageBox.Show(e.Prompt,"Console",MessageBoxButtons.YesNo)==DialogResult.Yes)
			{
				SaveSetup();
			}
		}
		/// <summary>
		/// Shows the description in the language; false when there is none in it.
		/// </summary>
		public bool UseLanguage(string lang)
		{
			if(DescriptionsMgr.Text(GetType().Name,lang)==null)
			{
				return false;
			}
			language=lang;
			ShowNormal();
			return true;
		}
		public void ShowNormal()
		{
			mode=null;
			Console.Box.Text=DescriptionsMgr.Text(GetType().Name,language);
			mode="Normal";
		}
		/// <summary>
		/// Shows text in the console in mode md, so that it is not taken for the description.
		/// </summary>
		protected void Show(string md,string text)
		{
			mode=md;
			Console.Box.Text=text;
		}
		/// <summary>
		/// The editor on the user-tool control file and its C# source in the Sources folder.
		/// </summary>
		public void ShowDevelop()
		{
			editor=new IntellisenseTextBox();
			matrix.Controls.Clear();
			matrix.Controls.Add(editor);
			editor.OpenFile(Path.Combine(SetupMgr.Folder,"Sources","UserTool.xml"));
		}
		public void ShowGetValue()
		{
			if(!NoCube("GetValue"))
			{
				Show("GetValue",cube.ToString());
			}
		}
		/// <summary>
		/// With no cube yet, the console says so and tells how to make one.
		/// </summary>
		bool NoCube(string md)
		{
			if(cube==null)
			{
				Show(md,"There is no cube yet: Tools > Hypercube makes one.");
			}
			return cube==null;
		}
		/// <summary>
		/// Reads the rows of the console, laid out as Get values shows them (a cube's layers side
		/// by side), back into the cube and shows it again, in the console and in its cube window.
		/// </summary>
		public void ShowPutValue()
		{
			if(NoCube("PutValue"))
			{
				return;
			}
			string[] rows=Console.Box.Lines;
			int[] pos=new int[cube.Dim];
			for(pos[1]=0;pos[1]<cube.Order;pos[1]++)
			{
				string[] nrs=rows[pos[1]].Split(new char[]{' ','\t','\r'},StringSplitOptions.RemoveEmptyEntries);
				for(int n=0;n<nrs.Length;n++)
				{
					pos[0]=n%cube.Order;
					if(cube.Dim>2)
					{
						pos[2]=n/cube.Order;
					}
					cube.Posit(pos,int.Parse(nrs[n]));
				}
			}
			if(window!=null && !window.IsDisposed)
			{
				window.Display(cube);
			}
			ShowGetValue();
		}
		public void ShowPutValue(string data)
		{
			if(NoCube(data))
			{
				return;
			}
			switch(data)
			{
				case "DisplayConnectivities":
					Show(data,cube.QualificationString());
					break;
				case "ListStructureData":
					Show(data,"Type "+cube.Typing());
					break;
				case "SquareStructureData":
					Show(data,cube.SquareQualifier().Trim().Replace("\t","\r\n"));
					break;
			}
		}
		/// <summary>
		/// Compiles the user tool of the Sources folder, whose DLL and menu XML land in the
		/// Assemblies folder, copies both into the program's folder and starts the program again.
		/// </summary>
		public void RestartLib()
		{
			Console.Box.Invoke(new MethodInvoker(delegate
			{
				string cwd=Directory.GetCurrentDirectory();
				if(editor!=null)
				{
					editor.SaveFile();
				}
				Directory.SetCurrentDirectory(Path.Combine(SetupMgr.Folder,"Sources"));
				bool built=Compilations.Compilations.CompileControl("UserTool.xml");
				Directory.SetCurrentDirectory(cwd);
				if(built)
				{
					foreach(string name in new string[]{"UserTool.dll","UserTool.xml"})
					{
						File.Copy(Path.Combine(SetupMgr.Folder,"Assemblies",name),name,true);
					}
					Process.Start("mono","\""+typeof(hyperManager).Assembly.Location+"\"");
					Console.Box.FindForm().Close();
				}
			}));
		}
		/// <summary>
		/// The cube that the "Name: Instruction" of NamedProductionControl produces, in a cube window.
		/// </summary>
		public virtual void CreateHypercube()
		{
			NamedProductionControl dialog=new NamedProductionControl();
			if(dialog.ShowDialog()==DialogResult.OK && dialog.GetInstruction(out int dim,out int order,out string instruction))
			{
				string[] named=instruction.Split(new char[]{':'},2);
				cube=new Hypercube<Numeric<int>,int>(dim,order,named[0],named[1]);
				window=new hyCube(cube,instruction);
			}
		}
		/// <summary>
		/// Writes the rows of a matrix to the console.
		/// </summary>
		protected void ShowMatrix(int[][] m)
		{
			string s="";
			foreach(int[] row in m)
			{
				s+=string.Join(" ",row)+"\r\n";
			}
			Show("Matrix",s);
		}
	}
}
