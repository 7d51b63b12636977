/*
 * Drives MagicCalculator through five text boxes, the same way the calculator panel does. The
 * constructor hands the boxes and a check box over once, with MagicCalculate(0, boxes, checkBox).
 * Calc then writes x, y and a digit count into boxes 0, 1 and 4, clears result box 3, runs one
 * operation by its name and returns box 3. The last two tests call Rational, Integer and DimMatrix
 * directly instead.
 */
using System.Windows.Forms;
using PrileVel;
using Xunit;

/// <summary>The calculator's results on good and mistyped input, through MagicCalculator as the calculator panel registers and calls it.</summary>
public class CalculatorTests
{
    /// <summary>
    /// Index roles: 0 is x, 1 is y, 3 is the result and 4 is the number of decimals; Calc never
    /// writes box 2.
    /// </summary>
    readonly TextBox[] boxes = { new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox() };

    public CalculatorTests()
    {
        // Display gets a label before MagicCalculate is first called.
        Rational.Display = new Label();
        MagicCalculator.MagicCalculate(0, boxes, new CheckBox());
    }

    string Calc(string x, string y, string oper, string digits = "0")
    {
        // Box 3 is emptied first, so an earlier result can never satisfy an assertion; digits
        // defaults to "0".
        boxes[0].Text = x; boxes[1].Text = y; boxes[3].Text = ""; boxes[4].Text = digits;
        MagicCalculator.MagicCalculate(0, oper);
        return boxes[3].Text;
    }

    [Fact]
    public void RemainderTakesTheSignOfTheDividend()
    {
        Assert.Equal("-1", Calc("-7", "3", "%"));
        Assert.Equal("1", Calc("7", "-3", "%"));
        // Worked example: -7/2 is -3 times 1 plus -1/2, so the remainder keeps the dividend's
        // minus sign.
        Assert.Equal("-1/2", Calc("-7/2", "1", "%"));
    }

    [Fact]
    public void RootOfANegativeKeepsItsSignOrIsImpossible()
    {
        // An odd root of -8 keeps the sign and gives -2; an even root of -4 gives the text
        // "Impossible".
        Assert.Equal("-2", Calc("-8", "3", "root"));
        Assert.Equal("Impossible", Calc("-4", "2", "root"));
    }

    [Fact]
    public void PlusAndMinusThenTimesAndDivideGoLeftToRight()
    {
        Assert.Equal("7", Calc("8 - 3 + 2", "", "Calculate"));
        // Left to right, 8 / 2 is 4 and 4 * 2 is 8; grouping 2 * 2 first would give 2.
        Assert.Equal("8", Calc("8 / 2 * 2", "", "Calculate"));
        Assert.Equal("7", Calc("8 - 3 + 2", "", "!"));
        Assert.Equal("8", Calc("8 / 2 * 2", "", "!"));
    }

    [Fact]
    public void DecimalsKeepTheTopBitsOfLargeValues()
    {
        // With one decimal asked, the integer is shown with ".0".
        Assert.Equal("692825827816.0", Calc("692825827816", "", "Calculate", "1"));
        Assert.Equal("2.7182818285", Calc("1", "", "Exp", "10"));
        Assert.StartsWith("172327089798139", Calc("861635448990692816147081919591", "2", "*", "3"));
    }

    [Fact]
    public void DecimalsOfAFractionOfHugeTerms()
    {
        Assert.StartsWith("2353852668370", Calc("40", "", "Exp", "6"));
    }

    [Fact]
    public void AnApproximateRootParsesBack()
    {
        Assert.Equal("Approximately 3", Calc("10", "2", "root"));
        // "R to x" runs with no boxes given; the sum of 4 on the next line only holds if box 0 now
        // parses as 3.
        MagicCalculator.MagicCalculate(0, "R to x");
        Assert.Equal("4", Calc(boxes[0].Text, "1", "+"));
    }

    [Fact]
    public void MistypedBoxesShowTheirErrorInTheResultBox()
    {
        Assert.NotEqual("", Calc("", "3", "+"));
        Assert.NotEqual("", Calc("1", "2", "+", "x"));
        Assert.NotEqual("", Calc("(1 + 2", "", "Calculate"));
        Assert.NotEqual("", Calc("4", "a", "MagicSum"));
        // ln of 0 shows a fixed message rather than a number.
        Assert.Equal("Log argument error", Calc("0", "", "ln"));
    }

    [Fact]
    public void MixedSumsKeepTheSignOfANegativeRational()
    {
        // Worked example: -7/2 + (-2) = -11/2, shown as the mixed number -5 1/2, in either operand
        // order.
        Assert.Equal("-5 1/2", (new Rational("-7/2") + (Integer)(-2)).ToString());
        Assert.Equal("-5 1/2", ((Integer)(-2) + new Rational("-7/2")).ToString());
        // Worked example: 2 - (-7/2) = 11/2, which is 5 1/2.
        Assert.Equal("5 1/2", ((Integer)2 - new Rational("-7/2")).ToString());
    }

    [Fact]
    public void InverseOfAOneByOneMatrix()
    {
        // The inverse of the 1 by 1 matrix [4] is [1/4].
        Assert.Equal("1/4", new DimMatrix(1, new[] { new[] { 4 } }).Inverse().Matrix[0][0].ToString());
    }
}
