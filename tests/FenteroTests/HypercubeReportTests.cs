/*
 * Exercises a cube display's report actions by opening its TabControl in a real form, sending a
 * right-click message to raise the context menu, clicking an item by its text and reading the
 * named result page. Click is the shared driver. Type wraps it so that a modal input dialog opened
 * by the click gets its first text box filled by a polling timer before Ui.Answer confirms it.
 * Cubes come from the shipped Cubes.xml, from literal arrays or from productions such as N_2*N_3.
 * The Excel tests read the SpreadsheetML file written under SpreadSheets and wait on TestHome's
 * record of the started program.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;
using H = TelroTro.Hypercube<TelroTro.Numeric<int>, int>;

/// <summary>The cube window's reports: its display TabControl and the context menu items.</summary>
public class HypercubeReportTests
{
    /// <summary>
    /// Order-4 square of 1 to 16 whose rows, columns and diagonals all sum to 34: 1+8+13+12,
    /// 1+14+4+15, 1+11+16+6 and 12+2+5+15. Its broken diagonals sum to 34 too, e.g. 8+2+9+15.
    /// </summary>
    static readonly int[][] Pan = { new[] { 1, 8, 13, 12 }, new[] { 14, 11, 2, 7 }, new[] { 4, 5, 16, 9 }, new[] { 15, 10, 3, 6 } };

    static H LoShu()
    {
        TestHome.Ready();
        // Lo Shu is read by key from the shipped file. Its rows are 2 7 6 / 9 5 1 / 4 3 8,
        // numbered 1 to 9.
        return new H(Path.Combine(TestHome.FenteRo, "fentero"), "Cubes.xml", "SQUARE : Lo Shu");
    }

    /// <summary>Opens the cube's display in a form and clicks the context menu item; dialog runs while it is open.</summary>
    static TabControl Click(H h, string item, Action<Action> dialog = null)
    {
        TestHome.Ready();
        TabControl tc = h._tabControl("cube", false);
        Form form = new Form();
        form.Controls.Add(tc);
        // Showing the form puts the control on screen, so PointToScreen below gives real screen
        // coordinates.
        form.Show();
        // A right click: WM_CONTEXTMENU at the control's corner opens the menu on it.
        Point at = tc.PointToScreen(new Point(5, 5));
        // lParam packs the screen point as Y in the high 16 bits and X in the low 16 bits. For
        // example, a point at (105, 205) becomes 205 << 16 | 105.
        Message m = Message.Create(tc.Handle, 0x7B, tc.Handle, (IntPtr)(at.Y << 16 | at.X));
        // WndProc is protected, so reflection hands the message straight to the control's own
        // handling, which opens its ContextMenuStrip.
        typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tc, new object[] { m });
        // First throws if no item has exactly this text. The click runs inside dialog, so Type can
        // answer a modal dialog while PerformClick has not yet returned. With no dialog the click
        // just runs.
        ToolStripItem mi = tc.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == item);
        (dialog ?? (a => a()))(() => mi.PerformClick());
        tc.ContextMenuStrip.Close();
        return tc;
    }

    static string Page(TabControl tc, string text) =>
        tc.TabPages.Cast<TabPage>().First(p => p.Text == text).Controls[0].Text;

    /// <summary>Types text into the first box of the dialog that action opens; Ui.Answer presses OK.</summary>
    static Action<Action> Type(string text) => action =>
    {
        // A Forms timer ticks on the UI thread, so it still fires while the dialog's modal loop is
        // pumping messages.
        var timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // The newest modal form is taken as the dialog. Until one opens, the tick returns and
            // polling goes on every 50 ms.
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal);
            if (f == null) return;
            // Stopping before writing keeps later ticks from rewriting the box or touching other
            // modal forms.
            timer.Stop();
            f.Controls.OfType<TextBox>().First().Text = text;
        };
        timer.Start();
        // The finally disposes the timer even when the action or Ui.Answer throws.
        try { Ui.Answer(action, "OK"); }
        finally { timer.Dispose(); }
    };

    [Fact]
    public void SummationShowsTheMagicSumsOfASquare()
    {
        string sums = Page(Click(LoShu(), "summation"), "Sums");
        // Lo Shu holds each of 1 to 9 once, so their total of 45 spread over three rows gives a
        // magic sum of 15.
        Assert.Contains("regular numberrange ok", sums);
        Assert.Contains("1-Magic Sum = 15", sums);
        // Rows and columns all sum to 15, so only broken diagonals are listed.
        Assert.Contains("Pf(05) = {0,1}\r\n\r\nPf(06)", sums);
    }

    [Fact]
    public void PatternCheckSumsTheShippedPatterns()
    {
        string patterns = Page(Click(new H(Pan), "pattern check"), "Patterns");
        // The 2x2 block report is the pattern's X grid followed by four rows of four tab-led sums,
        // each 34. For example, the top-left block gives 1+8+14+11 = 34.
        string row = string.Concat(Enumerable.Repeat("\t34", 4)) + "\r\n";
        Assert.Contains("test Pattern 2x2 block\r\n\tX\tX\r\n\tX\tX\r\n" + string.Concat(Enumerable.Repeat(row, 4)), patterns);
        Assert.Contains("test Pattern 3x3 corners", patterns);
    }

    [Fact]
    public void ExcelSpreadsheetWritesTheSheetAndStartsTheProgram()
    {
        Click(LoShu(), "Excel Spreadsheet");
        // WaitRecorded returns what the started program was given: the spreadsheet folder and the
        // file name joined by '|'.
        Assert.Equal(Path.Combine(TestHome.FenteRo, "SpreadSheets") + "|TestSpreadSheet.xml", TestHome.WaitRecorded());
        XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
        XElement sheet = XDocument.Load(Path.Combine(TestHome.FenteRo, "SpreadSheets", "TestSpreadSheet.xml")).Root.Element(ss + "Worksheet");
        Assert.Equal("SheetName", (string)sheet.Attribute(ss + "Name"));
        // Cells styled NumberCel carry the square's numbers in document order, so Lo Shu's three
        // rows read as one run.
        Assert.Equal("2 7 6 9 5 1 4 3 8", string.Join(" ", sheet.Descendants(ss + "Cell")
            .Where(c => (string)c.Attribute(ss + "StyleID") == "NumberCel").Select(c => c.Value)));
        Assert.NotNull(sheet.Parent.Element(ss + "Styles"));
        // Every Formula attribute must begin with '='. Assert.All also passes when there are none.
        Assert.All(sheet.Descendants(ss + "Cell").Attributes(ss + "Formula"), f => Assert.StartsWith("=", f.Value));
        // A template without WorksheetOptions is copied all the same.
        string template = Path.Combine(TestHome.FenteRo, "SpreadSheets", "EmptySpreadSheet.xml"), shipped = File.ReadAllText(template);
        // Singleline lets '.' cross line breaks, so the greedy match cuts everything from the
        // first opening WorksheetOptions tag to the last closing one.
        File.WriteAllText(template, Regex.Replace(shipped, "<WorksheetOptions.*</WorksheetOptions>", "", RegexOptions.Singleline));
        // The export runs on a pool thread with a 20-second limit, so a hang fails the assertion
        // instead of blocking the run. The shipped template is written back in every case.
        try { Assert.True(Task.Run(() => LoShu().ExcelSpreadsheet("Lo Shu", false)).Wait(20000)); }
        finally { File.WriteAllText(template, shipped); }
        // Waits for the record of this second export as well.
        TestHome.WaitRecorded();
    }

    [Fact]
    public void ExcelOctantsSheetOfAnOrder16SquareHasWholeFormulas()
    {
        TestHome.Ready();
        // With first argument 2 and order 16 the sheet gains an Octants page. Its OFFSET formulas
        // take 8 by 8 ranges from SheetName, as the last two OFFSET arguments give height and
        // width.
        new H(2, 16, "N_16").ExcelSpreadsheet("N_16", false);
        TestHome.WaitRecorded();
        string xml = File.ReadAllText(Path.Combine(TestHome.FenteRo, "SpreadSheets", "TestSpreadSheet.xml"));
        Assert.Contains("ss:Name=\"Octants\"", xml);
        Assert.Contains("OFFSET(SheetName!R6C2,R2C3+(R2C5+0)*19+2,R2C4+1,8,8)", xml);
        // The same production with first argument 3 writes the pilar sums.
        new H(3, 16, "N_16").ExcelSpreadsheet("N_16", false);
        TestHome.WaitRecorded();
        xml = File.ReadAllText(Path.Combine(TestHome.FenteRo, "SpreadSheets", "TestSpreadSheet.xml"));
        Assert.Contains("pilar sums", xml);
        // The pattern matches any Formula value whose first character is not '=', and no such
        // value may occur.
        Assert.DoesNotMatch("ss:Formula=\"[^=]", xml);
    }

    [Fact]
    public void QualifyTellsMagicAndPan()
    {
        string qual = Page(Click(new H(Pan), "qualify"), "Qualification");
        // All three checks of Pan report OK, unlike the not-pan-2-agonal that Lo Shu gets below.
        Assert.Contains("regular numberrange ok\r\nOK\tOK\tOK\r\n", qual);
        Assert.Contains("\r\nNORM\r\n1-pan horz\r\n-1-pan horz1-pan vert\r\n", qual);
        Assert.DoesNotContain("Quarterpan", qual);
    }

    [Fact]
    public void QualificationRulesForNonPanAndBrokenSquares()
    {
        H loShu = LoShu();
        // Lo Shu fails only the pan check: broken diagonals such as 7+1+4 = 12 miss 15.
        Assert.Equal("regular numberrange ok\r\nOK\tOK\tnot-pan-2-agonal\r\n", loShu.QualificationString());
        Assert.Equal(12, loShu.Typing());
        Assert.Equal(8, new H(Pan).Typing());
        // Diagonals that sum do not make a square whose rows don't sum magic.
        Assert.StartsWith("analitic numberrange ok\r\nnot-1-agonal\tnot-2-agonal\t", new H(2, 4, "N_2*N_2").QualificationString());
        // Each of 0 and 1 occurs twice, so the number range check fails and Typing gives -1.
        H twice = new H(new[] { new[] { 0, 1 }, new[] { 1, 0 } });
        Assert.StartsWith("\tnumberrange ERROR", twice.SquareQualifier());
        Assert.Equal(-1, twice.Typing());
        H rectangle = new H(Path.Combine(TestHome.FenteRo, "fentero"), "Cubes.xml", "RECTANGLE : Three by two");
        Assert.Equal("analitic numberrange ok\r\nnot-1-agonal\tnot-2-agonal\tnot-pan-2-agonal\r\n", rectangle.QualificationString());
    }

    [Fact]
    public void ComponentsSplitTheDigits()
    {
        // The numbers 0 to 8 split into base-3 digits. Component 0 holds the last digit and
        // component 1 the first, so 5 (digits 1,2) shows 2 in component 0 and 1 in component 1.
        string comps = Page(Click(new H(new[] { new[] { 0, 1, 2 }, new[] { 3, 4, 5 }, new[] { 6, 7, 8 } }), "components"), "components");
        Assert.Contains("component 0\r\n0 1 2 \r\n0 1 2 \r\n0 1 2 \r\n", comps);
        Assert.Contains("component 1\r\n0 0 0 \r\n1 1 1 \r\n2 2 2 \r\n", comps);
    }

    [Fact]
    public void FactorComponentsUndoAComposition()
    {
        // Factoring the order-6 composition gives back the outer order-2 square and the inner
        // order-3 square, each numbered from 0 row by row.
        string facts = Page(Click(new H(2, 6, "N_2*N_3"), "factor-components"), "factor-components");
        Assert.Contains("outer factor order 2\r\n0 1 \r\n2 3 \r\n", facts);
        Assert.Contains("inner factor order 3\r\n0 1 2 \r\n3 4 5 \r\n6 7 8 \r\n", facts);
    }

    [Fact]
    public void ModifyAddsTheModifiedCube()
    {
        // ^[1,0] transposes Lo Shu and the new display numbers from 0, so Lo Shu's first column 2
        // 9 4 becomes the row 1 8 3. The result opens in tab 1 as a nested TabControl titled with
        // the modifier.
        TabControl tc = Click(LoShu(), "Modify", Type("^[1,0]"));
        Assert.Contains("1 8 3 \r\n6 4 2 \r\n5 0 7 \r\n", Page((TabControl)tc.TabPages[1].Controls[0], "display"));
        Assert.Equal("display^[1,0]", tc.TabPages[1].Text);
    }

    [Fact]
    public void DynamicNumberingRenumbersByAProduction()
    {
        // #[1,0] swaps the two base-3 digits of each zero-based number. Lo Shu from 0 is 1 6 5 / 8
        // 4 0 / 3 2 7, so 1 (digits 0,1) becomes 3, 6 (2,0) becomes 2, and 5 (1,2) becomes 7.
        TabControl tc = Click(LoShu(), "Dynamic Numbering", Type("#[1,0]"));
        Assert.Equal("{#[1,0]} display", tc.TabPages[1].Text);
        Assert.Contains("3 2 7 \r\n8 4 0 \r\n1 6 5 \r\n", Page((TabControl)tc.TabPages[1].Controls[0], "display"));
    }
}
