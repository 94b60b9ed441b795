using System;
using System.Reflection;
using System.Windows.Forms;

namespace CRAX.Examples
{
    /// <summary>
    /// Does a calling program's part: each argument Name=Value sets the viewer's public field of
    /// that name, for example ReportFileName=sample.rpt or PaperOrientation=Landscape; then the
    /// report is shown until the viewer is closed.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            CRViewerForm viewer = CRViewerForm.GetInstance();
            foreach (string arg in args)
            {
                int kp = arg.IndexOf('=');
                FieldInfo field = typeof(CRViewerForm).GetField(arg.Substring(0, kp));
                string value = arg.Substring(kp + 1);
                field.SetValue(viewer, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value) : Convert.ChangeType(value, field.FieldType));
            }

            viewer.ShowReport();
            if (viewer.Visible)
            {
                Application.Run(viewer);
            }
        }
    }
}
