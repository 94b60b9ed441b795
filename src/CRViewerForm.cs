/*
 * Shows a Crystal Reports file in a maximized, topmost window, with its own toolstrip for paging,
 * zoom, printing, printer setup, export and closing in place of the viewer's built-in toolbar. The
 * caller gets a form from GetInstance, fills the public fields (report path, optional data file,
 * parameter file, printer and paper choices, delete flags), then calls ShowReport. ShowReport
 * loads the report, connects the data file, applies print options and parameters, and counts the
 * pages by jumping to the last page. It then hides the viewer's tab strip and shows the form. The
 * toolstrip, keyboard shortcuts and dialogs all act on the single ReportDocument and viewer held
 * by the form, and closing it releases the document and removes the files marked for deletion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using CrystalDecisions.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using System.Drawing.Printing;
using CrystalDecisions.Shared;
using System.Reflection;



namespace CRAX
{
    /// <summary>
    /// 报表查看对话框
    /// </summary>
    public class CRViewerForm : System.Windows.Forms.Form
    {
        private IContainer components;

        private SaveFileDialog saveDlg;
        private ToolStrip toolStrip1;
        private ToolStripButton btnFirstPage;
        private ToolStripButton btnPrevPage;
        private ToolStripLabel toolStripLabel1;
        private ToolStripLabel lbCurrentPage;
        private ToolStripLabel toolStripLabel3;
        private ToolStripLabel lbTotalPages;
        private ToolStripButton btnNextPage;
        private ToolStripButton btnLastPage;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripLabel toolStripLabel2;
        private ToolStripComboBox cbZoom;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton btnPrint;
        private ToolStripButton btnExportPDF;
        private ToolStripButton btnExportExcel;
        private ToolStripButton btnExportWord;
        private ToolStripButton btnClose;
        private ToolStripSeparator toolStripSeparator4;
        private PrintDialog printDialog1;
        private ToolStripButton btnPrinteSetup;
        private PageSetupDialog pageSetupDialog1;
        
        /// <summary>
        /// Built in the constructor rather than in InitializeComponent, and placed inside panel1,
        /// so panel1 must exist before the viewer is added.
        /// </summary>
        private CrystalReportViewer  CrViewer;
        /// <summary>
        /// The one report document behind the viewer, printing and exporting; it is closed in the
        /// FormClosing handler.
        /// </summary>
        private ReportDocument CrDocument;
        private Panel panel1;
        private ToolStripButton btnExportExcelDataOnly;
        
        private static CRViewerForm _ViewerForm;

        /// <summary>
        /// Inputs the caller sets before ShowReport. An empty path means "not given": a report path
        /// is required, while the data and parameter paths are optional. The Delete flags are read
        /// only when the form closes.
        /// </summary>
        public string MdbFileName = "";
        public string ReportFileName = "";
        public string ParamFileName = "";
        public bool DeleteDataFile = false;
        public bool DeleteParamFile = false;
        public bool DeleteReportFile = false;
        /// <summary>
        /// Refilled from ParamFileName on each SetParamValue call, which first clears it. When no
        /// parameter file is named, nothing in this class reads it.
        /// </summary>
        public Dictionary<string, Object> Params = new Dictionary<string, object >();
        /// <summary>
        /// Printer and paper requests. PaperSize is a paper name looked up on PrinterName's paper
        /// list, and it is used only when PrinterName is also set. The custom width and height go
        /// to System.Drawing.Printing.PaperSize, which measures in hundredths of an inch.
        /// </summary>
        public string PrinterName = "";
        public string PaperSize = "";
        public int CustomPaperWidth = 0;
        public int CustomPaperHeight = 0;
        public PaperOrientation PaperOrientation = PaperOrientation.DefaultPaperOrientation;
        
        /// <summary>
        /// Indexed in step with the cbZoom items: entries 0 to 6 are the percentages shown, and the
        /// last two go with "Fit Width" and "Fit Page". The two lists must keep the same length and
        /// order.
        /// </summary>
        private int[] ZoomLevels = new int[] { 400, 300, 200, 100, 75, 50, 25, 1, 2 };

        /// <summary>
        /// Found in ShowReport by moving to the last page; the Navigate handler and the print
        /// dialog's page range both read it.
        /// </summary>
        private int TotalPages = 0;

        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        private CRViewerForm()
        {
            InitializeComponent();

            CrDocument = new ReportDocument();
            CrDocument.FileName = "rassdk://";

            // Each refresh of the document reloads and reapplies the parameter file, so values
            // survive a refresh.
            CrDocument.RefreshReport += new EventHandler(CrDocument_RefreshReport);

            CrViewer = new CrystalReportViewer();
            CrViewer.ActiveViewIndex = -1;
            CrViewer.AutoScroll = true;
            CrViewer.AutoValidate = AutoValidate.Disable;
            CrViewer.BorderStyle = BorderStyle.FixedSingle;
            CrViewer.CausesValidation = false;
            CrViewer.Cursor = Cursors.Default;
            CrViewer.DisplayBackgroundEdge = false;
            CrViewer.DisplayStatusBar = false;
            CrViewer.DisplayToolbar = false;
            CrViewer.Dock = DockStyle.Fill;
            CrViewer.EnableDrillDown = false;
            CrViewer.EnableToolTips = false;
            CrViewer.Font = new Font ("Arial", 14, FontStyle.Regular, GraphicsUnit.Point , ((byte)(0)));
            CrViewer.Location = new Point (0, 31);
            CrViewer.Margin = new Padding (3, 4, 3, 4);
            CrViewer.Name = "CrViewer";
            CrViewer.ReuseParameterValuesOnRefresh = true;
            CrViewer.SelectionFormula = "";
            CrViewer.Size = new Size (923, 669);
            CrViewer.TabIndex = 8;
            CrViewer.ToolPanelView = ToolPanelViewType.None;
            CrViewer.ViewTimeSelectionFormula = "";
            // Stays hidden until ShowReport has finished loading, counting pages and restyling it.
            CrViewer.Visible = false;
            CrViewer.Navigate += new CrystalDecisions.Windows.Forms.NavigateEventHandler(CrViewer_Navigate);
            CrViewer.Error += new ExceptionEventHandler(CrViewer_Error);

            // Depends on InitializeComponent having run first, since that is where panel1 is
            // created.
            panel1.Controls.Add(CrViewer);
        }

        /// <summary>
        /// Each call returns a new form, and _ViewerForm is not involved.
        /// </summary>
        public static CRViewerForm GetInstance()
        {
            return new CRViewerForm();
        }

        /// <summary>
        /// Set true when ShowReport starts; it is cleared only in the FormClosing handler.
        /// </summary>
        public bool IsBusy { get; internal set; }

        /// <summary>
        /// Gives both dialogs fresh default settings and has them share one PrinterSettings, so the
        /// page setup and the print dialog see the same printer.
        /// </summary>
        private void CRViewerForm_Load(object sender, EventArgs e)
        {
            pageSetupDialog1.PageSettings = new System.Drawing.Printing.PageSettings();
            printDialog1.PrinterSettings = new System.Drawing.Printing.PrinterSettings();
            pageSetupDialog1.PrinterSettings = printDialog1.PrinterSettings;
        }

        /// <summary>
        /// 显示水晶报表
        /// </summary>
        public void ShowReport()
        {
            // Each step can stop the whole method early: a missing report name, or a report, data
            // or parameter file that fails, shows a message and returns with the form not shown.
            // Any other exception is shown by message, and the cursor is reset in every case.
            try
            {
                this.IsBusy = true;
                Cursor.Current = Cursors.WaitCursor;
                // Lets the wait cursor appear before the long load starts.
                System.Windows.Forms.Application.DoEvents();

                if (ReportFileName.Length > 0)
                {
                    try
                    {
                        CrDocument.Load(ReportFileName);
                    }
                    catch
                    {
                        MessageBox.Show("Report file \"" + ReportFileName + "\" not found or can not be open!");
                        return;
                    }
                    
                }
                else
                {
                    MessageBox.Show("No Report file name!");
                    return;
                }

                // Each data source connection in the report is pointed at MdbFileName, which is
                // passed as both server and database with empty credentials. Any failure stops the
                // method.
                if (MdbFileName.Length > 0)
                {
                    try
                    {
                        for (int ii = 0; ii < CrDocument.DataSourceConnections.Count; ii++)
                        {
                            CrDocument.DataSourceConnections[ii].SetConnection(MdbFileName, MdbFileName, "", "");
                        }
                    }
                    catch
                    {
                        MessageBox.Show("Data file \"" + MdbFileName + "\" not found or can not be open!");
                        return;
                    }
                }

                

                if (PrinterName.Length > 0)
                {
                    // The printer is assigned only when it differs from the one saved in the
                    // report.
                    if (CrDocument.PrintOptions.SavedPrinterName.CompareTo(PrinterName) != 0)
                    {
                        CrDocument.PrintOptions.PrinterName = PrinterName;
                    }
                }

                // The printer paper list is needed to find the paper by name. GetPapersizeID
                // returns 0 when the name is not found and no custom size is given.
                if (PrinterName.Length > 0 && PaperSize.Length > 0)
                {
                    CrDocument.PrintOptions.DissociatePageSizeAndPrinterPaperSize = true;
                    CrDocument.PrintOptions.PaperSize = GetPapersizeID(PrinterName, PaperSize, CustomPaperWidth, CustomPaperHeight);
                }

                if (PaperOrientation != PaperOrientation.DefaultPaperOrientation)
                {
                    CrDocument.PrintOptions.PaperOrientation = PaperOrientation;
                }

                // The custom size is applied by copying the print options out to System.Drawing
                // settings, replacing the paper and copying them back. This runs after the
                // named-paper step, so a custom size overrides it.
                if (CustomPaperWidth > 0 && CustomPaperHeight > 0)
                {
                    PrinterSettings printerSettings = new PrinterSettings();
                    PageSettings pageSettings = new PageSettings();
                    CrDocument.PrintOptions.CopyTo(printerSettings, pageSettings);
                    pageSettings.PaperSize = new System.Drawing.Printing.PaperSize("custom", CustomPaperWidth, CustomPaperHeight);
                    CrDocument.PrintOptions.CopyFrom(printerSettings, pageSettings);
                }

                // Runs after the print options are set and before the report is attached. A
                // missing file, or a duplicate key, lands in this catch.
                if (ParamFileName != "")
                {
                    try
                    {
                        SetParamValue();
                    }
                    catch
                    {
                        MessageBox.Show("Parameter file \"" + ParamFileName + "\" not found or can not be open!");
                        return;
                    }

                    
                }

                CrViewer.Visible = false;

                CrViewer.ReportSource = CrDocument;
                CrViewer.RefreshReport();
                
                // The page count is taken as the page number reached after jumping to the last
                // page; for a 12-page report, lbTotalPages shows 12.
                CrViewer.ShowLastPage();
                TotalPages = CrViewer.GetCurrentPageNumber();
                lbTotalPages.Text = TotalPages.ToString();
                
                CrViewer.ShowFirstPage();
                // Index 8 is "Fit Page", whose ZoomLevels entry is 2, so the combo box matches the
                // zoom just set; its handler then applies the same zoom again.
                CrViewer.Zoom(2);
                cbZoom.SelectedIndex = 8;

                CrViewer.BorderStyle = BorderStyle.None;
                // The viewer's PageView keeps its report tabs in a TabControl. Button appearance
                // with a fixed 1x1 item size shrinks the tab headers, and removing the borders
                // leaves only the page area visible.
                foreach (Control item in CrViewer.Controls)
                {
                    if (item is PageView)
                    {
                        (item as PageView).BorderStyle = BorderStyle.None;

                        foreach (Control c in item.Controls)
                        {
                            if (c is TabControl)
                            {
                                (c as TabControl).Appearance = TabAppearance.Buttons;
                                (c as TabControl).SizeMode = TabSizeMode.Fixed;
                                (c as TabControl).ItemSize = new Size(1, 1);

                                foreach (TabPage item1 in (c as TabControl).TabPages)
                                {
                                    item1.BorderStyle = BorderStyle.None;
                                }
                            }
                        }
                    }
                }

                // Shown only after the restyling, so the borders and tabs are hidden before the
                // first paint.
                CrViewer.Visible = true;
                this.Show();
            }
            catch (Exception exp)
            {
                // The form is not shown when this path is taken.
                MessageBox.Show(exp.Message);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        //crytstal report viewer error
        private void CrViewer_Error(object source, CrystalDecisions.Windows.Forms.ExceptionEventArgs e)
        {
        }

        //cystal report document refresh
        private void CrDocument_RefreshReport(object sender, EventArgs e)
        {
            // When no parameter file is named, this does nothing.
            SetParamValue();
        }



        /// <summary>
        /// 设置参数变量
        /// </summary>
        private void SetParamValue()
        {
            // An empty name means no parameters, and Params is left as it was.
            if (ParamFileName == "")
            {
                return;
            }

            // Cleared first, so values from an earlier read do not stay behind.
            this.Params.Clear();

            using (StreamReader sr = new StreamReader(ParamFileName))
            {
                string s;
                string key = "";
                string value = "";

                while ((s = sr.ReadLine()) != null)
                {
                    // Each line is split at its first '=': "Region=North=East" gives key "Region"
                    // and value "North=East". Lines with no '=' are skipped.
                    int kp = s.IndexOf('=');
                    if (kp < 0) continue;
                    key = s.Substring(0, kp);
                    value = s.Substring(kp + 1);
                    if (value == null) value = "";
                    // A line starting with '=' gives an empty key and is skipped. A repeated key
                    // makes Add throw, which stops the read.
                    if (key.Length > 0)
                    {
                        Params.Add(key, value);
                    }

                }
            }

            // Each value is set on the main report only when it declares that parameter. It is
            // then set on each subreport that declares a parameter of the same name, so keys the
            // report lacks are ignored.
            foreach (string key in Params.Keys)
            {
                if (CrDocument.ParameterFields.Find(key, "") != null)
                {
                    CrDocument.SetParameterValue(key, Params[key]);
                }

                foreach (ReportDocument subrpt in CrDocument.Subreports)
                {
                    if (CrDocument.ParameterFields.Find(key, subrpt.Name) != null)
                    {
                        CrDocument.SetParameterValue(key, Params[key],subrpt.Name);
                    }
                }
            }
        }

        

        /// <summary>
        /// 翻页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JumpPage(object sender, EventArgs e)
        {
            // Hidden during the jump and shown again afterwards, as in ShowReport.
            CrViewer.Visible = false;
            // Chooses the move by the sender's Name, so the keyboard handler can pass a button to
            // get the same move. Any other name changes no page.
            switch ((sender as ToolStripItem).Name)
            {
                case "btnFirstPage": CrViewer.ShowFirstPage(); break;
                case "btnPrevPage": CrViewer.ShowPreviousPage(); break;
                case "btnNextPage": CrViewer.ShowNextPage(); break;
                case "btnLastPage": CrViewer.ShowLastPage(); break;
            }
            CrViewer.Visible = true;
        }

        private void CrViewer_Navigate(object source, CrystalDecisions.Windows.Forms.NavigateEventArgs e)
        {
            // Example with TotalPages at 5: page 1 disables First and Prev and enables Next and
            // Last, and page 5 does the reverse. Prev always follows First, and Next always
            // follows Last.
            lbCurrentPage.Text = e.NewPageNumber.ToString();
            btnFirstPage.Enabled = e.NewPageNumber > 1;
            btnPrevPage.Enabled = btnFirstPage.Enabled;
            btnLastPage.Enabled = e.NewPageNumber < TotalPages;
            btnNextPage.Enabled = btnLastPage.Enabled;
        }

        /// <summary>
        /// Runs on every selection, including the ones made in code.
        /// </summary>
        private void cbZoom_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected index is used directly as the ZoomLevels position, so the two lists
            // must line up.
            CrViewer.Zoom(ZoomLevels[cbZoom.SelectedIndex]);
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            // The stored orientation is reapplied before printing, which includes any change made
            // in printer setup.
            if (PaperOrientation != PaperOrientation.DefaultPaperOrientation)
            {
                CrDocument.PrintOptions.PaperOrientation = PaperOrientation;
            }

            // The print dialog starts from the report's current print options, and its page range
            // runs up to the counted total.
            printDialog1.PrinterSettings.FromPage = 0;
            printDialog1.PrinterSettings.ToPage = TotalPages;
            CrDocument.PrintOptions.CopyTo(printDialog1.PrinterSettings, pageSetupDialog1.PageSettings);
            DialogResult dlgResult = printDialog1.ShowDialog(this);
            if (dlgResult == DialogResult.OK)
            {
                // Prints with whatever printer, pages and paper the user left in the dialog.
                CrDocument.PrintToPrinter(printDialog1.PrinterSettings, pageSetupDialog1.PageSettings, false);
            }
        }

        /// <summary>
        /// 获取导出文件名
        /// </summary>
        /// <param name="type"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool ExportFileName(ExportFormatType type, out string fileName)
        {
            // Stays empty when the user cancels.
            fileName = "";

            // Sets the save dialog's title, extension and filter for the format. Any other format
            // throws before the dialog opens.
            switch (type)
            {
                case ExportFormatType.PortableDocFormat: //PDF
                    saveDlg.Title = "Save report as PDF file";
                    saveDlg.DefaultExt = "pdf";
                    saveDlg.Filter = "Adobe PDF File(*.pdf)|*.pdf";
                    break;
                case ExportFormatType.Excel:
                case ExportFormatType.ExcelRecord: //Excel
                    saveDlg.Title = "Save report as Excel file";
                    saveDlg.DefaultExt = "xls";
                    saveDlg.Filter = "Excel File(*.xls)|*.xls";
                    break;
                case ExportFormatType.WordForWindows:  //Word
                    saveDlg.Title = "Save report as Word file";
                    saveDlg.DefaultExt = "doc";
                    saveDlg.Filter = "Word File(*.doc)|*.doc";
                    break;
                case ExportFormatType.HTML40: //Html
                    saveDlg.Title = "Save report as HTML file";
                    saveDlg.DefaultExt = "htm";
                    saveDlg.Filter = "HTML File(*.htm)|*.htm";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("No such export format");
            }

            // Suggests the report's own file name with the format's extension: "sales.rpt" becomes
            // "sales.pdf".
            saveDlg.FileName = Path.ChangeExtension(Path.GetFileName(this.ReportFileName), saveDlg.DefaultExt);
            if (saveDlg.ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            fileName = saveDlg.FileName;
            return true;
        }

        /// <summary>
        /// 导文文件
        /// </summary>
        /// <param name="type"></param>
        private void ExportToFile(ExportFormatType type)
        {
            string fileName;
            // Cancelling the save dialog ends the export without a message.
            if (!ExportFileName(type, out fileName)) return;

            try
            {
                

                Cursor.Current = Cursors.WaitCursor;
                // Writes the whole report in the chosen format. On failure the message shows the
                // exception text.
                CrDocument.ExportToDisk(type, fileName);

                MessageBox.Show("Exporting is completed.\nFile name is \"" + fileName + "\" ", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Cursor.Current = Cursors.Default;
            }
            catch (Exception e)
            {
                MessageBox.Show("Error!\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;

            }
        }
        
        private void btnExportPDF_Click(object sender, EventArgs e)
        {
            this.ExportToFile(ExportFormatType.PortableDocFormat);
        }

        private void btnExportExcel_Click(object sender, EventArgs e)
        {
            this.ExportToFile(ExportFormatType.Excel);
        }
        private void btnExportWord_Click(object sender, EventArgs e)
        {
            this.ExportToFile(ExportFormatType.WordForWindows);
        }
        private void btnExportExcelDataOnly_Click(object sender, EventArgs e)
        {
            this.ExportToFile(ExportFormatType.ExcelRecord);
        }

        

        /// <summary>
        /// Closing runs the FormClosing handler, which does the cleanup.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void CRViewerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The document is closed first, so the report and data files it opened can be deleted.
            CrDocument.Close();

            // Tries deleting up to 3 times. After a pass, if any file marked for deletion still
            // exists, it waits 500 ms and tries again, so the close can take about 1.5 s at most.
            // An exception ends that pass in the same way: it waits 500 ms and the loop goes on.
            for (int ii = 0; ii < 3; ii++)
            {
                try
                {
                    if (DeleteDataFile == true && MdbFileName.Length > 0)
                    {
                        if (System.IO.File.Exists(MdbFileName))
                        {
                            System.IO.File.Delete(MdbFileName);
                        }
                    }
                    if (DeleteReportFile == true && ReportFileName.Length > 0)
                    {
                        if (System.IO.File.Exists(ReportFileName))
                        {
                            System.IO.File.Delete(ReportFileName);
                        }
                    }
                    if (DeleteParamFile == true && ParamFileName.Length > 0)
                    {
                        if (System.IO.File.Exists(ParamFileName))
                        {
                            System.IO.File.Delete(ParamFileName);
                        }
                    }

                    if ((DeleteDataFile == true && MdbFileName.Length > 0 && System.IO.File.Exists(MdbFileName)) ||
                         (DeleteReportFile == true && ReportFileName.Length > 0 && System.IO.File.Exists(ReportFileName)) ||
                         (DeleteParamFile == true && ParamFileName.Length > 0 && System.IO.File.Exists(ParamFileName)))
                    {
                        Thread.Sleep(500);
                    }
                    else
                    {
                        break;
                    }
                }
                catch
                {
                    Thread.Sleep(500);
                }
            }

            // The form is hidden and IsBusy cleared whether or not the files could be removed.
            this.Hide();
            this.IsBusy = false;
        }

        private void CRViewerForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// KeyPreview is on, so these keys reach the form before the child controls do. Each
        /// shortcut acts only when its button is enabled, and it is marked handled in either case.
        /// </summary>
        private void CRViewerForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    if (btnClose.Enabled) btnClose_Click(sender, e);
                    e.Handled = true;
                    break;

                case Keys.Home:
                    if (btnFirstPage.Enabled) JumpPage(btnFirstPage, e);
                    e.Handled = true;
                    break;

                case Keys.End:
                    if (btnLastPage.Enabled) JumpPage(btnLastPage, e);
                    e.Handled = true;
                    break;

                case Keys.PageUp:
                    if (btnPrevPage.Enabled) JumpPage(btnPrevPage, e);
                    e.Handled = true;
                    break;

                case Keys.PageDown:
                    if (btnNextPage.Enabled) JumpPage(btnNextPage, e);
                    e.Handled = true;
                    break;

                case Keys.P:
                    if (btnPrint.Enabled) btnPrint_Click(sender, e);
                    e.Handled = true;
                    break;

                case Keys.D:
                    if (btnExportPDF.Enabled) btnExportPDF_Click(sender, e);
                    e.Handled = true;
                    break;

                case Keys.E:
                    if (btnExportExcel.Enabled) btnExportExcel_Click(sender, e);
                    e.Handled = true;
                    break;

                case Keys.W:
                    if (btnExportWord.Enabled) btnExportWord_Click(sender, e);
                    e.Handled = true;
                    break;
            }
            
        }

        /// <summary>
        /// PrinterSelection starts from the report's current printer, paper and orientation.
        /// Nothing changes unless it returns OK.
        /// </summary>
        private void btnPrinteSetup_Click(object sender, EventArgs e)
        {
            PrinterSelection pfDlg = new PrinterSelection();
            pfDlg.PrinterName = CrDocument.PrintOptions.PrinterName;
            pfDlg.PaperSize = (int)CrDocument.PrintOptions.PaperSize;
            pfDlg.PaperOrientation = CrDocument.PrintOptions.PaperOrientation;

            if (pfDlg.ShowDialog() == DialogResult.OK)
            {
                Application.DoEvents();
                Cursor.Current = Cursors.WaitCursor;

                try
                {
                    CrDocument.PrintOptions.PrinterName = pfDlg.PrinterName;
                    // No custom size is passed here, so only a paper name found on the chosen
                    // printer gives a non-zero size.
                    CrDocument.PrintOptions.PaperSize = GetPapersizeID(pfDlg.PrinterName, pfDlg.PaperName, 0, 0);
                    CrDocument.PrintOptions.PaperOrientation = pfDlg.PaperOrientation;
                    // The form field is updated as well, so a later print keeps the chosen
                    // orientation.
                    PaperOrientation = pfDlg.PaperOrientation;

                    // The report is refreshed so it reflows for the new paper, and then the zoom
                    // chosen in the combo box is applied again.
                    CrViewer.RefreshReport();
                    CrViewer.Zoom(0);
                    CrViewer.Zoom(ZoomLevels[cbZoom.SelectedIndex]);
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// 获取纸张ID
        /// </summary>
        /// <param name="PrinterName"></param>
        /// <param name="PaperSizeName"></param>
        /// <param name="customPaperWidth"></param>
        /// <param name="customPaperHeight"></param>
        /// <returns></returns>
        private CrystalDecisions.Shared.PaperSize GetPapersizeID(string PrinterName,string PaperSizeName,int customPaperWidth,int customPaperHeight)
        {
            // Finds the printer's paper whose name matches exactly, taking the first match. With
            // no match and no positive custom width and height, it returns 0 cast to the Crystal
            // paper size type.
            PrintDocument prt = new PrintDocument();
            int size = 0;
            
            prt.PrinterSettings.PrinterName = PrinterName;

            for (int p = 0; p < prt.PrinterSettings.PaperSizes.Count; p++)
            {
                if (prt.PrinterSettings.PaperSizes[p].PaperName == PaperSizeName)
                {
                    // The kind is read from the paper's raw kind.
                    size = prt.PrinterSettings.PaperSizes[p].RawKind;
                    break;
                }
            }

            // The fallback is used only when no paper name matched and both custom dimensions are
            // positive; it takes the raw kind of a new size built from them.
            if (size == 0 && customPaperWidth > 0 && customPaperHeight > 0)
            {
                System.Drawing.Printing.PaperSize customPaperSize = new System.Drawing.Printing.PaperSize(PaperSizeName,customPaperWidth, customPaperHeight);
                size = customPaperSize.RawKind;
            }

            return (CrystalDecisions.Shared.PaperSize)size;
        }

        /// <summary>
        /// Builds the toolstrip, dialogs and panel, and wires the click, key, load and closing
        /// handlers. The viewer is added later, in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CRViewerForm));
            saveDlg = new SaveFileDialog();
            toolStrip1 = new ToolStrip();
            btnFirstPage = new ToolStripButton();
            btnPrevPage = new ToolStripButton();
            toolStripLabel1 = new ToolStripLabel();
            lbCurrentPage = new ToolStripLabel();
            toolStripLabel3 = new ToolStripLabel();
            lbTotalPages = new ToolStripLabel();
            btnNextPage = new ToolStripButton();
            btnLastPage = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripLabel2 = new ToolStripLabel();
            cbZoom = new ToolStripComboBox();
            toolStripSeparator2 = new ToolStripSeparator();
            btnPrinteSetup = new ToolStripButton();
            btnPrint = new ToolStripButton();
            btnExportPDF = new ToolStripButton();
            btnExportWord = new ToolStripButton();
            btnExportExcel = new ToolStripButton();
            toolStripSeparator4 = new ToolStripSeparator();
            btnClose = new ToolStripButton();
            printDialog1 = new PrintDialog();
            pageSetupDialog1 = new PageSetupDialog();
            panel1 = new System.Windows.Forms.Panel();
            btnExportExcelDataOnly = new System.Windows.Forms.ToolStripButton();
            toolStrip1.SuspendLayout();
            this.SuspendLayout();
            toolStrip1.Font = new Font("Arial", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            toolStrip1.ImageScalingSize = new Size(24, 24);
            toolStrip1.Items.AddRange(new ToolStripItem[] { btnFirstPage, btnPrevPage, toolStripLabel1, lbCurrentPage, toolStripLabel3, lbTotalPages, btnNextPage, btnLastPage, toolStripSeparator1, toolStripLabel2, cbZoom, toolStripSeparator2, btnPrinteSetup, btnPrint, btnExportPDF,btnExportWord, btnExportExcel,btnExportExcelDataOnly, toolStripSeparator4, btnClose });
            toolStrip1.Location = new Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size(923, 31);
            toolStrip1.TabIndex = 7;
            toolStrip1.Text = "toolStrip1";
            btnFirstPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnFirstPage.Enabled = false;
            btnFirstPage.Font = new Font("Tahoma", 10F);
            btnFirstPage.Image = (Image)resources.GetObject("btnFirstPage.Image");
            btnFirstPage.ImageTransparentColor = System.Drawing.Color.White;
            btnFirstPage.Name = "btnFirstPage";
            btnFirstPage.Size = new Size(28, 28);
            btnFirstPage.Text = "First";
            btnFirstPage.ToolTipText = "Show first page (Home)";
            btnFirstPage.Click += JumpPage;
            btnPrevPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnPrevPage.Enabled = false;
            btnPrevPage.Font = new Font("Tahoma", 10F);
            btnPrevPage.Image = (Image)resources.GetObject("btnPrevPage.Image");
            btnPrevPage.ImageTransparentColor = System.Drawing.Color.White;
            btnPrevPage.Name = "btnPrevPage";
            btnPrevPage.Size = new Size(28, 28);
            btnPrevPage.Text = "Prev";
            btnPrevPage.ToolTipText = "Show previous page (PgUp)";
            btnPrevPage.Click += JumpPage;
            toolStripLabel1.Font = new Font("Tahoma", 10F);
            toolStripLabel1.Name = "toolStripLabel1";
            toolStripLabel1.Size = new Size(38, 28);
            toolStripLabel1.Text = "Page";
            lbCurrentPage.BackColor = SystemColors.Control;
            lbCurrentPage.Font = new Font("Tahoma", 12F);
            lbCurrentPage.ForeColor = System.Drawing.Color.Blue;
            lbCurrentPage.Name = "lbCurrentPage";
            lbCurrentPage.Size = new Size(18, 28);
            lbCurrentPage.Text = "0";
            toolStripLabel3.Font = new Font("Tahoma", 10F);
            toolStripLabel3.Name = "toolStripLabel3";
            toolStripLabel3.Size = new Size(20, 28);
            toolStripLabel3.Text = "of";
            lbTotalPages.Font = new Font("Tahoma", 12F);
            lbTotalPages.ForeColor = System.Drawing.Color.Blue;
            lbTotalPages.Name = "lbTotalPages";
            lbTotalPages.Size = new Size(18, 28);
            lbTotalPages.Text = "0";
            btnNextPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnNextPage.Enabled = false;
            btnNextPage.Font = new Font("Tahoma", 10F);
            btnNextPage.Image = (Image)resources.GetObject("btnNextPage.Image");
            btnNextPage.ImageTransparentColor = System.Drawing.Color.White;
            btnNextPage.Name = "btnNextPage";
            btnNextPage.Size = new Size(28, 28);
            btnNextPage.Text = "Next";
            btnNextPage.ToolTipText = "Show next page (PgDn)";
            btnNextPage.Click += JumpPage;
            btnLastPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnLastPage.Enabled = false;
            btnLastPage.Font = new Font("Tahoma", 10F);
            btnLastPage.Image = (Image)resources.GetObject("btnLastPage.Image");
            btnLastPage.ImageTransparentColor = System.Drawing.Color.White;
            btnLastPage.Name = "btnLastPage";
            btnLastPage.Size = new Size(28, 28);
            btnLastPage.Text = "Last";
            btnLastPage.ToolTipText = "Show last page (End)";
            btnLastPage.Click += JumpPage;
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(6, 31);
            toolStripLabel2.Font = new Font("Tahoma", 10F);
            toolStripLabel2.Name = "toolStripLabel2";
            toolStripLabel2.Size = new Size(44, 28);
            toolStripLabel2.Text = "Zoom";
            cbZoom.DropDownStyle = ComboBoxStyle.DropDownList;
            cbZoom.Font = new Font("Tahoma", 10F);
            cbZoom.Items.AddRange(new object[] { "400%", "300%", "200%", "100%", "75%", "50%", "25%", "Fit Width", "Fit Page" });
            cbZoom.MaxDropDownItems = 10;
            cbZoom.Name = "cbZoom";
            cbZoom.Size = new Size(100, 31);
            cbZoom.SelectedIndexChanged += new EventHandler(cbZoom_SelectedIndexChanged);
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(6, 31);
            btnPrinteSetup.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnPrinteSetup.Image = (Image)resources.GetObject("btnPrinteSetup.Image");
            btnPrinteSetup.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnPrinteSetup.Name = "btnPrinteSetup";
            btnPrinteSetup.Size = new Size(28, 28);
            btnPrinteSetup.Text = "Printer Setup";
            btnPrinteSetup.ToolTipText = "Printer Setup";
            btnPrinteSetup.Click += new EventHandler(btnPrinteSetup_Click);
            btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnPrint.Font = new Font("Tahoma", 10F);
            btnPrint.Image = (Image)resources.GetObject("btnPrint.Image");
            btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnPrint.Name = "btnPrint";
            btnPrint.Size = new Size(28, 28);
            btnPrint.Text = "Print";
            btnPrint.ToolTipText = "Print Report (P)";
            btnPrint.Click += new EventHandler(btnPrint_Click);
            btnExportPDF.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnExportPDF.Font = new Font("Tahoma", 10F);
            btnExportPDF.Image = (Image)resources.GetObject("btnExportPDF.Image");
            btnExportPDF.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            btnExportPDF.Name = "btnExportPDF";
            btnExportPDF.Size = new Size(28, 28);
            btnExportPDF.Text = "PDF";
            btnExportPDF.ToolTipText = "Save report as Adobe PDF file (D)";
            btnExportPDF.Click += new EventHandler(btnExportPDF_Click);
            btnExportWord.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnExportWord.Font = new Font("Tahoma", 10F);
            btnExportWord.Image = (Image)resources.GetObject("btnExportWord.Image");
            btnExportWord.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnExportWord.Name = "btnExportWord";
            btnExportWord.Size = new Size(28, 28);
            btnExportWord.Text = "Word";
            btnExportWord.ToolTipText = "Save report as Word file (W)";
            btnExportWord.Click += new EventHandler(btnExportWord_Click);
            btnExportExcel.Font = new Font("Tahoma", 10F);
            btnExportExcel.Image = (Image)resources.GetObject("btnExportExcel.Image");
            btnExportExcel.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnExportExcel.Name = "btnExportExcel";
            btnExportExcel.Size = new Size(68, 28);
            btnExportExcel.Text = "Excel";
            btnExportExcel.ToolTipText = "Save report as Excel file (E)";
            btnExportExcel.Click += new EventHandler(btnExportExcel_Click);
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new Size(6, 31);
            btnClose.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnClose.Font = new Font("Tahoma", 10F);
            btnClose.Image = (Image)resources.GetObject("btnClose.Image");
            btnClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(28, 28);
            btnClose.Text = "Close";
            btnClose.ToolTipText = "Close Window (Esc)";
            btnClose.Click += new EventHandler(btnClose_Click);
            printDialog1.AllowCurrentPage = true;
            printDialog1.AllowSelection = true;
            printDialog1.AllowSomePages = true;
            printDialog1.UseEXDialog = true;
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 31);
            panel1.Name = "panel1";
            panel1.Size = new Size(923, 669);
            panel1.TabIndex = 8;
            btnExportExcelDataOnly.Font = new Font("Tahoma", 10F);
            btnExportExcelDataOnly.Image = (Image)resources.GetObject("btnExportExcelDataOnly.Image");
            btnExportExcelDataOnly.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnExportExcelDataOnly.Name = "btnExportExcelDataOnly";
            btnExportExcelDataOnly.Size = new Size(143, 28);
            btnExportExcelDataOnly.Text = "Excel (Data Only)";
            btnExportExcelDataOnly.ToolTipText = "Save report as Excel file (E)";
            btnExportExcelDataOnly.Click += new EventHandler(btnExportExcelDataOnly_Click);
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(923, 700);
            Controls.Add(panel1);
            Controls.Add(toolStrip1);
            DoubleBuffered = true;
            Font = new Font("Tahoma", 10F);
            KeyPreview = true;
            Margin = new Padding(3, 4, 3, 4);
            Name = "CRViewerForm";
            StartPosition = FormStartPosition.Manual;
            Text = "Report Preview";
            TopMost = true;
            WindowState = FormWindowState.Maximized;
            FormClosing += new FormClosingEventHandler(CRViewerForm_FormClosing);
            FormClosed += new FormClosedEventHandler(CRViewerForm_FormClosed);
            Load += new EventHandler(CRViewerForm_Load);
            KeyDown += new KeyEventHandler(CRViewerForm_KeyDown);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Frees the components container, when there is one, before the base form disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
