/*
 * Starts the main window through App.Start, clicks menu items by their names through App.Click and
 * reads the results from the control named Console. Description reads one document's text in one
 * language from Descriptions.xml, loading the file again on each call so it sees what the program
 * has just saved. Several tests write Setup.xml or Descriptions.xml under TestHome.FenteRo, so
 * later tests run against the files those tests leave behind.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Fentero.Forms;
using Xunit;
using static App;

/// <summary>The main window as Program starts it, driven through its menus.</summary>
public class FenteroFormTests
{
    /// <summary>
    /// The settings file that the Setup menu shows and the Files menu saves.
    /// </summary>
    static readonly string Setup = Path.Combine(TestHome.FenteRo, "Setup.xml");
    static readonly string Descriptions = Path.Combine(TestHome.FenteRo, "Descriptions.xml");

    /// <summary>
    /// Find searches every nested control and takes the first one named Console.
    /// </summary>
    static Control Console(Form f) => f.Controls.Find("Console", true)[0];
    static string Description(string doc, string language = "English") => XElement.Load(Descriptions).Element(doc).Element(language).Value;

    [Fact]
    public void OpensWithItsMenusAndDescription()
    {
        using (var f = Start())
        {
            Assert.Equal("Hypercube", f.Text);
            Assert.Equal(new[] { "Setup", "Files", "Languages", "Modes", "Tools", "Square", "Cube", "Help" },
                Menu(f).Items.Cast<ToolStripItem>().Select(i => i.Text));
            // At start the console shows the hyperManager description.
            Assert.Equal(Description("hyperManager"), Console(f).Text);
        }
    }

    [Fact]
    public void QuickZoomShowsTheMatrixPanelEnlargedBesideTheConsole()
    {
        using (var f = Start())
        {
            // The calculator entry fills the zoomed panel at the left of splitContainer3.
            Click(f, "fileOpenCalculatorToolStripMenuItem");
            var panels = (SplitContainer)f.Controls.Find("splitContainer3", true)[0];
            Control zoom = panels.Panel1.Controls[0];
            // The zoom has a width and ends before the console's panel begins.
            Assert.True(zoom.Width > 0 && panels.Panel1.Right <= panels.Panel2.Left);
            Assert.Same(Console(f), panels.Panel2.Controls[0]);
            var bmp = new Bitmap(zoom.Width, zoom.Height);
            zoom.DrawToBitmap(bmp, new Rectangle(Point.Empty, zoom.Size));
            // the calculator's x box, at (60, 10) in the panel, drawn at twice that place
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(300, 40).ToArgb());
        }
    }

    [Fact]
    public void SetupFilesAreShownEditedAndSavedInTheConsole()
    {
        using (var f = Start())
        {
            Click(f, "setupToolStripMenuDescriptions");
            Assert.Equal(File.ReadAllText(Descriptions), Console(f).Text);
            Click(f, "setupToolStripMenuSetup");
            Assert.Equal(File.ReadAllText(Setup), Console(f).Text);
            // An XML comment inside the root keeps the file valid and leaves a mark to search for
            // after saving.
            Console(f).Text = Console(f).Text.Replace("</Setup>", "<!-- saved --></Setup>");
            Click(f, "filesToolStripMenuSaveSetup");
            Assert.Contains("<!-- saved -->", File.ReadAllText(Setup));
            // Normal mode brings back the start description.
            Click(f, "modesToolStripMenuNormal");
            Assert.Equal(Description("hyperManager"), Console(f).Text);
        }
    }

    [Fact]
    public void ExitAsksToSaveAChangedSetup()
    {
        // Each answer writes its own mark, so the "No" pass checks that its own mark was not
        // saved, whatever the "Yes" pass left in the file.
        foreach (string answer in new[] { "Yes", "No" })
        {
            var f = Start();
            Click(f, "setupToolStripMenuSetup");
            Console(f).Text = Console(f).Text.Replace("</Setup>", "<!-- " + answer + " --></Setup>");
            // Exit raises a save question, and Ui.Answer gives it this pass's answer.
            Ui.Answer(() => Click(f, "fileExitMenuPro"), answer);
            Assert.True(f.IsDisposed);
            Assert.Equal(answer == "Yes", File.ReadAllText(Setup).Contains("<!-- " + answer + " -->"));
        }
    }

    [Fact]
    public void PortraitAndLandscapeSwitchTheLayoutAndKeepIt()
    {
        var f = Start();
        // The layout switch shows a message box, answered with OK.
        Ui.Answer(() => Click(f, "filesToolStripMenuLandscape"), "OK");
        Assert.True(f.ClientSize.Width > f.ClientSize.Height);
        Assert.Contains("<Landscape value=\"true\" />", File.ReadAllText(Setup));
        Click(f, "fileExitMenuPro");
        // The margins are written to Setup.xml when the program exits.
        Assert.Contains("Margins:220 -30 120", File.ReadAllText(Setup));
        // A second window reads the saved setup and must open in landscape again.
        using (f = Start())
        {
            Assert.True(f.ClientSize.Width > f.ClientSize.Height);
            Ui.Answer(() => Click(f, "filesToolStripMenuPortrait"), "OK");
            Assert.True(f.ClientSize.Width < f.ClientSize.Height);
            Assert.Contains("<Landscape value=\"false\" />", File.ReadAllText(Setup));
        }
    }

    [Fact]
    public void SaveRenameSavesTheEditedDescriptionAndKeepsTheOldFile()
    {
        using (var f = Start())
        {
            Click(f, "fileOpenMagicSquareToolStripMenuItem");
            string old = Console(f).Text;
            Console(f).Text = "Magic square: edited.";
            Click(f, "filesToolStripMenuSaveRename");
            // The edited text replaces the document's English text, and the file as it was before
            // is kept with a .bak suffix.
            Assert.Equal("Magic square: edited.", Description("Hypermagicsquare"));
            Assert.Equal(old, XElement.Load(Descriptions + ".bak").Element("Hypermagicsquare").Element("English").Value);
            // The old text is saved back, so later tests see the shipped description.
            Console(f).Text = old;
            Click(f, "filesToolStripMenuSaveRename");
        }
    }

    [Fact]
    public void LanguagesSwitchTheDescriptions()
    {
        using (var f = Start())
        {
            Click(f, "fileOpenLatinSquareToolStripMenuItem");
            // Switching language also changes the description already on show, and documents
            // opened afterwards come up in Dutch.
            Click(f, "languagesToolStripMenuDutch");
            Assert.Equal(Description("HyperLatinSquare", "Dutch"), Console(f).Text);
            Click(f, "fileOpenMagicSquareToolStripMenuItem");
            Assert.Equal(Description("Hypermagicsquare", "Dutch"), Console(f).Text);
            Click(f, "languagesToolStripMenuEnglish");
            Assert.Equal(Description("Hypermagicsquare"), Console(f).Text);
        }
    }

    [Fact]
    public void EveryOpenAndToolsEntryShowsItsDocument()
    {
        using (var f = Start())
        {
            // The English texts of every document in the file.
            var english = XElement.Load(Descriptions).Elements().Select(d => d.Element("English").Value).ToList();
            // Every entry of the Open submenu, plus Tools entries 2 to 10: Skip(1) leaves out the
            // first, the Hypercube tool.
            var items = Item(Menu(f).Items, "fileOpenToolStripMenuItem").DropDownItems.Cast<ToolStripItem>()
                .Concat(Item(Menu(f).Items, "toolsToolStripMenuItem").DropDownItems.Cast<ToolStripItem>().Skip(1).Take(9)).ToList();
            var shown = items.Select(i => { i.PerformClick(); return Console(f).Text; }).ToList();
            // The 45 clicked entries show 45 different texts, each one some document's English
            // text.
            Assert.Equal(45, shown.Distinct().Count());
            Assert.All(shown, t => Assert.Contains(t, english));
        }
    }

    [Fact]
    public void SquareCubeAndHelpMenus()
    {
        using (var f = Start())
        {
            // The top-level Square and Cube menus each open a hyCube window of order 4.
            Click(f, "Square");
            Click(f, "Cube");
            var cubes = Application.OpenForms.Cast<Form>().Where(c => c.GetType().Name == "hyCube").ToList();
            Assert.Equal(new[] { "Natural square: order 4", "Natural cube: order 4" }, cubes.Select(c => c.Text));
            Assert.All(cubes, c => Assert.Equal("display", ((TabControl)c.Controls[0]).TabPages[0].Text));
            Assert.Contains("64", cubes[1].Controls[0].Controls[0].Controls[0].Text);
            // Closed, so that later searches of Application.OpenForms do not find them.
            cubes.ForEach(c => c.Close());
            Click(f, "Help");
            Assert.Equal(Description("Help"), Console(f).Text);
        }
    }
}
