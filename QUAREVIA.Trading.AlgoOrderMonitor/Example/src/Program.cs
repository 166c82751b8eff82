using System;
using System.Windows.Forms;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Example
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            using (var host = new AlgoOrderMonitorHost())
            {
                if (args.Length > 0 && args[0] == "--close")
                    host.Form.BeginInvoke(new Action(host.Form.Close));
                Application.Run(host.Form);
            }
        }
    }
}
