/*
 * Writes HTML pages of magic-square listings. HtmlWrite and HtmlSquareWrite lay a collection of
 * hypercubes out in a table, two or four per row. Each group of cubes takes three rows: a caption
 * from kopstring and historic, the cube's own HtmlString output, and its cleaned
 * QualificationString. The nested Order04Squares does all its work in its constructor: it scans
 * the squares in Sqrs once for each group index from 0 to 7 and writes one table per group to a
 * file in the user's documents folder. It shares a found list with htmlTableContent so that
 * positions already recorded are skipped. The static fields are shared by every HypercubeTabpage
 * instance.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.ObjectModel;

namespace TelroTro
   {
   /// <summary>"HypercubeTabpage" inherits from "TabPage"
   /// </summary>
   public partial class HypercubeTabpage : TabPage
      {
      /// <summary>
      /// Writes cubes side by side in pairs: the first row of a pair holds the captions, the second
      /// the HtmlString output of both cubes, the third their qualification text. The StreamWriter
      /// overwrites any existing file, and the using block closes it even if a write throws.
      /// </summary>
      private void HtmlWrite(string file, Collection<Hypercube<Numeric<int>, int>> cubes)
         {
         using (StreamWriter writ = new StreamWriter(file))
            {
            // Every page opens with the same fixed block: HTML comments that carry the target
            // path, then the meta tags, the stylesheet link and the caption lines.
            writ.WriteLine("<html>");
			writ.WriteLine("<!--    Author: J. Doe			-->");
			writ.WriteLine("<!--      Date: 2001.01.08				-->");
			writ.WriteLine("<!-- directory: Encyclopedia/DataBase	-->");
			writ.WriteLine("<!--      file: " + file + "		-->");
	        writ.WriteLine("<head>");
	        writ.WriteLine("<title></title>");
	        writ.WriteLine("<meta name=\"GENERATOR\" content=\"Microsoft Developer Studio\" />");
	        writ.WriteLine("<meta name=\"keywords\" content=\"Magic Encyclopedia (encyclopedia index DataBase),");
			writ.WriteLine("			listings of magic squares,");
			writ.WriteLine("			magic square, magic cube, magic tesseract, magic hypercube,");
	        writ.WriteLine("			square, cube, tesseract, hypercube\" />");
	        writ.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\" />");
			writ.WriteLine("<link rel='stylesheet' type='text/css' href='../Encyclopedia.css' />");
	        writ.WriteLine("</head>");
	        writ.WriteLine("<body><center>");
			writ.WriteLine("<b class='head'><br/>The Magic Encyclopedia &#153 DataBase</b>");
			writ.WriteLine("<b class='caption'><br/><br/>");
			writ.WriteLine("	Knightjump cubes order 4<br/></b>");
				writ.WriteLine("<b class='author'>	(by Jane Doe)</b>");
			writ.WriteLine("<b class='text'><br/><br/>");
			writ.WriteLine("</b><br/><br/>");
			writ.WriteLine("<table border='5' cellspacing='5' width='100%'>");
			for (int i = 0; i < cubes.Count; i += 2)
			   {
			   writ.WriteLine("<tr>");
			   writ.WriteLine("<td class='defobject' colspan='4' height='40'>");
			   writ.WriteLine(cubes[i].kopstring);
			   // historic is optional: when it is null nothing is added, otherwise it follows the
			   // caption on a new line.
			   if (cubes[i].historic != null)
			      writ.WriteLine("<br/>" + cubes[i].historic);
			   writ.WriteLine("</td>");
			   writ.WriteLine("<td class='defobject' colspan='4' height='40'>");
			   // Guards each access to the right-hand cube. With 5 cubes the last pass has i = 4,
			   // and 4 < 4 is false, so the right-hand cells are written empty but still present
			   // and the row keeps two cells.
			   if (i < cubes.Count - 1)
			      {
			      writ.WriteLine(cubes[i + 1].kopstring);
			      if (cubes[i + 1].historic != null)
			         writ.WriteLine("<br/>" + cubes[i + 1].historic);
			      }
			   writ.WriteLine("</td>");
			   writ.WriteLine("</tr>");
			   writ.WriteLine("<tr>");
			   // The HtmlString output goes between the row tags as it stands, so its markup
			   // decides the cells of this row.
			   writ.WriteLine(cubes[i].HtmlString());
			   if (i < cubes.Count - 1) writ.WriteLine(cubes[i + 1].HtmlString());
			   writ.WriteLine("</tr>");
			   writ.WriteLine("<tr>");
			   writ.WriteLine("<td class='qualification' colspan='4' height='80'>");
			   // Leading and trailing whitespace is removed first, then each tab becomes a line
			   // break and each CRLF a space, so the text reads as separate lines in the cell.
			   // extrainfo is appended unchanged.
			   string qual = cubes[i].QualificationString().Trim().Replace("	", "<br/>").Replace("\r\n", " ");
			   writ.WriteLine(qual + cubes[i].extrainfo);
			   writ.WriteLine("</td>");
			   writ.WriteLine("<td class='qualification' colspan='4' height='80'>");
			   if (i < cubes.Count - 1)
			      {
			      qual = cubes[i + 1].QualificationString().Trim().Replace("	", "<br/>").Replace("\r\n", " ");
			      writ.WriteLine(qual + cubes[i + 1].extrainfo); 
			      }
			   writ.WriteLine("</td>");
			   writ.WriteLine("</tr>");
	 	      }
			writ.WriteLine("</table><br/><br/>");
            writ.WriteLine("</center>");
            writ.WriteLine("</body>");
            writ.WriteLine("</html>");
            }
         }
      /// <summary>
      /// Same layout as HtmlWrite, but with four cubes per row and without extrainfo. The
      /// collection must hold at least one cube, because cubes[0] is read before the loop and an
      /// empty collection throws there. Each slot after the first has its own guard, so with 6
      /// cubes the pass at i = 4 fills cells for cubes 4 and 5 and leaves the other two empty.
      /// </summary>
      private void HtmlSquareWrite(string file, Collection<Hypercube<Numeric<int>, int>> cubes)
         {
         using (StreamWriter writ = new StreamWriter(file))
            {
            writ.WriteLine("<html>");
			writ.WriteLine("<!--    Author: J. Doe			-->");
			writ.WriteLine("<!--      Date: 2001.01.08				-->");
			writ.WriteLine("<!-- directory: Encyclopedia/DataBase	-->");
			writ.WriteLine("<!--      file: " + file + "		-->");
	        writ.WriteLine("<head>");
	        writ.WriteLine("<title></title>");
	        writ.WriteLine("<meta name=\"GENERATOR\" content=\"Microsoft Developer Studio\" />");
	        writ.WriteLine("<meta name=\"keywords\" content=\"Magic Encyclopedia (encyclopedia index DataBase),");
			writ.WriteLine("			listings of magic squares,");
			writ.WriteLine("			magic square, magic cube, magic tesseract, magic hypercube,");
	        writ.WriteLine("			square, cube, tesseract, hypercube\" />");
	        writ.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\" />");
			writ.WriteLine("<link rel='stylesheet' type='text/css' href='../Encyclopedia.css' />");
	        writ.WriteLine("</head>");
	        writ.WriteLine("<body><center>");
			writ.WriteLine("<b class='head'><br/>The Magic Encyclopedia &#153 DataBase</b>");
			writ.WriteLine("<b class='caption'><br/><br/>");
			writ.WriteLine("	Knightjump square order 8<br/></b>");
				writ.WriteLine("<b class='author'>	(by Jane Doe)</b>");
			writ.WriteLine("<b class='text'><br/><br/>");
			writ.WriteLine("</b><br/><br/>");
			writ.WriteLine("<table border='5' cellspacing='5' width='100%'>");
			// Only the first cube's caption decides the mode for the whole page. When it contains
			// KTS, captions are written unchanged and historic text is shown. Otherwise colons and
			// " and " in captions become line breaks, and historic text is left out.
			bool knightsquare = cubes[0].kopstring.IndexOf("KTS") >= 0;
			string height = knightsquare ? "'80'": "'80'";
			for (int i = 0; i < cubes.Count; i += 4)
			   {
			   writ.WriteLine("<tr>");
			   writ.WriteLine("<td class='defobject' height=" + height + " width='25%'>");
			   writ.WriteLine(knightsquare ? cubes[i].kopstring :
			       cubes[i].kopstring.Replace(":", "<br>").Replace(" and ", "<br>and "));
			   // historic is bracketed and split: " and " starts a new line, and each colon closes
			   // the bracket and opens a parenthesis, so "A:B" becomes "[A]<br>(B)".
			   if (knightsquare && cubes[i].historic != null)
			      writ.WriteLine("<br/>[" + cubes[i].historic.Replace(" and ", "<br>and ").Replace(":", "]<br>(") + ")");
			   writ.WriteLine("</td>");
			   writ.WriteLine("<td class='defobject' width='25%'>");
			   if (i < cubes.Count - 1)
			      {
			      writ.WriteLine(knightsquare ? cubes[i + 1].kopstring :
					   cubes[i + 1].kopstring.Replace(":", "<br>").Replace(" and ", "<br>and "));
			      if (knightsquare && cubes[i + 1].historic != null)
			         writ.WriteLine("<br/>[" + cubes[i + 1].historic.Replace(" and ", "<br>and ").Replace(":", "]<br>(") + ")");
			      }
			   writ.WriteLine("</td>");
			   writ.WriteLine("<td class='defobject' width='25%'>");
			   if (i < cubes.Count - 2)
			      {
			      writ.WriteLine(knightsquare ? cubes[i + 2].kopstring :
					   cubes[i + 2].kopstring.Replace(":", "<br>").Replace(" and ", "<br>and "));
			      if (knightsquare && cubes[i + 2].historic != null)
			         writ.WriteLine("<br/>[" + cubes[i + 2].historic.Replace(" and ", "<br>and ").Replace(":", "]<br>(") + ")");
			      }
			   writ.WriteLine("</td>");
			   writ.WriteLine("<td class='defobject' width='25%'>");
			   if (i < cubes.Count - 3)
			      {
			      writ.WriteLine(knightsquare ? cubes[i + 3].kopstring :
					   cubes[i + 3].kopstring.Replace(":", "<br>").Replace(" and ", "<br>and "));
			      if (knightsquare && cubes[i + 3].historic != null)
			         writ.WriteLine("<br/>[" + cubes[i + 3].historic.Replace(" and ", "<br>and ").Replace(":", "]<br>(") + ")");
			      }
			   writ.WriteLine("</td>");
			   writ.WriteLine("</tr>");
			   writ.WriteLine("<tr>");
			   writ.WriteLine(cubes[i].HtmlString());
			   if (i < cubes.Count - 1) writ.WriteLine(cubes[i + 1].HtmlString());
			   if (i < cubes.Count - 2) writ.WriteLine(cubes[i + 2].HtmlString());
			   if (i < cubes.Count - 3) writ.WriteLine(cubes[i + 3].HtmlString());
			   writ.WriteLine("</tr>");
			   writ.WriteLine("<tr>");
			   writ.WriteLine("<td class='qualification' height='80'>");
			   string qual = cubes[i].QualificationString().Trim().Replace("	", "<br/>").Replace("\r\n", " ");
			   writ.WriteLine(qual);
			   writ.WriteLine("</td>");
			   writ.WriteLine("<td class='qualification'>");
			   if (i < cubes.Count - 1)
			      {
			      qual = cubes[i + 1].QualificationString().Trim().Replace("	", "<br/>").Replace("\r\n", " ");
			      writ.WriteLine(qual);
			      }
			   writ.WriteLine("</td>");
			   writ.WriteLine("<td class='qualification'>");
			   if (i < cubes.Count - 2)
			      {
			      qual = cubes[i + 2].QualificationString().Trim().Replace("	", "<br/>").Replace("\r\n", " ");
			      writ.WriteLine(qual);
			      }
			   writ.WriteLine("</td>");
			   writ.WriteLine("<td class='qualification'>");
			   if (i < cubes.Count - 3)
			      {
			      qual = cubes[i + 3].QualificationString().Trim().Replace("	", "<br/>").Replace("\r\n", " ");
			      writ.WriteLine(qual);
			      }
			   writ.WriteLine("</td>");
			   writ.WriteLine("</tr>");
	 	      }
			writ.WriteLine("</table><br/><br/>");
            writ.WriteLine("</center>");
            writ.WriteLine("</body>");
            writ.WriteLine("</html>");
            }
         }
   
//////////////// end methods /////////////////
//////////////// begin fields ////////////////

 	  private static Collection<int>[] data = null;

	  /// <summary>
	  /// Static, so one count is shared by every HypercubeTabpage instance.
	  /// </summary>
	  private static int cubinit = -5;							// number of tried cubes (-5: not tried yet)

	  private static bool iterok = false;						// to break out of iteration
	  
	  /// <summary>
	  /// Public and static, so code outside the class can set it without holding a tab page
	  /// instance.
	  /// </summary>
	  public static bool iterationStop = false;					// to stop iteration

	  private static bool DispSums = false;						// display options

//////////////// end  fields /////////////////
/////////////// nested class /////////////////
	  public partial class Order04Squares
		{
		/// <summary>
		/// Squares scanned by the constructor, each read as a 4 by 4 jagged array. Its position k
		/// plus one is the number shown in table titles.
		/// </summary>
		private Collection<int[][]> Sqrs = new Collection<int[][]>();
		/// <summary>
		/// Constructing the object writes the group report file. InitSqrs runs first because the
		/// scan below reads Sqrs. Each group index from 0 to 7 gets its own table. The previous
		/// group's table is closed before the next heading opens a new one, and the last table is
		/// closed after the loop.
		/// </summary>
		public Order04Squares()
			{
			InitSqrs();
			string[] grpdsc;
			Collection<int> found = new Collection<int>();
			Collection<int[][]> done = new Collection<int[][]>();
			int i, k, n;
			int[][][][] grp;
			int[][] T;
			// SpecialFolder.Personal resolves to the user's documents folder, and the file is
			// overwritten on each construction.
			string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			path = Path.Combine(path, "SquaresOrder_4_Groups.html");
			// Created outside the try, so if opening the file throws there is nothing to dispose.
			// The finally block closes the writer on any later failure.
			StreamWriter writ = new StreamWriter(path);
			try
			   {
			   writ.WriteLine("<html>");
			   writ.WriteLine("<head>");
			   writ.WriteLine("<title>Order 04 square group theory</title>");
			   writ.WriteLine("<meta name=\"GENERATOR\" content=\"Microsoft Developer Studio\"/>");
			   writ.WriteLine("<meta name=\"keywords\" content=\"Magic Encyclopedia (multiplication),");
			   writ.WriteLine("		magic square, magic cube, magic tesseract, magic hypercube,");
			   writ.WriteLine("		square, cube, tesseract, hypercube\"/>");
			   writ.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\"/>");
			   writ.WriteLine("<link rel=\"stylesheet\" type=\"text/css\" href=\"Encyclopedia.css\"/>");
			   writ.WriteLine("</head>");
			   writ.WriteLine("<body>");
			   for (i = 0; i < 8; i++)
				  {
				  if (i > 0) writ.WriteLine("</table>");
				  htmlTableHeading(writ, i);
				  // found holds the index() value of every square written so far, and k is
				  // compared against those values, so positions already recorded are skipped for
				  // this and all later groups.
				  for (k = 0; k < Sqrs.Count; k++)
					 if (found.IndexOf(k) < 0 && GroupTest(i, Sqrs[k], out grp, out grpdsc))
						{
						// The title is the position plus one, zero-padded to three digits: k = 6
						// gives 007.
						htmlTableHead((k + 1).ToString("D3"), writ, i);
						htmlTableContent(found, grp, writ, i);
						// Tries each transform n: dynamic relabels the square's values with table
						// n, then componentSwap swaps the two base-4 digits of each value. dynamic
						// has only tables 0 to 5, so grp must have at most six rows here.
						for (n = 0; n < grp.Length; n++)
						   {
						   T = componentSwap(@dynamic(n, Sqrs[k]));
						   // Short-circuit order matters here. GroupTest runs only for a magic
						   // result that is not yet found, and when it runs it replaces grp.
						   // Because the loop condition reads grp.Length on each pass, the bound
						   // follows the newest group.
						   if (magic(T) && found.IndexOf(index(T)) < 0 && GroupTest(i, T, out grp, out grpdsc))
 							  {
							  // The title names the transform and the source square with the
							  // #[1,0] suffix, the same suffix the listing cells use for the
							  // component-swapped square.
							  htmlTableHead("( " + trans[0][n] + (k + 1).ToString("D3") + " )#[1,0]", writ, i);
							  htmlTableContent(found, grp, writ, i);
							  }
						   }
						done.Add(Sqrs[k]);
						}
				  }
			   writ.WriteLine("</table>");
			   writ.WriteLine("</body>");
			   writ.WriteLine("</html>");
			   }
			finally
			   {
			   if (writ != null) writ.Dispose();
			   }
		     }
		  /// <summary>
		  /// Opens the table for one group and writes its column layout and heading row. Groups 0
		  /// and 1 get nine columns and groups 2 to 5 get eight. Any other group gets only the
		  /// opening table tag, so groups 6 and 7 have no heading row.
		  /// </summary>
		  private static void htmlTableHeading(StreamWriter writ, int group)
			 {
			 writ.WriteLine("<table border=\"5\" cellspacing=\"5\" width=\"100%\">");
			 switch (group)
				{
				case 0:
				   writ.WriteLine("<colgroup span=\"9\">");
				   writ.WriteLine("<col width=\"20%\"/>");
				   writ.WriteLine("<col width=\"10%\"/><col width=\"10%\"/><col width=\"10%\"/><col width=\"10%\"/>");
				   writ.WriteLine("<col width=\"10%\"/><col width=\"10%\"/><col width=\"10%\"/><col width=\"10%\"/>");
				   writ.WriteLine("</colgroup>");
				   writ.WriteLine("<tr>");
				   writ.WriteLine("<th colspan=\"9\">");
				   writ.WriteLine("	{DN(<sub>2</sub>N<sub>1</sub>*<sub>2</sub>N<sub>4</sub>,<sub>2</sub>N<sub>2</sub>*<sub>2</sub>N<sub>2</sub>)} {@[2,1]_1[0,3,2,1]} {_3[0,3,2,1]}");
				   writ.WriteLine("</th>");
				   writ.WriteLine("</tr>");
				   break;
				case 1:
				   writ.WriteLine("<colgroup span=\"9\">");
				   writ.WriteLine("<col width=\"20%\"/>");
				   writ.WriteLine("<col width=\"10%\"/><col width=\"10%\"/><col width=\"10%\"/><col width=\"10%\"/>");
				   writ.WriteLine("<col width=\"10%\"/><col width=\"10%\"/><col width=\"10%\"/><col width=\"10%\"/>");
				   writ.WriteLine("</colgroup>");
				   writ.WriteLine("<tr>");
				   writ.WriteLine("<th colspan=\"9\">");
				   writ.WriteLine("	{DN(<sub>2</sub>N<sub>1</sub>*<sub>2</sub>N<sub>4</sub>,<sub>2</sub>N<sub>2</sub>*<sub>2</sub>N<sub>2</sub>)} {@[2,1]_2[0,3,2,1]}");
				   writ.WriteLine("</th>");
				   writ.WriteLine("</tr>");
				   break;
				case 2:
				case 3:
				case 4:
				case 5:
				   writ.WriteLine("<colgroup span=\"8\">");
				   writ.WriteLine("<col width=\"20%\"/>");
				   writ.WriteLine("<col width=\"10%\"/><col width=\"10%\"/><col width=\"10%\"/><col width=\"10%\"/>");
				   writ.WriteLine("<col width=\"20%\"/>");
				   writ.WriteLine("<col width=\"10%\"/><col width=\"10%\"/>");
				   writ.WriteLine("</colgroup>");
				   writ.WriteLine("<tr>");
				   writ.WriteLine("<th colspan=\"8\">");
				   writ.WriteLine("	{N<sub>4</sub>,{<sub>2</sub>N<sub>1</sub> <sub>2</sub>N<sub>4</sub>} (N<sub>2</sub> N<sub>2</sub>))} {#[1,0]} {<sub>2</sub>N<sub>1</sub> <sub>2</sub>N<sub>4</sub>}");
				   writ.WriteLine("</th>");
				   writ.WriteLine("</tr>");
				   break;
				default: break;
				}
			 }
		  /// <summary>
		  /// Writes one table row for each row of grp and one listing cell for each square in it,
		  /// and records each square's index in fnd, which is the constructor's found list. The
		  /// first cell of each row is a commentary label chosen by group. For groups 4 and 5, rows
		  /// after the first get a two-row label plus two fixed cells, and the row is ended at that
		  /// point, before the listing cells.
		  /// </summary>
		  private void htmlTableContent(Collection<int> fnd, int[][][][] grp, StreamWriter writ, int group)
			 {
			 for (int i = 0; i < grp.Length; i++)
				{
				writ.WriteLine("<tr>");
				for (int k = 0; k < grp[i].Length; k++)
				   {
				   // Added for every square written without checking for an existing entry, so fnd
				   // can hold duplicates. The constructor only tests membership.
				   int ind = index(grp[i][k]);
				   fnd.Add(ind);
				   if (k == 0)
					  switch (group)
						 {
						 case 0:
						 case 1:
						    // The digits 4, 2 and 1 in the label become subscripts. The inserted
						    // tags contain no digits, so later replacements never alter earlier
						    // ones.
						    writ.WriteLine("<td class=\"commentary\">"
								   + trans[0][i].Replace("4", "<sub>4</sub>").Replace("2", "<sub>2</sub>").Replace("1", "<sub>1</sub>") + "</td>");
						    break;
						 case 2:
						    // Group 2 uses label 0 on the first row and label 5 on the others.
						    // Groups 3 and 4 use label 2 and group 5 uses label 5 in the same way.
						    writ.WriteLine("<td class=\"commentary\">"
								   + trans[0][i == 0 ? 0 : 5].Replace("4", "<sub>4</sub>").Replace("2", "<sub>2</sub>").Replace("1", "<sub>1</sub>") + "</td>");
						    break;
						 case 3:
						    writ.WriteLine("<td class=\"commentary\">"
								   + trans[0][i == 0 ? 0 : 2].Replace("4", "<sub>4</sub>").Replace("2", "<sub>2</sub>").Replace("1", "<sub>1</sub>") + "</td>");
						    break;
						 case 4:
						    if (i > 0)
							   {
							   writ.WriteLine("<td class=\"commentary\" rowspan=\"2\">"
									  + trans[0][i == 0 ? 0 : 2].Replace("4", "<sub>4</sub>").Replace("2", "<sub>2</sub>").Replace("1", "<sub>1</sub>") + "</td>");
							   writ.WriteLine("<td class=\"commentary\">@[0,2]</td>");
							   writ.WriteLine("<td class=\"commentary\">@[0,2]@[2,1]_2[0,3,2,1]</td>");
							   writ.WriteLine("</tr>");
							   }
						    else writ.WriteLine("<td class=\"commentary\">"
								   + trans[0][i == 0 ? 0 : 2].Replace("4", "<sub>4</sub>").Replace("2", "<sub>2</sub>").Replace("1", "<sub>1</sub>") + "</td>");
						    break;
						 case 5:
						    if (i > 0)
							   {
							   writ.WriteLine("<td class=\"commentary\" rowspan=\"2\">"
									  + trans[0][i == 0 ? 0 : 5].Replace("4", "<sub>4</sub>").Replace("2", "<sub>2</sub>").Replace("1", "<sub>1</sub>") + "</td>");
							   writ.WriteLine("<td class=\"commentary\">@[0,2]</td>");
							   writ.WriteLine("<td class=\"commentary\">@[0,2]@[2,1]_2[0,3,2,1]</td>");
							   writ.WriteLine("</tr>");
							   }
						    else writ.WriteLine("<td class=\"commentary\">"
								   + trans[0][i == 0 ? 0 : 5].Replace("4", "<sub>4</sub>").Replace("2", "<sub>2</sub>").Replace("1", "<sub>1</sub>") + "</td>");
						    break;
						 default: break;
						 }
				   // Group 2 also gets a label before the fifth square of each row, taken from
				   // entry 1 of the first trans row.
				   if (k == 4 && group == 2) writ.WriteLine("<td class=\"commentary\">"
						  + trans[0][1].Replace("4", "<sub>4</sub>").Replace("2", "<sub>2</sub>").Replace("1", "<sub>1</sub>") + "</td>");
				   writ.WriteLine("<td class=\"listing\">");
				   // Each listing cell starts with the index plus one as three digits. Then come
				   // the square's 16 entries as two-digit numbers, so 7 prints as 07,
				   // tab-separated with a break after each row of four.
				   writ.Write((ind + 1).ToString("D3") + "<br/>");
				   for (int j = 0; j < 4; j++)
					  {
					  for (int l = 0; l < 4; l++)
						 writ.Write(grp[i][k][j][l].ToString("D2") + (l == 3 ? "<br/>" : "	"));
					  }
				   // The component-swapped square is listed by number with #[1,0] only if magic
				   // accepts it; otherwise the cell shows just the square.
				   int[][] other = componentSwap(grp[i][k]);
				   if (magic(other)) writ.Write((index(other) + 1).ToString("D3") + "#[1,0]<br/>");
				   writ.WriteLine();
				   writ.WriteLine("</td>");
				   }
				writ.WriteLine("</tr>");
				}
			 }
		  /// <summary>
		  /// Writes the title rows that come before a square's group rows, with a layout that
		  /// depends on the group. Group 0 writes three rows of fixed transform labels. Group 1
		  /// writes two rows that also repeat Title with labels from trans. Any group above 5 gets
		  /// a single listing cell and one commentary cell.
		  /// </summary>
		  private static void htmlTableHead(string Title, StreamWriter writ, int group)
			 {
			 switch (group)
				{
				case 0:
				   writ.WriteLine("<tr>");
				   writ.WriteLine("<td class=\"listing\" rowspan=\"2\" colspan=\"3\">");
				   writ.WriteLine(Title);
				   writ.WriteLine("</td>");
				   writ.WriteLine("<td class=\"commentary\" colspan=\"2\">@[2,1]_1[0,3,2,1]</td>");
				   writ.WriteLine("<td class=\"commentary\" colspan=\"2\">(@[2,1]_1[0,3,2,1])<sup>2</sup></td>");
				   writ.WriteLine("<td class=\"commentary\" colspan=\"2\">(@[2,1]_1[0,3,2,1])<sup>3</sup></td>");
				   writ.WriteLine("</tr>");
				   writ.WriteLine("<tr>");
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\">_3[0,3,2,1]</td>");
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\">_3[0,3,2,1]</td>");
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\">_3[0,3,2,1]</td>");
				   writ.WriteLine("</tr>");
				   writ.WriteLine("<tr>");
				   writ.WriteLine("<td class=\"commentary\"/>");					
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\">_3[0,3,2,1]</td>");
				   writ.WriteLine("<td class=\"commentary\">@[2,1]_1[0,3,2,1]</td>");
				   writ.WriteLine("<td class=\"commentary\">@[2,1]_2[0,3,2,1]</td>");
				   writ.WriteLine("<td class=\"commentary\">@[0,2]</td>");
				   writ.WriteLine("<td class=\"commentary\">@[0,2]_3[0,3,2,1]</td>");
				   writ.WriteLine("<td class=\"commentary\">@[2,3]_1[0,3,2,1]</td>");
				   writ.WriteLine("<td class=\"commentary\">@[2,3]_2[0,3,2,1]</td>");
				   writ.WriteLine("</tr>");
				   break;
				case 1:
				   writ.WriteLine("<tr>");
				   writ.WriteLine("<td class=\"listing\" rowspan=\"2\">");
				   writ.WriteLine(Title);
				   writ.WriteLine("<td class=\"commentary\" colspan=\"2\"/>");
				   writ.WriteLine("( " + trans[0][0] + Title + " )");
				   writ.WriteLine("</td>");
				   writ.WriteLine("<td class=\"commentary\" colspan=\"2\"/>");
				   writ.WriteLine("( " + trans[0][0] + Title + " )#[1,0]");
				   writ.WriteLine("</td>");
				   writ.WriteLine("<td class=\"commentary\" colspan=\"2\"/>");
				   writ.WriteLine("( " + trans[0][1] + Title + " )#[1,0]");
				   writ.WriteLine("</td>");
				   writ.WriteLine("<td class=\"commentary\" colspan=\"2\"/>");
				   writ.WriteLine("( " + trans[0][2] + Title + " )#[1,0]");
				   writ.WriteLine("</td>");
				   writ.WriteLine("</tr>");
				   writ.WriteLine("<tr>");
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\">@[2,1]_2[0,3,2,1]</td>");
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\">@[2,1]_2[0,3,2,1]</td>");
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\">@[2,1]_2[0,3,2,1]</td>");
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\">@[2,1]_2[0,3,2,1]</td>");
				   writ.WriteLine("</tr>");
				   break;
				case 2:
				   writ.WriteLine("<tr>");
				   writ.WriteLine("<td class=\"listing\">");
				   writ.WriteLine(Title);
				   writ.WriteLine("</td>");
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\">@[2,1]_2[0,3,2,1]</td>");
				   writ.WriteLine("<td class=\"commentary\" colspan=\"2\">#[1,0]</td>");
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\">@[2,1]_2[0,3,2,1]</td>");
				   writ.WriteLine("</tr>");
				   break;
				case 3:
				   writ.WriteLine("<tr>");
				   writ.WriteLine("<td class=\"listing\">");
				   writ.WriteLine(Title);
				   writ.WriteLine("</td>");
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\">@[2,1]_2[0,3,2,1]</td>");
				   writ.WriteLine("</tr>");
				   break;
				case 4:
				case 5:
				   writ.WriteLine("<tr>");
				   writ.WriteLine("<td class=\"listing\">");
				   writ.WriteLine(Title);
				   writ.WriteLine("</td>");
				   writ.WriteLine("<td class=\"commentary\"/>");
				   writ.WriteLine("<td class=\"commentary\">@[2,1]_2[0,3,2,1]</td>");
				   writ.WriteLine("</tr>");
				   break;
				default:
				   writ.WriteLine("<tr>");
				   writ.WriteLine("<td class=\"listing\">");
				   writ.WriteLine(Title);
				   writ.WriteLine("</td>");
				   writ.WriteLine("<td class=\"commentary\">@[2,1]_2[0,3,2,1]</td>");
				   writ.WriteLine("</tr>");
				   break;
				}
			 }
		  /// <summary>
		  /// Relabels every value of a square through table tr. Value v is looked up at row v / 4,
		  /// column v % 4, and one is subtracted, so entries must be 0 to 15 and tr must be 0 to 5.
		  /// Table 0 gives v back unchanged. With table 1, v = 5 reads row 1, column 1, which is 6,
		  /// and becomes 5; v = 2 reads 9 and becomes 8. A new array is returned and sqr is not
		  /// changed.
		  /// </summary>
		  private static int[][] @dynamic(int tr, int[][] sqr)
			 {
			 int[][][] nums = { new int[][] { new int[] { 1, 2, 3, 4 }, new int[] { 5, 6, 7, 8 }, new int[] { 9, 10, 11, 12 }, new int[] { 13, 14, 15, 16 } },
								new int[][] { new int[] { 1, 2, 9, 10 }, new int[] { 3, 4, 11, 12 }, new int[] { 5, 6, 13, 14 }, new int[] { 7, 8, 15, 16 } },
								new int[][] { new int[] { 1, 2, 5, 6 }, new int[] { 3, 4, 7, 8 }, new int[] { 9, 10, 13, 14 }, new int[] { 11, 12, 15, 16 } },
								new int[][] { new int[] { 1, 2, 5, 6 }, new int[] { 9, 10, 13, 14 }, new int[] { 3, 4, 7, 8 }, new int[] { 11, 12, 15, 16 } },
								new int[][] { new int[] { 1, 2, 9, 10 }, new int[] { 5, 6, 13, 14 }, new int[] { 3, 4, 11, 12 }, new int[] { 7, 8, 15, 16 } },
								new int[][] { new int[] { 1, 2, 3, 4 }, new int[] { 9, 10, 11, 12 }, new int[] { 5, 6, 7, 8 }, new int[] { 13, 14, 15, 16 } } };
			 int[][] Tris = new int[4][];
			 for (int i = 0; i < 4; i++)
				{
				Tris[i] = new int[4];
				for (int j = 0; j < 4; j++)
				   Tris[i][j] = nums[tr][sqr[i][j] / 4][sqr[i][j] % 4] - 1;
				}
			 return Tris;
			 }
		  /// <summary>
		  /// Builds a shifted and reflected copy of a square for vc from 0 to 7. vc / 2 picks a
		  /// column and row offset from v, and each result cell takes the input at those offsets
		  /// modulo 4. Odd vc places rows through m, and vc 1, 2, 5 and 6 place columns through m.
		  /// m keeps index 0 and swaps 1 with 3. For vc = 3 the offset is two columns and one row
		  /// with rows reflected, so result row 0 is input row 1 read from column 2 around to
		  /// column 1.
		  /// </summary>
		  private static int[][] vectorial(int vc, int[][] sqr, bool nat)
			 {
			 int[] m = new int[] { 0, 3, 2, 1 };
			 int[][] v = new int[][] { new int[2] { 0, 0 }, new int[2] { 2, 1 }, new int[2] { 0, 2 }, new int[2] { 2, 3 } };
			 bool hc = (vc == 1 || vc == 2 || vc == 5 || vc == 6);
			 bool rc = (vc == 1 || vc == 3 || vc == 5 || vc == 7);
			 int[][] Vec = new int[4][];
			 for (int i = 0; i < 4; i++)
				{
				// Row storage is allocated at its target index, so m being a permutation is what
				// fills all four rows.
				Vec[rc ? m[i] : i] = new int[4];
				for (int j = 0; j < 4; j++)
				   Vec[rc ? m[i] : i][hc ? m[j] : j] = sqr[(i + v[vc / 2][1]) % 4][(j + v[vc / 2][0]) % 4];
				}
			 return Vec;
			 }
		  /// <summary>
		  /// Swaps the two base-4 digits of each entry: v = 4a + b becomes 4b + a, so 6 (a = 1, b =
		  /// 2) becomes 9. Applying it twice gives the square back, and for entries 0 to 15 the
		  /// result also lies in 0 to 15.
		  /// </summary>
		  private static int[][] componentSwap(int[][] sqr)
			 {
			 int[][] s = new int[4][];
			 for (int i = 0; i < 4; i++)
				{
				s[i] = new int[4];
				for (int j = 0; j < 4; j++)
				   s[i][j] = ((sqr[i][j] & 3) << 2) + (sqr[i][j] >> 2);
				}
			 return s;
			 }

	     }
      }// end Class HypercubeTabpage: TabPage 
   }// end namespace TelroTro
