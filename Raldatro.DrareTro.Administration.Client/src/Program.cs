/*
 * Starts the administration client by enabling visual styles and GDI+ text rendering, then runs
 * the administration form on a single-threaded apartment message loop.
 */
using System;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Forms;

namespace Raldatro.DrareTro.Administration.Client
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new AdministrationForm());
        }
    }
}
