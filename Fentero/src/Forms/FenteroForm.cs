/*
 * Main window: it owns one current document object in doc, replaces it when a file or tool menu
 * entry is chosen, and lays that document's console into the split containers. At start-up it
 * reads settings through SetupMgr, adds a Tools menu entry for every XML file in the working
 * folder that describes a user assembly, and loads custom menus from MenuItems.xml. User entries
 * run by reflection: the clicked entry's Name is matched against the list MenuHulp built, and the
 * named method is called on a new User object. Platform menu entries switch setup files,
 * orientation, language and display modes, saving setup before changes that reload it.
 */
using System;
using System.Xml.Schema;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Windows.Forms;
using System.Collections.Generic;
using Fentero.Dialogs;
using Fentero.FileDescriptions;
using Intellisense;
namespace Fentero.Forms
{
    public partial class FenteroForm:Form
	{
		const string titleText="QuickZoom";
		string dialogcaption;
		string information;
		string consolecaption;
		/// <summary>
		/// The current document; ToolMenu_Click replaces it, and every handler works on whichever
		/// instance is stored here at the time.
		/// </summary>
		hyperManager doc;
		SetupMgr setupmgr;
		/// <summary>
		/// The same list object as MenuHulp.UserAssemblies, taken after the scan; it stays null
		/// when no XML file in the folder has both attributes.
		/// </summary>
		List<MenuHulp.UserAssembly> userassemblies;
		QuickZoomDisplay quickzoom;
		void UserMenuItems(object sender, EventArgs e)
		{
			// The clicked item's Name is the name attribute from its XML file, because
			// LoadUserTools sets both the text and the Name from it.
			string itm=((ToolStripMenuItem)sender).Name;
			string ev;
			if(userassemblies!=null)
			foreach(MenuHulp.UserAssembly item in userassemblies)
			{
				string asm ;
				// Every matching entry runs, so two XML files with the same name attribute both
				// execute on one click.
				if(item.IsMenuItem(itm,out asm, out ev))
				{
					try
					{
						// The assembly name comes from the stored path, so "./tools.dll" becomes
						// "tools". The type is always "User", and its method named by the event
						// attribute is called with no arguments; a load failure or a missing
						// method lands in the catch and is shown as a message.
						ObjectHandle oh = Activator.CreateInstance(asm.Replace("./","").Replace(".dll",""),"User");
						object usr = oh.Unwrap();
						MethodInfo mi=usr.GetType().GetMethod(ev);
						mi.Invoke(usr,null);
					}
					catch(Exception ex)
					{
						MessageBox.Show(ex.Message);
					}
				}
			}
		}
		/// <summary>
		/// Loading from bytes leaves user.dll unlocked on disk. The method is invoked on a new
		/// User instance.
		/// </summary>
		void AddedToolMenuClick(object sender,EventArgs e)
		{
				// The menu item's Name must equal a public parameterless method of User;
				// exceptions here are not caught and go to the caller.
				MenuItem itm=(MenuItem)sender;
				Assembly ass=Assembly.Load(File.ReadAllBytes("./user.dll"));
				Type type=ass.GetType("User");
				MethodInfo mi=type.GetMethod(itm.Name);
				mi.Invoke(Activator.CreateInstance(type),null);
		}
		
		public FenteroForm() // constructor
		{
			// InitializeComponent must come first, because every line below uses the designer's
			// split containers and menus.
			InitializeComponent();
			WindowState=FormWindowState.Normal;
			FormBorderStyle=FormBorderStyle.FixedSingle;
			MaximizeBox=false;
			Text="Hypercube";
			information="Information";
			consolecaption="Console";
			splitContainer1.SplitterDistance=30;
			// Two thirds of the form height for splitContainer2 and two thirds of the width for
			// splitContainer3; a form 600 pixels high puts the first splitter at 400.
			splitContainer2.SplitterDistance = Height*2/3;
			splitContainer3.SplitterDistance=2*splitContainer3.Width/3;
			// setupmgr is created before doc so the font file and folders it supplies can be
			// applied to the first document.
			setupmgr=new SetupMgr();
			doc=new hyperManager(consolecaption);
			if(File.Exists(setupmgr.FontFile))
			{
				doc.SetFonts(setupmgr.FontFile);
			}
			hypercube.ImagePath=setupmgr.DataFilePath;
			FilePath.lp=setupmgr.ImagesFolder;
			// The hypercube folder is derived by replacing "images" with "fentero" in the images
			// folder path.
			FilePath.cv=setupmgr.ImagesFolder.Replace("images","fentero");
			// User tools are loaded before the custom menus; both read XML files from the working
			// folder.
			LoadUserTools();
			CustomMenus.MenuLoad(menuBarLang,"./MenuItems.xml");
/***
** creates a default textbox
** reimplements the splitter to allow manipulation
** while retaining original splitcontainer controls
***/
			doc.ConsoleBox(splitContainer1, splitContainer2);
			quickzoom=new QuickZoomDisplay(matrixPanel,splitContainer3);
			splitContainer3.Panel1.Dock=DockStyle.Fill;
			splitContainer3.Panel2.Dock=DockStyle.Fill;
			// quickzoom fills the left panel of splitContainer3 and doc's console box the right
			// one.
			splitContainer3.Panel1.Controls.Add(quickzoom);
			splitContainer3.Panel2.Controls.Add(doc.Console.Box);
			statusStrip.Items.Add(new ToolStripStatusLabel());
/***
**     this final step locks in all program settings
**     & formats the console for the final step
***/
			SetupMgr.Resize(this);
		}
		void LoadUserTools()
		{
			// tofind is assigned as the GetFiles argument is built, so the error message can name
			// the pattern even when GetFiles itself fails.
			string tofind=null;
			try
			{
				string [] files=Directory.GetFiles("./",tofind=@"*.xml");
				for(int i=0; i<files.Length;i++)
				{
					// Each XML file whose UserMenuItem element has both a name and an event
					// attribute adds one Tools entry, and MenuHulp records its DLL path as well.
					if(MenuHulp.UserMenuItem(files[i],out string mnu ,out string ev))  // returns false if items incomplete
					{
						ToolStripMenuItem tool=new ToolStripMenuItem(mnu);
						tool.Name=mnu;
						tool.Click+=UserMenuItems;
						toolsToolStripMenuItem.DropDownItems.Add(tool);
					}
				}
				// An exception from any file ends the scan there: later files are skipped and this
				// assignment does not run.
				userassemblies=MenuHulp.UserAssemblies;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message,"Fetching External Windows Form Tools "+tofind);
			}
		}

		void PlatformMenu_Click(object sender, EventArgs e)
		{
			doc.ConsoleFocus();
			// Dispatch is by the designer Name of the menu item, so renaming an item needs the
			// matching case changed here.
			switch(((ToolStripMenuItem)sender).Name)
			{
				case "setupToolStripMenuSetup":
					// Edits made in FileSetup mode are saved before the setup file is switched and
					// reloaded.
					if(doc.IsMode("FileSetup"))
					{
						doc.SaveSetup();
					}
					// The general setup passes an empty string, while the Descriptions entry
					// passes its own menu Name.
					setupmgr.SetupFile("");
					doc.LoadSetup();
					break;
				case "setupToolStripMenuDescriptions":
					if(doc.IsMode("FileSetup"))
					{
						doc.SaveSetup();
					}
					setupmgr.SetupFile(((ToolStripMenuItem)sender).Name);
					doc.LoadSetup();
					break;
				case "filesToolStripMenuSaveRename":
					DescriptionsMgr.SaveFile();
					break;
				case "filesToolStripMenuPortrait":
					// This acts only when the orientation actually changes. The margins come from
					// the console height: at 300 pixels, portrait writes "Margins:220 20 280".
					if(setupmgr.IsLandscape)
					{
						setupmgr.IsLandscape=false;
						setupmgr.SaveSetup();
						SetupMgr.Resize(this);
						doc.Console.contentHeight=30;
						setupmgr.Add(string.Format("<QuickZoom value=\"Margins:{0} {1} {2}\"/>",
						doc.Console.Height-80,20,doc.Console.Height-20));
						DescriptionsMgr.Update();
						MessageBox.Show("Now you have to remove the control list\r\n"
						+ "without selecting libraries (and save the blank file)\r\n"
						+ "before restarting the program");
					}
					break;
				case "filesToolStripMenuLandscape":
					// Landscape counterpart: a console 300 pixels high gives "Margins:320 -30
					// 220", with contentHeight set to 20 instead of 30.
					if(!setupmgr.IsLandscape)
					{
						setupmgr.IsLandscape=true;
						setupmgr.SaveSetup();
						SetupMgr.Resize(this);
						doc.Console.contentHeight=20;
						setupmgr.Add(string.Format("<QuickZoom value=\"Margins:{0} {1} {2}\"/>",
						doc.Console.Height+20,-30,doc.Console.Height-80));
						DescriptionsMgr.Update();
						MessageBox.Show("Now you have to remove the control list\r\n"
						+ "without selecting libraries (and save the blank file)\r\n"
						+ "before restarting the program");
					}
				break;
				case "filesToolStripMenuFindNext":  // search next
				     break;
				case "filesToolStripMenuFindPrevious":  // search previous
				     break;
				case "filesToolStripMenuSaveSetup":  // save setup
				     doc.SaveSetup();
				     break;
				case "filesToolStripMenuRestartWithLibraries":  // restart lib
				     // Setup is saved first, then RestartLib runs on a separate thread so this
				     // handler returns at once.
				     doc.SaveSetup();
				     System.Threading.Thread thr=new System.Threading.Thread(doc.RestartLib);
				     thr.Start();
				     break;
				case "fileExitMenuPro":
				     // Setup is saved before Close, while doc is still available.
				     CloseSetup();
				     Close();
					 break;
				case "languagesToolStripMenuEnglish":
					 // The setting flips only when the document accepts the language.
					 if(doc.UseLanguage("English"))
					 {
						 setupmgr.English=true;
					 }
					 break;
				case "languagesToolStripMenuDutch":
					 if(doc.UseLanguage("Dutch"))
					 {
						 setupmgr.English=false;
					 }
					 break;
				case "modesToolStripMenuNormal":
					 doc.ShowNormal();
					 break;
				case "modesToolStripMenuDevelop":
					 doc.ShowDevelop();
					 break;
				case "modesToolStripMenuGetvalues":
					 doc.ShowGetValue();
					 break;
				case "modesToolStripMenuPutvalues":
					 doc.ShowPutValue();
					 break;
				case "modesToolStripMenuDisplayConnectivities":
					 doc.ShowPutValue("DisplayConnectivities");
					 break;
				case "modesToolStripMenuListStructureData":
					 doc.ShowPutValue("ListStructureData");
					 break;
				case "modesToolStripMenuSquareStructureData":
					 doc.ShowPutValue("SquareStructureData");
					 break;
				default:
					break;
			}
		}
		/// <summary>
		/// Every file-open entry replaces doc with a new document type. The old layout is removed
		/// first, then the new console is attached and resized. Each failure puts the current
		/// document's console back and is reported with the menu name.
		/// </summary>
		void ToolMenu_Click(object sender, EventArgs e)
		{			
			// The outer case lists and the inner switches must name the same items; a name only in
			// the outer list would fall to the inner default and re-attach the old doc.
			switch(((ToolStripMenuItem)sender).Name)
			{
				case "fileOpenCalculatorToolStripMenuItem":
				case "fileOpenCellCenterToolStripMenuItem":
				case "fileOpenCubedistributionToolStripMenuItem":
				case "fileOpenDeciDigitsToolStripMenuItem":
				case "fileOpenDeciduckToolStripMenuItem":
				case "fileOpenDeciSquareToolStripMenuItem":
				case "fileOpenPandiagonalToolStripMenuItem":
				case "fileOpenEulerSquareToolStripMenuItem":
				case "fileOpenHelpToolStripMenuItem":
				case "fileOpenHexagonalToolStripMenuItem":
				case "fileOpenFenteroToolStripMenuItem":
				case "fileOpenHypercubeToolStripMenuItem":
				case "fileOpenHypergridsToolStripMenuItem":
				case "fileOpenKoreanSquareToolStripMenuItem":
				case "fileOpenLatinSquareToolStripMenuItem":
				case "fileOpenMagicDieToolStripMenuItem":
				case "fileOpenMagicMatrixToolStripMenuItem":
				case "fileOpenMagicParagonToolStripMenuItem":
				case "fileOpenMagicSquareToolStripMenuItem":
				case "fileOpenMagicStarToolStripMenuItem":
				case "fileOpenMagicStarCubeToolStripMenuItem":
				case "fileOpenMagicStarSquareToolStripMenuItem":
				case "fileOpenMagicStarTesseractToolStripMenuItem":
				case "fileOpenMunchausenToolStripMenuItem":
				case "fileOpenPentacleToolStripMenuItem":
				case "fileOpenPentagoniumtoolStripMenuItem":
				case "fileOpenPolynomialsToolStripMenuItem":
				case "fileOpenPugHexToolStripMenuItem":
				case "fileOpenPugSquareToolStripMenuItem":
				case "fileOpenSquareSquareToolStripMenuItem":
				case "fileOpenTranslationToolStripMenuItem":
				case "fileOpenVisualToolStripMenuItem":
				case "fileOpenWildcardToolStripMenuItem":
				case "fileOpenWildroseToolStripMenuItem":
				case "fileOpenWildtreeToolStripMenuItem":
				case "fileOpenXmasTreeToolStripMenuItem":
					try
					{
						SetupMgr.Remove(this);
						switch(((ToolStripMenuItem)sender).Name)
						{
							case "fileOpenCalculatorToolStripMenuItem":
							     doc=new Hypercalculator(consolecaption);
							     break;
							case "fileOpenCellCenterToolStripMenuItem":
							     doc=new hyCellCenter(consolecaption);
							     break;
							case "fileOpenCubedistributionToolStripMenuItem":
							     doc=new Hypermagicsquarecubed(consolecaption);
							     break;
							case "fileOpenDeciDigitsToolStripMenuItem":
							     doc=new Hyperdecidigits(consolecaption);
							     break;
							case "fileOpenDeciduckToolStripMenuItem":
							     doc=new Hyperdecoduck(consolecaption);
							     break;
							case "fileOpenDeciSquareToolStripMenuItem":
							     doc=new Hyperdecosquare(consolecaption);
							     break;
							case "fileOpenPandiagonalToolStripMenuItem":
							     doc=new HyperpandiagonalSquare(consolecaption);
							     break;
							case "fileOpenEulerSquareToolStripMenuItem":
							     doc=new Hyperpanmagicsquare(consolecaption);
							     break;
							case "fileOpenHelpToolStripMenuItem":
							     doc=new Help(consolecaption);
							     break;
							case "fileOpenHexagonalToolStripMenuItem":
							     doc=new Hyperhexagonal(consolecaption);
							     break;
							case "fileOpenFenteroToolStripMenuItem":
							     doc=new FenteRotructures(consolecaption);
							     break;
							case "fileOpenHypercubeToolStripMenuItem":
							     doc=new FenteRotructure(consolecaption);
							     break;
							case "fileOpenHypergridsToolStripMenuItem":
							     doc=new Hypergridmagic(consolecaption);
							     break;
							case "fileOpenKoreanSquareToolStripMenuItem":
							     doc=new Hyperkoreansquare(consolecaption);
							     break;
							case "fileOpenLatinSquareToolStripMenuItem":
							     doc=new HyperLatinSquare(consolecaption);
							     break;
							case "fileOpenMagicDieToolStripMenuItem":
							     doc=new Hypermagicdie(consolecaption);
							     break;
							case "fileOpenMagicMatrixToolStripMenuItem":
							     doc=new Hypermagicmatrix(consolecaption);
							     break;
							case "fileOpenMagicParagonToolStripMenuItem":
							     doc=new Hyperparagon(consolecaption);
							     break;
							case "fileOpenMagicSquareToolStripMenuItem":
							     doc=new Hypermagicsquare(consolecaption);
							     break;
							case "fileOpenMagicStarToolStripMenuItem":
							     doc=new hyMagicStar(consolecaption);
							     break;
							case "fileOpenMagicStarCubeToolStripMenuItem":
							     doc=new hyMagicStarCube(consolecaption);
							     break;
							case "fileOpenMagicStarSquareToolStripMenuItem":
							     doc=new hyMagicStarSquare(consolecaption);
							     break;
							case "fileOpenMagicStarTesseractToolStripMenuItem":
							     doc=new hyMagicStarTesseract(consolecaption);
							     break;
							case "fileOpenMunchausenToolStripMenuItem":
							     doc=new Hypermunchausen(consolecaption);
							     break;
							case "fileOpenPentacleToolStripMenuItem":
							     doc=new hyPentacle(consolecaption);
							     break;
							case "fileOpenPentagoniumtoolStripMenuItem":
							     doc=new Hyperpentagoniumtool(consolecaption);
							     break;
							case "fileOpenPolynomialsToolStripMenuItem":
							     doc=new Hyperpolynomials(consolecaption);
							     break;
							case "fileOpenPugHexToolStripMenuItem":
							     doc=new Hyperpughexes(consolecaption);
							     break;
							case "fileOpenPugSquareToolStripMenuItem":
							     doc=new Hyperpugsquare(consolecaption);
							     break;
							case "fileOpenSquareSquareToolStripMenuItem":
							     doc=new Hypersquaresquare(consolecaption);
							     break;
							case "fileOpenTranslationToolStripMenuItem":
							     doc=new HyperTranslationTable(consolecaption);
							     break;
							case "fileOpenVisualToolStripMenuItem":
							     doc=new Hypervisual(consolecaption);
							     break;
							case "fileOpenWildcardToolStripMenuItem":
							     doc=new Hyperwildcard(consolecaption);
							     break;
							case "fileOpenWildroseToolStripMenuItem":
							     doc=new Hyperwildrose(consolecaption);
							     break;
							case "fileOpenWildtreeToolStripMenuItem":
							     doc=new Hyperwildtree(consolecaption);
							     break;
							case "fileOpenXmasTreeToolStripMenuItem":
							     doc=new Hyperxmastree(consolecaption);
							     break;
							default:
							     break;
						}
						doc.ConsoleBox(splitContainer1, splitContainer2);
						doc.SetFonts(setupmgr.FontFile);
						// A console content height above 20 gives splitContainer2 half the form
						// height, so a form 600 pixels high puts it at 300; 20 or less gives a
						// fixed 120 pixels.
						if(doc.Console.contentHeight>20)
						{
							splitContainer2.SplitterDistance=Height/2;
						}
						else
						{
							splitContainer2.SplitterDistance=120;
						}
						SetupMgr.Resize(this);
					}
					catch(Exception ex)
					{
						// Resize still runs after a failure, so the layout taken down by
						// SetupMgr.Remove is rebuilt around whatever doc now holds.
						SetupMgr.Resize(this);
						MessageBox.Show("Opening "+((ToolStripMenuItem)sender).Name+" "+ex.Message);
					}
					// Focus returns to the console whether or not the opening succeeded.
					doc.Console.contentFocus();
					break;
				case "toolsToolStripMenuHypercube":
					try
					{
						// CreateHypercube works on the current doc; doc is not replaced.
						doc.CreateHypercube();
					}
					catch(Exception ex)
					{
						MessageBox.Show("Opening Dynamic Hypercube "+ex.Message);
					}
					doc.Console.contentFocus();
					break;
				case "toolsToolStripMenuMagictools":
				case "toolsToolStripMenuArithmeticTools":
				case "toolsToolStripMenuStructureTools":
				case "toolsToolStripMenuTraversalTools":
				case "toolsToolStripMenuPowerTools":
				case "toolsToolStripMenuAlgebraTools":
				case "toolsToolStripMenuModuloTools":
				case "toolsToolStripMenuGeometryTools":
				case "toolsToolStripMenuCombinationTools":
					// Same sequence as the file entries (Remove, new doc, ConsoleBox, Resize), but
					// without a try block or font loading.
					SetupMgr.Remove(this);
			          	switch(((ToolStripMenuItem)sender).Name)
					{
						case "toolsToolStripMenuMagictools":
							doc=new HyperMagictools(consolecaption);
							break;
						case "toolsToolStripMenuArithmeticTools":
							doc=new HyperArithmetictools(consolecaption);
							break;
						case "toolsToolStripMenuStructureTools":
							doc=new HyperStructuretools(consolecaption);
							break;
						case "toolsToolStripMenuTraversalTools":
							doc=new Hypertraversaltools(consolecaption);
							break;
						case "toolsToolStripMenuPowerTools":
							doc=new HyperPowertools(consolecaption);
							break;
						case "toolsToolStripMenuAlgebraTools":
							doc=new HyperAlgebratools(consolecaption);
							break;
						case "toolsToolStripMenuModuloTools":
							doc=new Hypermodulotools(consolecaption);
							break;
						case "toolsToolStripMenuGeometryTools":
							doc=new HyperGeometrytools(consolecaption);
							break;
						case "toolsToolStripMenuCombinationTools":
							doc=new HyperCombinationtools(consolecaption);
							break;
					}
					doc.ConsoleBox(splitContainer1, splitContainer2);
					SetupMgr.Resize(this);
					doc.Console.contentFocus();
					break;
				default:
					break;
			}
		}
		//CustomMenus callback
		public void SquareClick(object sender,EventArgs e)
		{
			// Arguments 2 and 4 here, 3 and 4 in CubeClick; the form keeps no reference to the new
			// object.
			new hyCube(2,4);
		}
		public void CubeClick(object sender,EventArgs e)
		{
			new hyCube(3,4);
		}
		public void HelpClick(object sender,EventArgs e)
		{ 
			// Reuses the file-open path with the Help item as sender, since ToolMenu_Click reads
			// only the sender's Name; the null event args are never read.
			ToolMenu_Click(fileOpenHelpToolStripMenuItem,null); 
		}
	    	void CloseSetup()
		{
			// The document is notified before the setup is saved.
			doc.Changed(new TextChangedEventArgs("","Setup changed: Save?",""));
			setupmgr.SaveSetup();
		}
    }
}
