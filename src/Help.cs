namespace ZennoVik
{
    /// <summary>
    /// Lists the keys of the editor; a key or click closes it.
    /// </summary>
    public class Help : About
    {
        /// <summary>
        /// Loads Help.
        /// </summary>
        /// <param name="topMost">Whether the help stays above other windows.</param>
        public Help(bool topMost)
        {
            TopMost = topMost;
            Height = 450;
            lblText.Text = "Tasten\n\n"
                + "F1      Hilfe\n"
                + "F2      Vollbild / Fenster\n"
                + "F3      Weitersuchen\n"
                + "F5      Vorschau (Textile)\n"
                + "F6      Einstellungen\n"
                + "F7      Browser\n"
                + "F8      Informationsleiste ein/aus\n"
                + "F9      Im Blog veröffentlichen (WordPress)\n"
                + "F10     Auf Twitter veröffentlichen\n"
                + "F11     Copyright\n"
                + "F12     Minimieren\n"
                + "Strg+F  Suchen\n"
                + "Strg+O  Öffnen\n"
                + "Strg+S  Speichern\n"
                + "Strg+D  Drucken\n"
                + "Esc     Beenden";
            lblText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        }
    }
}
