/*
 * Pins down Integer and Rational arithmetic through worked cases: printing of zero and negatives,
 * long division, signed comparison and remainder, the expression parsers, exp and log, and vector
 * times matrix. Two private Pythagoras methods are reached by reflection.
 */
using System.Reflection;
using PrileVel;
using Xunit;

/// <summary>The arithmetic rules that the calculator, the sums and the knight jumps rest on.</summary>
public class PrileVelSlipTests
{
    static Integer I(string s) => new Integer(s);
    static Rational R(string s) => new Rational(s);

    [Fact]
    public void PrintsZeroAndZeroGroups()
    {
        Assert.Equal("0", (I("5") - I("5")).ToString());
        Assert.Equal(0L, (long)(I("-5") + I("5")));
        Assert.Equal("-1,000,000,000,000", I("-1000000000000").ToString());
        Assert.Equal("15,511,210,043,330,985,984,000,000", Integer.Factorial(25).ToString());
        Assert.Equal("1,521,000,000", Integer.MagicSum(25, 2, 3, true).ToString());
        // 2^64 + 1 minus 2^64 leaves 1, a result far smaller than either operand.
        Assert.Equal("1", Integer.Calculate("18446744073709551617 - 18446744073709551616").ToString());
    }

    [Fact]
    public void DividesByLongDivisors()
    {
        // y is 2^64 + 1 and q is 7·2^64 + 5; since 12345 is less than d, (d·q + 12345) / d must
        // give back q exactly.
        Integer y = Integer.Exp(64) + 1, q = 7 * Integer.Exp(64) + 5, d = I("123456789012345678901");
        Assert.Equal("4", (4 * y / y).ToString());
        Assert.Equal("0", (4 * y % y).ToString());
        Assert.True(Integer.Exp(140) / Integer.Exp(40) == Integer.Exp(100));
        Assert.True((d * q + 12345) / d == q);
        Assert.Equal("155,117,520", Integer.Binomial(30, 15).ToString());
    }

    [Fact]
    public void ComparesAndSubtractsSigned()
    {
        Assert.True(I("-5") < I("-3"));
        Assert.False(I("-5") > I("-3"));
        Assert.True(I("-1000000000000") < I("-1"));
        Assert.Equal("-2", (I("-5") - I("-3")).ToString());
        Assert.Equal("2", (I("-3") - I("-5")).ToString());
        Assert.Equal("-8", (I("-5") - I("3")).ToString());
        // A remainder takes the dividend's sign: -7 = 2·(-3) - 1 and -7 = -2·3 - 1.
        Assert.Equal("-1", (I("-7") % I("-3")).ToString());
        Assert.Equal("-1", (I("-7") % 3u).ToString());
        // 2^64 + 5·2^32 minus (5·2^32 + 1) is 2^64 - 1, so the borrow runs through every lower
        // digit.
        Assert.Equal("18,446,744,073,709,551,615", (I("18446744095184388096") - I("21474836481")).ToString());
    }

    [Fact]
    public void CalculatesLeadingMinusAndPostfixAfterSpace()
    {
        Assert.Equal("-2", Integer.Calculate("-5+3").ToString());
        Assert.Equal("-4", Integer.Calculate("(1 - 3) * 2").ToString());
        Assert.Equal("122", Integer.Calculate("2 + 5!").ToString());
        // 5!! is 15, the product 5·3·1, so 3·15 gives 45.
        Assert.Equal("45", Integer.Calculate("3 * 5!!").ToString());
        Assert.Equal("9", Rational.Calculate("2++ * 3").ToString());
    }

    [Fact]
    public void RationalKeepsSignsInPowerAndComparison()
    {
        Assert.Equal("-8", Rational.Calculate("-2 ^ 3").ToString());
        Assert.True(R("-1/2") < R("-1/3"));
        // -1/2 = 1·(-1/3) + (-1/6), so the remainder keeps the dividend's sign.
        Assert.Equal("-1/6", (R("-1/2") % R("-1/3")).ToString());
        Assert.True(R("1/2") > (Integer)0);
        Assert.False(R("1/2") < (Integer)0);
        Assert.True(R("-1/2") < (Integer)0);
        Assert.False(R("-2") > (Integer)0);
        Assert.False(R("-2 1/2") < (Integer)(-3));
        Assert.True(R("-2 1/2") > (Integer)(-3));
        Assert.False(R("2 1/2") < (Integer)2);
        Assert.True(R("-2") == (Integer)(-2));
    }

    [Fact]
    public void ExpAndLogSumNegativeTerms()
    {
        Assert.Equal("-1/2", (R("1/2") - (Integer)1).ToString());
        // digits is a static shared by every test, so the finally sets it back to 0 even when an
        // assertion fails.
        Rational.digits = 6;
        try
        {
            // e^-1 ≈ 0.367879 and ln(1/2) ≈ -0.693147, checked to five places.
            Assert.Equal(0.367879, (double)Rational.Exp(R("-1")), 5);
            Assert.Equal(-0.693147, (double)Rational.Log(R("1/2")), 5);
        }
        finally { Rational.digits = 0; }
    }

    [Fact]
    public void RowVectorTimesMatrixTakesColumns()
    {
        var m = new DimMatrix(2, new[] { new[] { 1, 2 }, new[] { 3, 4 } });
        // [1, 0] times [[1, 2], [3, 4]] is 1·(1, 2) + 0·(3, 4) = (1, 2), the first row of m.
        RowVector r = new RowVector(2, new[] { R("1"), R("0") }) * m;
        Assert.Equal("1 2", r.Vector[0] + " " + r.Vector[1]);
    }

    [Fact]
    public void PythagorasPrimesStopBelowMaxAndLocationsNameOnlyHits()
    {
        // primes is private, so it is fetched by name; below 1000 there are 168 primes and the
        // largest is 997.
        var primes = typeof(Pythagoras).GetMethod("primes", BindingFlags.NonPublic | BindingFlags.Static);
        var found = (int[])primes.Invoke(null, new object[] { 1000 });
        Assert.Equal(168, found.Length);
        Assert.Equal(997, found[167]);
        var locations = typeof(Pythagoras).GetMethod("PythagoreanLocations2", BindingFlags.NonPublic | BindingFlags.Instance);
        // 35 is 7·5, and the text returned for it must start with that pair.
        Assert.StartsWith("7 * 0005", (string)locations.Invoke(new Pythagoras(), new object[] { 35 }));
    }
}
