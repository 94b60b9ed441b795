using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CRAX.Tests
{
    /// <summary>
    /// Runs each test in an empty folder holding report.rpt, a three-page report with parameter
    /// Customer in the main report and Period in subreport Totals, and disposes the forms it
    /// opened.
    /// </summary>
    public abstract class ViewerTest : IDisposable
    {
        private readonly string startFolder = Directory.GetCurrentDirectory();
        private readonly List<Form> forms = new List<Form>();
        /// <summary>
        /// One folder for every test, emptied before each: Mono's save dialog opens in the
        /// folder it last saved into.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "crax-tests");

        /// <summary>
        /// The texts of the dialogs that the last Show answered.
        /// </summary>
        protected List<string> Shown;

        protected ViewerTest()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
            File.WriteAllText("report.rpt", "Title {?Customer}\n[Page]\nSecond\n[Subreport Totals]\nTotal {?Period}\n[Page]\nThird\n");
        }

        public void Dispose()
        {
            foreach (Form form in forms)
            {
                form.Dispose();
            }
            Directory.SetCurrentDirectory(startFolder);
        }

        /// <summary>
        /// Does a calling program's part: GetInstance, report.rpt, the fields that set sets, then
        /// ShowReport, with its message boxes answered into Shown.
        /// </summary>
        protected CRViewerForm Show(Action<CRViewerForm> set = null)
        {
            CRViewerForm form = CRViewerForm.GetInstance();
            forms.Add(form);
            form.ReportFileName = "report.rpt";
            if (set != null)
            {
                set(form);
            }
            Shown = Answer(form.ShowReport);
            return form;
        }

        /// <summary>
        /// Shows the report with the fields that set sets, and checks that ShowReport showed only
        /// message and no window.
        /// </summary>
        protected void AssertRefused(Action<CRViewerForm> set, string message)
        {
            CRViewerForm form = Show(set);
            Assert.Equal(new[] { message }, Shown);
            Assert.False(form.Visible);
        }

        /// <summary>
        /// Runs action while a timer answers each modal dialog that it opens, with its
        /// AcceptButton, or with its CancelButton when answer returns false. Returns each
        /// dialog's texts.
        /// </summary>
        protected static List<string> Answer(Action action, Func<Form, bool> answer = null)
        {
            List<string> shown = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form dialog in Application.OpenForms)
                {
                    if (dialog.Modal && dialog.Visible)
                    {
                        timer.Stop();
                        shown.Add(Texts(dialog));
                        bool accept = answer == null || answer(dialog);
                        (accept ? dialog.AcceptButton : dialog.CancelButton).PerformClick();
                        timer.Start();
                        return;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return shown;
        }

        /// <summary>
        /// A message box's text; else the control's text, its items and its children's texts.
        /// </summary>
        private static string Texts(Control control)
        {
            FieldInfo message = control.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (message != null)
            {
                return (string)message.GetValue(control);
            }
            string texts = control.Text;
            if (control is ComboBox)
            {
                foreach (object item in (control as ComboBox).Items)
                {
                    texts += "|" + item;
                }
            }
            foreach (Control child in control.Controls)
            {
                texts += "|" + Texts(child);
            }
            return texts;
        }

        /// <summary>
        /// Raises the form's KeyDown, as a key pressed anywhere in it does: KeyPreview is on.
        /// Mono's SendKeys reaches only the active window, and Xvfb has no window manager to
        /// make one active.
        /// </summary>
        protected static void Press(Form form, Keys key)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(key) });
        }

        protected static ToolStripItem Item(Form form, string name)
        {
            return Find<ToolStrip>(form).Items[name];
        }

        protected static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        protected static ReportDocument Document(Form form)
        {
            return (ReportDocument)Find<CrystalReportViewer>(form).ReportSource;
        }

        /// <summary>
        /// The viewer's current page.
        /// </summary>
        protected static Control Page(Form form)
        {
            return Find<TabPage>(form).Controls[0];
        }
    }
}
