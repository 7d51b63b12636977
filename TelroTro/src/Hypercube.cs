/*
 * Fills n-dimensional grids of numbers from XML elements or from a named block of a text file,
 * rearranges them with modifier strings, and defines comparison and arithmetic operators over
 * whole grids. Almost every method walks all cells with an odometer loop over an index array,
 * bumping one axis and carrying into the neighbouring axis when it reaches the order, and reads or
 * writes each cell through Posit. The flag returned by Check makes the operators shift values by
 * one between differently flagged grids before comparing, composing or dividing. Grid results
 * carry a kopstring label built from their operands' labels.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace TelroTro
{
    internal partial class Hypercube<T, U> where T : Numeric<U>
    {
        /// <summary>
        /// Reads the child elements of one shape element into this grid, recursing into nested
        /// shapes, and applies any collected modifier strings only after every child has been read.
        /// </summary>
        private void XmlReadHyperCube(XElement elt, Collection<Include> includes, int radix)
        {
            // Called before any child is handled, because nested shapes, components and rows all
            // write into this grid's storage.
            hyperCube(this.Dim, this.Order);
            // Only the first unknown element shows a message box; later unknown elements are
            // skipped silently.
            bool warning = true;
            // Kept as the expected number of rows for a square two-dimensional grid.
            int dimorder = Order;
            int subcount = 0;
            Collection<string> modifierlist = null;
            Collection<string> rowslist = null;

            foreach (XElement el in elt.Elements())
            {
                if (el.NodeType == XmlNodeType.Element)
                {
                    switch (el.Name.LocalName)
                    {
                        // Modifiers are only collected here; they are applied in document order
                        // after the loop so that they act on the fully read grid.
                        case "modifiers":
                            if (modifierlist == null)
                            {
                                modifierlist = new Collection<string>();
                            }

                            modifierlist.Add(el.Value);
                            break;
                        case "production":
                            Production(el.Value.Trim(), includes);
                            break;
                        // Rows are buffered until a full set is present, which is checked after
                        // each child element.
                        case "row":
                            if (rowslist == null)
                            {
                                rowslist = new Collection<string>();
                            }

                            rowslist.Add(el.Value.Trim());
                            break;

                        case "square":
                        case "cube":
                        case "tesseract":
                        case "hypercube":
                        case "rectangle":
                        case "beam":
                        case "hyperbeam":
                            // Nested shapes fill Sub slots in the order they appear, so the third
                            // nested shape goes into Sub[2].
                            XmlReadHyperCube(el, Sub[subcount++], includes, radix);
                            break;
                        case "component":
                            // The component is collected into a separate grid and then copied into
                            // this one cell by cell with the odometer loop below.
                            var component = new Hypercube<T, U>(this);
                            var compcomp = ComponentCollector(component, el, includes);
                            int i = this.Dim - 1;
                            int[] loc = new int[this.Dim];
                            // Odometer walk: i starts at the last axis; with Dim 2 and Order 3 loc
                            // goes [0,0],[0,1],[0,2],[1,0] … [2,2], then both axes carry, i
                            // becomes -1 and the loop ends.
                            while (i >= 0 && loc[i] < Order)
                            {
                                this.Posit(loc, compcomp.Posit(loc));

                                i = this.Dim - 1;
                                // Carry step: an axis that reaches Order is reset to 0 and the
                                // axis before it is incremented next.
                                while (i >= 0 && ++loc[i] == Order)
                                {
                                    loc[i--] = 0;
                                }
                            }

                            break;
                        case "information":
                            InformationNode = el;
                            break;
                        default:
                            if (warning)
                            {
                                MessageBox.Show("not yet implemented " + el.Name.LocalName);
                            }

                            warning = false;
                            break;
                    }
                }

                // Only two-dimensional grids take rows; when the buffer holds a full set it is
                // converted by RowsComp and a fresh buffer starts, so several row sets in one
                // element are handled one after another.
                if (Dim == 2 && rowslist != null)
                {
                    // A rectangular grid needs BOrder[1] rows; a square grid needs dimorder rows,
                    // and an incomplete set is never converted.
                    if (BOrder != null && rowslist.Count == BOrder[1])
                    {
                        RowsComp(this, radix, BOrder, rowslist);
                        rowslist = new Collection<string>();
                    }
                    else
                    {
                        if (BOrder == null && rowslist.Count == dimorder)
                        {
                            RowsComp(this, radix, dimorder, rowslist);
                            rowslist = new Collection<string>();
                        }
                    }
                }
            }

            // With several modifier elements, each applies to the result of the previous one.
            if (modifierlist != null)
            {
                foreach (string line in modifierlist)
                {
                    ModifyHyperCube(line);
                }
            }
        }

        /// <summary>
        /// Parses one modifier string into a set of rearrangements, builds a transformed view h2 of
        /// this grid, and copies h2 back over this grid.
        /// </summary>
        private void ModifyHyperCube(string line)
        {
            Collection<string> prodlines = ProdSplit(line);
            // Defaults form the identity: no repositioning, axes in their own order, each axis's
            // coordinates unchanged, and no component or digit permutation.
            int[] newloc = new int[this.Dim];

            int[] newdim = new int[this.Dim];

            for (int d = 0; d < this.Dim; d++)
            {
                newdim[d] = d;
            }

            int[] componentperm = null;

            int[] digitchange = null;

            int[][] newperm = new int[this.Dim][];

            for (int d = 0; d < this.Dim; d++)
            {
                newperm[d] = new int[this.Order];
                for (int o = 0; o < this.Order; o++)
                {
                    newperm[d][o] = o;
                }
            }

            // Each piece is chosen by its first character; pieces with any other leading character
            // are ignored.
            foreach (string l in prodlines)
            {
                switch (l[0])
                {
                    case '#':
                        Component_Permutation(l, out componentperm);
                        break;
                    case '=':
                        Digit_Change(Order, l, out digitchange);
                        break;
                    case '_':
                        // The out parameter replaces newperm entirely, so a '~' piece placed
                        // before this one is lost while one placed after it reverses the new
                        // permutation.
                        R_Agonal_Permutation(this.Dim, this.Order, l, out newperm);
                        break;
                    case '@':
                        Reposition(this.Dim, l, out newloc);
                        break;
                    case '^':
                        Transposition(this.Dim, l, out newdim);
                        break;
                    case '~':
                        // The number after '~' is a bit mask of axes to reverse; ~5 sets bits 0
                        // and 2, so with Order 4 axes 0 and 2 get the mapping {3,2,1,0}.
                        int negsum = int.Parse(l.Substring(1));
                        for (int d = 0; d < this.Dim; d++)
                        {
                            int val = 1 << d;
                            if ((negsum & val) == val)
                            {
                                for (int o = 0; o < this.Order; o++)
                                {
                                    newperm[d][o] = this.Order - 1 - o;
                                }
                            }
                        }

                        break;
                }
            }

            // h2 is built from this grid and reads it while this grid is being overwritten in the
            // loop below.
            var h2 = new Hypercube<T, U>(
                this,
                newloc,
                newdim,
                newperm,
                componentperm,
                digitchange);

            int i = this.Dim - 1;
            int[] loc = new int[this.Dim];
            while (i >= 0 && loc[i] < this.Order)
            {
                this.Posit(loc, h2.Posit(loc));

                i = this.Dim - 1;
                while (i >= 0 && ++loc[i] == this.Order)
                {
                    loc[i--] = 0;
                }
            }
        }

        /// <summary>
        /// Builds a three-dimensional grid from the lines that follow a line exactly equal to naam,
        /// up to the next line containing '#' or the end of the file.
        /// </summary>
        public Hypercube(string file, string naam)
        {
            using (StreamReader sr = new StreamReader(file))
            {
                Collection<string> lines = new Collection<string>();
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // The search does not stop at the first match, so every block headed by naam
                    // is appended to the same list.
                    if (line == naam)
                    {
                        // Blank lines inside a block are skipped and do not count towards the
                        // order.
                        while ((line = sr.ReadLine()) != null && line.IndexOf('#') < 0)
                        {
                            if (!string.IsNullOrEmpty(line.Trim()))
                            {
                                lines.Add(line);
                            }
                        }
                    }
                }

                this.Dim = 3;
                // The order is the number of kept lines; each line holds one whole layer of Order
                // by Order numbers.
                this.Order = lines.Count;
                hyperCube(this.Dim, this.Order);

                for (int r = 0; r < Order; r++)
                {
                    string l = lines[r].TrimStart();
                    // Numbers are taken from the line left to right, filling the layer row by row:
                    // with Order 2 the line "1 2 3 4" gives [r][0][0]=1, [r][0][1]=2, [r][1][0]=3,
                    // [r][1][1]=4.
                    for (int i = 0; i < Sub[r].Sub.Count; i++)
                    {
                        for (int j = 0; j < Sub[r].Sub[i].Sb.Count; j++)
                        {
                            int blankpos;
                            // The last number has no blank after it, so it is parsed by the branch
                            // below from whatever text remains.
                            if ((blankpos = l.IndexOf(' ')) > 0)
                            {
                                string nr = l.Substring(0, blankpos);
                                l = l.Substring(blankpos).TrimStart();
                                Sub[r].Sub[i].Sb[j] = new HypercubeNumber<T, U>(int.Parse(nr));
                            }
                            else
                            {
                                // An empty remainder becomes 0.
                                Sub[r].Sub[i].Sb[j] = new HypercubeNumber<T, U>(string.IsNullOrEmpty(l) ? 0 : int.Parse(l));
                            }
                        }
                    }
                }
            }
        }

        public override bool Equals(object obj) => base.Equals(obj);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Composes two grids: each value of h2 is read as a cell address in h1, and the result
        /// takes h1's value at that address; grids that are null or differ in size give null.
        /// </summary>
        public static Hypercube<T, U> operator &(Hypercube<T, U> h1, Hypercube<T, U> h2)
        {
            if (h1 is null)
            {
                return null;
            }

            if (h2 is null)
            {
                return null;
            }

            if (h1.Dim != h2.Dim)
            {
                return null;
            }

            if (h1.Order != h2.Order)
            {
                return null;
            }

            h1.Check(out var h1c);
            h2.Check(out var h2c);

            int d = h1.Dim;
            int o = h1.Order;

            int i = d - 1;
            int[] loc = new int[d];

            int[] iloc = new int[d];
            var sm = new HypercubeNumber<T, U>(0);
            var help = new Hypercube<T, U>(h1.Dim, h1.Order);
            while (i >= 0 && loc[i] < o)
            {
                // Unflagged h2 values are lowered by 1 before decoding into an address.
                sm = h2.Posit(loc) + (h2c ? 0 : -1);

                // The value is split into base-Order digits, least significant first into iloc[0];
                // with Order 3 and Dim 2 the value 7 gives iloc[0]=1 and iloc[1]=2.
                for (int ii = 0; ii < d; ii++)
                {
                    iloc[ii] = (int)(long)(sm % o);
                    sm = sm / o;
                }

                help.Posit(loc, h1.Posit(iloc));
                i = d - 1;
                while (i >= 0 && ++loc[i] == o)
                {
                    loc[i--] = 0;
                }
            }

            // The label reuses an operand's label when the result equals it, writes "^2" when both
            // operands are equal, and otherwise concatenates both labels.
            if (help == h1)
            {
                help.kopstring = h1.kopstring;
            }
            else if (help == h2)
            {
                help.kopstring = h2.kopstring;
            }
            else if (h1 == h2)
            {
                help.kopstring = "{" + h1.kopstring + "} ^2";
            }
            else
            {
                help.kopstring = "{" + h1.kopstring + "} " + h2.kopstring;
            }

            return help;
        }

        /// <summary>
        /// trans[0] lists transformations applied to h2 with the ^ operator, and each result is
        /// tried against the aspects in trans[1]; the first match returns true.
        /// </summary>
        public bool equals(Hypercube<T, U> h2, Collection<Collection<string>> trans)
        {
            if (trans != null)
            {
                foreach (string tr in trans[0])
                {
                    Hypercube<T, U> hCompare = h2 ^ tr;
                    if (this.equals(hCompare, trans[1]))
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                return this == h2;
            }
        }

        /// <summary>
        /// True when any one aspect makes h2 equal to this grid; a null list falls back to plain
        /// equality.
        /// </summary>
        public bool equals(Hypercube<T, U> h2, Collection<string> aspects)
        {
            if (aspects != null)
            {
                foreach (string aspect in aspects)
                {
                    if (this.equals(h2, aspect))
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                return this == h2;
            }
        }

        /// <summary>
        /// On a match, this grid records the aspect and h2's label in transforminfo and
        /// equalityinfo; nothing is recorded when there is no match.
        /// </summary>
        public bool equals(Hypercube<T, U> h2, string aspect)
        {
            Hypercube<T, U> trans = h2 ^ aspect;
            if (this == trans)
            {
                this.transforminfo = " (" + h2.kopstring + ")" + aspect;
                this.equalityinfo = "\t" + this.kopstring + " = (" + h2.kopstring + ")" + aspect;
                return true;
            }

            return false;
        }

        public static bool operator !=(Hypercube<T, U> h1, Hypercube<T, U> h2) => !(h1 == h2);

        /// <summary>
        /// Cell-by-cell equality of two grids of equal dimension and order, with a one-unit shift
        /// when their Check flags differ.
        /// </summary>
        public static bool operator ==(Hypercube<T, U> h1, Hypercube<T, U> h2)
        {
            // The same reference, including two nulls, counts as equal.
            if ((object)h1 == (object)h2)
            {
                return true;
            }

            if (h2 is null)
            {
                return false;
            }

            if (h1.Dim != h2.Dim)
            {
                return false;
            }

            if (h1.Order != h2.Order)
            {
                return false;
            }

            h1.Check(out var h1c);
            h2.Check(out var h2c);
            // da is added to each h2 value: 0 when both flags match, -1 when only h1 is flagged,
            // and +1 when only h2 is flagged, so an unflagged h2 value of 5 is compared as 4
            // against a flagged h1.
            int da = h1c == h2c ? 0 : h1c ? -1 : 1;
            int d = h1.Dim;
            int o = h1.Order;

            int i = 0;
            int[] loc = new int[d];
            // This walk runs the first axis fastest and ends when the last axis carries over.
            while (i < d && loc[i] < o)
            {
                var e1 = h1.Posit(loc);
                var e2 = h2.Posit(loc);
                if (e1.Value != (e2 + da).Value)
                {
                    return false;
                }

                i = 0;
                while (i < d && ++loc[i] == o)
                {
                    loc[i++] = 0;
                }
            }

            return true;
        }

        /// <summary>
        /// Orders two grids by the first cell, in first-axis-fastest order, where their shifted
        /// values differ; equal content gives false.
        /// </summary>
        public static bool operator <(Hypercube<T, U> h1, Hypercube<T, U> h2)
        {
            // The same reference gives true here, even though identical content from two separate
            // grids gives false.
            if ((object)h1 == (object)h2)
            {
                return true;
            }

            if (h2 is null)
            {
                return false;
            }

            if (h1.Dim != h2.Dim)
            {
                return false;
            }

            if (h1.Order != h2.Order)
            {
                return false;
            }

            h1.Check(out var h1c);
            h2.Check(out var h2c);
            int da = h1c == h2c ? 0 : h1c ? -1 : 1;
            int d = h1.Dim;
            int o = h1.Order;

            int i = 0;
            int[] loc = new int[d];
            while (i < d && loc[i] < o)
            {
                var e1 = h1.Posit(loc);
                var e2 = h2.Posit(loc);
                if (e1.Value < (e2 + da).Value)
                {
                    return true;
                }

                if (e1.Value > (e2 + da).Value)
                {
                    return false;
                }

                i = 0;
                while (i < d && ++loc[i] == o)
                {
                    loc[i++] = 0;
                }
            }

            return false;
        }

        /// <summary>
        /// Mirror of the &lt; operator: the first differing cell decides, the same reference gives
        /// true, and equal content gives false.
        /// </summary>
        public static bool operator >(Hypercube<T, U> h1, Hypercube<T, U> h2)
        {
            if ((object)h1 == (object)h2)
            {
                return true;
            }

            if (h2 is null)
            {
                return false;
            }

            if (h1.Dim != h2.Dim)
            {
                return false;
            }

            if (h1.Order != h2.Order)
            {
                return false;
            }

            h1.Check(out var h1c);
            h2.Check(out var h2c);
            int da = h1c == h2c ? 0 : h1c ? -1 : 1;
            int d = h1.Dim;
            int o = h1.Order;

            int i = 0;
            int[] loc = new int[d];
            while (i < d && loc[i] < o)
            {
                var e1 = h1.Posit(loc);
                var e2 = h2.Posit(loc);
                if (e1.Value > (e2 + da).Value)
                {
                    return true;
                }

                if (e1.Value < (e2 + da).Value)
                {
                    return false;
                }

                i = 0;
                while (i < d && ++loc[i] == o)
                {
                    loc[i++] = 0;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds two grids of equal dimension, the smaller one repeated or spread so that the result
        /// has the larger order.
        /// </summary>
        public static Hypercube<T, U> operator +(Hypercube<T, U> h1, Hypercube<T, U> h2)
        {
            if (h1.Dim != h2.Dim)
            {
                return null;
            }

            h1.Check(out var b1);
            // When h2's order divides h1's, h2 is tiled across h1: with orders 6 and 3, cell [4,5]
            // of h1 is added to h2[1,2].
            int r = h1.Order / h2.Order;
            if (r * h2.Order == h1.Order)
            {
                var help = new Hypercube<T, U>(h1.Dim, h1.Order);
                int i = h1.Dim - 1;
                int[] loc = new int[help.Dim];
                int[] iloc = new int[h1.Dim];

                // Rectangular grids run each axis to its BOrder length instead of the common
                // order.
                while (i >= 0 && loc[i] < (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                {
                    var hn = h1.Posit(loc);
                    for (int ii = 0; ii < help.Dim; ii++)
                    {
                        iloc[ii] = (loc[ii] % (h2.BOrder != null ? h2.BOrder[ii] : h2.Order));
                    }

                    help.Posit(loc, hn + h2.Posit(iloc));
                    i = h1.Dim - 1;
                    while (i >= 0 && ++loc[i] == (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                    {
                        loc[i--] = 0;
                    }
                }

                help.kopstring = "(" + h1.kopstring + " + " + h2.kopstring + ")";
                return help;
            }
            else
            {
                // When h1's order divides h2's, each h1 cell is spread over a block of h2 cells.
                r = h2.Order / h1.Order;
                if (r * h1.Order == h2.Order)
                {
                    var help = new Hypercube<T, U>(h2.Dim, h2.Order);
                    var hn = new HypercubeNumber<T, U>(0);

                    int i = h1.Dim - 1;
                    int[] m = new int[help.Dim];
                    for (int ii = 0; ii < m.Length; ii++)
                    {
                        // m is the block edge per axis; with h1 order 2 and h2 order 6, m is 3,
                        // and h1 cell [1,0] is added to h2 rows 3 to 5 and columns 0 to 2.
                        m[ii] = help.Order / (h1.BOrder != null ? h1.BOrder[ii] : h1.Order);
                    }

                    int[] loc2 = new int[help.Dim];
                    int[] loc = new int[help.Dim];
                    int[] iloc = new int[h1.Dim];

                    while (i >= 0 && loc[i] < (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                    {
                        hn = h1.Posit(loc);

                        int i2 = h2.Dim - 1;
                        while (i2 >= 0 && iloc[i2] < m[i2])
                        {
                            for (int ii = 0; ii < help.Dim; ii++)
                            {
                                // Block-local offset plus block origin gives the h2 cell that this
                                // h1 cell is added to.
                                loc2[ii] = iloc[ii] + (loc[ii] * m[ii]);
                            }

                            help.Posit(loc2, hn + h2.Posit(loc2));
                            i2 = h2.Dim - 1;
                            while (i2 >= 0 && ++iloc[i2] == m[i2])
                            {
                                iloc[i2--] = 0;
                            }
                        }

                        i = h1.Dim - 1;
                        while (i >= 0 && ++loc[i] == (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                        {
                            loc[i--] = 0;
                        }
                    }

                    help.kopstring = "(" + h1.kopstring + " + " + h2.kopstring + ")";
                    return help;
                }
            }

            // When neither order divides the other, h1 itself is returned and no new grid is made.
            return h1;
        }

        /// <summary>
        /// Same tiling and block-spreading rules as the + operator, with h2 values subtracted from
        /// h1 values.
        /// </summary>
        public static Hypercube<T, U> operator -(Hypercube<T, U> h1, Hypercube<T, U> h2)
        {
            if (h1.Dim != h2.Dim)
            {
                return null;
            }

            h1.Check(out var h1c);
            int r = h1.Order / h2.Order;
            if (r * h2.Order == h1.Order)
            {
                var help = new Hypercube<T, U>(h1.Dim, h1.Order);
                int i = h1.Dim - 1;
                int[] loc = new int[help.Dim];
                int[] iloc = new int[h1.Dim];

                while (i >= 0 && loc[i] < (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                {
                    var hn = h1.Posit(loc);
                    for (int ii = 0; ii < help.Dim; ii++)
                    {
                        iloc[ii] = (loc[ii] % (h2.BOrder != null ? h2.BOrder[ii] : h2.Order));
                    }

                    help.Posit(loc, hn - h2.Posit(iloc));
                    i = h1.Dim - 1;
                    while (i >= 0 && ++loc[i] == (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                    {
                        loc[i--] = 0;
                    }
                }

                help.kopstring = "(" + h1.kopstring + " - " + h2.kopstring + ")";
                return help;
            }
            else
            {
                r = h2.Order / h1.Order;
                if (r * h1.Order == h2.Order)
                {
                    var help = new Hypercube<T, U>(h2.Dim, h2.Order);
                    var hn = new HypercubeNumber<T, U>(0);

                    int i = h1.Dim - 1;
                    int[] m = new int[help.Dim];
                    for (int ii = 0; ii < m.Length; ii++)
                    {
                        m[ii] = help.Order / (h1.BOrder != null ? h1.BOrder[ii] : h1.Order);
                    }

                    int[] loc2 = new int[help.Dim];
                    int[] loc = new int[help.Dim];
                    int[] iloc = new int[h1.Dim];

                    while (i >= 0 && loc[i] < (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                    {
                        hn = h1.Posit(loc);

                        int i2 = h2.Dim - 1;
                        while (i2 >= 0 && iloc[i2] < m[i2])
                        {
                            for (int ii = 0; ii < help.Dim; ii++)
                            {
                                loc2[ii] = iloc[ii] + (loc[ii] * m[ii]);
                            }

                            help.Posit(loc2, hn - h2.Posit(loc2));
                            i2 = h2.Dim - 1;
                            while (i2 >= 0 && ++iloc[i2] == m[i2])
                            {
                                iloc[i2--] = 0;
                            }
                        }

                        i = h1.Dim - 1;
                        while (i >= 0 && ++loc[i] == (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                        {
                            loc[i--] = 0;
                        }
                    }

                    help.kopstring = "(" + h1.kopstring + " - " + h2.kopstring + ")";
                    return help;
                }
            }

            // When neither order divides the other, h1 itself is returned.
            return h1;
        }

        /// <summary>
        /// Builds a grid whose order is the product of both orders, made of h1-sized blocks each
        /// holding a copy of h2 offset by an h1 value times h2's cell count.
        /// </summary>
        public static Hypercube<T, U> operator *(Hypercube<T, U> h1, Hypercube<T, U> h2)
        {
            if (h1.Dim != h2.Dim)
            {
                return null;
            }

            h1.Check(out var h1c);
            // A zero order product means the grids are rectangular, so the first BOrder lengths
            // are multiplied instead.
            int n = h1.Order * h2.Order;
            if (n == 0)
            {
                n = h1.BOrder[0] * h2.BOrder[0];
            }

            var help = new Hypercube<T, U>(h1.Dim, n);
            int i = h1.Dim - 1;
            // m is h2's cell count: Order to the power Dim, or the product of the BOrder lengths.
            int m = (int)Math.Pow(h2.Order, h2.Dim);
            if (h2.BOrder != null)
            {
                m = 1;
                foreach (int t in h2.BOrder)
                {
                    m *= t;
                }
            }

            int[] loc = new int[help.Dim];
            int[] loc1 = new int[h1.Dim];
            int[] loc2 = new int[h2.Dim];
            while (i >= 0 && loc1[i] < (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
            {
                var hn = h1.Posit(loc1) * m;

                int i2 = h2.Dim - 1;
                while (i2 >= 0 && loc2[i2] < (h2.BOrder != null ? h2.BOrder[i2] : h2.Order))
                {
                    for (int ii = 0; ii < help.Dim; ii++)
                    {
                        // With h2 order 2, h1 cell [1,2] and h2 cell [1,0] land at result cell
                        // [3,4]; with Order 3 and 2 in two dimensions m is 4, so values 5 and 2
                        // give 5*4+2=22.
                        loc[ii] = (loc1[ii] * (h2.BOrder != null ? h2.BOrder[ii] : h2.Order)) + loc2[ii];
                    }

                    help.Posit(loc, hn + h2.Posit(loc2));
                    i2 = h1.Dim - 1;
                    while (i2 >= 0 && ++loc2[i2] == (h2.BOrder != null ? h2.BOrder[i2] : h2.Order))
                    {
                        loc2[i2--] = 0;
                    }
                }

                i = h1.Dim - 1;
                while (i >= 0 && ++loc1[i] == (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                {
                    loc1[i--] = 0;
                }
            }

            help.kopstring = "(" + h1.kopstring + " * " + h2.kopstring + ")";
            return help;
        }

        /// <summary>
        /// Divides a grid by another grid of equal dimension whose order divides its own, or takes
        /// h2's values modulo the result's cell count when h1's order divides h2's.
        /// </summary>
        public static Hypercube<T, U> operator /(Hypercube<T, U> h1, Hypercube<T, U> h2)
        {
            if (h1.Dim != h2.Dim)
            {
                return null;
            }

            h1.Check(out var h1c);
            int r = h1.Order / h2.Order;
            if (r * h2.Order == h1.Order)
            {
                // The result has order r, the quotient of the two orders.
                var help = new Hypercube<T, U>(h1.Dim, r);
                int i = h1.Dim - 1;
                int[] loc = new int[help.Dim];
                int[] iloc = new int[h1.Dim];
                i = h1.Dim - 1;
                // m is h2's cell count, matching the multiplier used by the * operator.
                int m = (int)Math.Pow(h2.Order, h2.Dim);
                while (i >= 0 && loc[i] < (help.BOrder != null ? help.BOrder[i] : help.Order))
                {
                    for (int ii = 0; ii < help.Dim; ii++)
                    {
                        // Only the corner cell of each h2-sized block of h1 is read; with orders 6
                        // and 2, result[1,2] comes from h1[2,4] divided by 4.
                        iloc[ii] = loc[ii] * (h2.BOrder != null ? h2.BOrder[ii] : h2.Order);
                    }

                    var hn = h1.Posit(iloc) / m;
                    help.Posit(loc, hn);
                    i = h1.Dim - 1;
                    while (i >= 0 && ++loc[i] == (help.BOrder != null ? help.BOrder[i] : help.Order))
                    {
                        loc[i--] = 0;
                    }
                }

                help.kopstring = "(" + h1.kopstring + " / " + h2.kopstring + ")";
                return help;
            }
            else
            {
                // When h2 is the larger operand, its values are reduced modulo the result's cell
                // count instead.
                r = h2.Order / h1.Order;
                if (r * h1.Order == h2.Order)
                {
                    var help = new Hypercube<T, U>(h1.Dim, r);
                    int i = h1.Dim - 1;
                    int[] loc = new int[help.Dim];
                    // With h1 order 2 and h2 order 6, r is 3 and m is 9, so each of the nine
                    // result cells holds h2's value at the same address modulo 9.
                    int m = (int)Math.Pow(r, h1.Dim);
                    while (i >= 0 && loc[i] < (help.BOrder != null ? help.BOrder[i] : help.Order))
                    {
                        var hn = h2.Posit(loc) % m;
                        help.Posit(loc, hn);
                        i = h1.Dim - 1;
                        while (i >= 0 && ++loc[i] == (help.BOrder != null ? help.BOrder[i] : help.Order))
                        {
                            loc[i--] = 0;
                        }
                    }

                    help.kopstring = "(" + h1.kopstring + " / " + h2.kopstring + ")";
                    return help;
                }
                else
                {
                    // When neither order divides the other, the operand with the larger order is
                    // returned itself.
                    if (h1.Order <= h2.Order)
                    {
                        return h2;
                    }
                    else
                    {
                        return h1;
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies every cell by R, keeping the rectangular shape when BOrder is set; the
        /// result's kopstring is not set.
        /// </summary>
        public static Hypercube<T, U> operator *(Hypercube<T, U> h1, int R)
        {
            var help = h1.BOrder != null ? new Hypercube<T, U>(h1.Dim, h1.BOrder) : new Hypercube<T, U>(h1.Dim, h1.Order);
            int i = h1.Dim - 1;
            int[] loc = new int[h1.Dim];

            while (i >= 0 && loc[i] < (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
            {
                var hh1 = h1.Posit(loc);
                help.Posit(loc, hh1 * R);
                i = h1.Dim - 1;
                while (i >= 0 && ++loc[i] == (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                {
                    loc[i--] = 0;
                }
            }

            return help;
        }

        /// <summary>
        /// Same as grid times R, with the scalar written first.
        /// </summary>
        public static Hypercube<T, U> operator *(int R, Hypercube<T, U> h1)
        {
            var help = h1.BOrder != null ? new Hypercube<T, U>(h1.Dim, h1.BOrder) : new Hypercube<T, U>(h1.Dim, h1.Order);
            int i = h1.Dim - 1;
            int[] loc = new int[h1.Dim];

            while (i >= 0 && loc[i] < (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
            {
                var hh1 = h1.Posit(loc);
                help.Posit(loc, hh1 * R);
                i = h1.Dim - 1;
                while (i >= 0 && ++loc[i] == (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                {
                    loc[i--] = 0;
                }
            }

            return help;
        }

        /// <summary>
        /// Divides every cell by R after lowering unflagged values by 1; an unflagged value of 7
        /// divided by 3 gives (7-1)/3.
        /// </summary>
        public static Hypercube<T, U> operator /(Hypercube<T, U> h1, int R)
        {
            var help = h1.BOrder != null ? new Hypercube<T, U>(h1.Dim, h1.BOrder) : new Hypercube<T, U>(h1.Dim, h1.Order);
            h1.Check(out var bCheck);
            int da = bCheck ? 0 : 1;
            int i = h1.Dim - 1;
            int[] loc = new int[h1.Dim];
            while (i >= 0 && loc[i] < (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
            {
                var e1 = h1.Posit(loc) - da;
                help.Posit(loc, e1 / R);
                i = h1.Dim - 1;
                while (i >= 0 && ++loc[i] == (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                {
                    loc[i--] = 0;
                }
            }

            return help;
        }

        /// <summary>
        /// Divides R by every cell, each unflagged value first lowered by 1, so a zero cell after
        /// the shift is used as the divisor.
        /// </summary>
        public static Hypercube<T, U> operator /(int R, Hypercube<T, U> h1)
        {
            var help = h1.BOrder != null ? new Hypercube<T, U>(h1.Dim, h1.BOrder) : new Hypercube<T, U>(h1.Dim, h1.Order);
            h1.Check(out var bCheck);
            int da = bCheck ? 0 : 1;
            int i = h1.Dim - 1;
            int[] loc = new int[h1.Dim];
            while (i >= 0 && loc[i] < (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
            {
                var e1 = h1.Posit(loc) - da;
                help.Posit(loc, R / e1);
                i = h1.Dim - 1;
                while (i >= 0 && ++loc[i] == (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                {
                    loc[i--] = 0;
                }
            }

            return help;
        }

        /// <summary>
        /// Takes every cell modulo R; da stays 0, so the Check flag does not change any value here.
        /// </summary>
        public static Hypercube<T, U> operator %(Hypercube<T, U> h1, int R)
        {
            var help = h1.BOrder != null ? new Hypercube<T, U>(h1.Dim, h1.BOrder) : new Hypercube<T, U>(h1.Dim, h1.Order);
            h1.Check(out var bCheck);
            int da = 0;
            int i = h1.Dim - 1;
            int[] loc = new int[h1.Dim];
            while (i >= 0 && loc[i] < (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
            {
                var e1 = h1.Posit(loc) - da;
                help.Posit(loc, e1 % R);
                i = h1.Dim - 1;
                while (i >= 0 && ++loc[i] == (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                {
                    loc[i--] = 0;
                }
            }

            return help;
        }

        /// <summary>
        /// Adds R to every cell, keeping the rectangular shape when BOrder is set; the result's
        /// kopstring is not set.
        /// </summary>
        public static Hypercube<T, U> operator +(Hypercube<T, U> h1, int R)
        {
            var help = h1.BOrder != null ? new Hypercube<T, U>(h1.Dim, h1.BOrder) : new Hypercube<T, U>(h1.Dim, h1.Order);
            int i = h1.Dim - 1;
            int[] loc = new int[h1.Dim];
            while (i >= 0 && loc[i] < (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
            {
                var e1 = h1.Posit(loc);
                help.Posit(loc, e1 + R);
                i = h1.Dim - 1;
                while (i >= 0 && ++loc[i] == (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                {
                    loc[i--] = 0;
                }
            }

            return help;
        }

        /// <summary>
        /// Same as grid plus R, with the scalar written first.
        /// </summary>
        public static Hypercube<T, U> operator +(int R, Hypercube<T, U> h1)
        {
            var help = h1.BOrder != null ? new Hypercube<T, U>(h1.Dim, h1.BOrder) : new Hypercube<T, U>(h1.Dim, h1.Order);
            int i = h1.Dim - 1;
            int[] loc = new int[h1.Dim];
            while (i >= 0 && loc[i] < (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
            {
                var e1 = h1.Posit(loc);
                help.Posit(loc, R + e1);
                i = h1.Dim - 1;
                while (i >= 0 && ++loc[i] == (h1.BOrder != null ? h1.BOrder[i] : h1.Order))
                {
                    loc[i--] = 0;
                }
            }

            return help;
        }
    }
}
