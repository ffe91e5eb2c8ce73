/*
 * A fullscreen, distraction-free plain-text editor window that routes every command through key
 * presses in its single RichTextBox. The handling of those presses saves, opens, searches, prints,
 * previews, blogs, tweets and switches between fullscreen and windowed mode. Open and save state
 * lives in fileName and initCache, which the Escape prompt compares against the current text.
 * Search position is shared between Search, FindMyText and the Ctrl+F and F3 handlers through
 * start and indexOfSearchText. A one-shot timer starts a background update check that, if
 * accepted, downloads an installer, starts it and closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Twitterizer;

namespace ZennoVik
{
    /// <summary>
    /// ZennoVik "Editor"
    /// </summary>
    public class ZennoVikMain : Form
    {
        #region Constructors

        /// <summary>
        /// Loads ZennoVikMain
        /// </summary>
        public ZennoVikMain()
        {
            InitializeComponent();

            // These assignments run after InitializeComponent so the saved font and margin widths
            // override the designer defaults.
            richInput.Font = Properties.Settings.Default.UserFont;
            LeftPanel.Width = Properties.Settings.Default.LeftMargin;
            RightPanel.Width = Properties.Settings.Default.RightMargin;

            // The form starts borderless and maximized with ControlBox false, which KeyF2 treats
            // as fullscreen mode, so the mouse cursor is hidden to match.
            Cursor.Hide();
        }

        #endregion Constructors

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the two timers, so disposing it stops their ticks along with the
            // form.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZennoVikMain));
            this.RootPanel = new System.Windows.Forms.Panel();
            this.TextPanel = new System.Windows.Forms.Panel();
            this.richInput = new System.Windows.Forms.RichTextBox();
            this.RightPanel = new System.Windows.Forms.Panel();
            this.LeftPanel = new System.Windows.Forms.Panel();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.BottomPanel = new System.Windows.Forms.Panel();
            this.panInfo = new System.Windows.Forms.Panel();
            this.progressBarDownload = new System.Windows.Forms.ProgressBar();
            this.lblFileName = new System.Windows.Forms.Label();
            this.lblWords = new System.Windows.Forms.Label();
            this.lblStroke = new System.Windows.Forms.Label();
            this.lblLogoText = new System.Windows.Forms.Label();
            this.lblHelp = new System.Windows.Forms.Label();
            this.lblTime = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.timTimeline = new System.Windows.Forms.Timer(this.components);
            this.printDialog = new System.Windows.Forms.PrintDialog();
            this.printDocument = new System.Drawing.Printing.PrintDocument();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.timUpdateChecker = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorkerUpdater = new System.ComponentModel.BackgroundWorker();
            this.RootPanel.SuspendLayout();
            this.TextPanel.SuspendLayout();
            this.BottomPanel.SuspendLayout();
            this.panInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // RootPanel
            // 
            this.RootPanel.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.RootPanel.Controls.Add(this.TextPanel);
            this.RootPanel.Controls.Add(this.RightPanel);
            this.RootPanel.Controls.Add(this.LeftPanel);
            this.RootPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RootPanel.Location = new System.Drawing.Point(0, 0);
            this.RootPanel.Name = "RootPanel";
            this.RootPanel.Padding = new System.Windows.Forms.Padding(1);
            this.RootPanel.Size = new System.Drawing.Size(1239, 482);
            this.RootPanel.TabIndex = 1;
            // 
            // TextPanel
            // 
            this.TextPanel.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.TextPanel.Controls.Add(this.richInput);
            this.TextPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TextPanel.Location = new System.Drawing.Point(401, 1);
            this.TextPanel.Name = "TextPanel";
            this.TextPanel.Padding = new System.Windows.Forms.Padding(5, 50, 5, 50);
            this.TextPanel.Size = new System.Drawing.Size(437, 480);
            this.TextPanel.TabIndex = 0;
            // 
            // richInput
            // 
            this.richInput.BackColor = System.Drawing.SystemColors.InfoText;
            this.richInput.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richInput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richInput.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richInput.ForeColor = System.Drawing.Color.Silver;
            this.richInput.Location = new System.Drawing.Point(5, 50);
            this.richInput.Name = "richInput";
            this.richInput.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.richInput.Size = new System.Drawing.Size(427, 380);
            this.richInput.TabIndex = 0;
            this.richInput.Text = "";
            this.richInput.ZoomFactor = 2F;
            this.richInput.TextChanged += new System.EventHandler(this.richInput_TextChanged);
            this.richInput.KeyDown += new System.Windows.Forms.KeyEventHandler(this.richInput_KeyDown);
            // 
            // RightPanel
            // 
            this.RightPanel.BackColor = System.Drawing.Color.Black;
            this.RightPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.RightPanel.Location = new System.Drawing.Point(838, 1);
            this.RightPanel.Name = "RightPanel";
            this.RightPanel.Size = new System.Drawing.Size(400, 480);
            this.RightPanel.TabIndex = 2;
            // 
            // LeftPanel
            // 
            this.LeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.LeftPanel.Location = new System.Drawing.Point(1, 1);
            this.LeftPanel.Name = "LeftPanel";
            this.LeftPanel.Size = new System.Drawing.Size(400, 480);
            this.LeftPanel.TabIndex = 1;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "Textdateien (*.txt)|*.txt";
            // 
            // BottomPanel
            // 
            this.BottomPanel.BackColor = System.Drawing.Color.Black;
            this.BottomPanel.Controls.Add(this.panInfo);
            this.BottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BottomPanel.Location = new System.Drawing.Point(0, 452);
            this.BottomPanel.Name = "BottomPanel";
            this.BottomPanel.Size = new System.Drawing.Size(1239, 30);
            this.BottomPanel.TabIndex = 1;
            // 
            // panInfo
            // 
            this.panInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(8)))), ((int)(((byte)(8)))), ((int)(((byte)(8)))));
            this.panInfo.Controls.Add(this.progressBarDownload);
            this.panInfo.Controls.Add(this.lblFileName);
            this.panInfo.Controls.Add(this.lblWords);
            this.panInfo.Controls.Add(this.lblStroke);
            this.panInfo.Controls.Add(this.lblLogoText);
            this.panInfo.Controls.Add(this.lblHelp);
            this.panInfo.Controls.Add(this.lblTime);
            this.panInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panInfo.Location = new System.Drawing.Point(0, 0);
            this.panInfo.Name = "panInfo";
            this.panInfo.Size = new System.Drawing.Size(1239, 30);
            this.panInfo.TabIndex = 0;
            // 
            // progressBarDownload
            // 
            this.progressBarDownload.Dock = System.Windows.Forms.DockStyle.Right;
            this.progressBarDownload.Location = new System.Drawing.Point(1048, 0);
            this.progressBarDownload.Name = "progressBarDownload";
            this.progressBarDownload.Size = new System.Drawing.Size(100, 30);
            this.progressBarDownload.TabIndex = 6;
            this.progressBarDownload.Visible = false;
            // 
            // lblFileName
            // 
            this.lblFileName.AutoSize = true;
            this.lblFileName.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFileName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(39)))), ((int)(((byte)(39)))));
            this.lblFileName.Location = new System.Drawing.Point(452, 7);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(70, 14);
            this.lblFileName.TabIndex = 5;
            this.lblFileName.Text = "Unbenannt";
            // 
            // lblWords
            // 
            this.lblWords.AutoSize = true;
            this.lblWords.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWords.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(39)))), ((int)(((byte)(39)))));
            this.lblWords.Location = new System.Drawing.Point(335, 7);
            this.lblWords.Name = "lblWords";
            this.lblWords.Size = new System.Drawing.Size(0, 14);
            this.lblWords.TabIndex = 4;
            // 
            // lblStroke
            // 
            this.lblStroke.AutoSize = true;
            this.lblStroke.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStroke.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(39)))), ((int)(((byte)(39)))));
            this.lblStroke.Location = new System.Drawing.Point(228, 7);
            this.lblStroke.Name = "lblStroke";
            this.lblStroke.Size = new System.Drawing.Size(0, 14);
            this.lblStroke.TabIndex = 3;
            // 
            // lblLogoText
            // 
            this.lblLogoText.AutoSize = true;
            this.lblLogoText.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblLogoText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLogoText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(39)))), ((int)(((byte)(39)))));
            this.lblLogoText.Location = new System.Drawing.Point(1148, 0);
            this.lblLogoText.Name = "lblLogoText";
            this.lblLogoText.Size = new System.Drawing.Size(91, 14);
            this.lblLogoText.TabIndex = 2;
            this.lblLogoText.Text = "ZennoVik Beta";
            // 
            // lblHelp
            // 
            this.lblHelp.AutoSize = true;
            this.lblHelp.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHelp.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(39)))), ((int)(((byte)(39)))));
            this.lblHelp.Location = new System.Drawing.Point(162, 7);
            this.lblHelp.Name = "lblHelp";
            this.lblHelp.Size = new System.Drawing.Size(56, 14);
            this.lblHelp.TabIndex = 1;
            this.lblHelp.Text = "F1 Help";
            // 
            // lblTime
            // 
            this.lblTime.AutoSize = true;
            this.lblTime.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTime.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(39)))), ((int)(((byte)(39)))));
            this.lblTime.Location = new System.Drawing.Point(12, 7);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(0, 14);
            this.lblTime.TabIndex = 0;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "Textdateien (*.txt)|*.txt";
            // 
            // timTimeline
            // 
            this.timTimeline.Enabled = true;
            this.timTimeline.Interval = 1000;
            this.timTimeline.Tick += new System.EventHandler(this.timTimeline_Tick);
            // 
            // printDialog
            // 
            this.printDialog.UseEXDialog = true;
            // 
            // printDocument
            // 
            this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument_PrintPage);
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            // 
            // timUpdateChecker
            // 
            this.timUpdateChecker.Enabled = true;
            this.timUpdateChecker.Interval = 5000;
            this.timUpdateChecker.Tick += new System.EventHandler(this.timUpdateChecker_Tick);
            // 
            // backgroundWorkerUpdater
            // 
            this.backgroundWorkerUpdater.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerUpdater_DoWork);
            // 
            // ZennoVikMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.ClientSize = new System.Drawing.Size(1239, 482);
            this.ControlBox = false;
            this.Controls.Add(this.BottomPanel);
            this.Controls.Add(this.RootPanel);
            this.ForeColor = System.Drawing.SystemColors.Control;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ZennoVikMain";
            this.Text = "ZennoVik";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.ZennoVikMain_Load);
            this.RootPanel.ResumeLayout(false);
            this.TextPanel.ResumeLayout(false);
            this.BottomPanel.ResumeLayout(false);
            this.panInfo.ResumeLayout(false);
            this.panInfo.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        #region Fields

        /// <summary>
        /// Container created in InitializeComponent that the timers are registered with, and that
        /// Dispose releases.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The text as it was last opened or saved.
        /// </summary>
        private string initCache = string.Empty;

        /// <summary>
        /// Contains fully qualified file path to opened Textfile.
        /// </summary>
        private string fileName = string.Empty;

        /// <summary>
        /// Contains fully downloaded zennovik file from update for install.
        /// </summary>
        private string downloadedFile;

        /// <summary>
        /// Characters printed on the pages before.
        /// </summary>
        private int printedChars;

        /// <summary>
        /// Current stroke counter.
        /// </summary>
        private int stroke;

        /// <summary>
        /// Where the next search starts.
        /// </summary>
        private int start;

        /// <summary>
        /// Current search index.
        /// </summary>
        private int indexOfSearchText;

        private Panel BottomPanel;

        private Panel LeftPanel;

        private Label lblFileName;

        private Label lblHelp;

        private Label lblLogoText;
        /// <summary>
        /// Shows the character count that richInput_KeyDown refreshes.
        /// </summary>
        private Label lblStroke;
        private Label lblTime;
        /// <summary>
        /// Shows the word count, refreshed only on Space, Backspace and Return.
        /// </summary>
        private Label lblWords;

        private OpenFileDialog openFileDialog1;

        private Panel panInfo;

        private Panel TextPanel;

        private PrintDialog printDialog;

        private PrintDocument printDocument;
        private Panel RightPanel;

        private Panel RootPanel;

        private RichTextBox richInput;

        private SaveFileDialog saveFileDialog1;
        /// <summary>
        /// Ticks every 1000 ms to refresh the clock and, in fullscreen, reapply the saved margins.
        /// </summary>
        private Timer timTimeline;
        /// <summary>
        /// Runs the downloaded file once the update download has completed.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Enabled at start with a 5000 ms interval; its handler disables it, so it fires only once
        /// per run.
        /// </summary>
        private Timer timUpdateChecker;
        /// <summary>
        /// Runs CheckForUpdate off the window's thread so the service call does not block typing.
        /// </summary>
        private BackgroundWorker backgroundWorkerUpdater;
        /// <summary>
        /// Hidden until an update download starts; download progress callbacks fill it from 0 to
        /// 100.
        /// </summary>
        private ProgressBar progressBarDownload;
        #endregion Fields

        #region Methods

        /// <summary>
        /// This function checks for updates and alert the user if
        /// the assemblyversion is different from the server repository.
        /// </summary>
        private void CheckForUpdate()
        {
            // Runs on the updater worker thread, so any window shown from here has to be
            // marshalled with Invoke.
            try
            {
                ZennovikServiceReference.ZennoVikUpdaterClient service = new ZennovikServiceReference.ZennoVikUpdaterClient();
                // The result of this call is discarded; only the application information fetched
                // next is used.
                service.GetData(55);
                ZennovikServiceReference.ApplicationInformation applicationInfo = service.GetCurrentApplicationInformation();
                service.Close();

                // Any difference from the running assembly version triggers the prompt, not only a
                // higher version.
                if (!applicationInfo.Version.Equals(Tools.GetAssemblyVersion()))
                {
                    ZennoVikMessageBox msg = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.YesNoInformation, "Eine neue Version liegt zum Download bereit. Soll ZennoVik aktualisiert werden?");
                    msg.TopMost = true;
                    msg.ShowInTaskbar = false;
                    msg.ShowIcon = false;
                    // The question and the download run on the window's thread, where its windows and events belong.
                    DialogResult result = (DialogResult)Invoke(new Func<DialogResult>(msg.ShowDialog));
                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        Invoke((MethodInvoker)delegate
                        {
                            #region Download
                            progressBarDownload.Visible = true;
                            WebClient client = new WebClient();
                            // The download URL is the plain concatenation of the location path and
                            // file name as returned by the service.
                            Uri uri = new Uri(applicationInfo.LocationPath + applicationInfo.LocationFile);
                            // Only the file-name part is kept, so the file is written into the
                            // process's current directory.
                            string localFile = Path.GetFileName(applicationInfo.LocationFile);
                            client.DownloadFileAsync(uri, localFile);
                            // Resolved against the current directory right away, so
                            // backgroundWorker_DoWork later starts the same file the download is
                            // writing.
                            downloadedFile = Path.GetFullPath(localFile);
                            // The handlers are attached within the same UI-thread call that
                            // started the download, so WebClient's callbacks are posted back to
                            // this thread and can touch the progress bar directly.
                            client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(httpClient_DownloadFileCompleted);
                            client.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(httpClient_DownloadProgressChanged);
                            #endregion Download
                        });
                    }
                }
            }
            catch
            {
                // Do nothing. Just update checking.
            }
        }

        /// <summary>
        /// Event on download completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void httpClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // A failed or cancelled download hides the progress bar, warns, and leaves the editor
            // open without launching anything.
            if (e.Error != null || e.Cancelled)
            {
                progressBarDownload.Visible = false;
                ZennoVikMessageBox msg = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.Warning, "Die neue Version konnte nicht geladen werden.");
                msg.ShowDialog();
                return;
            }
            // The launch is started before the form closes; on success the editor always shuts
            // down.
            backgroundWorker.RunWorkerAsync();
            this.Close();
        }

        /// <summary>
        /// Event on download progress changed,
        /// the download is working in background.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void httpClient_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, which matches the progress bar's default
            // range.
            this.progressBarDownload.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// F1
        /// Opens help
        /// </summary>
        private void KeyF1()
        {
            // Shown modeless, so the editor stays usable while help is open.
            Help help = new Help(false);
            help.Show();
        }

        /// <summary>
        /// F2
        /// Fullscreen handling.
        /// </summary>
        private void KeyF2()
        {
            // ControlBox serves as the mode flag: false means fullscreen, true means windowed.
            if (ControlBox == true)
            {
                // Switch to Fullscreen.
                FormBorderStyle = FormBorderStyle.None;
                ControlBox = false;
                MinimizeBox = false;
                MaximizeBox = false;
                ShowIcon = false;
                // Margins come from the saved settings again because windowed mode shrank them to
                // 5 px.
                LeftPanel.Width = Properties.Settings.Default.LeftMargin;
                RightPanel.Width = Properties.Settings.Default.RightMargin;
                WindowState = FormWindowState.Maximized;
                Cursor.Hide();
            }
            else
            {
                // Switch to Window.
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.ControlBox = true;
                this.MinimizeBox = true;
                this.MaximizeBox = true;
                this.ShowIcon = true;
                // Windowed mode uses a fixed 800 by 600 centred window with 5 px side margins and
                // a visible cursor.
                this.Width = 800;
                this.Height = 600;
                LeftPanel.Width = 5;
                RightPanel.Width = 5;
                this.WindowState = FormWindowState.Normal;
                this.CenterToScreen();
                Cursor.Show();
            }
        }

        /// <summary>
        /// F3
        /// Find next.
        /// </summary>
        private void KeyF3()
        {
            // Repeats the last Ctrl+F term from the position after the previous match, wrapping to
            // the top when nothing more is found.
            if (!String.IsNullOrWhiteSpace(ZennoVikCache.Instance.SearchString))
            {
                Search(ZennoVikCache.Instance.SearchString);
            }
        }

        /// <summary>
        /// F4
        /// </summary>
        private void KeyF4()
        {
        }

        /// <summary>
        /// F5
        /// Opens the Liveview in a browser window.
        /// </summary>
        private void KeyF5()
        {
            // Whitespace-only text counts as empty and only produces a warning.
            if (String.IsNullOrWhiteSpace(richInput.Text))
            {
                ZennoVikMessageBox msgbox = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.Warning, "Kein Text für die Vorschau vorhanden.");
                msgbox.ShowDialog();
            }
            else
            {
                ZennoVikMessageBox msgbox = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.OkInformation, "Vorschau wird geöffnet...", 500);
                msgbox.ShowDialog();
                // The text is HTML-encoded before the converter sees it, and a fixed preview
                // heading is passed in front of it.
                TextileConverter conv = new TextileConverter("<h2 style=\"text-align: center; font-family: 'Verdana'; color: silver; padding:5px; border: solid 1px silver; background-color:#000000; width:100%;\">Vorschau</h2>", HttpUtility.HtmlEncode(richInput.Text), "");
                // The browser dialog opens the page the converter produced at TempFileUri and
                // blocks until closed.
                Browser browser = new Browser(conv.TempFileUri, true);
                browser.ShowDialog();
                
            }
        }

        /// <summary>
        /// F6
        /// Shows settings window.
        /// </summary>
        private void KeyF6()
        {
            ZennoVikSettings settings = new ZennoVikSettings();
            DialogResult result = settings.ShowDialog();
            // Cancelling the dialog leaves settings and appearance unchanged.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                Properties.Settings.Default.Save();
                // Each of the three choices is applied only if the settings window returns a
                // dialog for it, and each is saved as soon as it is stored.
                if (settings.SelectedFont != null)
                {
                    FontDialog fontdialog = settings.SelectedFont;
                    Properties.Settings.Default.UserFont = fontdialog.Font;
                    Properties.Settings.Default.Save();
                    richInput.Font = fontdialog.Font;
                }
                if (settings.SelectedFontColorDialog != null)
                {
                    ColorDialog fontcolordialog = settings.SelectedFontColorDialog;
                    Properties.Settings.Default.UserFontColor = fontcolordialog.Color;
                    Properties.Settings.Default.Save();
                    richInput.ForeColor = fontcolordialog.Color;
                }
                if (settings.SelectedBackgroundColorDialog != null)
                {
                    ColorDialog backgroundcolordialog = settings.SelectedBackgroundColorDialog;
                    Properties.Settings.Default.UserBacgroundColor = backgroundcolordialog.Color;
                    Properties.Settings.Default.Save();
                    // The background colour goes to both margins, the text panel and the input
                    // box, so the writing area looks like one surface; the bottom info bar keeps
                    // its own colour.
                    LeftPanel.BackColor = backgroundcolordialog.Color;
                    RightPanel.BackColor = backgroundcolordialog.Color;
                    richInput.BackColor = backgroundcolordialog.Color;
                    TextPanel.BackColor = backgroundcolordialog.Color;
                }
            }
        }

        /// <summary>
        /// F7
        /// Opens Browser.
        /// </summary>
        private void KeyF7()
        {
            Browser browser = new Browser();
            browser.ShowDialog();
        }

        /// <summary>
        /// F8
        /// Information Panel on/off
        /// </summary>
        private void KeyF8()
        {
            // Hides or shows only the info strip; the black bottom panel that holds it stays in
            // place.
            if (panInfo.Visible == true)
            {
                panInfo.Visible = false;
            }
            else
            {
                panInfo.Visible = true;
            }
        }

        /// <summary>
        /// F9
        /// Starts Blog it dialog.
        /// </summary>
        private void KeyF9()
        {
            if (String.IsNullOrWhiteSpace(richInput.Text))
            {
                ZennoVikMessageBox msgbox = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.Warning, "Bitte schreiben Sie Ihren Text...");
                msgbox.ShowDialog();
            }
            else
            {
                // The URL, user name and password from settings are checked first; on failure the
                // settings window opens with a hint instead of the blog dialog.
                if (ZennoVikLibrary.Utilities.IsWordpressSettingsValid(Properties.Settings.Default.WordpressUrl, Properties.Settings.Default.UserName, Properties.Settings.Default.UserPassword))
                {
                    try
                    {
                        // The blog dialog gets the text as it is now and is shown modeless, so
                        // later edits do not reach it.
                        BlogIt dialog = new BlogIt(richInput.Text);
                        dialog.Show();
                    }
                    catch (Exception ex)
                    {
                        ZennoVikMessageBox frmNotBlogged = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.Warning, "Der Blog-Dialog konnte nicht geöffnet werden. Fehler: " + ex.Message);
                        frmNotBlogged.ShowDialog();
                    }
                }
                else
                {
                    ZennoVikSettings settingswindow = new ZennoVikSettings("Bitte Einstellungen prüfen.");
                    settingswindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// F10
        /// Posts to twitter...
        /// </summary>
        private void KeyF10()
        {
            // The limit is 140 characters of the whole buffer; for example 141 characters, or only
            // spaces, get the warning and nothing is sent.
            if (String.IsNullOrWhiteSpace(richInput.Text) || richInput.Text.Length > 140)
            {
                ZennoVikMessageBox msgbox = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.Warning, "Ein Tweet darf max. 140 Zeichen lang sein und nicht aus Leerzeichen bestehen.");
                msgbox.ShowDialog();
            }
            else
            {
                ZennoVikTwitter twitter = new ZennoVikTwitter();
                if (twitter.PostUpdate(richInput.Text))
                {
                    ZennoVikMessageBox msgbox = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.OkInformation, "Twitter wurde aktualisiert");
                    msgbox.ShowDialog();
                    // The editor is cleared only after a successful post; on failure the text
                    // stays and no message is shown here.
                    richInput.Text = String.Empty;
                }
            }
        }

        /// <summary>
        /// F11
        /// Takes care for copyright stuff.
        /// </summary>
        private void KeyF11()
        {
            Copyright copyright = new Copyright();
            copyright.ShowDialog();
        }

        /// <summary>
        /// F12
        /// Minimizes the window.
        /// </summary>
        private void KeyF12()
        {
            this.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Esc
        /// Prompts user on unsaved
        /// changes asking for save.
        /// </summary>
        private void KeyEscape()
        {
            // Exit if no changes made.
            if (initCache.Equals(richInput.Text))
            {
                this.Close();
            }
            else
            {
                Cursor.Show();
                ZennoVikMessageBox frmMessage = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.YesNoInformation, "Sollen die Änderungen gespeichert werden?");
                DialogResult result = frmMessage.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    // An already named file is overwritten without asking; otherwise the save
                    // dialog supplies the name.
                    if (fileName.Length > 0)
                    {
                        saveFileDialog1.FileName = fileName;
                    }
                    else
                    {
                        saveFileDialog1.ShowDialog();
                    }

                    // If the dialog leaves no name, nothing is saved and the editor stays open.
                    if (!String.IsNullOrEmpty(saveFileDialog1.FileName))
                    {
                        richInput.SaveFile(saveFileDialog1.FileName, RichTextBoxStreamType.PlainText);
                        lblFileName.Text = saveFileDialog1.FileName;
                        // After a save the editor stays open; pressing Escape again then finds no
                        // changes and closes.
                        initCache = richInput.Text;

                        ZennoVikMessageBox frmSavedFile = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.OkInformation, "Datei wurde gespeichert.");
                        frmSavedFile.ShowDialog();
                    }
                    Cursor.Hide();
                }
                else
                {
                    // Answering No discards the changes and closes.
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Ctl+F
        /// Search for something...
        /// </summary>
        private void KeyCtlF()
        {
            // Both search positions are reset so a new term always starts at the top and earlier
            // misses do not block it.
            start = 0;
            indexOfSearchText = 0;
            UserInput frmUserInput = new UserInput(ZennoVikLibrary.Utilities.InputTypes.Search);
            frmUserInput.ShowDialog();
            if (String.IsNullOrWhiteSpace(frmUserInput.ValidatedUserInput))
            {
                // An empty entry just puts the caret at the end of the text.
                richInput.Select(richInput.TextLength, 0);
            }
            else
            {
                Search(frmUserInput.ValidatedUserInput);

                //Remember this string for coming search events.
                ZennoVikCache.Instance.SearchString = frmUserInput.ValidatedUserInput;
            }
        }

        /// <summary>
        /// Ctl+S
        /// Saving the textfile.
        /// </summary>
        private void KeyCtlS()
        {
            Cursor.Show();
            // Only the first save asks for a name, which is then kept, so later Ctrl+S overwrites
            // the same file silently.
            if (fileName.Length == 0)
            {
                saveFileDialog1.ShowDialog();
                fileName = saveFileDialog1.FileName;
            }
            try
            {
                // If no name was chosen, the save fails and the error is reported through the
                // warning below.
                richInput.SaveFile(fileName, RichTextBoxStreamType.PlainText);
                lblFileName.Text = fileName;
                initCache = richInput.Text;
                ZennoVikMessageBox frmSavedFile = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.OkInformation, "Datei wurde gespeichert.");
                frmSavedFile.ShowDialog();
            }
            catch (Exception ex)
            {
                ZennoVikMessageBox frmFileNotSaved = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.Warning, "Datei konnte nicht gespeichert werden. Fehler: " + ex.Message);
                frmFileNotSaved.ShowDialog();
            }
            Cursor.Hide();
        }

        /// <summary>
        /// Ctl+O
        /// Open a textfile
        /// </summary>
        private void KeyCtlO()
        {
            Cursor.Show();
            // Presetting the name to *.txt makes the dialog open with that pattern in its name
            // field.
            openFileDialog1.FileName = "*.txt";
            openFileDialog1.ShowDialog();
            try
            {
                try
                {
                    // Any error while opening or reading the chosen file is caught below; text,
                    // fileName and initCache are then left as they were.
                    using (Stream stream = openFileDialog1.OpenFile())
                    {
                        richInput.LoadFile(stream, RichTextBoxStreamType.PlainText);
                    }
                    // The loaded text becomes the new baseline, so Escape right after opening
                    // closes without a prompt.
                    initCache = richInput.Text;
                    fileName = openFileDialog1.FileName;
                    lblFileName.Text = fileName;
                }
                catch (Exception ex)
                {
                    ZennoVikMessageBox frmFileNotOpened = new ZennoVikMessageBox(ZennoVikLibrary.Utilities.ZennoVikMessageBoxTypes.Warning, "Datei konnte nicht geöffnet werden. Fehler: " + ex.Message);
                    frmFileNotOpened.ShowDialog();

                }
            }
            finally
            {
                // The finally hides the cursor again on every path, including after the warning.
                Cursor.Hide();
            }
        }

        /// <summary>
        /// RichInput KeyDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void richInput_KeyDown(object sender, KeyEventArgs e)
        {
            // The checks are independent ifs, not else-ifs, so one key press can reach several of
            // the blocks below, such as a function key plus the character count.
            if (e.KeyCode == Keys.F1)
            {
                KeyF1();
            }
            if (e.KeyCode == Keys.F2)
            {
                KeyF2();
            }
            if (e.KeyCode == Keys.F3)
            {
                KeyF3();
            }
            if (e.KeyCode == Keys.F4)
            {
                KeyF4();
            }
            if (e.KeyCode == Keys.F5)
            {
                KeyF5();
            }
            if (e.KeyCode == Keys.F6)
            {
                KeyF6();
            }
            if (e.KeyCode == Keys.F7)
            {
                KeyF7();
            }
            if (e.KeyCode == Keys.F8)
            {
                KeyF8();
            }
            if (e.KeyCode == Keys.F9)
            {
                KeyF9();
            }
            if (e.KeyCode == Keys.F10)
            {
                KeyF10();
            }
            if (e.KeyCode == Keys.F11)
            {
                KeyF11();
            }
            if (e.KeyCode == Keys.F12)
            {
                KeyF12();
            }
            // Counted in KeyDown, before the key's character is inserted, so typing a fourth
            // letter after "abc" shows 3; pure modifier presses are skipped.
            if (e.KeyCode != Keys.ShiftKey && e.KeyCode != Keys.Menu && e.KeyCode != Keys.ControlKey)
            {
                stroke = richInput.Text.Length;
                lblStroke.Text = "Zeichen: " + stroke.ToString();
            }
            if (e.KeyCode == Keys.Return)
            {
                // A new player is created for each Return press; Play runs without waiting for the
                // sound to finish.
                System.Media.SoundPlayer enterPlayer = new System.Media.SoundPlayer(GlobalResources.typewriter_key_1);
                enterPlayer.Play();
            }
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Back || e.KeyCode == Keys.Return)
            {
                // Counts runs of word characters, so "Hallo, Welt!" gives 2; it is refreshed only
                // on Space, Backspace and Return.
                lblWords.Text = "Wörter: " + Regex.Matches(richInput.Text, @"\w{1,}").Count;
            }
            if (e.KeyCode == Keys.Escape)
            {
                KeyEscape();
            }

            if (e.Control && e.KeyCode == System.Windows.Forms.Keys.F)
            {
                KeyCtlF();
            }

            if (e.Control && e.KeyCode == System.Windows.Forms.Keys.O)
            {
                KeyCtlO();
            }

            // Ctrl+D prints, showing the cursor for the print dialog and hiding it again whether
            // or not printing was chosen.
            if (e.Control && e.KeyCode == Keys.D)
            {
                Cursor.Show();
                if (printDialog.ShowDialog() == DialogResult.OK)
                {
                    printDocument.Print();
                }
                Cursor.Hide();
            }

            if (e.Control && e.KeyCode == Keys.S)
            {
                KeyCtlS();
            }
        }

        /// <summary>
        /// Timeline.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timTimeline_Tick(object sender, EventArgs e)
        {
            lblTime.Text = DateTime.Now.ToString();
            // In fullscreen the saved margins are reapplied every second, so a margin change in
            // settings takes effect without a restart.
            if (ControlBox == false)
            {
                LeftPanel.Width = Properties.Settings.Default.LeftMargin;
                RightPanel.Width = Properties.Settings.Default.RightMargin;
            }
        }

        /// <summary>
        /// PrintDocument printpage
        /// </summary>
        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            // The page font is fixed here and does not follow the editor's user font.
            using (Font printFont = new Font("Courier New", 12))
            {
                // Each page prints what fits of the text from where the page before stopped.
                string text = richInput.Text.Substring(printedChars);
                int chars, lines;
                // chars receives how many characters fit into the margin bounds, which decides
                // where the next page starts.
                e.Graphics.MeasureString(text, printFont, e.MarginBounds.Size, StringFormat.GenericDefault, out chars, out lines);
                e.Graphics.DrawString(text, printFont, Brushes.Black, e.MarginBounds, StringFormat.GenericDefault);
                // Example: a 5000-character text where 1800 fit per page gives offsets 0, 1800 and
                // 3600, and page three ends printing.
                printedChars += chars;
                e.HasMorePages = printedChars < richInput.Text.Length;
                if (!e.HasMorePages)
                {
                    // Resetting after the last page makes the next print job start at the
                    // beginning.
                    printedChars = 0;
                }
            }
        }

        /// <summary>
        /// Search function that searches for a string within text.
        /// </summary>
        /// <param name="searchText">The text to search for.</param>
        private void Search(string searchText)
        {
            int index = 0;
            if (searchText.Length > 0)
            {
                // Searches from start to the end of the text; the term is trimmed for both the
                // search and the selection length.
                index = this.FindMyText(searchText.Trim(), start, richInput.Text.Length);
            }
            // On a miss the search wraps: both positions are reset to 0 and the text is searched
            // again from the top, because FindMyText refuses to search while indexOfSearchText is
            // still -1.
            if (index == -1)
            {
                start = 0;
                this.indexOfSearchText = 0;
                index = this.FindMyText(searchText.Trim(), start, richInput.Text.Length);
            }
            if (index >= 0)
            {
                int len = searchText.Trim().Length;
                richInput.Select(index, len);
                // Moving start past the match makes the next call find the following one: in "ab
                // ab" searching "ab" selects 0, then 3, then wraps to 0.
                start = index + len;
            }
        }

        /// <summary>
        /// Helper function to find text...
        /// </summary>
        /// <param name="txtToSearch">The text to search for.</param>
        /// <param name="searchStart">The search start index.</param>
        /// <param name="searchEnd">The search end index.</param>
        /// <returns>The index of the searchterm. -1 if not found.</returns>
        public int FindMyText(string txtToSearch, int searchStart, int searchEnd)
        {
            // -1 is returned for a negative start, a negative indexOfSearchText left by an earlier
            // miss, or an end not beyond the start other than -1.
            int returnValue = -1;

             // make sure a valid search start point is given
            if (searchStart >= 0 && this.indexOfSearchText >= 0)
            {
                // make sure a valid search end point is given

                if (searchEnd > searchStart || searchEnd == -1)
                {
                    // Get Index of search term
                    this.indexOfSearchText = richInput.Find(txtToSearch, searchStart, searchEnd, RichTextBoxFinds.None);

                    if (this.indexOfSearchText != -1)
                    {
                        returnValue = this.indexOfSearchText;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Switches color if 140 chars are entered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void richInput_TextChanged(object sender, EventArgs e)
        {
            if (Properties.Settings.Default.TweetWarning)
            {
                // Fires only when the length is exactly 140, so the red marking is applied once as
                // the limit is reached.
                if (richInput.Text.Length == 140 || (richInput.Text.Length == 140 && ZennoVikCache.Instance.IsTweetWarningCacheDirty))
                {
                    this.SuspendLayout();
                    // clean flag to prevent from too much iterations.
                    ZennoVikCache.Instance.IsTweetWarningCacheDirty = false;
                    // The first 140 characters turn red, and then the caret moves to the end with
                    // silver as the typing colour, so characters beyond 140 appear silver.
                    richInput.Select(0, 140);
                    richInput.SelectionColor = Color.Red;
                    richInput.Select(richInput.TextLength, 0);
                    richInput.SelectionColor = Color.Silver;
                    this.ResumeLayout();
                }

                // Dropping to 139 characters, for example by one Backspace at the limit, turns the
                // whole text silver again.
                if (richInput.Text.Length == 139)
                {
                    this.SuspendLayout();
                    richInput.SelectAll();
                    richInput.SelectionColor = Color.Silver;
                    richInput.Select(richInput.TextLength, 0);
                    this.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// On load, it starts what must be started.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZennoVikMain_Load(object sender, EventArgs e)
        {
            // Load runs before the form is shown, so this modal About dialog appears first; the
            // designer-enabled timers already run, so the update check can start while it is open.
            About about = new About();
            about.ShowDialog();
        }

        /// <summary>
        /// If downloadworker is fired, the process of the downloaded file is 
        /// started.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Starts the file saved by the update download through the shell; the form is closing
            // at the same time.
            System.Diagnostics.Process.Start(downloadedFile);
        }

        /// <summary>
        /// Tick checks the update...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timUpdateChecker_Tick(object sender, EventArgs e)
        {
            // Disabling first keeps the 5000 ms timer from starting the worker again, which would
            // fail while it is still busy.
            timUpdateChecker.Enabled = false;
            this.backgroundWorkerUpdater.RunWorkerAsync();
        }

        /// <summary>
        /// Updating in background.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorkerUpdater_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread; CheckForUpdate marshals its dialogs and download back to the
            // window's thread.
            CheckForUpdate();
        }

        #endregion Methods
    }
}
