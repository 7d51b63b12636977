/*
 * Searches the 4×4×4 grid, where cell (a, b, c) is numbered 16a + 4b + c, for chains of
 * three-dimensional knight moves. Chains that meet line-sum rules become Hypercube objects in the
 * shared fentero list, each labelled through kopstring. KnightJumpDigits builds the sorted move
 * table and passes it to pathCubes, a resumable backtracking walk that keeps cubes whose full
 * lines sum to 126: the total 2016 of 0..63 split over the 16 parallel lines of one direction.
 * _pathCubes, test_start and tryKnightLine are other searches over such a table, while
 * ___KnightJumpDigits grows KnightJumptour objects instead. testcombiner merges keyed lines from
 * text files in an output folder.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace TelroTro
{
    public partial class HypercubeTabpage : TabPage
    {
        /// <summary>
        /// Grows tours from a single seed in three rounds. Each round tries all 24 moves on every
        /// non-null tour and keeps a new tour for each move that the tour's test accepts. Only the
        /// tours from the last round become cubes, because each round replaces the frontier.
        /// </summary>
        private void ___KnightJumpDigits()
        {
            // The 24 three-dimensional knight moves: every ordering of a 0, a ±1 and a ±2, grouped
            // by sign pattern.
            Collection<int[]> vectors = new Collection<int[]>();
            vectors.Add(new int[] { 0, 1, 2 }); 
            vectors.Add(new int[] { 0, 2, 1 }); 
            vectors.Add(new int[] { 1, 0, 2 }); 
            vectors.Add(new int[] { 1, 2, 0 }); 
            vectors.Add(new int[] { 2, 0, 1 }); 
            vectors.Add(new int[] { 2, 1, 0 }); 
            vectors.Add(new int[] { 0, 1, -2 }); 
            vectors.Add(new int[] { 0, -2, 1 }); 
            vectors.Add(new int[] { 1, 0, -2 }); 
            vectors.Add(new int[] { 1, -2, 0 }); 
            vectors.Add(new int[] { -2, 0, 1 }); 
            vectors.Add(new int[] { -2, 1, 0 }); 
            vectors.Add(new int[] { 0, -1, 2 }); 
            vectors.Add(new int[] { 0, 2, -1 }); 
            vectors.Add(new int[] { -1, 0, 2 }); 
            vectors.Add(new int[] { -1, 2, 0 }); 
            vectors.Add(new int[] { 2, 0, -1 }); 
            vectors.Add(new int[] { 2, -1, 0 }); 
            vectors.Add(new int[] { 0, -1, -2 }); 
            vectors.Add(new int[] { 0, -2, -1 }); 
            vectors.Add(new int[] { -1, 0, -2 }); 
            vectors.Add(new int[] { -1, -2, 0 }); 
            vectors.Add(new int[] { -2, 0, -1 }); 
            vectors.Add(new int[] { -2, -1, 0 });
            Collection<KnightJumptour> starters;
            // The seed is a tour built from KnightJumptour(3, 4) and then extended by the first
            // move, {0, 1, 2}.
            starters = new Collection<KnightJumptour> { new KnightJumptour(new KnightJumptour(3, 4), vectors[0]) };
            // Clears earlier results before the new cubes are appended.
            fentero = new Collection<Hypercube<Numeric<int>, int>>();
            for(int st = 0; st < 3; ++st)
            {
                Collection<KnightJumptour> newcombo = new Collection<KnightJumptour>();
                foreach(KnightJumptour knjt in starters)
                {
                    if(knjt == null) continue;
                    foreach(int[] vec in vectors)
                        if(knjt.test(knjt, vec)) newcombo.Add(new KnightJumptour(knjt, vec));
                }
                // A tour that accepts no move adds nothing to newcombo, so it is dropped from all
                // later rounds.
                starters = newcombo;
            }
            if(starters != null)
                foreach(KnightJumptour knjt in starters)
                    if(knjt != null)
                    {
                        fentero.Add(new Hypercube<Numeric<int>, int>(knjt.ToCube()));
                        // The list position is appended as two digits, so the eighth cube gets 07.
                        fentero[fentero.Count - 1].kopstring += (fentero.Count - 1).ToString("D2");
                    }
        }

        /// <summary>
        /// Builds data, the move table for all 64 cells, then clears fentero and lnxt and runs
        /// pathCubes on the table.
        /// </summary>
        private void KnightJumpDigits()
        {
            #region Jump vectors
            Collection<int[]> vectors = new Collection<int[]>();
            vectors.Add(new int[] { 0, 1, 2 }); 
            vectors.Add(new int[] { 0, 2, 1 }); 
            vectors.Add(new int[] { 1, 0, 2 }); 
            vectors.Add(new int[] { 1, 2, 0 }); 
            vectors.Add(new int[] { 2, 0, 1 }); 
            vectors.Add(new int[] { 2, 1, 0 }); 
            vectors.Add(new int[] { 0, 1, -2 }); 
            vectors.Add(new int[] { 0, -2, 1 }); 
            vectors.Add(new int[] { 1, 0, -2 }); 
            vectors.Add(new int[] { 1, -2, 0 }); 
            vectors.Add(new int[] { -2, 0, 1 }); 
            vectors.Add(new int[] { -2, 1, 0 }); 
            vectors.Add(new int[] { 0, -1, 2 }); 
            vectors.Add(new int[] { 0, 2, -1 }); 
            vectors.Add(new int[] { -1, 0, 2 }); 
            vectors.Add(new int[] { -1, 2, 0 }); 
            vectors.Add(new int[] { 2, 0, -1 }); 
            vectors.Add(new int[] { 2, -1, 0 }); 
            vectors.Add(new int[] { 0, -1, -2 }); 
            vectors.Add(new int[] { 0, -2, -1 }); 
            vectors.Add(new int[] { -1, 0, -2 }); 
            vectors.Add(new int[] { -1, -2, 0 }); 
            vectors.Add(new int[] { -2, 0, -1 }); 
            vectors.Add(new int[] { -2, -1, 0 });
            #endregion
            #region Init
            // data[index] lists the cell indices reachable by one knight move, kept in ascending
            // order so that a choice number in pathCubes keeps pointing at the same neighbour.
            Collection<int>[] data = new Collection<int>[64];
            int[] cell = new int[] { 0, 0, 0 };
            int[] vector = new int[3];
            int index;
            bool legal;
            for(cell[0] = 0; cell[0] < 4; cell[0]++)
            {
                for(cell[1] = 0; cell[1] < 4; cell[1]++)
                {
                    for(cell[2] = 0; cell[2] < 4; cell[2]++)
                    {
                        // Example: cell (1, 2, 3) gets index 16 + 8 + 3 = 27.
                        index = 16 * cell[0] + 4 * cell[1] + cell[2];
                        data[index] = new Collection<int>();
                        foreach(int[] vect in vectors)
                        {
                            legal = true;
                            for(int i = 0; i < 3; i++)
                            {
                                // A move is kept only if every target coordinate stays within
                                // 0..3. vector is shared across moves, so it is read only after
                                // all three coordinates are checked.
                                vector[i] = cell[i] + vect[i];
                                if(vector[i] < 0 || vector[i] > 3) legal = false;
                            }
                            if(legal)
                            {
                                // Cell 0 keeps only the first legal move found. From (0, 0, 0) the
                                // move {0, 1, 2} reaches (0, 1, 2), so data[0] is just {6} and
                                // every walk leaving cell 0 goes to 6. All other cells keep every
                                // legal move.
                                if(index > 0 || data[index].Count == 0)
                                {
                                    int nxtindex = vector[0] * 16 + vector[1] * 4 + vector[2];
                                    // Linear insertion: k stops at the first entry that is not
                                    // below nxtindex, so inserting there keeps the list sorted,
                                    // and an index larger than all entries is added at the end.
                                    // Distinct moves from one cell reach distinct cells, so no
                                    // index is listed twice.
                                    int k = -1;
                                    while(++k < data[index].Count && nxtindex > data[index][k]) ;
                                    if(k < data[index].Count) data[index].Insert(k, nxtindex);
                                    else data[index].Add(nxtindex);
                                }
                            }
                        }
                    }
                }
            }
 #endregion
            // Reset before pathCubes appends, which discards the results of an earlier run.
            fentero = new Collection<Hypercube<Numeric<int>, int>>();
            lnxt = new Collection<Collection<int>>();
            pathCubes(data);
        }

        /// <summary>
        /// Depth-first walk with a resumable position. identified holds the visited cells in order,
        /// path[cell] says which entry of data[cell] is taken from that cell, and element is the
        /// cell about to be visited. Each step appends element and checks the lines through it,
        /// then either moves on or backtracks by advancing the choice at the last kept cell. The
        /// loop stops when iterationStop is set, 2000 cubes are stored, all 64 cells are visited,
        /// or element is already on the path.
        /// </summary>
        private void pathCubes(Collection<int>[] data)
        {
            #region Init
            int[][][] cube = new int[4][][];
            for(int i = 0; i < 4; i++)
            {
                cube[i] = new int[4][];
                for(int j = 0; j < 4; j++)
                {
                    cube[i][j] = new int[4];
                }
            }
            int element;
            int hypercount = 0;
            Collection<int> identified = new Collection<int>();
            int[] path = new int[data.Length];
            char[] sep = new char[] { ' ' };
            // Resumes from a saved state: winstr seeds identified with an already-visited prefix,
            // and pthstr gives one choice index per cell. Both use the two-digit, space-separated
            // form that the stored labels are written in.
            string winstr = "00 06 08 01 07 09 15 23 17 24 22 14 28 61 37 44 52 50 42 35 59 31 45 53 60 58 51 43 34 16 49 41 32 04 02 26 54 21 27 63 39 03 ";
            string pthstr = "00 00 04 00 00 00 01 01 00 03 00 00 00 00 04 02 06 03 00 00 00 03 01 02 03 00 08 09 07 00 00 05 01 00 03 07 00 08 00 00 00 06 07 05 06 08 00 00 00 04 04 03 05 08 01 00 00 00 07 02 05 03 00 02 ";
            // Trim removes the trailing space, so Split yields no empty entry, which Int32.Parse
            // would reject.
            string[] winstrs = winstr.Trim().Split(sep);
            foreach(string winstrIndex in winstrs) identified.Add(Int32.Parse(winstrIndex));
            string[] pthstrs = pthstr.Trim().Split(sep);
            for(int i = 0; i < pthstrs.Length; i++) path[i] = Int32.Parse(pthstrs[i]);
            // The cell to try first after the seeded prefix.
            element = 12;
            #endregion
            #region Path iterator
            while(!iterationStop
                && fentero.Count < 2000
                && identified.Count < 64
                && identified.IndexOf(element) < 0
                )
            {
                #region Mark Current iterate element
                identified.Add(element);
                #endregion
                if(identified.Count > 47)
                {
                    #region Capture if 44 is resolved
                    // Cells that are not on the path stay -1, so the line sums below can tell them
                    // apart from the number 0.
                    for(int i = 0; i < 4; i++)
                        for(int j = 0; j < 4; j++)
                            for(int k = 0; k < 4; k++)
                                cube[i][j][k] = -1;
                    bool complete; int total;
                    complete = true;
                    total = 0;
                    // Cells 0..3 form the line where a = b = 0, and total collects their positions
                    // on the path.
                    for(int i = 0; i < 4; i++)
                    {
                        if(identified.IndexOf(i) == -1) complete = false;
                        else total += identified.IndexOf(i);
                    }
                    // The numbering is rotated so that this line sums to 126. If the positions sum
                    // to 110, the shift is (126 - 110) / 4 = 4, and each position p becomes p + 4.
                    // The shift must be a whole number, hence the % 4 test.
                    if(complete && total <= 126 && (126 - total) % 4 == 0)
                    {
                        total = (126 - total) / 4;
                        foreach(var i in identified)
                        {
                            int[] idx = new int[] { i / 16, (i / 4) % 4, i % 4 };
                            // Values wrap modulo 64 so that the rotated numbers stay within 0..63.
                            cube[idx[0]][idx[1]][idx[2]] = total++ % 64;
                        }
                        // x, y and z sum the numbers on the lines running along c, b and a,
                        // indexed by the two fixed coordinates. xn, yn and zn count how many cells
                        // of each line are filled.
                        int[] x = new int[16];
                        int[] y = new int[16];
                        int[] z = new int[16];
                        int[] xn = new int[16];
                        int[] yn = new int[16];
                        int[] zn = new int[16];

                        for(int i = 0; i < 4; i++)
                            for(int j = 0; j < 4; j++)
                                for(int k = 0; k < 4; k++)
                                    if(cube[i][j][k] != -1)
                                    {
                                        x[4 * i + j] += cube[i][j][k];
                                        y[4 * i + k] += cube[i][j][k];
                                        z[4 * j + k] += cube[i][j][k];
                                        xn[4 * i + j]++;
                                        yn[4 * i + k]++;
                                        zn[4 * j + k]++;
                                    }

                        // A full line must total 126. A line with one gap needs at least 63,
                        // because the missing number can be at most 63.
                        complete = true;
                        for(int i = 0; i < 16; i++)
                            if((xn[i] == 3 && x[i] < 63) ||
                                (xn[i] == 4 && x[i] != 126) ||
                                (yn[i] == 3 && y[i] < 63) ||
                                (yn[i] == 4 && y[i] != 126) ||
                                (zn[i] == 3 && z[i] < 63) ||
                                (zn[i] == 4 && z[i] != 126)
                            ) complete = false;

                        if(complete)
                        {
                            fentero.Add(new Hypercube<Numeric<int>, int>(cube));
                            // The label records the path length and the visited cells in order.
                            // After a carriage return it lists every cell's choice index.
                            string confirm = identified.Count.ToString() + " : ";
                            foreach(var i in identified) confirm += i.ToString("D2") + " ";
                            confirm += "\r";
                            foreach(var i in path) confirm += i.ToString("D2") + " ";
                            fentero[fentero.Count - 1].kopstring = confirm;
                        }
                    }
                    #endregion
                }
                #region Complete the path
                // Tentatively steps to the neighbour that path[element] selects. prevelement was
                // just appended and was not on the path before, so index equals identified.Count -
                // 1 and success starts true.
                int prevelement = element;
                element = data[element][path[element]];
                int index = identified.IndexOf(prevelement);
                bool success = (index < 0 || index == identified.Count - 1);
                if(success && identified.Count > 0)
                {
                    int last = identified[identified.Count - 1];
                    // ctr holds the coordinates of the newest cell. bse and dir give the first
                    // cell and the step of the three lines through it: along c (step 1), along b
                    // (step 4) and along a (step 16). For cell 27 = (1, 2, 3) these lines start at
                    // 24, 19 and 11.
                    int[] ctr = new int[] { last / 16, (last / 4) % 4, last % 4 };
                    int[] bse = new int[] { 16 * ctr[0] + 4 * ctr[1], 16 * ctr[0] + ctr[2], 4 * ctr[1] + ctr[2] };
                    int[] dir = new int[] { 1, 4, 16 };
                    string totalstring = null;
                    for(int indx = 0; indx < 3; indx++)
                        if(success)
                        {
                            int count = 0;
                            for(int j = 0; j < 4; j++) count += ((identified.IndexOf(bse[indx] + j * dir[indx])) < 0 ? 0 : 1);
                            // Only lines with at least three cells on the path are tested. total
                            // adds each cell's position shifted by hypercount, modulo 64.
                            if(count == 3 || count == 4)
                            {
                                int total = 0;
                                for(int j = 0; j < 4; j++) total += (identified.IndexOf(bse[indx] + j * dir[indx]) + hypercount) % 64;
                                totalstring += "\r" + indx.ToString();
                                totalstring += ":\r";
                                for(int j = 0; j < 4; j++) totalstring += (bse[indx] + j * dir[indx]).ToString() + " ";
                                totalstring += "\r";
                                for(int j = 0; j < 4; j++) totalstring += identified.IndexOf(bse[indx] + j * dir[indx]).ToString() + " ";
                                totalstring += "\r" + total.ToString();
                                // The line of cells 0..3 sets hypercount the same way as the
                                // whole-cube check: once all four cells are present, (126 - total)
                                // / 4 must be a whole number or the step fails. Any other line
                                // fails when it is full and not 126, or when its three cells sum
                                // to less than 43.
                                if(count == 4 && total <= 126 && ctr[0] == 0 && ctr[1] == 0 && dir[indx] == 1)
                                {
                                    if((126 - total) % 4 == 0)
                                    {
                                        hypercount = (126 - total) / 4;
                                        totalstring += "\r?? " + hypercount.ToString() + "\r";
                                    }
                                    else success = false;
                                }
                                else if(
                                    ((count == 3 && total < 43) || (count == 4 && total != 126))) success = false;
                            }
                        }
                }
                #endregion
                #region Terminate path
                // On failure the new cell is dropped and its choice counter reset, so the next
                // attempt is made from the cell before it.
                if(!success)
                {
                    path[prevelement] = 0;
                    identified.RemoveAt(identified.Count - 1);
                    if(identified.Count > 0) prevelement = identified[identified.Count - 1];
                }
                // Advances the choice at the last kept cell until it names a cell that is not on
                // the path. A cell whose choices run out is reset to 0 and popped, which
                // backtracks one step further. Example: if data[27] has three entries and path[27]
                // is 2, the increment gives 3, which is past the end, so 27 is reset and popped.
                while(!success || identified.IndexOf(element) >= 0)
                {
                    success = true;
                    while((++path[prevelement]) >= data[prevelement].Count)
                    {
                        path[prevelement] = 0;
                        identified.RemoveAt(identified.Count - 1);
                        if(identified.Count > 0) prevelement = identified[identified.Count - 1];
                    }
                    if(path[prevelement] < data[prevelement].Count) element = data[prevelement][path[prevelement]];
                }
                #endregion
            }
            #endregion
        }
        /// <summary>
        /// A different walk in which path holds one choice counter per step number rather than per
        /// cell. The cell reached at step s receives the number s + 1 in cube, and cell 0 keeps the
        /// default 0.
        /// </summary>
        private void _pathCubes(Collection<int>[] data)
        {
            int[][][] cube = new int[4][][];
            for(int i = 0; i < 4; i++)
            {
                cube[i] = new int[4][];
                for(int j = 0; j < 4; j++)
                {
                    cube[i][j] = new int[4];
                }
            }
            int[] path = new int[data.Length];
            bool[] identified = new bool[data.Length];
            // success is never cleared inside the walk, so every finished pass stores its cube,
            // and passes stop once fentero holds one.
            while(fentero.Count < 1)
            {
                #region Reset identified
                for(int i = 0; i < identified.Length; i++)
                    identified[i] = false;
                #endregion
                identified[0] = false;
                bool success = true;
                int cubeid = -1;
                int idx = 0;
                // A pass walks from cell 0 until 64 steps are made or it reaches a cell that is
                // already marked.
                while(++cubeid < 64 && success && !identified[idx])
                {
                    identified[idx] = true;
                    while((path[cubeid] < data[idx].Count) && identified[data[idx][path[cubeid]]]) path[cubeid]++;
                    // When no unmarked target remains, the counters are advanced with a carry into
                    // earlier steps. The walk then continues from the cell that the surviving
                    // counter selects.
                    if(path[cubeid] >= data[idx].Count)
                    {
                        while(cubeid >= 0 && ++path[cubeid] >= data[idx].Count) path[cubeid--] = 0;
                        idx = data[idx][path[cubeid--]];
                        continue;
                    }
                    idx = data[idx][path[cubeid]];
                    int[] cb = new int[] { idx / 16, (idx / 4) % 4, idx % 4 };
                    cube[cb[0]][cb[1]][cb[2]] = cubeid + 1;
                }
                if(success)
                {
                    fentero.Add(new Hypercube<Numeric<int>, int>(cube));
                    string s = "";
                    foreach(int i in path) s += i.ToString("D2") + " ";
                    fentero[fentero.Count - 1].kopstring = s;
                }

                // Between passes, path is advanced like an odometer: the last counter is
                // incremented, and when it reaches data[pos].Count it is reset to 0 and the carry
                // moves to the previous position.
                int pos = path.Length - 1;
                while(pos >= 0 && ++path[pos] >= data[pos].Count) path[pos--] = 0;
            }
        }

        /// <summary>
        /// Merges lines from the .txt files in an iteration output folder under the user's
        /// documents folder into one output file. Only lines that share the first file's key are
        /// copied, and the output path is kept in iterfile. It sets restart, needs at least one
        /// .txt file because files[0] is read, and returns false.
        /// </summary>
        private bool testcombiner(Collection<int>[] data, int idx)
        {
            //init
            restart = true;
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            folder = System.IO.Path.Combine(folder, "FenteRo");
            folder = System.IO.Path.Combine(folder, System.IO.Path.Combine("Outputdir", "iteration"));
            string[] files = System.IO.Directory.GetFiles(folder, "*.txt");
            //overwrite
            iterfile = System.IO.Path.Combine(folder, "KnightJumps 0-35 at 032 .txt");
            // StreamWriter replaces any existing file with this name.
            using(System.IO.StreamWriter wr = new System.IO.StreamWriter(iterfile))
            {
                string str0 = null, str = null;
                using(System.IO.StreamReader sr = new System.IO.StreamReader(files[0]))
                {
                    str = sr.ReadLine();
                    // The prefix up to and including the first "44" in the first line of the first
                    // file is the key; lines in every file that share this prefix are copied
                    // without it.
                    str0 = str.Substring(0, str.IndexOf("44") + 2).Trim();
                    string str1 = str.Substring(str.IndexOf("44") + 2).Trim();
                }
                // The key is written once, as the header line.
                wr.WriteLine(str0);
                foreach(string s in files)
                {
                    System.IO.StreamReader sr = new System.IO.StreamReader(s);
                    try
                    {
                        // For a line "07 12 44 05 31", the compared prefix is "07 12 44" and "05
                        // 31" is written. In a line without "44", IndexOf returns -1, so only its
                        // first character is compared.
                        while((str = sr.ReadLine()) != null)
                            if(str0 == str.Substring(0, str.IndexOf("44") + 2).Trim())
                                wr.WriteLine(str.Substring(str.IndexOf("44") + 2).Trim());
                    }
                    finally
                    {
                        // The reader is disposed even if a read or a Substring call throws, as
                        // Substring does on an empty line.
                        if(sr != null) sr.Dispose();
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Gathers paths of pathlen = 16 cells from cell 0 into lnxt through the recursive
        /// overload. Each path in lnxt becomes a cube in which every cell holds its position on the
        /// path, and cells off the path keep 0, like the start cell. lnxt is not cleared here, so
        /// paths from earlier calls are converted too. Each cube is labelled with its two-digit
        /// list position.
        /// </summary>
        bool test_start(Collection<int>[] data, int idx)
        {
            bool[] occupied = new bool[64];
            Collection<int> nxt = new Collection<int>();
            pathlen = 16; //continuous paths of:
            test_start(occupied, data, 0, nxt);
            foreach(Collection<int> pth in lnxt)
            {
                bool[] occupd = new bool[64];
                int[][][] testcube = new int[4][][];
                for(int c1 = 0; c1 < 4; c1++)
                {
                    testcube[c1] = new int[4][];
                    for(int c2 = 0; c2 < 4; c2++)
                    {
                        testcube[c1][c2] = new int[4];
                    }
                }
                for(int i = 0; i < pth.Count; i++)
                {
                    int[] testvector = new int[] { pth[i] / 16, (pth[i] / 4) % 4, pth[i] % 4 };
                    testcube[testvector[0]][testvector[1]][testvector[2]] = i;
                    occupd[pth[i]] = true;
                }

                fentero.Add(new Hypercube<Numeric<int>, int>(testcube));
                fentero[fentero.Count - 1].kopstring = (fentero.Count - 1).ToString("D2");
            }
            return false;
        }
        /// <summary>
        /// Depth-first extension of nxt from cell idx, with occupied marking the cells already on
        /// it; an empty nxt is first seeded with cell 0. Each free neighbour is pushed, and
        /// recursion stops once the path would exceed pathlen. On return, a path of exactly pathlen
        /// cells that testKnightLine accepts is stored before the cell is popped and unmarked.
        /// </summary>
        bool test_start(bool[] occupied, Collection<int>[] data, int idx, Collection<int> nxt)
        {
            if(nxt.Count == 0)
            {
                nxt.Add(0);
                occupied[0] = true;
            }
            foreach(int i in data[idx])
                if(!occupied[i])
                {
                    nxt.Add(i);
                    occupied[i] = true;
                    if(nxt.Count > pathlen || !test_start(occupied, data, i, nxt))
                    {
                        if(lnxt.Count < 10000 && nxt.Count == pathlen && testKnightLine(occupied, nxt))
                        {
                            // A copy is needed because nxt keeps changing as the search continues.
                            Collection<int> newnxt = new Collection<int>();
                            foreach(int n in nxt) newnxt.Add(n);
                            lnxt.Add(newnxt);
                        }
                        occupied[i] = false;
                        nxt.RemoveAt(nxt.Count - 1);
                    }
                    else return true;
                }
            // Until 10000 paths are stored this returns false, so every branch is explored. After
            // that, a call holding exactly pathlen cells returns true, and each caller takes the
            // else branch and returns true at once. The whole search then unwinds without popping
            // or unmarking.
            return lnxt.Count >= 10000 ? nxt.Count == pathlen : false;
        }
        /// <summary>
        /// Numbers the path cells 0..n-1 in a cube and lets the overload fill in the lines that run
        /// along b (strides {16, 1, 4}). If that succeeds, it shows the four layers a = 0..3 in a
        /// message box as 4×4 grids of two-digit numbers, with rows ending in a carriage return and
        /// a blank line between layers.
        /// </summary>
        bool tryKnightLine(bool[] occupd, Collection<int> nxt)
        {
            // Works on a copy, so the caller's occupancy marks stay unchanged.
            bool[] occupdorg = (bool[])occupd.Clone();

            int[][] vector = new int[][] { 
                new int[] { 16, 4, 1 },
                new int[] { 16, 1, 4 },
                new int[] { 1, 4, 16 }, };
            int[][][] testcube = new int[4][][];

            for(int c1 = 0; c1 < 4; c1++)
            {
                testcube[c1] = new int[4][];
                for(int c2 = 0; c2 < 4; c2++)
                {
                    testcube[c1][c2] = new int[4];
                }
            }
            int[] vecof;
            for(int i = 0; i < nxt.Count; i++)
            {
                vecof = new int[] { nxt[i] / 16, (nxt[i] / 4) % 4, nxt[i] % 4 };
                testcube[vecof[0]][vecof[1]][vecof[2]] = i;
            }
            Collection<int> used = new Collection<int>();
            // used starts as the numbers 0..n-1 already taken by the path, so new numbers avoid
            // them.
            for(int j = 0; j < nxt.Count; j++) used.Add(j);
            if(!tryKnightLine(occupdorg, nxt, vector[1], used, ref testcube))
                return false;
            String str = ""; 
            for(int i2 = 0; i2 < 4; i2++)
                for(int j2 = 0; j2 < 4; j2++)
                    str += testcube[0][i2][j2].ToString("D2") + (j2 < 3 ? " " : "\r");
            str += "\r";
            for(int i1 = 0; i1 < 4; i1++)
                for(int j1 = 0; j1 < 4; j1++)
                    str += testcube[1][i1][j1].ToString("D2") + (j1 < 3 ? " " : "\r");
            str += "\r";
            for(int j = 0; j < 4; j++)
                for(int k = 0; k < 4; k++)
                    str += testcube[2][j][k].ToString("D2") + (k < 3 ? " " : "\r");
            str += "\r";
            for(int k = 0; k < 4; k++)
                for(int i0 = 0; i0 < 4; i0++)
                    str += testcube[3][k][i0].ToString("D2") + (i0 < 3 ? " " : "\r");
            MessageBox.Show(str);
            return true;
        }
        /// <summary>
        /// Works through the 16 lines chosen by vec, where i and j are fixed and l = 0..3 steps by
        /// vec[2]. For each line it counts the filled cells, sums their positions in nxt, and
        /// completes the line toward 126. Two gaps get a pair of unused numbers, one gap gets the
        /// exact remainder, and a full line must already total 126. Cells filled here count as
        /// occupied for later lines. Marks reach occupd only on success, and numbers written into
        /// cube before a failure remain.
        /// </summary>
        bool tryKnightLine(bool[] occupd, Collection<int> nxt, int[] vec, Collection<int> used, ref int[][][] cube)
        {
            bool[] occupdorg = (bool[])occupd.Clone();
            bool success = true;
            int[] unusedvec;
            for(int i = 0; i < 4; i++)
                for(int j = 0; j < 4; j++)
                {
                    int total = 0, count = 0;
                    // unusedvec records the l of the first two empty cells in the line.
                    unusedvec = new int[] { -1, -1 };
                    for(int l = 0; l < 4; l++)
                    {
                        if(occupdorg[vec[0] * i + vec[1] * j + vec[2] * l])
                        {
                            total += nxt.IndexOf(vec[0] * i + vec[1] * j + vec[2] * l);
                            count++;
                        }
                        else
                        {
                            if(unusedvec[0] == -1) unusedvec[0] = l;
                            else unusedvec[1] = l;
                        }
                    }
                    // Example: with total 43 and 16 path cells, the first pair is 16 and 126 - 43
                    // - 16 = 67. Because 67 > 63, the first number rises until the pair is 20 and
                    // 63, provided neither is in used. If the first number passes 63, the whole
                    // fill fails.
                    if(count == 2)
                    {
                        int nx = vec[0] * i + vec[1] * j + vec[2] * unusedvec[0];
                        int[] cubenx = new int[] { nx / 16, (nx / 4) % 4, nx % 4 };

                        int ny = vec[0] * i + vec[1] * j + vec[2] * unusedvec[1];
                        int[] cubeny = new int[] { ny / 16, (ny / 4) % 4, ny % 4 };

                        cube[cubenx[0]][cubenx[1]][cubenx[2]] = nxt.Count;
                        while((cube[cubeny[0]][cubeny[1]][cubeny[2]]
                                = 126 - total - cube[cubenx[0]][cubenx[1]][cubenx[2]]) > 63 ||
                            used.IndexOf(cube[cubenx[0]][cubenx[1]][cubenx[2]]) >= 0 ||
                            used.IndexOf(cube[cubeny[0]][cubeny[1]][cubeny[2]]) >= 0)
                        {
                            cube[cubenx[0]][cubenx[1]][cubenx[2]]++;
                            if(cube[cubenx[0]][cubenx[1]][cubenx[2]] > 63)
                                return false;
                        }
                        used.Add(cube[cubenx[0]][cubenx[1]][cubenx[2]]);
                        used.Add(cube[cubeny[0]][cubeny[1]][cubeny[2]]);
                        occupdorg[vec[0] * i + vec[1] * j + vec[2] * unusedvec[0]] = true;
                        occupdorg[vec[0] * i + vec[1] * j + vec[2] * unusedvec[1]] = true;
                    }
                    else if(count == 3)
                    {
                        int nxtlast = vec[0] * i + vec[1] * j + vec[2] * unusedvec[0];
                        int[] cubelast = new int[] { nxtlast / 16, (nxtlast / 4) % 4, nxtlast % 4 };

                        // The single gap takes 126 - total, which is 26 when the three cells sum
                        // to 100. That number must lie within 0..63 and not be in used.
                        cube[cubelast[0]][cubelast[1]][cubelast[2]] = 126 - total;
                        occupdorg[vec[0] * i + vec[1] * j + vec[2] * unusedvec[0]] = true;
                        if(success) success &= cube[cubelast[0]][cubelast[1]][cubelast[2]] >= 0 && cube[cubelast[0]][cubelast[1]][cubelast[2]] < 64 
                            && used.IndexOf(cube[cubelast[0]][cubelast[1]][cubelast[2]]) < 0;
                        if(success) used.Add(cube[cubelast[0]][cubelast[1]][cubelast[2]]);
                    }
                    else if(count == 4)
                    {
                        success &= total == 126;
                    }
                }
            if(success)
                for(int i = 0; i < occupd.Length; i++)
                    occupd[i] = occupdorg[i];
            return success;
        }
    }
}
