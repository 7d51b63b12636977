/*
 * Runs tools from the main menu: a document is picked from the Open or Tools menu, then Tools >
 * Hypercube runs the tool for that document. Modal dialogs and message boxes block the click that
 * opens them, so Run starts a Windows Forms timer before the action. Its ticks still reach the UI
 * thread inside a modal loop, so they click OK on message boxes and hand other modal forms, one
 * per tick, to the test's steps. Pump keeps the message loop going while a background thread
 * writes files. InNewFolder gives tools that write relative paths an empty working folder. Find,
 * Press and All reach controls by name, by caption or by type anywhere in the control tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Fentero.Forms;
using Intellisense;
using Xunit;
using static App;

/// <summary>Tools > Hypercube of the documents, the calculator, the modes and Restart with libraries, run from the menus.</summary>
public class FenteroToolTests
{
    /// <summary>
    /// Takes the first control with that name at any depth; when there is none, indexing the empty
    /// result throws.
    /// </summary>
    static Control Find(Control f, string name) => f.Controls.Find(name, true)[0];
    /// <summary>
    /// Carriage returns are removed, so expected texts use "\n" only.
    /// </summary>
    static string Console(Form f) => Find(f, "Console").Text.Replace("\r", "");
    /// <summary>
    /// The click is posted with BeginInvoke, so the timer tick returns before a dialog opened by
    /// the click starts its own modal loop. Ampersands that mark access keys are removed before
    /// captions are compared, and First throws when no button matches.
    /// </summary>
    static void Press(Control c, string text) => c.BeginInvoke((Action)All<Button>(c).First(b => b.Text.Replace("&", "") == text).PerformClick);
    /// <summary>
    /// Depth first: each control comes before its own children, over the whole tree.
    /// </summary>
    static IEnumerable<T> All<T>(Control c) where T : Control => c.Controls.Cast<Control>().SelectMany(k => (k is T t ? new[] { t } : new T[0]).Concat(All<T>(k)));

    /// <summary>
    /// Runs action while a timer answers each message box with OK and hands the newest other modal
    /// form to the next step, one step a tick; returns the message boxes' texts.
    /// </summary>
    static List<string> Run(Action action, params Action<Form>[] steps)
    {
        var texts = new List<string>();
        int next = 0;
        // 200 ms between ticks; each tick does at most one thing, answering one box or running one
        // step.
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            // The newest form that is modal or whose type name says it is a message box.
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal || x.GetType().Name.Contains("MessageBox"));
            if (f != null && f.GetType().Name.Contains("MessageBox"))
            {
                // The message text is read from a non-public field named msgbox_text.
                texts.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                Press(f, "OK");
            }
            else if (f != null && next < steps.Length)
                steps[next++](f);
        };
        timer.Start();
        // The timer is stopped and disposed even when the action throws, so it cannot click boxes
        // in later tests.
        try { action(); }
        finally { timer.Stop(); timer.Dispose(); }
        return texts;
    }

    /// <summary>Keeps the message loop going until done holds.</summary>
    static void Pump(Func<bool> done)
    {
        // At most 3000 rounds of 50 ms, about 150 seconds; after that it returns even when done is
        // false, and the caller's assertions fail.
        for (int i = 0; i < 3000 && !done(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(50);
        }
    }

    /// <summary>A dialog's grid: the text boxes of its inner panel, numbered 1, 2, ... box by box.</summary>
    static void Fill(Form d, int skip = 0)
    {
        // The last panel in depth-first order is taken as the grid, and its boxes are numbered in
        // the order of its Controls collection.
        var grid = All<Panel>(d).Last().Controls;
        // Worked example: with 12 boxes and skip 1, boxes 1 to 11 get "1" to "11" and the last
        // keeps its text.
        for (int i = 0; i < grid.Count - skip; i++) grid[i].Text = (i + 1).ToString();
    }

    /// <summary>Runs action in a fresh working folder, where the tools write their files.</summary>
    static string InNewFolder(Action action)
    {
        string dir = Path.Combine(Path.GetTempPath(), "fentero-tools-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string cwd = Directory.GetCurrentDirectory();
        // The tool writes its files into dir; the old directory comes back in finally, and dir is
        // returned only when the action does not throw.
        Directory.SetCurrentDirectory(dir);
        try { action(); }
        finally { Directory.SetCurrentDirectory(cwd); }
        return dir;
    }

    [Fact]
    public void HypercubeShowsTheCubeOfTheNamedProductionAndTheModesGetAndPutItsValues()
    {
        using (var f = Start())
        {
            // An empty Dim box makes no cube, and no error.
            Assert.Empty(Run(() => Click(f, "toolsToolStripMenuHypercube"), d => { All<TextBox>(d).First().Text = ""; Press(d, "OK"); }));
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), c => c.GetType().Name == "hyCube");
            // The dialog's default values give the cube named N_2*N_2.
            Run(() => Click(f, "toolsToolStripMenuHypercube"), d => Press(d, "OK"));
            Form window = Application.OpenForms.Cast<Form>().Last(c => c.GetType().Name == "hyCube");
            Assert.Equal("Normal: N_2*N_2", window.Text);
            Control display = ((TabControl)window.Controls[0]).TabPages[0].Controls[0];
            string cube = display.Text.Replace("\r", "");
            // Getvalues copies the cube window's display text into the console.
            Click(f, "modesToolStripMenuGetvalues");
            Assert.Equal(cube, Console(f));
            // Durer's square, numbered from 0, read back into the cube; its window shows it too.
            string durer = "15 02 01 12 \n04 09 10 07 \n08 05 06 11 \n03 14 13 00 \n";
            // Putvalues parses the console's numbers into the cube; the console then shows the
            // square followed by its qualification, and the window's display matches it.
            Find(f, "Console").Text = durer;
            Click(f, "modesToolStripMenuPutvalues");
            Assert.StartsWith(durer + "analitic numberrange ok\tOK\tOK\tnot-pan-2-agonal", Console(f));
            Assert.Equal(Console(f), display.Text.Replace("\r", ""));
            window.Close();
            // With the window closed, the modes still work on the cube that was made.
            Click(f, "modesToolStripMenuDisplayConnectivities");
            Assert.StartsWith("analitic numberrange ok\nOK\tOK\tnot-pan-2-agonal", Console(f));
            Click(f, "modesToolStripMenuListStructureData");
            Assert.Equal("Type 12", Console(f));
            Click(f, "modesToolStripMenuSquareStructureData");
            Assert.Equal("NORM\n1-pan horz\n1-pan vert", Console(f));
        }
    }

    [Fact]
    public void TheModesWithoutACubeSayHowToMakeOne()
    {
        using (var f = Start())
            foreach (string mode in new[] { "Getvalues", "Putvalues", "DisplayConnectivities", "ListStructureData", "SquareStructureData" })
            {
                Click(f, "modesToolStripMenu" + mode);
                // Each of the five modes gives the same hint when no cube exists.
                Assert.Equal("There is no cube yet: Tools > Hypercube makes one.", Console(f));
            }
    }

    [Fact]
    public void FenteRotructureOpensTheChosenCubeFileInAHypercubeTabpage()
    {
        using (var f = Start())
        {
            // With the Hypercube document open, the tool's dialog offers a file, set in its second
            // plain ComboBox; the exact type test leaves out ComboBox subclasses.
            Click(f, "fileOpenHypercubeToolStripMenuItem");
            Run(() => Click(f, "toolsToolStripMenuHypercube"), d =>
            {
                All<ComboBox>(d).Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = "Cubes.xml";
                Press(d, "Open");
            });
            // The newest open form is the one the Open button made.
            Form window = Application.OpenForms.Cast<Form>().Last();
            var page = (TelroTro.HypercubeTabpage)((TabControl)window.Controls[0]).TabPages[0];
            Assert.Equal("Cubes.xml", page.Text);
            // The page's single list box names the cubes from Cubes.xml.
            Assert.Contains("SQUARE : Lo Shu", All<ListBox>(page).Single().Items.Cast<string>());
            window.Close();
        }
    }

    [Fact]
    public void TheDialogsOfLatinTraversalAndStructureToolsWriteOnlyAFullMatrixToTheConsole()
    {
        using (var f = Start())
        {
            // Each entry pairs a document's menu item with the console text of a fully numbered
            // grid. The latin square's 3 by 4 grid reads column by column, the other two grids row
            // by row.
            foreach (var doc in new[] {
                new[] { "fileOpenLatinSquareToolStripMenuItem", "1 4 7 10\n2 5 8 11\n3 6 9 12\n" },
                new[] { "toolsToolStripMenuTraversalTools", "1 2 3\n4 5 6\n7 8 9\n10 11 12\n" },
                new[] { "toolsToolStripMenuStructureTools", "1 2\n3 4\n5 6\n7 8\n" } })
            {
                Click(f, doc[0]);
                string description = Console(f);
                // With one box left empty, OK writes nothing, and the console keeps the document's
                // description.
                Run(() => Click(f, "toolsToolStripMenuHypercube"), d => { Fill(d, 1); Press(d, "OK"); });
                Assert.Equal(description, Console(f));
                Run(() => Click(f, "toolsToolStripMenuHypercube"), d => { Fill(d); Press(d, "OK"); });
                Assert.Equal(doc[1], Console(f));
            }
        }
    }

    [Fact]
    public void KnightJumpCheckReportsOnlyAFullGrid()
    {
        using (var f = Start())
        {
            Click(f, "toolsToolStripMenuTraversalTools");
            // Steps: Check with one empty box, Check with a full grid, then Cancel; only the full
            // grid gives a message box.
            var texts = Run(() => Click(f, "toolsToolStripMenuHypercube"),
                d => { Fill(d, 1); Press(d, "Check"); }, d => { Fill(d); Press(d, "Check"); }, d => Press(d, "Cancel"));
            Assert.Single(texts);
            Assert.StartsWith("Matrix ", texts[0]);
        }
    }

    [Fact]
    public void MagicToolsWriteTheSpreadsheetOfTheCubeAndStartItsProgram()
    {
        using (var f = Start())
        {
            Click(f, "toolsToolStripMenuMagictools");
            // OK on a non-numeric order is refused, and the dialog stays for a number.
            Func<Form, TextBox> order = d => d.Controls.OfType<TextBox>().ElementAt(1);
            // The refused OK gives one message, and the dialog stays open; the second step sets
            // the order and the last box, the power, to 3.
            Assert.Equal(new[] { "dim, order or power wrong" }, Run(() => Click(f, "toolsToolStripMenuHypercube"),
                d => { order(d).Text = "x"; Press(d, "OK"); }, d => { order(d).Text = "3"; All<TextBox>(d).Last().Text = "3"; Press(d, "OK"); }));
            string sheets = Path.Combine(TestHome.FenteRo, "SpreadSheets");
            // WaitRecorded gives what the started program received: the SpreadSheets folder and
            // the file name, joined by "|".
            Assert.Equal(sheets + "|TestSpreadSheet.xml", TestHome.WaitRecorded());
            string xml = File.ReadAllText(Path.Combine(sheets, "TestSpreadSheet.xml"));
            Assert.Contains("<Worksheet ss:Name=\"SheetName\">", xml);
            // Power 3: the heading row sums the cubes of the broken diagonal one row below the main one.
            Assert.Contains("=SUM(POWER(R[2]C[3],3),POWER(R[3]C[4],3),POWER(R[1]C[5],3))", xml);
        }
    }

    [Fact]
    public void GeometryAndAlgebraToolsWriteThePythagorasAndOrder04SquaresReports()
    {
        using (var f = Start())
        {
            Click(f, "toolsToolStripMenuGeometryTools");
            // The geometry dialog is closed by a posted Close, and the tool then writes its report
            // into the new folder.
            string dir = InNewFolder(() => Run(() => Click(f, "toolsToolStripMenuHypercube"), d => d.BeginInvoke((Action)d.Close)));
            Assert.Contains("ptc(65) = 4", File.ReadAllText(Path.Combine(dir, "PythagoreanTriplets.rtf")));
            Click(f, "toolsToolStripMenuAlgebraTools");
            // The algebra tool opens no dialog; it writes the HTML report into Documents and shows
            // its path in the console.
            Click(f, "toolsToolStripMenuHypercube");
            string html = Path.Combine(TestHome.Documents, "SquaresOrder_4_Groups.html");
            Assert.Equal(html, Console(f));
            Assert.Contains("<title>Order 04 square group theory</title>", File.ReadAllText(html));
        }
    }

    [Fact]
    public void CombinationToolsIterateTheSquaresAndCubesOnTheirOwnThread()
    {
        using (var f = Start())
        {
            Click(f, "toolsToolStripMenuCombinationTools");
            // The form's private doc object holds the thread that does the iteration.
            object doc = typeof(FenteroForm).GetField("doc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
            string squares = null, cubes = null;
            // The tesseracts take hours: the thread is stopped once the cubes are written.
            string dir = InNewFolder(() =>
            {
                Click(f, "toolsToolStripMenuHypercube");
                string file = Path.Combine(Directory.GetCurrentDirectory(), "tessercubes.txt");
                // Waits until the cubes file has a line starting "51678: ".
                Pump(() => File.Exists(file) && File.ReadAllText(file).Contains("\n51678: "));
                ((Thread)doc.GetType().GetField("iteration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(doc)).Abort();
                squares = File.ReadAllText("tessersquares.txt");
                cubes = File.ReadAllText("tessercubes.txt");
            });
            // The working folder is removed before the counts are checked.
            Directory.Delete(dir, true);
            // 4x4 squares and 4x4x4 cubes of zeros and ones with two ones on every line.
            Assert.Equal(90, Regex.Matches(squares, @"(?m)^\d+: ").Count);
            Assert.Equal(51678, Regex.Matches(cubes, @"(?m)^\d+: ").Count);
        }
    }

    [Fact]
    public void TheCalculatorComputesFractionsAndBinomialsFromItsKeypad()
    {
        using (var f = Start())
        {
            Click(f, "fileOpenCalculatorToolStripMenuItem");
            Control panel = Find(f, "matrixPanel").Controls[0];
            Func<string, Button> button = t => All<Button>(panel).First(b => b.Text == t);
            // Worked example: 1/2 - 1/3 = 3/6 - 2/6 = 1/6.
            Find(panel, "x").Text = "1/2";
            Find(panel, "y").Text = "1/3";
            button("-").PerformClick();
            Assert.Equal("1/6", Find(panel, "result").Text);
            // Keypad keys type into the focused box: clr, 1, 0 give x = 10, and clr, 3 give y = 3.
            Find(panel, "x").Focus();
            foreach (string key in new[] { "clr", "1", "0" }) button(key).PerformClick();
            Find(panel, "y").Focus();
            foreach (string key in new[] { "clr", "3" }) button(key).PerformClick();
            button("Binomial").PerformClick();
            // Worked example: 10 choose 3 = 10 * 9 * 8 / 6 = 120.
            Assert.Equal("120", Find(panel, "result").Text);
        }
    }

    [Fact]
    public void DevelopShowsTheUserToolControlFileAndItsSourceWithColoursAndCompletion()
    {
        using (var f = Start())
        {
            // Its references load without an error box.
            Assert.Empty(Run(() => Click(f, "modesToolStripMenuDevelop")));
            var editor = (IntellisenseTextBox)Find(f, "matrixPanel").Controls[0];
            IntellisenseEditor code = editor.sourceRTB;
            Assert.Contains("<EventDefinition name=\"User message\" event=\"ShowMessage\"/>", editor.sourceXmlRTB.Text);
            Assert.Contains("public void ShowMessage()", code.Text);
            // System.dll's Microsoft.Win32.SystemEvents is no part of its System tree.
            TreeNode system = All<TreeView>(editor).Single().Nodes[0].Nodes[0];
            Assert.Contains("Uri", system.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.DoesNotContain("ft", system.Nodes.Cast<TreeNode>().Select(n => n.Text));
            foreach (string keyword in new[] { "class", "void" })
            {
                code.Select(code.Text.IndexOf(keyword), keyword.Length);
                // Keywords in the source pane are coloured blue.
                Assert.Equal(Color.Blue.ToArgb(), code.SelectionColor.ToArgb());
            }
            // "MessageBox." on a new line lists MessageBox's methods, "S" filters them; then "Application.R".
            ListBox list = All<ListBox>(code).Single();
            // Typing "MessageBox." then S lists only entries starting with "Show(".
            string[] shown = Type(code, "MessageBox", 'S');
            Assert.Contains("Show(System.String)", shown);
            Assert.All(shown, i => Assert.StartsWith("Show(", i));
            Assert.Contains("Run(System.Windows.Forms.Form)", Type(code, "Application", 'R'));
            // A click on the first character of the XML pane, which has no outline, changes nothing.
            Point p = editor.sourceXmlRTB.GetPositionFromCharIndex(0);
            // OnMouseDown is protected and is reached through reflection; the point is one pixel
            // inside the first character.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor.sourceXmlRTB, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X + 1, p.Y + 1, 0) });
            // Opened in the same editor: a control file referencing an .exe, its source a using line
            // and an enum; one completion list, of the .exe's types. Saved twice, all is kept.
            string xml = Path.Combine(InNewFolder(() => { }), "Tool.xml"), cs = Path.ChangeExtension(xml, ".cs");
            File.WriteAllText(xml, "<root><Compilation name=\"Tool.dll\"><References><Reference name=\"Fentero.exe\"/></References></Compilation></root>");
            File.WriteAllText(cs, "using Fentero;\npublic enum Mode\n{\n\tA\n}\n");
            editor.OpenFile(xml);
            // Referencing Fentero.exe makes "Forms." followed by F list FenteroForm.
            Assert.Contains("FenteroForm", Type(code, "Forms", 'F'));
            editor.SaveFile();
            code.AppendText("\n// saved again");
            editor.SaveFile();
            // After two saves the file still starts with the original source and ends with the
            // appended line.
            Assert.StartsWith("using Fentero;\npublic enum Mode\n{\n\tA\n}\n", File.ReadAllText(cs));
            Assert.EndsWith("// saved again\n", File.ReadAllText(cs));
            // A class's fields are kept as they are.
            File.WriteAllText(cs, "namespace Tool\n{\n\tpublic class User\n\t{\n\t\tint count;\n\t\tint total;\n\t}\n}\n");
            editor.OpenFile(xml);
            editor.SaveFile();
            Assert.Contains("\t\tint count;\n\t\tint total;\n\t}", File.ReadAllText(cs));
        }
    }

    /// <summary>Types word, '.' and c on a new line of the editor; the completion list's items.</summary>
    static string[] Type(IntellisenseEditor code, string word, char c)
    {
        MethodInfo key = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
        MethodInfo press = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
        // Each call adds a new line at the end, so the editor's text builds up over calls.
        code.AppendText("\n\t" + word);
        code.Select(code.TextLength, 0);
        // Calling the handlers does not insert text, so the '.' is appended by hand after its key
        // events.
        key.Invoke(code, new object[] { new KeyEventArgs(Keys.OemPeriod) });
        press.Invoke(code, new object[] { new KeyPressEventArgs('.') });
        code.AppendText(".");
        code.Select(code.TextLength, 0);
        // Letter keys have the code of the upper-case character. The filter character reaches only
        // the handlers, so the text keeps just the word and the '.'.
        key.Invoke(code, new object[] { new KeyEventArgs((Keys)char.ToUpper(c)) });
        press.Invoke(code, new object[] { new KeyPressEventArgs(c) });
        ListBox list = All<ListBox>(code).Single();
        // A hidden list counts as no completion and gives an empty array.
        return list.Visible ? list.Items.Cast<string>().ToArray() : new string[0];
    }

    [Fact]
    public void RestartWithLibrariesBuildsTheUserToolThatTheRestartedProgramOffers()
    {
        // bin is the test output folder without a trailing '/'; the fake bin folder lives under
        // Documents.
        string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'), fake = Path.Combine(TestHome.Documents, "bin");
        // The program is started again through "mono": here the recorder.
        Directory.CreateDirectory(fake);
        // A symbolic link named mono points to the recorder, and PATH lists its folder first, so a
        // restart runs the recorder instead.
        System.Diagnostics.Process.Start("ln", "-sf " + TestHome.Recorder + " " + Path.Combine(fake, "mono")).WaitForExit();
        string path = Environment.GetEnvironmentVariable("PATH"), cwd = Directory.GetCurrentDirectory();
        Environment.SetEnvironmentVariable("PATH", fake + ":" + path);
        // Working in bin puts UserTool.xml and UserTool.dll there, and finally deletes them.
        Directory.SetCurrentDirectory(bin);
        try
        {
            var f = Start();
            // An edit made in Develop is saved before the tool is compiled.
            Click(f, "modesToolStripMenuDevelop");
            var editor = (IntellisenseTextBox)Find(f, "matrixPanel").Controls[0];
            editor.sourceRTB.Text = editor.sourceRTB.Text.Replace("Hello from the user tool", "Hello from the edited tool");
            // The action clicks Restart and then pumps until the window is disposed; the one
            // message box reports the compilation.
            Assert.Equal(new[] { "Compilation successfull" }, Run(() => { Click(f, "filesToolStripMenuRestartWithLibraries"); Pump(() => f.IsDisposed); }));
            // The recorder received bin and the program's assembly path.
            Assert.Equal(bin + "|" + typeof(FenteroForm).Assembly.Location, TestHome.WaitRecorded());
            using (f = Start())
            {
                // The restarted window offers the compiled tool's "User message" item, which shows
                // the edited text.
                Assert.Equal(new[] { "Hello from the edited tool" }, Run(() => Click(f, "User message")));
                // The handler that loads user.dll calls the method on a User as well.
                File.Copy(Path.Combine(bin, "UserTool.dll"), Path.Combine(bin, "user.dll"), true);
                // AddedToolMenuClick is private; it is handed a MenuItem named after the method to
                // call.
                MethodInfo added = typeof(FenteroForm).GetMethod("AddedToolMenuClick", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.Equal(new[] { "Hello from the edited tool" }, Run(() => added.Invoke(f, new object[] { new MenuItem { Name = "ShowMessage" }, EventArgs.Empty })));
            }
        }
        finally
        {
            // PATH, the working directory and the built files are restored or removed even when an
            // assertion fails.
            Environment.SetEnvironmentVariable("PATH", path);
            Directory.SetCurrentDirectory(cwd);
            File.Delete(Path.Combine(bin, "UserTool.xml"));
            File.Delete(Path.Combine(bin, "UserTool.dll"));
            File.Delete(Path.Combine(bin, "user.dll"));
        }
    }
}
