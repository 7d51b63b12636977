using System.Collections.Generic;
using System.Windows.Forms;

namespace TelroTro
	{
	public partial class HypercubeTabpage : TabPage
		{
		public partial class Order04Squares
			{
			/// <summary>
			/// Labels of the six renumbering tables of @dynamic, by table number; table 0 leaves the
			/// square as it is.
			/// </summary>
			private static string[][] trans = { new string[] { "", "DN1 ", "DN2 ", "DN3 ", "DN4 ", "DN5 " } };

			/// <summary>
			/// Fills Sqrs with the 880 magic squares of order 4 (numbers 0..15, magic sum 30), each in
			/// its standard position (the smallest corner top left, the cell right of it below the cell
			/// under it), sorted by their rows.
			/// </summary>
			private void InitSqrs()
				{
				List<int[][]> sqrs = new List<int[][]>();
				int[] s = new int[16];
				bool[] used = new bool[16];
				Fill(s, used, 0, sqrs);
				sqrs.Sort(delegate(int[][] a, int[][] b)
					{
					for (int i = 0; i < 16; i++)
					   if (a[i / 4][i % 4] != b[i / 4][i % 4])
						  return a[i / 4][i % 4] - b[i / 4][i % 4];
					return 0;
					});
				foreach (int[][] sq in sqrs)
				   Sqrs.Add(sq);
				}
			/// <summary>
			/// The order in which Fill places the cells: a step with one cell is free, a step with four
			/// takes what its line of the other three leaves to 30.
			/// </summary>
			private static int[][] steps = { new int[] { 0 }, new int[] { 1 }, new int[] { 2 }, new int[] { 3, 0, 1, 2 },
											 new int[] { 4 }, new int[] { 8 }, new int[] { 12, 0, 4, 8 },
											 new int[] { 5 }, new int[] { 10 }, new int[] { 15, 0, 5, 10 },
											 new int[] { 6 }, new int[] { 9, 3, 6, 12 }, new int[] { 7, 4, 5, 6 }, new int[] { 11, 8, 9, 10 },
											 new int[] { 13, 1, 5, 9 }, new int[] { 14, 2, 6, 10 } };
			/// <summary>
			/// The standard position: the corners 3, 12, 15 above corner 0 and cell 4 above cell 1.
			/// </summary>
			private static int[] below = { -1, -1, -1, 0, 1, -1, -1, -1, -1, -1, -1, -1, 0, -1, -1, 0 };
			/// <summary>
			/// Places the cells from step c on; row 3 and column 3 are checked at the end.
			/// </summary>
			private static void Fill(int[] s, bool[] used, int c, List<int[][]> sqrs)
				{
				if (c == steps.Length)
				   {
				   if (s[12] + s[13] + s[14] + s[15] == 30 && s[3] + s[7] + s[11] + s[15] == 30)
					  {
					  int[][] sq = new int[4][];
					  for (int i = 0; i < 4; i++)
						 sq[i] = new int[] { s[4 * i], s[4 * i + 1], s[4 * i + 2], s[4 * i + 3] };
					  sqrs.Add(sq);
					  }
				   return;
				   }
				int[] st = steps[c];
				for (int v = 0; v < 16; v++)
				   if (!used[v] && (st.Length == 1 || v == 30 - s[st[1]] - s[st[2]] - s[st[3]])
					   && (below[st[0]] < 0 || v > s[below[st[0]]]))
					  {
					  s[st[0]] = v;
					  used[v] = true;
					  Fill(s, used, c + 1, sqrs);
					  used[v] = false;
					  }
				}
			/// <summary>
			/// True when the rows, the columns and both diagonals sum to 30.
			/// </summary>
			private bool magic(int[][] sq)
				{
				int d1 = 0, d2 = 0;
				for (int i = 0; i < 4; i++)
				   {
				   int r = 0, c = 0;
				   for (int j = 0; j < 4; j++)
					  {
					  r += sq[i][j];
					  c += sq[j][i];
					  }
				   if (r != 30 || c != 30)
					  return false;
				   d1 += sq[i][i];
				   d2 += sq[i][3 - i];
				   }
				return d1 == 30 && d2 == 30;
				}
			/// <summary>
			/// The 0-based number in Sqrs of a magic square in any of its eight positions.
			/// </summary>
			private int index(int[][] sq)
				{
				int[][] t = sq;
				for (int r = 0; r < 8; r++)
				   {
				   // a quarter turn, after four of them the mirror image
				   int[][] u = new int[4][];
				   for (int i = 0; i < 4; i++)
					  {
					  u[i] = new int[4];
					  for (int j = 0; j < 4; j++)
						 u[i][j] = r == 4 ? t[j][i] : t[3 - j][i];
					  }
				   t = u;
				   if (t[0][0] < t[0][3] && t[0][0] < t[3][0] && t[0][0] < t[3][3] && t[0][1] < t[1][0])
					  break;
				   }
				for (int k = 0; k < Sqrs.Count; k++)
				   {
				   int i = 0;
				   while (i < 16 && Sqrs[k][i / 4][i % 4] == t[i / 4][i % 4])
					  i++;
				   if (i == 16)
					  return k;
				   }
				return -1;
				}
			/// <summary>
			/// The squares that the transformations in the table heads of group make of sq, in the
			/// rows htmlTableContent prints, and the renumbering label of each row. True when all of
			/// them are magic.
			/// </summary>
			private bool GroupTest(int group, int[][] sq, out int[][][][] grp, out string[] grpdsc)
				{
				int[][] Y;
				switch (group)
				   {
				   case 0:
				   case 1:
					  // a row per renumbering table; group 0 lists the eight vectorial images, group 1
					  // the square, its #[1,0] and the #[1,0] of its renumberings 1 and 2, each with
					  // its @[2,1]_2[0,3,2,1]
					  grp = new int[6][][][];
					  grpdsc = trans[0];
					  for (int i = 0; i < 6; i++)
						 {
						 Y = @dynamic(i, sq);
						 grp[i] = new int[8][][];
						 for (int k = 0; k < 8; k++)
							grp[i][k] = group == 0 ? vectorial(k, Y, false)
							   : (k % 2 == 0 ? Member(k / 2, Y) : vectorial(3, Member(k / 2, Y), false));
						 }
					  break;
				   case 2:
					  // the square and its renumbering 5, each with its #[1,0] and the renumbering 1 of that,
					  // and each of these with its @[2,1]_2[0,3,2,1]
					  grpdsc = new string[] { trans[0][0], trans[0][5] };
					  grp = new int[2][][][];
					  for (int i = 0; i < 2; i++)
						 {
						 Y = @dynamic(i == 0 ? 0 : 5, sq);
						 int[][] S = componentSwap(Y);
						 int[][] D = @dynamic(1, S);
						 grp[i] = new int[][][] { Y, vectorial(3, Y, false), S, vectorial(3, S, false), D, vectorial(3, D, false) };
						 }
					  break;
				   case 3:
				   case 4:
				   case 5:
					  // the square and its renumbering 2 (group 3), or that renumbering moved by @[0,2]
					  // (renumbering 2 in group 4, 5 in group 5)
					  grpdsc = new string[] { trans[0][0], trans[0][group == 5 ? 5 : 2] };
					  Y = @dynamic(group == 5 ? 5 : 2, sq);
					  if (group > 3)
						 Y = vectorial(4, Y, false);
					  grp = new int[][][][] { new int[][][] { sq, vectorial(3, sq, false) }, new int[][][] { Y, vectorial(3, Y, false) } };
					  break;
				   default:
					  grpdsc = new string[] { trans[0][0] };
					  grp = new int[][][][] { new int[][][] { sq, vectorial(3, sq, false) } };
					  break;
				   }
				foreach (int[][][] row in grp)
				   foreach (int[][] s in row)
					  if (!magic(s))
						 return false;
				return true;
				}
			/// <summary>
			/// Column pair m of group 1: the square, then the #[1,0] of its renumberings 0, 1 and 2.
			/// </summary>
			private static int[][] Member(int m, int[][] Y)
				{
				return m == 0 ? Y : componentSwap(@dynamic(m - 1, Y));
				}
			}
		}
	}
