/*
 * Searches for paths over a 64-cell 4×4×4 grid whose step numbers can be completed into a cube
 * where every full axis-parallel line of four cells totals 126, and builds knight tours that
 * follow the digits of a given cube. The entry test(data, idx) reads the resume point from the
 * newest iteration file and runs the recursive depth-first test over the neighbour lists in data.
 * It then turns the paths in lnxt into cubes through CheckCube, which fills cells whose line lacks
 * only one value. The methods share fields: vals and restart steer resuming, lnxt collects found
 * paths, iterfile receives each written path, pathlen sets the path length and fentero receives
 * the resulting cubes. _KnightJumpDigits grows knight tours step by step through KnightJumps, and
 * OperatorTest loads cubes from a file and stores the results of Hypercube arithmetic in fentero.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.IO;
using PrileVel;



namespace TelroTro
{
    public partial class HypercubeTabpage: TabPage
    {
        /// <summary>
        /// Sets up the resume state from the newest iteration file, runs the recursive search from
        /// cell 0, and appends to fentero a cube for each path in lnxt that CheckCube accepts; the
        /// result is always false.
        /// </summary>
        bool test(Collection<int>[] data, int idx)
        {
            string globitrfold = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            globitrfold = Path.Combine(globitrfold, "FenteRo");
            globitrfold = Path.Combine(globitrfold, Path.Combine("Outputdir", "iteration"));

            // Directory.GetFiles throws if the folder does not exist. With three .txt files
            // itertal is 2 and iterfile is iteration0002.txt; with none it is iteration0000.txt.
            int tal = Directory.GetFiles(globitrfold, "*.txt").Length;
            itertal = tal == 0 ? 0 : tal - 1;
            iterfile = Path.Combine(globitrfold, "iteration" + itertal.ToString("D4") + ".txt");

            // Only the last line of the file is kept; a missing or empty file leaves lastline
            // null, and vals then keeps whatever value it already had.
            string tmpstr, lastline = null;
            if (File.Exists(iterfile))
            {
                using (StreamReader sr = new StreamReader(iterfile))
                {
                    while ((tmpstr = sr.ReadLine()) != null)
                    {
                        lastline = tmpstr;
                    }
                }
            }
            if (lastline != null)
            {
                // Saved lines are two-digit cell numbers separated by single spaces, the format
                // written by the recursive test. Adding one to the last cell makes the resumed
                // search skip that cell and try only higher-numbered ones at that depth: "00 10
                // 37" gives vals {"00","10","38"}.
                vals = lastline.Trim().Split(' ');
                vals[vals.Length - 1] = (int.Parse(vals[vals.Length - 1]) + 1).ToString();
            }

            // The recursive call marks cell 0 itself when the path is empty, so a fresh all-false
            // array is enough.
            bool[] occupied = new bool[64];
            Collection<int> nxt = new Collection<int>();
            test(occupied, data, 0, nxt);

            foreach (Collection<int> nx in lnxt)
            {
                bool[] temp = new bool[64];
                // tempcube is indexed [x][y][z] and holds the step number at which the path visits
                // each cell; unvisited cells stay 0, and temp tells them apart from the cell of
                // step 0.
                int[][][] tempcube = new int[][][] { 
                    new int[][] { 
                        new int[4], 
                        new int[4], 
                        new int[4], 
                        new int[4], }, 
                    new int[][] { 
                        new int[4], 
                        new int[4], 
                        new int[4], 
                        new int[4],   }, 
                    new int[][] { 
                        new int[4], 
                        new int[4], 
                        new int[4], 
                        new int[4],   } , 
                    new int[][] { 
                        new int[4], 
                        new int[4], 
                        new int[4], 
                        new int[4],   } 
                };
                for (int i = 0; i < nx.Count; i++)
                {
                    // Cell n maps to x = n/16, y = n/4%4, z = n%4; for example cell 37 is (2,1,1).
                    int[] coord = new int[] { nx[i] / 16, nx[i] / 4 % 4, nx[i] % 4 };
                    tempcube[coord[0]][coord[1]][coord[2]] = i;
                    temp[nx[i]] = true;
                }
                // CheckCube takes tempcube by ref and writes the values it fills in, so the
                // Hypercube added below holds the completed numbers; paths it rejects add nothing.
                if (!CheckCube(temp, ref tempcube))
                    continue;

                fentero.Add(new Hypercube<Numeric<int>, int>(tempcube));
                // The label is the two-digit position of the cube in fentero.
                fentero[fentero.Count - 1].kopstring = (fentero.Count - 1).ToString("D2");
            }

            return false;
        }

        /// <summary>
        /// Runs the line test for all three axis directions, with the last stride as the step along
        /// the line: (16,4,1) walks lines along z, (16,1,4) along y and (1,4,16) along x. The
        /// &amp;&amp; stops at the first direction that fails.
        /// </summary>
        bool testKnightLine(bool[] occupd, Collection<int> nxt)
        {
            int[][] vecs = new int[][] { new int[] {16,4,1}, new int[] {16,1,4}, new int[] {1,4,16}};
            return testKnightLine(occupd, nxt, vecs[0]) && testKnightLine(occupd, nxt, vecs[1]) && testKnightLine(occupd, nxt, vecs[2]);
        }

        /// <summary>
        /// For each i and j the cells vec[0]*i + vec[1]*j + vec[2]*k, with k from 0 to 3, form one
        /// line. The value of an occupied cell is its step in nxt, found by IndexOf.
        /// </summary>
        bool testKnightLine(bool[] occupd, Collection<int> nxt, int[] vec)
        {
            bool[] occupied = (bool[])occupd.Clone();
            bool ret = true;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    int sum = 0, count = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        if (occupied[vec[0] * i + vec[1] * j + vec[2] * k])
                        {
                            sum += nxt.IndexOf(vec[0] * i + vec[1] * j + vec[2] * k);
                            count++;
                        }
                    }
                    // Lines with fewer than three visited cells are not judged. A full line must
                    // total 126. With three cells the sum must exceed 62, because CheckCube fills
                    // the fourth with 126 minus the sum and rejects anything over 63: cells
                    // holding 0, 20 and 40 sum to 60 and would need 66.
                    if (count >= 3)
                    {
                        ret = count == 4 ? sum == 126 : sum > 62;
                        if (!ret)
                            return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Depth-first extension of nxt along the neighbour lists, where data[cell] lists the cells
        /// reachable from that cell. It returns true as soon as lnxt holds a path, which unwinds
        /// the whole recursion after the first path that passes testKnightLine; otherwise it
        /// returns restart.
        /// </summary>
        bool test(bool[] occupied, Collection<int>[] data, int idx, Collection<int> nxt)
        {
            // An empty path always begins at cell 0.
            if (nxt.Count == 0)
            {
                nxt.Add(0);
                occupied[0] = true;
            }
            foreach (int i in data[idx])
            {
                // While restarting, neighbours numbered below the saved cell at this depth are
                // skipped, so the search picks up where the saved line left off. Beyond the end of
                // the saved line the bound is 0 and nothing is skipped.
                if (restart && vals != null)
                {
                    if (i < (nxt.Count < vals.Length ? int.Parse(vals[nxt.Count]) : 0))
                        continue;
                }

                // Reaching the last neighbour of this cell while still restarting ends the
                // fast-forward, unless it is the saved path's cell, which is followed as any other.
                // Returning false makes the caller continue its own loop.
                if (restart && data[idx].Count > 1 && i == data[idx][data[idx].Count - 1]
                    && (vals == null || nxt.Count >= vals.Length || i != int.Parse(vals[nxt.Count])))
                {
                    restart = false;
                    return false;
                }
                if (!occupied[i])
                {
                    // Once nxt already holds pathlen − 2 cells, the fast-forward ends, so the last
                    // cells are searched and tested normally.
                    if (restart && nxt.Count >= pathlen - 2)
                        restart = false;
                    bool tstrestart = restart;
                    nxt.Add(i);
                    occupied[i] = true;
                    // The line test runs only on a path of full length.
                    if (nxt.Count >= pathlen)
                    {
                        tstrestart = testKnightLine(occupied, nxt);
                        if (tstrestart)
                        {
                            // The finished list is stored in lnxt, and nxt becomes a copy, so
                            // later removals change the copy and not the stored path.
                            lnxt.Add(nxt);
                            nxt = new Collection<int>();
                            foreach (int j in lnxt[lnxt.Count - 1])
                            {
                                nxt.Add(j);
                            }



                            // Written in the format that the entry method reads back when
                            // resuming.
                            string kop = "";
                            foreach (int j in nxt)
                            {
                                kop += j.ToString("D2") + " ";
                            }
                            using (StreamWriter sw = File.AppendText(iterfile))
                            {
                                sw.WriteLine(kop.Trim());
                            }
                        }
                    }
                    // A stored path ends this level at once, without undoing its cell; the same
                    // check after the recursive call carries the stop upward.
                    if (lnxt.Count > 0)
                        return true;
                    if (nxt.Count < pathlen)
                        test(occupied, data, i, nxt);
                    if (lnxt.Count > 0)
                        return true;
                    // Cells are undone only when not restarting; during the fast-forward the cells
                    // of the saved path stay in place, so the descent continues from them.
                    if (!restart)
                    {
                        occupied[i] = false;
                        nxt.RemoveAt(nxt.Count - 1);
                    }
                }
            }
            return restart;
        }

        /// <summary>
        /// Variant of the search that checks paths with testKnightPath as cells are added and
        /// descends through test. Its saved lines begin with an extra "00 ", so vals is read one
        /// place further along.
        /// </summary>
        bool oldtest(bool[] occupied, Collection<int>[] data, int idx, Collection<int> nxt)
        {
            if (nxt.Count < pathlen)
            {
                foreach (int i in data[idx])
                {
                    if (restart && vals != null)
                    {
                        // The +1 skips the leading "00 " of the saved line; from depth pathlen − 1
                        // on, the bound is 0.
                        if (i < (nxt.Count < pathlen - 1 ? int.Parse(vals[nxt.Count + 1]) : 0))
                            continue;
                    }

                    if (!occupied[i])
                    {
                        if (restart && nxt.Count >= pathlen - 1)
                            restart = false;
                        bool tst = restart;
                        nxt.Add(i);
                        occupied[i] = true;
                        // While restarting, the cells follow the saved path, so the path check is
                        // skipped.
                        if (!restart)
                            tst = testKnightPath(occupied, nxt);
                        if (tst && test(occupied, data, i, nxt))
                        {
                            // A full path found while still restarting, with fewer than five
                            // stored paths, ends the fast-forward and the loop goes on instead of
                            // returning.
                            if (restart && nxt.Count >= pathlen && lnxt.Count < 5)
                                restart = false;
                            else
                                return true;
                        }
                        // If still restarting, the cell stays and only the restart flag is
                        // cleared, so later siblings are undone normally.
                        if (!restart)
                        {
                            occupied[i] = false;
                            nxt.RemoveAt(nxt.Count - 1);
                        }
                        else
                            restart = false;
                        if (lnxt.Count > 0)
                            return true;
                    }
                }
                return false;
            }

            else if (nxt.Count >= pathlen - 1)
            {
                // Reached only when nxt already holds pathlen cells. While restarting with saved
                // values, the path is stored without being written and restart stays set.
                if (restart && vals != null)
                {
                    lnxt.Add(nxt);
                    nxt = new Collection<int>();
                    foreach (int j in lnxt[lnxt.Count - 1])
                    {
                        nxt.Add(j);
                    }
                    restart = true;
                }
                else
                {
                    // Otherwise the path is stored, given its own copy as at the line test branch
                    // of test, and written with a leading "00 ".
                    lnxt.Add(nxt);
                    nxt = new Collection<int>();
                    foreach (int j in lnxt[lnxt.Count - 1])
                    {
                        nxt.Add(j);
                    }



                    string kop = "00 ";
                    foreach (int j in nxt)
                    {
                        kop += j.ToString("D2") + " ";
                    }
                    using (StreamWriter sw = File.AppendText(iterfile))
                    {
                        sw.WriteLine(kop.Trim());
                    }



                    restart = false;
                }

            }
            // Only a path of exactly pathlen cells passes restart back up.
            if (nxt.Count == pathlen)
                return restart;
            return false;
        }

        /// <summary>
        /// Shorter paths always pass. A full path is laid out as a step-number cube and judged by
        /// CheckCube; the values CheckCube fills in stay in the local tempcube and are dropped.
        /// </summary>
        bool testKnightPath(bool[] occupd, Collection<int> nxt)
        {
            bool[] occupied = (bool[])occupd.Clone();
            bool ret = true;
            if (nxt.Count == pathlen)
            {
                int[][][] tempcube = new int[][][] { 
                    new int[][] { 
                        new int[4], 
                        new int[4], 
                        new int[4], 
                        new int[4], }, 
                    new int[][] { 
                        new int[4], 
                        new int[4], 
                        new int[4], 
                        new int[4],   }, 
                    new int[][] { 
                        new int[4], 
                        new int[4], 
                        new int[4], 
                        new int[4],   } , 
                    new int[][] { 
                        new int[4], 
                        new int[4], 
                        new int[4], 
                        new int[4],   } 
                };
                for (int i = 0; i < nxt.Count; i++)
                {
                    int[] coord = new int[] { nxt[i] / 16, nxt[i] / 4 % 4, nxt[i] % 4 };
                    tempcube[coord[0]][coord[1]][coord[2]] = i;
                }

                if (!CheckCube(occupied, ref tempcube))
                    return false;
            }

            return ret;
        }

        /// <summary>
        /// Repeatedly scans the empty cells. When an axis line through an empty cell has three
        /// filled cells, the cell gets 126 minus their sum, which must lie from pathlen to 63, and
        /// every full line through it must then total 126. It works on a clone of occupd but writes
        /// into cube. It stops when a full pass fills nothing. For example, a line holding 10, 50
        /// and 40 fills 26, which is rejected if pathlen is 30.
        /// </summary>
        bool CheckCube(bool[] occupd, ref int[][][] cube)
        {
            bool[] occupied = (bool[])occupd.Clone();

            // Any fill sets trigger, so another full pass sees lines that have just reached three
            // filled cells.
            bool trigger = true;
            while (trigger)
            {
                trigger = false;
                int idx = -1;
                while (++idx < occupied.Length)
                {
                    if (!occupied[idx])
                    {
                        int[] xyzidx = new int[] { idx / 16, idx / 4 % 4, idx % 4 };
                        // txysum and txcount cover the line with x and y fixed (z varies), tzxsum
                        // and tzcount the line where y varies, and tyzsum and tycount the line
                        // where x varies.
                        int txysum = 0, tyzsum = 0, tzxsum = 0, txcount = 0, tycount = 0, tzcount = 0;

                        for (int itr = 0; itr < 4; itr++)
                        {
                            if (occupied[(xyzidx[0]) * 16 + (xyzidx[1]) * 4 + itr])
                            {
                                txysum += cube[(xyzidx[0])][(xyzidx[1])][(itr)];
                                txcount++;
                            }
                            if (occupied[(xyzidx[0]) * 16 + (itr) * 4 + (xyzidx[2])])
                            {
                                tzxsum += cube[(xyzidx[0])][(itr)][(xyzidx[2])];
                                tzcount++;
                            }
                            if (occupied[(itr) * 16 + (xyzidx[1]) * 4 + (xyzidx[2])])
                            {
                                tyzsum += cube[(itr)][(xyzidx[1])][(xyzidx[2])];
                                tycount++;
                            }
                            if (txcount == 4 && txysum != 126)
                                return false;
                            if (tzcount == 4 && tzxsum != 126)
                                return false;
                            if (tycount == 4 && tyzsum != 126)
                                return false;


                        }
                        // The only empty cell of a three-filled line through idx is idx itself, so
                        // the first branch that applies fills it, and the later branches find
                        // their line full and fill nothing.
                        if (txcount == 3 || tzcount == 3 || tycount == 3)
                        {
                            if (txcount == 3)
                            {
                                for (int iix = 0; iix < 4; iix++)
                                {
                                    if (!occupied[(xyzidx[0]) * 16 + (xyzidx[1]) * 4 + (iix)])
                                    {
                                        // Values below pathlen are already path steps and values
                                        // above 63 are out of range: if the three cells sum to 50,
                                        // the fill is 76 and the cube is rejected.
                                        cube[(xyzidx[0])][(xyzidx[1])][(iix)] = 126 - txysum;
                                        if (cube[(xyzidx[0])][(xyzidx[1])][(iix)] < pathlen || cube[(xyzidx[0])][(xyzidx[1])][(iix)] > 63)
                                            return false;
                                        occupied[(xyzidx[0]) * 16 + (xyzidx[1]) * 4 + (iix)] = true;
                                        trigger = true;
                                        // After a fill, all three lines through the cell are
                                        // summed again, and any line that is now full must total
                                        // exactly 126.
                                        int t_xcount = 0, t_ycount = 0, t_zcount = 0, t_xysum = 0, t_yzsum = 0, t_zxsum = 0;
                                        for (int iiix = 0; iiix < 4; iiix++)
                                        {
                                            if (occupied[(xyzidx[0]) * 16 + (xyzidx[1]) * 4 + (iiix)])
                                            {
                                                t_xysum += cube[xyzidx[0]][(xyzidx[1])][(iiix)];
                                                t_xcount++;
                                            }
                                            if (occupied[(xyzidx[0]) * 16 + (iiix) * 4 + (xyzidx[2])])
                                            {
                                                t_zxsum += cube[(xyzidx[0])][(iiix)][(xyzidx[2])];
                                                t_zcount++;
                                            }
                                            if (occupied[(iiix) * 16 + (xyzidx[1]) * 4 + (xyzidx[2])])
                                            {
                                                t_yzsum += cube[iiix][(xyzidx[1])][(xyzidx[2])];
                                                t_ycount++;
                                            }
                                            if (t_xcount == 4 && t_xysum != 126)
                                                return false;
                                            if (t_zcount == 4 && t_zxsum != 126)
                                                return false;
                                            if (t_ycount == 4 && t_yzsum != 126)
                                                return false;
                                        }
                                    }
                                }
                            }
                            if (tzcount == 3)
                            {
                                for (int iiz = 0; iiz < 4; iiz++)
                                {
                                    if (!occupied[(xyzidx[0]) * 16 + (iiz) * 4 + (xyzidx[2])])
                                    {
                                        // Same fill and range check for the line where y varies.
                                        cube[(xyzidx[0])][(iiz)][(xyzidx[2])] = 126 - tzxsum;
                                        if (cube[(xyzidx[0])][(iiz)][(xyzidx[2])] < pathlen || cube[(xyzidx[0])][(iiz)][(xyzidx[2])] > 63)
                                            return false;
                                        occupied[(xyzidx[0]) * 16 + (iiz) * 4 + (xyzidx[2])] = true;
                                        trigger = true;
                                        int t_xcount = 0, t_ycount = 0, t_zcount = 0, t_xysum = 0, t_yzsum = 0, t_zxsum = 0;
                                        for (int iiiz = 0; iiiz < 4; iiiz++)
                                        {
                                            if (occupied[(xyzidx[0]) * 16 + (xyzidx[1]) * 4 + (iiiz)])
                                            {
                                                t_xysum += cube[xyzidx[0]][(xyzidx[1])][(iiiz)];
                                                t_xcount++;
                                            }
                                            if (occupied[(xyzidx[0]) * 16 + (iiiz) * 4 + (xyzidx[2])])
                                            {
                                                t_zxsum += cube[(xyzidx[0])][(iiiz)][(xyzidx[2])];
                                                t_zcount++;
                                            }
                                            if (occupied[(iiiz) * 16 + (xyzidx[1]) * 4 + (xyzidx[2])])
                                            {
                                                t_yzsum += cube[iiiz][(xyzidx[1])][(xyzidx[2])];
                                                t_ycount++;
                                            }
                                            if (t_xcount == 4 && t_xysum != 126)
                                                return false;
                                            if (t_zcount == 4 && t_zxsum != 126)
                                                return false;
                                            if (t_ycount == 4 && t_yzsum != 126)
                                                return false;
                                        }
                                    }
                                }
                            }
                            if (tycount == 3)
                            {
                                for (int iiy = 0; iiy < 4; iiy++)
                                {
                                    if (!occupied[(iiy) * 16 + (xyzidx[1]) * 4 + (xyzidx[2])])
                                    {
                                        // Same fill and range check for the line where x varies.
                                        cube[(iiy)][(xyzidx[1])][(xyzidx[2])] = 126 - tyzsum;
                                        if (cube[(iiy)][(xyzidx[1])][(xyzidx[2])] < pathlen || cube[(iiy)][(xyzidx[1])][(xyzidx[2])] > 63)
                                            return false;
                                        occupied[(iiy) * 16 + (xyzidx[1]) * 4 + (xyzidx[2])] = true;
                                        trigger = true;
                                        int t_xcount = 0, t_ycount = 0, t_zcount = 0, t_xysum = 0, t_yzsum = 0, t_zxsum = 0;
                                        for (int iiiy = 0; iiiy < 4; iiiy++)
                                        {
                                            if (occupied[(xyzidx[0]) * 16 + (xyzidx[1]) * 4 + (iiiy)])
                                            {
                                                t_xysum += cube[xyzidx[0]][(xyzidx[1])][(iiiy)];
                                                t_xcount++;
                                            }
                                            if (occupied[(xyzidx[0]) * 16 + (iiiy) * 4 + (xyzidx[2])])
                                            {
                                                t_zxsum += cube[(xyzidx[0])][(iiiy)][(xyzidx[2])];
                                                t_zcount++;
                                            }
                                            if (occupied[(iiiy) * 16 + (xyzidx[1]) * 4 + (xyzidx[2])])
                                            {
                                                t_yzsum += cube[iiiy][(xyzidx[1])][(xyzidx[2])];
                                                t_ycount++;
                                            }
                                            if (t_xcount == 4 && t_xysum != 126)
                                                return false;
                                            if (t_zcount == 4 && t_zxsum != 126)
                                                return false;
                                            if (t_ycount == 4 && t_yzsum != 126)
                                                return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // True means no check failed; cells that no line could determine may stay empty.
            return true;
        }

        /// <summary>
        /// Builds knight tours from corner (0,0,0) in which step i lands on a cell whose value in
        /// hyp equals i mod 4. Partial tours are kept per step in colecs as batches, and the search
        /// backtracks by dropping batches. The tours left in the last batch are added to fentero as
        /// cubes.
        /// </summary>
        void _KnightJumpDigits(Hypercube<Numeric<int>, int> hyp)
        {
            // The 24 knight moves in three dimensions: one coordinate changes by ±1, another by
            // ±2, and the third stays.
            Collection<int[]> vecs = new Collection<int[]>();
            vecs.Add(new int[] { 0, 1, 2 });
            vecs.Add(new int[] { 0, 2, 1 });
            vecs.Add(new int[] { 1, 0, 2 });
            vecs.Add(new int[] { 1, 2, 0 });
            vecs.Add(new int[] { 2, 0, 1 });
            vecs.Add(new int[] { 2, 1, 0 });
            vecs.Add(new int[] { 0, 1, -2 });
            vecs.Add(new int[] { 0, -2, 1 });
            vecs.Add(new int[] { 1, 0, -2 });
            vecs.Add(new int[] { 1, -2, 0 });
            vecs.Add(new int[] { -2, 0, 1 });
            vecs.Add(new int[] { -2, 1, 0 });
            vecs.Add(new int[] { 0, -1, 2 });
            vecs.Add(new int[] { 0, 2, -1 });
            vecs.Add(new int[] { -1, 0, 2 });
            vecs.Add(new int[] { -1, 2, 0 });
            vecs.Add(new int[] { 2, 0, -1 });
            vecs.Add(new int[] { 2, -1, 0 });
            vecs.Add(new int[] { 0, -1, -2 });
            vecs.Add(new int[] { 0, -2, -1 });
            vecs.Add(new int[] { -1, 0, -2 });
            vecs.Add(new int[] { -1, -2, 0 });
            vecs.Add(new int[] { -2, 0, -1 });
            vecs.Add(new int[] { -2, -1, 0 });

            Collection<KnightJumptour> kts = new Collection<KnightJumptour>();
            int dim = 3;
            int[] pos = new int[dim];
            int[] newp = new int[dim];
            Numeric<int>[] nums = new Numeric<int>[] { new Numeric<int>(0), new Numeric<int>(1), new Numeric<int>(2), new Numeric<int>(3) };
            bool test;
            // The tour starts only if the corner holds 0; otherwise kts stays empty and nothing is
            // added.
            if (hyp.Posit(pos) == nums[0])
            {
                foreach (int[] vec in vecs)
                {
                    test = true;
                    for (int i = 0; i < dim; i++)
                    {
                        newp[i] = pos[i] + vec[i];
                        // dim + 1 is the side length 4, so each coordinate must lie from 0 to 3.
                        if (newp[i] < 0 || newp[i] >= dim + 1)
                        {
                            test = false;
                        }
                    }
                    if (test && hyp.Posit(newp) == nums[1])
                    {
                        kts.Add(new KnightJumptour(new KnightJumptour(dim, 4), vec));
                    }
                }

                // colecs[i] holds batches of tours with i steps. Index 0 is never assigned and
                // stays null, which ends the backtracking.
                Collection<Collection<KnightJumptour>>[] colecs = new Collection<Collection<KnightJumptour>>[64];
                if (colecs[1] == null)
                    colecs[1] = new Collection<Collection<KnightJumptour>>();
                colecs[1].Add(kts);
                // Per-step limit on how many batches are kept while cutn is set; extra batches are
                // removed from the front.
                int[] ch = new int[] { 0, 1, 24, 24,26,27,27,26,28,25,27,25,27,27,27,27,27,27,27,20,27,26,27,25,25,26,26,26,20,25,26,24,25,26,26,24,15,22,20,13,25,25,20,23,24,25,17,17,23,1,8,2,14,8,10,6,3,0,0,0,0,0,0,0};
                bool cutn = true;
                for (int i = 2; i < 64; i++)
                {
                    colecs[i] = new Collection<Collection<KnightJumptour>>();
                    kts = new Collection<KnightJumptour>();
                    int j = 0;
                    if (colecs[i-1] != null && colecs[i - 1].Count > 0)
                    {
                        // j is 0, so level i is always grown from the first batch of level i − 1.
                        KnightJumps(hyp, vecs, ref kts, nums, colecs, i, ref j);
                    }
                    else
                    {
                        while (((i = i - 1) > 0) && ((colecs[i] == null) || (colecs[i].Count == 0))) ;
                        // The loop above stops at the highest non-empty level below i, or at 0,
                        // and i++ lets the next loop step back onto it. Levels with one batch are
                        // emptied going down, and the first level with more loses its first batch.
                        // The for loop then rebuilds the level above from the next batch. For
                        // example, if level 5 has one batch and level 4 has three, level 5 is
                        // emptied, level 4 drops one, and i resumes at 5.
                        i++;
                        while ((i = i - 1) > 0 && colecs[i].Count == 1)
                            colecs[i].RemoveAt(0);
                        if (colecs[i] != null)
                            colecs[i].RemoveAt(0);
                        else
                            break;
                    }
                    if (cutn && colecs[i].Count > ch[i])
                    {
                        while (colecs[i].Count > ch[i])
                        {
                            colecs[i].RemoveAt(0);
                        }
                    }
                    // Once i passes 50, the limits stay off even after backtracking below 50.
                    if (i > 50)
                        cutn = false;
                }
            }

            // kts is the collection from the last pass of the for loop: the final batch of level
            // 63, or an empty one if the search ended by break.
            int cntcubs = 0;
            if (kts != null)
            {
                foreach (KnightJumptour kj in kts)
                {
                    if (kj != null)
                    {
                        fentero.Add(new Hypercube<Numeric<int>, int>(kj.ToCube()));
                        fentero[fentero.Count - 1].kopstring = "KnightTour " + cntcubs++;
                    }
                }

            }
        }

        /// <summary>
        /// For each move, tries to extend every tour in batch j of level i − 1 to a cell holding
        /// nums[i % 4]; step 6, for example, must land on a 2. New tours go into colecs[i] in
        /// batches of 100, and tours is passed by ref so the caller keeps the last batch. If none
        /// extend, batch j is removed from level i − 1, and the caller then finds level i empty and
        /// backtracks.
        /// </summary>
        static void KnightJumps(Hypercube<Numeric<int>, int> hyp, Collection<int[]> vecs, ref Collection<KnightJumptour> tours, Numeric<int>[] nums, Collection<Collection<KnightJumptour>>[] colecs, int i, ref int j)
        {
            foreach (int[] vec in vecs)
            {
                Collection<KnightJumptour> kolekt = colecs[i - 1][j];
                foreach (KnightJumptour itr in kolekt)
                {
                    if (itr.test(hyp, vec, nums[i % 4]))
                    {
                        tours.Add(new KnightJumptour(itr, vec));
                        // A batch that reaches 100 is stored and a new one is begun.
                        if (tours.Count >= 100)
                        {
                            colecs[i].Add(tours);
                            tours = new Collection<KnightJumptour>();
                        }
                    }
                }
                // The last batch, of fewer than 100, is added once, after the last vector.
                if (tours.Count > 0 && vec == vecs[vecs.Count - 1])
                {
                    colecs[i].Add(tours);
                }
            }
            if (colecs[i].Count == 0)
            {
                colecs[i - 1].RemoveAt(j--);
            }
        }


        /// <summary>
        /// Loads cubes from a file, takes entries 2 and 5, and replaces fentero with a chain of
        /// operator results. The file must give at least six cubes, and both labels must contain
        /// "KTP" with at least five more characters after it, or Substring throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        void OperatorTest()
        {
            int[][][] freemodel = new int[][][] { 
                    new int[][] { 
                        new int[4], 
                        new int[4], 
                        new int[4], 
                        new int[4], }, 
                    new int[][] { 
                        new int[4], 
                        new int[4], 
                        new int[4], 
                        new int[4],   }, 
                    new int[][] { 
                        new int[4], 
                        new int[4], 
                        new int[4], 
                        new int[4],   } , 
                    new int[][] { 
                        new int[4], 
                        new int[4], 
                        new int[4], 
                        new int[4],   } 
                };


            string globitrfold = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            globitrfold = Path.Combine(globitrfold, "FenteRo");
            globitrfold = Path.Combine(globitrfold, "ExternData");
            globitrfold = Path.Combine(globitrfold, "ExternContributor");
            globitrfold = Path.Combine(globitrfold, "KnightJumpPrimary_AnaliticRange.txt");


            Collection<Hypercube<Numeric<int>, int>> hyps = ReadFile(globitrfold, ref freemodel);
            fentero = new Collection<Hypercube<Numeric<int>, int>>();
            Hypercube<Numeric<int>, int> tst1 = hyps[2];
            Hypercube<Numeric<int>, int> tst2 = hyps[5];
            // A cube minus itself, used as the divisor in the two zero divisions below.
            Hypercube<Numeric<int>, int> zero = (tst1 - tst1);
            tst1.kopstring = tst1.kopstring.Substring(tst1.kopstring.IndexOf("KTP"), 6);
            tst2.kopstring = tst2.kopstring.Substring(tst2.kopstring.IndexOf("KTP"), 6);
            zero.kopstring = "nul";
            // fentero[0] = tst1*tst2, [1] = [0]+tst2, [2] = tst2+[0].
            fentero.Add(tst1 * tst2);
            fentero.Add(fentero[0] + tst2);
            fentero.Add(tst2 + fentero[0]);
            // [3] = [2]−[0]; then [4] = [2]−tst2, since Count − 2 is 2 at that point.
            fentero.Add(fentero[fentero.Count - 1] - fentero[0]);
            fentero.Add(fentero[fentero.Count - 2] - tst2);
            // [5] = [0]−tst2 and [6] = tst2−[0]; then [7] = [6]+[0] and [8] = [6]+tst2.
            fentero.Add(fentero[0] - tst2);
            fentero.Add(tst2 - fentero[0]);
            fentero.Add(fentero[fentero.Count - 1] + fentero[0]);
            fentero.Add(fentero[fentero.Count - 2] + tst2);
            // [9] = [8]+[4], since Count is 9; then [10] = [9]/2, labelled with [9]'s label plus
            // "/2".
            fentero.Add(fentero[fentero.Count - 1] + fentero[fentero.Count - 5]);
            fentero.Add(fentero[fentero.Count - 1] / 2);
            fentero[fentero.Count - 1].kopstring = fentero[fentero.Count - 2].kopstring + "/2";
            // [11] = [9]−[5]; then [12] = [10]/zero and [13] = [11]/zero.
            fentero.Add(fentero[fentero.Count - 2] - fentero[fentero.Count - 6]);
            fentero.Add(fentero[fentero.Count - 2] / zero);
            fentero.Add(fentero[fentero.Count - 2] / zero);
            // [14] = [0]/tst2 and [15] = tst1/[0], followed by the two source cubes themselves as
            // [16] and [17].
            fentero.Add(fentero[0] / tst2);
            fentero.Add(tst1 / fentero[0]);
            fentero.Add(tst1);
            fentero.Add(tst2);

        }
    }
}
