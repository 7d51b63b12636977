using System;
using System.Windows.Forms;
using System.Collections.ObjectModel;


namespace TelroTro
{
    public partial class HypercubeTabpage : TabPage
    {
        #region pairtrack

        /// <summary>
        /// construct a collection of double linked cell nodes
        /// and use it to track the progress of the solver
        /// store info for doing the doubling and in the case of
        /// the last tracker element handling the exit logic of the
        /// cube solver.
        /// also the seventh element has special logic to handle its 
        /// extremely limited cell settings
        /// 
        /// it handles two conditions a) single scan and b) dual scan
        /// the purpose of the single scan is to determine a path from
        /// an indedge to a midline.
        /// the purpose of the other is to determine a from midline to
        /// another one, and followed by two scans to build a path to
        /// close the distance between a solved set divided by midline that 
        /// have on each side a magic constant of 32 (its actually 33 but
        /// one element is excluded) 
        /// due to the limited mechanism in one axis of the cube, there is
        /// limited work to positions 0, 1, 14, 15, 16, 47, 48, 61, 62, and 63.
        /// </summary>
        #region pairtrack class

        private partial class pairtrack
        {
            /// <summary>
            /// single scan ctor
            /// the seventh element has special logic to determine
            /// having its range of 1 to 62 which has two exceptions -2 -3
            /// of successful scanning for paired elements.
            /// 
            /// its parameters are a node on the unsolved side of the midline
            /// with a destination at the indedge or beyond - the seventh wheel at the 
            /// beginning of the scan has an indedge value of -3
            /// </summary>
            /// <param name="cube"> the working copy of the cube</param>
            /// <param name="mn">the value of the unset cell position working towards pmn</param>
            /// <param name="pmn">the position in the cube of the unset cell moving towards mn</param>
            /// <param name="to">the value in base 10 on the other side of the cube to change the connection between the unset and solved sides</param>
            /// <param name="vl">its parent value - used to determine a successful scan from an unsuccessful one</param>
            public pairtrack(int[][][] cube, int mn, int pmn, int to, int vl)
            {

                // seventh wheel adjustments
                if (vl == -3)
                {
                    // The -3 marker resets the neighbour index and becomes -2, so connect runs
                    // below for this tracker as a single scan from the first neighbour.
                    indx = 0;
                    vl++;
                }
                // The tracker keeps its own copy of the position; the else branch below may move
                // _pmn to a neighbour while pmn keeps indexing data.
                this._mn = mn;
                this._pmn = pmn;
                // A single scan has no subsequent end, so both mx fields hold the unset marker.
                this._mx = cubinit;
                this._pmx = cubinit;
                this._vl = vl;

                // test for an unset cell condition 
                if (cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] == cubinit)
                {
                    // set the cell to its value
                    cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] = _mn;

                    // test if the cube is up to specifications 
                    if (check(_mn, cube))
                    {

                        // if during a single scan of the seventh element record its success 
                        // by reference to the next element to use to solve the parity
                        // resolution issue
                        if (vl == -2)
                        {
                            // connect advances indx by reference, so after a successful scan indx
                            // names the neighbour the pair was built on.
                            pair = connect(ref indx, cube, mn, pmn, to);
                        }
                    }

                    //unset the cell
                    cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] = cubinit;
                }

                // test if the cell is set and is our value - just in case it is 
                // caught by default
                else if (cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] == _mn)
                {

                    // check if the cube is up to specifications
                    if (check(_mn, cube))
                    {

                        // if during a single scan of the seventh element record its success 
                        // by reference to the next element to use to solve the parity
                        // resolution issue
                        if (vl == -2)
                        {
                            // Same as the unset branch, but the cell is already holding mn, so
                            // nothing is placed or cleared here.
                            pair = connect(ref indx, cube, mn, pmn, to);
                        }
                    }
                }

                // if the current position cell holds another value use the data of its position
                // to work out a cell that is unset and try again.
                else
                {
                    // The cell is taken by another value, so walk data[pmn] from indx to the first
                    // unset neighbour. If none is found, indx ends equal to Count and _pmn is left
                    // on the last neighbour tried.
                    _pmn = data[pmn][indx];
                    while (cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] != cubinit && ++indx < data[pmn].Count)
                    {
                        _pmn = data[pmn][indx];
                    }
                }
            }

            /// <summary>
            /// dual scan ctor. to use when the problem at hand is how to 
            /// link an unsolved set of cells to a solved set
            /// </summary>
            /// <param name="cube">the working copy of the cube</param>
            /// <param name="mn">the antecedent working value</param>
            /// <param name="mx">the subsequent working value</param>
            /// <param name="pmn">the antecedent cube position</param>
            /// <param name="pmx">the subsequent cube position</param>
            /// <param name="vl">the parent value used to track success or failure</param>
            public pairtrack(int[][][] cube, int mn, int mx, int pmn, int pmx, int vl)
            {
                _mn = mn;
                _pmn = pmn;
                _mx = mx;
                _pmx = pmx;
                _vl = vl;

                // check if the problem maps over empty cell calculations
                if (cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] == cubinit &&
                     cube[_pmx / 0x10][(_pmx / 0x4) % 0x4][_pmx % 0x4] == cubinit)
                {

                    // yes - set the cell values
                    cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] = _mn;
                    // Both cells are set before either check, because each check is made against
                    // the whole working cube.
                    cube[_pmx / 0x10][(_pmx / 0x4) % 0x4][_pmx % 0x4] = _mx;

                    // Both ends must pass; a pass on mn alone can still leave mx in an invalid
                    // place.
                    if (check(_mn, cube) && check(_mx, cube))
                    {
                        if (vl == -2)
                        {
                            // The pair is only built when vl is -2; for other vl values the
                            // constructor only tests and restores the cube.
                            pair = connect(cube, mn, mx, pmn, pmx);
                        }
                    }

                    // The cube is restored on every path, so a constructor call never leaves
                    // values behind.
                    cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] = cubinit;
                    cube[_pmx / 0x10][(_pmx / 0x4) % 0x4][_pmx % 0x4] = cubinit;

                }

                // check if the antecedent cell position has been solved
                else if (cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] == _mn &&
                    cube[_pmx / 0x10][(_pmx / 0x4) % 0x4][_pmx % 0x4] == cubinit)
                {

                    // set the subsequent cell position
                    cube[_pmx / 0x10][(_pmx / 0x4) % 0x4][_pmx % 0x4] = _mx;

                    // check our work against the permutations tables
                    if (check(_mn, cube) && check(_mx, cube))
                    {

                        // test for set up position for testing on the wall checker
                        if (vl == -2)
                        {

                            // get a reference to a top node that has a path to a subsequent node
                            pair = connect(cube, mn, mx, pmn, pmx);
                        }
                    }


                    // Only the subsequent cell is cleared; the antecedent was already solved
                    // before this call and must stay set.
                    cube[_pmx / 0x10][(_pmx / 0x4) % 0x4][_pmx % 0x4] = cubinit;
                }

                // check if the subsequent cell position has been solved
                else if (cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] == cubinit &&
                    cube[_pmx / 0x10][(_pmx / 0x4) % 0x4][_pmx % 0x4] == _mx)
                {

                    // set the antecedent cell position
                    cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] = _mn;

                    // check our work against the permutations table
                    if (check(_mn, cube) && check(_mx, cube))
                    {

                        // test for setup position of the wall checker
                        if (vl == -2)
                        {
                            pair = connect(cube, mn, mx, pmn, pmx);
                        }
                    }

                    // Only the antecedent cell is cleared, leaving the solved subsequent cell as
                    // it was.
                    cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] = cubinit;
                }
            }

            /// <summary>
            /// advance the tracker to its next cell setting
            /// </summary>
            /// <param name="cube">the working copy of the cube</param>
            /// <param name="to">the value the scan is working towards</param>
            /// <returns>true while there are settings left to try</returns>
            public bool Next(int[][][] cube, int to)
            {
                // With a child pair, advancing means advancing the child first and only moving it
                // to a new cell when it runs out.
                if (pair != null)
                {
                    if (!pair.Next(cube, to))
                    {
                        // locate the position of the pair's value
                        if (cube[pair._pmn / 0x10][(pair._pmn / 0x4) % 0x4][pair._pmn % 0x4] != pair._mn)
                        {
                            // The child's value is no longer where _pmn points, so search the
                            // neighbours for it. The decrement afterwards undoes the overshoot so
                            // the increment below lands on the next neighbour.
                            while (cube[pair._pmn / 0x10][(pair._pmn / 0x4) % 0x4][pair._pmn % 0x4] != pair._mn && ++indx < data[_pmn].Count)
                            {
                                pair._pmn = data[_pmn][indx];
                            }
                            indx--;
                        }

                        // move the pair on to the next unset cell
                        if (++indx < data[_pmn].Count)
                        {
                            // Clear the child's old cell before moving it, so the old value is not
                            // left in the cube.
                            cube[pair._pmn / 0x10][(pair._pmn / 0x4) % 0x4][pair._pmn % 0x4] = cubinit;
                            pair._pmn = data[_pmn][indx];
                            while (cube[pair._pmn / 0x10][(pair._pmn / 0x4) % 0x4][pair._pmn % 0x4] != cubinit && ++indx < data[_pmn].Count)
                            {
                                pair._pmn = data[_pmn][indx];
                            }

                            // Interior values 2 to 61 get a fresh single scan from the new cell.
                            // The -3 marker makes that scan restart its own index at 0.
                            if (pair._mn > 1 && pair._mn < 62)
                            {
                                pair = new pairtrack(cube, pair._mn, pair._pmn, to, -3);
                            }
                            else if (pair._mn > 0 && pair._mn < 63)
                            {
                                // Values 1 and 62 sit next to the fixed ends 0 and 63. They get a
                                // grandchild one step toward to, which is then moved to the first
                                // unset neighbour of the child's cell.
                                pair.pair = new pairtrack(cube, pair._mn + (to > _mn ? 1 : -1), pair._pmn, to, -3);
                                pair.indx = 0;
                                pair.pair._pmn = data[pair._pmn][pair.indx];
                                while (cube[pair.pair._pmn / 0x10][(pair.pair._pmn / 0x4) % 0x4][pair.pair._pmn % 0x4] != cubinit && ++pair.indx < data[pair._pmn].Count)
                                {
                                    pair.pair._pmn = data[pair._pmn][pair.indx];
                                }
                            }
                            else
                            {
                                // For 0 or 63 there is nothing to build, so the value is just
                                // written to the new cell.
                                cube[pair._pmn / 0x10][(pair._pmn / 0x4) % 0x4][pair._pmn % 0x4] = pair._mn;
                            }
                            // A new setting was found, so the caller keeps iterating.
                            return true;
                        }

                        // no more positions - release the pair
                        cube[pair._pmn / 0x10][(pair._pmn / 0x4) % 0x4][pair._pmn % 0x4] = cubinit;
                        // The child has no positions left; dropping it lets the caller step its
                        // own tracker on.
                        pair = null;
                        return false;
                    }
                }
                else
                {
                    // the end values have no alternatives
                    if (_mn == 0 || _mn == 63)
                    {
                        // 0 and 63 are fixed ends of the numbering, so they have no other cell to
                        // try.
                        return false;
                    }
                    // Try the next neighbour of the current cell, clearing the old one. The new
                    // cell is written without a check, so the caller must validate it.
                    if (++indx < data[_pmn].Count)
                    {
                        cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] = cubinit;
                        _pmn = data[_pmn][indx];
                        cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] = _mn;
                        return true;
                    }
                    // Out of neighbours: clear the last cell written so the cube is as it was
                    // before this tracker began.
                    cube[_pmn / 0x10][(_pmn / 0x4) % 0x4][_pmn % 0x4] = cubinit;
                    return false;
                }
                // The child is still advancing, so this tracker still has settings left.
                return true;
            }

            /// <summary>
            /// Run the pathfinder method with two values
            /// </summary>
            pairtrack connect(ref int idx, int[][][] cube, int mn, int pmn, int to)
            {
                // This stays null when mn already equals to, meaning there is no gap to fill.
                pairtrack pr = null;

                // The scan has reached its target, so no further node is needed.
                if (mn == to)
                {
                    return null;
                }

                // for the condition where the antecedent value is properly situated
                // to the subsequent value
                else if ((mn == to - 1) ||
                    (mn == to + 1))
                {

                    // initiate a scan 
                    pr = new pairtrack(cube, mn + (to > mn ? 1 : -1),
                        data[pmn][idx], to, -1);

                    // assign the unset cell position
                    pr._pmn = data[pmn][idx];

                    // return the result
                    return pr;

                }
                // for all other conditions scan through the unset cell positions
                // between the antecedent and the subsequent value
                else
                {

                    // initiate a scan
                    pr = new pairtrack(cube, mn + (to > mn ? 1 : -1),
                        data[pmn][idx], to, -2);

                    // do a paired set of iterations of the seventh 
                    // wheel.
                    while (pr.pair == null)
                    {
                        // increment using the indx
                        if (++idx >= data[pmn].Count)
                        {
                            // exit loop
                            break;
                        }

                        // Each failed try builds a new single scan on the next neighbour. The loop
                        // stops at the first tracker that gets a child, or when data[pmn] runs
                        // out.
                        pr = new pairtrack(cube, mn + (to > mn ? 1 : -1),
                            data[pmn][idx], to, -2);

                    }

                    // do a little clean up
                    if (pr != null && pr.pair != null)
                    {
                        // find an unset cell in the pair - of the parent pair
                        while (cube[pr.pair._pmn / 0x10][(pr.pair._pmn / 0x4) % 0x4][pr.pair._pmn % 0x4] != cubinit)
                        {
                            // do the lookup
                            if (++pr.indx >= data[pr._pmn].Count)
                            {
                                // break on fail
                                break;
                            }

                            // transfer the values to the parent pair
                            pr.pair._pmn = data[pr._pmn][pr.indx];
                        }
                    }
                    // This may return a tracker with no child when every neighbour failed; callers
                    // test pair for null to tell success.
                    return pr;
                }
            }

            /// <summary>
            /// Run the path finder method with four values
            /// </summary>
            pairtrack connect(int[][][] cube, int mn, int mx, int pmn, int pmx)
            {
                // This stays null when no layout fits, so a null pair tells the caller that the
                // two ends cannot be joined.
                pairtrack pr = null;

                // for the condition where the antecedent and subsequent values
                // are adjacent
                if (mx - mn == 1)
                {

                    // yes - one solution possible
                    if (data[pmn].IndexOf(pmx) >= 0)
                    {
                        // Adjacent values can only fit if pmx is a neighbour of pmn. Only the last
                        // match is kept.
                        pr = new pairtrack(cube, mn, mx, pmn, pmx, -1);
                    }
                }

                // one empty cell separates the pair
                else if (mx - mn == 2)
                {
                    // One gap value must sit in a cell that neighbours both ends. The loop keeps
                    // the last shared neighbour; vl carries r, so no child is built.
                    foreach (int r in data[pmn])
                    {
                        if (data[pmx].IndexOf(r) >= 0)
                        {
                            pr = new pairtrack(cube, mn, mx, pmn, pmx, r);
                        }
                    }
                }

                // all other conditions apply settings to the data to an inner loop for
                // the remaining pathfinder work
                else
                {
                    // Every pair of neighbours of the two ends is tried as a new dual scan that
                    // closes the gap by one from each side. Cost grows with the product of both
                    // neighbour counts.
                    foreach (int xy in data[pmn])
                    {
                        foreach (int xyz in data[pmx])
                        {
                            pairtrack pt = new pairtrack(cube, mn + 1, mx - 1,
                                xy, xyz, -2);

                            // Only a scan that found a child path replaces the result, so a later
                            // failure cannot overwrite an earlier success.
                            if (pt.pair != null)
                            {
                                pr = pt;
                            }
                        }
                    }
                }


                return pr;
            }
        }

        #endregion

        #endregion

        #region PathPair

        /// <summary>
        /// This collection - which comes in two flavours - can be built and used to apply
        /// settings to solve a midline of Rubix Cube. This is a fairly recent set
        /// of controls added for the third generation of solver programming.
        /// </summary>
        #region PathPair class

        private class PathPair
        {
            /// <summary>
            /// The candidate cell pairs, each vetted by check when the collection was built.
            /// </summary>
            private Collection<pair> pp;
            /// <summary>
            /// The value written at the lower end; for a two-ended set it is nou + 1.
            /// </summary>
            private int noup;
            /// <summary>
            /// The value written at the upper end; for a two-ended set it is nod - 1.
            /// </summary>
            private int nodn;
            /// <summary>
            /// The cursor into pp used by PathPaired, UnPathPaired and PathFill; it is kept between
            /// calls.
            /// </summary>
            private int index;

            #region pair internal - nested class

            /// <summary>
            /// One candidate placement: u and d are cell positions, and -1 marks an end that is not
            /// used.
            /// </summary>
            private class pair
            {
                public int u;
                public int d;
                public Collection<PathPair> pairs;

                public pair(int uu, int dd)
                {
                    u = uu;
                    d = dd;
                }

                /// <summary>
                /// Builds the next inner layer toward the middle. nou and nod were already moved
                /// inward one step, so the layer below fills nou + 1 and nod - 1.
                /// </summary>
                public void pairit(int nou, int nod, int[][][] cube)
                {
                    pairs = new Collection<PathPair>();

                    if (nou < nod)
                    {
                        // A -1 end fails this test too, so an open end never reaches data.
                        if (u < 64 && d < 64)
                        {
                            pairs.Add(new PathPair(cube, data[u], nou, data[d], nod));
                        }
                    }
                }
            }
            #endregion

            /// <summary>
            /// One-ended set: each unset cell in u is tested with nou and kept if it passes. noup
            /// (for a down set nodn too) is the next value out from it, one step up or down by
            /// direction.
            /// </summary>
            public PathPair(int[][][] cube, Collection<int> u, int nou, bool up)
            {
                // make the pair an up pair
                if (up)
                {
                    noup = nou + 1;
                    pp = new Collection<pair>();

                    // prime the pairs
                    foreach (int mup in u)
                    {
                        // test for unset cells
                        if (cube[mup / 0x10][(mup / 0x4) % 0x04][mup % 0x04] == cubinit)
                        {

                            // set the cube with value
                            cube[mup / 0x10][(mup / 0x4) % 0x04][mup % 0x04] = nou;

                            // check the cube checked
                            if (check(mup, cube))
                            {

                                // add the pair to the collection
                                pp.Add(new pair(mup, -1));
                            }

                            // unset the cell in the working copy
                            cube[mup / 0x10][(mup / 0x4) % 0x04][mup % 0x04] = cubinit;
                        }
                    }
                }
                else
                {
                    // A down set stores its cell in d with u as -1, so the fill routines write
                    // only the lower side, nodn, one below nou.
                    noup = nodn = nou - 1;
                    pp = new Collection<pair>();

                    // prime the pairs
                    foreach (int mup in u)
                    {
                        // test for unset cells
                        if (cube[mup / 0x10][(mup / 0x4) % 0x04][mup % 0x04] == cubinit)
                        {

                            // set the cube with its value
                            cube[mup / 0x10][(mup / 0x4) % 0x04][mup % 0x04] = nou;

                            if (check(mup, cube))
                            {
                                pp.Add(new pair(-1, mup));
                            }
                            cube[mup / 0x10][(mup / 0x4) % 0x04][mup % 0x04] = cubinit;
                        }
                    }
                }
            }

            public PathPair(int[][][] cube, Collection<int> u, int nou, Collection<int> d, int nod)
            {
                // set the nos for a double ended pair set
                noup = nou + 1;
                nodn = nod - 1;

                // With no free value between the two ends, pp stays null. In that case ok is
                // false, and any fill or pairing call that reads pp.Count throws.
                if (nod > nou + 1)
                {
                    nou++;
                    nod--;

                    // start a collection to store the pairs
                    pp = new Collection<pair>();


                    // create the pairs using reachness test one step further
                    // by stepping over unset cells
                    foreach (int mup in u)
                    {
                        if (cube[mup / 0x10][(mup / 0x4) % 0x04][mup % 0x04] == cubinit)
                        {
                            // Each candidate for u is set while the d candidates are tested
                            // against it, so every stored pair passed check together.
                            cube[mup / 0x10][(mup / 0x4) % 0x04][mup % 0x04] = nou;
                            if (check(mup, cube))
                            {
                                foreach (int mdn in d)
                                {
                                    if (cube[mdn / 0x10][(mdn / 0x4) % 0x04][mdn % 0x04] == cubinit)
                                    {
                                        cube[mdn / 0x10][(mdn / 0x4) % 0x04][mdn % 0x04] = nod;
                                        if (check(mdn, cube))
                                        {
                                            pp.Add(new pair(mup, mdn));

                                            // Only the first pair found gets an inner layer; later
                                            // pairs keep pairs null and close the path there.
                                            if (pp.Count == 1)
                                            {
                                                pp[0].pairit(nou, nod, cube);
                                            }
                                        }
                                        cube[mdn / 0x10][(mdn / 0x4) % 0x04][mdn % 0x04] = cubinit;
                                    }
                                }
                            }
                            cube[mup / 0x10][(mup / 0x4) % 0x04][mup % 0x04] = cubinit;
                        }
                    }
                    // Here nou and nod were already moved inward. For example, nou 10 and nod 12
                    // leave the single value 11, so this is the last layer.
                    if (nou > nod - 2)
                    {
                        iterok = true;
                    }
                }
            }

            /// <summary>
            /// Clears the cells written by the current candidate of every set, then advances only
            /// the last set's cursor, wrapping to 0 so the next PathPaired call tries another
            /// combination.
            /// </summary>
            public static void UnPathPaired(int[][][] cube, Collection<PathPair> pairs)
            {
                if (pairs != null && pairs.Count > 0)
                {
                    for (int j = 0; j < pairs.Count; j++)
                    {
                        PathPair p = pairs[j];
                        if (p.pp.Count > p.index)
                        {
                            int u = p.pp[p.index].u;
                            int d = p.pp[p.index].d;
                            if (u != -1)
                            {
                                cube[u / 0x10][(u / 0x4) % 0x04][u % 0x04] = cubinit;
                            }
                            if (d != -1)
                            {
                                cube[d / 0x10][(d / 0x4) % 0x04][d % 0x04] = cubinit;
                            }
                        }
                    }
                    int i = pairs.Count - 1;
                    if (i >= 0)
                    {
                        PathPair p = pairs[i];

                        // Wrapping instead of stopping means a caller must track how many
                        // combinations it has tried, or it may cycle forever.
                        if (++p.index >= pairs[i].pp.Count)
                        {
                            p.index = 0;
                        }
                    }
                }
            }

            /// <summary>
            /// Places the current candidate of the last set, skipping candidates whose cells are
            /// taken. It returns true once the cube passes check, or false when the candidates run
            /// out.
            /// </summary>
            public static bool PathPaired(int[][][] cube, Collection<PathPair> pairs)
            {
                if (pairs != null && pairs.Count > 0)
                {
                    // Only the last set is worked; j is never decremented, so the loop ends only
                    // through a return.
                    int j = pairs.Count - 1;
                    PathPair p = pairs[j];

                    while (j >= 0)
                    {
                        if (p.pp.Count > p.index)
                        {
                            int u = p.pp[p.index].u;
                            int d = p.pp[p.index].d;

                            while ((u != -1 && cube[u / 0x10][(u / 0x4) % 0x04][u % 0x04] != cubinit) ||
                                (d != -1 && cube[d / 0x10][(d / 0x4) % 0x04][d % 0x04] != cubinit))
                            {
                                if (++p.index >= p.pp.Count)
                                {
                                    return false;
                                }
                                u = p.pp[p.index].u;
                                d = p.pp[p.index].d;
                            }
                            if (u != -1)
                            {
                                cube[u / 0x10][(u / 0x4) % 0x04][u % 0x04] = p.noup;
                            }
                            if (d != -1)
                            {
                                cube[d / 0x10][(d / 0x4) % 0x04][d % 0x04] = p.nodn;
                            }

                            // This checks the whole cube and not one value, since both ends were
                            // written together.
                            if (check(cube))
                            {
                                return true;
                            }
                            if (u != -1)
                            {
                                cube[u / 0x10][(u / 0x4) % 0x04][u % 0x04] = cubinit;
                            }
                            if (d != -1)
                            {
                                cube[d / 0x10][(d / 0x4) % 0x04][d % 0x04] = cubinit;
                            }
                            // A failed candidate is undone before the cursor moves, so the cube is
                            // unchanged when the next one is tried.
                            p.index++;
                        }
                        else
                        {
                            // The cursor is reset so the next call starts again from the first
                            // candidate.
                            p.index = 0;
                            return false;
                        }
                    }
                }
                return true;
            }

            /// <summary>
            /// Clears every cell whose value lies between noup and nodn of the first set, which
            /// removes the whole filled range whatever the inner layers placed.
            /// </summary>
            public static void UnPathFill(int[][][] cube, Collection<PathPair> pairs)
            {
                if (pairs != null && pairs.Count > 0)
                {
                    PathPair p = pairs[0];
                    for (int x = 0; x < 4; x++)
                    {
                        for (int y = 0; y < 4; y++)
                        {
                            for (int z = 0; z < 4; z++)
                            {
                                if (cube[x][y][z] >= p.noup &&
                                    cube[x][y][z] <= p.nodn)
                                {
                                    cube[x][y][z] = cubinit;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Follows the first free candidate at each layer down the nested sets without
            /// backtracking. Cells written here are left set even when check fails, so callers
            /// clear them with UnPathFill.
            /// </summary>
            private static bool FillPath(int[][][] cube, Collection<PathPair> pairs)
            {
                // test the path for continuation
                if (pairs != null && pairs.Count > 0)
                {
                    PathPair p = pairs[0];
                    // Each layer starts from candidate 0 and does not use the stored index.
                    int nxt = 0;

                    // prime each path with 
                    if (p.pp != null && nxt < p.pp.Count)
                    {
                        int u = p.pp[nxt].u;
                        int d = p.pp[nxt].d;

                        // use the data from the building of the collection to test unset cells.
                        while ((u != -1 && cube[u / 0x10][(u / 0x4) % 0x04][u % 0x04] != cubinit) ||
                            (d != -1 && cube[d / 0x10][(d / 0x4) % 0x04][d % 0x04] != cubinit))
                        {
                            if (++nxt >= p.pp.Count)
                            {
                                return false;
                            }
                            u = p.pp[nxt].u;
                            d = p.pp[nxt].d;
                        }
                        if (u != -1)
                        {
                            cube[u / 0x10][(u / 0x4) % 0x04][u % 0x04] = p.noup;
                        }
                        if (d != -1)
                        {
                            cube[d / 0x10][(d / 0x4) % 0x04][d % 0x04] = p.nodn;
                        }
                        if (p.pp[nxt].pairs != null && p.pp[nxt].pairs.Count > 0)
                        {
                            return FillPath(cube, p.pp[nxt].pairs);
                        }
                    }
                }

                // test the cube for the solution
                return check(cube);
            }

            /// <summary>
            /// Places the first free candidate of the outer set that passes check, then fills the
            /// inner layers from it. On a failed check the candidate is undone and the cursor moves
            /// on.
            /// </summary>
            public static bool PathFill(int[][][] cube, Collection<PathPair> pairs)
            {
                if (pairs == null || pairs.Count == 0)
                {
                    return false;
                }
                PathPair p = pairs[0];
                if (p.index < p.pp.Count)
                {
                    int u = p.pp[p.index].u;
                    int d = p.pp[p.index].d;
                    while ((u != -1 && cube[u / 0x10][(u / 0x4) % 0x04][u % 0x04] != cubinit) ||
                        (d != -1 && cube[d / 0x10][(d / 0x4) % 0x04][d % 0x04] != cubinit))
                    {
                        if (++p.index >= p.pp.Count)
                        {
                            return false;
                        }
                        u = p.pp[p.index].u;
                        d = p.pp[p.index].d;
                    }
                    if (u != -1)
                    {
                        cube[u / 0x10][(u / 0x4) % 0x04][u % 0x04] = p.noup;
                    }
                    if (d != -1)
                    {
                        cube[d / 0x10][(d / 0x4) % 0x04][d % 0x04] = p.nodn;
                    }
                    if (check(cube))
                    {
                        return FillPath(cube, p.pp[p.index].pairs);
                    }
                    if (u != -1)
                    {
                        cube[u / 0x10][(u / 0x4) % 0x04][u % 0x04] = cubinit;
                    }
                    if (d != -1)
                    {
                        cube[d / 0x10][(d / 0x4) % 0x04][d % 0x04] = cubinit;
                    }
                    p.index++;
                }
                // True here also covers a failed candidate when the cursor has moved, so the
                // caller calls again until this returns false.
                return true;
            }

            /// <summary>
            /// False when no candidate survived construction; for a two-ended set with no gap, pp
            /// is null.
            /// </summary>
            public bool ok
            {
                get
                {
                    return this.pp != null && this.pp.Count > 0;
                }
            }
            public int Noup
            {
                get
                {
                    return this.noup;
                }
            }
            public int Nodn
            {
                get
                {
                    return this.nodn;
                }
            }
        }
        #endregion

        #endregion

        #region Paths

        /// <summary>
        /// This collection like the PathPair collection is used to handle
        /// recursive functions.
        /// 
        /// This collection stores the values of a positions in the cube to 
        /// track the progress of a set of cells converging to a common midpoint in the cube
        /// where ther is a set of midline cells that can't be inverted
        /// when running recursively solving the ends of a cubes movement set.
        /// 
        /// This is a fourth generation collection of controls added in the coding
        /// process.
        /// 
        /// </summary>
        #region Paths class

        private class Paths
        {
            /// <summary>
            /// Slot 0 holds the lower neighbour and slot 1 the upper; a null slot reads as -1
            /// through fst and snd.
            /// </summary>
            private Collection<int>[] pathpair = new Collection<int>[2];
            private Collection<Paths> paths = new Collection<Paths>();

            /// <summary>
            /// A path with only an upper cell, as used next to the value 0.
            /// </summary>
            public Paths(int snd)
            {
                pathpair[1] = new Collection<int>();
                pathpair[1].Add(snd);
            }

            public Paths(int fst, int snd)
            {
                if (fst != -1)
                {
                    pathpair[0] = new Collection<int>();
                    pathpair[0].Add(fst);
                }

                if (snd != -1)
                {
                    pathpair[1] = new Collection<int>();
                    pathpair[1].Add(snd);
                }
            }

            /// <summary>
            /// Adds child paths from the neighbour list data, skipping cells marked in heb. For 0
            /// only an upper cell is needed and for 63 only a lower one; other values take every
            /// ordered pair of distinct free neighbours.
            /// </summary>
            public void Iter(bool[] heb, Collection<int> data, int mag)
            {
                switch (mag)
                {
                    case 0:
                        for (int i = 0; i < data.Count; i++)
                        {
                            if (!heb[data[i]])
                            {
                                paths.Add(new Paths(-1, data[i]));
                            }
                        }

                        break;
                    case 63:
                        for (int i = 0; i < data.Count; i++)
                        {
                            if (!heb[data[i]])
                            {
                                paths.Add(new Paths(data[i], -1));
                            }
                        }
                        break;
                    default:
                        for (int i = 0; i < data.Count; i++)
                        {
                            // Ordered pairs mean each two cells appear twice, once per direction,
                            // so n free neighbours give n*(n-1) children.
                            for (int j = 0; j < data.Count; j++)
                            {
                                if (i != j)
                                {
                                    if (!heb[data[i]] && !heb[data[j]])
                                    {
                                        paths.Add(new Paths(data[i],
                                            data[j]));
                                    }
                                }
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// The cells of pt1 are marked taken during the scan and released afterwards, so heb is
            /// left as it was found.
            /// </summary>
            public void Iter(bool[] heb, Paths pt1, Collection<int> data, int mag)
            {
                if (pt1.fst != -1)
                {
                    heb[pt1.fst] = true;
                }
                if (pt1.snd != -1)
                {
                    heb[pt1.snd] = true;
                }

                switch (mag)
                {
                    case 0:
                        for (int i = 0; i < data.Count; i++)
                        {
                            if (!heb[data[i]])
                            {
                                paths.Add(new Paths(-1, data[i]));
                            }
                        }

                        break;
                    case 63:
                        for (int i = 0; i < data.Count; i++)
                        {
                            if (!heb[data[i]])
                            {
                                paths.Add(new Paths(data[i], -1));
                            }
                        }
                        break;
                    default:
                        for (int i = 0; i < data.Count; i++)
                        {
                            for (int j = 0; j < data.Count; j++)
                            {
                                if (i != j)
                                {
                                    if (!heb[data[i]] && !heb[data[j]])
                                    {
                                        paths.Add(new Paths(data[i],
                                            data[j]));
                                    }
                                }
                            }
                        }
                        break;
                }
                if (pt1.fst != -1)
                {
                    heb[pt1.fst] = false;
                }
                if (pt1.snd != -1)
                {
                    heb[pt1.snd] = false;
                }
            }

            /// <summary>
            /// Same as above with two parent paths; all four cells are marked and then released, so
            /// heb is unchanged when this returns.
            /// </summary>
            public void Iter(bool[] heb, Paths pt1, Paths pt2, Collection<int> data, int mag)
            {
                if (pt1.fst != -1)
                {
                    heb[pt1.fst] = true;
                }
                if (pt1.snd != -1)
                {
                    heb[pt1.snd] = true;
                }
                if (pt2.fst != -1)
                {
                    heb[pt2.fst] = true;
                }
                if (pt2.snd != -1)
                {
                    heb[pt2.snd] = true;
                }


                switch (mag)
                {
                    case 0:
                        for (int i = 0; i < data.Count; i++)
                        {
                            if (!heb[data[i]])
                            {
                                paths.Add(new Paths(-1, data[i]));
                            }
                        }

                        break;
                    case 63:
                        for (int i = 0; i < data.Count; i++)
                        {
                            if (!heb[data[i]])
                            {
                                paths.Add(new Paths(data[i], -1));
                            }
                        }
                        break;
                    default:
                        for (int i = 0; i < data.Count; i++)
                        {
                            for (int j = 0; j < data.Count; j++)
                            {
                                if (i != j)
                                {
                                    if (!heb[data[i]] && !heb[data[j]])
                                    {
                                        paths.Add(new Paths(data[i],
                                            data[j]));
                                    }
                                }
                            }
                        }
                        break;
                }

                if (pt1.fst != -1)
                {
                    heb[pt1.fst] = false;
                }
                if (pt1.snd != -1)
                {
                    heb[pt1.snd] = false;
                }
                if (pt2.fst != -1)
                {
                    heb[pt2.fst] = false;
                }
                if (pt2.snd != -1)
                {
                    heb[pt2.snd] = false;
                }
            }

            public int fst
            {
                get
                {
                    if (pathpair[0] != null)
                    {
                        return pathpair[0][0];
                    }
                    return -1;
                }
            }

            public int snd
            {
                get
                {
                    if (pathpair[1] != null)
                    {
                        return pathpair[1][0];
                    }
                    return -1;
                }
            }

            public Collection<Paths> nxt
            {
                get
                {
                    return this.paths;
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// when running as a user control
        /// delegate to pass value for printing
        /// to a listbox
        /// </summary>
        public delegate void DelMes(string s);
    }
}
