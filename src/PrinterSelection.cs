/*
 * A printer setup dialog whose caller sets PrinterName, PaperSize and PaperOrientation, shows it
 * modally and reads PrinterName, PaperName and PaperOrientation back. On Load the printer list is
 * filled and the wanted or default printer is selected, and that selection fills the paper list
 * through cbPrinter_SelectedIndexChanged. EnableOK runs after each of these and on every paper
 * change. Only btnOK_Click writes the out fields; Cancel leaves them as they came in.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using CrystalDecisions.Shared;

namespace CRAX
{
    /// <summary>
    /// Printer setup dialog: the printer, its paper and the orientation that the report is
    /// printed with.
    /// </summary>
    public class PrinterSelection : System.Windows.Forms.Form
    {
        private Label lbPrinter;
        private ComboBox cbPrinter;
        private Label lbPaper;
        private ComboBox cbPaper;
        private RadioButton rbPortrait;
        private RadioButton rbLandscape;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// In: the printer to select, else the default printer. Out: the chosen printer.
        /// </summary>
        public string PrinterName = "";

        /// <summary>
        /// In: the paper kind (RawKind) to select, else the printer's default paper.
        /// </summary>
        public int PaperSize = 0;

        /// <summary>
        /// In: Landscape selects Landscape, any other value Portrait. Out: the chosen orientation.
        /// </summary>
        public PaperOrientation PaperOrientation = PaperOrientation.DefaultPaperOrientation;

        /// <summary>
        /// Out: the chosen paper's PaperName.
        /// </summary>
        public string PaperName = "";

        public PrinterSelection()
        {
            InitializeComponent();
        }

        private void PrinterSelection_Load(object sender, EventArgs e)
        {
            string printer = PrinterName.Length > 0 ? PrinterName : new PrinterSettings().PrinterName;
            foreach (string name in PrinterSettings.InstalledPrinters)
            {
                cbPrinter.Items.Add(name);
            }
            // When the name is in the list, this raises SelectedIndexChanged, which fills the
            // papers; when it is not, nothing is selected and the paper list stays empty.
            cbPrinter.SelectedItem = printer;
            rbLandscape.Checked = PaperOrientation == PaperOrientation.Landscape;
            rbPortrait.Checked = !rbLandscape.Checked;
            // Needed because no SelectedIndexChanged fires when the printer was not found, so OK
            // would otherwise keep its designer state.
            EnableOK(sender, e);
        }

        /// <summary>
        /// Refills the papers of the chosen printer and selects the paper of kind PaperSize, else
        /// the printer's default paper.
        /// </summary>
        private void cbPrinter_SelectedIndexChanged(object sender, EventArgs e)
        {
            PrinterSettings settings = new PrinterSettings();
            settings.PrinterName = (string)cbPrinter.SelectedItem;
            string defaultPaper = settings.DefaultPageSettings.PaperSize.PaperName;
            // Clearing drops the selection to -1, so the loop below starts with no paper chosen.
            cbPaper.Items.Clear();
            foreach (System.Drawing.Printing.PaperSize paper in settings.PaperSizes)
            {
                cbPaper.Items.Add(paper.PaperName);
                // The first paper whose RawKind matches wins; PaperSize 0 asks for no kind.
                if (cbPaper.SelectedIndex < 0 && PaperSize != 0 && paper.RawKind == PaperSize)
                {
                    cbPaper.SelectedIndex = cbPaper.Items.Count - 1;
                }
            }
            if (cbPaper.SelectedIndex < 0)
            {
                // If the default paper's name is not listed either, no paper is selected and OK
                // stays disabled.
                cbPaper.SelectedItem = defaultPaper;
            }
            EnableOK(sender, e);
        }

        /// <summary>
        /// OK is enabled only while a printer and a paper are selected.
        /// </summary>
        private void EnableOK(object sender, EventArgs e)
        {
            btnOK.Enabled = cbPrinter.SelectedIndex >= 0 && cbPaper.SelectedIndex >= 0;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            PrinterName = (string)cbPrinter.SelectedItem;
            PaperName = (string)cbPaper.SelectedItem;
            // Out, the orientation is only ever Portrait or Landscape, never
            // DefaultPaperOrientation.
            PaperOrientation = rbLandscape.Checked ? PaperOrientation.Landscape : PaperOrientation.Portrait;
            // Setting DialogResult closes the modal dialog; Cancel gets its result from
            // btnCancel.DialogResult.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            lbPrinter = new Label();
            cbPrinter = new ComboBox();
            lbPaper = new Label();
            cbPaper = new ComboBox();
            rbPortrait = new RadioButton();
            rbLandscape = new RadioButton();
            btnOK = new Button();
            btnCancel = new Button();
            this.SuspendLayout();
            lbPrinter.Location = new Point(12, 15);
            lbPrinter.Name = "lbPrinter";
            lbPrinter.Size = new Size(80, 23);
            lbPrinter.Text = "Printer";
            cbPrinter.DropDownStyle = ComboBoxStyle.DropDownList;
            cbPrinter.Location = new Point(100, 12);
            cbPrinter.Name = "cbPrinter";
            cbPrinter.Size = new Size(260, 24);
            cbPrinter.TabIndex = 0;
            cbPrinter.SelectedIndexChanged += new EventHandler(cbPrinter_SelectedIndexChanged);
            lbPaper.Location = new Point(12, 51);
            lbPaper.Name = "lbPaper";
            lbPaper.Size = new Size(80, 23);
            lbPaper.Text = "Paper";
            cbPaper.DropDownStyle = ComboBoxStyle.DropDownList;
            cbPaper.Location = new Point(100, 48);
            cbPaper.Name = "cbPaper";
            cbPaper.Size = new Size(260, 24);
            cbPaper.TabIndex = 1;
            cbPaper.SelectedIndexChanged += new EventHandler(EnableOK);
            rbPortrait.Location = new Point(100, 84);
            rbPortrait.Name = "rbPortrait";
            rbPortrait.Size = new Size(120, 24);
            rbPortrait.TabIndex = 2;
            rbPortrait.Text = "Portrait";
            rbLandscape.Location = new Point(230, 84);
            rbLandscape.Name = "rbLandscape";
            rbLandscape.Size = new Size(130, 24);
            rbLandscape.TabIndex = 3;
            rbLandscape.Text = "Landscape";
            btnOK.Location = new Point(180, 124);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 30);
            btnOK.TabIndex = 4;
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(275, 124);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 30);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(374, 168);
            Controls.Add(lbPrinter);
            Controls.Add(cbPrinter);
            Controls.Add(lbPaper);
            Controls.Add(cbPaper);
            Controls.Add(rbPortrait);
            Controls.Add(rbLandscape);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            Font = new Font("Tahoma", 10F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PrinterSelection";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Printer Setup";
            TopMost = true;
            Load += new EventHandler(PrinterSelection_Load);
            this.ResumeLayout(false);
        }
    }
}
