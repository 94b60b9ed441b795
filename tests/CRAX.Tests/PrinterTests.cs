/*
 * Drives CRViewerForm through the ViewerTest helpers and checks that the caller's printer, paper
 * and orientation reach the report's PrintOptions and the page size. It also checks that the
 * Printer Setup dialog changes them only when answered true, and that printing sends the report to
 * the PDF queue.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Xunit;

namespace CRAX.Tests
{
    /// <summary>
    /// Needs the CUPS PDF queue PDF that .ci/run sets up.
    /// </summary>
    public class PrinterTests : ViewerTest
    {
        /// <summary>
        /// Shows the report as a caller does that names printer PDF and its paper US Legal.
        /// </summary>
        private CRViewerForm ShowOnUSLegal()
        {
            return Show(f =>
            {
                f.PrinterName = "PDF";
                f.PaperSize = "US Legal";
            });
        }

        [Fact]
        public void CallersPrinterPaperAndOrientationReachTheReport()
        {
            CRViewerForm form = ShowOnUSLegal();
            PrintOptions options = Document(form).PrintOptions;
            Assert.Empty(Shown);
            Assert.Equal("PDF", options.PrinterName);
            // 5 is the RawKind of US Legal in System.Drawing.Printing.PaperKind.
            Assert.Equal(5, (int)options.PaperSize);
            Assert.True(options.DissociatePageSizeAndPrinterPaperSize);

            form = Show(f =>
            {
                f.PrinterName = "PDF";
                // The paper name matches nothing, so the custom 500 by 700 hundredths of an inch
                // is used.
                f.PaperSize = "No such paper";
                f.CustomPaperWidth = 500;
                f.CustomPaperHeight = 700;
                f.PaperOrientation = PaperOrientation.Landscape;
            });
            Assert.Equal(PaperOrientation.Landscape, Document(form).PrintOptions.PaperOrientation);
            ((ToolStripComboBox)Item(form, "cbZoom")).SelectedIndex = 3;
            // Landscape swaps the sides to 700 by 500, and 700 × 0.96 = 672 and 500 × 0.96 = 480,
            // so zoom index 3 scales by 1.
            Assert.Equal(new Size(672, 480), Page(form).Size);
        }

        [Fact]
        public void PrinterSetupAppliesTheChosenPaperAndOrientationOnOKOnly()
        {
            CRViewerForm form = ShowOnUSLegal();
            PrintOptions options = Document(form).PrintOptions;
            ((ToolStripComboBox)Item(form, "cbZoom")).SelectedIndex = 3;
            string opened = null;

            Answer(Item(form, "btnPrinteSetup").PerformClick, dialog =>
            {
                opened = dialog.Controls["cbPrinter"].Text + "/" + dialog.Controls["cbPaper"].Text + "/" + ((RadioButton)dialog.Controls["rbPortrait"]).Checked;
                ((ComboBox)dialog.Controls["cbPaper"]).SelectedItem = "US Letter";
                ((RadioButton)dialog.Controls["rbLandscape"]).Checked = true;
                return true;
            });
            // The dialog opens on the caller's printer, US Legal and Portrait.
            Assert.Equal("PDF/US Legal/True", opened);
            // 1 is the RawKind of US Letter.
            Assert.Equal(1, (int)options.PaperSize);
            Assert.Equal(PaperOrientation.Landscape, options.PaperOrientation);
            Assert.Equal(PaperOrientation.Landscape, form.PaperOrientation);
            // US Letter is 850 by 1100, swapped for Landscape to 1100 by 850, and × 0.96 gives
            // 1056 by 816.
            Assert.Equal(new Size(1056, 816), Page(form).Size);

            Answer(Item(form, "btnPrinteSetup").PerformClick, dialog =>
            {
                ((RadioButton)dialog.Controls["rbPortrait"]).Checked = true;
                // Answering false leaves the Landscape set by the first answer.
                return false;
            });
            Assert.Equal(PaperOrientation.Landscape, options.PaperOrientation);
        }

        [Fact]
        public void PrintSendsThePagesOnTheReportsPaperOnOKOnly()
        {
            CRViewerForm form = ShowOnUSLegal();
            DirectoryInfo folder = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF"));
            int before = folder.GetFiles().Length;

            // The first print is answered false and must send nothing; the P key then opens it
            // again.
            Answer(Item(form, "btnPrint").PerformClick, dialog => false);
            string shown = Answer(() => Press(form, Keys.P))[0];
            Assert.Contains("|PDF|", shown);
            // The shown text names 3 as the last page.
            Assert.Contains("|&to:|3|", shown);
            // Polls every 500 ms, up to 30 seconds, for a new file.
            for (int i = 0; i < 60 && folder.GetFiles().Length == before; i++)
            {
                Thread.Sleep(500);
            }
            // Gives the new file time to be finished before it is read.
            Thread.Sleep(2000);
            FileInfo[] printed = folder.GetFiles();
            Assert.Equal(before + 1, printed.Length);
            // Sorting by write time puts the new file at index before.
            Array.Sort(printed, (a, b) => a.LastWriteTime.CompareTo(b.LastWriteTime));
            string pdf = File.ReadAllText(printed[before].FullName);
            Assert.Contains("/Count 3", pdf);
            // 612 by 1008 points is 8.5 by 14 inches at 72 points an inch, which is US Legal.
            Assert.Contains("/MediaBox [0 0 612 1008]", pdf);
        }
    }
}
