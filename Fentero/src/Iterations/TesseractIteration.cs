/*
 * Enumerates 0/1 arrays with side four in two, three and four dimensions where every axis-parallel
 * line holds exactly two ones. Each level is built from the one below, and each list is written to
 * a text file. Rows come from four-bit patterns, squares stack four rows, cubes stack four
 * squares, and tesseracts join a pair of cubes with their point-reflected complements. Each level
 * reuses one scratch object that its test method fills, and a copy is stored after each success.
 */
using System.Collections.ObjectModel;
using System.IO;

namespace Fentero.Iterations{
	class TesseractIteration
	{
		private class line{
			private int order;
			public int[] ints;
			/// <summary>
			/// Fills ints with the low ord bits of x, most significant first, so line(4,6) gives 0
			/// 1 1 0.
			/// </summary>
			public line(int ord, int x){
				order=ord;
				ints=new int[order];
				for(int i=order-1; i>=0; i--){
					ints[i]=x%2;
					x=x>>1;
				}
			}
			public line(line lin){
				order = lin.order;
				ints = new int[order];
				for(int i=0; i<order; i++) ints[i]=lin.ints[i];
			}
			public int sum{
				get{
					int sum=0;
					for(int i=0; i<order; i++) sum+=ints[i];
					return sum;
				}
			}
			public override string ToString () {
				string st="line: ";
				for(int i=0; i<order; i++) st+=ints[i].ToString("d2") + " ";
				return st;
			}

		}
		private class square{
			private int order;
			public int[][] ints;
			public square(int ord){
				order = ord;
				ints = new int[order][];
				for(int i=0; i<order; i++) ints[i] = new int[order];
			}
			public square(square sq){
				order = sq.order;
				ints = new int[order][];
				for(int i=0; i<order; i++) ints[i]=new int[order];
				for(int i=0; i<order; i++){
					for(int j=0; j<order; j++){
						ints[i][j]=sq.ints[i][j];
					}
				}
			}
			/// <summary>
			/// Each row already holds two ones, so only the column sums are checked, and ints is
			/// overwritten only when every column passes.
			/// </summary>
			public bool test(line[] lins){
				for(int j=0; j<order; j++){
					int sum=0;
					for(int i=0; i<order; i++) sum += lins[i].ints[j];
					if(sum != 2) return false;
				}
				for(int i=0; i<order; i++){
					for(int j=0; j<order; j++){
						ints[i][j]=lins[i].ints[j];
					}
				}
				return true;
			}
			public override string ToString () {
				string st="square\r\n";
				for(int i=0; i<order; i++){
					for(int j=0; j<order; j++) st+=ints[i][j].ToString("d2") + " ";
					st+="\r\n";
				}
				return st;
			}
		}
		private class cube{
			private int order;
			public int[][][] ints;
			public cube(int ord){
				order = ord;
				ints = new int[order][][];
				for(int i=0; i<order; i++){
					ints[i]=new int[order][];
					for(int j=0; j<order; j++) ints[i][j]=new int[order];
				}
			}
			public cube(cube cb){
				order = cb.order;
				ints = new int[order][][];
				for(int i=0; i<order; i++){
					ints[i]=new int[order][];
					for(int j=0; j<order; j++) ints[i][j]=new int[order];
				}
				for(int i=0; i<order; i++){
					for(int j=0; j<order; j++){
						for(int k=0; k<order; k++){
							ints[i][j][k]=cb.ints[i][j][k];
						}
					}
				}
			}
			/// <summary>
			/// Each square is a layer along the first axis and already meets the two in-plane
			/// rules. So only the sums across layers at each (i,j) are checked, and ints changes
			/// only on success.
			/// </summary>
			public bool test(square[] sq){
				for(int i=0; i<order; i++){
					for(int j=0; j<order; j++){
						int sum=0;
						for(int k=0; k<order; k++) sum += sq[k].ints[i][j];
						if(sum != 2) return false;
					}
				}
				for(int i=0; i<order; i++){
					for(int j=0; j<order; j++){
						for(int k=0; k<order; k++) ints[i][j][k]=sq[i].ints[j][k];
					}
				}
				return true;
			}
			public override string ToString () {
				string st="cube\r\n";
				for(int i=0; i<order; i++){
					for(int j=0; j<order; j++){
						for(int k=0; k<order; k++) st += ints[i][j][k].ToString("d2") + " ";
					}
					st+="\r\n";
				}
				return st;
			}
		}
		private class tesseract{
			private int order;
			private int[][][][] ints;
			public tesseract(int ord){
				order = ord;
				ints = new int[order][][][];
				for(int i = 0; i<order; i++){
					ints[i]=new int[order][][];
					for(int j= 0; j<order; j++){
						ints[i][j]=new int[order][];
						for(int k = 0; k<order; k++) ints[i][j][k] = new int[order];
					}
				}
			}
			public tesseract(tesseract ts){
				order = ts.order;
				ints = new int[order][][][];
				for(int i = 0; i<order; i++){
					ints[i]=new int[order][][];
					for(int j= 0; j<order; j++){
						ints[i][j]=new int[order][];
						for(int k = 0; k<order; k++) ints[i][j][k] = new int[order];
					}
				}
				for(int i=0; i<order; i++){
					for(int j=0; j<order; j++){
						for(int k=0; k<order; k++){
							for(int l=0; l<order; l++){
								ints[i][j][k][l]=ts.ints[i][j][k][l];
							}
						}
					}
				}
			}
			public bool test(cube[] cbs){
				// Slices 0 and 1 are the given cubes, and slices 3 and 2 are their complements
				// mirrored through the centre, which assumes order 4. The complement of a
				// four-cell line with two ones again has two ones, so only the first-axis sums
				// below need checking.
				if(cbs.Length == 2){
					for(int i =0; i<2; i++){
						for(int j = 0; j<order; j++){
							for(int k = 0; k<order; k++){
								for(int l = 0; l<order; l++){
									ints[i][j][k][l] = cbs[i].ints[j][k][l];
									ints[3-i][3-j][3-k][3-l]=1-cbs[i].ints[j][k][l];
								}
							}
						}
					}
				}
				else{
					// For any other length, each cube fills one slice, so cbs must then hold at
					// least order cubes.
					for(int i = 0; i<order; i++){
						for(int j = 0; j<order; j++){
							for(int k = 0; k<order; k++){
								for(int l = 0; l<order; l++){
									ints[i][j][k][l] = cbs[i].ints[j][k][l];
								}
							}
						}
					}
				}
				// Unlike square and cube, ints is already overwritten when this returns false, so
				// the caller copies it only on success.
				for(int i=0; i<order; i++){
					for(int j=0; j<order; j++){
						for(int k=0; k<order; k++){
							int sum=0;
							for(int l=0; l<order; l++) sum += ints[l][k][j][i];
							if(sum != 2) return false;
						}
					}
				}
				return true;
			}
			/// <summary>
			/// Adds order cells along a wrapped diagonal: the first index steps by vec[0] from zero
			/// and the others start at j, k and l. With order 4, vec {1,1,1,1}, j=1 and k=l=0, it
			/// visits [0][1][0][0], [1][2][1][1], [2][3][2][2] and [3][0][3][3].
			/// </summary>
			public int sum(int j,int k,int l, int[] vec){
				int s=0;
				for(int i=0; i<order; i++){
					s+=ints[i*vec[0]%order][(j+i*vec[1])%order][(k+i*vec[2])%order][(l+i*vec[3])%order]; 
				}
				return s;
			}
			public override string ToString () {
				// Blank-line blocks follow the first index, lines the second, tab-separated groups
				// the third and cells the fourth; lines end in \n rather than \r\n.
				string st = "tesseract\n";
				for(int k = 0; k<order; k++){
					for(int j = 0; j<order; j++){
						for(int i = 0; i<order; i++){
							for(int l = 0; l<order; l++){
								st+= ints[k][j][i][l].ToString("d2")+ " ";
							}
							st+="\t";
						}
						st+="\n";
					}
					st+="\n";
				}
				return st;
			}
		}

		public TesseractIteration ()
		{
			// Each of these six values has exactly two set bits in four, so the sum filter keeps
			// all of them.
			int[] m_pattern = new int[]{3,5,6,9,10,12};
			Collection<line> tlines = new Collection<line>();
			for(int i=0;i<m_pattern.Length;i++){
				line lin = new line(4,m_pattern[i]);
				if(lin.sum==2){
					tlines.Add(lin);
				}

			}
			Collection<square> squares = new Collection<square>();
			square sq = new square(4);
			line[] ls = new line[4];
			for(int i=0; i<tlines.Count; i++){
				for(int j=0; j<tlines.Count; j++){
					for(int k=0; k<tlines.Count; k++){
						for(int l=0; l<tlines.Count; l++){
							ls[0]=tlines[i];
							ls[1]=tlines[j];
							ls[2]=tlines[k];
							ls[3]=tlines[l];
							// sq is reused across all 6^4 = 1296 row choices, so a copy is stored;
							// adding sq itself would make every entry the same object.
							if(sq.test(ls)) squares.Add(new square(sq));
						}
					}
				}
			}
			// The relative file name puts the output in the current working directory and replaces
			// any earlier file; entries are numbered 0001:, 0002: and so on.
			using (StreamWriter sw = new StreamWriter("tessersquares.txt"))
			 {
				int count=0;
				foreach(square mysq in squares){
					sw.WriteLine((++count).ToString("D4")+": "+mysq.ToString());
				}
			}
			Collection<cube> cubes = new Collection<cube>();
			cube cb = new cube(4);
			square[] sqs = new square[4];
			for(int i=0; i<squares.Count; i++){
				for(int j=0; j<squares.Count; j++){
					for(int k=0; k<squares.Count; k++){
						for(int l=0; l<squares.Count; l++){
							sqs[0]=squares[i];
							sqs[1]=squares[j];
							sqs[2]=squares[k];
							sqs[3]=squares[l];
							if(cb.test(sqs)) cubes.Add(new cube(cb));
						}
					}
				}
			}
			using (StreamWriter sw = new StreamWriter("tessercubes.txt"))
			 {
				int count=0;
				foreach(cube mycb in cubes){
					sw.WriteLine((++count).ToString("D4")+": "+mycb.ToString());
				}
			}
			Collection<tesseract> tesses = new Collection<tesseract>();
			tesseract ts = new tesseract(4);
			cube[] cbs = new cube[2];
			for(int i=0; i<cubes.Count; i++){
				// Starting j at i covers each unordered pair of cubes once, including a cube
				// paired with itself.
				for(int j=i; j<cubes.Count; j++){
					cbs[0]=cubes[i];
					cbs[1]=cubes[j];
					if(ts.test(cbs)) tesses.Add(new tesseract(ts));
				}
			}
			using (StreamWriter sw = new StreamWriter("tesseracts.txt"))
			 {
				int count=0;
				foreach(tesseract mty in tesses){
					sw.WriteLine((++count).ToString("D4")+": "+mty.ToString());
				}
			}

		}
	}
}
