/*
 * Builds a throwaway FenteRo data folder and a recorder shell script once, in the static
 * constructor that Ready triggers, then lets tests wait for what the script wrote, answer modal
 * dialogs through a timer, and open the main window. Tests run one at a time because they share
 * this folder, the working directory and the recorded file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests' Documents folder (HOME, set by tests/test.runsettings): a fresh copy of the FenteRo
/// data folder that ships with the program, whose ProgramList.xml names the test's own recorder.
/// </summary>
static class TestHome
{
    public static readonly string Documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    public static readonly string FenteRo = Path.Combine(Documents, "FenteRo");
    public static readonly string Repo = FindRepo();
    public static readonly string Recorder = Path.Combine(Documents, "recorder.sh");
    public static readonly string Recorded = Path.Combine(Documents, "recorded.txt");

    static TestHome()
    {
        // Removing the old copy first means each run starts from the shipped files, and File.Copy
        // below never meets an existing target.
        if (Directory.Exists(FenteRo)) Directory.Delete(FenteRo, true);
        string shipped = Path.Combine(Repo, "Fentero", "FenteRo");
        if (Directory.Exists(shipped)) Copy(shipped, FenteRo);
        Directory.CreateDirectory(Path.Combine(FenteRo, "SpreadSheets"));
        File.WriteAllText(Recorder, "#!/bin/sh\necho \"$(pwd)|$*\" > " + Recorded + "\n");
        // WaitForExit makes the script executable before any test can start it.
        System.Diagnostics.Process.Start("chmod", "+x " + Recorder).WaitForExit();
        // Written after the copy, this replaces any shipped list, mapping excel to the recorder.
        File.WriteAllText(Path.Combine(FenteRo, "SpreadSheets", "ProgramList.xml"),
            "<ProgramList><Program name=\"excel\" program=\"" + Recorder + "\" /></ProgramList>");
    }

    public static void Ready() { }

    /// <summary>
    /// Walks up from the build output until Fentero.sln appears; outside the repository the walk
    /// reaches a null parent and Path.Combine throws.
    /// </summary>
    static string FindRepo()
    {
        string d = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(d, "Fentero.sln"))) d = Path.GetDirectoryName(d);
        return d;
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }

    /// <summary>Waits until the spreadsheet recorder has written "cwd|arguments".</summary>
    public static string WaitRecorded()
    {
        // Polls up to 100 times at 100 ms, about 10 seconds; the extra pause lets the script
        // finish writing after the file appears.
        for (int i = 0; i < 100 && !File.Exists(Recorded); i++) System.Threading.Thread.Sleep(100);
        System.Threading.Thread.Sleep(100);
        string s = File.ReadAllText(Recorded).Trim();
        // Deleting it makes the next call wait for a fresh record.
        File.Delete(Recorded);
        return s;
    }
}

/// <summary>Answers modal dialogs and message boxes: a WinForms timer presses the named button of the newest open form.</summary>
static class Ui
{
    public static T Answer<T>(Func<T> action, params string[] buttons)
    {
        int next = 0;
        var timer = new Timer { Interval = 200 };
        // A WinForms timer ticks on the UI thread through the message loop, which a modal dialog
        // keeps running while action is blocked inside it.
        timer.Tick += (s, e) =>
        {
            if (next >= buttons.Length) return;
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal || x.GetType().Name.Contains("MessageBox"));
            Button b = f == null ? null : Find(f, buttons[next]);
            if (b == null) return;
            // next moves on before the click, since the click can open another modal dialog whose
            // loop runs further ticks before PerformClick returns.
            next++;
            b.PerformClick();
        };
        timer.Start();
        try { return action(); }
        finally { timer.Stop(); timer.Dispose(); }
    }

    public static void Answer(Action action, params string[] buttons) => Answer(() => { action(); return 0; }, buttons);

    static Button Find(Control c, string text)
    {
        foreach (Control k in c.Controls)
        {
            // Searches depth first and drops the & mnemonic marker, so &OK matches OK.
            if (k is Button b && b.Text.Replace("&", "") == text) return b;
            Button r = Find(k, text);
            if (r != null) return r;
        }
        return null;
    }
}

/// <summary>The main window as Program starts it, in the program's folder (where MenuItems.xml is), and its menus.</summary>
static class App
{
    public static Fentero.Forms.FenteroForm Start()
    {
        TestHome.Ready();
        string cwd = Directory.GetCurrentDirectory();
        // The form is built from the program folder, and the finally restores the caller's
        // directory even if construction throws.
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        try
        {
            var f = new Fentero.Forms.FenteroForm();
            f.Show();
            return f;
        }
        finally { Directory.SetCurrentDirectory(cwd); }
    }

    public static MenuStrip Menu(Form f) => (MenuStrip)f.Controls.Find("menuBarLang", true)[0];
    public static void Click(Form f, string name) => Item(Menu(f).Items, name).PerformClick();
    /// <summary>
    /// Searches depth first through submenus by Name and returns null when nothing matches, so
    /// Click then fails on a null reference.
    /// </summary>
    public static ToolStripMenuItem Item(ToolStripItemCollection items, string name) =>
        items.OfType<ToolStripMenuItem>().Select(i => i.Name == name ? i : Item(i.DropDownItems, name)).FirstOrDefault(i => i != null);
}
