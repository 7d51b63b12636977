/*
 * Builds new hypercubes from an existing one, and shows magic sums and pattern sums on a Windows
 * Forms tab page. The transforms cover subtracting a constant, mirroring axes chosen by a bitmask,
 * normalising ('N' then 'n'), applying a Permutator to values, digits or coordinates, and shifting
 * odd cells. Each transform creates a fresh cube with the source's shape: the same Dim, and Order
 * or per-axis BOrder. It walks every source index with the same odometer loop, reads each cell
 * through Posit(index) and writes it into the new cube through Posit(index, value). The pattern
 * methods slide a 2D or 3D pattern over every offset of the cube, wrapping coordinates modulo
 * Order, and total the covered cells.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml;

using System.IO;
using PrileVel;



namespace TelroTro
{
	internal partial class Hypercube <T,U> where T:Numeric<U> 
	{
        /// <summary>
        /// Returns a new cube in which every cell holds the source cell minus R; h1 itself is only
        /// read.
        /// </summary>
        public static Hypercube<T, U> operator -(Hypercube<T, U> h1, int R)
        {


            // When BOrder is null, every axis has length Order; otherwise axis n has length
            // BOrder[n], and the result copies whichever shape the source uses.
            Hypercube<T, U> h = ((h1.BOrder == null) ? new Hypercube<T, U>(h1.Dim, h1.Order) : new Hypercube<T, U>(h1.Dim, h1.BOrder));

            HypercubeNumber<T, U> x;
            int[] idx = new int[h1.Dim];



            int n = h1.Dim - 1;
            // Odometer walk: idx counts like a mixed-radix number with the last axis fastest, and
            // the loop ends once the carry runs past axis 0 and n becomes -1. For Dim 2 and Order
            // 3 it visits (0,0),(0,1),(0,2),(1,0) … (2,2); then both axes wrap and n drops to -1.
            while (n >= 0 && idx[n] < ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
            {
                x = h1.Posit(idx);
                h.Posit(idx, x - R);
                n = h1.Dim - 1;
                // Carry step: bump the last axis and, each time an axis reaches its length, reset
                // it to 0 and move the increment to the axis before it.
                while (n >= 0 && ++idx[n] == ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
                {
                    idx[n--] = 0;
                }
            }


            return h;
        }

        /// <summary>
        /// Mirror of the operator above: each cell becomes R minus the source value.
        /// </summary>
        public static Hypercube<T, U> operator -(int R, Hypercube<T, U> h1)
        {


            Hypercube<T, U> h = ((h1.BOrder == null) ? new Hypercube<T, U>(h1.Dim, h1.Order) : new Hypercube<T, U>(h1.Dim, h1.BOrder));

            HypercubeNumber<T, U> x;
            int[] idx = new int[h1.Dim];



            int n = h1.Dim - 1;
            while (n >= 0 && idx[n] < ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
            {
                x = h1.Posit(idx);
                h.Posit(idx, R - x);
                n = h1.Dim - 1;
                while (n >= 0 && ++idx[n] == ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
                {
                    idx[n--] = 0;
                }
            }


            return h;
        }
        /// <summary>
        /// Bit i of R mirrors axis i, so coordinate c becomes length-1-c, and unset axes keep their
        /// coordinate. With Dim 3, Order 4 and R = 5, axes 0 and 2 flip, and the cell at (1,2,3)
        /// lands at (2,2,0). Bits at or above Dim have no effect.
        /// </summary>
        public static Hypercube<T, U> operator ^(Hypercube<T, U> h1, int R)
        {

            Hypercube<T, U> h = ((h1.BOrder == null) ? new Hypercube<T, U>(h1.Dim, h1.Order) : new Hypercube<T, U>(h1.Dim, h1.BOrder));

            HypercubeNumber<T, U> x;
            int[] idx = new int[h.Dim];
            int[] run = new int[h1.Dim];



            int n = h1.Dim - 1;
            while (n >= 0 && run[n] < ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
            {

                x = h1.Posit(run);
                for (int i = 0; i < h.Dim; i++)
                {

                    bool check = (R & 1 << i) == 1 << i;
                    idx[i] = (check ? ((h1.BOrder == null) ? h1.Order : h1.BOrder[i]) - 1 - run[i] : run[i]);
                }
                h.Posit(idx, x);
                n = h1.Dim - 1;
                while (n >= 0 && ++run[n] == ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
                {
                    run[n--] = 0;
                }
            }


            return h;
        }
        /// <summary>
        /// 'N' mirrors the cube so the smallest-valued corner it finds moves to the origin, then
        /// hands the result to 'n'. 'n' reorders axes by the values next to the origin. Any other
        /// char returns h1 itself rather than a copy.
        /// </summary>
        public static Hypercube<T, U> operator ^(Hypercube<T, U> h1, char n)
        {
            Hypercube<T, U> h;
            HypercubeNumber<T, U> x, y;
            int[] run, ofrun;
            int dim, i, ii;
            int[] idx;
            int id, io, im;
            Hypercube<T, U> hh;
            HypercubeNumber<T, U> hx;
            int id1;
            if (n == 'N')
            {

                h = ((h1.BOrder == null) ? new Hypercube<T, U>(h1.Dim, h1.Order) : new Hypercube<T, U>(h1.Dim, h1.BOrder));

                // The search starts from 100, and a corner is only taken when its value is below
                // the current best. If none is, ofrun stays all zero and the second pass copies
                // the cube unmirrored.
                y = new HypercubeNumber<T, U>(100);

                run = new int[h.Dim];
                ofrun = new int[h1.Dim];
                dim = h1.Dim - 1;
                // Bit ii of i picks coordinate 0 or length-1 on axis ii, so with Dim 3 the eight
                // values of i give the eight corners. With Dim 2, i from 4 to 7 repeats the same
                // four corners.
                for (i = 0; i < 8; i++)
                {
                    for (ii = 0; ii < h1.Dim; ii++)
                    {
                        run[ii] = ((i & (1 << ii)) == 0 ? 0 : ((h1.BOrder == null) ? h1.Order : h1.BOrder[ii]) - 1);
                    }
                    x = h1.Posit(run);
                    if (x < y)
                    {
                        y = x;
                        for (io = 0; io < h.Dim; io++)
                        {
                            ofrun[io] = run[io];
                        }
                    }
                    dim = h1.Dim - 1;
                    while (dim >= 0 && ++run[dim] == ((h1.BOrder == null) ? h1.Order : h1.BOrder[dim]))
                    {
                        run[dim--] = 0;
                    }
                }

                dim = h1.Dim - 1;
                idx = new int[h1.Dim];
                // run is cleared so the copy pass starts again at the origin.
                for (im = 0; im < h.Dim; im++)
                {
                    run[im] = 0;
                }
                while (dim >= 0 && run[dim] < ((h1.BOrder == null) ? h1.Order : h1.BOrder[dim]))
                {
                    for (ii = 0; ii < h.Dim; ii++)
                    {
                        // The chosen corner has either 0 or length-1 on each axis. Axes where it
                        // is nonzero are read mirrored: with Order 4, output 0 reads source 3 and
                        // output 3 reads source 0.
                        idx[ii] = (ofrun[ii] > 0 ? ofrun[ii] - run[ii] : run[ii]);
                    }
                    x = h1.Posit(idx);
                    h.Posit(run, x);
                    dim = h1.Dim - 1;
                    while (dim >= 0 && ++run[dim] == ((h1.BOrder == null) ? h1.Order : h1.BOrder[dim]))
                    {
                        run[dim--] = 0;
                    }
                }
                return h ^ 'n';
            }
            if (n == 'n')
            {
                // xx[id] holds the value at the unit position, 1 on axis id and 0 elsewhere. n1 is
                // set back to 0 after each read, so it ends all zero and is then reused as the
                // odometer counter.
                int[] n1 = new int[h1.Dim];
                int[] n2 = new int[h1.Dim];
                int[] idex = new int[h1.Dim];
                HypercubeNumber<T, U>[] xx = new HypercubeNumber<T, U>[h1.Dim];
                for (id = 0; id < h1.Dim; id++)
                {
                    n1[id] = 1;
                    xx[id] = h1.Posit(n1);
                    n1[id] = 0;
                }
                // For two axes, idex lists the axis with the smaller neighbour value first: (0,1)
                // when xx[0] < xx[1], else (1,0).
                if (h1.Dim == 2)
                {
                    idex[0] = (xx[0] < xx[1] ? 0 : 1);
                    idex[1] = (xx[0] < xx[1] ? 1 : 0);
                }
                else
                {
                    // idex is still all zero here, so this branch always runs for three or more
                    // axes. Copying idex[1] into idex[2] forces the next branch, which fits axis 2
                    // in. Trace with xx = (2,5,1): first (0,1,1), then (0,2,1), then a swap gives
                    // (2,0,1), the axes in ascending order of neighbour value. Only axes 0 to 2
                    // take part.
                    if (idex[0] == idex[1])
                    {
                        idex[0] = (xx[0] < xx[1] ? 0 : 1);
                        idex[1] = (xx[0] < xx[1] ? 1 : 0);
                        idex[2] = idex[1];
                    }
                    if (idex[1] == idex[2])
                    {
                        idex[2] = (xx[idex[1]] < xx[2] ? 2 : idex[1]);
                        idex[1] = (xx[idex[1]] < xx[2] ? idex[1] : 2);
                        if (xx[idex[1]] < xx[idex[0]])
                        {
                            id1 = idex[1]; idex[1] = idex[0]; idex[0] = id1;
                        }
                    }
                }
                im = h1.Dim - 1;
                hh = (h1.BOrder == null ? new Hypercube<T, U>(h1.Dim, h1.Order) : new Hypercube<T, U>(h1.Dim, h1.BOrder));
                while (im >= 0 && n1[im] < ((h1.BOrder == null) ? h1.Order : h1.BOrder[im]))
                {
                    for (i = 0; i < hh.Dim; i++)
                    {
                        // Output coordinate i is read from source axis idex[i]. New axis 0 is
                        // therefore the source axis whose unit neighbour was smallest.
                        n2[idex[i]] = n1[i] % ((h1.BOrder == null) ? h1.Order : h1.BOrder[i]);
                    }
                    hx = h1.Posit(n2);
                    hh.Posit(n1, hx);
                    im = h1.Dim - 1;
                    while (im >= 0 && ++n1[im] == ((h1.BOrder == null) ? h1.Order : h1.BOrder[im]))
                    {
                        n1[im--] = 0;
                    }
                }
                return hh;
            }
            return h1;
        }
        /// <summary>
        /// Three modes chosen by prm.func. '=' replaces every value v with perm[v]. '#' rearranges
        /// the digits of every value. Any other func moves cells: with '^', new coordinate k takes
        /// source coordinate perm[k]; otherwise coordinate value c becomes perm[c]. The
        /// permutator's text is appended to kopstring on the result.
        /// </summary>
        public static Hypercube<T, U> operator ^(Hypercube<T, U> h1, Permutator prm)
        {

            Hypercube<T, U> h = ((h1.BOrder == null) ? new Hypercube<T, U>(h1.Dim, h1.Order) : new Hypercube<T, U>(h1.Dim, h1.BOrder));

            h.kopstring = h1.kopstring + prm.ToString();

            HypercubeNumber<T, U> x;
            int[] idx = new int[h.Dim];
            int[] run = new int[h1.Dim];
            int n = h1.Dim - 1;

            int[] perm = prm.perm;

            int i;
            bool analitic;
            int[] digits;
            int radix, j, u;
            bool permuteAxes;
            int k;
            if (prm.func == '=')
            {
                while (n >= 0 && run[n] < ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
                {

                    x = h1.Posit(run);


                    // The value goes through ToString and int.Parse, so it must print as an
                    // integer that is a valid index into perm.
                    i = int.Parse(x.Value.ToString());

                    h.Posit(run, new HypercubeNumber<T, U>(perm[i]));
                    n = h1.Dim - 1;
                    while (n >= 0 && ++run[n] == ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
                    {
                        run[n--] = 0;
                    }
                }
            }
            else if (prm.func == '#')
            {
                h1.Check(out analitic);
                digits = new int[perm.Length];
                // Digits are base Order when perm has one entry per axis, and binary otherwise.
                radix = (perm.Length == h.Dim ? h.Order : 2);
                while (n >= 0 && run[n] < ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
                {

                    // Values are shifted to start at 0 before the digits are split, unless Check
                    // reports analitic.
                    x = h1.Posit(run) - (analitic ? 0 : 1);

                    // Example with radix 3 and perm (1,0): a shifted value of 5 is 12 in base 3.
                    // Digit 2 is stored at digits[0] and digit 1 at digits[1], and the rebuild
                    // gives 2*3+1 = 7, which is 21 in base 3, so the digits have swapped.
                    for (j = 0; j < digits.Length; j++)
                    {
                        // Digits come out least significant first. Digit j is stored at position
                        // digits.Length-1-perm[j], which moves it when the number is rebuilt most
                        // significant first below.
                        digits[digits.Length - 1 - perm[j]] = (int)(Int64)(x % radix);
                        x /= radix;
                    }
                    // Subtracting x from itself gives a zero of the numeric type to start the
                    // rebuild.
                    x = x - x;
                    for (u = 0; u < digits.Length; u++)
                    {
                        x = x * radix + digits[u];
                    }
                    h.Posit(run, x);
                    n = h1.Dim - 1;
                    while (n >= 0 && ++run[n] == ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
                    {
                        run[n--] = 0;
                    }
                }
            }
            else
            {

                permuteAxes = prm.func == '^';
                while (n >= 0 && run[n] < ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
                {

                    x = h1.Posit(run);
                    for (k = 0; k < h.Dim; k++)
                    {
                        // An R of -1 applies the permutation to every axis; otherwise only axes
                        // whose bit k is set in R are changed. Example: '^' with perm (2,0,1)
                        // sends (a,b,c) to (c,a,b).
                        if (prm.R == -1 || ((prm.R & (1 << k)) == (1 << k)))
                        {
                            // In the value-mapping form perm is indexed by a coordinate, so it
                            // needs an entry for every position along the axis.
                            idx[k] = (permuteAxes ? run[perm[k]] : perm[run[k]]);
                        }
                        else
                        {
                            idx[k] = run[k];
                        }
                    }
                    h.Posit(idx, x);
                    n = h1.Dim - 1;
                    while (n >= 0 && ++run[n] == ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
                    {
                        run[n--] = 0;
                    }
                }
            }
            return h;
        }


        /// <summary>
        /// Parses the string into a Permutator and applies the Permutator operator above.
        /// </summary>
        public static Hypercube<T, U> operator ^(Hypercube<T, U> h1, string perm)
        {
            Permutator tm = new Permutator(perm);
            return h1 ^ tm;
        }
        /// <summary>
        /// Cells whose coordinates sum to an odd number move by Order/2 along every axis, wrapping
        /// around, and even cells stay put. With Order 4, the cell at (0,1) moves to (2,3). The
        /// shift uses Order even when BOrder is set.
        /// </summary>
        public static Hypercube<T, U> oddSwap(Hypercube<T, U> h1)
        {
            Hypercube<T, U> h = ((h1.BOrder == null) ? new Hypercube<T, U>(h1.Dim, h1.Order) : new Hypercube<T, U>(h1.Dim, h1.BOrder));

            HypercubeNumber<T, U> x;
            int[] idx = new int[h.Dim];
            int[] run = new int[h1.Dim];
            int n = h1.Dim - 1;

            int sum;
            int k;

            while (n >= 0 && run[n] < ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
            {

                x = h1.Posit(run);
                sum = 0;
                for (k = 0; k < h.Dim; k++)
                {
                    sum += run[k];
                }
                if ((sum % 2) == 1)
                {
                    for (k = 0; k < h.Dim; k++)
                    {
                        idx[k] = (run[k] + h.Order / 2) % h.Order;
                    }
                    h.Posit(idx, x);
                }
                else
                {
                    h.Posit(run, x);
                }
                n = h1.Dim - 1;
                while (n >= 0 && ++run[n] == ((h1.BOrder == null) ? h1.Order : h1.BOrder[n]))
                {
                    run[n--] = 0;
                }
            }
            return h;
        }

		
		/// <summary>
		/// Builds a read-only report tab. It first overwrites the Order field with the count of
		/// Sub, or of Sb when Sub is null. It then lists the magic sum for each power from 1 to
		/// Power and the result of the range check, and appends pattern sums only for Power 1 in
		/// two or three dimensions.
		/// </summary>
		public TabPage PatterntabPage(string caption, bool allsums)
		{
			TabPage cubepage=new TabPage();
			cubepage.Text="Patterns";
			
			TextBox tb=new TextBox();
			Order=(Sub!=null?Sub.Count:Sb.Count);
			tb.Text=caption+"\r\nPattern Summing page Dim "+Dim.ToString()+" Order "+Order.ToString()+"\r\n";
			Integer []sums=new Integer[Power];
			bool analitic; string err; 
			if (Check(out analitic, out err))
			{
				tb.Text+="\r\n"+(analitic?"analitic ":"regular ")+"numberrange ok \r\n";
			} else
			{
				tb.Text+="\r\n numberrange ERROR "+err+"\r\n";
			}
			int i;string docPath;

            for (i = 0; i < sums.Length; i++)
            {
                // analitic from Check is passed on, so the listed sums follow whichever number
                // range the check reported.
                sums[i] = Integer.MagicSum(Order, Dim, i + 1, analitic);
                tb.Text += (i + 1).ToString() + "-Magic Sum = " + sums[i].ToString() + "\r\n";
            }

            docPath = null;
            // The patterns always come from Documents\FenteRo\TestPatterns.
            if (docPath == null)
            {
                docPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                docPath = Path.Combine(docPath, "FenteRo");
                docPath = Path.Combine(docPath, "TestPatterns");
				
			}
			// Square patterns are printed without a target sum. Cube patterns are compared against
			// the first magic sum, scaled per pattern inside PatternFile.
			if (Dim==2 && Power==1) tb.Text+=PatternSums(Path.Combine(docPath,"SquarePatterns.xml"));
			if (Dim==3 && Power==1) tb.Text+=PatternFile(sums[0],Path.Combine(docPath,"CubePatterns.xml"));
			
			tb.Multiline=true;
			tb.WordWrap=false;
			tb.ScrollBars=ScrollBars.Both;
			tb.Dock=DockStyle.Fill;   
			cubepage.Controls.Add(tb);
			return cubepage;
			
		}
		/// <summary>
		/// Each PatternData entry in the file gives a pattern name and a multiplier. The expected
		/// total printed above its table is the magic sum times that multiplier. A missing file
		/// only adds a message line.
		/// </summary>
		private string PatternFile(Integer sum, string file)
		{
			string ss="";
			if (File.Exists(file))
			{
				List<HypercubePattern.PatternData> lpd=HypercubePattern.HypercubePatterns(file);
				HypercubePattern hp;
				foreach (HypercubePattern.PatternData fd in lpd)
				{
					hp=new HypercubePattern(file, fd.pat);
					ss+=PatternSums(sum*fd.mult,fd.pat,hp);
				}
			} else
			{
				ss=ss+file+" does not exists\r\n"; 
			}
			return ss;
		}
		/// <summary>
		/// Streams the XML and handles each Pattern element through its attributes in document
		/// order, so name must come before pattern to label it. The pattern text lists rows
		/// separated by '.', where 'X' marks a counted cell: "XX.X" gives rows [true,true] and
		/// [true]. Setting XmlResolver to null stops external resources from being resolved while
		/// reading.
		/// </summary>
		private string PatternSums(string file)
		{

			string ss="";
			if (File.Exists(file))
			{
				using (XmlTextReader Xr=new XmlTextReader(file))
				{
				Xr.XmlResolver=null;
				string name;
				while (Xr.Read())
				{
					if (Xr.NodeType==XmlNodeType.Element && Xr.Name=="Pattern")
					{
						name="";
						while (Xr.MoveToNextAttribute())
						{
							if (Xr.Name=="name") name=Xr.Value;
							else if (Xr.Name=="pattern")
							{
								string [] split=null; bool [][]pattern;
								split=Xr.Value.Split('.');
								pattern=new bool[split.Length][];
								for (int i=0;i<split.Length;i++)
								{
									string s=split[i];
									pattern[i]=new bool[s.Length];
									for (int j=0;j<s.Length;j++)
									{
										pattern[i][j]=(s[j]=='X');
									}
								}
								
								ss+=PatternSums(name,pattern);

							}
						}
					}
					
				}
				}
				
			} else
			{
				ss=ss+file+" does not exists\r\n"; 
			}
			return ss;
		}
		
		/// <summary>
		/// Prints the pattern as a grid, then one row per offset jdx[0] and one column per offset
		/// jdx[1]. Each entry totals the cube cells under the pattern shifted to that offset.
		/// </summary>
		private string PatternSums(string name, bool [][]pattern)
		{
			
			string ss="test Pattern "+name+"\r\n";
			int [] jdx=new int[2];
			int [] idx=new int [2]; int [] pdx=new int[2];
			
            
            idx[0] = 0;
            while (idx[0] < pattern.Length)
            {
                idx[1] = 0;
                while (idx[1] < pattern[idx[0]].Length)
                {
                    ss += (pattern[idx[0]][idx[1]] ? "\tX" : "\t");
                    idx[1] += 1;
                }
                ss += "\r\n";
                idx[0] += 1;
            }
            jdx[0] = 0;
			while (jdx[0]<Order)
			{
				jdx[1] = 0;
				while (jdx[1]<Order)
				{
					HypercubeNumber<T,U> num=new HypercubeNumber<T,U>(0);
					idx[0] = 0;
                    while (idx[0] < pattern.Length)
                    {
                        idx[1] = 0;
                        while (idx[1] < pattern[idx[0]].Length)
                        {
                            if (pattern[idx[0]][idx[1]])
                            {
                                for (int n = 0; n < jdx.Length; n++)
                                {
                                    // Pattern cell (r,c) at offset (a,b) reads cube cell ((a+r)
                                    // mod Order, (b+c) mod Order). Rows may differ in length,
                                    // since only marked cells are visited.
                                    pdx[n] = (jdx[n] + idx[n]) % Order;
                                }
                                num = num + this.Posit(pdx);
                            }
                            idx[1] += 1;
                        }
                        idx[0] += 1;
                    }
                    ss = ss + "\t" + num.ToString();
					jdx[1]++;}
                ss += "\r\n";
				jdx[0]++;}
			return ss;
		}
		/// <summary>
		/// Three-dimensional counterpart: each pattern cell carries a weight from PatternNumber,
		/// and only weights above zero are added. Output puts one tab-separated group per jdx[1]
		/// inside a line per jdx[0].
		/// </summary>
		private string PatternSums(Integer magsum, string name, HypercubePattern pattern)
		{
			
			string ss="test Pattern "+name+"\r\n";ss+=magsum.ToString()+"\r\n";
			int [] jdx=new int[3];
			int [] idx=new int [3]; int [] pdx=new int[3];
			int patternOrder=pattern.PatternOrder();
			ss+=pattern.Pattern();
			
			jdx[0] = 0;
			while (jdx[0]<Order)
			{
				jdx[1] = 0;
				while (jdx[1]<Order)
				{
					jdx[2] = 0;
					while (jdx[2]<Order)
					{

						HypercubeNumber<T,U> num=new HypercubeNumber<T,U>(0);
						idx[0] = 0;
						while (idx[0]<patternOrder)
						{
							idx[1] = 0;
							while (idx[1]<patternOrder)
							{
								idx[2] = 0;
								while (idx[2]<patternOrder)
								{
									int p=pattern.PatternNumber(idx);
									if (p>0)
									{
										for (int n = 0; n < jdx.Length; n++)
										{
											pdx[n]=(jdx[n]+idx[n])%Order;
										}
										// The cell value is added p times, so a weight of 2 counts
										// the wrapped cell twice toward the total.
										num=num+this.Posit(pdx)*p;
									}
									idx[2]++;
								}
								idx[1]++;
							}
							idx[0]++;
						}
						ss=ss+"\t"+num.ToString();
						jdx[2]++;
					}
					ss+="\t";
					jdx[1]++;
				}
				ss+="\r\n";
				jdx[0]++;
			}
			return ss;
		}
    }

   
}
