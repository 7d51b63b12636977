/*
 * Drives the list actions of a HypercubeTabpage by clicking its list's context menu items by text,
 * then checks the result tabs they open or the report files they write. Each test instance gets a
 * fresh temporary folder with three order-4 squares and an empty out folder, and Dispose deletes
 * it again. The shipped Cubes.xml is read where it lies. Report files are named after the source
 * file plus a suffix such as norm, magic or panmagic. The catalogue test instead reads the HTML
 * that Order04Squares writes into TestHome.Documents.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TelroTro;
using Xunit;

/// <summary>
/// The list actions of a HypercubeTabpage, clicked in the list's context menu, on the shipped cube
/// file (first entry: an order-4 magic cube numbered 1 to 64) and on squares of the test's own, and
/// the order-4 squares page.
/// </summary>
public class HypercubeTabpageTests : IDisposable
{
    /// <summary>
    /// A new GUID per instance keeps runs apart. xUnit builds one instance per test, so each test
    /// has its own folder.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "fentero-ht-" + Guid.NewGuid().ToString("N"));
    readonly string outdir;
    static readonly string Shipped = Path.Combine(TestHome.FenteRo, "fentero");

    public HypercubeTabpageTests()
    {
        TestHome.Ready();
        outdir = Path.Combine(dir, "out");
        // The out folder starts empty, so the structure test can list exactly the files the
        // actions wrote.
        Directory.CreateDirectory(outdir);
        // p pandiagonal, m magic, d not magic
        File.WriteAllText(Path.Combine(dir, "squares.xml"), "<FENTERO>"
            + Square("p", "1 8 13 12", "14 11 2 7", "4 5 16 9", "15 10 3 6")
            + Square("m", "16 3 2 13", "5 10 11 8", "9 6 7 12", "4 15 14 1")
            + Square("d", "2 1 3 4", "5 6 7 8", "9 10 11 12", "13 14 15 16")
            + "</FENTERO>");
    }

    /// <summary>
    /// Removes the folder and every report in it, recursively.
    /// </summary>
    public void Dispose() => Directory.Delete(dir, true);

    static string Square(string name, params string[] rows)
    {
        // order is the number of rows given, e.g. four rows give order="4". Each row holds
        // space-separated numbers.
        return "<SQUARE name=\"" + name + "\" order=\"" + rows.Length + "\"><row>" + string.Join("</row><row>", rows) + "</row></SQUARE>";
    }

    HypercubeTabpage Cubes(params string[] actions) => Run(new HypercubeTabpage(Shipped, "Cubes.xml", outdir), actions);

    /// <summary>
    /// The list is the first control of Panel1 in the page's SplitContainer, and the result tabs
    /// are the first control of Panel2. A different layout makes these casts throw.
    /// </summary>
    static ListBox List(HypercubeTabpage page) => (ListBox)((SplitContainer)page.Controls[0]).Panel1.Controls[0];

    static TabControl Results(HypercubeTabpage page) => (TabControl)((SplitContainer)page.Controls[0]).Panel2.Controls[0];

    static HypercubeTabpage Run(HypercubeTabpage page, params string[] actions)
    {
        foreach (string action in actions)
            List(page).ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == action).PerformClick();
        return page;
    }

    string[] Report(string name) => File.ReadAllLines(Path.Combine(outdir, name));

    /// <summary>
    /// The cube name is the second tab-separated field of each line. Sorting makes the check
    /// independent of write order.
    /// </summary>
    static string[] Names(string[] lines) => lines.Select(l => l.Split('\t')[1]).OrderBy(s => s).ToArray();

    [Fact]
    public void IterateAxialPermsShowsTheSixVariantsAndRemovesOne()
    {
        HypercubeTabpage page = Cubes("iterate (Axial perms)");
        TabControl tabs = Results(page);
        // Three axes give 3! = 6 orders, one tab per axial permutation, each titled by the name
        // plus its modifier.
        Assert.Equal(new[] { "^[0,1,2]", "^[0,2,1]", "^[1,0,2]", "^[1,2,0]", "^[2,0,1]", "^[2,1,0]" }.Select(s => "CUBE : Magic 4" + s),
            tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
        // The list's last entry is 6, matching the tab count.
        Assert.Equal("6", List(page).Items[List(page).Items.Count - 1]);
        // remove comes from the results' own context menu, not the list's.
        tabs.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "remove").PerformClick();
        Assert.Equal(5, tabs.TabPages.Count);
    }

    [Fact]
    public void IterateDIKeepsTheDigitPermutationsThatKeepTheCornerSum()
    {
        // corner sum 1 + 22 - 2 = 21 (bits 0, 2, 4): kept are the 3! * 3! permutations keeping even and odd digits apart
        HypercubeTabpage page = Cubes("iterate DI");
        string[] names = Results(page).TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();
        Assert.Equal(36, names.Length);
        // Positions 0, 2 and 4 may hold only 0, 2 or 4.
        Assert.All(names, n => Assert.Matches(@"^CUBE : Magic 4#\[[024],\d,[024],\d,[024],\d\]$", n));
        Assert.Equal("36", List(page).Items[List(page).Items.Count - 1]);
    }

    [Fact]
    public void IterateDropsTheVariantsEqualUnderAxialPermsAndReflections()
    {
        HypercubeTabpage page = Cubes("iterate");
        Assert.Equal(6, Results(page).TabPages.Count);
        // Each modifier has six entries, and the identity #[0,1,2,3,4,5] comes first.
        Assert.Equal("CUBE : Magic 4#[0,1,2,3,4,5]", Results(page).TabPages[0].Text);
        Assert.Equal("6", List(page).Items[List(page).Items.Count - 1]);
    }

    [Fact]
    public void NormalizeWritesEachCubeOnceAndOnlyMagicSquaresAsMagic()
    {
        Cubes("iterate (Axial perms)", "normalize");
        // the six axial variants are the cube, and Lo Shu transposed is Lo Shu, in the normal position
        Assert.Equal(new[] { "CUBE : Layers", "CUBE : Magic 4", "CUBE : Natural 3", "RECTANGLE : Three by two", "SQUARE : Digit",
            "SQUARE : Durer", "SQUARE : Knight 8", "SQUARE : Lo Shu", "SQUARE : Normal 4" }, Names(Report("Cubesnorm.txt")));
        // not the repeated numbers of Digit, nor the rectangle, which has no magic sum
        Assert.Equal(new[] { "SQUARE : Durer", "SQUARE : Knight 8", "SQUARE : Lo Shu" }, Names(Report("Cubesmagic.txt")));
    }

    [Fact]
    public void NormalizeSortsTheSquaresIntoTheMagicAndPanmagicReports()
    {
        // d's rows sum to 10, 26, 42 and 58, so it is not magic. m is magic, but its broken
        // diagonal 3+11+12+4 = 30 keeps it from being panmagic.
        Run(new HypercubeTabpage(dir, "squares.xml", outdir), "normalize");
        Assert.Equal(new[] { "SQUARE : d", "SQUARE : m", "SQUARE : p" }, Names(Report("squaresnorm.txt")));
        Assert.Equal(new[] { "SQUARE : m", "SQUARE : p" }, Names(Report("squaresmagic.txt")));
        // A panmagic line holds the index, the name and then every number padded to two digits,
        // each followed by a space, row after row.
        Assert.Equal(new[] { "1\tSQUARE : p\t01 08 13 12 14 11 02 07 04 05 16 09 15 10 03 06 " }, Report("squarespanmagic.txt"));
    }

    [Fact]
    public void QualifyAllListsOnlyTheQuarterpanKnightSquare()
    {
        Cubes("qualify all");
        string[] lines = Report("Cubes.txt");
        Assert.Single(lines);
        Assert.StartsWith("1 SQUARE : Knight 8\tNORM\tQuarterpan", lines[0]);
    }

    [Fact]
    public void StructureAllKeepsTheReportOfUntypedCubes()
    {
        Cubes("structure all");
        // Listing the whole out folder shows that these four class reports are the only files
        // written.
        Assert.Equal(new[] { "CubesV.txt", "CubesXII.txt", "CubesXIII.txt", "CubesXXXX.txt" }, Directory.GetFiles(outdir).Select(Path.GetFileName).OrderBy(f => f));
        Assert.StartsWith("CUBE : Magic 4\tNORM", Report("CubesXXXX.txt")[0]);
    }

    [Fact]
    public void Order04SquaresPlacesAll880SquaresInGroups()
    {
        TestHome.Ready();
        // Constructing Order04Squares writes the grouped HTML catalogue.
        new HypercubeTabpage.Order04Squares();
        string html = File.ReadAllText(Path.Combine(TestHome.Documents, "SquaresOrder_4_Groups.html"));
        // Each listing cell begins with a three-digit catalogue number. Distinct lets a number
        // repeat, but every number from 1 to 880 must appear.
        var placed = Regex.Matches(html, "<td class=\"listing\">\\s*(\\d{3})<br/>").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).Distinct();
        Assert.Equal(Enumerable.Range(1, 880), placed.OrderBy(i => i));
        // the first square of the catalogue heads the first group, in its standard position
        Assert.Contains("001<br/>00\t01\t14\t15<br/>11\t13\t02\t04<br/>12\t06\t09\t03<br/>07\t10\t05\t08<br/>", html);
        // each group's table is closed
        Assert.Equal(8, Regex.Matches(html, "</table>").Count);
    }
}
