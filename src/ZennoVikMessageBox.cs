/*
 * Shows one message modally as information, warning or yes/no question, and can close itself after
 * a set time. InitializeComponent builds a plain information box with OK only. The typed
 * constructor then changes the title or buttons, and the timed constructor runs it first and then
 * starts timClose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZennoVikLibrary;

namespace ZennoVik
{
    /// <summary>
    /// The message box of ZennoVik, black like the editor.
    /// </summary>
    public class ZennoVikMessageBox : Form
    {
        /// <summary>
        /// Shows a message; YesNoInformation answers Yes or No.
        /// </summary>
        public ZennoVikMessageBox(Utilities.ZennoVikMessageBoxTypes type, string message)
        {
            InitializeComponent();
            lblMessage.Text = message;
            if (type == Utilities.ZennoVikMessageBoxTypes.Warning)
            {
                lblTitle.Text = "Warnung";
                lblTitle.ForeColor = Color.Red;
            }
            // A question turns OK into "Ja", which answers Yes, and shows "Nein". Escape then
            // answers No, while for every other type Escape answers through btnOk.
            if (type == Utilities.ZennoVikMessageBoxTypes.YesNoInformation)
            {
                btnOk.Text = "Ja";
                btnOk.DialogResult = DialogResult.Yes;
                btnNo.Visible = true;
                CancelButton = btnNo;
            }
        }

        /// <summary>
        /// Shows a message that closes itself after the given milliseconds.
        /// </summary>
        public ZennoVikMessageBox(Utilities.ZennoVikMessageBoxTypes type, string message, int milliseconds)
            : this(type, message)
        {
            // Interval is set before Enabled so that the first tick comes after the given time.
            // WinForms rejects a zero or negative interval.
            timClose.Interval = milliseconds;
            timClose.Enabled = true;
        }

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.lblMessage = new Label();
            this.panButtons = new Panel();
            this.btnOk = new Button();
            this.btnNo = new Button();
            this.timClose = new Timer();
            this.lblTitle.Dock = DockStyle.Top;
            this.lblTitle.Text = "Information";
            this.lblMessage.Dock = DockStyle.Fill;
            this.lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Dock = DockStyle.Right;
            this.btnOk.Text = "OK";
            this.btnNo.DialogResult = DialogResult.No;
            this.btnNo.Dock = DockStyle.Right;
            this.btnNo.Text = "Nein";
            this.btnNo.Visible = false;
            this.panButtons.Controls.Add(this.btnOk);
            this.panButtons.Controls.Add(this.btnNo);
            this.panButtons.Dock = DockStyle.Bottom;
            this.panButtons.Height = 30;
            this.timClose.Tick += new EventHandler(this.timClose_Tick);
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnOk;
            this.ClientSize = new Size(500, 160);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.panButtons);
            this.Controls.Add(this.lblTitle);
            Tools.StyleWindow(this);
            this.Text = "ZennoVik";
        }

        private void timClose_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so it cannot tick again while the form closes.
            timClose.Enabled = false;
            this.Close();
        }

        private Label lblTitle;
        private Label lblMessage;
        private Panel panButtons;
        private Button btnOk;
        private Button btnNo;
        private Timer timClose;
    }
}
