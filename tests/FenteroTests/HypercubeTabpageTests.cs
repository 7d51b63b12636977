using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TelroTro;
using Xunit;

/// <summary>
/// The list actions of a HypercubeTabpage on cube files of the tests' own, clicked in the list's
/// context menu, and the order-4 squares page.
/// </summary>
public class HypercubeTabpageTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "fentero-ht-" + Guid.NewGuid().ToString("N"));
    readonly string outdir;

    public HypercubeTabpageTests()
    {
        outdir = Path.Combine(dir, "out");
        Directory.CreateDirectory(outdir);
        // c: a magic cube of order 4, n complemented in the cells with an odd count of inner coordinates
        string cube = "";
        for (int z = 0; z < 4; z++)
        {
            cube += "<square>";
            for (int y = 0; y < 4; y++)
            {
                cube += "<row>";
                for (int x = 0; x < 4; x++)
                {
                    int n = x + 4 * y + 16 * z, inner = (x % 3 > 0 ? 1 : 0) + (y % 3 > 0 ? 1 : 0) + (z % 3 > 0 ? 1 : 0);
                    cube += (inner % 2 == 0 ? n + 1 : 64 - n) + " ";
                }
                cube += "</row>";
            }
            cube += "</square>";
        }
        File.WriteAllText(Path.Combine(dir, "cubes.xml"), "<FENTERO><CUBE name=\"c\" order=\"4\">" + cube + "</CUBE></FENTERO>");
        // p pandiagonal, m magic, d not magic, k (order 8) magic, quarterpan and with knight lines
        File.WriteAllText(Path.Combine(dir, "squares.xml"), "<FENTERO>"
            + Square("p", "1 8 13 12", "14 11 2 7", "4 5 16 9", "15 10 3 6")
            + Square("m", "16 3 2 13", "5 10 11 8", "9 6 7 12", "4 15 14 1")
            + Square("d", "2 1 3 4", "5 6 7 8", "9 10 11 12", "13 14 15 16")
            + Square("k", "1 24 57 48 59 46 3 22", "58 47 2 23 4 21 60 45", "8 17 64 41 62 43 6 19", "63 42 7 18 5 20 61 44",
                "16 25 56 33 54 35 14 27", "55 34 15 26 13 28 53 36", "9 32 49 40 51 38 11 30", "50 39 10 31 12 29 52 37")
            + "</FENTERO>");
    }

    public void Dispose() => Directory.Delete(dir, true);

    static string Square(string name, params string[] rows)
    {
        return "<SQUARE name=\"" + name + "\" order=\"" + rows.Length + "\"><row>" + string.Join("</row><row>", rows) + "</row></SQUARE>";
    }

    static ListBox List(HypercubeTabpage page) => (ListBox)((SplitContainer)page.Controls[0]).Panel1.Controls[0];

    static TabControl Results(HypercubeTabpage page) => (TabControl)((SplitContainer)page.Controls[0]).Panel2.Controls[0];

    static HypercubeTabpage Run(HypercubeTabpage page, params string[] actions)
    {
        foreach (string action in actions)
            List(page).ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == action).PerformClick();
        return page;
    }

    string[] Report(string name) => File.ReadAllLines(Path.Combine(outdir, name));

    static string[] Names(string[] lines) => lines.Select(l => l.Split('\t')[1]).OrderBy(s => s).ToArray();

    [Fact]
    public void IterateAxialPermsShowsTheSixVariantsAndRemovesOne()
    {
        HypercubeTabpage page = Run(new HypercubeTabpage(dir, "cubes.xml", outdir), "iterate (Axial perms)");
        TabControl tabs = Results(page);
        Assert.Equal(new[] { "^[0,1,2]", "^[0,2,1]", "^[1,0,2]", "^[1,2,0]", "^[2,0,1]", "^[2,1,0]" }.Select(s => "CUBE : c" + s),
            tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
        Assert.Equal("6", List(page).Items[List(page).Items.Count - 1]);
        tabs.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "remove").PerformClick();
        Assert.Equal(5, tabs.TabPages.Count);
    }

    [Fact]
    public void IterateDIKeepsTheDigitPermutationsThatKeepTheCornerSum()
    {
        // corner sum 1 + 22 - 2 = 21 (bits 0, 2, 4): kept are the 3! * 3! permutations keeping even and odd digits apart
        HypercubeTabpage page = Run(new HypercubeTabpage(dir, "cubes.xml", outdir), "iterate DI");
        string[] names = Results(page).TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();
        Assert.Equal(36, names.Length);
        Assert.All(names, n => Assert.Matches(@"^CUBE : c#\[[024],\d,[024],\d,[024],\d\]$", n));
        Assert.Equal("36", List(page).Items[List(page).Items.Count - 1]);
    }

    [Fact]
    public void IterateDropsTheVariantsEqualUnderAxialPermsAndReflections()
    {
        HypercubeTabpage page = Run(new HypercubeTabpage(dir, "cubes.xml", outdir), "iterate");
        Assert.Equal(6, Results(page).TabPages.Count);
        Assert.Equal("CUBE : c#[0,1,2,3,4,5]", Results(page).TabPages[0].Text);
        Assert.Equal("6", List(page).Items[List(page).Items.Count - 1]);
    }

    [Fact]
    public void NormalizeAfterIterateWritesTheCubeOnceAndSkipsTheCount()
    {
        Run(new HypercubeTabpage(dir, "cubes.xml", outdir), "iterate (Axial perms)", "normalize");
        string[] norm = Report("cubesnorm.txt");
        Assert.Single(norm);
        Assert.StartsWith("1\tCUBE : c\t01 48 32 49 ", norm[0]);
        Assert.Empty(Report("cubesmagic.txt"));
    }

    [Fact]
    public void NormalizeSortsTheSquaresIntoTheMagicAndPanmagicReports()
    {
        Run(new HypercubeTabpage(dir, "squares.xml", outdir), "normalize");
        Assert.Equal(new[] { "SQUARE : d", "SQUARE : k", "SQUARE : m", "SQUARE : p" }, Names(Report("squaresnorm.txt")));
        Assert.Equal(new[] { "SQUARE : k", "SQUARE : m", "SQUARE : p" }, Names(Report("squaresmagic.txt")));
        Assert.Equal(new[] { "1\tSQUARE : p\t01 08 13 12 14 11 02 07 04 05 16 09 15 10 03 06 " }, Report("squarespanmagic.txt"));
    }

    [Fact]
    public void QualifyAllListsOnlyTheQuarterpanKnightSquare()
    {
        Run(new HypercubeTabpage(dir, "squares.xml", outdir), "qualify all");
        string[] lines = Report("squares.txt");
        Assert.Single(lines);
        Assert.StartsWith("1 SQUARE : k\tNORM\tQuarterpan", lines[0]);
    }

    [Fact]
    public void StructureAllKeepsTheReportOfUntypedCubes()
    {
        Run(new HypercubeTabpage(dir, "cubes.xml", outdir), "structure all");
        Assert.Equal(new[] { "cubesXXXX.txt" }, Directory.GetFiles(outdir).Select(Path.GetFileName));
        Assert.StartsWith("CUBE : c\tNORM", Report("cubesXXXX.txt").Single());
    }

    [Fact]
    public void Order04SquaresPlacesAll880SquaresInGroups()
    {
        TestHome.Ready();
        new HypercubeTabpage.Order04Squares();
        string html = File.ReadAllText(Path.Combine(TestHome.Documents, "SquaresOrder_4_Groups.html"));
        var placed = Regex.Matches(html, "<td class=\"listing\">\\s*(\\d{3})<br/>").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).Distinct();
        Assert.Equal(Enumerable.Range(1, 880), placed.OrderBy(i => i));
        // the first square of the catalogue heads the first group, in its standard position
        Assert.Contains("001<br/>00\t01\t14\t15<br/>11\t13\t02\t04<br/>12\t06\t09\t03<br/>07\t10\t05\t08<br/>", html);
    }
}
