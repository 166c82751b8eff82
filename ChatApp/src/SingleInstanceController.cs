using Microsoft.VisualBasic.ApplicationServices;

namespace ChatApp
{
    /// <summary>
    /// Runs the client once per user: a second start brings the running one to the front.
    /// </summary>
    public class SingleInstanceController : WindowsFormsApplicationBase
    {
        public SingleInstanceController()
        {
            IsSingleInstance = true;
            StartupNextInstance += delegate { AppController.Instance.Activate(); };
        }

        protected override void OnCreateMainForm()
        {
            MainForm = AppController.Instance.MainWindow;
        }
    }
}
