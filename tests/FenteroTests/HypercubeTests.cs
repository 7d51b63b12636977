/*
 * Checks how Hypercube reads cubes from the shipped Cubes.xml, other XML files and text files,
 * builds them from productions, combines them with operators and checks their numbering. Text
 * renders any two- or three-dimensional cube through Posit, so each test compares one readable
 * string.
 */
using System.IO;
using System.Linq;
using Xunit;
using H = TelroTro.Hypercube<TelroTro.Numeric<int>, int>;

public class HypercubeTests
{
    static readonly string Cubes = Path.Combine(TestHome.FenteRo, "fentero");

    static H Read(string key)
    {
        TestHome.Ready();
        return new H(Cubes, "Cubes.xml", key);
    }

    /// <summary>Rows joined by '/', layers by '|'; pos[0] is the column.</summary>
    static string Text(H h)
    {
        // Posit takes column, then row, then layer, so a square is read as a single layer.
        int o = h.Order;
        return string.Join("|", Enumerable.Range(0, h.Dim == 3 ? o : 1).Select(l =>
            string.Join("/", Enumerable.Range(0, o).Select(r =>
                string.Join(" ", Enumerable.Range(0, o).Select(c =>
                    (long)h.Posit(h.Dim == 3 ? new[] { c, r, l } : new[] { c, r })))))));
    }

    [Fact]
    public void ReadsCubesByKeyFromTheShippedFile()
    {
        Assert.Equal("2 7 6/9 5 1/4 3 8", Text(Read("SQUARE : Lo Shu")));
        Assert.Equal("0 1 4 5/2 3 6 7/8 9 12 13/10 11 14 15", Text(Read("SQUARE : Normal 4")));
        Assert.Equal("0 1 2/0 1 2/0 1 2", Text(Read("SQUARE : Digit")));
        Assert.Equal("0 1/2 3|4 5/6 7", Text(Read("CUBE : Layers")));
        H rect = Read("RECTANGLE : Three by two");
        // BOrder gives the size per axis: 3 columns and 2 rows. Column 2, row 1 is the last cell,
        // which holds 5.
        Assert.Equal(new[] { 3, 2 }, rect.BOrder);
        Assert.Equal(5L, (long)rect.Posit(new[] { 2, 1 }));
        // The file's <modifiers> renumber from 0; modifiers appended to the key keep the numbering.
        Assert.Equal("1 8 3/6 4 2/5 0 7", Text(Read("SQUARE : Lo Shu transposed")));
        // ^[1,0] transposes, so Lo Shu's columns 2 9 4, 7 5 3 and 6 1 8 become rows.
        Assert.Equal("2 9 4/7 5 3/6 1 8", Text(Read("SQUARE : Lo Shu^[1,0]")));
        // An unknown key yields a cube of dimension below 2 rather than an exception.
        Assert.True(Read("CUBE : Unknown").Dim < 2);
        File.WriteAllText(Path.Combine(TestHome.Documents, "hex.xml"), "<FENTERO><SQUARE name=\"Hex\" order=\"2\" radix=\"16\"><row>a B</row><row>c 1f</row></SQUARE></FENTERO>");
        // radix 16 reads hex in either case: a = 10, B = 11, c = 12 and 1f = 31.
        Assert.Equal("10 11/12 31", Text(new H(TestHome.Documents, "hex.xml", "SQUARE : Hex")));
    }

    [Fact]
    public void ReadsACubeFromATextFileHeader()
    {
        TestHome.Ready();
        // The eight numbers under '# two' fill an order-2 cube in three dimensions: column first,
        // then row, then layer.
        File.WriteAllText(Path.Combine(TestHome.Documents, "cubes.txt"), "# two\n0 1 2 3\n4 5 6 7\n# next\n9 9 9 9\n");
        Assert.Equal("0 1/2 3|4 5/6 7", Text(new H(TestHome.Documents, "cubes.txt", "# two")));
    }

    [Fact]
    public void OperatorsAndComparison()
    {
        H lo = Read("SQUARE : Lo Shu"), n3 = new H(2, 3, "N_3"), n2 = new H(2, 2, "N_2");
        // n3 holds 0 to 8 row by row. n3 & lo gives Lo Shu with every number less one.
        Assert.Equal("1 6 5/8 4 0/3 2 7", Text(n3 & lo));
        // + and - work cell by cell: 2+0, 7+1 and 6+2 give 2 8 8.
        Assert.Equal("2 8 8/12 9 6/10 10 16", Text(lo + n3));
        Assert.Equal("2 6 4/6 1 -4/-2 -4 0", Text(lo - n3));
        Assert.Equal("0 1 4 5/2 3 6 7/8 9 12 13/10 11 14 15", Text(n2 * n2));
        // Dividing the order-4 product by n2 gives back the order-2 factor.
        Assert.Equal("0 1/2 3", Text(n2 * n2 / n2));
        // _3[2,1,0] reverses both axes, so the first row 8 3 4 is Lo Shu's last row read
        // backwards.
        Assert.Equal("8 3 4/1 5 9/6 7 2", Text(lo ^ "_3[2,1,0]"));
        // Equality holds even though n3 & lo holds each number less one.
        Assert.True(lo == (n3 & lo));
        Assert.True(lo != n3);
        Assert.True(n3 < lo);
        Assert.True(lo > n3);
    }

    [Fact]
    public void ProductionsBuildTheirCube()
    {
        H normal = new H(2, 4, "Normal", "N_2*N_2");
        Assert.Equal(4, normal.Order);
        Assert.Equal("0 1 4 5/2 3 6 7/8 9 12 13/10 11 14 15", Text(normal));
        // The third argument is kept as kopstring, while the production string builds the cells.
        Assert.Equal("Normal", normal.kopstring);
    }

    [Fact]
    public void PanProductionGivesThePanTransformOfItsInnerProduct()
    {
        // The Pan transform of N_2*N_2 is a pandiagonal square.
        Assert.Equal("0 14 5 11/13 3 8 6/10 4 15 1/7 9 2 12", Text(new H(2, 4, "P", "Pan(N_2*N_2)")));
    }

    [Fact]
    public void CheckTellsZeroOrOneBasedNumbering()
    {
        H lo = Read("SQUARE : Lo Shu");
        // Lo Shu numbers from 1, so analitic is false. N_3 numbers from 0 and gives true.
        Assert.True(lo.Check(out bool analitic, out string err));
        Assert.False(analitic);
        Assert.True(new H(2, 3, "N_3").Check(out analitic));
        Assert.True(analitic);
        // An order-2 square built without a production fails the check and returns a non-empty
        // error text.
        Assert.False(new H(2, 2).Check(out analitic, out err));
        Assert.NotEqual("", err);
    }

    [Fact]
    public void PositWritesWhereItReads()
    {
        H h = new H(3, 2);
        h.Posit(new[] { 1, 0, 1 }, 7);
        // The last coordinate picks the outer Sub, the middle one the inner Sub, and the first one
        // the cell in Sb.
        Assert.Equal(7L, (long)h.Sub[1].Sub[0].Sb[1]);
        Assert.Equal(7L, (long)h.Posit(new[] { 1, 0, 1 }));
        // A coordinate past order 2 reads 0 instead of throwing.
        Assert.Equal(0L, (long)h.Posit(new[] { 0, 0, 5 }));
    }
}
