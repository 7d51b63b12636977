/*
 * Builds new hypercubes from text rows or from production strings, and builds Windows Forms views
 * of the current cube. The production constructor asks Produce to fill a helper cube of the same
 * Dim and Order. It then rewrites every source entry by splitting it into base-Order digits and
 * looking those digits up in the helper. ProdSplit and productionSplit cut a production string
 * into command tokens, and the small static parsers turn single tokens into integer arrays. The
 * view methods read Dim, Order and Posit to fill tab pages, a SpreadsheetML writer emits bordered
 * blocks of sum formulas, and Information lists the INFORMATION elements of an XML file.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Linq;

namespace TelroTro {
    internal partial class Hypercube<T,U> where T : Numeric<U> {

        /// <summary>
        /// Fills a new two-dimensional cube of the given order from text, one line per row, with t
        /// counting the lines. In radix 10 each token goes through int.Parse; any other radix
        /// passes the token text and the radix to the HypercubeNumber constructor.
        /// </summary>
        Hypercube<T,U> RowsComp(int radix, int order, Collection<string> lines) {
            //create a Hypercube which has the lines specified
            Hypercube<T,U> h2 = new Hypercube<T,U>(2, order);
            string sec, n1;
            int t = -1, i, j;
            foreach (string line in lines) {
                t++;
                sec = line.TrimStart();
                sec = sec.Replace('\x09', ' '); //TAB might occure in stead of space, so replace it
                for (j = 0; j < order; j++) {
                    // Splitting requires a space after the first character; TrimStart has already
                    // removed leading whitespace, so a token never starts at position 0. The Trim
                    // after Substring removes runs of extra spaces. Example with "1 2 3" and order
                    // 3: the tokens are "1", then "2", then no space is left, so the else branch
                    // parses "3".
                    if ((i = sec.IndexOf(' ')) > 0) {
                        n1 = sec.Substring(0, i);
                        sec = sec.Substring(i).Trim();
                        if (radix != 10) {
                            h2.Sub[t].Sb[j] = new HypercubeNumber<T,U>(n1, radix);
                        }
                        else {
                            h2.Sub[t].Sb[j] = new HypercubeNumber<T,U>(int.Parse(n1));
                        }
                    }
                    else {
                        // Once no space is left, sec holds the last token and is not shortened, so
                        // a line with fewer than order tokens repeats its last token in every
                        // remaining column.
                        if (radix != 10) {
                            h2.Sub[t].Sb[j] = new HypercubeNumber<T,U>(sec, radix);
                        }
                        else {
                            h2.Sub[t].Sb[j] = new HypercubeNumber<T,U>(int.Parse(sec));
                        }
                    }
                }
            }
            return h2;
        }

        /// <summary>
        /// Returns a tab page with one inner tab per corner block of half the order. Each
        /// coordinate of a corner is 0 or Order/2, which gives 2^Dim tabs titled with the corner
        /// vector; for example, Order 4 and Dim 2 give [0,0], [0,2], [2,0] and [2,2].
        /// </summary>
        public TabPage
        Hyperquadrants() {
            Cursor.Current = Cursors.WaitCursor;
            TabPage tpg = new TabPage();
            tpg.Text = Dim==2 ? "Quadrants" : (Dim==3 ? "Octants" : "Hyperquadrants");
            tpg.Dock = DockStyle.Fill;
            TabControl tc = new TabControl();
            // With an odd order the quadrant loop is skipped, and the page holds an empty
            // TabControl.
            if (Order % 2 != 1) {
                int i, j;
                int[] vec = new int[Dim];
                // vec works like an odometer whose last coordinate changes fastest. The loop ends
                // when the carry loop below leaves i at -1, that is, after the corner where every
                // coordinate is Order/2.
                for (i = Dim - 1; i >= 0 && vec[i] < Order; ) {
                    TabPage page1 = new TabPage();
                    tc.TabPages.Add(page1);
                    page1.Text = "[";
                    for (j = 0; j < Dim; j++) {
                        page1.Text += vec[j].ToString() + (j < Dim - 1 ? "," : "]");
                    }
                    // The block is built from this cube, the corner vector and the half order, and
                    // it copies the DispSums setting before rendering its own tab control.
                    Hypercube<T,U> h1 = new Hypercube<T,U>(this, vec, Order / 2);
                    h1.DispSum = DispSums;
                    page1.Controls.Add(h1._tabControl(h1.Caption, DispSums));
                    // Adds Order/2 to the last coordinate; on reaching Order it resets that
                    // coordinate to 0 and carries into the one before. A coordinate that does not
                    // overflow stops the loop with i at that index.
                    for (i = Dim - 1; i >= 0 && (vec[i] += Order / 2) >= Order; vec[i--] = 0) {
                        ;
                    }
                }
            }
            tc.Dock = DockStyle.Fill;
            tpg.Controls.Add(tc);
            Cursor.Current = Cursors.Default;
            return tpg;
        }

        /// <summary>
        /// Writes a text report for a square, using only the first two coordinates. For each
        /// concentric ring it sums one pair of opposite corners as the reference sum. It then
        /// compares with that reference the other corner pair and every pair of cells facing each
        /// other across the ring, both along the first coordinate and along the second.
        /// </summary>
        public TabPage
        BorderCheck() {
            Cursor.Current = Cursors.WaitCursor;
            TabPage tpg = new TabPage();
            tpg.Text = "BorderCheck";
            tpg.Dock = DockStyle.Fill;
            TextBox tb = new TextBox();
            tb.Multiline = true;
            tb.ScrollBars = ScrollBars.Both;
            int[] v1 = new int[Dim];
            int[] v2 = new int[Dim];
            int i, l, n, a;
            HypercubeNumber<T,U> s;
            HypercubeNumber<T,U> s2;
            int qsdiag;
            int halfway;
            if (Order % 2 == 1) { //odd order
                tb.Text = "Odd order bordercheck \r\n";
                // qsdiag is the centre index and l the ring radius. Example for Order 5: qsdiag =
                // 2, so ring 1 has corners (1,1) and (3,3), and ring 2 has corners (0,0) and
                // (4,4).
                for (qsdiag = (Order - 1) / 2, l = 1; l <= qsdiag; l++) {
                    v1[0] = qsdiag - l; v1[1] = qsdiag - l;
                    v2[0] = qsdiag + l; v2[1] = qsdiag + l;
                    s = Posit(v1) + Posit(v2);
                    tb.Text += "possible bordersum " + l + " = " + s + "\r\n";
                    // Swapping the second coordinates turns the pair into the other diagonal's
                    // corners, (c-l, c+l) and (c+l, c-l).
                    v1[1] = qsdiag + l; v2[1] = qsdiag - l;
                    s2 = Posit(v1) + Posit(v2);
                    if (s.Value == s2.Value) {
                        tb.Text += "corner ok \r\n";
                    }
                    else {
                        tb.Text += "\t faulty subdiagsum " + l + " = " + s2 + "\r\n";
                    }
                    // n runs over the 2l-1 cells between the corners on each side. The first check
                    // keeps the first coordinate at c-l and c+l; the second keeps the second
                    // coordinate at c-l and c+l.
                    for (n = 1; n < 2 * l; n++) { //border between
                        v1[0] = qsdiag - l; v1[1] = qsdiag - l + n;
                        v2[0] = qsdiag + l; v2[1] = qsdiag - l + n;
                        s2 = Posit(v1) + Posit(v2);
                        if (s.Value == s2.Value) {
                            tb.Text += n + " hor ok ";
                        }
                        else {
                            tb.Text += n + " hor ERROR ";
                        }
                        v1[0] = qsdiag - l + n; v1[1] = qsdiag - l;
                        v2[0] = qsdiag - l + n; v2[1] = qsdiag + l;
                        s2 = Posit(v1) + Posit(v2);
                        if (s.Value == s2.Value) {
                            tb.Text += n + " ver ok \r\n";
                        }
                        else {
                            tb.Text += n + " ver ERROR ";
                        }
                    }
                }
            }
            else { //even order
                tb.Text = "even order bordercheck \r\n";
                // For even Order, (Order+1)/2 equals Order/2. The ring for qsdiag spans indices
                // halfway-qsdiag to halfway+qsdiag-1, so rings start at size 6. Example for Order
                // 8: halfway 4 checks the ring 1..6 and then the full border 0..7.
                for (halfway = (Order + 1) / 2, qsdiag = 3; qsdiag <= halfway; qsdiag++) {
                    v1[0] = halfway - qsdiag; v1[1] = halfway - qsdiag;
                    v2[0] = halfway + qsdiag - 1; v2[1] = halfway + qsdiag - 1;
                    s = Posit(v1) + Posit(v2);
                    tb.Text += "possible bordersum " + qsdiag + " = " + s + "\r\n";
                    v1[1] = halfway + qsdiag - 1; v2[1] = halfway - qsdiag;
                    s2 = Posit(v1) + Posit(v2);
                    if (s.Value == s2.Value) {
                        tb.Text += "corner ok \r\n";
                    }
                    else {
                        tb.Text += "\t faulty subdiagsum " + qsdiag + " = " + s2 + "\r\n";
                    }
                    // a runs over the 2*qsdiag-2 inner cells of each side; for qsdiag 3 with
                    // halfway 4 these are indices 2 to 5.
                    for (a = 1; a < 2 * qsdiag - 1; a++) { //border between
                        v1[0] = halfway - qsdiag; v1[1] = halfway - qsdiag + a;
                        v2[0] = halfway + qsdiag - 1; v2[1] = halfway - qsdiag + a;
                        s2 = Posit(v1) + Posit(v2);
                        if (s.Value == s2.Value) {
                            tb.Text += a + " hor ok ";
                        }
                        else {
                            tb.Text += a + " hor ERROR ";
                        }
                        v1[0] = halfway - qsdiag + a; v1[1] = halfway - qsdiag;
                        v2[0] = halfway - qsdiag + a; v2[1] = halfway + qsdiag - 1;
                        s2 = Posit(v1) + Posit(v2);
                        if (s.Value == s2.Value) {
                            tb.Text += a + " ver ok \r\n";
                        }
                        else {
                            tb.Text += a + " ver ERROR \r\n";
                        }
                    }
                }
            }
            tb.Dock = DockStyle.Fill;
            tpg.Controls.Add(tb);
            Cursor.Current = Cursors.Default;
            return tpg;
        }

        /// <summary>
        /// Emits SpreadsheetML rows for a band of squares, with one square starting at each column
        /// in lefts and the band starting at row top. The rows are a title row, a top border row,
        /// order data rows and a bottom border row. Each cell holds an R1C1 formula that reads
        /// blocks of order rows lying above it. Those blocks are spaced order+1+2*power rows apart,
        /// with dist of them skipped.
        /// </summary>
        private static void writeSumSquare(XmlTextWriter wrt, int top, Collection<int> lefts, string SquareTitle, int order,int power, int dist, int[] vec) {
            wrt.WriteStartElement("Row");
            wrt.WriteAttributeString("ss:Index", top.ToString());
            for (int h = 0; h < lefts.Count; h++) {
                wrt.WriteStartElement("Cell");
                wrt.WriteAttributeString("ss:Index", lefts[h].ToString());
                wrt.WriteAttributeString("ss:StyleID", "Title");
                // MergeAcross order+1 makes the title span order+2 columns, which matches the left
                // border, the order data cells and the right border below it.
                wrt.WriteAttributeString("ss:MergeAcross", (order+1).ToString());
                wrt.WriteStartElement("Data");
                wrt.WriteAttributeString("ss:Type", "String");
                wrt.WriteString(SquareTitle);
                wrt.WriteEndElement();
                wrt.WriteEndElement();
            }
            wrt.WriteEndElement();
            //
            // Writes the top border of the squares for this row.
            //
            wrt.WriteStartElement("Row");
            for (int h = 0; h < lefts.Count; h++) {
                wrt.WriteStartElement("Cell");
                // An unstyled cell at lefts[h]-1 places the next cell, the first styled border
                // cell, at column lefts[h], so each border row lines up under the title.
                wrt.WriteAttributeString("ss:Index", (lefts[h] - 1).ToString());
                wrt.WriteEndElement();

                for (int colsquare = -1; colsquare <= order; colsquare++) {
                    wrt.WriteStartElement("Cell");
                    // Specify the border for each cell.
                    wrt.WriteAttributeString("ss:StyleID", colsquare==-1 ? "ColoredTopLeft" : (colsquare==order ? "ColoredTopRight" : "ColoredTopBottom"));
                    wrt.WriteEndElement();
                }
            }
            wrt.WriteEndElement();
            //
            // Write a row with a square.
            //
            for (int row = 0; row < order; row++) {
                wrt.WriteStartElement("Row");
                for (int h = 0; h < lefts.Count; h++) {
                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:Index", lefts[h].ToString());
                    wrt.WriteAttributeString("ss:StyleID", "ColoredLeftRight");
                    wrt.WriteEndElement();
                    for (int colsquare = 0; colsquare < order; colsquare++) {
                        wrt.WriteStartElement("Cell");
                        // When vec is zero in both components, a single array formula in the
                        // top-left cell fills the whole order-by-order range; the other cells of
                        // the square get only style and an empty Data element.
                        if (vec[0] == 0 && vec[1] == 0) {
                            if (row == 0 && colsquare == 0) {
                                // Set the formula only in the upperleft cell of the square.
                                wrt.WriteAttributeString("ss:ArrayRange", "RC:R[" + (order - 1).ToString() + "]C[" + (order - 1).ToString() + "]");
                                string fra = "=";
                                for (int sqn = 0; sqn < order; sqn++) {
                                    // Each term is an order-by-order range shifted up by
                                    // (sqn+dist) strides. Example with order 3, power 1, dist 1
                                    // and sqn 0: the stride is 6, so the term is R[-6]C:R[-4]C[2].
                                    fra += "R[" + ((-(sqn + dist) * (order + 1 + power * 2) - power + 1)).ToString() + "]C:";
                                    fra += "R[" + ((-(sqn + dist) * (order + 1 + power * 2) + order - power)).ToString() + "]C[" + (order - 1).ToString() + "]";
                                    fra += (sqn < order - 1 ? "+" : "");
                                }
                                wrt.WriteAttributeString("ss:Formula", fra);
                            }
                        }
                        else { // right slopes
                            string fra = "=SUM(";
                            for (int sqn = 0; sqn < order; sqn++) {
                                // Subtracting row and colsquare moves back to the block's top-left
                                // corner. The mod picks cell ((row+sqn*vec[0]) mod order,
                                // (colsquare+sqn*vec[1]) mod order) of the sqn-th block. Example
                                // with order 3, vec [1,2], cell (0,0) and sqn 1: it picks (1,2).
                                fra += "R[" + ((-(dist + sqn) * (order + 1 + power * 2) - power + 1 - row + (order + row + sqn * vec[0]) % order)).ToString();
                                fra += "]C[" + ((-colsquare + (order + colsquare + sqn * vec[1]) % order)).ToString() + "]" + (sqn < order - 1 ? "," : ")");
                            }
                            wrt.WriteAttributeString("ss:Formula", fra);
                        }
                        wrt.WriteAttributeString("ss:StyleID", "SumCel");
                        wrt.WriteStartElement("Data");
                        wrt.WriteAttributeString("ss:Type", "Number");
                        wrt.WriteEndElement();
                        wrt.WriteEndElement();
                    }
                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColoredLeftRight");
                    wrt.WriteEndElement();
                }
                wrt.WriteEndElement();
            }
            //
            // Writes the bottom border of the squares for this row.
            //
            wrt.WriteStartElement("Row");
            for (int h = 0; h < lefts.Count; h++) {
                wrt.WriteStartElement("Cell");
                wrt.WriteAttributeString("ss:Index", (lefts[h] - 1).ToString());
                wrt.WriteEndElement();
                for (int colsquare = -1; colsquare <= order; colsquare++) {
                    wrt.WriteStartElement("Cell");
                    // Specify the border for each cell.
                    wrt.WriteAttributeString("ss:StyleID", colsquare == -1 ? "ColoredBottomLeft" : (colsquare == order ? "ColoredBottomRight" : "ColoredTopBottom"));
                    wrt.WriteEndElement();
                }
            }
            wrt.WriteEndElement();
        }

        /// <summary>
        /// Loads dir/file as XML and returns a read-only-style text box that lists the file's
        /// top-level INFORMATION elements. The listing goes down at most four levels below each of
        /// them and shows element names, attributes and, for leaf elements, their text. Exceptions
        /// from XElement.Load are not caught here.
        /// </summary>
        public static TextBox
        Information(string dir, string file) {
            TextBox tb = new TextBox();
            tb.Multiline = true;
            string pathname=Path.Combine(dir, file);
            tb.Text="information contained in the file: "+pathname+"\r\n";
            XElement xe= XElement.Load(pathname);
            // Matching on LocalName keeps the filter independent of any namespace on the elements.
            IEnumerable<XElement> res = from elm in xe.Elements()
                    where elm.Name.LocalName == "INFORMATION"
                    select elm;
            foreach (XElement xe2 in res) {
                tb.Text+="\r\n"+xe2.Name.LocalName+"\t";
                if (xe2.HasAttributes) {
                    foreach (XAttribute xa in xe2.Attributes()) {
                        tb.Text+="  "+xa.Name.LocalName+" = "+xa.Value;
                    }
                }
                if (xe2.HasElements) {
                    foreach (XElement xe3 in xe2.Elements()) {
                        tb.Text+="\r\n\t"+xe3.Name.LocalName+"\t";
                        if (xe3.HasAttributes) {
                            foreach (XAttribute xa in xe3.Attributes()) {
                                tb.Text+="  "+xa.Name.LocalName+" = "+xa.Value;
                            }
                        }
                        if (xe3.HasElements) {
                            foreach (XElement xe4 in xe3.Elements()) {
                                tb.Text+="\r\n\t\t"+xe4.Name.LocalName+"\t";
                                if (xe4.HasAttributes) {
                                    foreach (XAttribute xa in xe4.Attributes()) {
                                        tb.Text+="  "+xa.Name.LocalName+" = "+xa.Value;
                                    }
                                }
                                if (xe4.HasElements) {
                                    foreach (XElement xe5 in xe4.Elements()) {
                                        // The fifth level shows names and attributes only, with
                                        // the same indentation as the fourth, and its text content
                                        // is not written.
                                        tb.Text+="\r\n\t\t"+xe5.Name.LocalName+"\t";
                                        if (xe5.HasAttributes) {
                                            foreach (XAttribute xa in xe5.Attributes()) {
                                                tb.Text+="  "+xa.Name.LocalName+" = "+xa.Value;
                                            }
                                        }
                                    }
                                }
                                else if (!xe4.IsEmpty) {
                                    // Value is written only for non-empty elements that have no
                                    // child elements, so the text is not repeated at every level.
                                    tb.Text+="  "+xe4.Value;
                                }
                            }
                        }
                        else if (!xe3.IsEmpty) {
                            tb.Text+="  "+xe3.Value;
                        }
                    }
                }
                else if (!xe2.IsEmpty) {
                    tb.Text+="  "+xe2.Value;
                }
            }
            tb.Dock = DockStyle.Fill;
            return tb;
        }

        /// <summary>
        /// Shows the numbering dialog for the current Dim and Order. On OK it prefixes title with
        /// the chosen production in braces and returns the cube produced from this one. On any
        /// other result it returns null and leaves title unchanged.
        /// </summary>
        public Hypercube<T,U> DynamicNumbering(ref string title) {
            DynamicNumberingDialog dialog;
            if ((dialog = new DynamicNumberingDialog(title, Dim, Order)).ShowDialog() == DialogResult.OK) {
                Cursor.Current = Cursors.WaitCursor;
                title = "{" + dialog.production + "} " + title;
                return new Hypercube<T,U>(dialog.production, this);
            }
            else {
                return null;
            }
        }

        public Hypercube(string prod, Hypercube<T,U> src) {
            //main engine to be called for production of new Hypercube
            //production consists of any chain of operations

            Hypercube<T,U> hxch = new Hypercube<T,U>(src.Dim, src.Order);
            Collection<Include> incl = null;
            // No include collection is passed, so Produce gets null for it.
            hxch.Produce(prod, incl);
            bool analitic;
            // When the values are not analitic they are taken to start at 1 rather than 0, so 1
            // is subtracted from each value before it is split into digits.
            src.Check(out analitic); //check the source, might be minus an element
            // Dim and Order are copied from the source before hyperCube allocates storage, so the
            // new cube has the source's shape.
            Dim = src.Dim;
            Order = src.Order;
            hyperCube(Dim, Order); //build a hypercube with the correct dimensions

            int n, i;
            HypercubeNumber<T,U> newposit;
            int[] capsp = new int[Dim];
            int[] fullp = new int[Dim];
            // capsp walks every position like an odometer with the last coordinate fastest, and
            // each position is filled exactly once before the loop ends with i at -1.
            for (i = Dim - 1; i >= 0 && capsp[i] < Order; ) {
                // Each source entry, lowered by 1 when Check reports the values as not analitic,
                // is treated as a number written in base Order.
                newposit = src.Posit(capsp) + (analitic ? 0 : -1);
                for (n = 0; n < Dim; n++) {
                    // The digits go least significant first into fullp. Example with Order 3, Dim
                    // 2 and entry 7: 7 mod 3 = 1 and 7/3 = 2, so fullp = [1,2]. The digit is
                    // converted through ToString and int.Parse.
                    fullp[n] = int.Parse((newposit % Order).ToString());
                    newposit = newposit / Order;
                }
                // The helper cube's value at the digit position becomes this cube's value at
                // capsp, so the production decides where each digit pattern is sent.
                newposit = hxch.Posit(fullp);
                Posit(capsp, newposit);
                for (i = Dim - 1; i >= 0 && ++capsp[i] >= Order; capsp[i--] = 0) {
                    ;
                }
            }
        }

        /// <summary>
        /// Parses a token of the form _{a,b,...} into Dim integers taken from this instance's Dim.
        /// It returns false when the prefix is missing, when the count differs from Dim, or when a
        /// field is not an integer. The string must have at least two characters, because str[1] is
        /// read before any length check.
        /// </summary>
        bool Rectangle_Orders(string str, out int[] pos) {
            pos = null;
            if (str[0] == '_' && str[1] == '{') {
                char[] sep = { ',' };
                char[] end = { '}' };
                // TrimEnd removes every trailing closing brace, so "_{1,2}}" also parses.
                str = str.Substring(2).TrimEnd(end);
                string[] sts = str.Split(sep);
                if (sts.Length == Dim) {
                    // pos is allocated before parsing, so a false return after this point leaves a
                    // partly filled array rather than null; callers must go by the return value.
                    pos = new int[Dim];
                    for (int t = 0; t < Dim; t++) {
                        if (!int.TryParse(sts[t], out pos[t])) {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same scheme as Rectangle_Orders for @[...] tokens, with the expected count passed in as
        /// Dim. Example: "@[1,0,2]" with Dim 3 gives {1,0,2}.
        /// </summary>
        static bool Reposition(int Dim, string str, out int[] pos) {
            pos = null;
            if (str[0] == '@' && str[1] == '[') {
                char[] sep = { ',' };
                char[] end = { ']' };
                str = str.Substring(2).TrimEnd(end);
                string[] sts = str.Split(sep);
                if (sts.Length == Dim) {
                    pos = new int[Dim];
                    for (int t = 0; t < Dim; t++) {
                        if (!int.TryParse(sts[t], out pos[t])) {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parses a plain [a,b,...] token of exactly dim integers. Only the first character is
        /// tested, so a one-character string is accepted up to the split.
        /// </summary>
        static bool Permutation(int dim, string str, out int[] pos) {
            pos = null;
            if (str[0] == '[') {
                char[] sep = { ',' };
                char[] end = { ']' };
                str = str.Substring(1).TrimEnd(end);
                string[] sts = str.Split(sep);
                if (sts.Length == dim) {
                    pos = new int[dim];
                    for (int t = 0; t < dim; t++) {
                        if (!int.TryParse(sts[t], out pos[t])) {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parses ^[...] tokens of exactly Dim integers; a wrong count or a non-integer field gives
        /// false.
        /// </summary>
        static bool Transposition(int Dim, string str, out int[] pos) {
            pos = null;
            if (str[0] == '^' && str[1] == '[') {
                char[] sep = { ',' };
                char[] end = { ']' };
                str = str.Substring(2).TrimEnd(end);
                string[] sts = str.Split(sep);
                if (sts.Length == Dim) {
                    pos = new int[Dim];
                    for (int t = 0; t < Dim; t++) {
                        if (!int.TryParse(sts[t], out pos[t])) {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parses #[...] tokens with no fixed count, so the array length is whatever the token
        /// holds. "#[]" splits into one empty field, which fails TryParse and returns false.
        /// </summary>
        static bool Component_Permutation(string str, out int[] pos) {
            pos = null;
            if (str[0] == '#' && str[1] == '[') {
                char[] sep = { ',' };
                char[] end = { ']' };
                str = str.Substring(2).TrimEnd(end);
                string[] sts = str.Split(sep);
                pos = new int[sts.Length];
                for (int t = 0; t < sts.Length; t++) {
                    if (!int.TryParse(sts[t], out pos[t])) {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses =[...] tokens, which must list exactly Order integers rather than Dim.
        /// </summary>
        static bool Digit_Change(int Order, string str, out int[] pos) {
            pos = null;
            if (str[0] == '=' && str[1] == '[') {
                char[] sep = { ',' };
                char[] end = { ']' };
                str = str.Substring(2).TrimEnd(end);
                string[] sts = str.Split(sep);
                if (sts.Length == Order) {
                    pos = new int[Order];
                    for (int t = 0; t < Order; t++) {
                        if (!int.TryParse(sts[t], out pos[t])) {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parses _mask[p0,...] into one array of Order entries per dimension. Dimensions whose bit
        /// is set in the mask get the given permutation, and the others get the identity
        /// 0..Order-1.
        /// </summary>
        static bool R_Agonal_Permutation(int Dim, int Order, string str, out int[][] pos) {
            pos = null;
            if (str[0] == '_') { //r-agonal permutation
                //look for Dim and on-diagonal pattern
                int next;
                if ((next = str.IndexOf("[")) > 0) {
                    // With no digits between '_' and '[', the mask has all Dim low bits set, so
                    // every dimension gets the permutation.
                    int diag = (int)Math.Pow(2, Dim) - 1; //by default: all diagonals
                    if (next > 1) {
                        string dia = str.Substring(1, next - 1);
                        // TryParse writes 0 on failure, so unreadable mask text turns every
                        // dimension into the identity rather than keeping the default.
                        int.TryParse(dia, out diag);
                    }
                    char[] sep = { ',' };
                    char[] end = { ']' };
                    str = str.Substring(next + 1).TrimEnd(end);
                    string[] sts = str.Split(sep); //get the permutation string
                    if (sts.Length == Order) {
                        int[] prm = new int[Order];
                        for (int t = 0; t < Order; t++) {
                            if (!int.TryParse(sts[t], out prm[t])) {
                                return false;
                            }
                        }
                        pos = new int[Dim][];
                        for (int n = 0; n < Dim; n++) {
                            pos[n] = new int[Order];
                        }
                        // Example with Dim 3, Order 3 and "_5[1,0,2]": 5 is binary 101, so
                        // dimensions 0 and 2 get {1,0,2} and dimension 1 gets {0,1,2}.
                        for (int d = 0; d < Dim; d++) {
                            int bit = 1 << d;
                            if ((diag & bit) == bit) { //on diagonal
                                for (int t = 0; t < Order; t++) {
                                    pos[d][t] = prm[t];
                                }
                            }
                            else {//off-diagonal
                                for (int t = 0; t < Order; t++) {
                                    pos[d][t] = t;
                                }
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Cuts a production string into tokens by scanning it once. Bracketed and braced groups,
        /// prefixed [..] commands, ~number and _number forms become entries. Other characters build
        /// up in cmd; only the '_' and '{..}' cases attach that buffered text to a token.
        /// </summary>
        Collection<string> ProdSplit(string prod) {
            Collection<string> ps = new Collection<string>();
            string cmd = "";
            int chr = -1; //start with minus one
            int ctr, ctr2;
            string scmd;
            while (++chr < prod.Length) {
                switch (prod[chr]) {
                    case '[':
                        // A '[' with no later ']' adds nothing and is not buffered.
                        if ((ctr = prod.IndexOf("]", chr + 1)) > chr) {
                            cmd = prod.Substring(chr, ctr + 1 - chr);
                            chr = ctr;
                            ps.Add(cmd);
                        }
                        break;
                    case '{':
                        // A "{{" group runs to the first "}}". When a '+' follows it, the token is
                        // extended up to the next comma: ctr becomes comma-2, and the Substring
                        // then ends just before the comma. Example: "{{a}}+2,[..]" gives
                        // "{{a}}+2".
                        if (prod[chr + 1] == '{' && (ctr = prod.IndexOf("}}", chr + 1)) > chr) {
                            if (ctr + 2 < prod.Length && prod[ctr + 2] == '+') { //there might be a comma in between...
                                if (prod.IndexOf(',', ctr) > 0) {
                                    ctr = prod.IndexOf(',', ctr) - 2;
                                }
                            }
                            cmd = prod.Substring(chr, ctr + 2 - chr);
                            chr = ctr + 1;
                            ps.Add(cmd);
                        }
                        else if ((ctr = prod.IndexOf("}", chr + 1)) > chr) {
                            if (ctr + 1 < prod.Length && prod[ctr + 1] == '+') { //there might be a comma in between...
                                if (prod.IndexOf(',', ctr) > 0) {
                                    ctr = prod.IndexOf(',', ctr) - 1;
                                }
                            }
                            cmd = prod.Substring(chr, ctr + 1 - chr);
                            chr = ctr;
                            ps.Add(cmd);
                        }
                        break;
                    case '#':
                    case '=':
                    case '@':
                    case '^':
                        scmd = cmd;
                        // These prefixes need '[' right after them. cmd is saved and restored, so
                        // text buffered before the token is neither lost nor merged into it.
                        if (prod[chr + 1] == '[' && (ctr = prod.IndexOf("]", chr + 1)) > chr) {
                            cmd = prod.Substring(chr, ctr + 1 - chr);
                            chr = ctr;
                            ps.Add(cmd);
                        }
                        else {
                            MessageBox.Show("Erraneous productionstring\r\n" + prod);
                        }
                        cmd = scmd;
                        break;
                    case '~':
                        scmd = cmd;
                        cmd = "";
                        ctr = chr + 1;
                        // Collects the digits after '~' into the token, so "~12" gives "~12" and a
                        // bare "~" gives "~". chr is set to the last digit, ready for the loop's
                        // pre-increment.
                        while (ctr < prod.Length && Char.IsDigit(prod[ctr])) {
                            cmd += prod[ctr++];
                        }
                        ps.Add("~" + cmd);
                        chr = ctr - 1;
                        cmd = scmd;
                        break;
                    case '_':
                        scmd = cmd;
                        cmd = "";
                        ctr = chr + 1;
                        while (ctr < prod.Length && Char.IsDigit(prod[ctr])) {
                            cmd += prod[ctr++];
                        }
                        int number;
                        // "_digits[...]" is taken whole as one token, and the text buffered before
                        // it is not added.
                        if (ctr < prod.Length && prod[ctr] == '[' && (ctr2 = prod.IndexOf("]", ctr + 1)) > chr) { //n-agonal rotation
                            cmd = prod.Substring(chr, ctr2 + 1 - chr);
                            chr = ctr2;
                            ps.Add(cmd);
                        }
                        else if (ctr < prod.Length && prod[ctr] == '{' && (ctr2 = prod.IndexOf("}", ctr + 1)) > chr) { //n-agonal permutation with off-diagonal
                            cmd = prod.Substring(chr, ctr2 + 1 - chr);
                            ps.Add(scmd + cmd);
                            cmd = "";
                            chr = ctr2;
                        }
                        else if (int.TryParse(cmd, out number)) { // by a number,
                            cmd = prod.Substring(chr, ctr - chr);
                            chr = ctr - 1;
                            ps.Add(scmd + cmd);
                            cmd = "";
                        }
                        else {
                            MessageBox.Show("Erraneous productionstring\r\n" + prod);
                        }
                        break;
                    default:
                        cmd += prod[chr];
                        break;
                }
            }
            // Runs only when the scan produced no token. It then splits the buffered text at ']'
            // or '}' and drops the commas between the pieces.
            if (ps.Count == 0 && cmd.Length > 0) { //productionstring not conform new notation
                char[] splitter = { ',' };
                while (cmd.Length > 0 &&
                    ((cmd[0] == '[') && (ctr = cmd.IndexOf("]")) > 0 ||
                    (cmd[0] == '{') && (ctr = cmd.IndexOf("}")) > 0)) {
                    ps.Add(cmd.Substring(0, ctr + 1));
                    cmd = cmd.Substring(ctr + 1).Trim(splitter);
                }
            }
            return ps;
        }

        /// <summary>
        /// Tokenizes like ProdSplit, but also emits the letter commands DC, DCA, DCR, KJ and LP,
        /// and splits double-brace groups into their parts. A 'D', 'K' or 'L' that does not start
        /// one of these commands is dropped.
        /// </summary>
        Collection<string> productionSplit(string prod) {
            //take into account the {..} - notation
            Collection<string> ps = new Collection<string>();
            string cmd = "";
            int chr = -1; //start with minus one
            int ctr, ctr2;
            string scmd;
            while (++chr < prod.Length) {
                switch (prod[chr]) {
                    case '#': // component permutation
                    case '=': // digit change
                    case '@': // reposition
                    case '^': // transposition
                        scmd = cmd;
                        if (prod[chr + 1] == '[' && (ctr = prod.IndexOf("]", chr + 1)) > chr) {
                            cmd = prod.Substring(chr, ctr + 1 - chr);
                            chr = ctr;
                            ps.Add(cmd);
                        }
                        else {
                            MessageBox.Show("Erraneous productionstring\r\n" + prod);
                        }
                        cmd = scmd;
                        break;
                    case '{':
                        // The "{{...}}" group is split at each "},{". The outer braces stay on the
                        // end pieces: "{{a},{b}}" gives "{{a}" and "{b}}".
                        if (prod[chr + 1] == '{' && (ctr = prod.IndexOf("}}", chr + 1)) > chr) {
                            if (ctr + 2 < prod.Length && prod[ctr + 2] == '+') { //there might be a comma in between...
                                if (prod.IndexOf(',', ctr) > 0) {
                                    ctr = prod.IndexOf(',', ctr) - 2;
                                }
                            }
                            cmd = prod.Substring(chr, ctr + 2 - chr);
                            chr = ctr + 1;
                            // now replace nonendpoint points by new double points
                            cmd = cmd.Replace("},{", "}|{");
                            // now split at that point and create as much productions
                            string[] brcs = cmd.Split('|');
                            foreach (string str in brcs) {
                                ps.Add(str);
                            }
                            // but start with a double axial change.
                            ps.Insert(0, "DE");
                        }
                        else if ((ctr = prod.IndexOf("}", chr + 1)) > chr) {
                            if (ctr + 1 < prod.Length && prod[ctr + 1] == '+') { //there might be a comma in between...
                                if (prod.IndexOf(',', ctr) > 0) {
                                    ctr = prod.IndexOf(',', ctr) - 1;
                                }
                            }
                            cmd = prod.Substring(chr, ctr + 1 - chr);
                            chr = ctr;
                            ps.Add(cmd);
                        }
                        break;
                    case 'D':
                        // The third character chooses DCA, DCR or plain DC, and chr moves past the
                        // characters consumed.
                        if (prod[chr + 1] == 'C') { //addmient or rotation
                            if (prod[chr + 2] == 'A') {
                                ps.Add("DCA");
                                chr += 2;
                            }
                            else if (prod[chr + 2] == 'R') {
                                ps.Add("DCR");
                                chr += 2;
                            }
                            else {
                                ps.Add("DC");
                                chr += 1;
                            }
                        }
                        break;
                    case 'K':
                        if (prod[chr + 1] == 'J') { //North to South Mirroring
                            ps.Add("KJ");
                            chr += 1;
                        }
                        break;
                    case 'L':
                        if (prod[chr + 1] == 'P') { //[E=W P=P+K]
                            ps.Add("LP");
                            chr += 1;
                        }
                        break;
                    case '[':
                        if ((ctr = prod.IndexOf("]", chr + 1)) > chr) {
                            cmd = prod.Substring(chr, ctr + 1 - chr);
                            chr = ctr;
                            ps.Add(cmd);
                        }
                        break;
                    case '~':
                        scmd = cmd;
                        cmd = "";
                        ctr = chr + 1;
                        while (ctr < prod.Length && Char.IsDigit(prod[ctr])) {
                            cmd += prod[ctr++];
                        }
                        ps.Add("~" + cmd);
                        chr = ctr - 1;
                        cmd = scmd;
                        break;
                    case '_':
                        scmd = cmd;
                        cmd = "";
                        ctr = chr + 1;
                        while (ctr < prod.Length && Char.IsDigit(prod[ctr])) {
                            cmd += prod[ctr++];
                        }
                        int number;
                        if (ctr < prod.Length && prod[ctr] == '[' && (ctr2 = prod.IndexOf("]", ctr + 1)) > chr) { //n-agonal rotation
                            cmd = prod.Substring(chr, ctr2 + 1 - chr);
                            chr = ctr2;
                            ps.Add(cmd);
                        }
                        else if (ctr < prod.Length && prod[ctr] == '{' && (ctr2 = prod.IndexOf("}", ctr + 1)) > chr) { //n-agonal permutation with off-diagonal
                            cmd = prod.Substring(chr, ctr2 + 1 - chr);
                            ps.Add(scmd + cmd);
                            cmd = "";
                            chr = ctr2;
                        }
                        else if (int.TryParse(cmd, out number)) { // by a number,
                            cmd = prod.Substring(chr, ctr - chr);
                            chr = ctr - 1;
                            ps.Add(scmd + cmd);
                            cmd = "";
                        }
                        else {
                            MessageBox.Show("Erraneous productionstring\r\n" + prod);
                        }
                        break;
                    default:
                        cmd += prod[chr];
                        break;
                }
            }
            if (ps.Count == 0 && cmd.Length > 0) { //productionstring not conform new notation
                char[] splitter = { ',' };
                while (cmd.Length > 0 &&
                    ((cmd[0] == '[') && (ctr = cmd.IndexOf("]")) > 0 ||
                    (cmd[0] == '{') && (ctr = cmd.IndexOf("}")) > 0)) {
                    ps.Add(cmd.Substring(0, ctr + 1));
                    cmd = cmd.Substring(ctr + 1).Trim(splitter);
                }
            }
            return ps;
        }

        /// <summary>
        /// Handles the text forms Mul(...) and Pan(...). The inner text runs from the first '(' to
        /// the last ')', so nested parentheses survive: "Pan(f(g))" passes "f(g)". Mul hands the
        /// inner text to the one-string overload. Pan evaluates the inner text the same way and
        /// then applies the Pan step to the result. Any other func gives null.
        /// </summary>
        Hypercube<T,U> HypercubeMath(string func, string prd) {
            if (func == "Mul") {
                string part = prd.Substring(prd.IndexOf('(') + 1);
                part = part.Substring(0, part.LastIndexOf(')'));
                return HypercubeMath(part);
            }
            else if (func == "Pan") {
                string part = prd.Substring(prd.IndexOf('(') + 1);
                part = part.Substring(0, part.LastIndexOf(')'));
                return HypercubeMath(func, HypercubeMath(part));
            }
            return null;
        }

        /// <summary>
        /// Returns a cube built from h1. Only for Pan with Order divisible by 4 is it changed: a
        /// '_' Permutator that keeps the first half of the indices and reverses the second half is
        /// applied, and then oddSwap. Otherwise the copy is returned unchanged.
        /// </summary>
        Hypercube<T,U> HypercubeMath(string func, Hypercube<T,U> h1) {
            Hypercube<T,U> hr = new Hypercube<T,U>(h1);
            if (func == "Pan" && h1.Order % 4 == 0) {
                int[] prm = new int[hr.Order];
                // Example: Order 4 gives prm [0,1,3,2], and Order 8 gives [0,1,2,3,7,6,5,4].
                for (int t = 0; t < hr.Order / 2; t++) {
                    prm[t] = t;
                    prm[hr.Order / 2 + t] = hr.Order - 1 - t;
                }
                hr = hr ^ new Permutator('_', -1, prm);
                hr = oddSwap(hr);
            }
            return hr;
        }
    }
}
