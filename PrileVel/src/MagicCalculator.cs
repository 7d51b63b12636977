/*
 * Drives up to four calculator panels. Each panel has x, y and z input boxes, a result box, a
 * digits box and a check box, all held in static arrays by panel index. A panel must first be
 * registered with MagicCalculate(idx, tb, cb). After that, SetValue edits its inputs from key
 * presses, and MagicCalculate(idx, oper) runs an operation and writes the outcome or an error
 * message into the result box. An operation either moves text between boxes, factors x, or is
 * offered in turn to the private overloads until one recognizes the operator name. Rational
 * overloads are tried before Integer ones, and fewer operands before more.
 */
using System;
using System.Windows.Forms;
using System.Collections.ObjectModel;

namespace PrileVel
{
    public sealed class MagicCalculator
    {
        /// <summary>
        /// Check box of the panel being calculated. It is set at the start of MagicCalculate(idx,
        /// oper) and read by the MagicSum overload, so that overload must run after this
        /// assignment.
        /// </summary>
        private static CheckBox Ana = null;
        /// <summary>
        /// Each array has one slot per panel, indexed 0 to 3, and a slot stays null until its panel
        /// is registered.
        /// </summary>
        private static CheckBox[] ana = new CheckBox[4];
        private static TextBox[] xBoxes = new TextBox[4];
        private static TextBox[] yBoxes = new TextBox[4];
        private static TextBox[] zBoxes = new TextBox[4];
        private static TextBox[] resultBoxes = new TextBox[4];
        private static TextBox[] dgs = new TextBox[4];

        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private MagicCalculator()
        {
        }

        /// <summary>
        /// Unary Rational operations. A false return with a zero result means oper is not one of
        /// them, and the caller then tries the next overload. Exp and ln parse the operand with the
        /// Rational string constructor; the other operations go through Rational.Calculate.
        /// </summary>
        private static bool MagicCalculate(string op1, string oper, out Rational res)
        {
            switch (oper)
            {
                case "Exp":
                    {
                        res = Rational.Exp(new Rational(op1));
                        return true;
                    }
                case "ln":
                    {
                        res = Rational.Log(new Rational(op1));
                        return true;
                    }
                case "++":
                case "--":
                    {
                        // Trailing blanks are trimmed so the operator is appended directly, e.g.
                        // "5 " with "++" becomes "5++".
                        res = Rational.Calculate(op1.TrimEnd() + oper);
                        return true;
                    }
                case "Calculate":
                    {
                        res = Rational.Calculate(op1);
                        return true;
                    }
            }
            res = new Rational((Integer)0);
            return false;
        }

        private static bool MagicCalculate(string op1, string op2, string oper, out Rational res)
        {
            switch (oper)
            {
                case "+":
                case "-":
                case "*":
                case "/":
                case "%":
                case "^":
                    {
                        // Builds an infix expression with spaces, e.g. "3", "4" and "^" give "3 ^
                        // 4".
                        res = Rational.Calculate(op1 + ' ' + oper + ' ' + op2);
                        return true;
                    }
                case "root":
                    {
                        // root is passed to the parser as the _ operator between the two operands.
                        res = Rational.Calculate(op1 + " _ " + op2);
                        return true;
                    }
            }
            res = new Rational((Integer)0);
            return false;
        }

        private static bool MagicCalculate(string op1, string oper, out Integer res)
        {
            switch (oper)
            {
                case "!":
                case "!!":
                    {
                        // Postfix forms, e.g. "6" with "!!" is evaluated as "6!!".
                        res = Integer.Calculate(op1.TrimEnd() + oper);
                        return true;
                    }
            }
            res = (Integer)0;
            return false;
        }

        private static bool MagicCalculate(string op1, string op2, string oper, out Integer res)
        {
            switch (oper)
            {
                case "AND":
                case "OR":
                case "XOR":
                    {
                        res = Integer.Calculate(op1 + ' ' + oper + ' ' + op2);
                        return true;
                    }
                case "Binomial":
                    {
                        // Both operands are parsed as Integers, not as expressions.
                        res = Integer.Binomial(new Integer(op1), new Integer(op2));
                        return true;
                    }
            }
            res = (Integer)0;
            return false;
        }

        private static bool MagicCalculate(string op1, string op2, string op3, string oper, out Integer res)
        {
            switch (oper)
            {
                case "MagicSum":
                    {
                        // int.Parse throws on non-integer text, and the exception reaches the
                        // catch in MagicCalculate(idx, oper).
                        res = Integer.MagicSum(int.Parse(op1), int.Parse(op2), int.Parse(op3), Ana.Checked);
                        return true;
                    }
            }
            res = (Integer)0;
            return false;
        }

        /// <summary>
        /// Registers panel idx. tb must hold at least five boxes, in the order x, y, z, result,
        /// digits. An out-of-range idx only shows a message box and stores nothing.
        /// </summary>
        public static void MagicCalculate(int idx, TextBox[] tb, CheckBox cb)
        {
            if (idx < 0 || idx >= xBoxes.Length)
            {
                MessageBox.Show("only calculators 0 .. " + (xBoxes.Length - 1) + " allowed ");
                return;
            }

            xBoxes[idx] = tb[0];
            yBoxes[idx] = tb[1];
            zBoxes[idx] = tb[2];
            resultBoxes[idx] = tb[3];
            dgs[idx] = tb[4];
            ana[idx] = cb;
        }

        /// <summary>
        /// Applies one key press to the x, y or z box of panel idx; any other mode character
        /// changes nothing.
        /// </summary>
        public static void SetValue(int idx, char mode, string txt)
        {
            // Toggles a leading minus, so "12" becomes "-12" and back again; text starting with
            // any other character, such as ".5", is left as is.
            if (txt == "+/-")
            {
                if (mode == 'x')
                {
                    if (xBoxes[idx].Text[0] >= '0' && xBoxes[idx].Text[0] <= '9')
                        xBoxes[idx].Text = "-" + xBoxes[idx].Text;
                    else if (xBoxes[idx].Text[0] == '-')
                        xBoxes[idx].Text = xBoxes[idx].Text.Substring(1);
                }
                else if (mode == 'y')
                {
                    if (yBoxes[idx].Text[0] >= '0' && yBoxes[idx].Text[0] <= '9')
                        yBoxes[idx].Text = "-" + yBoxes[idx].Text;
                    else if (yBoxes[idx].Text[0] == '-')
                        yBoxes[idx].Text = yBoxes[idx].Text.Substring(1);
                }
                else if (mode == 'z')
                {
                    if (zBoxes[idx].Text[0] >= '0' && zBoxes[idx].Text[0] <= '9')
                        zBoxes[idx].Text = "-" + zBoxes[idx].Text;
                    else if (zBoxes[idx].Text[0] == '-')
                        zBoxes[idx].Text = zBoxes[idx].Text.Substring(1);
                }
            }
            else if (txt == ".")
            {
                if (mode == 'x')
                {
                    // A second decimal point is ignored.
                    if (xBoxes[idx].Text.IndexOf(".") < 0)
                        xBoxes[idx].Text += txt;
                }
                else if (mode == 'y')
                {
                    if (yBoxes[idx].Text.IndexOf(".") < 0)
                        yBoxes[idx].Text += txt;
                }
                else if (mode == 'z')
                {
                    if (zBoxes[idx].Text.IndexOf(".") < 0)
                        zBoxes[idx].Text += txt;
                }
            }
            else if (txt == "clr")
            {
                if (mode == 'x')
                    xBoxes[idx].Text = "0";
                else if (mode == 'y')
                    yBoxes[idx].Text = "0";
                else if (mode == 'z')
                    zBoxes[idx].Text = "0";
            }
            else
            {
                if (mode == 'x')
                {
                    // A lone "0", as left by clr, is replaced rather than extended: "0" then "7"
                    // gives "7", and then "5" gives "75".
                    if (xBoxes[idx].Text == "0")
                        xBoxes[idx].Text = txt;
                    else
                        xBoxes[idx].Text += txt;
                }
                else if (mode == 'y')
                {
                    if (yBoxes[idx].Text == "0")
                        yBoxes[idx].Text = txt;
                    else
                        yBoxes[idx].Text += txt;
                }
                else if (mode == 'z')
                {
                    if (zBoxes[idx].Text == "0")
                        zBoxes[idx].Text = txt;
                    else
                        zBoxes[idx].Text += txt;
                }
            }
        }

        /// <summary>
        /// Runs oper on panel idx, which must have been registered. The outcome goes into the
        /// result box, and the return value is always empty. The wait cursor is shown while it
        /// runs.
        /// </summary>
        public static string MagicCalculate(int idx, string oper)
        {
            Ana = ana[idx];
            Cursor.Current = Cursors.WaitCursor;
            string resuld = "";
            try
            {
                switch (oper)
                {
                    case "R to x":
                        xBoxes[idx].Text = resultBoxes[idx].Text; break;
                    case "R to y":
                        yBoxes[idx].Text = resultBoxes[idx].Text; break;
                    case "R to z":
                        zBoxes[idx].Text = resultBoxes[idx].Text; break;
                    case "x swap y":
                        // resuld serves only as the swap buffer here, and these cases leave the
                        // result box untouched.
                        resuld = xBoxes[idx].Text;
                        xBoxes[idx].Text = yBoxes[idx].Text;
                        yBoxes[idx].Text = resuld;
                        break;
                    case "x swap z":
                        resuld = xBoxes[idx].Text;
                        xBoxes[idx].Text = zBoxes[idx].Text;
                        zBoxes[idx].Text = resuld;
                        break;
                    case "y swap z":
                        resuld = yBoxes[idx].Text;
                        yBoxes[idx].Text = zBoxes[idx].Text;
                        zBoxes[idx].Text = resuld;
                        break;
                    case "Factorize":
                        {
                            // Parses x as an Integer and lists, as " base^exp", each factor that
                            // Integer.Factor unpacks; factors it rejects are skipped.
                            Integer n = new Integer(xBoxes[idx].Text);
                            Integer.Factorize(n, out Collection<Integer.factor> col);
                            foreach (Integer.factor f in col)
                            {
                                if (Integer.Factor(f, out Integer bas, out int exp))
                                {
                                    resuld += " " + bas.ToString() + '^' + exp.ToString();
                                }
                            }
                            resultBoxes[idx].Text = resuld;
                        }
                        break;
                    default:
                        {
                            // The digits box must hold an int, else int.Parse throws, and the
                            // catch below shows its message.
                            int digits = int.Parse(dgs[idx].Text);
                            // Rational.digits is a static field, so the value set here is shared
                            // by all panels.
                            Rational.digits = digits;
                            if (Rational.Display != null)
                                Rational.Display.Text = "";
                            // Each overload returns false for an operator that is not its own, so
                            // the first one that matches decides the result.
                            if (MagicCalculate(xBoxes[idx].Text, oper, out Rational res))
                            {
                                // digits 0 uses the default ToString, and any other value is
                                // passed as the precision.
                                resuld = digits == 0 ? res.ToString() : res.ToString(digits);
                            }
                            else
                            if (MagicCalculate(xBoxes[idx].Text, yBoxes[idx].Text, oper, out res))
                            {
                                // Binary Rational results are prefixed by whatever text the
                                // calculation left in Rational.Display.
                                if (Rational.Display != null)
                                    resuld = Rational.Display.Text + ( digits == 0 ? res.ToString() : res.ToString(digits) );
                                else
                                    resuld = digits == 0 ? res.ToString() : res.ToString(digits);
                            }
                            else
                            if (MagicCalculate(xBoxes[idx].Text, oper, out Integer ires))
                            {
                                resuld = ires.ToString();
                            }
                            else
                            if (MagicCalculate(xBoxes[idx].Text, yBoxes[idx].Text, oper, out ires))
                            {
                                resuld = ires.ToString();
                            }
                            else
                            if (MagicCalculate(xBoxes[idx].Text, yBoxes[idx].Text, zBoxes[idx].Text, oper, out ires))
                            {
                                resuld = ires.ToString();
                            }
                            // If no overload knew oper, resuld is still empty and the result box
                            // is cleared.
                            resultBoxes[idx].Text = resuld;
                        }
                        break;
                }
            }
            catch (System.Exception e)
            {
                // Every error of the arithmetic or of a mistyped box is shown in the result box.
                resultBoxes[idx].Text = e.Message;
            }
            // Runs after the catch as well.
            Cursor.Current = Cursors.Arrow;
            return "";
        }

    }
}
