using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace TelroTro
{
    internal partial class Hypercube<T, U> where T : Numeric<U>
    {
        public int Dim { get; set; }
        public int Order { get; set; }
        public int[] BOrder { get; set; }
        public Collection<Hypercube<T, U>> Sub { get; set; }
        public Collection<HypercubeNumber<T, U>> Sb { get; set; }
        public string kopstring { get; set; }
        public string Caption { get; set; }
        public int Power { get; set; } = 1;
        public bool DispSums { get; set; }
        public bool DispSum { set { DispSums = value; } }
        public bool Consecutive { get; set; } = true;
        public string transforminfo { get; set; }
        public string equalityinfo { get; set; }
        public XElement InformationNode { get; set; }
        public string historic { get; set; }
        public string extrainfo { get; set; }

        /// <summary>
        /// Writes the cell that Posit(pos) reads: the last coordinate selects the outermost
        /// sub-cube and pos[0] the number.
        /// </summary>
        public void Posit(int[] pos, HypercubeNumber<T, U> v)
        {
            Hypercube<T, U> hyp = this;
            for (int ps = Dim - 1; ps > 0; ps--)
                hyp = hyp.Sub[pos[ps]];
            hyp.Sb[pos[0]] = v;
        }

        public void Posit(int[] pos, int v)
        {
            Posit(pos, new HypercubeNumber<T, U>(v));
        }

        public bool Check(out bool analitic)
        {
            return Check(out analitic, out string err);
        }

        /// <summary>
        /// analitic tells whether the numbering starts at 0 (else at 1 or above). The result is true
        /// when every number from the lowest on occurs exactly once; err names the others.
        /// </summary>
        public bool Check(out bool analitic, out string err)
        {
            Collection<int> values = new Collection<int>();
            int[] pos = new int[Dim];
            int d = 0;
            while (d < Dim && pos[d] < (BOrder == null ? Order : BOrder[d]))
            {
                values.Add((int)(long)Posit(pos));
                for (d = 0; d < Dim && ++pos[d] == (BOrder == null ? Order : BOrder[d]); d++)
                    pos[d] = 0;
            }
            int min = values.Count == 0 ? 0 : values.Min();
            analitic = min == 0;
            int[] cnt = new int[values.Count];
            foreach (int v in values)
                if (v - min < cnt.Length)
                    cnt[v - min]++;
            err = "";
            for (int n = 0; n < cnt.Length; n++)
                if (cnt[n] != 1)
                    err += (cnt[n] == 0 ? "missing " : "double ") + (n + min).ToString() + " ";
            return err == "";
        }

        public bool BCheck(out bool analitic, out string err)
        {
            return Check(out analitic, out err);
        }

        private bool Search(TabControl tc, string text)
        {
            foreach (TabPage tp in tc.TabPages)
                if (tp.Text == text)
                    return true;
            return false;
        }

        /// <summary>
        /// The cube's display: a "display" page with the cube as text, and the context menu.
        /// </summary>
        public TabControl _tabControl(string caption, bool dispSums)
        {
            Caption = caption;
            DispSums = dispSums;
            TabControl tc = new TabControl();
            tc.Dock = DockStyle.Fill;
            tc.TabPages.Add(TextPage("display", ToString()));
            tc.ContextMenuStrip = AddContextMenu();
            return tc;
        }

        public TabPage _tabPage(string caption, bool dispSums)
        {
            TabPage page = new TabPage(caption);
            page.Controls.Add(_tabControl(caption, dispSums));
            return page;
        }

        /// <summary>
        /// Fills this from a production: modifier text (#[..] =[..] _[..] @[..] ^[..] ~n)
        /// renumbers the natural cube of this Order, anything else is a formula.
        /// </summary>
        private void Produce(string prod, Collection<Include> includes)
        {
            if ("#=_@^~".IndexOf(prod[0]) >= 0)
            {
                Named("N_" + Order);
                ModifyHyperCube(prod);
            }
            else
                Named(prod);
        }

        /// <summary>
        /// A named production, "name: instruction".
        /// </summary>
        public void Produce(string name, string prod)
        {
            Produce(prod, (Collection<Include>)null);
            kopstring = name;
        }

        private void Production(string prod, Collection<Include> includes)
        {
            Produce(prod, includes);
        }

        private void Named(string name)
        {
            Take(HypercubeMath(name));
        }

        private void Take(Hypercube<T, U> h)
        {
            Dim = h.Dim; Order = h.Order; BOrder = h.BOrder; Sub = h.Sub; Sb = h.Sb;
        }

        /// <summary>
        /// "N_k": the cube of order k numbered 0, 1, ... with pos[0] fastest.
        /// </summary>
        private Hypercube<T, U> HypercubeNormal(string prod)
        {
            HypercubeNumber<T, U> num = new HypercubeNumber<T, U>(0);
            return new Hypercube<T, U>(Dim, int.Parse(prod.Substring(2)), ref num);
        }

        private Hypercube<T, U> HypercubePan(string prod)
        {
            return HypercubeMath("Pan", prod);
        }

        private void RowsComp(Hypercube<T, U> h, int radix, int order, Collection<string> lines)
        {
            h.Sub = RowsComp(radix, order, lines).Sub;
        }

        /// <summary>
        /// A rectangle: border[1] rows of border[0] numbers.
        /// </summary>
        private void RowsComp(Hypercube<T, U> h, int radix, int[] border, Collection<string> lines)
        {
            h.hyperCube(h.Dim, border);
            for (int t = 0; t < border[1]; t++)
            {
                string[] nrs = lines[t].Replace('\x09', ' ').Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < border[0]; j++)
                    h.Sub[t].Sb[j] = radix != 10 ? new HypercubeNumber<T, U>(nrs[j], radix) : new HypercubeNumber<T, U>(int.Parse(nrs[j]));
            }
        }

        private void XmlReadHyperCube(XElement elt, Hypercube<T, U> sub, Collection<Include> includes, int radix)
        {
            sub.XmlReadHyperCube(elt, includes, radix);
        }

        /// <summary>
        /// A component element holds one base-Order digit of every cell, read like a cube of the
        /// seed's shape; it is added to the seed as the next lower digit.
        /// </summary>
        private Hypercube<T, U> ComponentCollector(Hypercube<T, U> seed, XElement elt, Collection<Include> includes)
        {
            Hypercube<T, U> comp = new Hypercube<T, U>(seed.Dim, seed.Order);
            comp.XmlReadHyperCube(elt, includes, 10);
            int[] pos = new int[Dim];
            int d = 0;
            while (d < Dim && pos[d] < Order)
            {
                seed.Posit(pos, seed.Posit(pos) * Order + comp.Posit(pos));
                for (d = 0; d < Dim && ++pos[d] == Order; d++)
                    pos[d] = 0;
            }
            return seed;
        }

        public Hypercube(int kind, Hypercube<T, U> src)
            : this(src)
        {
        }

        /// <summary>
        /// Reads the cube that key names: "TYPE : name" of an xml file's cube elements, or a '#'
        /// header line of a text file. What follows the name are modifiers ("^[..]", "#[..]", ...),
        /// applied in turn. A key not in the file leaves Dim 0.
        /// </summary>
        public Hypercube(string dir, string file, string key)
        {
            string path = Path.Combine(dir, file);
            string name = null;
            if (Path.GetExtension(file) == ".xml")
            {
                Collection<string> itms = new Collection<string> { "SQUARE", "CUBE", "TESSERACT", "HYPERCUBE", "RECTANGLE", "BEAM", "HYPERBEAM" };
                int[] dims = { 2, 3, 4, 5, 2, 3, 4 };
                XElement found = null;
                foreach (XElement elm in LoadElement(path).Elements().Where(elm => itms.IndexOf(elm.Name.LocalName) >= 0))
                {
                    string nm = elm.Name.LocalName + " : " + elm.Attribute("name").Value;
                    // The longest name the key starts with wins.
                    if (key.StartsWith(nm) && (name == null || nm.Length > name.Length))
                    {
                        name = nm;
                        found = elm;
                    }
                }
                if (found != null)
                {
                    Dim = (int?)found.Attribute("dim") ?? dims[itms.IndexOf(found.Name.LocalName)];
                    string order = found.Attribute("order").Value;
                    if (order.StartsWith("_{") && Rectangle_Orders(order, out int[] border))
                        BOrder = border;
                    else
                        Order = int.Parse(order);
                    XmlReadHyperCube(found, null, (int?)found.Attribute("radix") ?? 10);
                }
            }
            else
            {
                foreach (string line in File.ReadLines(path))
                    if (line.IndexOf('#') >= 0 && key.StartsWith(line) && (name == null || line.Length > name.Length))
                        name = line;
                if (name != null)
                    Take(new Hypercube<T, U>(path, name));
            }
            if (name != null)
                foreach (string mod in key.Substring(name.Length).Split(new char[] { ']' }, StringSplitOptions.RemoveEmptyEntries))
                    Take(this ^ (mod + "]"));
            kopstring = key;
        }
    }
}
