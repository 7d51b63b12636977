/*
 * Hosts two IntellisenseEditor panes and a TreeView in nested split containers and ties them to a
 * project XML file. OpenFile reads the file's Reference name attributes and resolves each against
 * the runtime directory, then the application folder. Each assembly found is loaded and turned
 * into a tree of namespaces, types and method signatures. The trees fill the TreeView and go to
 * the code pane along with the .cs file of the same name, while the XML loads into the top pane.
 * SaveFile writes both panes back and relies on the sourceFile that OpenFile set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Reflection;

namespace Intellisense
{
    public class IntellisenseTextBox : UserControl
    {
        private TreeView assemblyTreeView;

        private string sourceFile;

        /// <summary>
        /// Top pane, holding the XML file itself.
        /// </summary>
        public IntellisenseEditor sourceXmlRTB;
        /// <summary>
        /// Code pane; OpenFile hands it the assembly trees together with the .cs path.
        /// </summary>
        public IntellisenseEditor sourceRTB;

        private TreeNode assemblyTreeNode = new TreeNode();

        /// <summary>
        /// Walks or extends the path splt[idx..] under nod, adding at most one child per level and
        /// reusing an existing child whose text matches exactly; returns the node of the last part.
        /// </summary>
        private TreeNode treenode(ref TreeNode nod, int idx, string[] splt)
        {
            // After the loop, x is either the index of the match or nod.Nodes.Count. Nodes.Add
            // puts the new child at that same index, so nod.Nodes[x] is correct in both cases.
            int x = -1;
            bool found = false;
            while (!found && ++x < nod.Nodes.Count)
            {
                if (nod.Nodes[x].Text == splt[idx])
                {
                    found = true;
                }
            }
            if (!found)
            {
                nod.Nodes.Add(splt[idx]);
            }
            // Recursion stops at the last part, whose node is the type's node and receives its
            // methods.
            if (idx < splt.Length - 1)
            {
                TreeNode child = nod.Nodes[x];
                return treenode(ref child, idx + 1, splt);
            }
            return nod.Nodes[x];
        }

        /// <summary>
        /// Builds a namespace/type tree for one module, where s is the module name with ".dll"
        /// or ".exe" stripped. For s = "Foo" and type "Foo.Bar+Baz", the path is Bar / Baz.
        /// </summary>
        private TreeNode treenode(Assembly asm, string s)
        {
            if (s.IndexOf(".dll") > 0 || s.IndexOf(".exe") > 0)
            {
                s = s.Substring(0, s.LastIndexOf('.'));
            }
            TreeNode tn = new TreeNode(s);
            Type[] types = asm.GetTypes();
            // Splitting on '+' separates nested types and on '`' separates generic arity, so
            // "Foo.List`1" gives the parts "List" and "1".
            char[] splt = new char[] { '.', '+', '`' };
            string str;
            string[] strs;
            foreach (Type type in types)
            {
                str = type.ToString();
                // Only types whose full name starts with the module name and a dot are listed.
                if (str.IndexOf(s + ".") == 0)
                {
                    strs = str.Substring(s.Length + 1).Split(splt);
                    TreeNode typeNode = treenode(ref tn, 0, strs);
                    // GetMethods returns public methods, inherited ones included; the check below
                    // keeps only signatures whose text contains the module name.
                    MethodInfo[] methods = type.GetMethods();
                    foreach (MethodInfo method in methods)
                    {
                        str = method.ToString();
                        if (str.IndexOf(s) >= 0)
                        {
                            // Methods are hung on the node of their own type.
                            typeNode.Nodes.Add(str);
                        }
                    }
                }
            }
            return tn;
        }

        /// <summary>
        /// Loads the assembly at dir joined with s and makes a root node named after the file, with
        /// one child tree per module. A load failure is shown in a message box and returns null,
        /// and callers leave null out.
        /// </summary>
        private TreeNode AssemblyTreeNode(string dir, string s)
        {
            try
            {
                s = Path.Combine(dir, s);
                Assembly asm = Assembly.LoadFrom(s);
                TreeNode nod = new TreeNode(Path.GetFileName(s));
                Module[] mods = asm.GetModules();
                foreach (Module mod in mods)
                {
                    nod.Nodes.Add(treenode(asm, mod.ToString()));
                }
                return nod;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            return null;
        }

        /// <summary>
        /// Same as the two-argument form, but s is already a full path of the kind dirref produces.
        /// </summary>
        private TreeNode AssemblyTreeNode(string s)
        {
            try
            {
                Assembly asm = Assembly.LoadFrom(s);
                TreeNode nod = new TreeNode(Path.GetFileName(s));
                Module[] mods = asm.GetModules();
                foreach (Module mod in mods)
                {
                    nod.Nodes.Add(treenode(asm, mod.ToString()));
                }
                return nod;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            return null;
        }

        private List<TreeNode> AssemblyTreeNodes(string file)
        {
            // Reference names resolve against the application folder first and the running
            // framework's folder second.
            List<string> refs = ReadReferences(file);
            List<TreeNode> nods = new List<TreeNode>();

            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string dir2 = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory();
            TreeNode nod;
            foreach (string r in refs)
            {
                nod = null;
                if (File.Exists(Path.Combine(dir, r)))
                {
                    nod = AssemblyTreeNode(dir, r);
                }
                else
                {
                    nod = AssemblyTreeNode(dir2, r);
                }

                if (nod != null) nods.Add(nod);
            }
            return nods;
        }

        /// <summary>
        /// Loads each path as given; OpenFile passes the full paths returned by ReadReferences, and
        /// failed loads are left out.
        /// </summary>
        private List<TreeNode> AssemblyTreeNodes(List<string> refs)
        {
            List<TreeNode> nods = new List<TreeNode>();

            TreeNode nod;
            foreach (string r in refs)
            {
                nod = null;
                nod = AssemblyTreeNode(r);
                if (nod != null) nods.Add(nod);
            }
            return nods;
        }

        /// <summary>
        /// Collects the name attribute of each Reference inside any References element, keeping
        /// only names that contain ".dll" or ".exe" after their first character. With no References
        /// element, allrefs stays null and dirref turns it into an empty list.
        /// </summary>
        private List<string> ReadReferences(string file)
        {
            List<string> allrefs;
            using (XmlTextReader x = new XmlTextReader(file))
            {
                // With no resolver, external resources such as a DTD are not fetched while
                // reading.
                x.XmlResolver = null;
                allrefs = null;

                while (x.Read())
                {
                    switch (x.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (x.Name)
                            {
                                case "References":
                                    if (allrefs == null) allrefs = new List<String>();
                                    // Reads up to the matching end tag, so Reference elements
                                    // outside a References block are not collected.
                                    while (x.Read() && (x.NodeType != XmlNodeType.EndElement || x.Name != "References"))
                                    {
                                        if (x.NodeType == XmlNodeType.Element && x.Name == "Reference")
                                        {
                                            while (x.MoveToNextAttribute())
                                            {
                                                if (x.Name == "name")
                                                {
                                                    if (x.Value.IndexOf(".dll") > 0 || x.Value.IndexOf(".exe") > 0) allrefs.Add(x.Value);
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                            break;
                    }
                }
                return dirref(allrefs);
            }
        }

        /// <summary>
        /// Turns each name into a full path, trying the runtime directory before the application
        /// folder; names found in neither place are dropped.
        /// </summary>
        private List<string> dirref(List<string> src)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string dir2 = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory();
            List<string> res = new List<string>();
            if (src == null) return res;
            string d;
            foreach (string s in src)
            {
                d = Path.Combine(dir2, s);
                if (File.Exists(d)) { res.Add(d); }
                else
                {
                    d = Path.Combine(dir, s);
                    if (File.Exists(d)) { res.Add(d); }
                }
            }
            return res;
        }

        /// <summary>
        /// Acts only when the path contains ".xml" after its first character. The code pane is
        /// saved to the same path with ".cs" in place of ".xml". Needs a prior OpenFile, because
        /// sourceFile is unset until then.
        /// </summary>
        public void SaveFile()
        {
            if (sourceFile.IndexOf(".xml") > 0)
            {
                sourceXmlRTB.SaveFile(sourceFile);
                sourceRTB.SaveFile(sourceFile.Replace(".xml", ".cs"));
            }
        }

        /// <summary>
        /// References are read before any pane loads, so the trees exist by the time the code pane
        /// receives them.
        /// </summary>
        public void OpenFile(string file)
        {
            Cursor oldCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            sourceFile = file;
            List<string> refs = ReadReferences(sourceFile);
            sourceXmlRTB.LoadFile(sourceFile);
            assemblyTreeView.Nodes.Clear();
            List<TreeNode> nods;
            if ((nods = AssemblyTreeNodes(refs)) != null)
            {
                assemblyTreeView.Nodes.AddRange(nods.ToArray());
            }
            // sourceFile switches to the .cs path only while the code pane loads, then switches
            // back so SaveFile sees the XML path; for "proj.xml" the code pane loads "proj.cs".
            sourceFile = sourceFile.Replace(".xml", ".cs");
            sourceRTB.LoadFile(nods, sourceFile);
            sourceFile = sourceFile.Replace(".cs", ".xml");
            this.Cursor = oldCursor;
        }

        public IntellisenseTextBox()
        {
            this.Dock = DockStyle.Fill;
            // The outer split stacks the XML pane above an inner split. The inner split keeps its
            // default vertical orientation, placing the tree view to the left of the code pane.
            SplitContainer mysplitContainer = new SplitContainer();
            mysplitContainer.Dock = DockStyle.Fill;
            mysplitContainer.Orientation = Orientation.Horizontal;
            sourceXmlRTB = new IntellisenseEditor();
            sourceXmlRTB.Dock = DockStyle.Fill;
            mysplitContainer.Panel1.Controls.Add(sourceXmlRTB);
            SplitContainer mysplitContainer2 = new SplitContainer();
            mysplitContainer.Panel2.Controls.Add(mysplitContainer2);
            mysplitContainer2.Dock = DockStyle.Fill;
            sourceRTB = new IntellisenseEditor();
            assemblyTreeView = new TreeView();
            assemblyTreeView.Dock = DockStyle.Fill;
            mysplitContainer2.Panel1.Controls.Add(assemblyTreeView);
            sourceRTB.Dock = DockStyle.Fill;
            mysplitContainer2.Panel2.Controls.Add(sourceRTB);
            this.Controls.Add(mysplitContainer);
            // Both splitters sit 50 pixels in, giving the XML pane a 50-pixel strip at the top and
            // the tree view a 50-pixel column at the left.
            mysplitContainer2.SplitterDistance = 50;
            mysplitContainer.SplitterDistance = 50;
        }
    }
}
