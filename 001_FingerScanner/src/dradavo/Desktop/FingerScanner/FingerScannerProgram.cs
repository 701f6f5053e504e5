using System;
using System.Windows.Forms;

namespace dradavo.Desktop.FingerScanner
{
    public static class Program
    {
        /// <summary>
        /// Opens the main window, which loads the readers and runs their cycles.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
