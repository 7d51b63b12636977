/*
 * Handles a hypercube tab page's context menu and runs a resumable recursive knight-tour search.
 * LbxCM_Click acts on the clicked item's text. Its three "iterate" cases build a base Hypercube
 * from dir, file and the first listbox entry, derive variants with the ^ operator, filter or
 * deduplicate them, show each in a HypTabPage inside a TabControl in the enclosing
 * SplitContainer's second panel, and append their names to the listbox. The "normalize", "qualify
 * all" and "structure all" cases rebuild a cube from each listbox entry and write text reports
 * into outputdir. KnightJumpTours() restores per-depth start indices into the shared sidx array,
 * runs the recursive overload, saves the reached indices, and turns the resulting tours into cubes
 * in fentero.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Collections.ObjectModel;
using PrileVel;

namespace TelroTro
{
    public partial class HypercubeTabpage : TabPage
    {
        /// <summary>
        /// Reads contextListbox.Items[0] before the switch, so every menu action expects the
        /// listbox to hold at least one entry. Variant names added by the iterate cases become
        /// listbox entries, and later actions read them back as cube names.
        /// </summary>
        void LbxCM_Click(object sender, EventArgs e)
        {
            // The sender is cast with as, so a click that does not come from a ToolStripMenuItem
            // is ignored.
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                string stats = "";
                // The first listbox entry names the base cube. It is passed to the Hypercube
                // constructor, and each variant's name is this string with its operator string
                // appended.
                string kopstr = (contextListbox.Items[0] as string);

                // Cases are chosen by exact match on the item's visible text. Text that matches no
                // case does nothing.
                switch (item.Text)
                {
                    case "iterate (Axial perms)":
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            // kopstring is set explicitly after construction, so variant names
                            // start from exactly kopstr.
                            Hypercube<Numeric<int>, int> htcube = new Hypercube<Numeric<int>, int>(dir, file, kopstr);
                            htcube.kopstring = kopstr;

                            // The listbox is expected two levels below a SplitContainer. If that
                            // parent chain is different, no tabs are built and only the empty
                            // stats string is appended to the listbox.
                            SplitContainer sc = contextListbox.Parent.Parent as SplitContainer;
                            if (sc != null)
                            {
                                TabControl tctl = null;
                                // An empty Panel2 gets a new docked TabControl, which is recorded
                                // in contextParent and given the menu from AddContextMenu.
                                // Otherwise the first control already in Panel2 is reused as the
                                // TabControl.
                                if (sc.Panel2.Controls.Count == 0)
                                {
                                    tctl = new TabControl();
                                    tctl.Dock = DockStyle.Fill;
                                    sc.Panel2.Controls.Clear();
                                    sc.Panel2.Controls.Add(tctl);
                                    contextParent = tctl;
                                    tctl.ContextMenuStrip = AddContextMenu();
                                }
                                else
                                    tctl = sc.Panel2.Controls[0] as TabControl;

                                Collection<Hypercube<Numeric<int>, int>> redhyps = new Collection<Hypercube<Numeric<int>, int>>();
                                // Each string from ItterCollection("^", 3) is applied to the base
                                // cube through the overloaded ^ operator. This case has no filter,
                                // so every string yields one tab.
                                Collection<string> vects210 = ItterCollection("^", 3);
                                foreach (string str in vects210)
                                {
                                    Hypercube<Numeric<int>, int> red = htcube ^ str;
                                    red.kopstring = htcube.kopstring + str;
                                    redhyps.Add(red);
                                }
                                // The count is appended to the listbox after all the variant
                                // names, so each run leaves its names followed by their total.
                                stats = redhyps.Count.ToString();
                                if (redhyps != null && redhyps.Count > 0)
                                {
                                    // Each tab is selected as it is added, so the last variant
                                    // ends up visible. Its name is also appended to the listbox
                                    // for later actions.
                                    foreach (Hypercube<Numeric<int>, int> cube in redhyps)
                                    {
                                        HypTabPage htp = new HypTabPage(cube, DispSums);
                                        htp.Text = cube.kopstring;
                                        tctl.TabPages.Add(htp);
                                        tctl.SelectedTab = htp;
                                        contextListbox.Items.Add(cube.kopstring);
                                    }
                                }
                            }
                            contextListbox.Items.Add(stats);
                            Cursor.Current = Cursors.Arrow;
                        }
                        break;

                    case "iterate DI":
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            Hypercube<Numeric<int>, int> htcube = new Hypercube<Numeric<int>, int>(dir, file, kopstr);
                            htcube.kopstring = kopstr;

                            SplitContainer sc = contextListbox.Parent.Parent as SplitContainer;
                            if (sc != null)
                            {
                                TabControl tctl = null;
                                if (sc.Panel2.Controls.Count == 0)
                                {
                                    tctl = new TabControl();
                                    tctl.Dock = DockStyle.Fill;
                                    sc.Panel2.Controls.Clear();
                                    sc.Panel2.Controls.Add(tctl);
                                    contextParent = tctl;
                                    tctl.ContextMenuStrip = AddContextMenu();
                                }
                                else
                                    tctl = sc.Panel2.Controls[0] as TabControl;

                                // The corners (0,0,0) and (2,2,2) form the reference. di combines
                                // the base cube's entries at these positions using
                                // HypercubeNumber's overloaded + and - operators.
                                int[] ivect = new int[3] { 0, 0, 0 };
                                int[] jvect = new int[3] { 2, 2, 2 };

                                HypercubeNumber<Numeric<int>, int> di = htcube.Posit(ivect) + htcube.Posit(jvect) - 2;
                                Collection<Hypercube<Numeric<int>, int>> redhyps = new Collection<Hypercube<Numeric<int>, int>>();
                                Collection<string> vects210 = ItterCollection("#", 6);
                                foreach (string str in vects210)
                                {
                                    Hypercube<Numeric<int>, int> red = htcube ^ str;
                                    red.kopstring = htcube.kopstring + str;
                                    // A variant is kept only when the Value of its own corner sum
                                    // equals di.Value. Variants with a different sum are discarded
                                    // without a tab.
                                    HypercubeNumber<Numeric<int>, int> redi = red.Posit(ivect) + red.Posit(jvect);
                                    if (di.Value == redi.Value)
                                        redhyps.Add(red);
                                }
                                stats = redhyps.Count.ToString();
                                if (redhyps != null && redhyps.Count > 0)
                                {
                                    foreach (Hypercube<Numeric<int>, int> cube in redhyps)
                                    {
                                        HypTabPage htp = new HypTabPage(cube, DispSums);
                                        htp.Text = cube.kopstring;
                                        tctl.TabPages.Add(htp);
                                        tctl.SelectedTab = htp;
                                        contextListbox.Items.Add(cube.kopstring);
                                    }
                                }
                            }
                            contextListbox.Items.Add(stats);
                            Cursor.Current = Cursors.Arrow;
                        }
                        break;

                    case "iterate":
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            Hypercube<Numeric<int>, int> htcube = new Hypercube<Numeric<int>, int>(dir, file, kopstr);
                            htcube.kopstring = kopstr;

                            SplitContainer sc = contextListbox.Parent.Parent as SplitContainer;
                            if (sc != null)
                            {
                                TabControl tctl = null;
                                if (sc.Panel2.Controls.Count == 0)
                                {
                                    tctl = new TabControl();
                                    tctl.Dock = DockStyle.Fill;
                                    sc.Panel2.Controls.Clear();
                                    sc.Panel2.Controls.Add(tctl);
                                    contextParent = tctl;
                                    tctl.ContextMenuStrip = AddContextMenu();
                                }
                                else
                                    tctl = sc.Panel2.Controls[0] as TabControl;

                                Collection<Hypercube<Numeric<int>, int>> redhyps = new Collection<Hypercube<Numeric<int>, int>>();

                                // The six strings are the ^ operator applied with each permutation
                                // of [0,1,2]. They are the comparison set for the first duplicate
                                // scan and the transforms tried in the second.
                                Collection<string> vects210 = new Collection<string>();
                                vects210.Add("^[0,1,2]");
                                vects210.Add("^[0,2,1]");
                                vects210.Add("^[1,0,2]");
                                vects210.Add("^[1,2,0]");
                                vects210.Add("^[2,0,1]");
                                vects210.Add("^[2,1,0]");

                                // The seven strings share the bracket [0,3,2,1] and differ in the
                                // leading _1 to _7 prefix. They are the comparison set for the
                                // second duplicate scan.
                                Collection<string> signvects = new Collection<string>();
                                signvects.Add("_1[0,3,2,1]");
                                signvects.Add("_2[0,3,2,1]");
                                signvects.Add("_3[0,3,2,1]");
                                signvects.Add("_4[0,3,2,1]");
                                signvects.Add("_5[0,3,2,1]");
                                signvects.Add("_6[0,3,2,1]");
                                signvects.Add("_7[0,3,2,1]");

                                int[] ivect = new int[3] { 0, 0, 0 };
                                int[] jvect = new int[3] { 2, 2, 2 };

                                // Candidates come from ItterCollection("#", 6) and pass the same
                                // corner-sum filter as "iterate DI" before deduplication.
                                HypercubeNumber<Numeric<int>, int> di = htcube.Posit(ivect) + htcube.Posit(jvect) - 2;
                                Collection<string> signs = ItterCollection("#", 6);
                                foreach (string str in signs)
                                {
                                    Hypercube<Numeric<int>, int> red = htcube ^ str;
                                    red.kopstring = htcube.kopstring + str;
                                    HypercubeNumber<Numeric<int>, int> redi = red.Posit(ivect) + red.Posit(jvect);
                                    if (di.Value == redi.Value)
                                    {
                                        // The first scan stops at the first stored cube that
                                        // equals(red, vects210). When none does, the loop ends
                                        // with rx equal to redhyps.Count.
                                        int rx = -1;
                                        while (++rx < redhyps.Count && !redhyps[rx].equals(red, vects210))
                                            ;

                                        // The second scan runs only when the first scan missed.
                                        // Every stored cube is transformed by each of the six ^
                                        // strings and compared with red under signvects. A hit
                                        // sets found, which stops the outer loop with rx below
                                        // Count after the inner foreach finishes.
                                        if (rx == redhyps.Count)
                                        {
                                            bool found = false;
                                            rx = -1;
                                            while (!found && ++rx < redhyps.Count)
                                            {
                                                foreach (string vstr in vects210)
                                                {
                                                    if ((redhyps[rx] ^ vstr).equals(red, signvects))
                                                    {
                                                        found = true;
                                                    }
                                                }
                                            }
                                        }
                                        // A candidate is added only when both scans leave rx at
                                        // Count, so the first cube seen in each equivalence class
                                        // is kept. For example, with redhyps empty, the first
                                        // scan's ++rx gives 0, which is not below 0, so rx is 0,
                                        // which equals Count. The second scan does the same, so
                                        // the first passing candidate is always added.
                                        if (rx == redhyps.Count)
                                            redhyps.Add(red); 
                                    }
                                }
                                stats = redhyps.Count.ToString();
                                if (redhyps != null && redhyps.Count > 0)
                                {
                                    foreach (Hypercube<Numeric<int>, int> cube in redhyps)
                                    {
                                        HypTabPage htp = new HypTabPage(cube, DispSums);
                                        htp.Text = cube.kopstring;
                                        tctl.TabPages.Add(htp);
                                        tctl.SelectedTab = htp;
                                        contextListbox.Items.Add(cube.kopstring);
                                    }
                                }
                            }
                            contextListbox.Items.Add(stats);
                            Cursor.Current = Cursors.Arrow;
                        }
                        break;

                    case "normalize":
                        {
                            // normSquares is rebuilt from scratch on each run. Listbox entries
                            // whose cube has Dim of 1 or less are skipped.
                            normSquares = new Collection<NormSquare<Numeric<int>, int>>();
                            foreach (string str in contextListbox.Items)
                            {
                                Hypercube<Numeric<int>, int> cube = new Hypercube<Numeric<int>, int>(dir,file, str);
                                if (cube.Dim <= 1)
                                    continue;

                                NormSquare<Numeric<int>, int> normsq = new NormSquare<Numeric<int>, int>(str, cube);
                                // Sorted insertion using NormSquare's overloaded > and !=. j
                                // advances past every smaller entry. The new square is appended at
                                // the end, inserted before j, or dropped when it compares equal to
                                // entry j. For example, given [A,C] and a new B with A<B<C, j
                                // stops at 1, and because B != C the list becomes [A,B,C]. A new
                                // square equal to C is dropped.
                                int j = -1;
                                while (++j < normSquares.Count && normsq > normSquares[j])
                                    ;
                                if (j == normSquares.Count)
                                    normSquares.Add(normsq);
                                else if (normsq != normSquares[j])
                                    normSquares.Insert(j, normsq);
                            }

                            Collection<string> typestrs = new Collection<string>();
                            foreach (NormSquare<Numeric<int>, int> normsq in normSquares)
                                if (typestrs.IndexOf(normsq.qual) < 0)
                                    typestrs.Add(normsq.qual);

                            Collection<NormSquare<Numeric<int>, int>>[] coll = new 
                                Collection<NormSquare<Numeric<int>, int>>[typestrs.Count];

                            for (int i = 0; i < typestrs.Count; i++)
                            {
                                coll[i] = new Collection<NormSquare<Numeric<int>, int>>();
                                foreach(NormSquare<Numeric<int>,int> normsq in normSquares)
                                    if (typestrs[i] == normsq.qual)
                                        coll[i].Add(normsq);
                            }

                            // Six reports are written next to each other. Each file name is file
                            // with every ".xml" removed, plus a suffix. Every line holds a running
                            // number that restarts per file, the square's name, a tab and the
                            // square itself from WriteSquare. This first report lists all
                            // normalized squares in sorted order.
                            string path = Path.Combine(outputdir, file.Replace(".xml", "") + "norm.txt");
                            using (StreamWriter sw = new StreamWriter(path))
                            {
                                int count = 0;
                                foreach(NormSquare<Numeric<int>,int> normsq in normSquares)
                                {
                                    sw.Write((++count).ToString() + "\t" + normsq.name + "\t");
                                    normsq.WriteSquare(sw);
                                }
                            }
                            // Same report limited to squares whose trilimit flag is set.
                            path = Path.Combine(outputdir, file.Replace(".xml", "") + "normTri.txt");
                            using (StreamWriter sw = new StreamWriter(path))
                            {
                                int count = 0;
                                foreach (NormSquare<Numeric<int>, int> normsq in normSquares)
                                {
                                    if (normsq.trilimit)
                                    {
                                        sw.Write((++count).ToString() + "\t" + normsq.name + "\t");
                                        normsq.WriteSquare(sw);
                                    }
                                }
                            }
                            // Keeps squares whose qual string does not contain "not-2-agonal".
                            path = Path.Combine(outputdir, file.Replace(".xml", "") + "magic.txt");
                            using (StreamWriter sw = new StreamWriter(path))
                            {
                                int count = 0;
                                foreach (NormSquare<Numeric<int>, int> normsq in normSquares)
                                {
                                    if(normsq.qual.IndexOf("not-2-agonal") < 0)
                                    {
                                        sw.Write((++count).ToString() + "\t" + normsq.name + "\t");
                                        normsq.WriteSquare(sw);
                                    }
                                }
                            }
                            // Combines both conditions: trilimit must be set and qual must not
                            // contain "not-2-agonal".
                            path = Path.Combine(outputdir, file.Replace(".xml", "") + "magicTri.txt");
                            using (StreamWriter sw = new StreamWriter(path))
                            {
                                int count = 0;
                                foreach (NormSquare<Numeric<int>, int> normsq in normSquares)
                                {
                                    if(normsq.trilimit && normsq.qual.IndexOf("not-2-agonal") < 0)
                                    {
                                        sw.Write((++count).ToString() + "\t" + normsq.name + "\t");
                                        normsq.WriteSquare(sw);
                                    }
                                }
                            }
                            // Keeps squares whose qual contains three tab-separated "OK" fields in
                            // a row.
                            path = Path.Combine(outputdir, file.Replace(".xml", "") + "panmagic.txt");
                            using (StreamWriter sw = new StreamWriter(path))
                            {
                                int count = 0;
                                foreach (NormSquare<Numeric<int>, int> normsq in normSquares)
                                {
                                    if(normsq.qual.IndexOf("OK\tOK\tOK") >= 0)
                                    {
                                        sw.Write((++count).ToString() + "\t" + normsq.name + "\t");
                                        normsq.WriteSquare(sw);
                                    }
                                }
                            }
                            // Combines both conditions: trilimit must be set and the triple "OK"
                            // sequence must be present.
                            path = Path.Combine(outputdir, file.Replace(".xml", "") + "panmagicTri.txt");
                            using (StreamWriter sw = new StreamWriter(path))
                            {
                                int count = 0;
                                foreach (NormSquare<Numeric<int>, int> normsq in normSquares)
                                {
                                    if(normsq.trilimit && normsq.qual.IndexOf("OK\tOK\tOK") >= 0)
                                    {
                                        sw.Write((++count).ToString() + "\t" + normsq.name + "\t");
                                        normsq.WriteSquare(sw);
                                    }
                                }
                            }

                        }
                        break;

                    case "qualify all":
                        {
                            // sqcnt counts only the lines actually written, so the numbers in the
                            // file run 1, 2, 3 with no gaps.
                            int sqcnt = 0;
                            string path = Path.Combine(outputdir, file.Replace(".xml", "") + ".txt");
                            using (StreamWriter sw = new StreamWriter(path))
                            {
                                foreach (string str in contextListbox.Items)
                                {
                                    Hypercube<Numeric<int>, int> cube = new Hypercube<Numeric<int>, int>(dir, file, str);

                                    if(cube.Dim > 1)
                                    {
                                         // qual starts with the entry name. The Quarterpan test
                                         // and both pan tests use > 0, so they require a match
                                         // after the first character. The NORM test uses >= 0 and
                                         // accepts a match anywhere.
                                         string qual = str + cube.SquareQualifier();
                                        if (qual.IndexOf("Quarterpan") > 0 && qual.IndexOf("ERROR") < 0
                                            && qual.IndexOf("NORM") >= 0 && qual.IndexOf("2-pan vert1-pan horz") > 0
                                            && qual.IndexOf("2-pan horz1-pan vert") > 0)
                                            sw.WriteLine((++sqcnt).ToString() + " " + qual);
                                    }
                                }
                            }
                        }
                        break;

                    case "structure all":
                        {
                            // There are sixteen labels. The last one, "XXXX", collects every cube
                            // whose Typing result has no labeled file. Each label is turned into a
                            // full path and gets its own writer, opened before any cube is
                            // examined.
                            string[] lbabs = { "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "XI", 
                                                 "XII", "XIII", "XIV", "XV", "XXXX"};
                            int[] counters = new int[lbabs.Length];
                            StreamWriter[] streamwriters = new StreamWriter[lbabs.Length];
                            for (int i = 0; i < lbabs.Length; i++)
                            {
                                lbabs[i] = Path.Combine(outputdir, file.Replace(".xml", "") + lbabs[i] + ".txt");
                                streamwriters[i] = new StreamWriter(lbabs[i]);
                            }

                            foreach (string str in contextListbox.Items)
                            {
                                Hypercube<Numeric<int>, int> cube = new Hypercube<Numeric<int>, int>(dir, file, str);

                                if (cube.Dim > 1)
                                {
                                    // Typing() chooses the file. For k from 0 to 14 the line goes
                                    // to that label's file with a per-file count prefix; for
                                    // example, k of 3 goes to the "IV" file. Any other value, such
                                    // as -1 or 15, goes to the "XXXX" file without a number prefix
                                    // but is still counted.
                                    int k = cube.Typing();

                                    if (k >= 0 && k < streamwriters.Length - 1)
                                    {
                                        counters[k] += 1;
                                        streamwriters[k].WriteLine(counters[k].ToString() + " " + str + cube.SquareQualifier());
                                    }
                                    else
                                    {
                                        counters[streamwriters.Length - 1] += 1;
                                        streamwriters[streamwriters.Length - 1].WriteLine(str + cube.SquareQualifier());
                                    }
                                }
                            }
                            // The writers are closed before files with a zero count are deleted.
                            // Only files that received at least one line remain.
                            for (int i = 0; i < lbabs.Length; i++)
                                streamwriters[i].Close();

                            for (int i = 0; i < lbabs.Length; i++)
                                if (counters[i] == 0)
                                    File.Delete(lbabs[i]);

                        }
                        break;
                }
 
            }
        }
        /// <summary>
        /// recursive, iterates 2^64 
        /// </summary>
        /// <param name="vecs">can be signed</param>
        /// <returns></returns>
        Collection<KnightJumptour> KnightJumpTours(int[] kidx, int k, KnightJumptour kt,
                                                    Collection<int[]> vecs)
        {
            // rks holds the tours that extend kt by one vector accepted by kt.test. It stays null
            // when kt is null or no vector passes, and then the search does not descend.
            Collection<KnightJumptour> rks = null;
            if (kt != null)
            {
                // 1st branch - iterated in order:
                foreach (int[] vec in vecs)
                {
                    if (kt.test(kt, vec))
                    {
                        if (rks == null)
                            rks = new Collection<KnightJumptour>();
                        rks.Add(new KnightJumptour(kt, vec));
                    }
                }
            }
            if (rks != null && k < 64)
            {
                // 2nd branch - iterated continously to start where we left off (if not closed):
                kidx[k] = sidx[k];
                while (kidx[k] < rks.Count)
                {
                    sidx[k] = 0;
                    // The first non-null result from a child is returned at once, unwinding the
                    // whole recursion with kidx holding the index path taken at each depth.
                    Collection<KnightJumptour> rtrns = KnightJumpTours(kidx, k + 1, rks[kidx[k]], vecs);
                    if (rtrns != null)
                        return rtrns;
                    kidx[k]++;
                }
            }
            // Moving the mouse into the screen's top-left 20 by 20 pixels requests a stop.
            // stopiteration then makes each level return its rks, so the unwinding keeps kidx at
            // the current position for saving.
            if (Control.MousePosition.X < 20 && Control.MousePosition.Y < 20)
                stopiteration = true;
            if (stopiteration)
            {
                return rks;
            }
            // Reaching depth 63 returns the children found there as the result. Any other level
            // returns null so its caller tries the next sibling.
            if (k >= 63)
            {
                return rks;
            }
            return null;
        }
        void KnightJumpTours()
        {
            // The 24 vectors are every arrangement of one 0, one ±1 and one ±2 across three axes.
            // That is six permutations of (0,1,2) for each of the four sign combinations, listed
            // in blocks of six.
            Collection<int[]> vecs = new Collection<int[]>();
            vecs.Add(new int[3]{ 0, 1, 2 });
            vecs.Add(new int[3]{ 0, 2, 1 });
            vecs.Add(new int[3]{ 1, 0, 2 });
            vecs.Add(new int[3]{ 1, 2, 0 });
            vecs.Add(new int[3]{ 2, 0, 1 });
            vecs.Add(new int[3]{ 2, 1, 0 });
            vecs.Add(new int[3]{ 0, 1, -2 });
            vecs.Add(new int[3]{ 0, -2, 1 });
            vecs.Add(new int[3]{ 1, 0, -2 });
            vecs.Add(new int[3]{ 1, -2, 0 });
            vecs.Add(new int[3]{ -2, 0, 1 });
            vecs.Add(new int[3]{-2, 1, 0 });
            vecs.Add(new int[3]{ 0, -1, 2 });
            vecs.Add(new int[3]{ 0, 2, -1 });
            vecs.Add(new int[3]{ -1, 0, 2 });
            vecs.Add(new int[3]{ -1, 2, 0 });
            vecs.Add(new int[3]{ 2, 0, -1 });
            vecs.Add(new int[3]{ 2, -1, 0 });
            vecs.Add(new int[3]{ 0, -1, -2 });
            vecs.Add(new int[3]{ 0, -2, -1 });
            vecs.Add(new int[3]{ -1, 0, -2 });
            vecs.Add(new int[3]{ -1, -2, 0 });
            vecs.Add(new int[3]{-2, 0, -1 });
            vecs.Add(new int[3]{-2, -1, 0 });

            Collection<KnightJumptour> rks = new Collection<KnightJumptour>();
            // The seed tour is KnightJumptour(3, 4) extended by vecs[0]. The search starts from it
            // at depth 1, so kidx[0] is never set by the recursion and stays 0.
            rks.Add(new KnightJumptour(new KnightJumptour(3, 4), vecs[0]));

            fentero = new Collection<Hypercube<Numeric<int>, int>>();
            int[] kidx = new int[64];
            string out64 = "";

            // The resume file is IterationControl.txt in a FenteRo folder under the user's
            // Personal folder. Its first line is read as comma-separated integers into sidx, so
            // each field must parse as an int.
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            home = Path.Combine(home, "FenteRo");
            string path = Path.Combine(home, "IterationControl.txt");
            if (File.Exists(path))
            {
                string line = null;
                using (StreamReader sr = new StreamReader(path))
                    line = sr.ReadLine();
                if (line != null)
                {
                    string[] defstrs = line.Split(new char[] { ',' });
                    for (int i = 0; i < defstrs.Length; i++)
                        sidx[i] = int.Parse(defstrs[i]);
                }
            }
            // After the search, the 64 entries of kidx are written back as one comma-separated
            // line, which the next run reads as its start indices.
            rks = KnightJumpTours(kidx, 1, rks[0], vecs);
            out64 = "";
            for (int i = 0; i < kidx.Length; i++)
                out64 += kidx[i].ToString() + (i < kidx.Length - 1 ? "," : "");
            using (StreamWriter sw = new StreamWriter(path))
                sw.WriteLine(out64);

            // Each non-null tour becomes a Hypercube built from ToCube(). All 64 path indices are
            // appended to its kopstring as two-digit numbers followed by a space, so an index of 7
            // is written as "07 ".
            if (rks != null)
            {
                foreach (KnightJumptour kt in rks)
                {
                    if (kt != null)
                    {
                        fentero.Add(new Hypercube<Numeric<int>, int>(kt.ToCube()));
                        foreach (int i in kidx)
                            fentero[fentero.Count - 1].kopstring += 
                                i.ToString("D2") + " ";
                    }
                }
            }
         }
    }
}
