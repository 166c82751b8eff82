using System;
using System.Windows.Forms;

namespace ServerTestHarness
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new TestHarnessForm());
        }
    }
}
