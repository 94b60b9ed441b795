// Stand-in for the Crystal Reports runtime (CrystalDecisions.Windows.Forms), which can't be had
// here. The viewer shows the text report of Engine.cs one page at a time, as a white sheet of the
// report's paper size.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace CrystalDecisions.Windows.Forms
{
    public delegate void NavigateEventHandler(object source, NavigateEventArgs e);

    public delegate void ExceptionEventHandler(object source, ExceptionEventArgs e);

    /// <summary>
    /// The page that the viewer has just shown.
    /// </summary>
    public class NavigateEventArgs : EventArgs
    {
        public NavigateEventArgs(int newPageNumber)
        {
            NewPageNumber = newPageNumber;
        }

        public int NewPageNumber { get; private set; }
    }

    /// <summary>
    /// The exception that refreshing or rendering the report threw.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// The panel that holds the viewer's tab control.
    /// </summary>
    public class PageView : Panel
    {
    }

    /// <summary>
    /// Shows a ReportDocument one page at a time.
    /// </summary>
    public class CrystalReportViewer : UserControl
    {
        private PageView pageView;
        private TabControl tabControl;
        private TabPage tabPage;
        private PageControl page;
        private List<string> pages = new List<string>();
        private int currentPage = 0;
        private int zoomLevel = 100;

        public CrystalReportViewer()
        {
            InitializeComponent();
        }

        public event NavigateEventHandler Navigate;

        public event ExceptionEventHandler Error;

        public int ActiveViewIndex { get; set; }

        public bool DisplayBackgroundEdge { get; set; }

        public bool DisplayStatusBar { get; set; }

        public bool DisplayToolbar { get; set; }

        public bool EnableDrillDown { get; set; }

        public bool EnableToolTips { get; set; }

        public bool ReuseParameterValuesOnRefresh { get; set; }

        public string SelectionFormula { get; set; }

        public string ViewTimeSelectionFormula { get; set; }

        public ToolPanelViewType ToolPanelView { get; set; }

        public object ReportSource { get; set; }

        /// <summary>
        /// Refreshes the document, renders its pages and shows page 1. A failure raises Error
        /// instead of throwing.
        /// </summary>
        public void RefreshReport()
        {
            try
            {
                ReportDocument document = (ReportDocument)ReportSource;
                document.OnRefreshReport();
                pages = document.Render();
                ShowPage(1);
            }
            catch (Exception exp)
            {
                if (Error != null)
                {
                    Error(this, new ExceptionEventArgs(exp));
                }
            }
        }

        public void ShowFirstPage()
        {
            ShowPage(1);
        }

        public void ShowPreviousPage()
        {
            ShowPage(currentPage - 1);
        }

        public void ShowNextPage()
        {
            ShowPage(currentPage + 1);
        }

        public void ShowLastPage()
        {
            ShowPage(pages.Count);
        }

        public int GetCurrentPageNumber()
        {
            return currentPage;
        }

        /// <summary>
        /// 1 fits the page's width, 2 the whole page; any other value is a percentage.
        /// </summary>
        public void Zoom(int zoomLevel)
        {
            this.zoomLevel = zoomLevel;
            LayoutPage();
        }

        /// <summary>
        /// Shows page number, kept within the page count, and raises Navigate.
        /// </summary>
        private void ShowPage(int number)
        {
            if (pages.Count == 0)
            {
                return;
            }
            currentPage = Math.Max(1, Math.Min(number, pages.Count));
            page.Text = pages[currentPage - 1];
            LayoutPage();
            if (Navigate != null)
            {
                Navigate(this, new NavigateEventArgs(currentPage));
            }
        }

        /// <summary>
        /// Sizes the page to the report's paper times the zoom, at 96 pixels an inch.
        /// </summary>
        private void LayoutPage()
        {
            ReportDocument document = ReportSource as ReportDocument;
            Size paper = (document == null ? new PrintOptions() : document.PrintOptions).PageSize;
            float width = paper.Width * 0.96f;
            float height = paper.Height * 0.96f;
            Size area = tabPage.ClientSize;
            float scale = zoomLevel / 100f;
            if (zoomLevel == 1)
            {
                scale = area.Width / width;
            }
            else if (zoomLevel == 2)
            {
                scale = Math.Min(area.Width / width, area.Height / height);
            }
            page.ZoomScale = scale;
            page.Size = new Size((int)(width * scale), (int)(height * scale));
            page.Invalidate();
        }

        private void InitializeComponent()
        {
            pageView = new PageView();
            tabControl = new TabControl();
            tabPage = new TabPage();
            page = new PageControl();
            SuspendLayout();
            page.Location = new Point(0, 0);
            page.Name = "page";
            tabPage.AutoScroll = true;
            tabPage.BackColor = Color.Gray;
            tabPage.Name = "tabPage";
            tabPage.Controls.Add(page);
            tabPage.Resize += delegate(object sender, EventArgs e) { LayoutPage(); };
            tabControl.Dock = DockStyle.Fill;
            tabControl.Name = "tabControl";
            tabControl.TabPages.Add(tabPage);
            pageView.BorderStyle = BorderStyle.FixedSingle;
            pageView.Dock = DockStyle.Fill;
            pageView.Name = "pageView";
            pageView.Controls.Add(tabControl);
            Controls.Add(pageView);
            Name = "CrystalReportViewer";
            ResumeLayout(false);
        }

        /// <summary>
        /// The current page: a white sheet with the page's text, drawn at the zoom's scale.
        /// </summary>
        private class PageControl : Control
        {
            public float ZoomScale = 1;

            public PageControl()
            {
                DoubleBuffered = true;
                BackColor = Color.White;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                using (Font font = new Font("Arial", Math.Max(1f, 10f * ZoomScale)))
                {
                    e.Graphics.DrawString(Text, font, Brushes.Black, 48 * ZoomScale, 48 * ZoomScale);
                }
                e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
            }
        }
    }
}
