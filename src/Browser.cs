using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZennoVik
{
    /// <summary>
    /// A browser window: type an address and press Enter; Esc closes it.
    /// </summary>
    public class Browser : Form
    {
        /// <summary>
        /// Loads the browser with an empty address box.
        /// </summary>
        public Browser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the browser at the given address.
        /// </summary>
        /// <param name="uri">The address to open.</param>
        /// <param name="hideAddressBox">Whether the address box is hidden, as for the preview.</param>
        public Browser(Uri uri, bool hideAddressBox)
            : this()
        {
            txtAddress.Text = uri.ToString();
            txtAddress.Visible = !hideAddressBox;
            webBrowser.Url = uri;
        }

        private void InitializeComponent()
        {
            this.txtAddress = new TextBox();
            this.webBrowser = new WebBrowser();
            this.txtAddress.BackColor = Color.Black;
            this.txtAddress.Dock = DockStyle.Top;
            this.txtAddress.ForeColor = Color.Silver;
            this.txtAddress.KeyDown += new KeyEventHandler(this.txtAddress_KeyDown);
            this.webBrowser.Dock = DockStyle.Fill;
            this.ClientSize = new Size(1000, 700);
            this.Controls.Add(this.webBrowser);
            this.Controls.Add(this.txtAddress);
            this.KeyPreview = true;
            Tools.StyleWindow(this);
            this.Text = "ZennoVik Browser";
            this.KeyDown += new KeyEventHandler(this.Browser_KeyDown);
        }

        private void txtAddress_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                webBrowser.Navigate(txtAddress.Text);
            }
        }

        private void Browser_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        private TextBox txtAddress;
        private WebBrowser webBrowser;
    }
}
