/*
 * Helper types nested in the generic Hypercube: a pattern-data holder, a text substitution rule,
 * and two modal Windows Forms dialogs, plus MenuHulp, which reads an XML descriptor and registers
 * a user library. A caller constructs a dialog with a title, dimension and order, shows it, and
 * reads its public fields only after it closes with OK. ModificationDialog turns four text boxes
 * into integer arrays. Blank boxes give default arrays, and other input goes to static Hypercube
 * parsers. MenuHulp keeps one static list, created on the first successful read, that UserAssembly
 * lookups search by menu name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Forms = System.Windows.Forms;
using PrileVel;

namespace TelroTro
{
    internal partial class Hypercube<T, U> where T : Numeric<U>
    {
        private partial class HypercubePattern
        {
            /// <summary>
            /// Delegates to the three-argument overload, starting it from pat[0] and 0, so callers
            /// need only supply the position.
            /// </summary>
            public int PatternNumber(int[] pos)
            {
                return PatternNumber(pat[0], 0, pos);
            }
            /// <summary>
            /// Pairs a multiplier with a pattern string; the constructor stores both as given,
            /// without checks.
            /// </summary>
            public class PatternData
            {
                public int mult;
                public string pat;
                public PatternData(int mul, string pt)
                {
                    mult = mul;
                    pat = pt;
                }
            }
        }

        /// <summary>
        /// A named substitution: item is the exact text to look for and prod the replacement,
        /// stored trimmed and with its "LP(" wrapper removed.
        /// </summary>
        private class Include
        {
            string item;
            string prod;
            public Include(string it, string pr)
            {
                item = it;
                // Trim runs first, so a null pr throws here. Example: " LP(B) " trims to "LP(B)",
                // then loses "LP(" to give "B)", then every ")" to give "B"; inner parentheses go
                // too, so "LP(f(x))" becomes "f(x".
                prod = pr.Trim().Replace("LP(", "").Replace(")", "");
            }
            /// <summary>
            /// Matching is exact and case-sensitive. pr starts as null and is set only on a match,
            /// so the return value is simply whether pr was assigned.
            /// </summary>
            public bool IsInclude(string it, out string pr)
            {
                pr = null;
                if (item == it)
                {
                    pr = prod;
                }
                return pr != null;
            }
            /// <summary>
            /// Substitutes every occurrence of item anywhere in the string, not just whole tokens:
            /// with item "a" and prod "b", "aa" becomes "bb".
            /// </summary>
            public void replace(ref string it)
            {
                it = it.Replace(item, prod);
            }
        }

        /// <summary>
        /// Modal form with a single text box. After OK, production holds the trimmed text; after
        /// Cancel it keeps its previous value, null for a new dialog.
        /// </summary>
        private class DynamicNumberingDialog : Forms.Form
        {
            private Forms.TextBox ProdControl;
            private int Dim;
            private int Order;
            private string Title;
            public string production;

            /// <summary>
            /// Lays out controls at fixed pixel positions on a 500 by 500 form. All four buttons
            /// share one Click handler, which tells them apart.
            /// </summary>
            public DynamicNumberingDialog(string title, int dim, int order)
            {
                Dim = dim;
                Order = order;
                Title = title;
                this.Text = "DynamicNumberingDialog " + title;
                Bounds = new Rectangle(0, 0, 500, 500);

                Forms.Label l = new Forms.Label();
                l.Bounds = new Rectangle(20, 20, 100, 20);
                l.Text = "Production:";
                l.TextAlign = ContentAlignment.MiddleRight;
                Forms.TextBox tc = new Forms.TextBox();
                tc.Bounds = new Rectangle(120, 20, 100, 20);
                ProdControl = tc;
                Controls.Add(l);
                Controls.Add(tc);

                Forms.Button but = new Forms.Button();
                but.Text = "Check";
                but.Bounds = new Rectangle(20, 400, 100, 30);
                but.Click += but_Click;
                Controls.Add(but);

                but = new Forms.Button();
                but.Text = "OK";
                but.Bounds = new Rectangle(120, 400, 100, 30);
                but.Click += but_Click;
                Controls.Add(but);
                // Registering OK as AcceptButton makes Enter press it, and the handler identifies
                // OK by comparing the sender with this property rather than by caption.
                this.AcceptButton = but;

                but = new Forms.Button();
                but.Text = "Cancel";
                but.Bounds = new Rectangle(220, 400, 100, 30);
                but.Click += but_Click;
                Controls.Add(but);
                // As CancelButton, this button also responds to Escape, and the handler recognises
                // it by reference in the same way.
                CancelButton = but;

                but = new Forms.Button();
                but.Text = "Help";
                but.Bounds = new Rectangle(320, 400, 100, 30);
                but.Click += but_Click;
                Controls.Add(but);
            }

            /// <summary>
            /// Setting DialogResult closes a form shown with ShowDialog and hands the result to the
            /// caller. Check and Help return without setting it, so the dialog stays open.
            /// </summary>
            private void but_Click(object sender, EventArgs e)
            {
                if (sender == AcceptButton)
                {
                    production = ProdControl.Text.Trim();
                    DialogResult = Forms.DialogResult.OK;
                }
                else if (sender == CancelButton)
                {
                    DialogResult = Forms.DialogResult.Cancel;
                }
                else switch (((Forms.Button)sender).Text)
                    {
                        // Only the message is shown; the input is not inspected and the dialog
                        // stays open.
                        case "Check":
                            {
                                Forms.MessageBox.Show("not yet implemented");
                                return;
                            }
                        case "Help":
                            {
                                // The ranges come from the constructor arguments: with Dim 3 and
                                // Order 4 the text lists 0 .. 2, 0 .. 3 and 0 .. 2.
                                string str = "the hypercube " + Title + " can be modified \r\n";
                                str += "transposition: a permutation of numbers 0 .. " + (Dim - 1).ToString() + "\r\n";
                                str += "permutation: a permutation of numbers 0 .. " + (Order - 1).ToString() + "\r\n";
                                str += "Reposition: a permutation of numbers 0 .. " + (Dim - 1).ToString() + "\r\n";
                                str += "to create: " + Title + "^[transposition]_[permutation]=[Reposition]\r\n";
                                Forms.MessageBox.Show(str);
                                return;
                            }
                    }
            }

        }
        /// <summary>
        /// Form with four text boxes: transposition, permutation, reposition and component. The
        /// four public arrays are filled only on OK and stay null for a new dialog otherwise.
        /// </summary>
        private class ModificationDialog : Forms.Form
        {
            private Forms.TextBox TransControl;
            private Forms.TextBox PermControl;
            private Forms.TextBox ReposControl;
            private Forms.TextBox CompsControl;
            private int Dim;
            private int Order;
            private string Title;
            public int[] transposition;
            public int[] reposition;
            public int[] components;
            public int[][] permutation;
            public ModificationDialog(string title, int dim, int order)
            {
                Dim = dim;
                Order = order;
                Title = title;
                this.Text = "ModificationDialog " + title;
                Bounds = new Rectangle(0, 0, 500, 500);

                Forms.Label l = new Forms.Label();
                l.Bounds = new Rectangle(20, 20, 100, 20);
                l.Text = "transposition:";
                l.TextAlign = ContentAlignment.MiddleRight;
                Forms.TextBox tc = new Forms.TextBox();
                tc.Bounds = new Rectangle(120, 20, 100, 20);
                TransControl = tc;
                Controls.Add(l);
                Controls.Add(tc);

                l = new Forms.Label();
                l.Bounds = new Rectangle(20, 50, 100, 20);
                l.Text = "permutation:";
                l.TextAlign = ContentAlignment.MiddleRight;
                tc = new Forms.TextBox();
                tc.Bounds = new Rectangle(120, 50, 100, 20);
                PermControl = tc;
                Controls.Add(l);
                Controls.Add(tc);

                l = new Forms.Label();
                l.Bounds = new Rectangle(20, 80, 100, 20);
                l.Text = "Reposition:";
                l.TextAlign = ContentAlignment.MiddleRight;
                tc = new Forms.TextBox();
                tc.Bounds = new Rectangle(120, 80, 100, 20);
                ReposControl = tc;
                Controls.Add(l);
                Controls.Add(tc);

                l = new Forms.Label();
                l.Bounds = new Rectangle(20, 110, 100, 20);
                l.Text = "Component:";
                l.TextAlign = ContentAlignment.MiddleRight;
                tc = new Forms.TextBox();
                tc.Bounds = new Rectangle(120, 110, 100, 20);
                CompsControl = tc;
                Controls.Add(l);
                Controls.Add(tc);

                Forms.Button but = new Forms.Button();
                but.Text = "Check";
                but.Bounds = new Rectangle(20, 400, 100, 30);
                but.Click += but_Click;
                Controls.Add(but);

                but = new Forms.Button();
                but.Text = "OK";
                but.Bounds = new Rectangle(120, 400, 100, 30);
                but.Click += but_Click;
                Controls.Add(but);
                this.AcceptButton = but;

                but = new Forms.Button();
                but.Text = "Cancel";
                but.Bounds = new Rectangle(220, 400, 100, 30);
                but.Click += but_Click;
                Controls.Add(but);
                CancelButton = but;

                but = new Forms.Button();
                but.Text = "Help";
                but.Bounds = new Rectangle(320, 400, 100, 30);
                but.Click += but_Click;
                Controls.Add(but);
            }

            private void but_Click(object sender, EventArgs e)
            {
                // OK path: reads all four boxes, fills each array with a default or a parsed
                // value, and only then sets DialogResult.
                if (sender == AcceptButton)
                {
                    string strtr = TransControl.Text.Trim();
                    string strp = PermControl.Text.Trim();
                    string strr = ReposControl.Text.Trim();
                    string strc = CompsControl.Text.Trim();
                    // Default-sized arrays are allocated first, so blank fields have somewhere to
                    // write. permutation gets Dim rows of Order entries each.
                    components = new int[Dim];
                    reposition = new int[Dim];
                    transposition = new int[Dim];
                    permutation = new int[Dim][];
                    for (int d = 0; d < Dim; d++)
                    {
                        permutation[d] = new int[Order];
                    }
                    // A blank transposition becomes the identity; for Dim 3 that is {0, 1, 2}.
                    if (strtr == "")
                    {
                        for (int d = 0; d < transposition.Length; d++)
                        {
                            transposition[d] = d;
                        }
                    }
                    else
                    {
                        // The out argument replaces the array allocated above, so its length is
                        // whatever the parser produces, not necessarily Dim.
                        Hypercube<T, U>.Transposition(Dim, strtr, out transposition);
                    }

                    if (strp == "")
                    {
                        // A blank permutation fills every row with the identity on 0 .. Order-1;
                        // Dim 2 and Order 3 give {{0, 1, 2}, {0, 1, 2}}.
                        for (int d = 0; d < Dim; d++)
                        {
                            for (int o = 0; o < Order; o++)
                            {
                                permutation[d][o] = o;
                            }
                        }
                    }
                    else
                    {
                        // As with the transposition, the parsed jagged array replaces the
                        // preallocated rows entirely.
                        Hypercube<T, U>.R_Agonal_Permutation(Dim, Order, strp, out permutation);
                    }

                    if (strr == "")
                    {
                        // A blank reposition is all zeros. new int[] already zeroes it, so this
                        // loop only makes the default explicit.
                        for (int d = 0; d < reposition.Length; d++)
                        {
                            reposition[d] = 0;
                        }
                    }
                    else
                    {
                        Hypercube<T, U>.Reposition(Dim, strr, out reposition);
                    }

                    if (strc == "")
                    {
                        // A blank component field gives the identity 0 .. Dim-1, sized by Dim like
                        // the other arrays.
                        for (int c = 0; c < components.Length; c++)
                        {
                            components[c] = c;
                        }
                    }
                    else
                    {
                        // The parser receives no Dim, so the components length depends on the text
                        // alone.
                        Hypercube<T, U>.Component_Permutation(strc, out components);
                    }
                    DialogResult = Forms.DialogResult.OK;
                }
                else if (sender == CancelButton)
                {
                    DialogResult = Forms.DialogResult.Cancel;
                }
                else switch (((Forms.Button)sender).Text)
                    {
                        case "Check":
                            {
                                Forms.MessageBox.Show("not yet implemented");
                                return;
                            }
                        case "Help":
                            {
                                string str = "the hypercube " + Title + " can be modified \r\n";
                                str += "transposition: a permutation of numbers 0 .. " + (Dim - 1).ToString() + "\r\n";
                                str += "permutation: a permutation of numbers 0 .. " + (Order - 1).ToString() + "\r\n";
                                str += "Reposition: a permutation of numbers 0 .. " + (Dim - 1).ToString() + "\r\n";
                                str += "to create: " + Title + "^[transposition]_[permutation]=[Reposition]\r\n";
                                Forms.MessageBox.Show(str);
                                return;
                            }
                    }
            }

        }
    }
    /// <summary>
    /// GUI, add menu item, and associate file.xml with assembly.dll
    /// </summary>
    internal class MenuHulp
    {
        /// <summary>
        /// Associates a menu caption with a library path and an event name, as read by
        /// UserMenuItem.
        /// </summary>
        public class UserAssembly
        {
            private string menu;
            private string assembly;
            private string evnt;

            public UserAssembly(string mnu, string asm, string ev)
            {
                menu = mnu;
                assembly = asm;
                evnt = ev;
            }
            /// <summary>
            /// An exact match on the menu caption returns true with both out values set; otherwise
            /// both are null and it returns false.
            /// </summary>
            public bool IsMenuItem(string itm, out string asm, out string ev)
            {
                if (menu == itm)
                {
                    asm = assembly; ev = evnt; return true;
                }
                asm = null; ev = null; return false;
            }
        }
        /// <summary>
        /// Stays null until the first successful UserMenuItem call, so readers must check for null.
        /// Each success appends an entry, and nothing prevents duplicates.
        /// </summary>
        public static List<UserAssembly> UserAssemblies;

        /// <summary>
        /// Reads the xml file to find the name of the menuitem ("name=") , the library (".dll") and the event
        /// </summary>
        /// <param name="file">the name of the xml-files with extension .xml</param>
        /// <param name="mnu">returns the name in the menu where the dll can be activated</param>
        /// <param name="ev">returns the name of the invoked event </param>
        public static bool UserMenuItem(string file, out string mnu, out string ev)
        {
            // Both outputs start as null, so a missing element or attribute leaves them null and
            // the method returns false.
            mnu = null;
            ev = null;
            using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(file))
            {
                // With no resolver, the reader does not fetch external resources such as DTDs
                // referenced by the file.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    // The whole document is read, and every UserMenuItem element's attributes are
                    // scanned. If several such elements exist, the last name and event values
                    // found win; other attributes are ignored.
                    if ((reader.NodeType == System.Xml.XmlNodeType.Element) && (reader.Name == "UserMenuItem"))
                    {
                        while (reader.MoveToNextAttribute())
                        {
                            if (reader.Name == "name")
                            {
                                mnu = reader.Value;
                            }
                            if (reader.Name == "event")
                            {
                                ev = reader.Value;
                            }
                        }
                    }
                }
            }
            // An entry is registered only when both attributes were found. The library path comes
            // from replacing every ".xml" in the path with ".dll", so "plugins\tool.xml" becomes
            // "plugins\tool.dll".
            if (mnu != null && ev != null)
            {
                if (UserAssemblies == null)
                {
                    UserAssemblies = new List<UserAssembly>();
                }
                UserAssemblies.Add(new UserAssembly(mnu, file.Replace(".xml", ".dll"), ev));
            }
            // Returns true in exactly the case where an entry was just added to UserAssemblies.
            return (mnu != null && ev != null);
        }
        
    }
}
