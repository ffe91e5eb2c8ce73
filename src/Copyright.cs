namespace ZennoVik
{
    /// <summary>
    /// Shows the copyright of ZennoVik and the libraries it uses.
    /// </summary>
    public class Copyright : About
    {
        /// <summary>
        /// Loads Copyright.
        /// </summary>
        public Copyright()
        {
            lblText.Text = "ZennoVik\nCopyright © ZennoVik. Alle Rechte vorbehalten.\n\n"
                + "Verwendete Bibliotheken:\n.NET Framework (Windows Forms, WCF)\nTwitterizer\nSystem.Resources.Extensions";
        }
    }
}
