using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZennoVik
{
    /// <summary>
    /// Shows the name and version of ZennoVik; a key or click closes it.
    /// </summary>
    public class About : Form
    {
        /// <summary>
        /// Loads About.
        /// </summary>
        public About()
        {
            InitializeComponent();
            lblText.Text = "ZennoVik\n\nVersion " + Tools.GetAssemblyVersion() + "\n\nDer Editor für ungestörtes Schreiben.\nF1 zeigt die Tasten.";
        }

        private void InitializeComponent()
        {
            this.lblText = new Label();
            this.lblText.Dock = DockStyle.Fill;
            this.lblText.TextAlign = ContentAlignment.MiddleCenter;
            this.lblText.Click += new EventHandler(this.Closing_Event);
            this.ClientSize = new Size(500, 300);
            this.Controls.Add(this.lblText);
            this.KeyPreview = true;
            Tools.StyleWindow(this);
            this.Text = "ZennoVik";
            this.KeyDown += new KeyEventHandler(this.Closing_Event);
        }

        private void Closing_Event(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The text of the window.
        /// </summary>
        protected Label lblText;
    }
}
