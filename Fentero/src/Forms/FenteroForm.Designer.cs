using System;
using System.Drawing;
using System.Windows.Forms;
namespace Fentero.Forms
{
	partial class FenteroForm
	{
		SplitContainer splitContainer1;
		SplitContainer splitContainer2;
		SplitContainer splitContainer3;
		Panel matrixPanel;
		StatusStrip statusStrip;
		MenuStrip menuBarLang;
		ToolStripMenuItem toolsToolStripMenuItem;
		ToolStripMenuItem fileOpenHelpToolStripMenuItem;
		/// <summary>
		/// The menu bar sits in the top panel of splitContainer1; below it matrixPanel sits above
		/// splitContainer3, whose panels take the quickzoom view and the console.
		/// </summary>
		void InitializeComponent()
		{
			splitContainer1=new SplitContainer();
			splitContainer2=new SplitContainer();
			splitContainer3=new SplitContainer();
			matrixPanel=new Panel();
			statusStrip=new StatusStrip();
			menuBarLang=new MenuStrip();
			splitContainer1.Name="splitContainer1";
			splitContainer1.Dock=DockStyle.Fill;
			splitContainer1.Orientation=Orientation.Horizontal;
			splitContainer1.FixedPanel=FixedPanel.Panel1;
			splitContainer2.Name="splitContainer2";
			splitContainer2.Dock=DockStyle.Fill;
			splitContainer2.Orientation=Orientation.Horizontal;
			splitContainer3.Name="splitContainer3";
			splitContainer3.Dock=DockStyle.Fill;
			matrixPanel.Name="matrixPanel";
			matrixPanel.Dock=DockStyle.Fill;
			matrixPanel.AutoScroll=true;
			statusStrip.Name="statusStrip";
			menuBarLang.Name="menuBarLang";
			ToolStripMenuItem fileOpen=MenuGroup("fileOpenToolStripMenuItem","Open",ToolMenu_Click,
				"fileOpenCalculatorToolStripMenuItem","Calculator",
				"fileOpenCellCenterToolStripMenuItem","Cell Center",
				"fileOpenCubedistributionToolStripMenuItem","Cube distribution",
				"fileOpenDeciDigitsToolStripMenuItem","Deci Digits",
				"fileOpenDeciduckToolStripMenuItem","Deciduck",
				"fileOpenDeciSquareToolStripMenuItem","Deci Square",
				"fileOpenPandiagonalToolStripMenuItem","Pandiagonal",
				"fileOpenEulerSquareToolStripMenuItem","Euler Square",
				"fileOpenHelpToolStripMenuItem","Help",
				"fileOpenHexagonalToolStripMenuItem","Hexagonal",
				"fileOpenFenteroToolStripMenuItem","Fentero",
				"fileOpenHypercubeToolStripMenuItem","Hypercube",
				"fileOpenHypergridsToolStripMenuItem","Hypergrids",
				"fileOpenKoreanSquareToolStripMenuItem","Korean Square",
				"fileOpenLatinSquareToolStripMenuItem","Latin Square",
				"fileOpenMagicDieToolStripMenuItem","Magic Die",
				"fileOpenMagicMatrixToolStripMenuItem","Magic Matrix",
				"fileOpenMagicParagonToolStripMenuItem","Magic Paragon",
				"fileOpenMagicSquareToolStripMenuItem","Magic Square",
				"fileOpenMagicStarToolStripMenuItem","Magic Star",
				"fileOpenMagicStarCubeToolStripMenuItem","Magic Star Cube",
				"fileOpenMagicStarSquareToolStripMenuItem","Magic Star Square",
				"fileOpenMagicStarTesseractToolStripMenuItem","Magic Star Tesseract",
				"fileOpenMunchausenToolStripMenuItem","Munchausen",
				"fileOpenPentacleToolStripMenuItem","Pentacle",
				"fileOpenPentagoniumtoolStripMenuItem","Pentagonium tool",
				"fileOpenPolynomialsToolStripMenuItem","Polynomials",
				"fileOpenPugHexToolStripMenuItem","Pug Hex",
				"fileOpenPugSquareToolStripMenuItem","Pug Square",
				"fileOpenSquareSquareToolStripMenuItem","Square Square",
				"fileOpenTranslationToolStripMenuItem","Translation",
				"fileOpenVisualToolStripMenuItem","Visual",
				"fileOpenWildcardToolStripMenuItem","Wildcard",
				"fileOpenWildroseToolStripMenuItem","Wildrose",
				"fileOpenWildtreeToolStripMenuItem","Wildtree",
				"fileOpenXmasTreeToolStripMenuItem","Xmas Tree");
			fileOpenHelpToolStripMenuItem=(ToolStripMenuItem)fileOpen.DropDownItems["fileOpenHelpToolStripMenuItem"];
			ToolStripMenuItem files=MenuGroup("filesToolStripMenuItem","Files",PlatformMenu_Click,
				"filesToolStripMenuSaveRename","Save/Rename",
				"filesToolStripMenuPortrait","Portrait",
				"filesToolStripMenuLandscape","Landscape",
				"filesToolStripMenuFindNext","Find next",
				"filesToolStripMenuFindPrevious","Find previous",
				"filesToolStripMenuSaveSetup","Save setup",
				"filesToolStripMenuRestartWithLibraries","Restart with libraries",
				"fileExitMenuPro","Exit");
			files.DropDownItems.Insert(0,fileOpen);
			toolsToolStripMenuItem=MenuGroup("toolsToolStripMenuItem","Tools",ToolMenu_Click,
				"toolsToolStripMenuHypercube","Hypercube",
				"toolsToolStripMenuMagictools","Magic tools",
				"toolsToolStripMenuArithmeticTools","Arithmetic tools",
				"toolsToolStripMenuStructureTools","Structure tools",
				"toolsToolStripMenuTraversalTools","Traversal tools",
				"toolsToolStripMenuPowerTools","Power tools",
				"toolsToolStripMenuAlgebraTools","Algebra tools",
				"toolsToolStripMenuModuloTools","Modulo tools",
				"toolsToolStripMenuGeometryTools","Geometry tools",
				"toolsToolStripMenuCombinationTools","Combination tools");
			menuBarLang.Items.AddRange(new ToolStripItem[]{
				MenuGroup("setupToolStripMenuItem","Setup",PlatformMenu_Click,
					"setupToolStripMenuSetup","Setup",
					"setupToolStripMenuDescriptions","Descriptions"),
				files,
				MenuGroup("languagesToolStripMenuItem","Languages",PlatformMenu_Click,
					"languagesToolStripMenuEnglish","English",
					"languagesToolStripMenuDutch","Dutch"),
				MenuGroup("modesToolStripMenuItem","Modes",PlatformMenu_Click,
					"modesToolStripMenuNormal","Normal",
					"modesToolStripMenuDevelop","Develop",
					"modesToolStripMenuGetvalues","Get values",
					"modesToolStripMenuPutvalues","Put values",
					"modesToolStripMenuDisplayConnectivities","Display connectivities",
					"modesToolStripMenuListStructureData","List structure data",
					"modesToolStripMenuSquareStructureData","Square structure data"),
				toolsToolStripMenuItem});
			splitContainer1.Panel1.Controls.Add(menuBarLang);
			splitContainer1.Panel2.Controls.Add(splitContainer2);
			splitContainer2.Panel1.Controls.Add(matrixPanel);
			splitContainer2.Panel2.Controls.Add(splitContainer3);
			ClientSize=new Size(800,600);
			Controls.Add(splitContainer1);
			Controls.Add(statusStrip);
			MainMenuStrip=menuBarLang;
			Name="FenteroForm";
		}
		/// <summary>
		/// A menu whose items come in name and text pairs, each wired to the given handler.
		/// </summary>
		ToolStripMenuItem MenuGroup(string name,string text,EventHandler click,params string[] items)
		{
			ToolStripMenuItem menu=new ToolStripMenuItem(text);
			menu.Name=name;
			for(int i=0;i<items.Length;i+=2)
			{
				ToolStripMenuItem item=new ToolStripMenuItem(items[i+1]);
				item.Name=items[i];
				item.Click+=click;
				menu.DropDownItems.Add(item);
			}
			return menu;
		}
	}
}
