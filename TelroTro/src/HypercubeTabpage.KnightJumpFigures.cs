/*
 * Loads knight-jump squares and cubes from data files under the user's Personal folder and derives
 * variants of each figure by the complement 63 - h and by cyclic shifts modulo 64. Results are
 * collected in the shared fentero collection, and the square results are also written to HTML. The
 * square routine merges three sources, keeps one figure per group of variants for a first page,
 * then expands every kept figure back into its whole group for a second page. The cube routines
 * build data, the sorted knight-move neighbours of each of the 64 cells of a 4x4x4 cube, which
 * PathMagicLine and cubeit1st read while figures are written into cube arrays and appended to
 * fentero. _KnightJumpSquares, KnightJump__Cubes and KnightJumpCubes start a new fentero, while
 * KnightJumpFenteRo, PathToCube and the pairing methods add to the one already there.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrileVel;

namespace TelroTro
{
    public partial class HypercubeTabpage : System.Windows.Forms.TabPage
    {
        /// <summary>
        /// Builds two HTML pages of knight-jump squares. Every source figure is lowered by one and
        /// tagged with its source. The first page keeps only figures that are neither a complement
        /// nor a listed cyclic shift of one already kept, sorted by the Hypercube &gt; order. The
        /// second page lists each kept figure with all of those variants, each labelled with the
        /// formula that derives it.
        /// </summary>
        void _KnightJumpSquares()
        {
            // The same 4 by 4 array is handed by ref to all three ReadFile calls.
            int[][] matrix = new int[4][];
            for (int i = 0; i < 4; i++)
                matrix[i] = new int[4];

            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            folder = Path.Combine(folder, @"FenteRo");

            // The name contains Primary, which is replaced later to give the second page's path.
            string htmlfile = Path.Combine(folder, Path.Combine(Path.Combine("Outputdir", "html"), "KnightJumpSquarePrimary.html"));

            folder = Path.Combine(folder, "ExternData");
            folder = Path.Combine(folder, "AlexDoe");
            string txtfile = Path.Combine(folder, "Knightjumpsquares08irregular.html");
            Collection<Hypercube<Numeric<int>, int>> cube = ReadFile(txtfile, ref matrix);

            // Each further source is looked up in the same directory as the previous one.
            txtfile = Path.Combine(Path.GetDirectoryName(txtfile), "Knightjumpsquares08Beverley.html");
            Collection<Hypercube<Numeric<int>, int>> cube2 = ReadFile(txtfile, ref matrix);

            txtfile = Path.Combine(Path.GetDirectoryName(txtfile), "Knightjumpsquares08rhombic.html");
            Collection<Hypercube<Numeric<int>, int>> cube3 = ReadFile(txtfile, ref matrix);

            // Sources are merged in the order cube3, cube2, cube. The first pass keeps the
            // earliest figure of each variant group, so this order decides which source supplies
            // the kept figure.
            fentero = new Collection<Hypercube<Numeric<int>, int>>();
            foreach (Hypercube<Numeric<int>, int> h in cube3)
            {
                fentero.Add(h - 1);
                // The last space-separated token of the source label moves into historic: a label
                // "A B 12" gives historic "rhombic (12)" and kopstring "A B". A label with no
                // space makes Substring(0, -1) throw.
                fentero[fentero.Count - 1].historic = "rhombic (" + h.kopstring.Substring(h.kopstring.LastIndexOf(' ') + 1) + ")";
                fentero[fentero.Count - 1].kopstring = h.kopstring.Substring(0, h.kopstring.LastIndexOf(' '));
            }

            foreach (Hypercube<Numeric<int>, int> h in cube2)
            {
                fentero.Add(h - 1);
                fentero[fentero.Count - 1].historic = "Beverley (" + h.kopstring.Substring(h.kopstring.LastIndexOf(' ') + 1) + ")";
                fentero[fentero.Count - 1].kopstring = h.kopstring.Substring(0, h.kopstring.LastIndexOf(' '));
            }

            foreach (Hypercube<Numeric<int>, int> h in cube)
            {
                fentero.Add(h - 1);
                fentero[fentero.Count - 1].historic = "irregular (" + h.kopstring.Substring(h.kopstring.LastIndexOf(' ') + 1) + ")";
                fentero[fentero.Count - 1].kopstring = h.kopstring.Substring(0, h.kopstring.LastIndexOf(' '));
            }
            {
                // n = 63 fixes the complement n - h and the shift modulus n + 1 = 64 used
                // throughout this block.
                int n = 63;

                // First pass: cb1 holds the merged figures, and fentero is rebuilt to hold one
                // figure per variant group.
                Collection<Hypercube<Numeric<int>, int>> cb1 = fentero;
                fentero = new Collection<Hypercube<Numeric<int>, int>>();
                foreach (Hypercube<Numeric<int>, int> h in cb1)
                {
                    // Only the text from the first "Cyclic" on is kept. A string without it, or
                    // with it at position 0, gives an empty tel, and then no shift test is made.
                    string tel = h.QualificationString();
                    if (tel.IndexOf("Cyclic") > 0)
                        tel = tel.Substring(tel.IndexOf("Cyclic"));
                    else
                        tel = "";
                    Hypercube<Numeric<int>, int> h2 = (n - h) ^ 'N';
                    int i;
                    // Linear scan with an empty body. i stops at the first kept figure equal to h
                    // or to its complement, so i == Count means neither is present.
                    for (i = 0; i < fentero.Count && h != fentero[i] && h2 != fentero[i]; i++) ;
                    bool ok = i == fentero.Count;
                    if (ok && tel.IndexOf("Cyclic") >= 0)
                    {
                        // Shift amounts are the comma-separated integers between the first "(" and
                        // the next ")", e.g. "Cyclic (0,16,32)" gives 0, 16 and 32. The amount
                        // zero is skipped.
                        string norm = tel.Substring(tel.IndexOf('(') + 1);
                        norm = norm.Substring(0, norm.IndexOf(')'));
                        string[] norms = norm.Split(',');
                        foreach (string no in norms)
                            if (ok)
                            {
                                int v = int.Parse(no);
                                if (v != 0)
                                {
                                    // % binds tighter than ^, so this is ((h + v) % 64) ^ 'N'.
                                    Hypercube<Numeric<int>, int> h1 = (h + v) % (n + 1) ^ 'N';
                                    h2 = (n - h1) ^ 'N';
                                    for (i = 0; i < fentero.Count && h1 != fentero[i] && h2 != fentero[i]; i++) ;
                                    ok = i == fentero.Count;
                                }
                            }
                    }
                    if (ok)
                    {
                        // Sorted insert: i stops at the first kept figure that h is not greater
                        // than, which keeps fentero ascending under the Hypercube comparison.
                        for (i = 0; i < fentero.Count && h > fentero[i]; i++) ;
                        if (i == fentero.Count)
                            fentero.Add(h);
                        else
                            fentero.Insert(i, h);
                    }
                }
                // Each label gets a three-digit running number, e.g. index 7 becomes "KTP007:"
                // followed by the old label. The second pass cuts the label at this colon.
                for (int i = 0; i < fentero.Count; i++)
                    fentero[i].kopstring = "KTP" + i.ToString("D3") + ":" + fentero[i].kopstring;

                HtmlSquareWrite(htmlfile, fentero);

                // Second pass: each kept figure is re-added with its complement and, for each
                // nonzero listed shift, with the shifted figure and that figure's complement, all
                // inserted in sorted order.
                cb1 = fentero;
                fentero = new Collection<Hypercube<Numeric<int>, int>>();
                foreach (Hypercube<Numeric<int>, int> h in cb1)
                {
                    // hd is the "KTPnnn" part before the first colon. It replaces the label and is
                    // the base of every variant's label.
                    string hd = h.kopstring.Substring(0, h.kopstring.IndexOf(":"));
                    h.kopstring = hd;
                    int i;
                    for (i = 0; i < fentero.Count && h > fentero[i]; i++) ;
                    // A figure equal to the one at its insertion point is a duplicate and is not
                    // inserted, so each distinct figure appears once as long as > and != agree on
                    // equality.
                    if (i == fentero.Count)
                        fentero.Add(h);
                    else if (h != fentero[i])
                        fentero.Insert(i, h);

                    Hypercube<Numeric<int>, int> h2 = (n - h) ^ 'N';
                    // For hd "KTP004" the complement is labelled "63 - KTP004".
                    h2.kopstring = n.ToString() + " - " + hd;
                    for (i = 0; i < fentero.Count && h2 > fentero[i]; i++) ;
                    if (i == fentero.Count)
                        fentero.Add(h2);
                    else if (h2 != fentero[i])
                        fentero.Insert(i, h2);

                    string tel = h.QualificationString();
                    if (tel.IndexOf("Cyclic") > 0)
                    {
                        tel = tel.Substring(tel.IndexOf("Cyclic"));
                        if (tel.IndexOf("Cyclic") >= 0)
                        {
                            string Norm = tel.Substring(tel.IndexOf('(') + 1);
                            Norm = Norm.Substring(0, Norm.IndexOf(')'));
                            string[] Norms = Norm.Split(',');
                            foreach (string no in Norms)
                            {
                                int v = int.Parse(no);
                                if (v != 0)
                                {
                                    Hypercube<Numeric<int>, int> h1 = (h + v) % (n + 1) ^ 'N';
                                    h2 = (n - h1) ^ 'N';
                                    // For v = 16 and hd "KTP004" the labels read "(KTP004 + 16) %
                                    // 64" and "63 - (KTP004 + 16) % 64".
                                    h1.kopstring = "(" + hd + " + " + v.ToString() + ") % " + (n + 1).ToString();
                                    h2.kopstring = n.ToString() + " - " + h1.kopstring;
                                    for (i = 0; i < fentero.Count && h1 > fentero[i]; i++) ;
                                    if (i == fentero.Count)
                                        fentero.Add(h1);
                                    else if (h1 != fentero[i])
                                        fentero.Insert(i, h1);
                                    for (i = 0; i < fentero.Count && h2 > fentero[i]; i++) ;
                                    if (i == fentero.Count)
                                        fentero.Add(h2);
                                    else if (h2 != fentero[i])
                                        fentero.Insert(i, h2);
                                }
                            }
                        }
                    }
                }
                // The second page's path is the first with Primary replaced by Squares.
                // String.Replace changes every occurrence in the whole path.
                htmlfile = htmlfile.Replace("Primary", "Squares");

                // For example, index 12 with label "63 - KTP004" becomes "KTS012 : 63 - KTP004".
                for (int i = 0; i < fentero.Count; i++)
                    fentero[i].kopstring = "KTS" + i.ToString("D3") + " : " + fentero[i].kopstring;
                // An entry equal to an unmodified source figure gets historic set to that source's
                // label without its last token, followed by ":rhombic (token)". Each loop assigns
                // rather than appends, so a figure matching several sources keeps the text from
                // the last matching loop, and the cube loop runs last.
                foreach (Hypercube<Numeric<int>, int> h in cube3)
                {
                    int i;
                    for (i = 0; i < fentero.Count && h != fentero[i]; i++) ;
                    if (i < fentero.Count)
                    {
                        fentero[i].historic = h.kopstring.Substring(0, h.kopstring.LastIndexOf(' '));
                        fentero[i].historic += ":rhombic (" + h.kopstring.Substring(h.kopstring.LastIndexOf(' ') + 1) + ")";
                    }
                }
                foreach (Hypercube<Numeric<int>, int> h in cube2)
                {
                    int i;
                    for (i = 0; i < fentero.Count && h != fentero[i]; i++) ;
                    if (i < fentero.Count)
                    {
                        fentero[i].historic = h.kopstring.Substring(0, h.kopstring.LastIndexOf(' '));
                        fentero[i].historic += ":Beverley (" + h.kopstring.Substring(h.kopstring.LastIndexOf(' ') + 1) + ")";
                    }
                }
                foreach (Hypercube<Numeric<int>, int> h in cube)
                {
                    int i;
                    for (i = 0; i < fentero.Count && h != fentero[i]; i++) ;
                    if (i < fentero.Count)
                    {
                        fentero[i].historic = h.kopstring.Substring(0, h.kopstring.LastIndexOf(' '));
                        fentero[i].historic += ":irregular (" + h.kopstring.Substring(h.kopstring.LastIndexOf(' ') + 1) + ")";
                    }
                }
                // The expanded, relabelled collection is written to the second page and also stays
                // in fentero.
                HtmlSquareWrite(htmlfile, fentero);
            }
        }
        /// <summary>
        /// Reads one hypercube from a CSV file and appends it to fentero, creating the collection
        /// only when it is null.
        /// </summary>
        void KnightJumpFenteRo()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            folder = Path.Combine(folder, @"FenteRo");

            string path = Path.Combine(folder, Path.Combine(Path.Combine("Outputdir", "html"), "KnightJumpPrimary.html"));

            folder = Path.Combine(folder, "ExternData");
            folder = Path.Combine(folder, "KenDoe");
            path = Path.Combine(folder, "hyper7d04x357_N.csv");

            using (StreamReader txtRead = new StreamReader(path))
            {
                // ijkl holds seven coordinates. ijkl[0] walks along one row, while ijkl[1] to
                // ijkl[6] act as an odometer whose digits run from 0 to 3.
                Hypercube<Numeric<int>, int> cube = new Hypercube<Numeric<int>, int>(7, 4);
                int[] ijkl = new int[7];
                string str;
                while ((str = txtRead.ReadLine()) != null)
                {
                    // Only lines whose first character is a digit, and whose second is a digit or
                    // a comma, are read as data. All other lines are skipped.
                    if (str.Length > 0 && Char.IsDigit(str[0]))
                    {
                        if (Char.IsDigit(str[1]) || str[1] == ',')
                        {
                            char[] c = { ',' };
                            // A double comma separates rows within one line. Each row before a
                            // ",," is stored and the text after it is kept, and the row after the
                            // last ",," is stored by the code below this loop.
                            int i = str.IndexOf(",,");
                            while (i > 0)
                            {
                                string[] sarst = str.Substring(0, i).Split(c);
                                str = str.Substring(i + 2);
                                for (ijkl[0] = 0; ijkl[0] < sarst.Length; ijkl[0]++)
                                {
                                    // Values go to consecutive ijkl[0] positions starting at 0, so
                                    // a row of four values fills ijkl[0] = 0..3 at the current
                                    // higher coordinates.
                                    cube.Posit(ijkl, int.Parse(sarst[ijkl[0]]));
                                }
                                // Odometer step: ijkl[1] is increased, and any coordinate reaching
                                // 4 is reset to 0 with the carry passed on. For example,
                                // (.,3,3,0,...) becomes (.,0,0,1,...). After ijkl[6] wraps, the
                                // loop ends with all higher coordinates back at 0.
                                for (int j = 1; j < ijkl.Length; )
                                    if (++ijkl[j] == 4)
                                        ijkl[j++] = 0;
                                    else
                                        break;
                                i = str.IndexOf(",,");
                            }
                            string[] sars = str.Split(c);
                            for (ijkl[0] = 0; ijkl[0] < sars.Length; ijkl[0]++)
                            {
                                cube.Posit(ijkl, int.Parse(sars[ijkl[0]]));
                            }
                            for (int j = 1; j < ijkl.Length; )
                                if (++ijkl[j] == 4)
                                    ijkl[j++] = 0;
                                else
                                    break;
                        }
                    }
                }
                // Unlike the other loaders, this keeps any figures already in fentero.
                if (fentero == null)
                    fentero = new Collection<Hypercube<Numeric<int>, int>>();
                fentero.Add(cube);
            }
        }
        /// <summary>
        /// Fills fentero with knight tours that match a stored primary cube. Each tour is lowered
        /// by one, and it, its complement and its listed shifts are looked up among the primaries;
        /// a candidate is kept, relabelled, only when found.
        /// </summary>
        void KnightJump__Cubes()
        {
            // The same 4x4x4 array is passed by ref to both ReadFile calls.
            int[][][] matrix = new int[4][][];
            for (int i = 0; i < 4; i++)
            {
                matrix[i] = new int[4][];
                for (int j = 0; j < 4; j++)
                    matrix[i][j] = new int[4];
            }
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            folder = Path.Combine(folder, @"FenteRo");

            string path = Path.Combine(folder, Path.Combine(Path.Combine("Outputdir", "html"), "KnightJumpPrimary.html"));

            folder = Path.Combine(folder, "ExternData");
            folder = Path.Combine(folder, "KnightJumpCubes");
            path = Path.Combine(folder, "KnightJumpPrimaries_Cube04.txt");
            Collection<Hypercube<Numeric<int>, int>> cube = ReadFile(path, ref matrix);
            // Primary labels keep only the text after the first colon. IndexOf returns -1 when
            // there is no colon, so Substring(0) keeps the whole label.
            for (int i = 0; i < cube.Count; i++)
                cube[i].kopstring = cube[i].kopstring.Substring(cube[i].kopstring.IndexOf(":") + 1);
            path = Path.Combine(Path.GetDirectoryName(path), "KnightTour_A2+C3.txt");
            Collection<Hypercube<Numeric<int>, int>> tour = ReadFile(path, ref matrix);
            fentero = new Collection<Hypercube<Numeric<int>, int>>();
            // Max = 63 sets the complement Max - ft and the modulus Max + 1 = 64 for the shifts by
            // 16, 32 and 48.
            int Max = 63;
            for (int t = 0; t < tour.Count; t++)
            {
                string kopj = "";
                Hypercube<Numeric<int>, int> ft = (tour[t] - 1) ^ 'N';
                // Each tour gets a fixed label ending in its two-digit index, so t = 3 ends in
                // "#03".
                ft.kopstring = "Jean Dupont 2009 (April) #" + t.ToString("D2");
                string tel = ft.QualificationString();
                // As in the square routine, tel is empty unless "Cyclic" appears after position 0.
                if (tel.IndexOf("Cyclic") > 0)
                    tel = tel.Substring(tel.IndexOf("Cyclic"));
                else
                    tel = "";
                // All three shifts and their complements are built and labelled for every tour,
                // but only those whose amount occurs in tel are tested. The shift by 16 is
                // labelled "(<label> + 16) % 64" and its complement "63 - ((<label> + 16) % 64)".
                Hypercube<Numeric<int>, int> tc = (Max - ft) ^ 'N';
                tc.kopstring = Max.ToString() + " - " + ft.kopstring;
                Hypercube<Numeric<int>, int> tf = (ft + 16) % (Max + 1) ^ 'N';
                tf.kopstring = "(" + ft.kopstring + " + 16) % " + (Max + 1).ToString();
                Hypercube<Numeric<int>, int> tp = (Max - tf) ^ 'N';
                tp.kopstring = Max.ToString() + " - (" + tf.kopstring + ")";
                Hypercube<Numeric<int>, int> tF = (ft + 32) % (Max + 1) ^ 'N';
                tF.kopstring = "(" + ft.kopstring + " + 32) % " + (Max + 1).ToString();
                Hypercube<Numeric<int>, int> tP = (Max - tF) ^ 'N';
                tP.kopstring = Max.ToString() + " - (" + tF.kopstring + ")";
                Hypercube<Numeric<int>, int> tA = (ft + 48) % (Max + 1) ^ 'N';
                tA.kopstring = "(" + ft.kopstring + " + 48) % " + (Max + 1).ToString();
                Hypercube<Numeric<int>, int> tO = (Max - tA) ^ 'N';
                tO.kopstring = Max.ToString() + " - (" + tA.kopstring + ")";

                Collection<Hypercube<Numeric<int>, int>> fts = new Collection<Hypercube<Numeric<int>, int>>();
                fts.Add(ft);
                fts.Add(tc);
                // A non-empty tel begins with "Cyclic", so any occurrence of the amount is found
                // after position 0. An empty tel gives -1 and adds nothing.
                if (tel.IndexOf("16") > 0)
                {
                    fts.Add(tf);
                    fts.Add(tp);
                }
                if (tel.IndexOf("32") > 0)
                {
                    fts.Add(tF);
                    fts.Add(tP);
                }
                if (tel.IndexOf("48") > 0)
                {
                    fts.Add(tA);
                    fts.Add(tO);
                }
                foreach (Hypercube<Numeric<int>, int> ftt in fts)
                {
                    ftt.kopstring = ftt.kopstring + kopj;
                    int i;
                    // Linear search of the primaries for an equal cube. A found candidate is
                    // labelled "<derivation> = <primary label>" and added, so fentero holds only
                    // matches, in tour order.
                    for (i = 0; i < cube.Count && ftt != cube[i]; i++) ;
                    if (i < cube.Count && ftt == cube[i])
                    {
                        ftt.kopstring = ftt.kopstring + " = " + cube[i].kopstring;
                        fentero.Add(ftt);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the least figure under the Hypercube &lt; order among several candidates: hyp,
        /// its complement 63 - hyp, and, for each of 16, 32 and 48 found in the cyclic
        /// qualification, hyp shifted by that amount modulo 64 plus that shift's complement. On a
        /// tie with its complement, hyp is kept. Later candidates replace the current least only
        /// when strictly smaller.
        /// </summary>
        Hypercube<Numeric<int>, int> KTP(Hypercube<Numeric<int>, int> hyp)
        {
            Hypercube<Numeric<int>, int> h = hyp;
            int n = 63;
            string tel = hyp.QualificationString();
            if (tel.IndexOf("Cyclic") > 0)
                tel = tel.Substring(tel.IndexOf("Cyclic"));
            else
                tel = "";
            Hypercube<Numeric<int>, int> h2 = (n - h) ^ 'N';
            Hypercube<Numeric<int>, int> h4 = (h2 < hyp ? h2 : hyp);
            if (tel.IndexOf("16") > 0)
            {
                h = (hyp + 16) % (n + 1) ^ 'N';
                h2 = (n - h) ^ 'N';
                if (h < h4)
                    h4 = h;
                if (h2 < h4)
                    h4 = h2;
            }
            if (tel.IndexOf("32") > 0)
            {
                h = (hyp + 32) % (n + 1) ^ 'N';
                h2 = (n - h) ^ 'N';
                if (h < h4)
                    h4 = h;
                if (h2 < h4)
                    h4 = h2;
            }
            if (tel.IndexOf("48") > 0)
            {
                h = (hyp + 48) % (n + 1) ^ 'N';
                h2 = (n - h) ^ 'N';
                if (h < h4)
                    h4 = h;
                if (h2 < h4)
                    h4 = h2;
            }
            return h4;
        }
        /// <summary>
        /// Fills data with the knight-move neighbours of every cell of a 4x4x4 cube, then starts a
        /// path search along one fixed line with a new fentero.
        /// </summary>
        void KnightJumpCubes()
        {
            // The 24 offsets are the six orderings of 0, 1 and 2, each with both signs for its two
            // nonzero parts. Together they are every three-dimensional knight move: one axis
            // unchanged, one moved by 1 and one by 2.
            Collection<int[]> cogs = new Collection<int[]>();
            cogs.Add(new int[3] { 0, 1, 2 });
            cogs.Add(new int[3] { 0, 2, 1 });
            cogs.Add(new int[3] { 1, 0, 2 });
            cogs.Add(new int[3] { 1, 2, 0 });
            cogs.Add(new int[3] { 2, 0, 1 });
            cogs.Add(new int[3] { 2, 1, 0 });
            cogs.Add(new int[3] { 0, 1, -2 });
            cogs.Add(new int[3] { 0, -2, 1 });
            cogs.Add(new int[3] { 1, 0, -2 });
            cogs.Add(new int[3] { 1, -2, 0 });
            cogs.Add(new int[3] { -2, 0, 1 });
            cogs.Add(new int[3] { -2, 1, 0 });
            cogs.Add(new int[3] { 0, -1, 2 });
            cogs.Add(new int[3] { 0, 2, -1 });
            cogs.Add(new int[3] { -1, 0, 2 });
            cogs.Add(new int[3] { -1, 2, 0 });
            cogs.Add(new int[3] { 2, 0, -1 });
            cogs.Add(new int[3] { 2, -1, 0 });
            cogs.Add(new int[3] { 0, -1, -2 });
            cogs.Add(new int[3] { 0, -2, -1 });
            cogs.Add(new int[3] { -1, 0, -2 });
            cogs.Add(new int[3] { -1, -2, 0 });
            cogs.Add(new int[3] { -2, 0, -1 });
            cogs.Add(new int[3] { -2, -1, 0 });

            data = new Collection<int>[64];
            int[] tel = new int[3], xyz = new int[3];
            for (tel[0] = 0; tel[0] < 4; tel[0]++)
                for (tel[1] = 0; tel[1] < 4; tel[1]++)
                    for (tel[2] = 0; tel[2] < 4; tel[2]++)
                    {
                        // Cells are numbered x * 16 + y * 4 + z, so (1, 2, 3) is 27. This is the
                        // same numbering that cubeit1st decodes with i / 16, i / 4 % 4 and i % 4.
                        int alphatel = tel[0] * 16 + tel[1] * 4 + tel[2];
                        data[alphatel] = new Collection<int>();
                        foreach (int[] h in cogs)
                        {
                            bool ok = true;
                            // An offset is kept only if all three target coordinates stay within 0
                            // to 3.
                            for (int hi = 0; hi < 3; hi++)
                            {
                                xyz[hi] = tel[hi] + h[hi];
                                if (xyz[hi] < 0 || xyz[hi] > 3)
                                    ok = false;
                            }
                            if (ok && (alphatel >= 0 || data[alphatel].Count == 0))
                            {
                                int alphaxyz = xyz[0] * 16 + xyz[1] * 4 + xyz[2];
                                int hi;
                                // Sorted insert keeps each neighbour list ascending. Distinct
                                // offsets give distinct targets, so no duplicates arise. For cell
                                // 0 the list is 6, 9, 18, 24, 33, 36.
                                for (hi = 0; hi < data[alphatel].Count && alphaxyz > data[alphatel][hi]; hi++) ;
                                if (hi < data[alphatel].Count)
                                    data[alphatel].Insert(hi, alphaxyz);
                                else
                                    data[alphatel].Add(alphaxyz);
                            }
                        }
                    }
            fentero = new Collection<Hypercube<Numeric<int>, int>>();
            {
                // The four values are passed as given. PathMagicLine uses mag[0] to choose the
                // roots, and PathToCube changes this array in place.
                int[] magicline = new int[4] { 0, 19, 46, 61 };
                PathMagicLine(magicline);
            }
        }
        /// <summary>
        /// Grows a tree of Paths from the neighbours of cell 0. Iter is called with data[1],
        /// data[2] and data[3] and the matching mag entry at depths one to three, and the deeper
        /// overloads also receive their ancestors. The tree is then handed to PathToCube.
        /// </summary>
        void PathMagicLine(int[] mag)
        {
            Collection<Paths> paths = new Collection<Paths>();
            // usedalpha is shared by every Iter call. Cells 0 to 3 start marked, and the first
            // neighbour of cell 0 is marked before the deeper levels run.
            bool[] usedalpha = new bool[64];
            usedalpha[0] = usedalpha[1] = usedalpha[2] = usedalpha[3] = true;

            // With mag[0] equal to 0, one root is made from the first neighbour of cell 0.
            // Otherwise one root is made for each other neighbour, each also given that first
            // neighbour. The line passed by KnightJumpCubes takes the first branch.
            if (mag[0] == 0)
                paths.Add(new Paths(data[0][0]));
            else
                for (int i = 1; i < data[0].Count; i++)
                    paths.Add(new Paths(data[0][i], data[0][0]));
            //level 1
            usedalpha[data[0][0]] = true;
            // p.nxt is read only after p.Iter has run, so each level expands the children its
            // parent just built.
            foreach (Paths p in paths)
            {
                p.Iter(usedalpha, data[1], mag[1]);
                //level 2
                foreach (Paths q in p.nxt)
                {
                    q.Iter(usedalpha, p, data[2], mag[2]);
                    //level 3
                    foreach (Paths r in q.nxt)
                        r.Iter(usedalpha, p, q, data[3], mag[3]);
                }
            }
            PathToCube(paths, mag);
        }
        /// <summary>
        /// Writes the line's values into the row cube[0][0][0..3] and lets two pairtrack objects,
        /// for corners 0 and 3, write into the cube, recording each resulting cube in fentero.
        /// </summary>
        void PathToCube(Collection<Paths> paths, int[] mag)
        {
            // Every cell starts as cubinit.
            int[][][] cube = new int[4][][];
            for (int i = 0; i < 4; i++)
            {
                cube[i] = new int[4][];
                for (int j = 0; j < 4; j++)
                {
                    cube[i][j] = new int[4];
                    for (int k = 0; k < 4; k++)
                        cube[i][j][k] = cubinit;
                }
            }
            // mag is changed in place, so the caller's array keeps the new values: { 0, 19, 46, 61
            // } becomes { 2, 17, 46, 61 }. The corner check in the loop compares against this
            // adjusted mag[0].
            mag[0] += 2;
            mag[1] -= 2;
            for (int i = 0; i < 4; i++)
                cube[0][0][i] = mag[i];
            // Each pairtrack is built from the cube and the value in its corner, and that corner
            // is reset to cubinit before its ToCube call. pt0 writes first, so pt3 is built from a
            // cube that already holds pt0's writes.
            pairtrack pt0 = new pairtrack(cube, cube[0][0][0], 0, 0, -3);
            cube[0][0][0] = cubinit;
            pt0.ToCube(cube);
            pairtrack pt3 = new pairtrack(cube, cube[0][0][3], 3, 63, -3);
            cube[0][0][3] = cubinit;
            string main = "0000 ";
            pt3.ToCube(cube);
            // The first figure is labelled "0000 1".
            fentero.Add(new Hypercube<Numeric<int>, int>(cube));
            fentero[fentero.Count - 1].kopstring = main + fentero.Count.ToString();
            bool nxt = false;
            // Adds at most 10000 further figures, each named "0000 " plus its 1-based position in
            // fentero. pt3 is stepped first. When pt3 runs out, pt0 steps and pt3 restarts from
            // the new cube. The search stops once pt0 runs out or the corner values no longer
            // match the line.
            for (int p = 0; p < 10000; p++)
            {
                if (!nxt)
                {
                    if (!pt3.Next(cube, 63))
                    {
                        if (!pt0.Next(cube, 0))
                            nxt = true;
                        else
                            if (cube[0][0][0] != mag[0] || cube[0][0][3] != mag[3])
                                nxt = true;
                            else
                            {
                                pt0.ToCube(cube);
                                // pt3 is rebuilt from the cube as it stands after pt0 has written
                                // its next step.
                                pt3 = new pairtrack(cube, cube[0][0][3], 3, 63, -3);
                            }
                    }
                    if (nxt)
                        break;
                    // As before the first ToCube, pt3's corner is reset to cubinit before it
                    // writes, and the resulting cube is recorded.
                    cube[0][0][3] = cubinit;
                    pt3.ToCube(cube);
                    fentero.Add(new Hypercube<Numeric<int>, int>(cube));
                    fentero[fentero.Count - 1].kopstring = main + fentero.Count.ToString();
                }
            }
        }
        /// <summary>
        /// Recursive pairing step that runs while fentero holds fewer than tops figures and
        /// PathPaired succeeds. When tel is 0, the cube is recorded and undone with UnPathPaired;
        /// otherwise PairingCube is called with tel one less.
        /// </summary>
        void _PairingCube(int[][][] cube, int tops, string main, int tel)
        {
            // This collection is replaced by cubeit through its out parameter.
            Collection<PathPair> pairs = new Collection<PathPair>();
            {
                if (cubeit(cube, out pairs))
                {
                    while (fentero.Count < tops && PathPair.PathPaired(cube, pairs))
                    {
                        if (tel == 0)
                        {
                            fentero.Add(new Hypercube<Numeric<int>, int>(cube));
                            fentero[fentero.Count - 1].kopstring = main + fentero.Count.ToString();
                            PathPair.UnPathPaired(cube, pairs);
                        }
                        else
                            PairingCube(cube, tops, main, tel - 1);
                    }
                }
                // UnPathPaired runs after the loop whether or not cubeit succeeded.
                PathPair.UnPathPaired(cube, pairs);
            }
        }
        /// <summary>
        /// Finds the first gap among the values placed in the cube and makes at most one PathPair
        /// for it. It always returns true, and leaves pairs null when 64 values are placed, the
        /// values run without a gap, or the gap ends are not found.
        /// </summary>
        bool cubeit1st(int[][][] cube, out Collection<PathPair> pairs)
        {
            pairs = null;
            Collection<int> alpha = new Collection<int>();
            // alpha gathers every cell value of 0 or more in ascending order, with equal values
            // all kept. Cells below 0 are left out.
            for (int i = 0; i < 64; i++)
            {
                int[] coords = new int[3] { i / 16, i / 4 % 4, i % 4 };
                int h = cube[coords[0]][coords[1]][coords[2]];
                if (h >= 0)
                {
                    int l;
                    for (l = 0; l < alpha.Count && alpha[l] < h; l++) ;
                    if (l == alpha.Count)
                        alpha.Add(h);
                    else
                        alpha.Insert(l, h);
                }
            }
            int hi = -1, lo;
            if (alpha.Count < 64)
            {
                // If the smallest value is above 0, one single-ended PathPair is made from the
                // cell holding that value and its neighbour list.
                if (alpha[0] > 0)
                {
                    if (pairs == null) pairs = new Collection<PathPair>();
                    for (lo = 0; lo < 64 && alpha[0] != cube[lo / 16][lo / 4 % 4][lo % 4]; lo++) ;
                    pairs.Add(new PathPair(cube, data[lo], alpha[0], false));
                }
                else
                {
                    // hi walks the run of consecutive values from 0. For 0, 1, 2, 7 it stops at hi
                    // = 2, and since 2 < 7 - 1, a PathPair links the cells holding 2 and 7. Equal
                    // neighbouring values also stop the walk but make no pair.
                    for (hi = 0; hi < alpha.Count - 1 && alpha[hi] == alpha[hi + 1] - 1; hi++) ;
                    if (hi < alpha.Count - 1 && alpha[hi] < alpha[hi + 1] - 1)
                    {
                        int lt;
                        // lo and lt are the cell numbers holding the two ends of the gap, found by
                        // scanning all 64 cells. A result of 64 means not found, and then no pair
                        // is made.
                        for (lo = 0; lo < 64 && alpha[hi] != cube[lo / 16][lo / 4 % 4][lo % 4]; lo++) ;
                        for (lt = 0; lt < 64 && alpha[hi + 1] != cube[lt / 16][lt / 4 % 4][lt % 4]; lt++) ;
                        if (lo < 64 & lt < 64)
                        {
                            if (pairs == null) pairs = new Collection<PathPair>();
                            pairs.Add(new PathPair(cube, data[lo], alpha[hi], data[lt], alpha[hi + 1]));
                        }
                        for (hi++; hi < alpha.Count - 1 && alpha[hi] == alpha[hi + 1] - 1; hi++) ;
                    }
                }
            }
            return true;
        }  
        /// <summary>
        /// Makes at most one figure per call. The &amp;&amp; chain runs left to right: cubeit1st
        /// runs only while fentero holds fewer than two figures, and PathFill runs only if iterok
        /// is then set. A filled cube is recorded with the next count as its label, then UnPathFill
        /// is called on the same cube and pairs.
        /// </summary>
        void PairingCube(int[][][] cube, int tops, string main, int tel)
        {
            iterok = false;
            Collection<PathPair> pairs = new Collection<PathPair>();
            if (fentero.Count < 2 && cubeit1st(cube, out pairs) && iterok && fentero.Count < 2 && PathPair.PathFill(cube, pairs))
            {
                fentero.Add(new Hypercube<Numeric<int>, int>(cube));
                fentero[fentero.Count - 1].kopstring = main + fentero.Count.ToString();
                PathPair.UnPathFill(cube, pairs);
                iterok = false;
            }
        }
    }
}
