/*
 * Builds hypercubes from text and formula strings, checks every wrapped line of a cube against its
 * expected power sums, and shows the results in Windows Forms controls. A report starts at
 * SumtabPage, or SumtabBeamPage when BOrder is set. It enumerates direction vectors and start
 * positions, and each line goes through a Sums or BSums overload, which reads cells through Posit.
 * All sum helpers share the fields Dim, Order and Power. Both page builders reassign Order before
 * any summing, because the overloads without an Order parameter wrap by that field. The static
 * members load XML or text files into lists of productions or names.
 */
namespace TelroTro {
    using Integer = PrileVel.Integer;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Linq;

    partial class Hypercube<T, U> where T: Numeric<U> {

        #region "private HypercubeMath"
        /// <summary>
        /// Reads one whitespace-separated token per cell, with pos[0] varying fastest. Each line
        /// lines[r] feeds every cell whose pos[1] is r. For Dim 3 and Order 3, line r holds nine
        /// tokens: row r of layer 0, then row r of layer 1, then row r of layer 2.
        /// </summary>
        Hypercube<T, U> HypercubeMath(Collection<string> lines) {
            hyperCube(Dim, Order);
            // Cells are filled only when there is exactly one line per Order; otherwise the method
            // returns this without reading any token.
            if(lines.Count == Order) {
                char[] seps = { ' ', '\t' };
                int d = 0;
                int[] pos = new int[Dim];
                // After each odometer step, d is the first dimension that did not wrap. It reaches
                // Dim only once every coordinate has wrapped back to 0, which ends the loop.
                while(d < Dim && pos[d] < Order) {
                    string prdcts = lines[pos[1]];
                    string v = prdcts.IndexOfAny(seps) > 0 ? prdcts.Substring(0, prdcts.IndexOfAny(seps)) : prdcts;
                    prdcts = prdcts.IndexOfAny(seps) > 0 ? prdcts.Substring(prdcts.IndexOfAny(seps)).Trim() : "";
                    // The unread rest of the line is written back into the caller's collection, so
                    // the next cell on this line takes the following token; the collection is
                    // consumed as it is read.
                    lines[pos[1]] = prdcts;
                    // An exhausted line yields an empty token, and that cell is skipped rather
                    // than set.
                    if(!string.IsNullOrEmpty(v))
                        Posit(pos, new HypercubeNumber<T,U>(int.Parse(v)));
                    // Odometer step: pos[0] is incremented, and each coordinate that reaches Order
                    // is reset to 0 and carries into the next.
                    for(d = 0; d < Dim && ++pos[d] == Order; d++)
                        pos[d] = 0;
                }
            }
            return this;
        }
       
        /// <summary>
        /// Expects parse to start with '{' and finds the brace that balances it. For "{A*B}{C}",
        /// first is "A*B" and last is "{C}". Returns false with both outputs null when the braces
        /// never balance.
        /// </summary>
        bool stringparse(string parse, out string first, out string last) {
            int j, bc;
            j = -1;
            bc = 0;
            while(++j < parse.Length)
                if(parse[j] == '{')
                    bc++;
                else if(parse[j] == '}')
                    if(--bc == 0) {
                        first = parse.Substring(1, j - 1);
                        last = parse.Substring(++j);
                        return true; }
            first = last = null;
            return false;
        }
             
        /// <summary>
        /// Parses a product formula by trying forms in a fixed order: a leading brace group (joined
        /// with &amp;), "Pan(...)", parentheses with an optional name before "*" or after "*", a
        /// plain '*' chain, a '_' permutation with [..], then names starting with "N". Anything else
        /// returns null. The order matters: testing '*' before '(' would split inside parentheses,
        /// and testing '(' before "Pan" would never reach the Pan transform.
        /// </summary>
        Hypercube<T, U> HypercubeMath(string prod) {
            prod = prod.Trim();	
            string fs, ls;
            // The inner text of the first brace group and the remainder are each parsed
            // recursively and combined with the & operator.
            if(prod.IndexOf('{') == 0 && stringparse(prod, out fs, out ls)) {
                Hypercube<T, U> f = HypercubeMath(fs), l = HypercubeMath(ls);
                return f & l;}
            if(prod.IndexOf("Pan") == 0)
                return HypercubePan(prod);
            // Only the first '(' and the last ')' count. For "A*(B*C)", v is "A*", a is "B*C" and
            // p is empty, so the inner product is built first and A is applied on the left.
            // Without a name on either side, the parentheses only group.
            if(prod.IndexOf('(') >= 0) {
                string v, p, a;
                v = prod.Substring(0, prod.IndexOf('(')).Trim();
                p = prod.Substring(prod.LastIndexOf(')') + 1).Trim();
                a = prod.Substring(prod.IndexOf('(') + 1);
                a = a.Substring(0, a.LastIndexOf(')'));
                Hypercube<T, U> c = HypercubeMath(a);
                // A name ending in '*' before the group is handed to Named on this, and this is
                // multiplied on the left of the inner result. A name after "*" following the group
                // goes on the right.
                if(!string.IsNullOrEmpty(v) && v[v.Length - 1] == '*') {
                    Named(v.Substring(0, v.Length - 1).Trim());
                    c = this * c;}
                else if(!string.IsNullOrEmpty(p) && p[0] == '*') {
                    Named(p.Substring(1).Trim());
                    c *= this;
                }
                return c;
            }
            // The index must be greater than 0, so a leading '*' does not take this branch. The
            // chain folds from the right: "A*B*C" becomes A*(B*C). That order matters if the
            // product does not commute.
            if(prod.IndexOf('*') > 0) {
                string[] remult = prod.Split(new char[] { '*' });
                Hypercube<T, U> hmxs = HypercubeMath(remult[remult.Length - 1].Trim());
                for(int i = remult.Length - 2; i >= 0; i--)
                    hmxs = HypercubeMath(remult[i].Trim()) * hmxs;
                return hmxs;
            }
            // Taken only when the last '_' is not at index 0, no '^' follows it, and a '[' follows
            // it. "X_5[...]" passes this test, while "X_5^2[...]" does not.
            if(prod.LastIndexOf('_') > 0 && prod.LastIndexOf('^') <= prod.LastIndexOf('_') && prod.LastIndexOf('[') > prod.LastIndexOf('_')) {
                Hypercube<T, U> hmx = HypercubeMath(prod.Substring(0, prod.LastIndexOf('_')));
                string _per = prod.Substring(prod.LastIndexOf('_'));
				// The default exponent depends on the parsed operand's Order: Order 3 gives
				// (1<<3)-1 = 7.
				int pwr=(1<<hmx.Order)-1;// 2^n-1
                string pw;
                // Digits between '_' and '[' replace the default. "_5[...]" sets pwr to 5, while
                // "_[...]" keeps it.
                if(_per.IndexOf('[') > 1) {
                    pw = _per.Substring(1, _per.IndexOf('[') - 1);
                    pwr = int.Parse(pw);
                }
                // _per is cut down to the bracketed part, from '[' through the first ']', before
                // it is given to Permutation.
                _per = _per.Substring(_per.IndexOf('['));
                _per = _per.Substring(0, _per.IndexOf(']') + 1);
                int[] per;
                // The permutation is read with this instance's Order, not with hmx.Order.
                Permutation(Order, _per, out per);
                return hmx ^ new Permutator('_', pwr, per);
            }
            if(prod.IndexOf('N') == 0)
                return HypercubeNormal(prod);//NxN
            // Unmatched text yields null, and callers get no other signal that parsing failed.
            return null;
        }
        #endregion

        /// <summary>
        /// Adds the Order cells along dimension 0 with every other coordinate held at 0, passing
        /// each value through its string form into Integer.
        /// </summary>
        Integer MagicSum() {
            Integer sum = default(Integer);
            int[] pos = new int[Dim];
            for(pos[0] = 0; pos[0] < Order; pos[0]++)
                sum = sum + new Integer(Posit(pos).Value.ToString());
            return sum;
        }

        /// <summary>
        /// Lists the expected p-th power sums and then every wrapped line in each direction. With
        /// allsums it prints every line's sum; otherwise it prints only the lines whose power sums
        /// differ from the expected values.
        /// </summary>
        public TabPage SumtabPage(string caption, bool allsums) {
            if(BOrder != null)
                return SumtabBeamPage(caption, allsums);
            TabPage page = new TabPage();
            page.Text = "Sums";
            TextBox text = new TextBox();
            // Order is reset from the top level's child count before any sum is taken: Sub for a
            // multi-level cube, Sb for a single row.
            Order = Sub != null ? Sub.Count : Sb.Count;
            string s = caption + "\r\nSumming page Dim " + Dim + " Order " + Order + "\r\n";
            Integer[] magsum = new Integer[Power];
            Integer[] sums = new Integer[Power];
            bool analytic = false;
            string err;
            // When Consecutive is set, the expected sums come from a formula in Order, Dim and the
            // power, and Check decides whether the analytic or regular variant is used.
            if(Consecutive) {
                if(Check(out analytic, out err))
                    s += "\r\n" + (analytic ? "analitic " : "regular ") + "numberrange ok \r\n";
                else
                    s += "\r\n numberrange ERROR " + err + "\r\n";
                for(int p = 0; p < magsum.Length; p++) {
                    magsum[p] = Integer.MagicSum(Order, Dim, p + 1, analytic);
                    s += (p + 1) + "-Magic Sum = " + magsum[p] + "\r\n";
                }
            } else {
                // MagicSum takes no power argument, so every entry here holds the same first-row
                // sum.
                for(int p = 0; p < magsum.Length; p++) {
                    magsum[p] = MagicSum();
                    s += "non-normal " + (p + 1) + "-Magic Sum = " + magsum[p] + "\r\n";
                }
            }
            // Directions are read as base-3 numbers whose digits are shifted to -1, 0 and 1, with
            // vec[Dim-1] as the lowest digit. The middle value (dirs-1)/2 is the zero vector.
            // Starting just above it keeps one vector of each opposite pair, and in each kept
            // vector the first nonzero component is +1. For Dim 2, v = 5..8 gives {0,1}, {1,-1},
            // {1,0} and {1,1}.
            int dirs = (int)Math.Pow(3, Dim);
            int half = (dirs + 1) / 2;
            int[] vec = new int[Dim];
            int[] pos = new int[Dim];
            for(int v = half; v < dirs; v++) {
                int rest = v;
                for(int d = Dim - 1; d >= 0; d--) {
                    pos[d] = 0;
                    vec[d] = rest % 3 - 1;
                    rest /= 3;
                }
                // nop is the highest index whose component is nonzero. The loop ends because the
                // zero vector is never enumerated.
                int nop = Dim;
                do
                    nop--;
                while(vec[nop] == 0);
                s += "\r\nPf(" + v.ToString("D2") + ") = {";
                for(int d = 0; d < Dim; d++)
                    s += vec[d] + (d < Dim - 1 ? "," : "}");
                s += "\r\n";
                int dd = Dim - 1;
                // Start positions run as an odometer that keeps pos[nop] at 0. Since vec[nop] is
                // ±1 and lines wrap modulo Order, every line crosses pos[nop] = 0 exactly once, so
                // each line is reported once.
                while(dd >= 0 && pos[dd] < Order) {
                    bool newline = false;
                    if(allsums) {
                        newline = true;
                        s += "\t[";
                        for(int d = 0; d < Dim; d++)
                            s += pos[d] + (d < Dim - 1 ? "," : "]");
                        // Sum steps pos in place, but after Order steps of ±1 or 0 modulo Order
                        // every coordinate is back at its start, so the odometer is not disturbed.
                        s += " = " + Sum(pos, vec).ToString();
                    } else {
                        // A line is printed once for each power whose sum differs from the
                        // expected one, so a single line can appear several times.
                        Sums(Order, pos, vec, ref sums);
                        for(int p = 0; p < sums.Length; p++)
                            if(magsum[p] != sums[p]) {
                                newline = true;
                                s += "\t[";
                                for(int d = 0; d < Dim; d++)
                                    s += pos[d] + (d < Dim - 1 ? "," : "]");
                                s += " = " + sums[p];
                            }
                    }
                    // The carry skips nop, and a line break is written only after a row in which
                    // something was printed.
                    for(dd = Dim - 1; dd >= 0 && (dd == nop || ++pos[dd] == Order); dd--) {
                        if(dd != nop && newline)
                            s += "\r\n";
                        pos[dd] = 0;
                    }
                }
            }
            text.Text += s;
            // Bent-line checks apply only to plain 2-D squares with a single power.
            if(Dim == 2 && Power == 1)
                text.Text += BentSums(magsum);
            text.Multiline = true;
            text.WordWrap = false;
            text.ScrollBars = ScrollBars.Both;
            text.Dock = DockStyle.Fill;
            page.Controls.Add(text);
            return page;
        }

        /// <summary>
        /// Beam variant: each axis d has its own length BOrder[d], and only axis-parallel lines are
        /// checked, each against the expected sum for its own axis length.
        /// </summary>
        TabPage SumtabBeamPage(string caption, bool allsums) {
            TabPage page = new TabPage();
            page.Text = "Sums";
            TextBox text = new TextBox();
            Order = Sub != null ? Sub.Count : Sb.Count;
            string s = caption + "\r\nSumming page Dim " + Dim + " Order ";
            // Order becomes the largest axis length. The value set from Sub or Sb just above is
            // overwritten here.
            Order = 0;
            for(int d = 0; d < BOrder.Length; d++) {
                s += BOrder[d] + (d < BOrder.Length - 1 ? "*" : "\r\n");
                if(BOrder[d] > Order)
                    Order = BOrder[d];
            }
            Integer[][] magsums = new Integer[Power][];
            for(int p = 0; p < Power; p++)
                magsums[p] = new Integer[BOrder.Length];
            Integer[] sums = new Integer[Power];
            bool analytic;
            string err;
            // BCheck still assigns analytic when it fails, but only success adds a status line.
            if(BCheck(out analytic, out err))
                s += "\r\n" + (analytic ? "analitic " : "regular ") + "numberrange ok \r\n";
            for(int p = 0; p < magsums.Length; p++) {
                // Gives one expected sum per axis, because axes of different lengths need
                // different sums.
                magsums[p] = Integer.MagicSum(BOrder, p + 1, analytic);
                for(int d = 0; d < BOrder.Length; d++)
                    s += (p + 1) + "-Magic Sum = " + magsums[p][d] + "\r\n";
            }
            int dirs = (int)Math.Pow(3, Dim);
            int half = (dirs + 1) / 2;
            int[] vec = new int[Dim];
            int[] pos = new int[Dim];
            for(int v = half; v < dirs; v++) {
                int rest = v;
                int nonzero = 0;
                for(int d = Dim - 1; d >= 0; d--) {
                    pos[d] = 0;
                    vec[d] = rest % 3 - 1;
                    rest /= 3;
                    if(vec[d] != 0)
                        nonzero++;
                }
                // Keeps only vectors with exactly one nonzero component. For Dim 2 these are v = 5
                // ({0,1}) and v = 7 ({1,0}), and nop is the axis of travel.
                if(nonzero != 1)
                    continue;
                int nop = Dim;
                do
                    nop--;
                while(vec[nop] == 0);
                s += "\r\nPf(" + v.ToString("D2") + ") = {";
                for(int d = 0; d < Dim; d++)
                    s += vec[d] + (d < Dim - 1 ? "," : "}");
                s += "\r\n";
                int dd = Dim - 1;
                while(dd >= 0 && pos[dd] < BOrder[dd]) {
                    bool newline = false;
                    if(allsums) {
                        newline = true;
                        s += "\t[";
                        for(int d = 0; d < Dim; d++)
                            s += pos[d] + (d < Dim - 1 ? "," : "]");
                        s += " = " + Sum(pos, vec).ToString();
                    } else {
                        // Each line is BOrder[nop] cells long, and every coordinate wraps by its
                        // own axis length.
                        BSums(BOrder[nop], pos, vec, ref sums);
                        for(int p = 0; p < sums.Length; p++)
                            if(magsums[p][nop] != sums[p] && sums[p] != 0) {
                                newline = true;
                                s += "\t[";
                                for(int d = 0; d < Dim; d++)
                                    s += pos[d] + (d < Dim - 1 ? "," : "]");
                                s += " = " + sums[p];
                            }
                    }
                    for(dd = Dim - 1; dd >= 0 && (dd == nop || ++pos[dd] == BOrder[dd]); dd--) {
                        if(dd != nop && newline)
                            s += "\r\n";
                        pos[dd] = 0;
                    }
                }
            }
            text.Text += s;
            text.Multiline = true;
            text.WordWrap = false;
            text.ScrollBars = ScrollBars.Both;
            text.Dock = DockStyle.Fill;
            page.Controls.Add(text);
            return page;
        }

        /// <summary>
        /// pos[Dim-1] picks the outermost sub-cube, and lower indices descend level by level. A
        /// coordinate beyond the stored count reads as a zero number, so a missing cell counts as
        /// 0.
        /// </summary>
        public HypercubeNumber<T, U> Posit(int[] pos) {
            if(pos[Dim - 1] >= Sub.Count)
                return new HypercubeNumber<T, U>(0);
            return Posit(Sub[pos[Dim - 1]], pos, Dim - 2);
        }

        /// <summary>
        /// ps walks down from the highest index. At Dim 1 the coordinate indexes Sb directly.
        /// </summary>
        HypercubeNumber<T, U> Posit(Hypercube<T, U> hyp, int[] pos, int ps) {
            if(hyp.Dim == 1)
                return pos[ps] < hyp.Sb.Count ? hyp.Sb[pos[ps]] : new HypercubeNumber<T, U>(0);
            if(pos[ps] < hyp.Sub.Count)
                return Posit(hyp.Sub[pos[ps]], pos, ps - 1);
            return new HypercubeNumber<T, U>(0);
        }

        /// <summary>
        /// Adds Order cells from pos along vec with modulo-Order wrap. The caller's array is
        /// changed during the walk and ends where it started.
        /// </summary>
        T Sum(int[] pos, int[] vec) {
            HypercubeNumber<T, U> sum = new HypercubeNumber<T, U>(0);
            for(int i = 0; i < Order; i++) {
                sum += Posit(pos);
                for(int d = 0; d < Dim; d++)
                    pos[d] = (pos[d] + vec[d] + Order) % Order;
            }
            return sum.Value;
        }

        /// <summary>
        /// The parameter Order hides the field and sets both the step count and the wrap. sums[p]
        /// collects the (p+1)-th powers: cells 1, 2 and 3 give sums {6, 14} for two powers. ps is
        /// cloned, so the caller's position is not changed.
        /// </summary>
        bool Sums(int Order, int[] ps, int[] vec, ref Integer[] sums) {
            HypercubeNumber<T, U> num, pow;
            int[] pos = (int[])ps.Clone();
            for(int p = 0; p < sums.Length; p++)
                sums[p] = (Integer)0;
            for(int i = 0; i < Order; i++) {
                num = Posit(pos);
                pow = num;
                for(int p = 0; p < sums.Length; p++) {
                    // Each power goes through int.Parse of its string form, which throws
                    // OverflowException once a power exceeds the Int32 range.
                    sums[p] += int.Parse(pow.ToString());
                    pow *= num;
                }
                for(int d = 0; d < Dim; d++)
                    pos[d] = (pos[d] + vec[d] + Order) % Order;
            }
            return true;
        }

        /// <summary>
        /// Same as Sums, except that coordinate d wraps by BOrder[d] rather than by one shared
        /// length.
        /// </summary>
        bool BSums(int Order, int[] ps, int[] vec, ref Integer[] sums) {
            HypercubeNumber<T, U> num, pow;
            int[] pos = (int[])ps.Clone();
            for(int p = 0; p < sums.Length; p++)
                sums[p] = (Integer)0;
            for(int i = 0; i < Order; i++) {
                num = Posit(pos);
                pow = num;
                for(int p = 0; p < sums.Length; p++) {
                    sums[p] += int.Parse(pow.ToString());
                    pow *= num;
                }
                for(int d = 0; d < Dim; d++)
                    pos[d] = (pos[d] + vec[d] + BOrder[d]) % BOrder[d];
            }
            return true;
        }

        /// <summary>
        /// Sums the two halves of a line separately into fsums and usums, wrapping modulo Order.
        /// For an odd Order the last cell is left out.
        /// </summary>
        bool Sums(int Order, int[] ps, int[] vec, ref Integer[] fsums, ref Integer[] usums) {
            HypercubeNumber<T, U> num, pow;
            int[] pos = (int[])ps.Clone();
            for(int p = 0; p < fsums.Length; p++)
                fsums[p] = usums[p] = (Integer)0;
            // With Order 4, cells 0–1 feed fsums and cells 2–3 feed usums. With Order 5, half is 2
            // and cell 4 is never read. usums must be at least as long as fsums.
            int half = Order >> 1;
            for(int part = 0; part < 2; part++)
                for(int i = 0; i < half; i++) {
                    num = Posit(pos);
                    pow = num;
                    for(int p = 0; p < fsums.Length; p++) {
                        if(part == 0)
                            fsums[p] += int.Parse(pow.ToString());
                        else
                            usums[p] += int.Parse(pow.ToString());
                        pow *= num;
                    }
                    for(int d = 0; d < Dim; d++)
                        pos[d] = (pos[d] + vec[d] + Order) % Order;
                }
            return true;
        }

        /// <summary>
        /// Sums only the first len cells of a line, still wrapping by the field Order, so a segment
        /// can run across the edge.
        /// </summary>
        bool Sums(int[] ps, int len, int[] vec, ref Integer[] sums) {
            HypercubeNumber<T, U> num, pow;
            int[] pos = (int[])ps.Clone();
            for(int p = 0; p < sums.Length; p++)
                sums[p] = (Integer)0;
            for(int i = 0; i < len; i++) {
                num = Posit(pos);
                pow = num;
                for(int p = 0; p < sums.Length; p++) {
                    sums[p] += int.Parse(pow.ToString());
                    pow *= num;
                }
                for(int d = 0; d < Dim; d++)
                    pos[d] = (pos[d] + vec[d] + Order) % Order;
            }
            return true;
        }

        /// <summary>
        /// Reads the 2^Dim corners of a box with side ord+1 whose low corner is ps. Bit d of c adds
        /// ord to coordinate d. For Dim 2, ps (0,0) and ord 2, the corners are (0,0), (2,0), (0,2)
        /// and (2,2).
        /// </summary>
        bool Sums(int[] ps, int ord, ref Integer[] sums) {
            HypercubeNumber<T, U> num, pow;
            int[] pos = (int[])ps.Clone();
            for(int p = 0; p < sums.Length; p++)
                sums[p] = (Integer)0;
            int[] bits = new int[Dim];
            bits[0] = 1;
            for(int d = 1; d < Dim; d++)
                bits[d] = bits[d - 1] << 1;
            int corners = 1 << Dim;
            for(int c = 0; c < corners; c++) {
                for(int d = 0; d < Dim; d++)
                    pos[d] = (ps[d] + ((c & bits[d]) == bits[d] ? ord : 0)) % Order;
                num = Posit(pos);
                pow = num;
                for(int p = 0; p < sums.Length; p++) {
                    sums[p] += int.Parse(pow.ToString());
                    pow *= num;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks half a line along vec1, turns with one step of mid, then follows vec2. For Order 4
        /// from (0,0) with vec1 (1,1), vec2 (-1,1) and mid (0,1), it visits (0,0), (1,1), (1,2),
        /// (0,3).
        /// </summary>
        bool Sums(int[] ps, int[] vec1, int[] vec2, ref Integer[] sums) {
            HypercubeNumber<T, U> num, pow;
            int[] pos = (int[])ps.Clone();
            int[] mid = new int[vec1.Length];
            for(int d = 0; d < mid.Length; d++)
                mid[d] = (vec1[d] + vec2[d]) / 2;
            for(int p = 0; p < sums.Length; p++)
                sums[p] = (Integer)0;
            int half = Order >> 1;
            for(int i = 0; i < Order; i++) {
                num = Posit(pos);
                pow = num;
                for(int p = 0; p < sums.Length; p++) {
                    sums[p] += int.Parse(pow.ToString());
                    pow *= num;
                }
                for(int d = 0; d < Dim; d++)
                    if(i == half - 1)
                        pos[d] = (pos[d] + mid[d] + Order) % Order;
                    else
                        pos[d] = (pos[d] + (i < half ? vec1[d] : vec2[d]) + Order) % Order;
            }
            return true;
        }

        /// <summary>
        /// Checks two shapes of bent line in 2-D: "&gt;" goes out and back along axis 0 while
        /// advancing along axis 1, and "V" does the same with the two axes swapped.
        /// </summary>
        string BentSums(Integer[] magsum) {
            Integer[] sums = new Integer[Power];
            int[] vec1 = new int[Dim];
            int[] vec2 = new int[Dim];
            vec1[1] = vec2[1] = 1;
            vec1[0] = 1;
            vec2[0] = -1;
            int[] pos = new int[Dim];
            // nop = Dim matches no axis in the helper's carry loop, so all Order^2 start positions
            // are tried.
            int nop = Dim;
            string s = "\r\nBENTS(>) ";
            BentSums(magsum, ref sums, vec1, vec2, pos, nop, ref s);
            pos[0] = pos[1] = 0;
            vec1[0] = vec2[0] = 1;
            vec1[1] = 1;
            vec2[1] = -1;
            s += "\r\nBENTS(V) ";
            BentSums(magsum, ref sums, vec1, vec2, pos, nop, ref s);
            return s;
        }

        /// <summary>
        /// The expected four-corner total is 4·magic/Order, computed in place in magsum[0]: magic
        /// 260 with Order 8 gives 1040/8 = 130. Multiplying first keeps the division from
        /// truncating early. The value is scaled back by Order/4 at the end.
        /// </summary>
        string CornerSums(Integer[] magsum) {
            magsum[0] *= 4;
            magsum[0] /= Order;
            Integer[] sums = new Integer[Power];
            string s = "";
            int[] pos = new int[Dim];
            int nop = Dim;
            // Box sides run from 2 up to Order/2. Only the first two coordinates are reset, so
            // this is written for Dim 2.
            for(int i = 1; i < Order / 2; i++) {
                pos[0] = pos[1] = 0;
                CornerSums(magsum, ref sums, i, pos, nop, ref s);
            }
            magsum[0] *= Order;
            magsum[0] /= 4;
            return s;
        }

        /// <summary>
        /// Checks straight segments of length 2 to Order/2 along axis 1 and then along axis 0, from
        /// every start position, against the share len/Order of the first magic sum.
        /// </summary>
        string LengthSums(Integer[] magsum) {
            Integer[] sums = new Integer[Power];
            string s = "";
            int[] pos = new int[Dim];
            int[] vec = new int[Dim];
            vec[0] = 0;
            vec[1] = 1;
            int nop = Dim;
            Integer sum;
            for(int len = 2; len <= Order / 2; len++) {
                // Multiplying before dividing keeps precision: magic 260, Order 8 and len 2 give
                // 520/8 = 65.
                sum = magsum[0] * len;
                sum /= Order;
                pos[0] = pos[1] = 0;
                LengthSums(sum, ref sums, len, pos, vec, nop, ref s);
            }
            vec[0] = 1;
            vec[1] = 0;
            nop = Dim;
            for(int len = 2; len <= Order / 2; len++) {
                sum = magsum[0] * len;
                sum /= Order;
                pos[0] = pos[1] = 0;
                LengthSums(sum, ref sums, len, pos, vec, nop, ref s);
            }
            return s;
        }

        /// <summary>
        /// Shared driver for a bent shape: every start position is tried, each mismatch is printed
        /// with its position, and "all summing" is added when none is found.
        /// </summary>
        void BentSums(Integer[] magsum, ref Integer[] sums, int[] vec1, int[] vec2, int[] pos, int nop, ref string s) {
            s += "<" + vec1[0] + "," + vec1[1] + "> <" + vec2[0] + "," + vec2[1] + ">\r\n";
            bool all = true;
            int d = Dim - 1;
            while(d >= 0 && pos[d] < Order) {
                bool newline = false;
                Sums(pos, vec1, vec2, ref sums);
                for(int p = 0; p < sums.Length; p++)
                    if(magsum[p] != sums[p]) {
                        all = false;
                        newline = true;
                        s += "\t[";
                        for(int i = 0; i < Dim; i++)
                            s += pos[i].ToString("D2") + (i < Dim - 1 ? "," : "]");
                        s += " = " + sums[p].ToString("D3");
                    }
                for(d = Dim - 1; d >= 0 && (d == nop || ++pos[d] == Order); d--) {
                    if(d != nop && newline)
                        s += "\r\n";
                    pos[d] = 0;
                }
            }
            if(all)
                s += "\tall summing\r\n";
        }

        /// <summary>
        /// Same driver for corner boxes. It compares against magsum as given, so CornerSums must
        /// have scaled magsum[0] beforehand.
        /// </summary>
        void CornerSums(Integer[] magsum, ref Integer[] sums, int ord, int[] pos, int nop, ref string s) {
            s += "CornerSums sum: " + magsum[0] + " length: " + (ord + 1) + "\r\n";
            bool all = true;
            int d = Dim - 1;
            while(d >= 0 && pos[d] < Order) {
                bool newline = false;
                Sums(pos, ord, ref sums);
                for(int p = 0; p < sums.Length; p++)
                    if(magsum[p] != sums[p]) {
                        all = false;
                        newline = true;
                        s += "\t[";
                        for(int i = 0; i < Dim; i++)
                            s += pos[i].ToString("D2") + (i < Dim - 1 ? "," : "]");
                        s += " = " + sums[p].ToString("D3");
                    }
                for(d = Dim - 1; d >= 0 && (d == nop || ++pos[d] == Order); d--) {
                    if(d != nop && newline)
                        s += "\r\n";
                    pos[d] = 0;
                }
            }
            if(all)
                s += "\tall summing\r\n";
        }

        /// <summary>
        /// Same driver for segments. One expected value is compared with every power's sum.
        /// </summary>
        void LengthSums(Integer sum, ref Integer[] sums, int ord, int[] pos, int[] vec, int nop, ref string s) {
            s += "LengthSums sum: " + sum + " length: " + ord + "<" + vec[0] + "," + vec[1] + ">\r\n";
            bool all = true;
            int d = Dim - 1;
            while(d >= 0 && pos[d] < Order) {
                bool newline = false;
                Sums(pos, ord, vec, ref sums);
                // When the last start position of a row matches, newline is still set, so the
                // carry that follows ends the row with a line break.
                for(int p = 0; p < sums.Length; p++)
                    if(sum != sums[p]) {
                        all = false;
                        newline = true;
                        s += "\t[";
                        for(int i = 0; i < Dim; i++)
                            s += pos[i].ToString("D2") + (i < Dim - 1 ? "," : "]");
                        s += " = " + sums[p].ToString("D3");
                    } else if(pos[d] == Order - 1)
                        newline = true;
                for(d = Dim - 1; d >= 0 && (d == nop || ++pos[d] == Order); d--) {
                    if(d != nop && newline)
                        s += "\r\n";
                    pos[d] = 0;
                }
            }
            if(all)
                s += "\tall summing\r\n";
        }

        /// <summary>
        /// DTD declarations are ignored and no resolver is set, so no external resources are
        /// fetched while loading. The reader is disposed once the tree is built.
        /// </summary>
        static XElement LoadElement(string path) {
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using(XmlReader reader = XmlReader.Create(path, settings))
                return XElement.Load(reader);
        }

        /// <summary>
        /// Builds one string list per named child of each recognised shape element under the root,
        /// such as SQUARE or BEAM. Children without a name attribute are skipped.
        /// </summary>
        public static void ProductionList(string dir, string file, out List<List<string>> lst) {
            lst = new List<List<string>>();
            string path = Path.Combine(dir, file);
            Collection<string> itms = new Collection<string> { "SQUARE", "CUBE", "TESSERACT", "HYPERCUBE", "RECTANGLE", "BEAM", "HYPERBEAM" };
            XElement root = LoadElement(path);
            IEnumerable<XElement> elms = root.Elements().Where(elm => itms.IndexOf(elm.Name.LocalName) >= 0);
            // Elements() on the filtered sequence returns the children of the shape elements, one
            // level below them.
            foreach(XElement elm in elms.Elements()) {
                if(elm.HasAttributes) {
                    XAttribute name = elm.Attribute("name");
                    if(name != null) {
                        List<string> items = new List<string>();
                        foreach(XNode item in elm.Nodes())
                            if(item.NodeType == XmlNodeType.Text)
                                items.Add(((XText)item).Value);
                        lst.Add(items);
                    }
                }
            }
        }

        /// <summary>
        /// Fills a list from an XML file or a plain text file, chosen by a case-sensitive ".xml"
        /// extension check.
        /// </summary>
        public static ListBox listBox(string dir, string file) {
            ListBox list = new ListBox();
            string path = Path.Combine(dir, file);
            if(Path.GetExtension(file) == ".xml") {
                Collection<string> itms = new Collection<string> { "SQUARE", "CUBE", "TESSERACT", "HYPERCUBE", "RECTANGLE", "BEAM", "HYPERBEAM" };
                XElement root = LoadElement(path);
                // Entries look like "SQUARE : name". A shape element without a name attribute
                // makes the query throw when it is enumerated.
                IEnumerable<string> names = root.Elements()
                    .Where(elm => itms.IndexOf(elm.Name.LocalName) >= 0)
                    .Select(elm => elm.Name.LocalName + " : " + elm.Attribute("name").Value);
                foreach(string name in names)
                    list.Items.Add(name);
            } else {
                // In plain text files, every line containing '#' becomes an entry, with the rest
                // of the line kept.
                using(StreamReader reader = new StreamReader(path)) {
                    string line;
                    while((line = reader.ReadLine()) != null)
                        if(line.IndexOf('#') >= 0)
                            list.Items.Add(line);
                }
            }
            list.Dock = DockStyle.Fill;
            return list;
        }

        /// <summary>
        /// The title is wrapped in place through ref, so "A" becomes "KOMTI(A)". The result is a
        /// new instance built from 0 and this.
        /// </summary>
        public Hypercube<T, U> KOMTI(ref string title) {
            title = "KOMTI(" + title + ")";
            return new Hypercube<T, U>(0, this);
        }

        /// <summary>
        /// Same pattern with the "ReversePan(" prefix.
        /// </summary>
        public Hypercube<T, U> ReversePan(ref string title) {
            title = "ReversePan(" + title + ")";
            return new Hypercube<T, U>(0, this);
        }
    }
}
