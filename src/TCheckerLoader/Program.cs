/*
 * The start: runs Form1 as the application's main window.
 */
using System;
using System.Windows.Forms;

namespace TCheckerLoader
{
    static class Program
    {
        /// <summary>
        /// Main entry point of the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
