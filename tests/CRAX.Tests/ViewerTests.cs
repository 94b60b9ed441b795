/*
 * Drives CRViewerForm the way a calling program would, through the ViewerTest helpers. Each test
 * sets file names and flags on the form, calls ShowReport, then checks the toolbar items by name,
 * the page control the viewer shows, the loaded ReportDocument, or the texts of the dialogs that
 * Answer closed. Each test starts in a freshly emptied folder holding the three-page report.rpt,
 * so files that one test writes or deletes never reach another.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CRAX.Tests
{
    public class ViewerTests : ViewerTest
    {
        [Fact]
        public void ShowReportShowsPageOneOfAllPages()
        {
            CRViewerForm form = Show();

            // After ShowReport the form stays busy until it is closed; the close test checks that
            // IsBusy turns false.
            Assert.True(form.Visible);
            Assert.True(form.IsBusy);
            Assert.Equal("1", Item(form, "lbCurrentPage").Text);
            Assert.Equal("3", Item(form, "lbTotalPages").Text);
            Assert.True(Item(form, "btnNextPage").Enabled && Item(form, "btnLastPage").Enabled);
            Assert.False(Item(form, "btnFirstPage").Enabled || Item(form, "btnPrevPage").Enabled);
            Assert.Equal("Fit Page", Item(form, "cbZoom").Text);
            Assert.StartsWith("Title", Page(form).Text);

            // Text with no [Page] marker makes a one-page report, so the first page is also the
            // last one and every paging button is off.
            File.WriteAllText("one.rpt", "Only page");
            form = Show(f => f.ReportFileName = "one.rpt");
            Assert.False(Item(form, "btnNextPage").Enabled || Item(form, "btnLastPage").Enabled);
        }

        [Fact]
        public void ShowReportReportsAMissingReportFileAndShowsNoWindow()
        {
            // Both an empty name and a file absent from the fresh folder give exactly one message
            // box and leave the form hidden.
            AssertRefused(f => f.ReportFileName = "", "No Report file name!");
            AssertRefused(f => f.ReportFileName = "missing.rpt", "Report file \"missing.rpt\" not found or can not be open!");
        }

        [Fact]
        public void DataFileIsTheDatabaseOfEveryConnection()
        {
            // An empty file is enough here; the test checks only that its name becomes each
            // connection's DatabaseName.
            File.WriteAllText("data.mdb", "");
            CRViewerForm form = Show(f => f.MdbFileName = "data.mdb");
            Assert.Equal(2, Document(form).DataSourceConnections.Count);
            Assert.All(Document(form).DataSourceConnections, c => Assert.Equal("data.mdb", c.DatabaseName));

            AssertRefused(f => f.MdbFileName = "missing.mdb", "Data file \"missing.mdb\" not found or can not be open!");
        }

        [Fact]
        public void ParameterFileSetsTheReportsAndSubreportsParametersOnEveryRefresh()
        {
            // Of the four lines, only Customer=Acme and Period=Q4 become parameters: the line
            // without '=' and the line with an empty key are skipped, and the keys keep their
            // order in the file.
            File.WriteAllText("report.txt", "Customer=Acme\nno value here\n=Empty key\nPeriod=Q4\n");
            CRViewerForm form = Show(f => f.ParamFileName = "report.txt");

            Assert.Equal(new[] { "Customer", "Period" }, form.Params.Keys.ToArray());
            Assert.StartsWith("Title Acme", Page(form).Text);
            Item(form, "btnNextPage").PerformClick();
            // Period belongs to subreport Totals, which begins on page two, so its value is looked
            // for there.
            Assert.Contains("Total Q4", Page(form).Text);

            // Rewriting the file before RefreshReport shows Zenith, which proves the file is read
            // again on each refresh rather than once at load.
            File.WriteAllText("report.txt", "Customer=Zenith\n");
            Find<CrystalDecisions.Windows.Forms.CrystalReportViewer>(form).RefreshReport();
            Assert.StartsWith("Title Zenith", Page(form).Text);

            // A repeated key is refused with the same message as an unreadable file.
            File.WriteAllText("twice.txt", "Customer=Acme\nCustomer=Zenith\n");
            AssertRefused(f => f.ParamFileName = "twice.txt", "Parameter file \"twice.txt\" not found or can not be open!");
        }

        [Fact]
        public void ButtonsAndKeysTurnThePages()
        {
            CRViewerForm form = Show();

            Item(form, "btnNextPage").PerformClick();
            Assert.Equal("2", Item(form, "lbCurrentPage").Text);
            Assert.True(Item(form, "btnFirstPage").Enabled && Item(form, "btnPrevPage").Enabled);
            Item(form, "btnLastPage").PerformClick();
            Assert.Equal("3", Item(form, "lbCurrentPage").Text);
            Assert.StartsWith("Third", Page(form).Text);
            Assert.False(Item(form, "btnNextPage").Enabled || Item(form, "btnLastPage").Enabled);
            Item(form, "btnPrevPage").PerformClick();
            Assert.Equal("2", Item(form, "lbCurrentPage").Text);
            Item(form, "btnFirstPage").PerformClick();
            Assert.Equal("1", Item(form, "lbCurrentPage").Text);

            // Press raises KeyDown directly; from page 1, End goes to 3, PageUp to 2, Home to 1
            // and PageDown to 2.
            Press(form, Keys.End);
            Assert.Equal("3", Item(form, "lbCurrentPage").Text);
            Press(form, Keys.PageUp);
            Assert.Equal("2", Item(form, "lbCurrentPage").Text);
            Press(form, Keys.Home);
            Assert.Equal("1", Item(form, "lbCurrentPage").Text);
            Press(form, Keys.PageDown);
            Assert.Equal("2", Item(form, "lbCurrentPage").Text);
        }

        [Fact]
        public void EachZoomEntryZoomsThePage()
        {
            CRViewerForm form = Show();
            ToolStripComboBox zoom = (ToolStripComboBox)Item(form, "cbZoom");
            Size area = Find<TabPage>(form).ClientSize;
            // Entries 0 to 6 are fixed percents of the 816-pixel width that the 100% entry gives;
            // for example 75% expects (int)(816 * 0.75) = 612.
            int[] percents = { 400, 300, 200, 100, 75, 50, 25 };

            for (int i = 0; i < percents.Length; i++)
            {
                zoom.SelectedIndex = i;
                Assert.Equal((int)(816 * percents[i] / 100f), Page(form).Width);
            }
            // Entry 7 fits the width of the tab page, and entry 8 fits the whole page: it stays
            // inside both sides and touches at least one of them.
            zoom.SelectedIndex = 7;
            Assert.Equal(area.Width, Page(form).Width);
            zoom.SelectedIndex = 8;
            Assert.True(Page(form).Width <= area.Width && Page(form).Height <= area.Height);
            Assert.True(Page(form).Width == area.Width || Page(form).Height == area.Height);
        }
    
        [Fact]
        public void ExportSavesEachFormatUnderItsOwnTitleFilterAndName()
        {
            CRViewerForm form = Show();
            // Each row holds the button, the save dialog's title, one of its filters and its
            // default file name; both Excel buttons share a title and a name.
            string[,] formats =
            {
                { "btnExportPDF", "Save report as PDF file", "Adobe PDF File(*.pdf)", "report.pdf" },
                { "btnExportWord", "Save report as Word file", "Word File(*.doc)", "report.doc" },
                { "btnExportExcel", "Save report as Excel file", "Excel File(*.xls)", "report.xls" },
                { "btnExportExcelDataOnly", "Save report as Excel file", "Excel File(*.xls)", "report.xls" }
            };

            for (int i = 0; i < formats.GetLength(0); i++)
            {
                // Answer accepts each dialog: shown[0] is the save dialog, shown[1] the message
                // box that follows it.
                string[] shown = Answer(Item(form, formats[i, 0]).PerformClick).ToArray();
                Assert.StartsWith(formats[i, 1] + "|", shown[0]);
                Assert.Contains("|" + formats[i, 2] + "|", shown[0]);
                Assert.Contains("|" + formats[i, 3] + "|", shown[0]);
                Assert.StartsWith("Exporting is completed.", shown[1]);
                // The saved path is the first quoted text in the completion message.
                string saved = shown[1].Split('"')[1];
                Assert.Equal(formats[i, 3], Path.GetFileName(saved));
                Assert.StartsWith("Title", File.ReadAllText(saved));
                File.Delete(saved);
            }

            // The W key opens the same save dialog as the Word button.
            Assert.Contains("|report.doc|", Answer(() => Press(form, Keys.W))[0]);
        }

        [Fact]
        public void ExportOfNoLoadedReportShowsError()
        {
            // The form is built without ShowReport, so no report is loaded, and Show's disposal
            // list does not hold it; it is disposed here instead.
            CRViewerForm form = CRViewerForm.GetInstance();
            form.ReportFileName = "report.rpt";
            string[] shown = Answer(Item(form, "btnExportPDF").PerformClick).ToArray();
            Assert.StartsWith("Error!", shown[1]);
            form.Dispose();
        }

        [Fact]
        public void CloseDeletesTheFlaggedFilesAndHidesTheForm()
        {
            File.WriteAllText("data.mdb", "");
            File.WriteAllText("report.txt", "Customer=Acme\n");
            CRViewerForm form = Show(f =>
            {
                f.MdbFileName = "data.mdb";
                f.ParamFileName = "report.txt";
                f.DeleteDataFile = true;
                f.DeleteReportFile = true;
            });
            // The document is taken before closing, so its connections can still be checked after
            // the form lets go of it.
            CrystalDecisions.CrystalReports.Engine.ReportDocument document = Document(form);

            Item(form, "btnClose").PerformClick();
            Assert.False(File.Exists("data.mdb") || File.Exists("report.rpt"));
            // The parameter file has no delete flag, so it stays.
            Assert.True(File.Exists("report.txt"));
            Assert.Empty(document.DataSourceConnections);
            Assert.False(form.Visible || form.IsBusy);

            // report.rpt was deleted by the close above and must be written again; Escape then
            // closes the form just as btnClose does.
            File.WriteAllText("report.rpt", "Only page");
            form = Show(f => f.DeleteReportFile = true);
            Press(form, Keys.Escape);
            Assert.False(File.Exists("report.rpt"));
            Assert.False(form.Visible || form.IsBusy);
        }
    }
}
