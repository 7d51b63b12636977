/*
 * Loads a C# source file into a RichTextBox, renders it as an outline with a one-character marker
 * column, colours keywords and imported type names, and shows a completion list while typing.
 * CSharpFile groups the lines into Namespace, Class and Method nodes wrapped in collapsObject
 * items; Block splits line runs at top-level braces for them. Clicking a line's marker calls
 * Toggle, which walks the tree through the overloaded == and < operators; a matching == flips that
 * item's collapse flag, and the text is then re-rendered and recoloured. The two-argument LoadFile
 * must run first, since it attaches the handlers and fills the keyword, assembly and outline state
 * they read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Intellisense
{
    public class IntellisenseEditor : RichTextBox
    {
        /// <summary>
        /// Created by Init and null until the first two-argument LoadFile; every key and mouse
        /// handler uses it.
        /// </summary>
        IntellisenseListBox intellisenseListBox;

        #region Parse text box contents
        /// <summary>
        /// Every rendered outline line starts with one of these: toggleOn when the item is
        /// expanded, toggleOff when collapsed, toggleNone when the line has no toggle.
        /// </summary>
        static string toggleOn = "+";
        static string toggleOff = "-";
        static string toggleNone = "|";

        /// <summary>
        /// One outline item with its own collapse flag. It wraps a single line, a list of plain
        /// lines, a Method, Class or Namespace, or a header list of the form [header, "{", child,
        /// "}"].
        /// </summary>
        class collapsObject
        {
            bool collaps;
            public bool Collapsed
            {
                get
                {
                    return collaps;
                }
            }
            /// <summary>
            /// objects is set only by the two-argument constructors, and obj then refers to that
            /// same list.
            /// </summary>
            object obj;
            List<object> objects;
            public collapsObject(object ob)
            {
                obj = ob;
            }
            /// <summary>
            /// Storing the header apart from its body lets a collapsed item render the header
            /// alone.
            /// </summary>
            public collapsObject(string s, Method cs)
            {
                objects = new List<object>();
                objects.Add(s);
                objects.Add("{");
                objects.Add(cs);
                objects.Add("}");

                obj = objects;
            }
            public collapsObject(string s, Class cs)
            {
                objects = new List<object>();
                objects.Add(s);
                objects.Add("{");
                objects.Add(cs);
                objects.Add("}");

                obj = objects;
            }
            /// <summary>
            /// Renders the item, marker first and then the indent pre. Nested Method, Class and
            /// Namespace nodes get one extra tab.
            /// </summary>
            public string ToString(string pre)
            {
                if (obj == null) { return pre + "NULL" + "\n"; }
                if (obj is Method) { return ((Method)obj).ToString(collaps, pre + "\t"); }
                if (obj is Class) { return ((Class)obj).ToString(collaps, pre + "\t"); }
                if (obj is Namespace) { return ((Namespace)obj).ToString(collaps, pre + "\t"); }
                if (obj is string)
                {
                    // Lone brace lines cannot be toggled, so they get the neutral marker.
                    if ((string)obj == "{" || (string)obj == "}") { return toggleNone + pre + (string)obj + "\n"; }
                    return (collaps ? toggleOff : toggleOn) + pre + (string)obj + "\n";
                }
                // A run of plain lines, such as fields, renders every line with the neutral
                // marker.
                if (obj is List<string>)
                {
                    string s = "";
                    foreach (string str in (List<string>)obj)
                    {
                        s += toggleNone + pre + str + "\n";
                    }
                    return s;
                }
                if (obj is List<object>)
                {
                    // The marker goes only before the first rendered line, the header. The brace
                    // lines that follow are indented but carry no marker.
                    string ret = collaps ? toggleOff : toggleOn;

                    if (collaps)
                    {
                        ret += pre + (string)objects[0] + "\n";
                    }
                    else
                    {
                        foreach (object o in objects)
                        {
                            if (o is Method) { ret += ((Method)o).ToString(collaps, pre + "\t"); }
                            if (o is Class) { ret += ((Class)o).ToString(collaps, pre + "\t"); }
                            if (o is Namespace) { ret += ((Namespace)o).ToString(collaps, pre + "\t"); }
                            if (o is string) { ret += pre + (string)o + "\n"; }
                        }
                    }

                    return ret;
                }

                // Any other wrapped type renders as its type name.
                return obj.GetType().ToString() + "\n";
            }
            /// <summary>
            /// Gives the line for a single string and the first line for a line list; anything else
            /// gives the type name.
            /// </summary>
            public override string ToString()
            {
                if (obj is string) { return (string)obj; }
                if (obj is List<string>) { return ((List<string>)obj)[0]; }
                return obj.GetType().ToString() + "\n";
            }
            public override bool Equals(object obj)
            {
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
            /// <summary>
            /// Matches the trimmed clicked line s against this item. A match on a single line, the
            /// first line of a list, or the header of a header list also flips this item's collapse
            /// flag before returning true. For example, obj "class A" and s "class A" flips the
            /// flag and returns true. Method, Class and Namespace nodes answer through their own
            /// ==.
            /// </summary>
            public static bool operator ==(collapsObject ns, string s)
            {
                if (ns.obj is string && (string)ns.obj == s) { ns.collaps = !ns.collaps; }
                if (ns.obj is List<string> && ((List<string>)ns.obj)[0] == s) { ns.collaps = !ns.collaps; }
                if (ns.obj is Method) { return (Method)ns.obj == s; }
                if (ns.obj is Class) { return (Class)ns.obj == s; }
                if (ns.obj is Namespace) { return (Namespace)ns.obj == s; }
                if (ns.obj is string) { return (string)ns.obj == s; }
                if (ns.obj is List<string>) { return ((List<string>)ns.obj)[0] == s; }
                if (ns.obj is List<object> && ((List<object>)ns.obj)[0] is string && (string)((List<object>)ns.obj)[0] == s) { ns.collaps = !ns.collaps; return true; }

                return false;
            }
            /// <summary>
            /// Defined through ==, so evaluating it flips the flag on a match in the same way.
            /// </summary>
            public static bool operator !=(collapsObject ns, string s)
            {
                return !(ns == s);
            }
            /// <summary>
            /// C# requires &lt; and &gt; to be declared as a pair; only &lt; searches.
            /// </summary>
            public static bool operator >(collapsObject ns, string s)
            {
                return false;
            }
            /// <summary>
            /// Searches nested content for s. Wrapped nodes search themselves. A header list checks
            /// its strings directly and its Class children with == and then &lt;. Method children
            /// of a header list are not searched.
            /// </summary>
            public static bool operator <(collapsObject ns, string s)
            {
                if (ns.obj is Method) { return (Method)ns.obj < s; }
                if (ns.obj is Class) { return (Class)ns.obj < s; }
                if (ns.obj is Namespace) { return (Namespace)ns.obj < s; }
                if (ns.obj is List<object>)
                {
                    foreach (object o in (List<object>)ns.obj)
                    {
                        if (o is string && (string)o == s) { return true; }
                        if (o is Class && (Class)o == s) { return true; }
                        if (o is Class && (Class)o < s) { return true; }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Splits a run of lines into chunks at top-level braces, tracking depth in p. Blank lines
        /// are dropped, and a line holding both braces leaves the depth unchanged. For example,
        /// "int a;", "void M()", "{", "x();", "}" gives ["int a;"] and ["void M()", "{", "x();",
        /// "}"].
        /// </summary>
        class Block
        {
            public List<List<string>> blk;
            public Block(List<string> lines, string item)
            {
                this.blk = new List<List<string>>();
                var bod = (List<string>)null;
                int p = 0;

                foreach (string s in lines)
                {
                    if (s.Trim() != "")
                    {
                        if (bod == null)
                        {
                            bod = new List<string>();
                        }

                        // A brace opened at depth zero moves the line before it, the header, into
                        // a new chunk. The earlier lines are closed off as a chunk of their own.
                        if (s.IndexOf("{") >= 0 && s.IndexOf("}") < 0)
                        {
                            if (bod.Count > 1 && p == 0 && bod != null)
                            {
                                string l = bod[bod.Count - 1];
                                bod.RemoveAt(bod.Count - 1);
                                blk.Add(bod);
                                bod = new List<string>();
                                bod.Add(l);
                            }
                            p += 1;
                        }

                        bod.Add(s);

                        // When the depth returns to zero, the chunk ends with its closing brace.
                        if (s.IndexOf("}") >= 0 && s.IndexOf("{") < 0)
                        {
                            p -= 1;
                            if (bod.Count > 1 && p == 0 && bod != null)
                            {
                                blk.Add(bod);
                                bod = null;
                            }
                        }
                    }
                }
                // Lines left after the last closing brace, or a block that never closes, form the
                // final chunk.
                if (bod != null)
                {
                    blk.Add(bod);
                    bod = null;
                }
            }
        }
        /// <summary>
        /// Holds the lines inside a method's braces and re-indents them by brace depth when
        /// rendered.
        /// </summary>
        class Method
        {
            List<string> body;
            public Method(List<string> lines)
            {
                body = lines;
            }
            public string ToString(bool collaps, string pre)
            {
                if (collaps) { return toggleOff + pre + body[0]; }

                string ret = "";
                foreach (string s in body)
                {
                    // A closing line drops one indent before it is written, and an opening line
                    // adds one after. With pre "\t", the lines "if (x)", "{", "y();", "}" are
                    // indented 1, 1, 2 and 1 tabs. Callers pass at least one tab, so the body's
                    // braces must nest within that starting indent.
                    if (s.IndexOf("}") >= 0 && s.IndexOf("{") < 0) { pre = pre.Substring(0, pre.Length - 1); }
                    ret += (s == body[0] ? toggleOff : toggleNone) + pre + s.Trim() + "\n";
                    if (s.IndexOf("{") >= 0 && s.IndexOf("}") < 0) { pre += "\t"; }
                }
                return ret;
            }

            public override bool Equals(object obj)
            {
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
            /// <summary>
            /// Compares the trimmed first body line with s and changes no state; the Method's
            /// collapse flag lives in its wrapping collapsObject.
            /// </summary>
            public static bool operator ==(Method ns, string s)
            {
                return ns.body[0].Trim() == s.Trim();
            }
            public static bool operator !=(Method ns, string s)
            {
                return !(ns == s);
            }
            public static bool operator >(Method ns, string s)
            {
                return false;
            }
            public static bool operator <(Method ns, string s)
            {
                return false;
            }
        }
        /// <summary>
        /// Builds its child items from Block chunks: plain lines, nested classes, and, for any
        /// other braced chunk, methods.
        /// </summary>
        class Class
        {
            List<collapsObject> objects = new List<collapsObject>();

            public Class(List<string> lines)
            {
                var blk = new Block(lines, "class");
                // Block never leaves blk null; the count is zero when every line is blank, and the
                // whole list is then kept as plain lines.
                if (blk.blk == null || blk.blk.Count == 0) { objects.Add(new collapsObject(lines)); return; }

                foreach (List<string> bod in blk.blk)
                {
                    // A block that opens no brace on its second line, such as a run of fields, is
                    // kept as plain lines too.
                    if (bod.Count < 2 || bod[1].IndexOf("{") < 0 || bod[1].IndexOf("}") >= 0)
                    {
                        objects.Add(new collapsObject(bod));
                    }
                    else if (bod[0].IndexOf("class") >= 0)
                    {
                        var lns = new List<string>();
                        for (int p = 2; p < bod.Count - 1; p++) { lns.Add(bod[p]); }

                        Class cs = new Class(lns);

                        objects.Add(new collapsObject(bod[0], cs));
                    }
                    else
                    {
                        var lns = new List<string>();
                        for (int p = 2; p < bod.Count - 1; p++) { lns.Add(bod[p]); }

                        var met = new Method(lns);
                        objects.Add(new collapsObject(bod[0], met));
                    }
                }
            }

            /// <summary>
            /// The collaps argument is not read; each child renders with its own flag.
            /// </summary>
            public string ToString(bool collaps, string pre)
            {
                string ret = "";
                foreach (collapsObject obj in objects)
                {
                    ret += obj.ToString(pre);
                }

                return ret;
            }

            public override bool Equals(object obj)
            {
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
            /// <summary>
            /// Compares only the first child. Where that child is the header list or a plain line,
            /// a match also flips its flag.
            /// </summary>
            public static bool operator ==(Class ns, string s)
            {
                return ns.objects[0] == s;
            }
            public static bool operator !=(Class ns, string s)
            {
                return !(ns == s);
            }
            public static bool operator >(Class ns, string s)
            {
                return false;
            }
            /// <summary>
            /// Tries each child in order with == and then &lt;, and stops at the first match. The
            /// == step flips the flag of the item it matched.
            /// </summary>
            public static bool operator <(Class ns, string s)
            {
                foreach (collapsObject o in ns.objects)
                {
                    if (o == s) { return true; }
                    if (o < s) { return true; }
                }
                return false;
            }
        }
        /// <summary>
        /// Outline node for a namespace, or for a top-level class that CSharpFile passes in the
        /// same way. objects[0] holds the header line, whose flag controls collapsing.
        /// </summary>
        class Namespace
        {
            List<collapsObject> objects = new List<collapsObject>();
            public Namespace(List<string> lines)
            {
                for (int p = 0; p < lines.Count; p++)
                {
                    // Trims the caller's list in place, so every stored line loses its original
                    // indentation.
                    lines[p] = lines[p].Trim();
                }
                var blk = new Block(lines, "namespace");

                if (blk.blk != null)
                {
                    foreach (List<string> bod in blk.blk)
                    {
                        // Only the chunk covering all, or all but one, of the input lines is
                        // walked. For input that starts with a header and ends with its closing
                        // brace, Block returns the whole span as that one chunk.
                        if (bod.Count >= lines.Count - 1)
                        {
                            int t = -1;
                            while (++t < bod.Count)
                            {
                                if (objects.Count == 0)
                                {
                                    // The first line walked, the header, becomes objects[0].
                                    objects.Add(new collapsObject(bod[t]));
                                }
                                else
                                {
                                    if (bod[t].IndexOf("namespace") >= 0)
                                    {
                                        var lns = new List<string>();
                                        // A nested namespace or class takes every remaining line
                                        // except the outer closing brace. Moving t forward leaves
                                        // that brace to be added as a plain line. For example, in
                                        // ["namespace N", "{", "class A", "{", "}", "}"], "class
                                        // A" takes indexes 2 to 4, t becomes 4, and index 5 is
                                        // added as "}".
                                        for (int p = t; p < bod.Count - 1; p++) { lns.Add(bod[p]); }

                                        Namespace ns = new Namespace(lns);
                                        objects.Add(new collapsObject(ns));
                                        t += lns.Count - 1;
                                    }
                                    else
                                    {
                                        if (bod[t].IndexOf("class") >= 0)
                                        {
                                            var lns = new List<string>();
                                            for (int p = t; p < bod.Count - 1; p++) { lns.Add(bod[p]); }

                                            Class cs = new Class(lns);
                                            objects.Add(new collapsObject(cs));
                                            t += lns.Count - 1;
                                        }
                                        else
                                        { objects.Add(new collapsObject(bod[t])); }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// A collapsed header renders alone; otherwise every child renders in order.
            /// </summary>
            public string ToString(bool collaps, string pre)
            {
                if (objects[0].Collapsed) { return objects[0].ToString(pre); }
                string ret = "";
                foreach (collapsObject o in objects)
                {
                    ret += o.ToString(pre);
                }
                return ret;
            }
            public override bool Equals(object obj)
            {
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
            /// <summary>
            /// Matches the header line only, and flips its flag on a match.
            /// </summary>
            public static bool operator ==(Namespace ns, string s)
            {
                return ns.objects[0] == s;
            }
            public static bool operator !=(Namespace ns, string s)
            {
                return !(ns == s);
            }
            public static bool operator >(Namespace ns, string s)
            {
                return false;
            }
            /// <summary>
            /// Tries the header and then each child, with == and then &lt;, and stops at the first
            /// match.
            /// </summary>
            public static bool operator <(Namespace ns, string s)
            {
                foreach (collapsObject o in ns.objects)
                {
                    if (o == s) { return true; }
                    if (o < s) { return true; }
                }
                return false;
            }
        }
        /// <summary>
        /// Holds the whole outline: top-level groups as Namespace nodes, and every other non-blank
        /// line in usings.
        /// </summary>
        class CSharpFile
        {
            List<Namespace> namespaces = new List<Namespace>();
            List<string> usings = new List<string>();

            public CSharpFile(List<string> lins)
            {
                List<string> pre = null;
                int cnt = 0;

                foreach (string l in lins)
                {
                    // A file without a namespace starts its outline at the first class.
                    if (pre == null && (l.IndexOf("namespace") >= 0 || l.IndexOf("class") >= 0))
                    {
                        pre = new List<string>();
                        pre.Add(l);
                    }
                    else if (pre != null)
                    {
                        // Brace depth is counted per line. A line with '{' counts as an opening
                        // even if it also holds '}', and the group ends when the depth returns to
                        // zero.
                        if (l.IndexOf('{') >= 0)
                        {
                            cnt += 1;
                            pre.Add(l);
                        }
                        else if (l.IndexOf('}') >= 0)
                        {
                            cnt -= 1;
                            pre.Add(l);
                            if (cnt == 0)
                            {
                                if (namespaces == null) { namespaces = new List<Namespace>(); }
                                namespaces.Add(new Namespace(pre));
                                pre = null;
                            }
                        }
                        else
                        {
                            pre.Add(l);
                        }
                    }
                    else if (l.Trim() != "")
                    {
                        // Lines outside the outline, such as an enum after the class, are kept
                        // with the using lines.
                        usings.Add(l);
                    }
                }
                // A group that never closes is still added with the lines it collected.
                if (pre != null)
                {
                	if (namespaces == null) { namespaces = new List<Namespace>(); }
                    namespaces.Add(new Namespace(pre));
                }
            }
            /// <summary>
            /// Strips the marker column, then trims tabs and marker characters from both ends. For
            /// example, "-\tclass A" becomes "class A". The first namespace whose header or nested
            /// content matches has its item flipped, and true is returned.
            /// </summary>
            public bool Toggle(string lin)
            {
                var lns = lin.Substring(1).Trim(new char[] { '\t', toggleOn[0], toggleOff[0] });

                foreach (Namespace ns in namespaces)
                {
                    if (ns == lns) { return true; }
                    if (ns < lns) { return true; }
                }

                return false;
            }

            /// <summary>
            /// The collected usings are written first without a marker column, then each group at
            /// zero indent. Lines gathered outside the groups therefore move to the top.
            /// </summary>
            public override string ToString()
            {
                string ret = "";
                foreach (string s in usings) { ret += s + "\n"; }
                foreach (Namespace ns in namespaces)
                {
                    ret += ns.ToString(false, "");
                }
                return ret;
            }

            /// <summary>
            /// Takes each usings line that contains "using", drops its first six characters and
            /// trims spaces and semicolons. For example, "using System.Drawing;" gives
            /// "System.Drawing". The text is expected to start with "using ".
            /// </summary>
            public List<string> AssemblyNames
            {
                get
                {
                    var ret = new List<string>();
                    foreach (string s in usings.Where(u => u.IndexOf("using") >= 0))
                    {
                        ret.Add(s.Substring(6).Trim(new char[] { ' ', ';' }));
                    }
                    return ret;
                }
            }
        }
        #endregion

        #region initialization and setups

        /// <summary>
        /// Built only by the two-argument LoadFile. MouseDown and SaveFile read it.
        /// </summary>
        CSharpFile cSharpFile;

        /// <summary>
        /// Read from disk once, on the first two-argument LoadFile, and reused after that.
        /// </summary>
        List<string> CSharpKeyWords;
        List<TreeNode> AssemblyNodes;
        List<string> AssemblyNames;

        /// <summary>
        /// Without an outline, lines are written exactly as shown; with one, a leading marker
        /// character is removed from each line.
        /// </summary>
        public void SaveFile(string sourceFile)
        {
            using (var sw = new StreamWriter(sourceFile))
            {
                foreach (string txt in Lines)
                {
                    // The outline's marker column is not written.
                    sw.WriteLine(cSharpFile != null && txt.Length > 0 && (toggleOn + toggleOff + toggleNone).IndexOf(txt[0]) >= 0 ? txt.Substring(1) : txt);
                }
            }
        }

        /// <summary>
        /// Shows the file's lines as they are, with no outline, colouring or list box.
        /// </summary>
        public void LoadFile(string sourceFile)
        {
            using (StreamReader sr = new StreamReader(sourceFile))
            {
                List<string> lines = new List<string>();
                string strng;
                while ((strng = sr.ReadLine()) != null)
                {
                    lines.Add(strng);
                }
                Lines = lines.ToArray();
            }
        }

        /// <summary>
        /// Reads one keyword per line from CSharpKeyWords.txt in a fixed subfolder of the user's
        /// Personal folder. StreamReader throws if the file is missing.
        /// </summary>
        List<string> KeyWords()
        {
            List<string> lines = null;
            var fldr = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            fldr = System.IO.Path.Combine(fldr, "FenteRo");
            var sourceFile = System.IO.Path.Combine(fldr, "CSharpKeyWords.txt");
            using (StreamReader sr = new StreamReader(sourceFile))
            {
                lines = new List<string>();
                string strng;
                while ((strng = sr.ReadLine()) != null)
                {
                    lines.Add(strng);
                }
            }
            return lines;
        }

        /// <summary>
        /// The order matters: intellisense, run last, needs the keywords, assembly nodes and names
        /// already set. Init runs before the list box's properties are assigned.
        /// </summary>
        public void LoadFile(List<TreeNode> nods, string sourceFile)
        {
            using (StreamReader sr = new StreamReader(sourceFile))
            {
                if (CSharpKeyWords == null){
                    CSharpKeyWords = KeyWords();
                }
            	
                List<string> lines = new List<string>();
                string strng;
                while ((strng = sr.ReadLine()) != null)
                {
                    lines.Add(strng);
                }

                if (intellisenseListBox == null) { Init(); }

                AssemblyNodes = nods;
                intellisenseListBox.AssemblyNodes = AssemblyNodes;

                cSharpFile = new CSharpFile(lines);

                AssemblyNames = cSharpFile.AssemblyNames;
                intellisenseListBox.AssemblyNames = AssemblyNames;

                this.Text = cSharpFile.ToString();

                // Setting Text drops all formatting, so the whole text is recoloured.
                intellisense();
            }
        }

        /// <summary>
        /// Recolours the whole text: everything black, keywords blue, then the child names of every
        /// node matching an imported namespace. Names whose namespace contains a fixed substring
        /// are green; others are red.
        /// </summary>
        void intellisense()
        {
            var start = SelectionStart;

            this.SuspendLayout();

            SelectAll();
            SelectionColor = Color.Black;
            
            foreach(string s in CSharpKeyWords)
            {
            	ColorAll(s,Color.Blue);
            }

            foreach (TreeNode nod in AssemblyNodes)
            {
                foreach (string s in AssemblyNames)
                {
                    var clr = s.IndexOf("Brarovex") >= 0 ? Color.Green : Color.Red;

                    var lst = treenode(nod, s);
                    if (lst != null)
                    {
                        foreach (string s2 in lst)
                        {
                            ColorAll(s2, clr);
                        }
                    }

                    // Selection-based colouring adds undo entries, so the undo history is cleared
                    // after each namespace.
                    this.ClearUndo();
                }
            }

            // The caret goes back before the colour is reset to black, so that the word coloured
            // last keeps its colour.
            Select(start, 0);
            SelectionColor = Color.Black;
            this.ResumeLayout();
        }

        /// <summary>
        /// pr carries the dotted path of the ancestors already matched. A node matches when that
        /// path plus its Text equals ns.
        /// </summary>
        List<string> treenode(TreeNode nod, string pr, string ns)
        {
            if (pr + nod.Text == ns)
            {
                var ret = new List<string>();
                // Generic type names lose their arity suffix after the backtick. For example,
                // "List`1" gives "List", so they match the word as written in code.
                foreach (TreeNode nd in nod.Nodes) { if (nd.Text.IndexOf('`') > 0) { ret.Add(nd.Text.Substring(0, nd.Text.IndexOf('`'))); } else { ret.Add(nd.Text); } }
                return ret;
            }

            // The search descends only into a child whose dotted path is a whole part of ns. The
            // first such child wins.
            if (ns.IndexOf(pr + nod.Text) >= 0)
            {
                foreach (TreeNode nd in nod.Nodes) { if ((ns + ".").IndexOf(pr + nod.Text + "." + nd.Text + ".") >= 0) { return treenode(nd, pr + nod.Text + ".", ns); } }
            }

            return null;
        }

        /// <summary>
        /// Finds the node for namespace ns and returns its children's names, or null. A node whose
        /// Text equals ns matches directly.
        /// </summary>
        List<string> treenode(TreeNode nod, string ns)
        {
            if (nod.Text == ns)
            {
                var ret = new List<string>();
                foreach (TreeNode n in nod.Nodes) { if (n.Text.IndexOf('`') > 0) { ret.Add(n.Text.Substring(0, n.Text.IndexOf('`'))); } else { ret.Add(n.Text); } }
                return ret;
            }

            // Once ns contains this node's Text, the result of the first child on the dotted path
            // is returned, even if it is null, without trying other nodes. For example, ns
            // "System.Drawing" finds "System.Drawing." under root "System" and returns the
            // children of "Drawing".
            if (ns.IndexOf(nod.Text) >= 0)
            {
                foreach (TreeNode nd in nod.Nodes) { if ((ns + ".").IndexOf(nod.Text + "." + nd.Text + ".") >= 0) { return treenode(nd, nod.Text + ".", ns); } }
            }

            // Otherwise every subtree is searched depth-first, and the first non-null result wins.
            if (nod.Nodes != null)
            {
                foreach (TreeNode nd in nod.Nodes)
                {
                    var lst = treenode(nd, ns);
                    if (lst != null) { return lst; }
                }
            }

            return null;
        }

        void ColorAll(string itm, Color colr)
        {
            int index = -1;
            // Each match that Find gives is selected, and the colour is then applied to that
            // selection. Searching resumes one character past the match start, so every
            // whole-word, case-sensitive occurrence is coloured.
            while ((index = Find(itm, index + 1, RichTextBoxFinds.WholeWord | RichTextBoxFinds.MatchCase)) >= 0)
            {
                Select(index, itm.Length);
                SelectionColor = colr;
            }
        }

        /// <summary>
        /// Adds the KeyDown, KeyPress and MouseDown handlers and the list box. LoadFile calls this
        /// on the first load only, so repeated loads keep one of each.
        /// </summary>
        void Init()
        {
            KeyDown += new KeyEventHandler(editorTextbox_KeyDown);
            KeyPress += new KeyPressEventHandler(editorTextbox_KeyPress);
            MouseDown += new MouseEventHandler(editorTextbox_MouseDown);

            intellisenseListBox = new IntellisenseListBox(); ;
            intellisenseListBox.BorderStyle = BorderStyle.FixedSingle;
            intellisenseListBox.DrawMode = DrawMode.OwnerDrawFixed;
            // A placeholder position; each key handler moves the box under the caret before
            // showing it.
            intellisenseListBox.Location = new System.Drawing.Point(136, 288);
            intellisenseListBox.Name = "listBoxAutoComplete";
            intellisenseListBox.Size = new System.Drawing.Size(208, 54);
            intellisenseListBox.TabIndex = 3;
            intellisenseListBox.Visible = false;
            intellisenseListBox.KeyDown += new KeyEventHandler(listBoxAutoComplete_KeyDown);
            intellisenseListBox.DoubleClick += new EventHandler(listBoxAutoComplete_DoubleClick);
            intellisenseListBox.SelectedIndexChanged += new EventHandler(listBoxAutoComplete_SelectedIndexChanged);
            intellisenseListBox.TextChanged += new EventHandler(intellisenseListBox_TextChanged);
            Controls.Add(intellisenseListBox);
        }

        /// <summary>
        /// Each change to the list box's text recolours the whole editor.
        /// </summary>
        void intellisenseListBox_TextChanged(object sender, EventArgs e)
        {
            intellisense();
        }

        void listBoxAutoComplete_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Inserts the chosen entry at the caret. The caret position is saved first, because
        /// assigning Text moves it and drops the colouring.
        /// </summary>
        void listBoxAutoComplete_DoubleClick(object sender, EventArgs e)
        {
            var p = ((IntellisenseListBox)sender).Text;
            var st = SelectionStart;
            this.Text = this.Text.Insert(SelectionStart, p);

            intellisenseListBox.Hide();

            intellisense();

            SelectionStart = st;
            // The inserted text is left selected.
            SelectionLength = p.Length;
        }

        void listBoxAutoComplete_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Toggles when the clicked character equals the first character of its line, the marker
        /// column. Init attaches this handler during the same LoadFile call that builds cSharpFile,
        /// so the outline exists by the first click.
        /// </summary>
        void editorTextbox_MouseDown(object sender, MouseEventArgs e)
        {
            var p = GetCharFromPosition(new Point(e.X, e.Y));
            var i = GetCharIndexFromPosition(new Point(e.X, e.Y));
            var l = GetLineFromCharIndex(i);
            var ln = Lines[l];
            if (ln.Length > 0 && p == ln[0])
            {
                if (cSharpFile.Toggle(ln))
                {
                    this.Text = cSharpFile.ToString();
                    intellisense();
                }
            }
        }

        void editorTextbox_KeyDown(object sender, KeyEventArgs e)
        {
            string txt;
            Point p;
            switch (e.KeyCode)
            {
                // KeyDown comes before the '.' is inserted, so getLastWord returns the word before
                // the dot. The list is offered for that word.
                case Keys.OemPeriod:
                    txt = getLastWord();
                    if (intellisenseListBox.SelectorInit(txt))
                    {
                        p = this.GetPositionFromCharIndex(this.SelectionStart);
                        // Puts the box just under the caret line: the font height rounded up plus
                        // 2 pixels down, and 2 pixels right. A 13.3-pixel font gives 16 pixels.
                        p.Y += (int)Math.Ceiling(this.Font.GetHeight()) + 2;
                        p.X += 2;
                        intellisenseListBox.Location = p;
                        intellisenseListBox.BringToFront();
                        intellisenseListBox.Show();
                    }
                    break;

                // The character about to be deleted is dropped from the word, and the list is
                // filtered again for what remains.
                case Keys.Back:
                    intellisenseListBox.Hide();
                    txt = getLastWord();
                    if (txt.Length > 0)
                    {
                        txt = txt.Substring(0, txt.Length - 1);
                        if (intellisenseListBox.Selector(txt))
                        {
                            p = this.GetPositionFromCharIndex(this.SelectionStart);
                            p.Y += (int)Math.Ceiling(this.Font.GetHeight()) + 2;
                            p.X += 2;
                            intellisenseListBox.Location = p;
                            intellisenseListBox.BringToFront();
                            intellisenseListBox.Show();

                        }
                    }
                    break;

                // Hides the list on any other key. KeyPress, which follows KeyDown, can show it
                // again for the same keystroke.
                default:
                    intellisenseListBox.Hide();
                    break;
            }
        }

        /// <summary>
        /// The typed character, other than a control character or the '.' that KeyDown handles,
        /// filters the list.
        /// </summary>
        void editorTextbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && e.KeyChar != '.')
            {
                // The key has not been inserted yet, so it is appended to get the word as it will
                // be.
                string txt = getLastWord() + e.KeyChar;
                if (intellisenseListBox.Selector(txt))
                {
                    Point p = this.GetPositionFromCharIndex(this.SelectionStart);
                    p.Y += (int)Math.Ceiling(this.Font.GetHeight()) + 2;
                    p.X += 2;
                    intellisenseListBox.Location = p;
                    intellisenseListBox.BringToFront();
                    intellisenseListBox.Show();

                }
            }
        }

        /// <summary>
        /// Walks back from the caret, collecting characters until a space, a newline or the start
        /// of the text, then reverses and trims them. Dots and tabs do not stop the walk, so "x
        /// Console.Wr" gives "Console.Wr". With the caret at 0 or 1 it returns an empty string.
        /// </summary>
        string getLastWord()
        {
            string txt = "";
            int s = this.SelectionStart;
            if (s > 1)
            {
                char ch = '\0';
                do
                {
                    s -= 1;

                    ch = Text[s];

                    // The stopping space or newline is collected too, and removed by the final
                    // Trim.
                    txt += ch;
                } while (ch != ' ' && ch != '\n' && s > 0);

                char[] t = txt.ToCharArray();
                Array.Reverse(t);
                txt = new string(t);
            }

            return txt.Trim();
        }
        #endregion
    }
}
