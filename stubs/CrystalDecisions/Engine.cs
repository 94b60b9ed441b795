// Stand-in for the Crystal Reports runtime (CrystalDecisions.CrystalReports.Engine), which can't
// be had here. It reads no real .rpt file. Its report is a plain text file: each line is a line of
// the report; a line that is exactly [Page] starts a new page; a line [Subreport NAME] starts
// subreport NAME, and the lines after it, to the next such line or the end, belong to it. {?NAME}
// in a line is parameter field NAME of the report or subreport that the line belongs to; it shows
// the value set for it, and nothing while none is.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    /// <summary>
    /// A text report, or one of its subreports.
    /// </summary>
    public class ReportDocument
    {
        private static readonly Regex ParameterPattern = new Regex(@"\{\?([^}]*)\}");

        /// <summary>
        /// The report's lines in file order, each with the report or subreport it belongs to.
        /// The [Subreport NAME] lines themselves are not kept.
        /// </summary>
        private List<KeyValuePair<ReportDocument, string>> lines = new List<KeyValuePair<ReportDocument, string>>();
        private Dictionary<string, object> values = new Dictionary<string, object>();
        private bool loaded = false;

        public ReportDocument()
        {
            Name = "";
            ParameterFields = new ParameterFields(this);
            Subreports = new List<ReportDocument>();
            DataSourceConnections = new List<DataSourceConnection>();
            PrintOptions = new PrintOptions();
        }

        /// <summary>
        /// Raised each time the viewer refreshes the report, before it renders it.
        /// </summary>
        public event EventHandler RefreshReport;

        public string FileName { get; set; }

        /// <summary>
        /// A subreport's name; "" for the main report.
        /// </summary>
        public string Name { get; private set; }

        public ParameterFields ParameterFields { get; private set; }

        public List<ReportDocument> Subreports { get; private set; }

        /// <summary>
        /// One connection for the main report and one for each subreport.
        /// </summary>
        public List<DataSourceConnection> DataSourceConnections { get; private set; }

        public PrintOptions PrintOptions { get; private set; }

        /// <summary>
        /// Reads the text report at path; throws when it can't be read.
        /// </summary>
        public void Load(string path)
        {
            string[] text = File.ReadAllLines(path);
            Close();
            FileName = path;
            ReportDocument owner = this;
            DataSourceConnections.Add(new DataSourceConnection());
            foreach (string line in text)
            {
                if (line.StartsWith("[Subreport ") && line.EndsWith("]"))
                {
                    owner = new ReportDocument();
                    owner.Name = line.Substring(11, line.Length - 12);
                    Subreports.Add(owner);
                    DataSourceConnections.Add(new DataSourceConnection());
                }
                else
                {
                    lines.Add(new KeyValuePair<ReportDocument, string>(owner, line));
                }
            }
            loaded = true;
        }

        /// <summary>
        /// Lets the report go: its lines, subreports, connections and parameter values.
        /// </summary>
        public void Close()
        {
            lines.Clear();
            values.Clear();
            Subreports.Clear();
            DataSourceConnections.Clear();
            loaded = false;
        }

        public void SetParameterValue(string name, object value)
        {
            values[name] = value;
        }

        public void SetParameterValue(string name, object value, string subreportName)
        {
            FindReport(subreportName).values[name] = value;
        }

        /// <summary>
        /// Writes the rendered pages as plain text, whatever the format, one form feed between
        /// pages: this stand-in makes no real PDF, Word or Excel file.
        /// </summary>
        public void ExportToDisk(ExportFormatType formatType, string fileName)
        {
            File.WriteAllText(fileName, string.Join("\f", Render().ToArray()));
        }

        /// <summary>
        /// Prints the rendered pages with these settings, one sheet a page: only FromPage to
        /// ToPage when PrintRange is SomePages.
        /// </summary>
        public void PrintToPrinter(PrinterSettings printerSettings, PageSettings pageSettings, bool collated)
        {
            List<string> pages = Render();
            int next = 1;
            int last = pages.Count;
            if (printerSettings.PrintRange == PrintRange.SomePages)
            {
                next = Math.Max(1, printerSettings.FromPage);
                last = Math.Min(pages.Count, printerSettings.ToPage);
            }
            printerSettings.Collate = collated;

            using (PrintDocument document = new PrintDocument())
            using (Font font = new Font("Arial", 10))
            {
                document.DocumentName = Path.GetFileName(FileName);
                document.PrinterSettings = printerSettings;
                document.DefaultPageSettings = pageSettings;
                document.PrintController = new StandardPrintController();
                document.PrintPage += delegate(object sender, PrintPageEventArgs e)
                {
                    e.Graphics.DrawString(pages[next - 1], font, Brushes.Black, e.MarginBounds);
                    next++;
                    e.HasMorePages = next <= last;
                };
                if (next <= last)
                {
                    document.Print();
                }
            }
        }

        internal void OnRefreshReport()
        {
            if (RefreshReport != null)
            {
                RefreshReport(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The text of each page, with every parameter field replaced by its value.
        /// </summary>
        internal List<string> Render()
        {
            if (!loaded)
            {
                throw new InvalidOperationException("No report is loaded.");
            }

            List<string> pages = new List<string>();
            StringBuilder page = new StringBuilder();
            foreach (KeyValuePair<ReportDocument, string> line in lines)
            {
                if (line.Value == "[Page]")
                {
                    pages.Add(page.ToString());
                    page.Length = 0;
                    continue;
                }
                Dictionary<string, object> ownerValues = line.Key.values;
                page.AppendLine(ParameterPattern.Replace(line.Value, m => ownerValues.ContainsKey(m.Groups[1].Value) ? Convert.ToString(ownerValues[m.Groups[1].Value]) : ""));
            }
            pages.Add(page.ToString());
            return pages;
        }

        /// <summary>
        /// This report when reportName is "", else its subreport reportName; null when there is
        /// no such subreport.
        /// </summary>
        internal ReportDocument FindReport(string reportName)
        {
            return reportName == "" ? this : Subreports.Find(s => s.Name == reportName);
        }

        /// <summary>
        /// True when a line that belongs to report names parameter field name.
        /// </summary>
        internal bool HasParameter(ReportDocument report, string name)
        {
            foreach (KeyValuePair<ReportDocument, string> line in lines)
            {
                if (line.Key != report)
                {
                    continue;
                }
                foreach (Match m in ParameterPattern.Matches(line.Value))
                {
                    if (m.Groups[1].Value == name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The parameter fields of a report and its subreports.
    /// </summary>
    public class ParameterFields
    {
        private ReportDocument document;

        internal ParameterFields(ReportDocument document)
        {
            this.document = document;
        }

        /// <summary>
        /// Field name of the main report when reportName is "", else of subreport reportName;
        /// null when there is no such field.
        /// </summary>
        public ParameterField Find(string name, string reportName)
        {
            ReportDocument report = document.FindReport(reportName);
            return report != null && document.HasParameter(report, name) ? new ParameterField() : null;
        }
    }

    /// <summary>
    /// A parameter field that ParameterFields.Find found.
    /// </summary>
    public class ParameterField
    {
        internal ParameterField()
        {
        }
    }

    /// <summary>
    /// A report's data source: the stand-in opens the database file only to see that it can.
    /// </summary>
    public class DataSourceConnection
    {
        public string ServerName { get; private set; }

        public string DatabaseName { get; private set; }

        public string UserID { get; private set; }

        public string Password { get; private set; }

        /// <summary>
        /// Keeps the four values; throws when the database file can't be opened.
        /// </summary>
        public void SetConnection(string server, string database, string user, string password)
        {
            File.Open(database, FileMode.Open, FileAccess.Read, FileShare.ReadWrite).Dispose();
            ServerName = server;
            DatabaseName = database;
            UserID = user;
            Password = password;
        }
    }

    /// <summary>
    /// The printer and paper that the report is printed on, and that the viewer sizes its page by.
    /// </summary>
    public class PrintOptions
    {
        private CrystalDecisions.Shared.PaperSize paperSize = CrystalDecisions.Shared.PaperSize.DefaultPaperSize;

        /// <summary>
        /// A custom paper's width and height in hundredths of an inch, brought in by CopyFrom;
        /// empty for a paper that has a kind.
        /// </summary>
        private Size customSize = Size.Empty;

        public PrintOptions()
        {
            PrinterName = "";
        }

        public string PrinterName { get; set; }

        /// <summary>
        /// A text report saves no printer.
        /// </summary>
        public string SavedPrinterName
        {
            get { return ""; }
        }

        public CrystalDecisions.Shared.PaperSize PaperSize
        {
            get
            {
                return paperSize;
            }
            set
            {
                paperSize = value;
                if (value != CrystalDecisions.Shared.PaperSize.DefaultPaperSize)
                {
                    customSize = Size.Empty;
                }
            }
        }

        public PaperOrientation PaperOrientation { get; set; }

        public bool DissociatePageSizeAndPrinterPaperSize { get; set; }

        /// <summary>
        /// The page's size in hundredths of an inch: 8.5 by 11 inches unless a custom paper came
        /// in, with the sides swapped for Landscape.
        /// </summary>
        internal Size PageSize
        {
            get
            {
                Size size = customSize.IsEmpty ? new Size(850, 1100) : customSize;
                return PaperOrientation == PaperOrientation.Landscape ? new Size(size.Height, size.Width) : size;
            }
        }

        /// <summary>
        /// Copies the printer name, the orientation and the paper out to the settings.
        /// </summary>
        public void CopyTo(PrinterSettings printerSettings, PageSettings pageSettings)
        {
            if (PrinterName.Length > 0)
            {
                printerSettings.PrinterName = PrinterName;
            }
            if (PaperOrientation != PaperOrientation.DefaultPaperOrientation)
            {
                pageSettings.Landscape = PaperOrientation == PaperOrientation.Landscape;
            }
            if (!customSize.IsEmpty)
            {
                pageSettings.PaperSize = new System.Drawing.Printing.PaperSize("custom", customSize.Width, customSize.Height);
                return;
            }
            if (paperSize == CrystalDecisions.Shared.PaperSize.DefaultPaperSize)
            {
                return;
            }
            foreach (System.Drawing.Printing.PaperSize paper in printerSettings.PaperSizes)
            {
                if (paper.RawKind == (int)paperSize)
                {
                    pageSettings.PaperSize = paper;
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the printer name, the orientation and the paper in from the settings.
        /// </summary>
        public void CopyFrom(PrinterSettings printerSettings, PageSettings pageSettings)
        {
            System.Drawing.Printing.PaperSize paper = pageSettings.PaperSize;
            PrinterName = printerSettings.PrinterName;
            PaperOrientation = pageSettings.Landscape ? PaperOrientation.Landscape : PaperOrientation.Portrait;
            PaperSize = (CrystalDecisions.Shared.PaperSize)paper.RawKind;
            customSize = paper.Kind == PaperKind.Custom ? new Size(paper.Width, paper.Height) : Size.Empty;
        }
    }
}
