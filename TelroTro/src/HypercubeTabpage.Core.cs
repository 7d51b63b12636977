using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TelroTro
{
    public partial class HypercubeTabpage : TabPage
    {
        string dir;                                             // folder of the cube file
        string file;                                            // the cube file, its cubes listed
        string outputdir;                                       // folder of the reports
        ListBox contextListbox;                                 // the list of cube names
        TabControl contextParent;                               // the tabs of the iterate results
        Collection<Hypercube<Numeric<int>, int>> fentero;       // cubes found by the knight-jump searches
        Collection<NormSquare<Numeric<int>, int>> normSquares;  // normalized squares of "normalize"
        Collection<Collection<int>> lnxt;                       // collected knight paths
        int pathlen;                                            // length of a knight path
        bool restart = true;                                    // resuming the saved path
        string[] vals;                                          // cells of the saved path
        string iterfile;                                        // the iteration file in use
        int itertal;                                            // number of that file
        int[] sidx = new int[64];                               // branch per depth to resume from
        bool stopiteration = false;                             // to stop the tour search

        /// <summary>
        /// A page listing the cubes of dir/file, with the list actions in the list's context menu.
        /// The results of the iterate actions go into a TabControl beside the list, the reports
        /// into outputdir.
        /// </summary>
        public HypercubeTabpage(string dir, string file, string outputdir)
        {
            this.dir = dir;
            this.file = file;
            this.outputdir = outputdir;
            Text = file;
            SplitContainer sc = new SplitContainer();
            sc.Dock = DockStyle.Fill;
            contextListbox = Hypercube<Numeric<int>, int>.listBox(dir, file);
            contextListbox.ContextMenuStrip = new ContextMenuStrip();
            foreach (string item in new string[] { "iterate (Axial perms)", "iterate DI", "iterate", "normalize", "qualify all", "structure all" })
                contextListbox.ContextMenuStrip.Items.Add(new ToolStripMenuItem(item, null, LbxCM_Click));
            sc.Panel1.Controls.Add(contextListbox);
            Controls.Add(sc);
        }

        /// <summary>
        /// The menu of the result tabs.
        /// </summary>
        ContextMenuStrip AddContextMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add(new ToolStripMenuItem("remove", null, delegate(object sender, EventArgs e)
            {
                if (contextParent.SelectedTab != null)
                    contextParent.TabPages.Remove(contextParent.SelectedTab);
            }));
            return menu;
        }

        /// <summary>
        /// All n! orderings of 0..n-1, each as prefix[a,b,...], the first one in natural order.
        /// </summary>
        Collection<string> ItterCollection(string prefix, int n)
        {
            Collection<string> perms = new Collection<string>();
            int count = 1;
            for (int i = 2; i <= n; i++)
                count *= i;
            for (int p = 0; p < count; p++)
            {
                // p in the factorial number system picks, place by place, one of the numbers left
                Collection<int> left = new Collection<int>();
                for (int i = 0; i < n; i++)
                    left.Add(i);
                string perm = "";
                for (int i = n, rest = p, f = count; i > 0; i--)
                {
                    f /= i;
                    perm += (perm == "" ? "" : ",") + left[rest / f];
                    left.RemoveAt(rest / f);
                    rest %= f;
                }
                perms.Add(prefix + "[" + perm + "]");
            }
            return perms;
        }

        /// <summary>
        /// The squares of a listing: each time m is filled with the next numbers, one square, named
        /// by the last text line before its numbers. Html tags count as spaces.
        /// </summary>
        Collection<Hypercube<Numeric<int>, int>> ReadFile(string path, ref int[][] m)
        {
            Collection<Hypercube<Numeric<int>, int>> hyps = new Collection<Hypercube<Numeric<int>, int>>();
            foreach (KeyValuePair<string, int[]> block in ReadBlocks(path, m.Length * m[0].Length))
            {
                for (int i = 0; i < block.Value.Length; i++)
                    m[i / m[0].Length][i % m[0].Length] = block.Value[i];
                hyps.Add(new Hypercube<Numeric<int>, int>(m));
                hyps[hyps.Count - 1].kopstring = block.Key;
            }
            return hyps;
        }

        /// <summary>
        /// The cubes of a listing, read as the squares are.
        /// </summary>
        Collection<Hypercube<Numeric<int>, int>> ReadFile(string path, ref int[][][] m)
        {
            Collection<Hypercube<Numeric<int>, int>> hyps = new Collection<Hypercube<Numeric<int>, int>>();
            int sq = m[0].Length * m[0][0].Length;
            foreach (KeyValuePair<string, int[]> block in ReadBlocks(path, m.Length * sq))
            {
                for (int i = 0; i < block.Value.Length; i++)
                    m[i / sq][i % sq / m[0][0].Length][i % m[0][0].Length] = block.Value[i];
                hyps.Add(new Hypercube<Numeric<int>, int>(m));
                hyps[hyps.Count - 1].kopstring = block.Key;
            }
            return hyps;
        }

        static Collection<KeyValuePair<string, int[]>> ReadBlocks(string path, int size)
        {
            Collection<KeyValuePair<string, int[]>> blocks = new Collection<KeyValuePair<string, int[]>>();
            string label = "";
            Collection<int> nrs = new Collection<int>();
            foreach (string line in File.ReadLines(path))
            {
                string text = Regex.Replace(line, "<[^>]*>", " ").Trim();
                int v;
                foreach (string word in text.Split(new char[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                    if (int.TryParse(word, out v))
                    {
                        nrs.Add(v);
                        if (nrs.Count == size)
                        {
                            int[] block = new int[size];
                            nrs.CopyTo(block, 0);
                            blocks.Add(new KeyValuePair<string, int[]>(label, block));
                            nrs.Clear();
                        }
                    }
                    else
                    {
                        label = text;
                        break;
                    }
            }
            return blocks;
        }

        bool cubeit(int[][][] cube, out Collection<PathPair> pairs)
        {
            return cubeit1st(cube, out pairs);
        }

        /// <summary>
        /// True when no line of the cube that is filled (no value below 0) misses the sum 126.
        /// </summary>
        static bool check(int[][][] cube)
        {
            for (int a = 0; a < 3; a++)
                for (int l = 0; l < 16; l++)
                {
                    int sum = 0;
                    for (int i = 0; i < 4 && sum >= 0; i++)
                    {
                        int[] p = { l / 4, l % 4 };
                        int v = a == 0 ? cube[i][p[0]][p[1]] : a == 1 ? cube[p[0]][i][p[1]] : cube[p[0]][p[1]][i];
                        sum = v < 0 ? -1 : sum + v;
                    }
                    if (sum >= 0 && sum != 126)
                        return false;
                }
            return true;
        }

        /// <summary>
        /// The test of the cube after value mn is set.
        /// </summary>
        static bool check(int mn, int[][][] cube)
        {
            return check(cube);
        }

        /// <summary>
        /// A knight tour in a cube: the cells in the order they are visited.
        /// </summary>
        class KnightJumptour
        {
            int order;
            Collection<int[]> cells = new Collection<int[]>();

            /// <summary>
            /// The tour that starts at the origin.
            /// </summary>
            public KnightJumptour(int dim, int order)
            {
                this.order = order;
                cells.Add(new int[dim]);
            }

            /// <summary>
            /// prev and one jump by vec.
            /// </summary>
            public KnightJumptour(KnightJumptour prev, int[] vec)
            {
                order = prev.order;
                foreach (int[] cell in prev.cells)
                    cells.Add(cell);
                cells.Add(prev.Jump(vec));
            }

            int[] Jump(int[] vec)
            {
                int[] pos = (int[])cells[cells.Count - 1].Clone();
                for (int i = 0; i < pos.Length; i++)
                    pos[i] += vec[i];
                return pos;
            }

            /// <summary>
            /// True when pos is inside the cube and not yet visited.
            /// </summary>
            bool Free(int[] pos)
            {
                foreach (int p in pos)
                    if (p < 0 || p >= order)
                        return false;
                foreach (int[] cell in cells)
                    if (string.Join(",", cell) == string.Join(",", pos))
                        return false;
                return true;
            }

            /// <summary>
            /// True when the jump vec from the end of kt lands on a free cell.
            /// </summary>
            public bool test(KnightJumptour kt, int[] vec)
            {
                return kt.Free(kt.Jump(vec));
            }

            /// <summary>
            /// True when the jump vec lands on a free cell that holds want in hyp.
            /// </summary>
            public bool test(Hypercube<Numeric<int>, int> hyp, int[] vec, Numeric<int> want)
            {
                int[] pos = Jump(vec);
                return Free(pos) && hyp.Posit(pos) == want;
            }

            /// <summary>
            /// The step numbers of the cells (cube[z][y][x]), -1 for cells not visited.
            /// </summary>
            public int[][][] ToCube()
            {
                int[][][] cube = new int[order][][];
                for (int i = 0; i < order; i++)
                {
                    cube[i] = new int[order][];
                    for (int j = 0; j < order; j++)
                    {
                        cube[i][j] = new int[order];
                        for (int k = 0; k < order; k++)
                            cube[i][j][k] = -1;
                    }
                }
                for (int s = 0; s < cells.Count; s++)
                    cube[cells[s][2]][cells[s][1]][cells[s][0]] = s;
                return cube;
            }
        }

        private partial class pairtrack
        {
            int indx;                                           // cursor in the neighbour list
            int _mn, _pmn, _mx, _pmx, _vl;                      // values and their positions
            pairtrack pair;                                     // the next tracker

            /// <summary>
            /// Writes _mn at _pmn, _mx at _pmx when set, and so on for the next trackers.
            /// </summary>
            public void ToCube(int[][][] cube)
            {
                cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] = _mn;
                if (_pmx != cubinit)
                    cube[_pmx / 0x10][(_pmx / 0x4) % 0x4][_pmx % 0x4] = _mx;
                if (pair != null)
                    pair.ToCube(cube);
            }
        }
    }

    /// <summary>
    /// A result tab: the cube through its own display, with the cube's context menu.
    /// </summary>
    internal class HypTabPage : TabPage
    {
        public HypTabPage(Hypercube<Numeric<int>, int> cube, bool dispSums)
        {
            Controls.Add(cube._tabControl(cube.kopstring, dispSums));
        }
    }
}
