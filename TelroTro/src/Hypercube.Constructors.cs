/*
 * Builds hypercubes, which are trees of nested collections holding Order values per axis,
 * transforms them into new cubes, and offers them through a Windows Forms tab user interface. The
 * context-menu handlers find the TabControl the menu was opened on and add tab pages for derived
 * views. Modify reads a dialog's choices, turns them into a title suffix and passes them to a
 * constructor that remaps every position and value of the source cube. The hyperCube methods
 * allocate the tree, with Sub holding sub-cubes and Sb holding values, which Posit then reads and
 * writes by index tuple. Permutator parses and writes operation strings such as "_2[1,0,2]", and
 * HypercubePattern loads named patterns from an XML file into a cube, square and row tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using System.Windows.Forms;


namespace TelroTro
{
    /// <summary>
    /// This Type performs all Hypercube related functions
    /// </summary>
    internal partial class Hypercube<T, U> where T : Numeric<U>
    {
        /// <summary>
        /// This function builds the context menu for the Hypercube tab pages
        /// </summary>
        private ContextMenuStrip AddContextMenu()
        {
            ContextMenuStrip FenteRoFormContextMenuStrip = new ContextMenuStrip();
            List<ToolStripMenuItem> FenteRoFormMenuItems = new List<ToolStripMenuItem>();
            FenteRoFormMenuItems.Add(new ToolStripMenuItem("remove"));
            FenteRoFormMenuItems.Add(new ToolStripMenuItem("qualify"));
            FenteRoFormMenuItems.Add(new ToolStripMenuItem("summation"));
            FenteRoFormMenuItems.Add(new ToolStripMenuItem("pattern check"));
            FenteRoFormMenuItems.Add(new ToolStripMenuItem("Excel Spreadsheet"));
            // The five items created so far get FenteRoForm_Click in this loop, while the four
            // added after it get FenteRoForm_Click2 through their constructor, so each item has
            // exactly one handler.
            for (int icntr = 0; icntr < FenteRoFormMenuItems.Count; icntr++)
            {
                FenteRoFormMenuItems[icntr].Click += new System.EventHandler(this.FenteRoForm_Click);
            }
            foreach (string item in new string[] { "components", "factor-components", "Modify", "Dynamic Numbering" })
                FenteRoFormMenuItems.Add(new ToolStripMenuItem(item, null, this.FenteRoForm_Click2));
            // The handlers later cast the strip's SourceControl to TabControl, so the strip must
            // be opened from a TabControl for those casts to succeed.
            FenteRoFormContextMenuStrip.Items.AddRange(FenteRoFormMenuItems.ToArray());
            return FenteRoFormContextMenuStrip;
        }
        /// <summary>
        /// This function handles the context menu events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FenteRoForm_Click2(object sender, EventArgs e)
        {
            // The item text selects the action, so renaming an item in AddContextMenu without
            // renaming its case here makes it fall into default and do nothing.
            if (!(sender is ToolStripMenuItem)) { return; }
            switch (((ToolStripMenuItem)sender).Text)
            {
                case "remove":
                    // Each case finds the TabControl the menu was opened on through the strip's
                    // SourceControl, and opening the strip from any other control makes this cast
                    // throw.
                    TabControl tabcToRemove = (TabControl)((ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent()).SourceControl;
                    TabPage tpageToRemove = tabcToRemove.SelectedTab;
                    // The page titled "Normal" is never removed, and && skips the dialog for it
                    // entirely; any other page is removed only after the user presses OK.
                    if (tpageToRemove.Text != "Normal" && MessageBox.Show(tpageToRemove.Text,
                        "Hypercube Removal", MessageBoxButtons.OKCancel) == DialogResult.OK)
                        tabcToRemove.TabPages.Remove(tpageToRemove);
                    break;
                case "components":
                    TabControl tabc1 = (TabControl)((ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent()).SourceControl;
                    // No Search check is made here, so each click adds another components page.
                    tabc1.Controls.Add(Components());
                    break;
                case "factor-components":
                    TabControl tabc1f = (TabControl)((ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent()).SourceControl;
                    tabc1f.Controls.Add(FractComponents());
                    break;
                case "Modify":
                    TabControl tabc2 = (TabControl)((ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent()).SourceControl;
                    // The title of the first page, not the selected one, seeds the new title, and
                    // Modify appends its operation suffix to tq2 through ref.
                    TabPage tp2 = tabc2.TabPages[0];
                    string tq2 = tp2.Text;
                    Hypercube<T, U> ct2 = Modify(ref tq2);
                    // Nothing is added when Modify returns null, meaning the dialog was cancelled
                    // or nothing changed, or when a page with the extended title already exists.
                    if (ct2 == null || Search(tabc2, tq2))
                        break;
                    tabc2.Controls.Add(ct2._tabPage(tq2, false));
                    break;
                case "Dynamic Numbering":
                    TabControl tabc3 = (TabControl)((ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent()).SourceControl;
                    TabPage tp3 = tabc3.TabPages[0];
                    string tq3 = tp3.Text;
                    // This follows the same flow as Modify: DynamicNumbering may extend tq3, and a
                    // null result means no page is added.
                    Hypercube<T, U> ct3 = DynamicNumbering(ref tq3);
                    if (ct3 != null && !Search(tabc3, tq3))
                        tabc3.Controls.Add(ct3._tabPage(tq3, false));
                    break;
                default: break;
            }
        }
        /// <summary>
        /// This function handles the context menu events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FenteRoForm_Click(object sender, EventArgs e)
        {
            // A sender that is not a menu item is shown in a message box here rather than being
            // silently ignored.
            if (!(sender is ToolStripMenuItem)) { MessageBox.Show(sender.ToString()); return; }
            switch (((ToolStripMenuItem)sender).Text)
            {
                case "remove":
                    TabControl tabcToRemove = (TabControl)((ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent()).SourceControl;
                    TabPage tpageToRemove = tabcToRemove.SelectedTab;
                    // Here the protected page title is "display" instead of "Normal"; confirmation
                    // works the same way.
                    if (tpageToRemove.Text != "display" && MessageBox.Show(tpageToRemove.Text,
                        "Hypercube Removal", MessageBoxButtons.OKCancel) == DialogResult.OK)
                        tabcToRemove.TabPages.Remove(tpageToRemove);
                    break;
                case "qualify":
                    TabControl tabcq = (TabControl)((ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent()).SourceControl;
                    // When Search finds a page with the fixed title, no second one is added; Sums
                    // and Patterns below are guarded the same way.
                    if (!Search(tabcq, "Qualification"))
                       tabcq.Controls.Add(QualificationPage(Caption));
                    break;
                case "summation":
                    TabControl tabcs = (TabControl)((ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent()).SourceControl;
                    if (!Search(tabcs, "Sums"))
                        tabcs.Controls.Add(SumtabPage(Caption, DispSums));
                    break;                
                case "pattern check":
                    TabControl tabcp = (TabControl)((ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent()).SourceControl;
                    if (!Search(tabcp, "Patterns"))
                        tabcp.Controls.Add(PatterntabPage(Caption, DispSums));                    
                    break;
                case "Excel Spreadsheet":
                    TabControl tabpg = (TabControl)((ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent()).SourceControl;                    
                    // The spreadsheet export is started directly, and no page is added to the
                    // TabControl.
                    ExcelSpreadsheet(Caption, DispSums);                                  
                    break;                
                default: break;
            }
        }

        /// <summary>
        /// This function Modifies the selected Hypercube based on its Dimensionality and Order
        /// </summary>
        /// <param name="titl"></param>
        /// <returns name="Hypercube"></returns>
        public Hypercube<T, U> Modify(ref string titl)
        {
            // The dialog receives the current title, Dim and Order, and each array it returns is
            // compared with its identity value; only arrays that differ add a suffix.
            ModificationDialog dialog = new ModificationDialog(titl, Dim, Order);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // oper starts as null; C# concatenation treats null as empty, so the first +=
                // yields just the suffix, and oper stays null only if no step adds one.
                string oper = null; Cursor.Current = Cursors.WaitCursor;
                if (dialog.transposition != null)
                {
                    bool test = true;
                    for (int cntr = 0; cntr < dialog.transposition.Length; cntr++)
                        if (dialog.transposition[cntr] != cntr)
                            test = false;
                    if (!test)
                    {
                        // A transposition such as {1,0} becomes "^[1,0]", while {0,1} is the
                        // identity and adds nothing.
                        oper += "^[";
                        for (int cntr = 0; cntr < dialog.transposition.Length; cntr++)
                            oper += dialog.transposition[cntr].ToString() +
                            ((cntr < dialog.transposition.Length - 1) ? "," : "");
                        oper += "]";
                    }
                }
                if (dialog.permutation != null)
                {
                    // The permutation counts as the identity only if every row maps each g to g,
                    // so a change in any row makes the whole step count.
                    bool test = true;
                    for (int cntr = 0; cntr < dialog.permutation.Length; cntr++)
                        for (int cntr2 = 0; cntr2 < dialog.permutation[cntr].Length; cntr2++)
                            if (dialog.permutation[cntr][cntr2] != cntr2)
                                test = false;
                    if (!test)
                    {
                        // Only row 0 is written into the title, and only its first Order entries.
                        oper += "_[";
                        for (int cntr = 0; cntr < Order; cntr++)
                            oper += dialog.permutation[0][cntr].ToString() +
                            ((cntr < Order - 1) ? "," : "");
                        oper += "]";
                    }
                }
                if (dialog.reposition != null)
                {
                    // Reposition is an offset per axis, so its identity is all zeros; {0,2}
                    // becomes "@[0,2]".
                    bool test = true;
                    for (int cntr = 0; cntr < dialog.reposition.Length; cntr++)
                        if (dialog.reposition[cntr] != 0)
                            test = false;
                    if (!test)
                    {
                        oper += "@[";
                        for (int cntr = 0; cntr < dialog.reposition.Length; cntr++)
                            oper += dialog.reposition[cntr].ToString() +
                            ((cntr < dialog.reposition.Length - 1) ? "," : "");
                        oper += "]";
                    }
                }
                if (dialog.components != null)
                {
                    bool test = true;
                    for (int cntr = 0; cntr < dialog.components.Length; cntr++)
                        if (dialog.components[cntr] != cntr)
                            test = false;
                    if (!test)
                    {
                        // Suffixes are always appended in the order ^, _, @, #, for example
                        // "^[1,0]@[0,2]".
                        oper += "#[";
                        for (int cntr = 0; cntr < dialog.components.Length; cntr++)
                            oper += dialog.components[cntr].ToString() +
                            ((cntr < dialog.components.Length - 1) ? "," : "");
                        oper += "]";
                    }
                }
                // When oper is still null, the title is left unchanged and null is returned, just
                // as on Cancel, and the callers rely on that null to skip adding a page.
                if (oper != null)
                {
                    titl += oper;
                    // All four dialog arrays are passed, including identity ones, and the
                    // constructor applies each of them.
                    return new Hypercube<T, U>(this, dialog.reposition, dialog.transposition, dialog.permutation, dialog.components);
                }
            }
            return null;
        }

        /// <summary>
        /// This function Constructs a Modified Hypercube Based on Parameters of an Existing Hypercube
        /// </summary>
        /// <param name="src"></param>
        /// <param name="rep"></param>
        /// <param name="trs"></param>
        /// <param name="prm"></param>
        /// <param name="cmp"></param>
        public Hypercube(Hypercube<T, U> src, int[] rep, int[] trs, int[][] prm, int[] cmp)
        {
            // When Check reports false through analitic, 1 is subtracted from every source value
            // before it is transformed.
            bool analitic; src.Check(out analitic);
            this.Dim = src.Dim; this.Order = src.Order;
            // hyperCube allocates a zero-filled cube with the same Dim and Order, which Posit
            // below fills one position at a time.
            hyperCube(Dim, Order);
            HypercubeNumber<T, U> num;
            // idx is an odometer over the source cube with the last axis turning fastest; rep, trs
            // and prm are indexed for every axis, and each prm row by coordinates up to Order-1.
            int id = Dim - 1; int[] idx = new int[Dim]; int[] pos = new int[Dim];
            // The loop ends when the carry below runs past axis 0 and id becomes -1; for Dim 2 and
            // Order 2 the visited indices are (0,0), (0,1), (1,0), (1,1).
            while ((id >= 0) && (idx[id] < Order))
            {
                num = src.Posit(idx) - (analitic ? 0 : 1);
                for (int cntr = 0; cntr < Dim; cntr++)
                    pos[cntr] = prm[cntr][idx[trs[cntr]]];
                for (int cntr = 0; cntr < Dim; cntr++)
                    pos[cntr] = (pos[cntr] + Order - rep[cntr]) % Order;
                if (cmp != null && cmp.Length > 0)
                {
                    // The value is split into cmp.Length base-Order digits, most significant first
                    // in ncomps[0], with any higher part left in num, and the digits are then
                    // rejoined in the order cmp gives. With Order 3, cmp {1,0} and value 5, the
                    // digits are {1,2}, rebuilt as 2*3+1 = 7.
                    HypercubeNumber<T, U>[] ncomps = new HypercubeNumber<T, U>[cmp.Length];
                    for (int cntr = cmp.Length-1; cntr >= 0; cntr--)
                    {
                        ncomps[cntr] = num % Order;
                        num /= Order;
                    }
                    for (int cntr = 0; cntr < cmp.Length; cntr++)
                    {
                        num = num * Order + ncomps[cmp[cntr]];
                    }
                }
                // Posit writes the rewritten value at the mapped position; if two source positions
                // map to one target, the one visited later wins.
                Posit(pos, num);
                id = Dim - 1;
                // Carry step: the last axis increments, and every axis that reaches Order is reset
                // to 0 while the next lower axis increments.
                while ((id >= 0) && (++idx[id] == Order))
                    idx[id--] = 0;
            }
        }

        /// <summary>
        /// This function Constructs a Modified Hypercube Based on Parameters of an Existing Hypercube
        /// </summary>
        /// <param name="src"></param>
        /// <param name="rep"></param>
        /// <param name="trs"></param>
        /// <param name="prm"></param>
        /// <param name="cmp"></param>
        /// <param name="dgc"></param>
        public Hypercube(Hypercube<T, U> src, int[] rep, int[] trs, int[][] prm, int[] cmp, int[] dgc)
        {
            // This uses the same traversal and position mapping as the five-array overload; dgc
            // adds a second rewrite of the value after the cmp step.
            bool analitic; src.Check(out analitic);
            this.Dim = src.Dim; this.Order = src.Order;
            hyperCube(Dim, Order);
            HypercubeNumber<T, U> num;
            int id = Dim - 1; int[] idx = new int[Dim]; int[] pos = new int[Dim];
            while ((id >= 0) && (idx[id] < Order))
            {
                num = src.Posit(idx) - (analitic ? 0 : 1);
                for (int cntr = 0; cntr < Dim; cntr++)
                    pos[cntr] = prm[cntr][idx[trs[cntr]]];
                for (int cntr = 0; cntr < Dim; cntr++)
                    pos[cntr] = (pos[cntr] + Order - rep[cntr]) % Order;
                if (cmp != null && cmp.Length > 0)
                {
                    HypercubeNumber<T, U>[] ncomps = new HypercubeNumber<T, U>[cmp.Length];
                    for (int cntr = cmp.Length - 1; cntr >= 0; cntr--)
                    {
                        ncomps[cntr] = num % Order;
                        num /= Order;
                    }
                    for (int cntr = 0; cntr < cmp.Length; cntr++)
                    {
                        num = num * Order + ncomps[cmp[cntr]];
                    }
                }
                if (dgc != null && dgc.Length > 0)
                {
                    // The value is split into exactly Dim base-Order digits and each digit d is
                    // replaced by dgc[d], so dgc needs an entry for each digit 0 to Order-1. With
                    // Order 3, Dim 2, dgc {2,0,1} and value 5, the digits {1,2} become {0,1},
                    // giving 0*3+1 = 1.
                    HypercubeNumber<T, U>[] ncomps = new HypercubeNumber<T, U>[Dim];
                    for (int cntr = Dim - 1; cntr >= 0; cntr--)
                    {
                        ncomps[cntr] = num % Order;
                        num /= Order;
                    }
                    for (int cntr = 0; cntr < Dim; cntr++)
                    {
                        // Each digit is converted to long to index dgc, and the quotient left in
                        // num after Dim divisions stays as the high part.
                        num = num * Order + dgc[(long)ncomps[cntr]];
                    }
                }
                Posit(pos, num);
                id = Dim - 1;
                while ((id >= 0) && (++idx[id] == Order))
                    idx[id--] = 0;
            }
        }

        /// <summary>
        /// This function constructs a Modified Hypercube based on Parameters of an Existing 2-Dimensional Hypercube of n-Order
        /// </summary>
        /// <param name="src"></param>
        /// <param name="nrm"></param>
        public Hypercube(Hypercube<T,U> src, bool nrm)
        {
            this.Dim = src.Dim; this.Order = src.Order;
            // rep stays all zeros, and trs and every prm row start as identities, so only the axis
            // swap chosen below changes positions.
            int[] rep = new int[Dim]; int[] trs = new int[Dim]; int[][] prm = new int[Dim][]; int i, g;
            for (i = 0; i < Dim; i++)
            {
                prm[i] = new int[Order];
                for (g = 0; g < Order; g++)
                    prm[i][g] = g;
            }
            // cmp is the identity on three digits.
            int[] cmp = new int[3]; int j;
            for (j = 0; j < Dim; j++)
                trs[j] = j;
            for (j = 0; j < cmp.Length; j++)
                cmp[j] = j;
            HypercubeNumber<T, U>[] indpos = new HypercubeNumber<T, U>[Dim];
            int[] indx = new int[Dim];
            // This reads the value at the unit index of each axis, such as (1,0) and (0,1) for Dim
            // 2, and indx returns to all zeros after each read.
            for (int k= 0; k < Dim; k++)
            {
                indx[k] = 1; indpos[k] = src.Posit(indx); indx[k] = 0;
            }
            // If one step along axis 1 gives a smaller value than one step along axis 0, axes 0
            // and 1 are swapped, so in the result the step along axis 0 holds the smaller value;
            // indpos[1] requires Dim of at least 2.
            if (indpos[1] < indpos[0]) { trs[1] = 0; trs[0] = 1; }
            bool analitic; src.Check(out analitic);
            // Values are split into three base-4 digits here rather than base-Order digits.
            int radix = 4;
            indx[trs[0]] = 0;
            hyperCube(Dim, Order);
            HypercubeNumber<T, U> num;
            // Here indx is the odometer over the source and idx holds the target position, the
            // reverse of the other constructors' naming.
            int id = Dim - 1; int[] idx = new int[Dim]; HypercubeNumber<T, U>[] ncomps = new HypercubeNumber<T,U>[cmp.Length];
            while ((id >= 0) && (indx[id] < Order))
            {
                num = src.Posit(indx) - (analitic ? 0 : 1);
                for (int cntr = 0; cntr < Dim; cntr++)
                    idx[cntr] = prm[cntr][indx[trs[cntr]]];
                for (int cntr = 0; cntr < Dim; cntr++)
                    idx[cntr] = (idx[cntr] + Order - rep[cntr]) % Order;
                if (cmp != null && cmp.Length > 0)
                {
                    for (int cntr = cmp.Length - 1; cntr >= 0; cntr--)
                    {
                        // With cmp the identity, splitting and rebuilding return the same value:
                        // 27 gives digits {1,2,3} and is rebuilt as ((1*4)+2)*4+3 = 27.
                        ncomps[cntr] = num % radix;
                        num /= radix;
                    }
                    for (int cntr = 0; cntr < cmp.Length; cntr++)
                    {
                        num = num * radix + ncomps[cmp[cntr]];
                    }
                }
                Posit(idx, num);
                id = Dim - 1;
                while ((id >= 0) && (++indx[id] == Order))
                    indx[id--] = 0;
            }
        }

        /// <summary>
        /// This function constructs a string output of the Hypercube suitable for html document output
        /// </summary>
        /// <returns></returns>
        public string HtmlString()
        {
            // Values are read with axis 0 turning fastest, unlike in the constructors, and each
            // completed run of Order values becomes one line.
            Collection<string> lines = new Collection<string>();
            string str = "";
            int cnt = 0; int[] ctr = new int[Dim];
            while ((cnt < Dim) && (ctr[cnt] < Order))
            {
                // Each value is zero-padded to at least two characters, so 7 becomes "07", and
                // wider values are kept whole.
                str += this.Posit(ctr).Value.ToString().PadLeft(2, '0') + " ";
                cnt = 0;
                while ((cnt < Dim) && (++ctr[cnt] == Order))
                {
                    // On a carry across several axes, the first reset adds the line and clears
                    // str, and the empty check stops the later resets from adding blank lines, so
                    // lines ends with Order^(Dim-1) entries.
                    if (!String.IsNullOrEmpty(str))
                        lines.Add(str);
                    str = ""; ctr[cnt++] = 0;
                }
            }
            int t; int r; int s;
            // A 2-D cube becomes one table cell holding Order lines separated by <br/>, and </td>
            // follows the last line.
            if (Dim == 2)
            {
                str = "<td class='listing' height='140'>\r\n";
                for (t = 0; t < Order; t++)
                    str += lines[t] + ((t < Order - 1) ? "<br/>\r\n" : "</td>");
            }
            else
            {
                // Otherwise lines[r*Order + s] is read for r and s below Order, giving Order cells
                // of Order lines each; this needs at least Order*Order lines, which a 3-D cube
                // has.
                str = "<td class='listing' height='80'>\r\n"; ;
                for (r = 0; r < Order; r++)
                    for (s = 0; s < Order; s++)
                        str += lines[(r * Order)+s] + ((s < Order-1)?"<br/>": (r < Order-1) ? "</td><td class='listing'>\r\n" : "</td>");

            }
            return str;
        }

        /// <summary>
        /// This function converts the hypercube to a formatted string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            Collection<string> lines = new Collection<string>();
            string str = "";
            int cnt = 0; int[] ctr = new int[Dim];
            while ((cnt < Dim) && (ctr[cnt] < Order))
            {
                // The padding width is the digit count of Order^Dim; for example, Order 4 and Dim
                // 3 give 64 and a width of 2.
                str += this.Posit(ctr).Value.ToString().PadLeft((int)Math.Pow(Order, Dim).ToString().Length, '0') + " ";
                cnt = 0;
                while ((cnt < Dim) && (++ctr[cnt] == Order))
                {
                    if (!String.IsNullOrEmpty(str))
                        lines.Add(str);
                    str = ""; ctr[cnt++] = 0;
                }
            }
            // For Dim 2 each line is printed as is; for any other Dim, text row i places line i of
            // each of the Order layers side by side, separated by tabs, taking lines[Order*j + i]
            // for layer j.
            str = "";
            if (Dim == 2)
            {
                for (int i = 0; i < Order; i++)
                    str += lines[i] + "\r\n";
            }
            else
                for (int i = 0; i < Order; i++)
                    for (int j = 0; j < Order; j++)
                        str += lines[(Order * j) + i] + ((j < Order-1)?"\t":"\r\n");
            // The qualification text is appended as one tab-separated line after the cube.
            return str + this.QualificationString().Trim().Replace("\r\n", "\t");
        }

        /// <summary>
        /// This function converts the hypercube to a formatted string
        /// </summary>
        /// <returns></returns>
        public string QString()
        {
            // This walks the cube like HtmlString, with axis 0 fastest, but puts every value into
            // one space-separated line with no row breaks.
            string str = ""; int cnt = 0; int[] ctr = new int[Dim];
            while ((cnt < Dim) && (ctr[cnt] < Order))
            {
                str += this.Posit(ctr).Value.ToString().PadLeft(2, '0') + " ";
                cnt = 0;
                while ((cnt < Dim) && (++ctr[cnt] == Order))
                    ctr[cnt++] = 0;
            }
            return str;
        }

        /// <summary>
        /// This function constructs a hypercube from a mathematical formula
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="dim"></param>
        /// <param name="order"></param>
        /// <param name="lines"></param>
        public Hypercube(string caption, int dim, int order, Collection<string> lines)
        {
            // Dim and Order hold the arguments when HypercubeMath is called; afterwards BOrder,
            // Order, Sub and Sb come from its result, while Dim keeps the argument value.
            this.Dim = dim; this.Order = order;
            Hypercube<T, U> hcb = HypercubeMath(lines);
            this.BOrder = hcb.BOrder;
            this.Order = hcb.Order;
            this.Sub = hcb.Sub;
            this.Sb = hcb.Sb;
            this.Caption = caption;
        }

        /// <summary>
        /// This function constructs a hypercube from a mathematical formula
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="dim"></param>
        /// <param name="order"></param>
        /// <param name="prod"></param>
        public Hypercube(string caption, int dim, int order, string prod)
        {
           // This matches the overload above, except that HypercubeMath receives a single formula
           // string.
           this.Dim = dim; this.Order = order;
           Hypercube<T, U> hcb = HypercubeMath(prod);
           this.BOrder = hcb.BOrder;
           this.Order = hcb.Order;
           this.Sub = hcb.Sub;
           this.Sb = hcb.Sb;
           // This overload uses the formula text as the caption, not the caption argument.
           this.Caption = prod;
        }

        /// <summary>
        /// This function constructs a 3D hypercube from an integer array
        /// </summary>
        /// <param name="cube"></param>
        public Hypercube(int[][][] cube)
        {
            this.Dim = 3;
            // Order comes from the outer array length, and every nested array must have at least
            // that many entries.
            this.Order = cube.Length;
            hyperCube(Dim, Order);
            int[] pos = new int[Dim];
            pos[0] = 0;
            while (pos[0] < Order)
            {
                pos[1] = 0;
                while (pos[1] < Order)
                {
                    pos[2] = 0;
                    while (pos[2] < Order)
                    {
                        // The array indices are reversed: cube[a][b][c] is stored at position (c,
                        // b, a).
                        this.Posit(pos, new HypercubeNumber<T, U>(cube[pos[2]][pos[1]][pos[0]]));
                        pos[2]++;
                    }
                    pos[1]++;
                }
                pos[0]++;
            }
        }

        /// <summary>
        /// This function constructs a 2D hypercube from an integer array
        /// </summary>
        /// <param name="cube"></param>
        public Hypercube(int[][] cube)
        {
            this.Dim = 2;
            this.Order = cube.Length;
            hyperCube(Dim, Order);
            int[] pos = new int[Dim];
            pos[0] = 0;
            while (pos[0] < Order)
            {
                pos[1] = 0;
                while (pos[1] < Order)
                {
                    // cube[r][c] is stored at position (c, r), so the array's outer index runs
                    // along axis 1.
                    this.Posit(pos, new HypercubeNumber<T, U>(cube[pos[1]][pos[0]]));
                    pos[1]++;
                }
                pos[0]++;
            }
        }

        /// <summary>
        /// This function constructs a specific order 3D hypercube from an integer array
        /// </summary>
        /// <param name="ord"></param>
        /// <param name="cube"></param>
        public Hypercube(int ord, int[][][] cube)
        {
            this.Dim = 3;
            // Order comes from ord rather than from the array, so each array level needs at least
            // ord entries, and any extra entries are ignored.
            this.Order = ord;
            hyperCube(Dim, Order);
            int[] pos = new int[Dim];
            pos[0] = 0;
            while (pos[0] < Order)
            {
                pos[1] = 0;
                while (pos[1] < Order)
                {
                    pos[2] = 0;
                    while (pos[2] < Order)
                    {
                        this.Posit(pos, new HypercubeNumber<T, U>(cube[pos[2]][pos[1]][pos[0]]));
                        pos[2]++;
                    }
                    pos[1]++;
                }
                pos[0]++;
            }
        }

        /// <summary>
        /// This function constructs a Hypercube from an existing Hypercube
        /// </summary>
        /// <param name="src"></param>
        public Hypercube(Hypercube<T, U> src)
        {
            // With block orders, analitic stays true and the values are copied unchanged. Only the
            // single-order path uses Check and moves the values to zero-based.
            bool analitic = true;
            this.Dim = src.Dim; this.BOrder = src.BOrder; this.Order = src.Order;
            int id; int[] idx;
            if (this.BOrder != null)
            {
                // The bound for each axis id comes from BOrder[id], and the last axis turns
                // fastest.
                hyperCube(Dim, BOrder);
                id = Dim - 1; idx = new int[Dim];
                while ((id >= 0) && (idx[id] < this.BOrder[id]))
                {
                    this.Posit(idx, src.Posit(idx) + (analitic ? 0 : -1));
                    id = Dim - 1;
                    while ((id >= 0) && (++idx[id] == this.BOrder[id]))
                        idx[id--] = 0;
                }
            }
            else
            {
                src.Check(out analitic);
                hyperCube(Dim, Order);
                id = Dim - 1; idx = new int[Dim];
                while ((id >= 0) && (idx[id] < Order))
                {
                    // Each value is copied through Posit and reduced by 1 when Check reports
                    // false.
                    this.Posit(idx, src.Posit(idx) + (analitic ? 0 : -1));
                    id = Dim - 1;
                    while ((id >= 0) && (++idx[id] == Order))
                        idx[id--] = 0;
                }
            }
        }

        /// <summary>
        /// This function constructs an Octant Hypercube from an existing Hypercube
        /// </summary>
        /// <param name="src"></param>
        public Hypercube(Hypercube<T, U> src, int[] octpos, int order)
        {
            bool analitic = true;
            this.Dim = src.Dim; this.BOrder = src.BOrder; this.Order = src.Order;
            int id; int[] idx, ipos;
            if (this.BOrder != null)
            {
                // With block orders, the cube is only allocated with zeros before returning; no
                // values are copied and Caption is not set.
                hyperCube(Dim, BOrder);
                return;
            }
            src.Check(out analitic);
            // The new cube has the requested order, which can be smaller than src.Order.
            hyperCube(Dim, order);
            id = Dim - 1; idx = new int[Dim]; ipos = new int[Dim];
            while ((id >= 0) && (idx[id] < order))
            {
                for (int cntr = 0; cntr < Dim; cntr++)
                    ipos[cntr] = (octpos[cntr] + idx[cntr]) % src.Order;
                this.Posit(idx, src.Posit(ipos) + (analitic ? 0 : -1));
                id = Dim - 1;
                while ((id >= 0) && (++idx[id] == order))
                    idx[id--] = 0;
            }
            // The caption joins the offsets with no separator, so {0,2,1} gives "Octant 021".
            this.Caption = "Octant ";
            for (int cntr = 0; cntr < Dim; cntr++)
                this.Caption += octpos[cntr].ToString();
            this.Consecutive = false;
        }

        /// <summary>
        /// This function constructs a Hypercube of specified Dimensionality and Order
        /// </summary>
        /// <param name="dim"></param>
        /// <param name="order"></param>
        public Hypercube(int dim, int order)
        {            
            hyperCube(dim, order);
        }

        /// <summary>
        /// This function constructs a Hypercube of specificed Dimensionality and Order based on a mathematical function
        /// </summary>
        /// <param name="dim"></param>
        /// <param name="order"></param>
        /// <param name="prod"></param>
        public Hypercube(int dim, int order, string prod)
        {
            // Produce is called with a null include collection.
            hyperCube(dim, order);
            Collection<Include> incs = null;
            Produce(prod, incs);
        }

        /// <summary>
        /// This function constructs a Hypercube of specificed Dimensionality and Order based on a mathematical function
        /// </summary>
        /// <param name="dim"></param>
        /// <param name="order"></param>
        /// <param name="name"></param>
        /// <param name="prod"></param>
        public Hypercube(int dim, int order, string name, string prod)
        {
            // The name and formula are trimmed before they are passed to Produce.
            hyperCube(dim, order);
            Produce(name.Trim(), prod.Trim());
        }

        /// <summary>
        /// This function constructs a Hypercube of specificed Dimensionality and Order beginning at a specificed number
        /// </summary>
        /// <param name="dim"></param>
        /// <param name="order"></param>
        /// <param name="num"></param>
        public Hypercube(int dim, int order, ref HypercubeNumber<T, U> num)
        {
            // num is passed by ref, so after construction it holds the number after the last one
            // used.
            hyperCube(dim, order, ref num);
        }

        /// <summary>
        /// This function constructs a HyperCube of specified Dimensionality and Order
        /// </summary>
        /// <param name="dim"></param>
        /// <param name="order"></param>
        public void hyperCube(int dim, int order)
        {
            // The tree is built recursively: each level above 1 holds Order sub-cubes of one
            // dimension less, built through the Hypercube(int,int) constructor that calls back
            // here, and level 1 holds Order zero values, giving Order^Dim values in all. A dim of
            // 1 or less yields a single row.
            this.Dim = dim; this.Order = order;
            if (dim > 1)
            {
                Sub = new Collection<Hypercube<T, U>>();
                for (int cntr = 0; cntr < Order; cntr++)
                    Sub.Add(new Hypercube<T, U>(Dim - 1, Order));
            }
            else
            {
                Sb = new Collection<HypercubeNumber<T, U>>();
                for (int cntr = 0; cntr < Order; cntr++)
                    Sb.Add(new HypercubeNumber<T, U>(0));
            }
        }

        /// <summary>
        /// This function constructs a Hypercube of specifid Dimensionality and Order
        /// </summary>
        /// <param name="dim"></param>
        /// <param name="order"></param>
        public Hypercube(int dim, int[] order)
        {           
            hyperCube(dim, order);
        }

        /// <summary>
        /// This function constructs a Hypercube of specified Dimensionality and Order
        /// </summary>
        /// <param name="dim"></param>
        /// <param name="order"></param>
        public void hyperCube(int dim, int[] order)
        {
            // Only BOrder is set, not Order, and the same array is passed to every sub-cube, so it
            // needs at least dim entries; level Dim holds BOrder[Dim-1] sub-cubes and level 1
            // holds BOrder[0] values, so {2,3} gives 3 rows of 2 values.
            this.Dim = dim; this.BOrder = order;
            if (dim > 1)
            {
                Sub = new Collection<Hypercube<T, U>>();
                for (int cntr = 0; cntr < BOrder[Dim-1]; cntr++)
                    Sub.Add(new Hypercube<T, U>(Dim - 1, BOrder));
            }
            else
            {
                Sb = new Collection<HypercubeNumber<T, U>>();
                for (int cntr = 0; cntr < BOrder[0]; cntr++)
                    Sb.Add(new HypercubeNumber<T, U>(0));
            }
        }

        /// <summary>
        /// This function constructs a Hypercube of specificed Dimensionality and Order beginning at a specificed number
        /// </summary>
        /// <param name="dim"></param>
        /// <param name="order"></param>
        /// <param name="nm"></param>
        public void hyperCube(int dim, int order, ref HypercubeNumber<T, U> nm)
        {
            // nm is shared through ref by all sub-cubes, so values are numbered in building order:
            // dim 2, order 3 and a start of 1 give rows 1,2,3 and 4,5,6, and nm ends at 7.
            this.Dim = dim; this.Order = order;
            if (dim > 1)
            {
                Sub = new Collection<Hypercube<T, U>>();
                for (int cntr = 0; cntr < Order; cntr++)
                    Sub.Add(new Hypercube<T, U>(Dim - 1, Order, ref nm));
            }
            else
            {
                Sb = new Collection<HypercubeNumber<T, U>>();
                for (int cntr = 0; cntr < Order; cntr++)
                    Sb.Add(new HypercubeNumber<T, U>(nm++));
            }
        }

        /// <summary>
        /// The Permutator Subclass encapsulates element operations for Fentero
        /// </summary>
        public class Permutator
        {
            /// <summary>
            /// The operation code, which is the first character of the written form, such as '^' or
            /// '_'.
            /// </summary>
            char _func;
            /// <summary>
            /// The numeric parameter after the code; -1 marks a '^' operation, which is written
            /// without a number.
            /// </summary>
            int _R;
            /// <summary>
            /// The comma-separated values between the brackets.
            /// </summary>
            int[] _perm;
            /// <summary>
            /// This Property returns the Function for the Permutator Object
            /// </summary>
            public char func
            {
                get { return _func; }
            }
            /// <summary>
            /// This Property returns the Parameter of the Permutator Object
            /// </summary>
            public int R
            {
                get { return _R; }
            }
            /// <summary>
            /// This Property returns the array of Parameters for the Permutator Object
            /// </summary>
            public int[] perm
            {
                get { return _perm; }
            }
            /// <summary>
            /// This function constructs a Permutator Object
            /// </summary>
            /// <param name="func"></param>
            /// <param name="R"></param>
            /// <param name="perm"></param>
            public Permutator(char func, int R, int[] perm)
            {
                _func = func; _R = R; _perm = perm;
            }
            /// <summary>
            /// This function constructs a Permutator Object
            /// </summary>
            /// <param name="perm"></param>
            public Permutator(string perm)
            {
                // This parses forms such as "_2[1,0,2]" into func '_', R 2 and perm {1,0,2}, while
                // "^[2,0,1]" gives R -1.
                _func = perm[0];
                // The parameter is a single character: perm[1] - 48 turns '0' to '9' into 0 to 9,
                // and a '[' directly after the code means 0.
                _R = (_func == '^') ? -1 : ((perm[1] == '[') ? 0 : perm[1] - 48);
                perm = perm.Substring(perm.IndexOf('[') + 1);
                // The text must contain a ']' after the '['; otherwise IndexOf returns -1 and
                // Substring throws.
                perm = perm.Substring(0, perm.IndexOf(']'));
                string[] vals = perm.Split(',');
                _perm = new int[vals.Length];
                // Entries that do not parse are left as 0, and empty brackets give a single entry
                // of 0.
                for (int cntr = 0; cntr < vals.Length; cntr++)
                    int.TryParse(vals[cntr], out _perm[cntr]);
            }
            /// <summary>
            /// This function converts the Permutator Object to a formatted string suitable for serialization
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                string result = _func.ToString();
                // A value of -1 writes no number, so "^[...]" reads back the same way; R 0 is
                // written as "0[", which also parses back to 0.
                if (_R == -1) result += "[";
                else result += _R.ToString() + "[";
                for (int cntr = 0; cntr < _perm.Length; cntr++) 
                    result += _perm[cntr].ToString() + ((cntr < _perm.Length - 1) ? "," : "]");
                return result;
            }
        }

       
        /// <summary>
        /// This Subclass contains functions for Hypercube Pattern Calculations
        /// </summary>
        private partial class HypercubePattern
        {
            /// <summary>
            /// The name of the PATTERN element that was loaded, set only on the top-level object.
            /// </summary>
            string name;
            /// <summary>
            /// The number of entries per row: the row's length for a row, or the first child's
            /// order for a square or cube.
            /// </summary>
            int order;
            /// <summary>
            /// Child nodes, which are squares for a cube or rows for a square; the top-level object
            /// holds the single cube, square or row that was loaded.
            /// </summary>
            List<HypercubePattern> pat;
            /// <summary>
            /// The values of a row; it is null for squares and cubes, and this is how the recursive
            /// methods recognize a leaf.
            /// </summary>
            int[] line;

            /// <summary>
            /// This function pulls all of the Hypercube patterns off of the xml file in the Pattern folder
            /// </summary>
            /// <param name="file"></param>
            /// <returns></returns>
            public static List<PatternData> HypercubePatterns(string file)
            {
                List<PatternData> result = new List<PatternData>();
                using (XmlTextReader rd = new XmlTextReader(file))
                {
                    // With XmlResolver set to null, the reader does not fetch external resources
                    // named in the document.
                    rd.XmlResolver = null;
                    while (rd.Read())
                    {
                        if (rd.NodeType == XmlNodeType.Element)
                        {
                            if (rd.Name == "PATTERN")
                            {
                                if (rd.HasAttributes)
                                {
                                    // A missing or non-numeric mult stays 0, and PATTERN elements
                                    // without a name are skipped.
                                    int mult = 0; string nam = null;
                                    if (rd.MoveToAttribute("mult"))
                                        int.TryParse(rd.Value, out mult);
                                    if (rd.MoveToAttribute("name"))
                                        nam = rd.Value;
                                    if (nam != null)
                                        result.Add(new PatternData(mult, nam));
                                }
                            }
                        }
                    }
                }
                return result;
            }
            /// <summary>
            /// This Function Pulls a Selected pattern off of the XML file in the Pattern folder
            /// </summary>
            /// <param name="file"></param>
            /// <param name="nam"></param>
            public HypercubePattern(string file, string nam)
            {
                using (XmlTextReader rd = new XmlTextReader(file))
                {
                    rd.XmlResolver = null;
                    while (rd.Read())
                    {
                        if (rd.NodeType == XmlNodeType.Element)
                        {
                            if (rd.Name == "PATTERN")
                            {
                                if (rd.HasAttributes)
                                {
                                    if (rd.MoveToAttribute("name"))
                                    {
                                        // Only the PATTERN whose name equals nam is loaded; the
                                        // reader then moves forward to the first cube, square or
                                        // row element and builds the tree from there.
                                        if(rd.Value == nam)
                                        {
                                            name = nam;
                                            // Once pat is set it stays non-null, so a later
                                            // PATTERN with the same name does not replace the
                                            // first one loaded.
                                            while (pat == null && rd.Read())
                                            {
                                                if (rd.NodeType == XmlNodeType.Element)
                                                    if (rd.Name == "cube" || rd.Name == "square" || rd.Name == "row")
                                                    {
                                                        pat = new List<HypercubePattern>();
                                                        pat.Add(new HypercubePattern(rd));
                                                    }
                                                
                                            }
                                            // If no cube, square or row follows the matching
                                            // PATTERN, pat is still null and this line throws; if
                                            // nam matches nothing, every field keeps its default.
                                            order = pat[0].PatternOrder();
                                        }
                                    }
                                }
                                    
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// This function builds a HypercubePattern Object from the current element of the pattern XML reader
            /// </summary>
            /// <param name="rd"></param>
            private HypercubePattern(XmlTextReader rd)
            {
                // The reader starts on the element's start tag, and each case reads up to its own
                // end tag, so the caller's loop continues after the element.
                switch (rd.Name)
                {
                    case ("row"):
                        while (rd.Read())
                        {
                            if ((rd.NodeType == XmlNodeType.EndElement) && (rd.Name == "row"))
                                break;
                            if (rd.NodeType == XmlNodeType.Text)
                            {
                                // Row text is split on spaces after each double space is replaced
                                // by one; entries that fail to parse become 0, and order is the
                                // number of entries.
                                string[] line = rd.Value.Trim().Replace("  ", " ").Split(' ');
                                this.line = new int[line.Length];
                                for (int cntr = 0; cntr < this.line.Length; cntr++)
                                    int.TryParse(line[cntr], out this.line[cntr]);
                                this.order = this.line.Length;
                            }
                        }
                        break;
                    case ("square"):
                        // Only row children are collected, and the square's order is taken from
                        // its first row, so a square with no rows throws at pat[0].
                        pat = new List<HypercubePattern>();
                        while (rd.Read() && ((rd.NodeType != XmlNodeType.EndElement) || (rd.Name != "square")))
                        {
                            if (rd.NodeType == XmlNodeType.Element)
                                if (rd.Name == "row")
                                    pat.Add(new HypercubePattern(rd));
                        }
                        order = pat[0].PatternOrder();
                        break;
                    case ("cube"):
                        // A cube collects its square children, and its order comes from the first
                        // square, which is the length of that square's first row.
                        pat = new List<HypercubePattern>();
                        while (rd.Read() && ((rd.NodeType != XmlNodeType.EndElement) || (rd.Name != "cube")))
                        {
                            if (rd.NodeType == XmlNodeType.Element)
                                if (rd.Name == "square")
                                    pat.Add(new HypercubePattern(rd));
                        }
                        order = pat[0].PatternOrder();
                        break;
                    default: break;
                }
            }

            /// <summary>
            /// This function returns a formatted string of the results for the pattern check
            /// </summary>
            /// <param name="pat"></param>
            /// <param name="pos"></param>
            /// <returns></returns>
            private string Pattern(HypercubePattern pat, int[] pos)
            {
                // A row writes its entries from pos[0] onward, moving the shared cursor pos[0]
                // forward by one per recursive call; non-negative values get a leading space to
                // line up with negative ones, so 5 becomes " 05" and -5 becomes "-05".
                if (pat.line != null)
                {
                    if (pos[0] >= pat.line.Length)
                        return "";
                    return ((pat.line[pos[0]] < 0) ? "" : " ") + pat.line[pos[0]++].ToString("D2") + Pattern(pat, pos);
                }
                else
                {
                    // A square or cube resets the cursor to 0, concatenates its children's text
                    // and ends with a line break.
                    pos[0] = 0;
                    string str = "";
                    foreach (HypercubePattern hpc in pat.pat)
                        str += Pattern(hpc, pos);
                    str +=  "\r\n";
                    return str;
                }
            }

            /// <summary>
            /// Walks pos as a three-level index up to order with pos[2] fastest, padding each value
            /// as the private Pattern does; a tab follows each run of order values and a line break
            /// each run of order*order, so each value of pos[0] gives one text line.
            /// </summary>
            public string Pattern()
            {
                int[] pos = new int[3]; 
                string str = "";
                pos[0] = 0;
                while (pos[0] < order)
                {
                    pos[1] = 0;
                    while (pos[1] < order)
                    {
                        pos[2]= 0;
                        while (pos[2] < order)
                        {
                            int val = this.PatternNumber(pos);
                            str += ((val>=0)?" ":"") + val.ToString("D2");
                            pos[2]++;
                        }
                        str += "\t";
                        pos[1]++;
                    }
                    str += "\r\n";
                    pos[0]++;
                }
                return str;
            }

            /// <summary>
            /// Returns the order worked out while loading, which is 0 if no pattern was loaded.
            /// </summary>
            public int PatternOrder()
            {
                return this.order;
            }

            /// <summary>
            /// This function returns the pattern number at the given position
            /// </summary>
            /// <param name="pat"></param>
            /// <param name="idx"></param>
            /// <param name="pos"></param>
            /// <returns></returns>
            private int PatternNumber(HypercubePattern pat, int idx, int[] pos)
            {
                // Descends one level per index, with pos[idx] choosing the child and, at a row,
                // the entry; for a cube, pos {1,0,2} reaches the third value of the first row of
                // the second square.
                if (pat.line != null)
                    return pat.line[pos[idx]];
                else
                {
                    return PatternNumber(pat.pat[pos[idx]], idx+1, pos);
                }
            }
        }
    }
}
