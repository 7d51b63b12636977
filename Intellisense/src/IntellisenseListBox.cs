/*
 * Fills an owner-drawn list box with completion candidates taken from assembly trees. A host sets
 * AssemblyNodes and AssemblyNames, then calls SelectorInit with a dotted word. Intellisenser
 * clears the items, and the treenode overloads look for a node whose dotted path equals some name
 * + "." + word. That node's child texts become the items, with method entries cut to the text
 * after their first space. Selector then narrows those items as the user types, working from the
 * hulp snapshot that SelectorInit resets. The search walks both lists, so both setters must be
 * called before SelectorInit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Intellisense
{
    /// <summary>
    /// Wraps a display string; OnDrawItem draws Text, and ToString returns the same string.
    /// </summary>
    public class IntellisenseListBoxItem
    {
        // Declare a member variable.
        private string _myText;

        public string Text
        {
            set { _myText = value; }
            get { return _myText; }
        }

        public IntellisenseListBoxItem(string text, int index)
        {
            _myText = text;
        }

        public IntellisenseListBoxItem(string text)
            : this(text, -1)
        {
        }

        public IntellisenseListBoxItem() : this(@"")
        {
        }
        public override string ToString()
        {
            return _myText;
        }

    }

    public class IntellisenseListBox : ListBox
    {
        
        /// <summary>
        /// The constructor sets OwnerDrawFixed, so every row is drawn here. Rows holding an
        /// IntellisenseListBoxItem draw its Text. When the cast fails, as it does for the plain
        /// strings that Intellisenser and Selector add, the catch draws the item's ToString
        /// instead. When e.Index is -1 the indexer throws, and the catch draws the control's own
        /// Text.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();
            IntellisenseListBoxItem val;
            Rectangle rect = e.Bounds;
            try
            {
                val = (IntellisenseListBoxItem)this.Items[e.Index];
                e.Graphics.DrawString(val.Text, e.Font,
                    new SolidBrush(e.ForeColor), rect.Left, rect.Top);
            }
            catch
            {
                if (e.Index != -1)
                {
                    e.Graphics.DrawString(Items[e.Index].ToString(), e.Font,
                        new SolidBrush(e.ForeColor), rect.Left, rect.Top);
                }
                else
                {
                    e.Graphics.DrawString(this.Text, e.Font,
                        new SolidBrush(e.ForeColor), rect.Left, rect.Top);
                }
            }
            base.OnDrawItem(e);
        }

        private List<TreeNode> _AssemblyNodes;
        private List<string> _AssemblyNames;

        /// <summary>
        /// Top-level assembly nodes to search; treenode(string) iterates this list.
        /// </summary>
        public List<TreeNode> AssemblyNodes
        {
            set
            {
                _AssemblyNodes = value;
            }
        }

        /// <summary>
        /// Prefixes put before the typed word: for name "System" and word "IO", the search looks
        /// for the path "System.IO".
        /// </summary>
        public List<string> AssemblyNames
        {
            set { _AssemblyNames = value; }
        }

        /// <summary>
        /// Follows ns downward from nod, where pr is the dotted path of nod's ancestors. When pr +
        /// nod.Text equals ns, the texts of nod's children are returned. For pr "A.", nod "B" and
        /// ns "A.B.C", child "C" is entered because "A.B.C." occurs in "A.B.C.", and the next call
        /// returns C's children. Null means no path matched.
        /// </summary>
        private List<string> treenode(TreeNode nod, string pr, string ns)
        {
            if (pr + nod.Text == ns)
            {
                List<string> list = new List<string>();
                foreach (TreeNode nd in nod.Nodes)
                {
                    list.Add(nd.Text);
                }
                return list;
            }
            else
            {
                // A child matches only as a whole part of ns, so "A.Bc" does not match ns "A.Bcd";
                // the first child that matches wins.
                if (ns.IndexOf(pr + nod.Text) >= 0)
                {
                    foreach (TreeNode nd in nod.Nodes)
                    {
                        if ((ns + ".").IndexOf(pr + nod.Text + "." + nd.Text + ".") >= 0)
                        {
                            return treenode(nd, pr + nod.Text + ".", ns);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches with no prefix. If nod itself is ns, or a direct child continues toward ns, it
        /// behaves like the three-argument form. Failing that, each child is tried in turn as a new
        /// root, so the path may start anywhere below nod; the first non-null result wins.
        /// </summary>
        private List<string> treenode(TreeNode nod, string ns)
        {
            if (nod.Text == ns)
            {
                List<string> list = new List<string>();
                foreach (TreeNode nd in nod.Nodes)
                {
                    list.Add(nd.Text);
                }
                return list;
            }
            else
            {
                List<string> res;
                if (ns.IndexOf(nod.Text) >= 0)
                {
                    foreach (TreeNode nd in nod.Nodes)
                    {
                        if ((ns + ".").IndexOf(nod.Text + "." + nd.Text + ".") >= 0)
                        {
                            return treenode(nd, nod.Text + ".", ns);
                        }
                    }
                }
                if (nod.Nodes != null)
                {
                    foreach (TreeNode nd in nod.Nodes)
                    {
                        if ((res = treenode(nd, ns)) != null) return res;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Pairs each assembly node with each name, building ns = name + "." + word, and returns
        /// the children of the first node found at that path. Nodes are the outer loop, so an
        /// earlier assembly wins over a later one. Returns null when nothing matches, including
        /// when either list is empty.
        /// </summary>
        private List<string> treenode(string word)
        {
            foreach (TreeNode nod1 in _AssemblyNodes)
            {
                foreach (string name in _AssemblyNames)
                {
                    string ns = name + "." + word;
                    if (nod1.Text == ns)
                    {
                        List<string> list = new List<string>();
                        foreach (TreeNode nd in nod1.Nodes)
                        {
                            list.Add(nd.Text);
                        }
                        return list;
                    }
                    else
                    {
                        List<string> res;
                        if (ns.IndexOf(nod1.Text) >= 0)
                        {
                            foreach (TreeNode nd in nod1.Nodes)
                            {
                                if (ns.IndexOf(nod1.Text + "." + nd.Text) >= 0)
                                {
                                    return treenode(nd, nod1.Text + ".", ns);
                                }
                            }
                        }
                        if (nod1.Nodes != null)
                        {
                            foreach (TreeNode nd in nod1.Nodes)
                            {
                                if ((res = treenode(nd, ns)) != null) return res;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Refills the items for word and reports whether any came back. An entry with a space
        /// after its first character is taken as a method signature and cut to the part after that
        /// space, so "Void Close()" becomes "Close()".
        /// </summary>
        private bool Intellisenser(string word)
        {
            this.Items.Clear();
            List<string> list = treenode(word);
            if (list != null)
            {
                foreach (string str in list)
                {
                    if (str.IndexOf(' ') > 0)
                    {
                        this.Items.Add(new asmMethod(str).ToString());
                    }
                    else
                    {
                        this.Items.Add(str);
                    }
                }
            }
            return this.Items.Count > 0;
        }

        /// <summary>
        /// The constructor needs a space in s; Intellisenser checks for one before creating it.
        /// </summary>
        private class asmMethod
        {
            string res;
            string body;

            public asmMethod(string s)
            {
                int idx = s.IndexOf(' ');
                res = s.Substring(0, idx);
                body = s.Substring(idx + 1);
            }

            public override string ToString()
            {
                return body;
            }
        }

        /// <summary>
        /// Items as Intellisenser produced them; Selector filters from this copy, so each call
        /// starts from the full set rather than from the last filtered result.
        /// </summary>
        private List<string> hulp;

        public IntellisenseListBox() {
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        /// <summary>
        /// Clearing hulp makes the next Selector call snapshot the freshly built items.
        /// </summary>
        public bool SelectorInit(string word)
        {
            hulp = null;
            return Intellisenser(word);
        }

        /// <summary>
        /// The first call after SelectorInit snapshots the current items into hulp. Later calls
        /// filter that snapshot by what follows the last '.' in word, as a case-insensitive prefix.
        /// </summary>
        public bool Selector(string word)
        {
            // A snapshot that came out empty is retaken from the current items on each call. The
            // string loop works because Intellisenser only adds strings.
            if (hulp == null || hulp.Count == 0)
            {
                hulp = new List<string>();
                foreach (string s in this.Items) hulp.Add(s);
            }
            {
                // For word "Console.Wr" the filter is "wr", so "WriteLine(System.String)" stays
                // and "Read()" goes. A word without a dot is used whole, because LastIndexOf
                // returns -1 and the substring starts at 0.
                string w = (word.Substring(word.LastIndexOf('.') + 1)).ToLower();
                this.Items.Clear();
                foreach (string s in hulp)
                {
                    if (s.ToLower().IndexOf(w) == 0) this.Items.Add(s);
                }
                return this.Items.Count > 0;
            }
        }
    }
}
