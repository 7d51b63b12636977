/*
 * Checks parsing, printing and the four operations of Integer and Rational on hand-computed
 * values, and the determinant and inverse of a 2×2 DimMatrix.
 */
using PrileVel;
using Xunit;

public class PrileVelTests
{
    [Fact]
    public void IntegerParsesPrintsAndComputes()
    {
        Integer x = new Integer("123,456,789"), y = new Integer("987654321");
        Assert.Equal("123,456,789", x.ToString());
        Assert.Equal("1,111,111,110", (x + y).ToString());
        Assert.Equal("-864,197,532", (x - y).ToString());
        Assert.Equal("121,932,631,112,635,269", (x * y).ToString());
        // 987654321 = 8·123456789 + 9, giving quotient 8 and remainder 9.
        Assert.Equal("8", (y / x).ToString());
        Assert.Equal("9", (y % x).ToString());
        Assert.Equal("7", Integer.Calculate("(2 + 5) * 3 / 3").ToString());
        // 2^32 + 2 is hex 100000002; the expected text pads the high part too, to eight digits.
        Assert.Equal("0000000100000002", (Integer.Exp(32) + 2).ToString("X8"));
        Assert.True(x.Equals(new Integer(123456789)));
    }

    [Fact]
    public void RationalParsesPrintsAndComputes()
    {
        Rational a = new Rational("3/4"), b = new Rational("1 3/4"), c = new Rational("1.25");
        Assert.Equal("3/4", a.ToString());
        Assert.Equal("1 3/4", b.ToString());
        Assert.Equal("1 1/4", c.ToString());
        Assert.Equal("1/2", new Rational(".5").ToString());
        Assert.Equal("-1 1/2", new Rational(-1.5, 2).ToString());
        Integer d = 0;
        // The -4 is -1/3 scaled by 12, the least common multiple of the denominators 4 and 3.
        Assert.Equal("-4", Rational.Vector(new[] { a, new Rational("-1/3") }, ref d)[1].ToString());
        Assert.Equal("2 1/2", (a + b).ToString());
        Assert.Equal("-1", (a - b).ToString());
        // 3/4 · 7/4 = 21/16 = 1 5/16, and 3/4 ÷ 7/4 = 3/7.
        Assert.Equal("1 5/16", (a * b).ToString());
        Assert.Equal("3/7", (a / b).ToString());
        Assert.Equal("5/6", Rational.Calculate("1/2 + 1/3").ToString());
    }

    [Fact]
    public void DimMatrixDeterminantAndInverse()
    {
        var m = new DimMatrix(2, new[] { new[] { 1, 2 }, new[] { 3, 4 } });
        // 1·4 - 2·3 = -2; the inverse is [[4, -2], [-3, 1]] / -2 = [[-2, 1], [1 1/2, -1/2]], so
        // Matrix[1][0] is the second row's first entry.
        Assert.Equal("-2", m.Determinant().ToString());
        Assert.True(m * m.Inverse() == new DimMatrix(2, true));
        Assert.Equal("-2", m.Inverse().Matrix[0][0].ToString());
        Assert.Equal("1 1/2", m.Inverse().Matrix[1][0].ToString());
    }
}
