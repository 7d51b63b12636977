using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Xml;
using PrileVel;

namespace TelroTro
{
    /// <summary>
    /// Qualification, components and the main spreadsheet table of a Hypercube
    /// </summary>
    internal partial class Hypercube<T, U> where T : Numeric<U>
    {
        /// <summary>
        /// Builds the "Qualification" tab: the qualification text and the square qualifier, one
        /// item a line.
        /// </summary>
        public TabPage QualificationPage(string caption)
        {
            return TextPage("Qualification", caption + "\r\n" + QualificationString() + SquareQualifier().Trim().Replace("\t", "\r\n"));
        }

        /// <summary>
        /// The numberrange line, then one line with, for r = 1..Dim, "OK" when every unbroken
        /// r-agonal sums to the magic sum (else "not-r-agonal") and, for r = 2..Dim, "OK" when every
        /// broken one does too (else "not-pan-r-agonal"). A beam, or a cube whose numberrange fails,
        /// has no magic sum, so every r-agonal reads "not".
        /// </summary>
        public string QualificationString()
        {
            long magsum; string s;
            bool qualified = Qualified(out magsum, out s);
            return s + "\r\n" + Agonals(magsum, false, qualified) + "\t" + Agonals(magsum, true, qualified) + "\r\n";
        }

        /// <summary>
        /// The numberrange text and the magic sum of the first powers; false when the numberrange is
        /// not normal or the cube is a beam, which has no common line sum.
        /// </summary>
        bool Qualified(out long magsum, out string s)
        {
            bool analitic; string err;
            magsum = 0;
            if (!Check(out analitic, out err))
            {
                s = "numberrange ERROR " + err;
                return false;
            }
            s = (analitic ? "analitic " : "regular ") + "numberrange ok";
            if (BOrder != null)
                return false;
            magsum = long.Parse(Integer.MagicSum(Order, Dim, 1, analitic).ToString());
            return true;
        }

        /// <summary>
        /// Tab-separated items: "NORM" (else the numberrange text), "Quarterpan" when every block of
        /// side Order/2 has all its wrapped lines summing to half the magic sum, and for each step
        /// with components -2..2 whose wrapped lines all sum to the magic sum its name, larger step
        /// first: (1,2) gives "2-pan vert1-pan horz".
        /// </summary>
        public string SquareQualifier()
        {
            long magsum; string s;
            if (!Qualified(out magsum, out s))
                return "\t" + s;
            s = "\tNORM";
            if (Order % 2 == 0 && Quarterpan(magsum))
                s += "\tQuarterpan";
            string[] axes = { "horz", "vert", "depth" };
            int codes = (int)Math.Pow(5, Dim);
            int[] vec = new int[Dim];
            for (int v = (codes + 1) / 2; v < codes; v++)
            {
                string[] names = new string[3];
                for (int d = 0, rest = v; d < Dim; d++, rest /= 5)
                {
                    vec[d] = rest % 5 - 2;
                    if (vec[d] != 0)
                        names[Math.Abs(vec[d])] += (vec[d] < 0 ? "-" : "") + Math.Abs(vec[d]) + "-pan " + (d < 3 ? axes[d] : "dim" + d);
                }
                if (Summing(vec, magsum, Order, true))
                    s += "\t" + names[2] + names[1];
            }
            return s;
        }

        /// <summary>
        /// The type: bit i is set when item i of the qualification fails (the r-agonals, the pan
        /// r-agonals, then Quarterpan), so 0 is a cube where everything sums; -1 when the numberrange
        /// is not normal or the cube is a beam.
        /// </summary>
        public int Typing()
        {
            long magsum; string s;
            if (!Qualified(out magsum, out s))
                return -1;
            string[] items = (Agonals(magsum, false) + "\t" + Agonals(magsum, true) + "\t" + (Order % 2 == 0 && Quarterpan(magsum) ? "OK" : "no")).Split('\t');
            int type = 0;
            for (int i = 0; i < items.Length; i++)
                if (items[i] != "OK")
                    type |= 1 << i;
            return type;
        }

        /// <summary>
        /// "OK" or "not-r-agonal" for each r (pan: r = 2..Dim over all wrapped lines, else r =
        /// 1..Dim over the lines through a corner), tab-separated; once an r fails, every higher r
        /// is "not" as well, and all are when ok starts false.
        /// </summary>
        string Agonals(long magsum, bool pan, bool ok = true)
        {
            string s = "";
            int codes = (int)Math.Pow(3, Dim);
            int[] vec = new int[Dim];
            for (int r = pan ? 2 : 1; r <= Dim; r++)
            {
                for (int v = (codes + 1) / 2; v < codes && ok; v++)
                {
                    int nonzero = 0;
                    for (int d = 0, rest = v; d < Dim; d++, rest /= 3)
                        if ((vec[d] = rest % 3 - 1) != 0)
                            nonzero++;
                    if (nonzero == r)
                        ok = Summing(vec, magsum, Order, pan);
                }
                s += (s == "" ? "" : "\t") + (ok ? "OK" : "not-" + (pan ? "pan-" : "") + r + "-agonal");
            }
            return s;
        }

        bool Quarterpan(long magsum)
        {
            int codes = (int)Math.Pow(3, Dim);
            int[] vec = new int[Dim];
            for (int v = (codes + 1) / 2; v < codes; v++)
            {
                for (int d = 0, rest = v; d < Dim; d++, rest /= 3)
                    vec[d] = rest % 3 - 1;
                if (!Summing(vec, magsum / 2, Order / 2, true))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when every line of len steps vec, wrapping inside the block of side len that holds
        /// its start, sums to sum. broken starts a line at every cell, otherwise only at the
        /// corner that the unbroken line runs from.
        /// </summary>
        bool Summing(int[] vec, long sum, int len, bool broken)
        {
            int[] ps = new int[Dim];
            int[] pos = new int[Dim];
            int d = 0;
            while (d < Dim)
            {
                bool start = true;
                for (d = 0; d < Dim; d++)
                    if (!broken && vec[d] != 0 && ps[d] != (vec[d] > 0 ? 0 : len - 1))
                        start = false;
                if (start)
                {
                    long s = 0;
                    for (int i = 0; i < len; i++)
                    {
                        for (d = 0; d < Dim; d++)
                            pos[d] = ps[d] - ps[d] % len + (ps[d] % len + i * vec[d] % len + len) % len;
                        s += (long)Posit(pos);
                    }
                    if (s != sum)
                        return false;
                }
                for (d = 0; d < Dim && ++ps[d] == Order; d++)
                    ps[d] = 0;
            }
            return true;
        }

        /// <summary>
        /// The "components" tab: the zero-based values split into their Dim digits in base Order,
        /// one cube per digit.
        /// </summary>
        public TabPage Components()
        {
            string s = "";
            for (int k = 0; k < Dim; k++)
                s += "component " + k + "\r\n" + ((this / (int)Math.Pow(Order, k)) % Order).ToString() + "\r\n\r\n";
            return TextPage("components", s);
        }

        /// <summary>
        /// The "factor-components" tab: for each factor f of Order, the cube split as the product
        /// (outer of order f) * (inner of order Order/f) that operator * composes.
        /// </summary>
        public TabPage FractComponents()
        {
            string s = "";
            Hypercube<T, U> h = new Hypercube<T, U>(this);
            for (int f = 2; f < Order; f++)
                if (Order % f == 0)
                    s += "outer factor order " + f + "\r\n" + (h / new Hypercube<T, U>(Dim, Order / f)).ToString() + "\r\n\r\n"
                        + "inner factor order " + (Order / f) + "\r\n" + (new Hypercube<T, U>(Dim, f) / h).ToString() + "\r\n\r\n";
            return TextPage("factor-components", s);
        }

        static TabPage TextPage(string caption, string s)
        {
            TabPage page = new TabPage(caption);
            TextBox text = new TextBox();
            text.Text = s;
            text.Multiline = true;
            text.WordWrap = false;
            text.ScrollBars = ScrollBars.Both;
            text.Dock = DockStyle.Fill;
            page.Controls.Add(text);
            return page;
        }

        /// <summary>
        /// Two rows for the blocks that start at lefts: in row the titles, in row + 1 the input cells
        /// at columns left+1..left+3 (0 to start with) that the blocks' formulas read.
        /// </summary>
        private static void writeParameterRows(XmlTextWriter wrt, int row, int kopidx, int dim, int order, Collection<int> lefts, string[] titles)
        {
            for (int r = 0; r < 2; r++)
            {
                wrt.WriteStartElement("Row");
                wrt.WriteAttributeString("ss:Index", (row + r).ToString());
                for (int c = 0; c < lefts.Count; c++)
                    for (int col = r; col < (r == 0 ? 1 : 4); col++)
                    {
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:Index", (lefts[c] + col).ToString());
                        wrt.WriteStartElement("Data");
                        wrt.WriteAttributeString("ss:Type", r == 0 ? "String" : "Number");
                        wrt.WriteString(r == 0 ? titles[(kopidx + c) % titles.Length] : "0");
                        wrt.WriteEndElement();
                        wrt.WriteEndElement();
                    }
                wrt.WriteEndElement();
            }
        }

        /// <summary>
        /// The main sheet: per square (per layer of a cube, a band of Order + 2 * Power + 6 rows) a block with
        /// the numbers and beside it a block that adds its parameter cell to them.
        /// </summary>
        private void writeWorkSheetTable(XmlTextWriter wrt, string WorksheetName)
        {
            wrt.WriteStartElement("Worksheet");
            wrt.WriteAttributeString("ss:Name", WorksheetName);
            wrt.WriteStartElement("Table");
            int width = Order + 2 * Power + 1;
            Collection<int> lefts = new Collection<int>();
            lefts.Add(2);
            lefts.Add(2 + width);
            Collection<string> kop = new Collection<string>();
            kop.Add("");
            kop.Add("\"" + kopstring + " + \",R2C" + (lefts[1] + 1) + ",\"");
            Collection<string> func = new Collection<string>();
            func.Add("");
            func.Add("=RC[-" + width + "]:R[" + (Order - 1) + "]C[" + (Order - 1 - width) + "]+R2C" + (lefts[1] + 1));
            string[] titles = { "numbers", "add" };
            int[] pos = new int[Dim];
            for (int layer = 0; layer < (Dim == 3 ? Order : 1); layer++)
            {
                int[][] square = new int[Order][];
                for (pos[0] = 0; pos[0] < Order; pos[0]++)
                {
                    square[pos[0]] = new int[Order];
                    for (pos[1] = 0; pos[1] < Order; pos[1]++)
                    {
                        if (Dim == 3)
                            pos[2] = layer;
                        square[pos[0]][pos[1]] = (int)Posit(pos);
                    }
                }
                writeSquare(wrt, 3 + Dim + (Order + 2 * Power + 6) * layer, lefts, Caption, Dim, Order, Power, square, kop, func,
                    layer == 0 ? "" : " layer " + layer, titles);
            }
            wrt.WriteEndElement();
        }
    }
}
