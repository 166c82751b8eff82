using System.Windows.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.FileTransfer;

namespace ChatApp.Handlers
{
    /// <summary>
    /// Hands file offers and the answers to ours to the file transfer window.
    /// </summary>
    public class FileTransferRequestHandler
    {
        public void OnRequest(Packet p)
        {
            // The cast expects the packet to be a file transfer request.
            FileTransferRequest request = (FileTransferRequest)p;
            // The work runs on the main window's thread, so the transfer window is created and
            // changed there.
            AppController.Instance.MainWindow.BeginInvoke(new MethodInvoker(delegate
            {
                FileTransferWindow window = FileTransferWindow.getInstance();
                window.AddReceiveRequest(request);
                // Every new offer brings the window up.
                window.Show();
            }));
        }

        public void OnResponse(Packet p)
        {
            FileTransferResponse response = (FileTransferResponse)p;
            AppController.Instance.MainWindow.BeginInvoke(new MethodInvoker(delegate
            {
                FileTransferWindow.getInstance().OnResponse(response);
            }));
        }
    }
}
