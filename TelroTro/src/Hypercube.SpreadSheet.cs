/*
 * Builds an Excel XML workbook by streaming a template, EmptySpreadSheet.xml from the user's
 * Personal folder, into TestSpreadSheet.xml and swapping in generated sheets. Processing
 * instructions, Styles and every element after Workbook opens are copied as-is. Each template
 * Worksheet is rebuilt by writeWorkSheet, and an extra "Octants" sheet is added when Order is 16.
 * writeWorkSheetTable2 fills a table with grids of Posit values through writeSquare and, in three
 * dimensions, nine sum blocks through writeSumSquare. Caption, Order, Power and Dim come from the
 * hypercube instance.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace TelroTro
{
	///
	///Spreadsheet of Hypercube
	///
	internal partial class Hypercube<T, U> where T : Numeric<U>
	{
		public void ExcelSpreadsheet(string caption, bool allsums)
		{
			// Stored on the instance so the table writers can pass it on to writeSquare.
			Caption = caption;
			string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			dir = Path.Combine(dir, "FenteRo");
			dir = Path.Combine(dir, "SpreadSheets");
			string srcpath = Path.Combine(dir, "EmptySpreadSheet.xml");
			string dstpath = Path.Combine(dir, "TestSpreadSheet" + Path.GetExtension(srcpath));
			// Without the template nothing is written and no spreadsheet is started.
			if (File.Exists(srcpath))
			{
				using (XmlTextReader rdr = new XmlTextReader(srcpath))
				{
					// The output path is fixed, so each call replaces the previous
					// TestSpreadSheet.xml.
					using (XmlTextWriter wrt = new XmlTextWriter(dstpath, Encoding.Default))
					{
						wrt.Formatting = Formatting.Indented;
						wrt.Indentation = 1;
						wrt.IndentChar = '\t';
						wrt.WriteStartDocument();
						bool foundworkbook = false;
						// WriteNode and writeWorkSheet leave the reader on the node after the copied
						// one, so that node is taken next without another Read.
						bool copied = false;
						while (copied ? !rdr.EOF : rdr.Read())
						{
							copied = false;
							if (rdr.NodeType == XmlNodeType.ProcessingInstruction)
							{
								wrt.WriteNode(rdr, true);
								copied = true;
							}
							else if (rdr.NodeType == XmlNodeType.Element)
							{
								if (rdr.Name == "Styles")
								{
									wrt.WriteNode(rdr, true);
									copied = true;
								}
								else if (rdr.Name == "Worksheet")
								{
									// The sheet is named "SheetName" because the generated OFFSET
									// formulas refer to SheetName!R6C2.
									writeWorkSheet(wrt, rdr, "SheetName");
									copied = true;
									// Only for order 16: the Octants sheet uses half the order, so
									// 16 becomes 8.
									if (Order == 16)
									{
										writeWorkSheet(wrt, "Octants");
									}
								}
								else if (foundworkbook)
								{
									wrt.WriteNode(rdr, true);
									copied = true;
								}
								else
								{
									// Elements before Workbook are reopened with their attributes
									// but not their children, so the following nodes are written
									// inside them; the EndElement branch below closes them.
									foundworkbook = rdr.Name == "Workbook";
									wrt.WriteStartElement(rdr.Name);
									if (rdr.HasAttributes)
									{
										while (rdr.MoveToNextAttribute())
										{
											wrt.WriteAttributeString(rdr.Name, rdr.Value);
										}
									}
								}
							}
							else if (rdr.NodeType == XmlNodeType.EndElement && rdr.Name != "Worksheet")
							{
								wrt.WriteEndElement();
							}
						}
						wrt.WriteEndDocument();
					}
				}
				// Called after both using blocks, so the output file is flushed and closed before
				// it is handed on.
				new StartSpreadSheet.StartSpreadSheet(dstpath);
			}
		}

		/// <summary>
		/// Writes the generated table in place of the template sheet and keeps only its
		/// WorksheetOptions.
		/// </summary>
		private void writeWorkSheet(XmlTextWriter wrt, XmlTextReader rdr, string WorksheetName)
		{
			writeWorkSheetTable(wrt, WorksheetName);
			// Steps from the Worksheet start tag to its first child.
			rdr.Read();
			// Skips each child until WorksheetOptions or the Worksheet end tag is reached.
			while (rdr.Name != "WorksheetOptions" && rdr.NodeType != XmlNodeType.EndElement)
			{
				rdr.Skip();
			}
			// WriteNode copies the options and leaves the reader on the Worksheet end tag, which
			// the main loop then ignores.
			if (rdr.Name == "WorksheetOptions")
			{
				wrt.WriteNode(rdr, true);
			}
			// Closes one element left open by writeWorkSheetTable, as the overload below does for
			// the Worksheet opened by writeWorkSheetTable2.
			wrt.WriteEndElement();
		}

		private void writeWorkSheet(XmlTextWriter wrt, string WorksheetName)
		{
			writeWorkSheetTable2(wrt, WorksheetName);
			wrt.WriteEndElement();
		}

		/// <summary>
		/// Opens a Worksheet and a Table and fills the table. It closes only the Table, so the
		/// caller must close the Worksheet.
		/// </summary>
		private void writeWorkSheetTable2(XmlTextWriter wrt, string WorksheetName)
		{
			wrt.WriteStartElement("Worksheet");
			wrt.WriteAttributeString("ss:Name", WorksheetName);
			wrt.WriteAttributeString("ss:Protected", "1");
			wrt.WriteAttributeString("Protected", "1");
			wrt.WriteStartElement("Table");
			wrt.WriteAttributeString("ss:ExpandedColumnCount", "256");
			wrt.WriteAttributeString("ss:ExpandedRowCount", "9999");
			wrt.WriteAttributeString("x:FullColumns", "1");
			wrt.WriteAttributeString("x:FullRows", "1");

			wrt.WriteStartElement("Column");
			wrt.WriteAttributeString("ss:AutoFitWidth", "0");
			wrt.WriteAttributeString("ss:Width", "40.0");
			wrt.WriteAttributeString("ss:Span", "255");
			wrt.WriteEndElement();

			//order
			int newOrder = Order;
			//power
			int newPower = Power;

			//general offset
			int offsetj = 1 + Dim;
			//distance between squares
			int offset = offsetj + 2;

			if (WorksheetName == "Octants")
			{
				newOrder = newOrder >> 1;
			}
			//initial position, set by function Posit
			int[] initpos = new int[Dim];
			//offset for hypercube point item, changes for each hypercube corner
			Collection<int> offsetp = new Collection<int>();

			Collection<int> cornerlist = null;

			///names referencing the abc value of the hypercube corners, in a grid 
			Collection<string> addrdefnames = new Collection<string>();
			///formula's referring to the abc corner's values, in the grid
			///(the formula's add a constant value depending on horizontal and vertical 
			///position of the grid) 
			Collection<string> gridformulas = new Collection<string>();

			//start numbers for the grid
			offsetp.Add(2);
			// offsetp[0] is 2, so the references below become R2C3, R2C4 and R2C5.
			string yoffset = "SheetName!R6C2";
			//counter for the number of hypercube corners
			int hccounter = 0;
			///names referencing the abc value of the hypercube corners, in a grid 
			string addrdefname = "R2C" + (offsetp[hccounter] + 1).ToString();
			///formula's referring to the abc corner's values, in the grid
			///(the formula's add a constant value depending on horizontal and vertical 
			///position of the grid) 
			string formula_gridloc = "R2C" + (offsetp[hccounter] + 2).ToString();
			string formula_parloc = "R2C" + (offsetp[hccounter] + 3).ToString();
			// For Order 16 this gives =OFFSET(SheetName!R6C2,R2C3+(R2C5+replc)*19+2,R2C4+1,8,8).
			// The multiplier uses Order, not the halved newOrder.
			string gridformula = "=OFFSET(" + yoffset + "," + addrdefname + "+(" +
			                     formula_parloc + "+replc)*" + (Order + 3).ToString() +
			                     "+2," + formula_gridloc + "+1,8,8)";
			string defname = "octant";
			addrdefnames.Add(defname);
			gridformulas.Add(gridformula);

			string[] squareXcaption = { "octant corner" };
			if (Dim == 2)
			{
				// A square has only one layer, so the replc placeholder becomes 0.
				gridformulas[0] = gridformulas[0].Replace("replc", "0");
				int[][] valcube = new int[newOrder][];
				// initpos is both the loop counter and the argument to Posit, so Posit is called
				// with the current coordinates.
				for (initpos[0] = 0; initpos[0] < newOrder; initpos[0]++)
				{
					valcube[initpos[0]] = new int[newOrder];
					for (initpos[1] = 0; initpos[1] < newOrder; initpos[1]++)
					{
						// Each cell holds the Posit value for that position, cast to int.
						valcube[initpos[0]][initpos[1]] = (int)Posit(initpos);
					}
				}
				if (cornerlist != null)
				{
					foreach (int corneri in cornerlist)
					{
						writeSquare(wrt, corneri, offsetp, Caption, Dim, newOrder, newPower, valcube, addrdefnames,
						            gridformulas, "", squareXcaption);
					}
				}
				else
				{
					writeSquare(wrt, offset, offsetp, Caption, Dim, newOrder, newPower, valcube, addrdefnames,
					            gridformulas, "", squareXcaption);
				}
			}
			else if (Dim == 3)
			{
				// The placeholder template is kept here because gridformulas[0] is overwritten for
				// each layer.
				string newformula = gridformulas[0];
				for (initpos[2] = 0; initpos[2] < newOrder; initpos[2]++)
				{
					int[][] valcube = new int[newOrder][];
					for (initpos[0] = 0; initpos[0] < newOrder; initpos[0]++)
					{
						valcube[initpos[0]] = new int[newOrder];
						for (initpos[1] = 0; initpos[1] < newOrder; initpos[1]++)
						{
							valcube[initpos[0]][initpos[1]] = (int)Posit(initpos);
						}
					}
					// Each layer's formula carries its own layer index in place of replc.
					gridformulas[0] = newformula.Replace("replc", initpos[2].ToString());
					if (initpos[2] == 0)
					{
						// Layers are spaced 1 + 2*newPower + newOrder apart. With Power 1 and
						// order 8 that is 11, so layers start at 6, 17, …, 83.
						writeSquare(wrt, offset + (1 + 2 * newPower + newOrder) * initpos[2], offsetp, Caption,
						            Dim, newOrder, newPower, valcube, addrdefnames, gridformulas, "", squareXcaption);
					}
					else
					{
						writeSquare(wrt, offset + (1 + 2 * newPower + newOrder) * initpos[2], offsetp, Caption,
						            Dim, newOrder, newPower, valcube, addrdefnames, gridformulas,
						            " layer " + initpos[2].ToString(), squareXcaption);
					}
				}
				int[] pos = new int[3];
				// pos[2] is never reset, so all nine sum blocks below have 1 as their third
				// component, for example "sums <0,1,1>".
				pos[2] = 1;

				// With Power 1 this adds nothing.
				offset += 2 * (newPower - 1);
				int suminccounter = 1;
				int switchblock = 1 + 2 * newPower;

				if (newPower > 1)
				{
					// Moves the grid start columns right by newPower - 1 before the sum blocks are
					// written.
					for (int randi = 0; randi < offsetp.Count; randi++)
					{
						offsetp[randi] += (newPower - 1);
					}
				}
				// Sum blocks keep the layer spacing and follow the last layer. With Power 1 and
				// order 8 the first sum block is at 6 + 11*8 = 94.
				writeSumSquare(wrt, offset + (switchblock + newOrder) * (newOrder + suminccounter - 1), offsetp,
				               "pilar sums", newOrder, newPower, suminccounter, pos);

				pos[0] = 0;
				pos[1] = 1;
				++suminccounter;
				string caption = "sums <";
				// Builds a caption such as "sums <0,1,1>" from pos, with commas between components
				// and ">" after the last one.
				for (int posdim = 0; posdim < Dim; posdim++)
				{
					caption += pos[posdim] + (posdim < Dim - 1 ? "," : ">");
				}
				writeSumSquare(wrt, offset + (switchblock + newOrder) * (newOrder + suminccounter - 1), offsetp,
				               caption, newOrder, newPower, suminccounter, pos);

				pos[0] = 0;
				pos[1] = -1;
				++suminccounter;
				caption = "sums <";
				for (int posdim = 0; posdim < Dim; posdim++)
				{
					caption += pos[posdim] + (posdim < Dim - 1 ? "," : ">");
				}
				writeSumSquare(wrt, offset + (switchblock + newOrder) * (newOrder + suminccounter - 1), offsetp,
				               caption, newOrder, newPower, suminccounter, pos);

				pos[0] = 1;
				pos[1] = 0;
				++suminccounter;
				caption = "sums <";
				for (int posdim = 0; posdim < Dim; posdim++)
				{
					caption += pos[posdim] + (posdim < Dim - 1 ? "," : ">");
				}
				writeSumSquare(wrt, offset + (switchblock + newOrder) * (newOrder + suminccounter - 1), offsetp,
				               caption, newOrder, newPower, suminccounter, pos);

				pos[0] = -1;
				pos[1] = 0;
				++suminccounter;
				caption = "sums <";
				for (int posdim = 0; posdim < Dim; posdim++)
				{
					caption += pos[posdim] + (posdim < Dim - 1 ? "," : ">");
				}
				writeSumSquare(wrt, offset + (switchblock + newOrder) * (newOrder + suminccounter - 1), offsetp,
				               caption, newOrder, newPower, suminccounter, pos);

				pos[0] = 1;
				pos[1] = 1;
				++suminccounter;
				caption = "sums <";
				for (int posdim = 0; posdim < Dim; posdim++)
				{
					caption += pos[posdim] + (posdim < Dim - 1 ? "," : ">");
				}
				writeSumSquare(wrt, offset + (switchblock + newOrder) * (newOrder + suminccounter - 1), offsetp,
				               caption, newOrder, newPower, suminccounter, pos);

				pos[0] = 1;
				pos[1] = -1;
				++suminccounter;
				caption = "sums <";
				for (int posdim = 0; posdim < Dim; posdim++)
				{
					caption += pos[posdim] + (posdim < Dim - 1 ? "," : ">");
				}
				writeSumSquare(wrt, offset + (switchblock + newOrder) * (newOrder + suminccounter - 1), offsetp,
				               caption, newOrder, newPower, suminccounter, pos);

				pos[0] = -1;
				pos[1] = -1;
				++suminccounter;
				caption = "sums <";
				for (int posdim = 0; posdim < Dim; posdim++)
				{
					caption += pos[posdim] + (posdim < Dim - 1 ? "," : ">");
				}
				writeSumSquare(wrt, offset + (switchblock + newOrder) * (newOrder + suminccounter - 1), offsetp,
				               caption, newOrder, newPower, suminccounter, pos);

				pos[0] = -1;
				pos[1] = 1;
				++suminccounter;
				caption = "sums <";
				for (int posdim = 0; posdim < Dim; posdim++)
				{
					caption += pos[posdim] + (posdim < Dim - 1 ? "," : ">");
				}
				writeSumSquare(wrt, offset + (switchblock + newOrder) * (newOrder + suminccounter - 1), offsetp,
				               caption, newOrder, newPower, suminccounter, pos);

				if (newPower > 1)
				{
					for (int randi = 0; randi < offsetp.Count; randi++)
					{
						offsetp[randi] += (newPower - 1);
					}
				}
			}
			else
			{
				// Any other dimension writes an empty table after the message.
				MessageBox.Show("not implemented yet dimension " + Dim.ToString());
			}
			// Closes the Table. The Worksheet is closed by the caller.
			wrt.WriteEndElement();
		}
	}
}
