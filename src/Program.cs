/*
 * Starts the Windows Forms message loop on the main form and holds the update server URL, which is
 * read from settings and can be replaced at runtime.
 */
using System;
using System.Windows.Forms;

namespace BravaNia
{
    static class Program
    {
        public static string serverURL = Properties.Settings.Default.ServerURL;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
