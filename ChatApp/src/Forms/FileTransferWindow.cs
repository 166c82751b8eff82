using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.FileTransfer;

namespace ChatApp
{
    /// <summary>
    /// Lists the files being sent and offered; offers are accepted or refused here. The data goes
    /// over UDP through FileTransferHandler, the offers and answers over XMPP.
    /// </summary>
    public class FileTransferWindow : KryptonForm
    {
        /// <summary>
        /// The one shared window. Getting it through getInstance keeps all rows and the handler
        /// subscriptions in a single place.
        /// </summary>
        private static FileTransferWindow instance;
        private readonly ListView transfers = new ListView();
        private readonly FileTransferHandler handler = FileTransferHandler.getInstance();

        public static FileTransferWindow getInstance()
        {
            // A disposed form cannot be shown again, so a new one is built. A user close only
            // hides the window, so this happens only after a close for another reason.
            if (instance == null || instance.IsDisposed)
                instance = new FileTransferWindow();
            return instance;
        }

        private FileTransferWindow()
        {
            Text = "File Transfers";
            ClientSize = new Size(460, 240);
            transfers.View = View.Details;
            transfers.FullRowSelect = true;
            transfers.Columns.Add("File", 180);
            transfers.Columns.Add("Contact", 120);
            transfers.Columns.Add("Status", 120);
            transfers.SetBounds(12, 12, 436, 180);
            Controls.Add(transfers);
            Button accept = new Button();
            accept.Text = "Accept";
            accept.SetBounds(288, 204, 76, 26);
            accept.Click += delegate { Answer(true); };
            Button reject = new Button();
            reject.Text = "Reject";
            reject.SetBounds(372, 204, 76, 26);
            reject.Click += delegate { Answer(false); };
            Controls.Add(accept);
            Controls.Add(reject);
            // When the user closes the window it is only hidden, so the list and the handler
            // subscriptions survive. Closes for any other reason go through.
            FormClosing += delegate(object sender, FormClosingEventArgs e) { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; Hide(); } };
            // Max(1, ...) avoids dividing by zero when a file has no chunks, and Min caps the
            // value at 100. For example, 3 of 8 chunks shows 37%.
            handler.OnDataReceived += delegate(FileTransferInfo info) { SetStatus(info, Math.Min(100, (int)(100 * info.ChunksReceived / Math.Max(1, info.TotalChunks))) + "%"); };
            handler.OnTransferCompleted += delegate(FileTransferInfo info) { SetStatus(info, "Completed"); };
            handler.OnTransferCancelled += delegate(FileTransferInfo info) { SetStatus(info, "Cancelled"); };
        }

        public ListView Transfers
        {
            get { return transfers; }
        }

        /// <summary>
        /// Offers a file to a contact.
        /// </summary>
        public void AddTransferRequest(JabberID to, OpenFileDialog openFileDialog, string name)
        {
            FileInfo file = new FileInfo(openFileDialog.FileName);
            FileTransferRequest request = new FileTransferRequest(to, AppController.Instance.CurrentUser);
            request.FileName = file.Name;
            request.FileSize = file.Length;
            // Files are sent in chunks of 8164 bytes, rounded up. A 20000 byte file gives 2.45,
            // which is 3 chunks; an empty file gives 0.
            request.TotalChunks = Math.Ceiling(file.Length / 8164.0);
            request.SessionId = Guid.NewGuid();
            // Falls back to loopback when no local address is known.
            request.IpAddress = AppController.Instance.LocalIP ?? IPAddress.Loopback.ToString();
            request.Port = FreePort();
            // The session is set up and the row listed before the offer goes out, so an answer
            // that arrives at once finds both.
            handler.InitateSession(request, file.FullName);
            AddRow(request.SessionId, file.Name, name, "Waiting", request);
            AppController.Instance.BeginSend(request);
        }

        /// <summary>
        /// Lists a file a contact offers, for the user to accept or reject.
        /// </summary>
        public void AddReceiveRequest(FileTransferRequest request)
        {
            AddRow(request.SessionId, request.FileName, request.From.UserName, "Offered", request);
        }

        public void Answer(bool accept)
        {
            // Only rows still marked "Offered" and tagged with a request can be answered. Our own
            // offers read "Waiting", and rows already answered read something else, so they are
            // ignored.
            if (transfers.SelectedItems.Count == 0 || !(transfers.SelectedItems[0].Tag is FileTransferRequest) || transfers.SelectedItems[0].SubItems[2].Text != "Offered")
                return;
            ListViewItem row = transfers.SelectedItems[0];
            FileTransferRequest request = (FileTransferRequest)row.Tag;
            // The answer goes back to the contact who made the offer.
            FileTransferResponse response = new FileTransferResponse(request.From);
            response.SessionId = request.SessionId;
            if (accept)
            {
                // We listen on a new port, and the sender's endpoint is taken from the offer.
                // Listening starts before the acceptance carrying this port is sent.
                int port = FreePort();
                handler.AcceptFileTransfer(request);
                FileTransferResponse sender = new FileTransferResponse();
                sender.IPAddress = request.IpAddress;
                sender.IPPort = request.Port;
                sender.SessionId = request.SessionId;
                handler.BeginReceive(sender, port);
                response.IPAddress = AppController.Instance.LocalIP ?? IPAddress.Loopback.ToString();
                response.IPPort = port;
            }
            response.MessageType = accept ? En_Message_Type.FILE_TRANSFER_ACCEPTED : En_Message_Type.FILE_TRANSFER_REJECT;
            row.SubItems[2].Text = accept ? "Receiving" : "Rejected";
            AppController.Instance.BeginSend(response);
        }

        /// <summary>
        /// The other side's answer to one of our offers.
        /// </summary>
        public void OnResponse(FileTransferResponse response)
        {
            // This is null when no row has this session id. SetRow ignores a null row.
            ListViewItem row = transfers.Items[response.SessionId.ToString()];
            switch (response.MessageType)
            {
                case En_Message_Type.FILE_TRANSFER_ACCEPTED:
                    handler.BeginTransfer(response);
                    Guid sessionId = response.SessionId;
                    // The session id is copied for the closure. After one second a separate thread
                    // signals completion, and any exception there is swallowed so it cannot end
                    // the process.
                    new Thread(delegate() { try { Thread.Sleep(1000); handler.SendTransferCompleted(sessionId); } catch (Exception) { } }).Start();
                    SetRow(row, "Sending");
                    break;
                case En_Message_Type.FILE_TRANSFER_REJECT:
                case En_Message_Type.FILE_TRANSFER_CANCEL:
                    handler.ClearSession(response.SessionId);
                    SetRow(row, response.MessageType == En_Message_Type.FILE_TRANSFER_REJECT ? "Rejected" : "Cancelled");
                    break;
                case En_Message_Type.TransferVerified:
                    handler.ClearSession(response.SessionId);
                    SetRow(row, "Completed");
                    break;
            }
            // The chat window is notified only when the answer names a sender and a window is open
            // for them.
            if (response.From != null)
            {
                MessagingWindow window = (MessagingWindow)AppController.Instance.ActiveChatUsers[response.From.FullJabberID];
                if (window != null)
                    window.SetMessage(string.Empty, response.MessageType);
            }
        }

        private void AddRow(Guid sessionId, string file, string contact, string status, FileTransferRequest request)
        {
            ListViewItem row = new ListViewItem(new[] { file, contact, status });
            // The session id is the row's key, used by the Items[...] lookups in OnResponse and
            // SetStatus.
            row.Name = sessionId.ToString();
            row.Tag = request;
            transfers.Items.Add(row);
        }

        private static void SetRow(ListViewItem row, string status)
        {
            if (row != null)
                row.SubItems[2].Text = status;
        }

        private void SetStatus(FileTransferInfo info, string status)
        {
            // Handler events may arrive on another thread, so the row is changed through
            // BeginInvoke. This is skipped once the window is disposed.
            if (info == null || IsDisposed)
                return;
            BeginInvoke(new MethodInvoker(delegate { SetRow(transfers.Items[info.SessionId.ToString()], status); }));
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused port. The probe is closed on
            // return, so that port can then be bound by the handler.
            using (UdpClient probe = new UdpClient(0))
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }
    }
}
