/*
 * Shows the editor's settings in a two-column table. The table is filled from Settings.Default
 * when the window opens, and values are written back and saved only on OK; Cancel closes through
 * its DialogResult without writing anything. The font and colour buttons only record the dialog
 * the user confirmed, in SelectedFont and the two colour properties, for the caller to read after
 * the window closes. They change no stored setting here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZennoVik.Properties;

namespace ZennoVik
{
    /// <summary>
    /// Edits the settings of ZennoVik.
    /// </summary>
    public class ZennoVikSettings : Form
    {
        /// <summary>
        /// Loads the settings window.
        /// </summary>
        public ZennoVikSettings()
        {
            InitializeComponent();
            // Maximum was raised to 2000 in InitializeComponent first, because NumericUpDown
            // rejects a Value outside its range. Stored margins must therefore lie between 0 and
            // 2000.
            nudLeftMargin.Value = Settings.Default.LeftMargin;
            nudRightMargin.Value = Settings.Default.RightMargin;
            chkTweetWarning.Checked = Settings.Default.TweetWarning;
            txtWordpressUrl.Text = Settings.Default.WordpressUrl;
            txtUserName.Text = Settings.Default.UserName;
            txtUserPassword.Text = Settings.Default.UserPassword;
            txtTwitterAccessToken.Text = Settings.Default.TwitterAccessToken;
            txtTwitterAccessTokenSecret.Text = Settings.Default.TwitterAccessTokenSecret;
        }

        /// <summary>
        /// Loads the settings window with a message at its top.
        /// </summary>
        public ZennoVikSettings(string message)
            : this()
        {
            // The message appears in red above the table, for example to say why the window was
            // opened.
            lblMessage.Text = message;
        }

        /// <summary>
        /// The font dialog the user chose a font with, else null.
        /// </summary>
        public FontDialog SelectedFont { get; private set; }

        /// <summary>
        /// The colour dialog the user chose the font colour with, else null.
        /// </summary>
        public ColorDialog SelectedFontColorDialog { get; private set; }

        /// <summary>
        /// The colour dialog the user chose the background colour with, else null.
        /// </summary>
        public ColorDialog SelectedBackgroundColorDialog { get; private set; }

        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.tabFields = new TableLayoutPanel();
            this.nudLeftMargin = new NumericUpDown();
            this.nudRightMargin = new NumericUpDown();
            this.chkTweetWarning = new CheckBox();
            this.txtWordpressUrl = new TextBox();
            this.txtUserName = new TextBox();
            this.txtUserPassword = new TextBox();
            this.txtTwitterAccessToken = new TextBox();
            this.txtTwitterAccessTokenSecret = new TextBox();
            this.btnFont = new Button();
            this.btnFontColor = new Button();
            this.btnBackgroundColor = new Button();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.nudLeftMargin.Maximum = 2000;
            this.nudRightMargin.Maximum = 2000;
            this.txtUserPassword.UseSystemPasswordChar = true;
            this.btnFont.Text = "Schrift...";
            this.btnFont.Click += new EventHandler(this.btnFont_Click);
            this.btnFontColor.Text = "Schriftfarbe...";
            this.btnFontColor.Click += new EventHandler(this.btnFontColor_Click);
            this.btnBackgroundColor.Text = "Hintergrundfarbe...";
            this.btnBackgroundColor.Click += new EventHandler(this.btnBackgroundColor_Click);
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Text = "Abbrechen";
            this.lblMessage.Dock = DockStyle.Top;
            this.lblMessage.ForeColor = Color.Red;
            this.tabFields.ColumnCount = 2;
            this.tabFields.Dock = DockStyle.Fill;
            AddRow("Linker Rand", this.nudLeftMargin);
            AddRow("Rechter Rand", this.nudRightMargin);
            AddRow("Tweet-Warnung (140 Zeichen)", this.chkTweetWarning);
            AddRow("WordPress-Adresse (xmlrpc.php)", this.txtWordpressUrl);
            AddRow("WordPress-Benutzer", this.txtUserName);
            AddRow("WordPress-Passwort", this.txtUserPassword);
            AddRow("Twitter Access Token", this.txtTwitterAccessToken);
            AddRow("Twitter Access Token Secret", this.txtTwitterAccessTokenSecret);
            AddRow("Schrift", this.btnFont);
            AddRow("Farben", this.btnFontColor);
            AddRow("", this.btnBackgroundColor);
            AddRow("", this.btnOk);
            AddRow("", this.btnCancel);
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(700, 460);
            this.Controls.Add(this.tabFields);
            this.Controls.Add(this.lblMessage);
            Tools.StyleWindow(this);
            this.Text = "Einstellungen";
        }

        /// <summary>
        /// The table has two columns, so each call fills one row, label then field, and the call
        /// order is the row order. An empty label continues the group above it. Every field,
        /// buttons included, gets the black and silver colours.
        /// </summary>
        private void AddRow(string label, Control field)
        {
            field.BackColor = Color.Black;
            field.Dock = DockStyle.Fill;
            field.ForeColor = Color.Silver;
            this.tabFields.Controls.Add(new Label { Text = label, AutoSize = true, Dock = DockStyle.Fill });
            this.tabFields.Controls.Add(field);
        }

        /// <summary>
        /// A cancelled dialog leaves SelectedFont as it was, either null or an earlier choice.
        /// </summary>
        private void btnFont_Click(object sender, EventArgs e)
        {
            FontDialog dialog = new FontDialog();
            dialog.Font = Settings.Default.UserFont;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                SelectedFont = dialog;
            }
        }

        private void btnFontColor_Click(object sender, EventArgs e)
        {
            // ChooseColor gives null on cancel, so ?? keeps the earlier choice.
            SelectedFontColorDialog = ChooseColor(Settings.Default.UserFontColor) ?? SelectedFontColorDialog;
        }

        private void btnBackgroundColor_Click(object sender, EventArgs e)
        {
            SelectedBackgroundColorDialog = ChooseColor(Settings.Default.UserBacgroundColor) ?? SelectedBackgroundColorDialog;
        }

        private static ColorDialog ChooseColor(Color color)
        {
            ColorDialog dialog = new ColorDialog();
            dialog.Color = color;
            // The confirmed dialog itself is returned, and the caller reads Color from it.
            return dialog.ShowDialog() == DialogResult.OK ? dialog : null;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Text fields are trimmed before saving, except the password, whose spaces are kept.
            Settings.Default.LeftMargin = (int)nudLeftMargin.Value;
            Settings.Default.RightMargin = (int)nudRightMargin.Value;
            Settings.Default.TweetWarning = chkTweetWarning.Checked;
            Settings.Default.WordpressUrl = txtWordpressUrl.Text.Trim();
            Settings.Default.UserName = txtUserName.Text.Trim();
            Settings.Default.UserPassword = txtUserPassword.Text;
            Settings.Default.TwitterAccessToken = txtTwitterAccessToken.Text.Trim();
            Settings.Default.TwitterAccessTokenSecret = txtTwitterAccessTokenSecret.Text.Trim();
            Settings.Default.Save();
            // Setting DialogResult closes the modal window with OK. btnOk has no DialogResult of
            // its own, so both Enter and a click run this save first.
            this.DialogResult = DialogResult.OK;
        }

        private Label lblMessage;
        private TableLayoutPanel tabFields;
        private NumericUpDown nudLeftMargin;
        private NumericUpDown nudRightMargin;
        private CheckBox chkTweetWarning;
        private TextBox txtWordpressUrl;
        private TextBox txtUserName;
        private TextBox txtUserPassword;
        private TextBox txtTwitterAccessToken;
        private TextBox txtTwitterAccessTokenSecret;
        private Button btnFont;
        private Button btnFontColor;
        private Button btnBackgroundColor;
        private Button btnOk;
        private Button btnCancel;
    }
}
