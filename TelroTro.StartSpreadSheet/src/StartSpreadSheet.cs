/*
 * Starts a spreadsheet program on a new thread, optionally opening one file. The program path is
 * looked up by the name "excel" in ProgramList.xml under the documents folder, once, when the
 * class is first used. Each constructor starts a thread running ThreadProc. The file constructor
 * first stores the file in the thread-static field on that new thread, so ThreadProc reads it
 * there.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using System.Windows.Forms;

namespace TelroTro.StartSpreadSheet
{
    public class StartSpreadSheet
    {
        /// <summary>
        /// Returns the program attribute of the first Program child whose name attribute equals
        /// name; if nothing matches, First throws, so a missing file or match shows a message and
        /// returns null.
        /// </summary>
        public static string Program(string name)
        {
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string xmlFile = Path.Combine(documents, Path.Combine("FenteRo", Path.Combine("SpreadSheets", "ProgramList.xml")));
            if (!File.Exists(xmlFile))
            {
                MessageBox.Show(xmlFile + " niet gevonden ", "StartSpreadSheet.Program");
                return null;
            }
            try
            {
                XElement root = XElement.Load(xmlFile);
                var elements = from elm in root.Elements()
                               where (elm.Name.LocalName == "Program" && elm.Attribute("name").Value == name)
                               select elm;
                return elements.First().Attribute("program").Value;
            }
            catch (Exception ex)
            {
                MessageBox.Show(name + " niet gevonden in " + xmlFile + "\n" + ex.Message, "StartSpreadSheet.Program");
            }
            return null;
        }
        static string Excel = Program("excel");
        [ThreadStatic] static string ExcelArg = null;
        public static void ThreadProc()
        {
            // File.Exists is false for a null path, so a failed lookup also ends here.
            if (!File.Exists(Excel))
            {
                MessageBox.Show(Excel + " niet gevonden ", "StartSpreadSheet.ThreadProc");
                return;
            }
            string cd = Directory.GetCurrentDirectory();
           
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string spreadSheetDir = Path.Combine(documents, Path.Combine("FenteRo" , "SpreadSheets"));
            // A bare file name then resolves inside the spreadsheet folder; the previous directory
            // is restored after starting.
            Directory.SetCurrentDirectory(spreadSheetDir );

            // Keeps only the name part, so "C:\x\a.xlsx" becomes "a.xlsx"; null stays null and
            // Excel starts without an argument.
            ExcelArg = Path.GetFileName(ExcelArg);
            Process.Start(Excel, ExcelArg == null ? null : "\"" + ExcelArg + "\"");

            Directory.SetCurrentDirectory(cd);
        }
        public StartSpreadSheet()
        {
            Thread t = new Thread(new ThreadStart(StartSpreadSheet.ThreadProc));
            t.Start();
        }
        public StartSpreadSheet(string file)
        {
            Thread t = new Thread(() => { ExcelArg = file; StartSpreadSheet.ThreadProc(); });
            t.Start();
        }
    }
}
