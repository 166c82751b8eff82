using System;
using System.Windows.Forms;

namespace Raldatro.Windows.Forms
{
    public static class ControlExtensions
    {
        public static void TryDispose(this Control control, IDisposable disposable)
        {
            if (disposable != null)
                disposable.Dispose();
        }
    }
}
