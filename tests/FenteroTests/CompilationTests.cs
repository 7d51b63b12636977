/*
 * Runs the program's internal CompileControl on control files written into a private copy of the
 * shipped Sources folder. The method is found by its type name through reflection and invoked with
 * the current directory switched to that copy. Ui.Answer clicks the expected message boxes in
 * order. Outputs are looked up in sibling folders whose names come from replacing "Sources" in the
 * path. The editor test opens the shipped UserTool control file in an IntellisenseTextBox placed
 * on a shown form and saves through it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Intellisense;
using Xunit;

public class CompilationTests
{
    /// <summary>A fresh Sources folder with the shipped control file and source, without the folders compilations write into.</summary>
    static string Sources()
    {
        // Ready is called before TestHome.FenteRo is read.
        TestHome.Ready();
        // A new GUID folder per call keeps tests from sharing compiled output; the folder ends in
        // "Sources" so that Replace finds the Assemblies and Executables siblings.
        string dir = Path.Combine(Path.GetTempPath(), "fentero-compile-" + Guid.NewGuid().ToString("N"), "Sources");
        Directory.CreateDirectory(dir);
        // Directory.GetFiles lists only files directly in the folder, so no subfolders are copied.
        foreach (string f in Directory.GetFiles(Path.Combine(TestHome.FenteRo, "Sources"))) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        return dir;
    }

    /// <summary>Compilations.CompileControl run in the Sources folder, as the program calls it; message boxes answered.</summary>
    static bool CompileControl(string dir, string file, params string[] answers)
    {
        // The type is found by its full name in the assembly that holds FenteroForm.
        MethodInfo m = typeof(Fentero.Forms.FenteroForm).Assembly.GetType("Fentero.Compilations.Compilations").GetMethod("CompileControl");
        string cwd = Directory.GetCurrentDirectory();
        // The names inside a control file are relative, so the call runs inside dir; finally
        // restores the old directory even when the call throws.
        Directory.SetCurrentDirectory(dir);
        try { return (bool)Ui.Answer(() => m.Invoke(null, new object[] { file }), answers); }
        finally { Directory.SetCurrentDirectory(cwd); }
    }

    [Fact]
    public void CompileControlRunsEachCompilationSkipsBadNamesBuildsDespiteWarningsAndTellsFailure()
    {
        string dir = Sources();
        // The unread local "int x;" makes the compiler warn but still build.
        File.WriteAllText(Path.Combine(dir, "Warn.cs"), "public class User\n{\n\tpublic void Warn()\n\t{\n\t\tint x;\n\t}\n}\n");
        // "Bad" has neither extension and is expected to be skipped; First needs
        // System.Windows.Forms.dll for its message box.
        File.WriteAllText(Path.Combine(dir, "Two.xml"), "<root>" +
            "<Compilation name=\"Bad\"><SourceCode name=\"Warn.cs\"/></Compilation>" +
            "<Compilation name=\"First.dll\"><References><Reference name=\"System.Windows.Forms.dll\"/></References><SourceCode name=\"UserTool.cs\"/><EventDefinition name=\"A\" event=\"ShowMessage\"/></Compilation>" +
            "<Compilation name=\"Second.dll\"><SourceCode name=\"Warn.cs\"/><EventDefinition name=\"B\" event=\"Warn\"/></Compilation></root>");
        // "either .exe or .dll", First built, Second's warning, Second built.
        Assert.True(CompileControl(dir, "Two.xml", "OK", "OK", "OK", "OK"));
        File.WriteAllText(Path.Combine(dir, "Broken.cs"), "public class {");
        File.WriteAllText(Path.Combine(dir, "Broken.xml"), "<root><Compilation name=\"Broken.dll\"><SourceCode name=\"Broken.cs\"/></Compilation></root>");
        // A syntax error fails the build: one box, the failure report, is answered, and the result
        // is false.
        Assert.False(CompileControl(dir, "Broken.xml", "OK"));
        // A compilation without a source is not built.
        File.WriteAllText(Path.Combine(dir, "NoSource.xml"), "<root><Compilation name=\"NoSource.dll\"><EventDefinition name=\"C\" event=\"Warn\"/></Compilation></root>");
        // Invoked with no answers at all.
        Assert.False(CompileControl(dir, "NoSource.xml"));
        // Each built assembly gets an XML file of the same name in Assemblies, holding its event
        // definitions.
        string asm = dir.Replace("Sources", "Assemblies");
        Assert.Contains("event=\"ShowMessage\"", File.ReadAllText(Path.Combine(asm, "First.xml")));
        Assert.Contains("event=\"Warn\"", File.ReadAllText(Path.Combine(asm, "Second.xml")));
    }

    [Fact]
    public void CompileControlMakesTheExecutablesFolderAndRunsTheProgram()
    {
        string dir = Sources();
        File.WriteAllText(Path.Combine(dir, "Run.cs"), "public class Run\n{\n\tpublic static void Main()\n\t{\n\t\tSystem.IO.File.WriteAllText(\"ran.txt\", \"ran\");\n\t}\n}\n");
        File.WriteAllText(Path.Combine(dir, "Run.xml"), "<root><Compilation name=\"Run.exe\"><SourceCode name=\"Run.cs\"/></Compilation></root>");
        Assert.True(CompileControl(dir, "Run.xml", "OK"));
        Assert.True(File.Exists(Path.Combine(dir.Replace("Sources", "Executables"), "Run.exe")));
        Assert.Equal("ran", File.ReadAllText(Path.Combine(dir, "ran.txt")));
    }

    /// <summary>The editor on the control file in a shown form, as Modes > Develop places it.</summary>
    static IntellisenseTextBox Open(string file, Form form)
    {
        // The text box is put on the form and the form is shown before OpenFile runs.
        var tb = new IntellisenseTextBox();
        form.Controls.Add(tb);
        form.Show();
        tb.OpenFile(file);
        return tb;
    }

    [Fact]
    public void EditorSavesTheSourceWithoutTheOutlineEveryTimeAndIgnoresDotOnTheXmlPane()
    {
        string dir = Sources();
        string xml = Path.Combine(dir, "UserTool.xml"), cs = Path.Combine(dir, "UserTool.cs");
        string[] code = Code(File.ReadAllLines(cs));
        using (var form = new Form())
        {
            IntellisenseTextBox tb = Open(xml, form);
            // OnKeyDown is protected, so it is reached through reflection; a '.' key on the XML
            // pane must leave the source untouched.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tb.sourceXmlRTB, new object[] { new KeyEventArgs(Keys.OemPeriod) });
            tb.SaveFile();
            // Code drops indentation and blank lines, so only the code lines themselves must
            // survive the save.
            Assert.Equal(code, Code(File.ReadAllLines(cs)));
            // Renaming the event on the XML pane must show up in the saved control file.
            tb.sourceXmlRTB.Text = tb.sourceXmlRTB.Text.Replace("User message", "Hello");
            tb.SaveFile();
            Assert.Contains("name=\"Hello\"", File.ReadAllText(xml));
        }
    }

    /// <summary>The code lines of a source, without indentation and blank lines.</summary>
    static string[] Code(string[] lines) => Array.FindAll(Array.ConvertAll(lines, l => l.Trim()), l => l != "");
}
