using System;
using System.Windows.Forms;

namespace ZennoVik
{
    /// <summary>
    /// The start of ZennoVik.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Runs the editor.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.Run(new ZennoVikMain());
        }
    }
}
