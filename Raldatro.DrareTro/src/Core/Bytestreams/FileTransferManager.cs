/*
 * Sends files to other JIDs and fields file offers from them over XMPP stream initiation. The
 * constructor registers a packet handler for incoming offers and sets up a StreamInitiationManager
 * with the file-transfer profile and an in-band bytestream provider, which every send and accept
 * goes through. The outgoing overloads all reduce to one path that wires the transfer's completion
 * events, records it in the active list and runs it. The list entry is dropped and the manager's
 * own event raised when that transfer completes or fails. Incoming offers are checked against
 * supported providers, then passed to listeners on a worker thread, and the reply is sent from the
 * completion callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.FileTransfer;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    public class FileTransferManager
    {
        private Session _session = null;
        private StreamInitiationManager _siManager = null;
        private List<FileTransfer> _activeTransfers = new List<FileTransfer>();
        private FileTransferProfile profile = new FileTransferProfile();

        public event EventHandler<FileTransferInitiationEventArgs> FileTransferRequested;
        public event EventHandler<EventArgs> TransferComplete;
        public event EventHandler<StreamErrorEventArgs> TransferFailed;

        public FileTransferManager(Session session)
        {
            _session = session;

            //hook-up the FileTransfer RequestPacket from XMPP
            _session.AddHandler(typeof(IQ.FileTransfer.FileTransferRequest),
                new PacketFactory.PacketReceivedDelegate(IncomingFileTransferRequest));

            //setup initiator manager
            _siManager = new StreamInitiationManager(_session);
            //hook-up file transfer manager to initiator manager
            _siManager.AddProfile("http://jabber.org/protocol/si/profile/file-transfer", new FileTransferProfile());
            //hook up a default profile/provider
            _siManager.AddProvider("http://jabber.org/protocol/ibb",
                new InbandBytestreamProvider(_siManager.HandleIncomingStreamRequest));
        }

        /// <summary>
        /// Handlers are attached before the transfer starts, so a completion or failure raised
        /// while BeginExecute runs still removes it from the active list.
        /// </summary>
        public IAsyncResult BeginSendFile(FileTransfer transfer, JabberID to)
        {
            transfer.TransferComplete += new EventHandler<EventArgs>(FileTransferComplete);
            transfer.TransferFailed += new EventHandler<StreamErrorEventArgs>(FileTransferFailed);
            _activeTransfers.Add(transfer);
            return transfer.BeginExecute(_siManager, to);
        }

        public IAsyncResult BeginSendFile(FileTransferOptions opts, JabberID to)
        {
            return BeginSendFile(new FileTransfer(opts), to);
        }

        public IAsyncResult BeginSendFile(string filename, JabberID to)
        {
            FileTransferOptions ftopts =
                new FileTransferOptions() { FilePath = filename };
            return BeginSendFile(ftopts, to);
        }

        /// <summary>
        /// Each recipient gets its own clone, so one transfer sent to three JIDs yields three
        /// independent transfers and three results in recipient order.
        /// </summary>
        public IAsyncResult[] BeginSendFiles(FileTransfer transfer, JabberID[] to)
        {
            List<IAsyncResult> transferStatus = new List<IAsyncResult>();
            foreach (JabberID jid in to)
            {
                transferStatus.Add(BeginSendFile(transfer.Clone() as FileTransfer, jid));
            }

            return transferStatus.ToArray();
        }

        public IAsyncResult[] BeginSendFiles(FileTransferOptions opts, JabberID[] to)
        {
            return BeginSendFiles(new FileTransfer(opts), to);
        }

        public IAsyncResult[] BeginSendFiles(string filename, JabberID[] to)
        {
            FileTransferOptions ftopts =
                new FileTransferOptions() { FilePath = filename };
            return BeginSendFiles(ftopts, to);
        }

        public IAsyncResult[] BeginSendFiles(string[] filenames, JabberID to)
        {
            List<IAsyncResult> transferStatus = new List<IAsyncResult>();
            foreach(string fname in filenames)
            {
                FileTransferOptions ftopts =
                    new FileTransferOptions() {FilePath = fname};
                transferStatus.Add(BeginSendFile(ftopts, to));
            }

            return transferStatus.ToArray();
        }

        /// <summary>
        /// Every file goes to every recipient: two files and three JIDs give six transfers, grouped
        /// by file.
        /// </summary>
        public IAsyncResult[] BeginSendFiles(string[] filenames, JabberID[] to)
        {
            List<IAsyncResult> transferStatus = new List<IAsyncResult>();
            foreach (string fname in filenames)
            {
                FileTransferOptions ftopts =
                    new FileTransferOptions() { FilePath = fname };
                transferStatus.AddRange(BeginSendFiles(ftopts, to));
            }

            return transferStatus.ToArray();
        }

        /// <summary>
        /// Removes the finished transfer from the active list, then re-raises the event with the
        /// transfer itself as sender so subscribers can tell which one finished.
        /// </summary>
        private void FileTransferComplete(object sender, EventArgs args)
        {
            FileTransfer ft = sender as FileTransfer;
            _activeTransfers.Remove(ft);
            if (TransferComplete != null)
                TransferComplete(sender, args);
        }

        /// <summary>
        /// Mirrors FileTransferComplete for failures, forwarding the transfer's
        /// StreamErrorEventArgs unchanged.
        /// </summary>
        private void FileTransferFailed(object sender, StreamErrorEventArgs args)
        {
            FileTransfer ft = sender as FileTransfer;
            _activeTransfers.Remove(ft);
            if (TransferFailed != null)
                TransferFailed(sender, args);
        }

        /// <summary>
        /// Runs for each incoming FileTransferRequest packet. An offer with no stream method in
        /// common is rejected with a bad-request error, an offer nobody listens for is declined as
        /// forbidden, and the rest go to listeners asynchronously.
        /// </summary>
        private void IncomingFileTransferRequest(Packet p)
        {
            FileTransferRequest ftr = p as FileTransferRequest;
            if (!ProviderSupported(ftr))
            {
                /* file transfer class must only support streams
                 * which DrareTro supports.
                 */
                var bre = new BadRequestPacketException(string.Empty, p,
                                                        PacketExceptionActionTypeEnum.Cancel);
                // The no-valid-streams condition in the stream-initiation namespace tells the
                // sender that none of its offered methods matched a registered provider.
                bre.CustomExceptionInformation = new ApplicationErrorCondition("no-valid-streams",
                                                                               "http://jabber.org/protocol/si");
                //cancel the request - sender wanted to give us the file but
                //we don't support any method they do
                this._session.SendAndForget(
                    new IQErrorResponse(bre));
                return;
            }

            if (FileTransferRequested != null)
            {
                FileTransferInitiationEventArgs args =
                    new FileTransferInitiationEventArgs(_siManager, ftr);
                // Copying the event to a local keeps the invocation list fixed even if handlers
                // unsubscribe meanwhile.
                EventHandler<FileTransferInitiationEventArgs> handlers = FileTransferRequested;
                // Delegate BeginInvoke accepts only a single-target delegate, so the possibly
                // multicast event is wrapped in one lambda that calls all handlers in turn.
                EventHandler<FileTransferInitiationEventArgs> invokeAll = (s, a) => handlers(s, a);
                // args is passed both as the handler argument and as AsyncState, so the callback
                // receives the same instance the listeners modified.
                invokeAll.BeginInvoke(_siManager, args, InitiationRequestedCallback, args);
            }
            else
            {
                //cancel the request - sender wanted to give us the file but
                //we have no listeners to field the request for input
                this._session.SendAndForget(
                    new IQErrorResponse(
                        new ForbiddenPacketException("Offer Declined", p,
                            PacketExceptionActionTypeEnum.Cancel)));
            }
        }

        /// <summary>
        /// EndInvoke must be called to finish the asynchronous delegate call; an exception a
        /// listener threw is caught, and the request is then answered with the listener's choices.
        /// </summary>
        internal void InitiationRequestedCallback(IAsyncResult ar)
        {
            // AsyncDelegate is the invokeAll wrapper, which has the
            // EventHandler<FileTransferInitiationEventArgs> type this cast expects.
            AsyncResult async = (AsyncResult)ar;
            try
            {
                ((EventHandler<FileTransferInitiationEventArgs>)async.AsyncDelegate).EndInvoke(ar);
            }
            catch (Exception)
            {
            }
            // The stream-initiation manager builds the reply from whatever Cancel, ChosenMethod
            // and option values the listeners left on this args object.
            StreamInitiationEventArgs e = ar.AsyncState as StreamInitiationEventArgs;

            _siManager.HandleInitiationRequest(e);
        }

        /// <summary>
        /// Returns true at the first offered method that equals a registered provider name,
        /// comparing ordinally; an offer with no methods yields false.
        /// </summary>
        private bool ProviderSupported(FileTransferRequest ftr)
        {
            //loop thru offerred methods
            foreach (string offmeth in ftr.StreamMethods)
            {
                //search supported providers for offered content
                foreach (string meth in _siManager.SupportedProviders)
                {
                    if (offmeth == meth)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same bookkeeping as BeginSendFile, but calls Execute on the calling thread instead of
        /// BeginExecute.
        /// </summary>
        public void SendFile(FileTransfer transfer, JabberID to)
        {
            transfer.TransferComplete += new EventHandler<EventArgs>(FileTransferComplete);
            transfer.TransferFailed += new EventHandler<StreamErrorEventArgs>(FileTransferFailed);
            _activeTransfers.Add(transfer);
            transfer.Execute(_siManager, to);
        }

        public void SendFile(FileTransferOptions opts, JabberID to)
        {
            SendFile(new FileTransfer(opts), to);
        }

        public void SendFile(string filename, JabberID to)
        {
            FileTransferOptions ftopts =
                new FileTransferOptions() { FilePath = filename };
            SendFile(ftopts, to);
        }

        /// <summary>
        /// Each file is sent to every recipient through the cloning overload, one transfer per
        /// file-recipient pair.
        /// </summary>
        public void SendFiles(string[] filenames, JabberID[] to)
        {
            foreach (string fname in filenames)
            {
                FileTransferOptions ftopts =
                    new FileTransferOptions() { FilePath = fname };
                SendFiles(ftopts, to);
            }
        }

        /// <summary>
        /// Each recipient gets its own clone, and Execute is called for each one in turn on this
        /// thread.
        /// </summary>
        public void SendFiles(FileTransfer transfer, JabberID[] to)
        {
            foreach (JabberID jid in to)
            {
                SendFile(transfer.Clone() as FileTransfer, jid);
            }
        }

        public void SendFiles(FileTransferOptions opts, JabberID[] to)
        {
            SendFiles(new FileTransfer(opts), to);
        }

        public void SendFiles(string filename, JabberID[] to)
        {
            FileTransferOptions ftopts =
                new FileTransferOptions() { FilePath = filename };
            SendFiles(ftopts, to);
        }

        public void SendFiles(string[] filenames, JabberID to)
        {
            foreach (string fname in filenames)
            {
                FileTransferOptions ftopts =
                    new FileTransferOptions() { FilePath = fname };
                SendFile(ftopts, to);
            }
        }

    }
}
