/*
 * Writes one block of a magic-square check sheet into an Excel XML Spreadsheet 2003 worksheet as
 * Row and Cell elements. Most cells carry R1C1 relative formulas, so the spreadsheet recomputes
 * every check sum itself. writeSquare writes rows strictly from top to bottom: optional parameter
 * rows through writeParameterRows, a merged title row, then one extra diagonal row when power is 2
 * or two when it is 3, a heading row, order data rows, and one to power column-sum rows. Inside
 * each row it loops over lefts, so several copies of the square sit side by side in the same sheet
 * rows. The ss:Index on the first cell of each copy fixes its column. Sums are given for plain
 * values, squares (SUMSQ) and cubes (POWER …,3), one family for each level up to power.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Xml;

namespace TelroTro
{
    partial class Hypercube<T, U> where T : Numeric<U>
    {
        /// <summary>
        /// Each copy is laid out from left to right as power diagonal-sum columns (cube, square,
        /// plain, as present), then order value columns, then power row-sum columns (plain, square,
        /// cube), so it is order + 2*power columns wide. It takes order + 2*power + 1 rows from
        /// top, for example 10 columns by 11 rows for order 4 and power 3. square is read as
        /// square[col][row]. kop and func are indexed by kopidx plus the copy number.
        /// </summary>
        private static void writeSquare(XmlTextWriter wrt, int top,Collection<int> lefts, 
            string SquareTitle, int dim,
            int order, int power, 
            int[][] square, Collection<string> kop, Collection<string> func, string kopaft, string[] titles)
        {
            // When dim is not 3, kopidx is twice the number of whole bands of order + 8 rows that
            // fit in top, so each band further down picks later kop and func entries. For example,
            // order 4 and top 25 give 25 / 12 = 2, so kopidx is 4.
            int kopidx = dim == 3 ? 0 : 2 * (top / (order + 8));

            int r, c, c2, row, col;

            string formula;

            // With topx = 1 + dim, parameter rows start at top - dim - 2, which is that many rows
            // above the title.
            int topx = 1 + dim;

            // Parameter rows are written for a single copy only when kopaft is empty, and always
            // for exactly two copies; any other count of lefts gets none.
            if (lefts.Count == 1 && String.IsNullOrEmpty(kopaft))
            {
                writeParameterRows(wrt, top - topx-1, kopidx, dim, order, lefts, titles);
            }

            if (lefts.Count == 2)
            {
                writeParameterRows(wrt, top - topx - 1, kopidx, dim, order, lefts, titles);
            }

            // Title row
            wrt.WriteStartElement("Row");
            // Only the title row (and each copy's first cell) gets an explicit index; every later
            // row lands directly below the one before, so the order of the row writes below is the
            // vertical layout.
            wrt.WriteAttributeString("ss:Index", top.ToString());
            {
                if (lefts.Count == 1)
                {
                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:Index", lefts[0].ToString());
                    // MergeAcross counts the extra cells, so the title spans order + 2*power
                    // cells, the full copy width. For example, power 2 gives order + 3, which is
                    // order + 4 cells.
                    wrt.WriteAttributeString("ss:MergeAcross", (order + (power == 3 ? 5 : power == 2 ? 3 : 1)).ToString());
                    wrt.WriteAttributeString("ss:StyleID", "Title");
                    // The formula joins kop[0] and kopaft; the Data text is only the value stored
                    // with the cell.
                    wrt.WriteAttributeString("ss:Formula", "=CONCATENATE(\"" + kop[0] + "\",\"" + kopaft + "\")");
                    {
                        wrt.WriteStartElement("Data");
                        {
                            wrt.WriteAttributeString("ss:Type", "String");
                            wrt.WriteString(SquareTitle + kop[0]);
                        }
                        wrt.WriteEndElement();
                    }
                    wrt.WriteEndElement();
                }
                else
                {
                    // With several copies, each one gets its own merged title, starting at its own
                    // left column.
                    for (c2 = 0; c2 < lefts.Count; ++c2)
                    {
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:Index", lefts[c2].ToString());
                        wrt.WriteAttributeString("ss:MergeAcross", (order + (power == 3 ? 5 : power == 2 ? 3 : 1)).ToString());
                        wrt.WriteAttributeString("ss:StyleID", "Title");
                        // Every copy except the first one in the first band splices kop[kopidx +
                        // c2] into the formula after a "( " prefix and appends kopaft when it is
                        // set. The first copy in the first band gets a formula only when kopaft is
                        // given.
                        if (kopidx > 0 || c2 > 0)
                        {
                            if (String.IsNullOrEmpty(kopaft))
                            {
                                wrt.WriteAttributeString("ss:Formula", "=CONCATENATE(\"( \"," + kop[kopidx + c2] + "\")");
                            }
                            else
                            {
                                wrt.WriteAttributeString("ss:Formula", "=CONCATENATE(\"( \"," + kop[kopidx + c2] + "\",\"" + kopaft + "\")");
                            }
                        }
                        else if (!String.IsNullOrEmpty(kopaft))
                        {
                            wrt.WriteAttributeString("ss:Formula", "=CONCATENATE(\"" + kop[0] + "\",\"" + kopaft + "\")");
                        }
                        {
                            wrt.WriteStartElement("Data");
                            {
                                wrt.WriteAttributeString("ss:Type", "String");
                                // Only the first copy receives literal title text; the others get
                                // an empty String Data element and show just their formula result.
                                if (c2 == 0)
                                    wrt.WriteString((c2 == 0 ? "" : "( ") + SquareTitle + kop[kopidx + c2]);
                            }
                            wrt.WriteEndElement();
                        }
                        wrt.WriteEndElement();
                    }
                }
            }
            wrt.WriteEndElement();

            // Row written only for power 3; its first cell falls in the cube diagonal column.
            if (power >= 3)
            {
                // DiagSumTop
                wrt.WriteStartElement("Row");
                for (r = 0; r < lefts.Count; ++r)
                {
                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:Index", lefts[r].ToString());
                    wrt.WriteAttributeString("ss:StyleID", "DiagSumTop");
                    string form = "=SUM(";
                    for (c = 0; c < order; ++c)
                    {
                        // From this row, data row 0 is three rows down and value column 0 is three
                        // columns right (past the cube, square and plain diagonal columns), so
                        // R[c+3]C[c+3] walks the main diagonal and the cell sums its cubes.
                        form += "POWER(R[" + (c + 3).ToString() + "]C[" + (c + 3).ToString() + "],3)" + (c < order - 1 ? "," : ")");
                    }
                    wrt.WriteAttributeString("ss:Formula", form);
                    wrt.WriteStartElement("Data");
                    wrt.WriteAttributeString("ss:Type", "Number");
                    wrt.WriteEndElement();
                    wrt.WriteEndElement();

                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColoredCell");
                    // MergeAcross 4 spans five columns, so the next order cells start at lefts+6,
                    // three columns right of value column 0, and the last one sits above the cube
                    // row-sum column.
                    wrt.WriteAttributeString("ss:MergeAcross", "4");
                    wrt.WriteEndElement();

                    for (c = 0; c < order; ++c)
                    {
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", c == 0 ? "SubDiagSumLeft" : c == order - 1 ? "SubDiagSumRight" : "SubDiagSum");
                        form = "=SUM(";
                        for (row = 0; row < order; ++row)
                        {
                            // The column offset lands on value column (c - row) mod order, so cell
                            // c sums the cubes of the broken anti-diagonal where row + column ≡ c
                            // (mod order). For example, with order 4, c 1 and row 2: (4+1-2)%4 = 3
                            // and 3-3-1 = -1, so the cell at lefts+7 reads lefts+6, which is value
                            // column 3, and 2+3 = 5 ≡ 1.
                            form += "POWER(R[" + (row + 3).ToString() + "]C[" + ((order + c - row) % order - 3 - c).ToString() + "],3)" + (row < order-1 ? "," : ")");
                        }
                        wrt.WriteAttributeString("ss:Formula", form);
                        wrt.WriteStartElement("Data");
                        wrt.WriteAttributeString("ss:Type", "Number");
                        wrt.WriteEndElement();
                        wrt.WriteEndElement();
                    }
                }
                wrt.WriteEndElement();
            }

            if (power >= 2)
            {
                // DiagSum
                wrt.WriteStartElement("Row");
                // The square-diagonal row: with power 3 it also carries the cube sum of a broken
                // diagonal in front.
                for (r = 0; r < lefts.Count; ++r)
                {
                    if (power >= 3)
                    {
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:Index", lefts[r].ToString());
                        wrt.WriteAttributeString("ss:StyleID", "DiagSum");
                        string form = "=SUM(";
                        for (c = 0; c < order; ++c)
                        {
                            // Row offset (order + c + 2) % order + 2 puts column c of the diagonal
                            // in data row (c + 2) mod order. This is the broken diagonal that
                            // starts two rows below the main one.
                            form += "POWER(R[" + ((order + c + 2) % order + 2).ToString() + "]C[" + (c + 3).ToString() + "],3)" + (c < order - 1 ? "," : ")");
                        }
                        wrt.WriteAttributeString("ss:Formula", form);
                        wrt.WriteStartElement("Data");
                        wrt.WriteAttributeString("ss:Type", "Number");
                        wrt.WriteEndElement();
                        wrt.WriteEndElement();
                    }

                    wrt.WriteStartElement("Cell");
                    // With power 2 this square-sum cell is the copy's first cell and needs
                    // ss:Index; with power 3 it follows the cube cell in the next column.
                    if (power == 2)
                        wrt.WriteAttributeString("ss:Index", lefts[r].ToString());
                    wrt.WriteAttributeString("ss:StyleID", "DiagSumTop");
                    string formla = "=SUMSQ(";
                    for (c = 0; c < order; ++c)
                    {
                        // In both layouts, data row 0 and value column 0 are two steps down and
                        // right of this cell, so this is the SUMSQ of the main diagonal.
                        formla += "R[" + (c + 2).ToString() + "]C[" + (c + 2).ToString() + "]" + (c < order - 1 ? "," : ")");
                    }
                    wrt.WriteAttributeString("ss:Formula", formla);
                    wrt.WriteStartElement("Data");
                    wrt.WriteAttributeString("ss:Type", "Number");
                    wrt.WriteEndElement();
                    wrt.WriteEndElement();

                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColoredCell");
                    // MergeAcross 2 spans three columns, so the anti-diagonal cells start two
                    // columns right of value column 0 and the last one sits above the square
                    // row-sum column.
                    wrt.WriteAttributeString("ss:MergeAcross", "2");
                    wrt.WriteEndElement();

                    for (c = 0; c < order; ++c)
                    {
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID",  c == 0 ? "SubDiagSumLeft" : c == order-1 ? "SubDiagSumRight" : "SubDiagSum");
                        formla = "=SUMSQ(";
                        for (row = 0; row < order; ++row)
                        {
                            // Same pattern as the cube row, with the offset reduced to 2: each
                            // cell reads value column (c - row) mod order, giving the SUMSQ of
                            // broken anti-diagonal c.
                            formla += "R[" + (row + 2).ToString() + "]C[" +
                                ((order + c - row) % order - 2 - c).ToString() + "]" + (row < order - 1 ? "," : ")");
                        }
                        wrt.WriteAttributeString("ss:Formula", formla);
                        wrt.WriteStartElement("Data");
                        wrt.WriteAttributeString("ss:Type", "Number");
                        wrt.WriteEndElement();
                        wrt.WriteEndElement();
                    }

                    // Power 3 adds one filler cell so this row also reaches the cube row-sum
                    // column, as the row above does.
                    if (power >= 3)
                    {
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "ColoredLeftTopRight");
                        wrt.WriteEndElement();
                    }
                }
                wrt.WriteEndElement();
            }

            // Colored Heading Row
            wrt.WriteStartElement("Row");
            // In the heading row the cube and square columns show the broken diagonal one row
            // below the main one, and the plain column shows the main diagonal; to the right come
            // the plain anti-diagonal sums.
            for (r = 0; r < lefts.Count; ++r)
            {
                if (power >= 2)
                {
                    if (power >= 3)
                    {
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:Index", lefts[r].ToString());
                        wrt.WriteAttributeString("ss:StyleID", "DiagSum");
                        string form = "=SUM(";
                        for (c = 0; c < order; ++c)
                        {
                            // Row offset (order + c + 1) % order + 1 puts column c in data row
                            // (c + 1) mod order: the broken diagonal one row below the main one.
                            form += "POWER(R[" + ((order + c + 1) % order + 1).ToString() + "]C[" + (c + 3).ToString() + "],3)" + (c < order - 1 ? "," : ")");
                        }
                        wrt.WriteAttributeString("ss:Formula", form);
                        wrt.WriteStartElement("Data");
                        wrt.WriteAttributeString("ss:Type", "Number");
                        wrt.WriteEndElement();
                        wrt.WriteEndElement();
                    }

                    wrt.WriteStartElement("Cell");
                    if (power == 2)
                        wrt.WriteAttributeString("ss:Index", lefts[r].ToString());
                    wrt.WriteAttributeString("ss:StyleID", "DiagSum");
                    string form2 = "=SUMSQ(";
                    for (c = 0; c < order; ++c)
                    {
                        // This reads data row (c+1) mod order in column c, the squares of the
                        // broken diagonal one row below the main one. The relative references
                        // match the cube cell because both sit one row above data row 0.
                        form2 += "R[" + ((order + c + 1) % order + 1).ToString() + "]C[" + (c + 2).ToString() + "]" + (c < order - 1 ? "," : ")");
                    }
                    wrt.WriteAttributeString("ss:Formula", form2);
                    wrt.WriteStartElement("Data");
                    wrt.WriteAttributeString("ss:Type", "Number");
                    wrt.WriteEndElement();
                    wrt.WriteEndElement();
                }

                wrt.WriteStartElement("Cell");
                if (power == 1)
                    wrt.WriteAttributeString("ss:Index", lefts[r].ToString());
                wrt.WriteAttributeString("ss:StyleID", "DiagSumTop");
                string formM = "=SUM(";
                for (c = 0; c < order; ++c)
                {
                    // Data row 0 and value column 0 are one step down and right, so R[c+1]C[c+1]
                    // is the plain main-diagonal sum.
                    formM += "R[" + (c + 1).ToString() + "]C[" + (1 + c).ToString() + "]" + (c < order - 1 ? "," : ")");
                }
                wrt.WriteAttributeString("ss:Formula", formM);
                wrt.WriteStartElement("Data");
                wrt.WriteAttributeString("ss:Type", "Number");
                wrt.WriteEndElement();
                wrt.WriteEndElement();
                
                wrt.WriteStartElement("Cell");
                // This single filler sits above value column 0, so the order anti-diagonal cells
                // that follow start above value column 1 and end above the plain row-sum column.
                wrt.WriteAttributeString("ss:StyleID", "ColoredBottom");
                wrt.WriteEndElement();

                for (c = 0; c < order; ++c)
                {
                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID",  c == 0 ? "SubDiagSumLeft" : c == order - 1 ? "SubDiagSumRight" : "SubDiagSum");

                    formM = "=SUM(";
                    for (row = 0; row < order; ++row)
                    {
                        // From column S+2+c, where S is the plain diagonal column, the offset (c -
                        // row) mod order - 1 - c lands on value column (c - row) mod order. The
                        // result is the plain sum of broken anti-diagonal c.
                        formM += "R[" + (row + 1).ToString() + "]C[" +
                            ((order + c - row) % order - 1 - c).ToString() + "]" + (row < order-1 ? "," : ")");
                    }
                    wrt.WriteAttributeString("ss:Formula", formM);
                    wrt.WriteStartElement("Data");
                    wrt.WriteAttributeString("ss:Type", "Number");
                    wrt.WriteEndElement();
                    wrt.WriteEndElement();
                }

                if (power >= 2)
                {
                    wrt.WriteStartElement("Cell");
                    // These fillers cap the square and cube row-sum columns so the row covers the
                    // full copy width.
                    wrt.WriteAttributeString("ss:StyleID", power == 2 ? "ColoredFull" : "ColoredTopLeftBottom");
                    wrt.WriteEndElement();

                    if (power >= 3)
                    {
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "ColoredBottomRight");
                        wrt.WriteEndElement();
                    }
                }
            }
            wrt.WriteEndElement();

            // Rows
            for (row = 0; row < order; ++row) // y
            {
                // Each data row holds, for each copy, the continuing diagonal sums, the order
                // values and up to three row sums.
                wrt.WriteStartElement("Row");
                for (c = 0; c < lefts.Count; ++c)
                {
                    if (power >= 2)
                    {
                        if (power >= 3)
                        {
                            wrt.WriteStartElement("Cell");
                            wrt.WriteAttributeString("ss:Index", lefts[c].ToString());
                            // The style changes from DiagSum to DiagSumBottom on the last row that
                            // carries a formula (order - 4); the rows below it are colored
                            // fillers.
                            wrt.WriteAttributeString("ss:StyleID", row < order - 4 ? "DiagSum" : row == order - 4 ? "DiagSumBottom" : "ColoredLeft");
                            // Together, the cube column lists every broken diagonal once: offset 0
                            // in the DiagSumTop row, 2 in the DiagSum row, 1 in the heading row,
                            // and here row + 3 for rows 0 to order - 4. This covers offsets 3 to
                            // order - 1 without repeating any.
                            if (row < order - 3)
                            {
                                string form = "=SUM(";
                                for (int x = 0; x < order; ++x)
                                {
                                    // The relative row (order+row+x+3)%order - row lands on data
                                    // row (row+x+3) mod order in column x. For example, with order
                                    // 5, row 1 and x 2: (5+1+2+3)%5 = 1, and 1-1 = 0 stays on data
                                    // row 1, where 1 ≡ 2+1+3 (mod 5).
                                    form += "POWER(R[" + ((order + row + x + 3) % order - row).ToString() + "]C[" + (x + 3).ToString() + "],3)" + (x < order - 1 ? "," : ")");
                                }
                                wrt.WriteAttributeString("ss:Formula", form);
                                wrt.WriteStartElement("Data");
                                wrt.WriteAttributeString("ss:Type", "Number");
                                wrt.WriteEndElement();
                            }
                            wrt.WriteEndElement();
                        }

                        wrt.WriteStartElement("Cell");
                        if (power == 2)
                            wrt.WriteAttributeString("ss:Index", lefts[c].ToString());

                        wrt.WriteAttributeString("ss:StyleID", row < order - 3 ? "DiagSum" : row == order - 3 ? "DiagSumBottom" : power > 2 ? "ColoredCell" : "ColoredLeft");
                        // For the square column the main diagonal sits in the DiagSum row and
                        // offset 1 in the heading row. Rows 0 to order - 3 add offsets row + 2,
                        // which are 2 to order - 1.
                        if (row < order - 2)
                        {
                            string form2 = "=SUMSQ(";
                            for (int x = 0; x < order; ++x)
                            {
                                form2 += "R[" + ((order + row + x + 2) % order - row).ToString() + "]C[" + (x + 2).ToString() + "]" + (x < order - 1 ? "," : ")");
                            }
                            wrt.WriteAttributeString("ss:Formula", form2);
                            wrt.WriteStartElement("Data");
                            wrt.WriteAttributeString("ss:Type", "Number");
                            wrt.WriteEndElement();
                        }
                        wrt.WriteEndElement();
                    }

                    wrt.WriteStartElement("Cell");
                    if (power == 1)
                        wrt.WriteAttributeString("ss:Index", lefts[c].ToString());

                    wrt.WriteAttributeString("ss:StyleID", row < order - 2 ? "DiagSum" : row == order - 2 ? "DiagSumBottom"
                        : power >= 2 ? "ColoredTopRight" : "ColoredLeftTopRight");
                    // For the plain column the main diagonal sits in the heading row, and rows 0
                    // to order - 2 add offsets row + 1, which are 1 to order - 1.
                    if (row < order - 1)
                    {
                        formula = "=SUM(";
                        for (int x = 0; x < order; ++x)
                        {
                            formula += "R[" + ((order + row + x + 1) % order - row).ToString() + "]C[" + (1 + x).ToString() + "]" + (x < order - 1 ? "," : ")");
                        }
                        wrt.WriteAttributeString("ss:Formula", formula);
                        wrt.WriteStartElement("Data");
                        wrt.WriteAttributeString("ss:Type", "Number");
                        wrt.WriteEndElement();
                    }
                    wrt.WriteEndElement();

                    for (col = 0; col < order; ++col)
                    {
                        wrt.WriteStartElement("Cell");
                        // Values are written as literals only in the first copy, in the first
                        // band, when several copies exist; every other copy is filled by one array
                        // formula.
                        if (lefts.Count > 1 && kopidx == 0 && c == 0)
                        {
                            wrt.WriteAttributeString("ss:StyleID", "NumberCel");
                        }
                        else
                        {
                            if (row == 0 && col == 0)
                            {
                                // The array formula is anchored on the top-left value cell, and
                                // ArrayRange covers the order × order block, so func[kopidx + c]
                                // has to yield that many values. The other cells get only an empty
                                // Number Data element.
                                wrt.WriteAttributeString("ss:ArrayRange", "RC:R[" + (order - 1).ToString() + "]C[" + (order - 1).ToString() + "]");
                                wrt.WriteAttributeString("ss:Formula", func[kopidx + c]);
                            }
                        }

                        wrt.WriteStartElement("Data");
                        {
                            wrt.WriteAttributeString("ss:Type", "Number");
                            if (lefts.Count > 1 && kopidx == 0 && c == 0)
                            {
                                // square is indexed column first, so square[col][row] is the value
                                // at x = col, y = row.
                                wrt.WriteString(square[col][row].ToString());
                            }
                        }
                        wrt.WriteEndElement();

                        wrt.WriteEndElement();
                    }

                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "RowSum");
                    // This sums the order value cells immediately to the left.
                    wrt.WriteAttributeString("ss:Formula", "=SUM(RC[-" + order.ToString() + "]:RC[-1])");
                    wrt.WriteStartElement("Data");
                    wrt.WriteAttributeString("ss:Type", "Number");
                    wrt.WriteEndElement();
                    wrt.WriteEndElement();

                    if (power >= 2)
                    {
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "RowSum");
                        // The range starts one column further left to skip the plain sum cell, so
                        // it covers the same order values.
                        wrt.WriteAttributeString("ss:Formula", "=SUMSQ(RC[-" + (order + 1).ToString() + "]:RC[-2])");
                        wrt.WriteStartElement("Data");
                        wrt.WriteAttributeString("ss:Type", "Number");
                        wrt.WriteEndElement();
                        wrt.WriteEndElement();

                        if (power >= 3)
                        {
                            wrt.WriteStartElement("Cell");
                            wrt.WriteAttributeString("ss:StyleID", "RowSum");
                            string form3 = "=SUM(";
                            // For order 4, c2 runs from -6 to -3 and skips the SUMSQ (-1) and SUM
                            // (-2) cells; a comma follows each term until -3 closes the list.
                            for (c2 = -(order+2); c2 < -2; ++c2)
                            {
                                form3 += "POWER(RC[" + c2.ToString() + "],3)" + (c2 < -3 ? "," : ")");
                            }
                            wrt.WriteAttributeString("ss:Formula", form3);
                            wrt.WriteStartElement("Data");
                            wrt.WriteAttributeString("ss:Type", "Number");
                            wrt.WriteEndElement();
                            wrt.WriteEndElement();
                        }
                    }
                }
                wrt.WriteEndElement();
            }

            // ColSum
            wrt.WriteStartElement("Row");
            // Fillers equal to power go under the diagonal columns on each side of the column
            // sums, so every copy stays aligned with the rows above.
            for (c = 0; c < lefts.Count; ++c)
            {
                wrt.WriteStartElement("Cell");
                wrt.WriteAttributeString("ss:Index", lefts[c].ToString());
                wrt.WriteAttributeString("ss:StyleID", power >= 2 ? "ColoredLeft" : "ColoredLeftBottomRight");
                wrt.WriteEndElement();

                if (power >= 3)
                {
                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColoredCell");
                    wrt.WriteEndElement();
                }

                if (power >= 2)
                {
                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColoredRight");
                    wrt.WriteEndElement();
                }

                for (row = 0; row < order; ++row)
                {
                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColSum");
                    // This sums the order value rows directly above.
                    wrt.WriteAttributeString("ss:Formula", "=SUM(R[-" + order.ToString() + "]C:R[-1]C)");
                    wrt.WriteStartElement("Data");
                    wrt.WriteAttributeString("ss:Type", "Number");
                    wrt.WriteEndElement();
                    wrt.WriteEndElement();
                }
                wrt.WriteStartElement("Cell");
                wrt.WriteAttributeString("ss:StyleID", power >= 2 ? "ColoredTopLeft" : "ColoredFull");
                wrt.WriteEndElement();

                if (power >= 3)
                {
                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColoredTop");
                    wrt.WriteEndElement();
                }

                if (power >= 2)
                {
                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColoredTopRight");
                    wrt.WriteEndElement();
                }
            }
            wrt.WriteEndElement();

            // ColSum2
            if (power >= 2)
            {
                // Written for power 2 and above; each SUMSQ reaches one row further up to skip the
                // ColSum row.
                wrt.WriteStartElement("Row");
                for (c = 0; c < lefts.Count; ++c)
                {
                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:Index", lefts[c].ToString());

                    // Only the first cell carries ss:Index; each branch sets its own style and
                    // closes that cell before adding the remaining power - 1 fillers.
                    if (power >= 3)
                    {
                        wrt.WriteAttributeString("ss:StyleID", "ColoredLeft");
                        wrt.WriteEndElement();

                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "ColoredCell");
                        wrt.WriteEndElement();

                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "ColoredRight");
                        wrt.WriteEndElement();
                    }
                    else
                    {
                        wrt.WriteAttributeString("ss:StyleID", "ColoredBottomLeft");
                        wrt.WriteEndElement();

                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "ColoredBottomRight");
                        wrt.WriteEndElement();
                    }

                    for (row = 0; row < order; ++row)
                    {
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "ColSum");
                        // The range R[-(order+1)] to R[-2] covers the same order values and skips
                        // the plain column sum.
                        wrt.WriteAttributeString("ss:Formula", "=SUMSQ(R[-" + (order+1).ToString() + "]C:R[-2]C)");
                        wrt.WriteStartElement("Data");
                        wrt.WriteAttributeString("ss:Type", "Number");
                        wrt.WriteEndElement();
                        wrt.WriteEndElement();
                    }
                    if (power >= 3)
                    {
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "ColoredLeft");
                        wrt.WriteEndElement();

                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "ColoredCell");
                        wrt.WriteEndElement();

                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "ColoredRight");
                        wrt.WriteEndElement();
                    }
                    else
                    {
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "ColoredBottomLeft");
                        wrt.WriteEndElement();

                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "ColoredBottomRight");
                        wrt.WriteEndElement();
                    }
                }
                wrt.WriteEndElement();
            }

            // ColSum3
            if (power >= 3)
            {
                // Written only for power 3; these are the column sums of cubes, with bottom-edge
                // fillers on both sides.
                wrt.WriteStartElement("Row");
                for (c = 0; c < lefts.Count; ++c)
                {
                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:Index", lefts[c].ToString());
                    wrt.WriteAttributeString("ss:StyleID", "ColoredBottomLeft");
                    wrt.WriteEndElement();

                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColoredBottom");
                    wrt.WriteEndElement();

                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColoredBottomRight");
                    wrt.WriteEndElement();
                    // Here row steps across value columns, one ColSum cell each.
                    for (row = 0; row < order; ++row)
                    {
                        formula = "=SUM(";
                        // x2 runs from -(order+2) to -3 and skips the ColSum2 and ColSum rows. The
                        // string is rebuilt for each column but is the same every time, because
                        // the references are relative.
                        for (int x2 = -(order + 2); x2 < -2; ++x2)
                        {
                            formula += "POWER(R[" + x2.ToString() + "]C,3)" + (x2 < -3 ? "," : ")");
                        }
                        wrt.WriteStartElement("Cell");
                        wrt.WriteAttributeString("ss:StyleID", "ColSum");
                        wrt.WriteAttributeString("ss:Formula", formula);
                        wrt.WriteStartElement("Data");
                        wrt.WriteAttributeString("ss:Type", "Number");
                        wrt.WriteEndElement();
                        wrt.WriteEndElement();
                    }

                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColoredBottomLeft");
                    wrt.WriteEndElement();

                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColoredBottom");
                    wrt.WriteEndElement();

                    wrt.WriteStartElement("Cell");
                    wrt.WriteAttributeString("ss:StyleID", "ColoredBottomRight");
                    wrt.WriteEndElement();
                }
                wrt.WriteEndElement();
            }
        }
    }
}
