/*
 * Lets the user give the editor's text a title and post both to the WordPress blog in the settings
 * as a new, published entry. The constructor fills the read-only text box. Publish checks the
 * title, then NewPost builds a metaWeblog.newPost XML-RPC call out of Param and Member, sends it,
 * and reads the post id or the fault from the answer. Every failure lands in one catch, which
 * shows a warning and keeps the window open for another try.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using ZennoVik.Properties;
using ZennoVikLibrary;

namespace ZennoVik
{
    /// <summary>
    /// Posts the text to the WordPress blog of the settings, through its XML-RPC interface.
    /// </summary>
    public class BlogIt : Form
    {
        /// <summary>
        /// Loads BlogIt with the text to post.
        /// </summary>
        public BlogIt(string text)
        {
            InitializeComponent();
            txtText.Text = text;
        }

        /// <summary>
        /// txtText is added first, and docking starts from the last-added control. So the button
        /// takes the bottom, the label and the title box take the top, and the text fills what is
        /// left. Enter in the title box publishes through AcceptButton, and KeyPreview lets Escape
        /// reach BlogIt_KeyDown while a text box has focus.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.txtTitle = new TextBox();
            this.txtText = new TextBox();
            this.btnPublish = new Button();
            this.lblTitle.Dock = DockStyle.Top;
            this.lblTitle.Text = "Titel:";
            this.txtTitle.BackColor = Color.Black;
            this.txtTitle.Dock = DockStyle.Top;
            this.txtTitle.ForeColor = Color.Silver;
            this.txtText.BackColor = Color.Black;
            this.txtText.Dock = DockStyle.Fill;
            this.txtText.ForeColor = Color.Silver;
            this.txtText.Multiline = true;
            this.txtText.ReadOnly = true;
            this.btnPublish.Dock = DockStyle.Bottom;
            this.btnPublish.Text = "Veröffentlichen";
            this.btnPublish.Click += new EventHandler(this.btnPublish_Click);
            this.AcceptButton = this.btnPublish;
            this.ClientSize = new Size(700, 500);
            this.Controls.Add(this.txtText);
            this.Controls.Add(this.txtTitle);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnPublish);
            this.ActiveControl = this.txtTitle;
            this.KeyPreview = true;
            Tools.StyleWindow(this);
            this.Text = "Blog it";
            this.KeyDown += new KeyEventHandler(this.BlogIt_KeyDown);
        }

        private void BlogIt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        private void btnPublish_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only title stops here, before any request is made.
            if (String.IsNullOrWhiteSpace(txtTitle.Text))
            {
                new ZennoVikMessageBox(Utilities.ZennoVikMessageBoxTypes.Warning, "Bitte geben Sie einen Titel ein.").ShowDialog();
                return;
            }
            try
            {
                // Only the title is trimmed; the text goes out exactly as shown, markup included.
                string postId = NewPost(txtTitle.Text.Trim(), txtText.Text);
                new ZennoVikMessageBox(Utilities.ZennoVikMessageBoxTypes.OkInformation, "Der Beitrag wurde veröffentlicht (ID " + postId + ").").ShowDialog();
                this.Close();
            }
            catch (Exception ex)
            {
                new ZennoVikMessageBox(Utilities.ZennoVikMessageBoxTypes.Warning, "Der Beitrag wurde nicht veröffentlicht: " + ex.Message).ShowDialog();
            }
        }

        /// <summary>
        /// Calls metaWeblog.newPost and gives the id of the new, published post.
        /// </summary>
        private static string NewPost(string title, string text)
        {
            // The parameters are positional: blog id "1", the user name and password from the
            // settings, the content struct, and true so the post is published at once.
            XElement call = new XElement("methodCall",
                new XElement("methodName", "metaWeblog.newPost"),
                new XElement("params",
                    Param(new XElement("string", "1")),
                    Param(new XElement("string", Settings.Default.UserName)),
                    Param(new XElement("string", Settings.Default.UserPassword)),
                    Param(new XElement("struct", Member("title", title), Member("description", text))),
                    Param(new XElement("boolean", "1"))));

            WebClient client = new WebClient();
            client.Encoding = Encoding.UTF8;
            client.Headers[HttpRequestHeader.ContentType] = "text/xml";
            // The body is sent as UTF-8 with the XML declaration in front. A transport error or an
            // unparsable answer throws through to btnPublish_Click.
            XElement response = XElement.Parse(client.UploadString(Settings.Default.WordpressUrl, new XDeclaration("1.0", "utf-8", null) + call.ToString()));

            XElement fault = response.Element("fault");
            if (fault != null)
            {
                // A fault answer carries a struct, and its faultString member becomes the
                // exception message that the click handler shows.
                throw new InvalidOperationException(fault.Descendants("member").First(m => (string)m.Element("name") == "faultString").Element("value").Value);
            }
            // On success the first value element holds the id, and Value joins its text, so
            // value/string 42 gives "42".
            return response.Descendants("value").First().Value;
        }

        private static XElement Param(XElement value)
        {
            return new XElement("param", new XElement("value", value));
        }

        private static XElement Member(string name, string value)
        {
            return new XElement("member", new XElement("name", name), new XElement("value", new XElement("string", value)));
        }

        private Label lblTitle;
        private TextBox txtTitle;
        private TextBox txtText;
        private Button btnPublish;
    }
}
