using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ZennoVik
{
    /// <summary>
    /// Small helpers of ZennoVik.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// The version of ZennoVik, as the update service names it.
        /// </summary>
        public static string GetAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Gives a window the look of the editor: black, silver Courier New, no border, centred.
        /// </summary>
        public static void StyleWindow(Form window)
        {
            window.BackColor = Color.Black;
            window.Font = new Font("Courier New", 10F);
            window.ForeColor = Color.Silver;
            window.FormBorderStyle = FormBorderStyle.None;
            window.Padding = new Padding(10);
            window.ShowInTaskbar = false;
            window.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
