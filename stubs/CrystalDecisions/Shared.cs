// Stand-in for the Crystal Reports runtime (CrystalDecisions.Shared), which can't be had here.
// It holds only the types that CRAX uses; see Engine.cs for the text report it reads.
namespace CrystalDecisions.Shared
{
    /// <summary>
    /// The orientation of the report's paper.
    /// </summary>
    public enum PaperOrientation
    {
        DefaultPaperOrientation = 0,
        Portrait = 1,
        Landscape = 2
    }

    /// <summary>
    /// The report's paper. Other values arrive as System.Drawing.Printing paper kinds cast from
    /// int.
    /// </summary>
    public enum PaperSize
    {
        DefaultPaperSize = 0
    }

    /// <summary>
    /// The formats that ReportDocument.ExportToDisk is asked for. The stand-in writes plain text
    /// for each of them.
    /// </summary>
    public enum ExportFormatType
    {
        WordForWindows,
        Excel,
        PortableDocFormat,
        HTML40,
        ExcelRecord
    }

    /// <summary>
    /// The viewer's tool panel.
    /// </summary>
    public enum ToolPanelViewType
    {
        None
    }
}
