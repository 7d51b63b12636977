/*
 * Checks that the spreadsheet launcher looks programs up in the copied ProgramList.xml and starts
 * the listed one in the SpreadSheets folder, which the recorder script reports back.
 */
using System.IO;
using TelroTro.StartSpreadSheet;
using Xunit;

public class StartSpreadSheetTests
{
    [Fact]
    public void ProgramListNamesTheSpreadsheetProgram()
    {
        TestHome.Ready();
        Assert.Equal(TestHome.Recorder, StartSpreadSheet.Program("excel"));
        // calc is not listed, so the lookup returns null; Ui.Answer presses OK on any message box
        // it opens.
        Assert.Null(Ui.Answer(() => StartSpreadSheet.Program("calc"), "OK"));
    }

    [Fact]
    public void StartsTheProgramOnTheFileInTheSpreadSheetsFolder()
    {
        TestHome.Ready();
        string cwd = Directory.GetCurrentDirectory();
        new StartSpreadSheet(Path.Combine(TestHome.FenteRo, "SpreadSheets", "TestSpreadSheet.xml"));
        Assert.Equal(Path.Combine(TestHome.FenteRo, "SpreadSheets") + "|TestSpreadSheet.xml", TestHome.WaitRecorded());
        // Starting the program must leave the test's own working directory unchanged.
        Assert.Equal(cwd, Directory.GetCurrentDirectory());
        new StartSpreadSheet();
        Assert.Equal(Path.Combine(TestHome.FenteRo, "SpreadSheets") + "|", TestHome.WaitRecorded());
    }
}
