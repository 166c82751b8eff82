/*
 * Carries whole packets between two endpoints over direct-connect bytestreams and receives them
 * the same way, with one shared instance keeping a state record per stream ID. To send,
 * StreamPacketAsync either queues a packet on the stream already open for the same session and
 * remote JID, or queues it on a new state and starts opening a stream through BytestreamFactory.
 * StreamOpenCallback then hooks the stream's Data and Status events and starts a background send
 * thread. That thread announces the packet's size and MD5 hash, waits for the peer to accept, and
 * writes the UTF-8 XML. To receive, ReceiveBytestream registers a state and opens the stream, and
 * PrepareToReceive records the announced size and hash and acknowledges them. result_Data then
 * counts the arriving bytes, checks the hash once the full size is in, and passes the XML to the
 * session's packet processor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Bytestreams;
using System.Threading;
using Raldatro.DrareTro.Core.IQ.Bytestreams;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.SASL;

namespace Raldatro.DrareTro.Core.Bytestreams {
    public class DirectConnectBytestreamManager {

        /// <summary>
        /// One shared instance, created eagerly; the constructor is private, so every caller uses
        /// the same stream dictionary and the same event subscribers.
        /// </summary>
        private static DirectConnectBytestreamManager _instance = new DirectConnectBytestreamManager();
        public static DirectConnectBytestreamManager Instance { get { return _instance; } }
        /// <summary>
        /// Hands states from SendNextPacket to SendPacketThread. A new thread takes whatever state
        /// is at the head, so threads and states are paired only by queue order. This queue has its
        /// own lock, separate from lock(this).
        /// </summary>
        private static readonly Queue<StreamState> _stateQueue = new Queue<StreamState>();

        /// <summary>
        /// Stream ID to state. Entries are added when a stream is requested or accepted, and
        /// removed by CloseAndCancelState or RetrySendPackets.
        /// </summary>
        private Dictionary<String, StreamState> _streamState = new Dictionary<string, StreamState>();

       

        private DirectConnectBytestreamManager() { }

        private void CancelAllPackets(StreamState state) {
        }

        /// <summary>
        /// Cancel current receive operations
        /// </summary>
        /// <param name="parentStreamID"></param>
        public void CancelCurrentReceivePacketStream(String parentStreamID) { 
            // An unknown ID throws ArgumentOutOfRangeException. Both directions share the one
            // Bytestream, so closing it here also ends any send in progress.
            StreamState toCancel;
            lock(this) {
                if (!_streamState.ContainsKey(parentStreamID)) {
                    throw new ArgumentOutOfRangeException();
                }
                toCancel = _streamState[parentStreamID];
            }
            if (toCancel != null && toCancel.Stream != null) {
                toCancel.Stream.Close();
            }
        }

        /// <summary>
        /// Cancel current send operations
        /// </summary>
        /// <param name="parentStreamID"></param>
        public void CancelCurrentSendPacketStream(String parentStreamID) { 
            
            lock(this) {
                if (!_streamState.ContainsKey(parentStreamID)) {
                    throw new ArgumentOutOfRangeException();
                }
                StreamState state = _streamState[parentStreamID];
                // CancelSend is read by result_Data on the next outgoing chunk, which marks the
                // head packet Cancelled and sets e.Cancel.
                if (state.SendActive) {
                    state.CancelSend = true;
                }
                if (state.Stream != null) {
                    state.Stream.Close();
                    // The Closed status is raised here directly, while lock(this) is held, so
                    // subscribers run inside the lock.
                    OnStatus(this, new BytestreamEventArgs(state.Stream, null, BytestreamStatus.Closed));
                }
            }
        }

        /// <summary>
        /// Immediately close, cancel, and discard all streams with an endpoint.
        /// </summary>
        /// <param name="endpoint"></param>
        public void CloseAllStreams(JabberID endpoint) { 
            if (endpoint == null) { 
                // JabberID.BareJID is used for the match, so streams to every resource of the
                // endpoint are closed.
                throw new ArgumentNullException("endpoint");
            }
            // Matches are collected under the lock and closed afterwards; CloseAndCancelState
            // takes the lock itself and closes each stream.
            List<StreamState> toClose = new List<StreamState>();
            lock (this) { 
                foreach (StreamState state in _streamState.Values) {
                    if (state.RemoteJID != null && state.RemoteJID.BareJID.Equals(endpoint.BareJID)) {
                        toClose.Add(state);
                    }
                }
            }
            foreach (StreamState state in toClose) {
                try {
                    CloseAndCancelState(state.StreamID);
                } catch {}
            }
        }

        /// <summary>
        /// The entry is removed before the stream is closed, so a later lookup in result_Data
        /// treats the stream as gone. An ID that is not present does nothing.
        /// </summary>
        private void CloseAndCancelState(String streamID) { 
            StreamState result = null;
            lock(this) {
                if (_streamState.ContainsKey(streamID)) {
                    result = _streamState[streamID];
                    _streamState.Remove(streamID);
                }
            }
            if (result != null) {
                CancelAllPackets(result);
                if (result.Stream != null) {
                    result.Stream.Close();
                }
            }
        }

        /// <summary>
        /// The caller must hold lock(this). This is a linear scan: the session must be the same
        /// object and RemoteJID must equal the endpoint, and the first match wins.
        /// </summary>
        private StreamState GetStream(JabberID endpoint, Session cnn) {
            StreamState result = null;
            foreach (StreamState state in _streamState.Values) {
                if (Object.ReferenceEquals(state.Session, cnn) && state.RemoteJID.Equals(endpoint)) {
                    result = state;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Cancel a stream during its initial association.
        /// </summary>
        /// <param name="p"></param>
        private void IncomingCancelCallback(Packet p) {
            // Registered on the session in StreamOpenCallback. An incoming cancel for a stream ID
            // is handled as a cancel of this side's send on that stream.
            DirectConnectCancelRequest cancelRequest = p as DirectConnectCancelRequest;
            CancelCurrentSendPacketStream(cancelRequest.StreamID);
        }

        /// <summary>
        /// Fired AFTER a packet has been received
        /// </summary>
        public event EventHandler<BytestreamPacketEventArgs> AfterPacketReceive;
        private void OnAfterPacketReceive(BytestreamPacketEventArgs e) {
            if (AfterPacketReceive != null) {
                AfterPacketReceive(this, e);
            }
        }

       
        /// <summary>
        /// Fired AFTER a packet is dispatched, or its send has failed.
        /// </summary>
        public event EventHandler<BytestreamPacketEventArgs> AfterPacketSend;
        private void OnAfterPacketSend(BytestreamPacketEventArgs e) {
            if (AfterPacketSend != null) {
                AfterPacketSend(this, e);
            }
        }
        
        /// <summary>
        /// Fired BEFORE a packet is received
        /// </summary>
        public event EventHandler<BytestreamPacketEventArgs> BeforePacketReceive;
        private void OnBeforePacketReceive(BytestreamPacketEventArgs e) {
            if (BeforePacketReceive != null) {
                BeforePacketReceive(this, e);
            }
        }

        /// <summary>
        /// Fired BEFORE a packet is dispatched.
        /// </summary>
        public event EventHandler<BytestreamPacketEventArgs> BeforePacketSend;
        private void OnBeforePacketSend(BytestreamPacketEventArgs e) {
            if (BeforePacketSend != null) {
                BeforePacketSend(this, e);
            }
        }

        /// <summary>
        /// Notify send/receive progress.
        /// </summary>
        public event EventHandler<PercentCompleteDataEventArgs> Data;
        /// <summary>
        /// The sender is passed through as given; result_Data passes this manager.
        /// </summary>
        private void OnData(object sender, PercentCompleteDataEventArgs e) {
            if (Data != null) {
                Data(sender, e);
            }
        }

        /// <summary>
        /// Fired before a packet send is negotiated.
        /// </summary>
        public event EventHandler Negotiate;
        private void OnNegotiate() {
            if (Negotiate != null) {
                Negotiate(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Notify stream status changes.
        /// </summary>
        public event EventHandler<BytestreamEventArgs> Status;

        private void OnReadyToReceive(JabberID sendingJID, JabberID receivingJID) { 
            
        }

        private void OnReceiveCompleted(bool wasCancelled) { 
            
        }

        private void OnStatus(object sender, BytestreamEventArgs e) {
            if (Status != null) {
                Status(sender, e);
            }
        }

        /// <summary>
        /// Called before an incoming request is processed.
        /// </summary>
        /// <param name="req"></param>
        public void PrepareToReceive(DirectConnectIncomingRequest req) {
            // Called when the peer announces a packet. The stream state must already exist, from
            // ReceiveBytestream or StreamPacketAsync.
            if (req == null) {
                throw new ArgumentNullException("req");
            }
            // A positive size is required because result_Data divides by it and allocates the
            // receive buffer from it.
            if (req.SizeBytes <= 0) {
                throw new ArgumentOutOfRangeException("req", "The announced packet size must be positive.");
            }
            lock (this) {
                StreamState currentStream;
                _streamState.TryGetValue(req.StreamID, out currentStream);
                if (currentStream == null) {
                    throw new InvalidOperationException("No bytestream exists for the stream.");
                }
                // Only one packet may be in flight per stream; ReceiveActive is cleared only after
                // a complete packet has been processed.
                if (currentStream.ReceiveActive) { 
                    throw new InvalidOperationException("Already receiving a packet on this stream.");
                }
                // The count is reset so the first chunk of this packet is counted from zero and
                // raises BeforePacketReceive.
                currentStream.DataReceived = 0;
                currentStream.ExpectedReceiveSize = req.SizeBytes;
                currentStream.ReceiveMd5Hash = req.Md5Hash;
                currentStream.ReceiveActive = true;

                // This IQ result is the acceptance that the sender's Session.Send waits for. It is
                // sent only after the receive fields are set.
                Raldatro.DrareTro.Core.IQ.IQResultResponse response = new Raldatro.DrareTro.Core.IQ.IQResultResponse(req);
                currentStream.Session.SendAndForget(response);
                OnReadyToReceive(req.From, req.To);
            }
        }


        /// <summary>
        /// Handle an incoming sender
        /// </summary>
        /// <param name="req"></param>
        public void ReceiveBytestream(DirectConnectStreamInitiationRequest req, Session cnn) {
            if (req == null) {
                throw new ArgumentNullException("req");
            }
            if (cnn == null) {
                throw new ArgumentNullException("cnn");
            }

            lock (this) {
                //get existing stream, if any.
                StreamState state = GetStream(req.From, cnn);
                if (state != null) {
                    CloseAndCancelState(state.StreamID);
                }
                //ensure a clean state
                state = new StreamState() {
                    RemoteJID = req.From,
                    LocalJID = req.To,
                    Session = cnn,
                    StreamID = req.StreamID
                };

                // Dictionary.Add throws if this stream ID is already registered.
                _streamState.Add(req.StreamID, state);

                // Timeout of 60000 ms. The state travels as the async state and is picked up again
                // in StreamOpenCallback.
                BytestreamFactory.Instance.BeginOpenBytestream(
                    req,
                    60000, cnn, StreamOpenCallback, state);
            }
        }

        /// <summary>
        /// Incoming data bytes; receivers read it.
        /// </summary>
        /// <param name="e"></param>
        private void result_Data(object sender, BytestreamDataEventArgs e) {
            // the stream is closed or we are no longer interested in digesting packets from it.
            if (!_streamState.ContainsKey(e.Stream.StreamID)) {
                // Data for a stream with no registered state is not processed, and that stream is
                // closed.
                e.Stream.Close();
                return;
            }
            StreamState state = _streamState[e.Stream.StreamID];

            if (e.Direction == BytestreamDataDirection.Incoming) {

                // A count of zero marks the first chunk of a packet, so BeforePacketReceive fires
                // once per packet.
                if (state.DataReceived == 0) { 
                    OnBeforePacketReceive(new BytestreamPacketEventArgs(state.RemoteJID, state.LocalJID, state.Stream, null, state.Stream.CurrentStatus, null, BytestreamPacketStatus.InProgress));
                }

                state.DataReceived += e.DataSize;
                // Floor of the received share of the announced size. For example, 1500 of 4000
                // bytes is 37.5, which becomes 37.
                int percentComplete = Convert.ToInt32(Math.Floor(((double)state.DataReceived / (double)state.ExpectedReceiveSize) * 100.0d));

                PercentCompleteDataEventArgs recev = new PercentCompleteDataEventArgs(e.Stream, e.DataSize, BytestreamDataDirection.Incoming, percentComplete, state.ExpectedReceiveSize, state.DataReceived);
                OnData(this, recev);
                //check for host cancellation requeset
                //allow the handler to cancel the operation.
                if (recev.Cancel) {
                    // A Data handler may set Cancel. The stream is closed and AfterPacketReceive
                    // reports Cancelled; ReceiveActive is left as it is.
                    state.Stream.Close();
                    OnAfterPacketReceive(new BytestreamPacketEventArgs(state.RemoteJID, state.LocalJID, state.Stream, null, state.Stream.CurrentStatus, null, BytestreamPacketStatus.Cancelled));
                    return;
                }


                //the full packet has been received
                if (state.DataReceived == state.ExpectedReceiveSize) {

                    // Bytes are taken from the stream only when the running count equals the
                    // announced size exactly.
                    byte[] buff = new byte[state.ExpectedReceiveSize];
                    // The whole packet is read with one call into a buffer of exactly the
                    // announced length.
                    e.Stream.Read(buff, 0, state.ExpectedReceiveSize);

                    String packetAsXml = Encoding.UTF8.GetString(buff, 0, buff.Length);
                    // The sender computes its hash with the same Utility call, so both hex strings
                    // have the same format.
                    if (Utility.GetMD5HashAsHexString(buff) == state.ReceiveMd5Hash) {
                        // The XML is injected into the session's packet processor as if it had
                        // arrived on the client connection's socket.
                        state.Session.PacketProcessor.OnXMLPacket(packetAsXml, state.Session.ClientConnection.SocketID);
                    } else {
                        // On a hash mismatch the stream is closed and the exception leaves the
                        // Data handler.
                        e.Stream.Close();
                        throw new InvalidOperationException("Received data is corrupt.");
                    }
                    // The stream stays open while a send is active, because sending uses the same
                    // Bytestream.
                    if (!state.SendActive) {
                        e.Stream.Close();
                    }
                    // Cleared only now, so PrepareToReceive accepts the next announcement.
                    state.ReceiveActive = false;
                    OnAfterPacketReceive(new BytestreamPacketEventArgs(state.RemoteJID, state.LocalJID, state.Stream, null, state.Stream.CurrentStatus, null, BytestreamPacketStatus.Completed));
                }

            } else if (e.Direction == BytestreamDataDirection.Outgoing) {

                state.DataSent += e.DataSize;
                // Same floor percentage as above, against ExpectedSendSize. SendPacketThread sets
                // that size after the peer accepts and before writing.
                int percentComplete = Convert.ToInt32(Math.Floor(((double)state.DataSent / (double)state.ExpectedSendSize) * 100.0d));

                PercentCompleteDataEventArgs send = new PercentCompleteDataEventArgs(e.Stream, e.DataSize, BytestreamDataDirection.Outgoing, percentComplete, state.ExpectedSendSize, state.DataSent);

                OnData(this, send);

                //allow the host to cancel the send.
                if (send.Cancel) {
                    // A handler cancel closes the stream and falls through to the CancelSend
                    // handling below.
                    state.Stream.Close();
                    state.CancelSend = true;
                }
                if (state.CancelSend) {
                    // While Write runs, the packet being written is still at the head of the
                    // queue, because SendPacketThread dequeues it only after Write returns.
                    state.PacketQueue.Peek().State = BytestreamPacketStatus.Cancelled;
                    // e.Cancel is set so the stream can see that the send was cancelled.
                    e.Cancel = state.CancelSend;
                    state.SendActive = false;
                    return;
                }

                //assume an on-time delivery.
                if (state.ExpectedReceiveSize > 0 && state.DataReceived == state.ExpectedReceiveSize) {
                    state.PacketQueue.Peek().State = BytestreamPacketStatus.Completed;
                }

            }
        }

        /// <summary>
        /// On Closed, both handlers are unhooked so no more events arrive for this stream, and its
        /// state is removed. Every status, Closed or not, is then forwarded to Status subscribers.
        /// </summary>
        private void result_Status(object sender, BytestreamEventArgs e) {

            if (e.Status == BytestreamStatus.Closed) {
                e.Stream.Data -= result_Data;
                e.Stream.Status -= result_Status;
                CloseAndCancelState(e.Stream.StreamID);
            }
            OnStatus(sender, e);
        }

        /// <summary>
        /// Send the packets in the queue again.
        /// </summary>
        private void RetrySendPackets(StreamState strmState) {
            // The state is removed so StreamPacketAsync finds no stream for this peer and opens a
            // new one.
            lock (this) {
                if (_streamState.ContainsKey(strmState.StreamID)) {
                    _streamState.Remove(strmState.StreamID);
                }
            }
            //reset state.

            while (strmState.PacketQueue.Count > 0) {
                // Packets are re-submitted in queue order. The first creates and registers a new
                // state, and the rest find that state through GetStream and join its queue. Each
                // packet gets a fresh wrapper.
                Packet p = strmState.PacketQueue.Dequeue().Packet;

                StreamPacketAsync(p, strmState.Session);
            }
        }

        private void SendNextPacket(StreamState state) {
            // SendActive is set under the queue lock before the thread starts, so a
            // StreamPacketAsync call in between does not start a second sender for the same state.
            lock (_stateQueue) {
                _stateQueue.Enqueue(state);
                state.SendActive = true;
            }
            Thread thrd = new Thread(SendPacketThread);
            // A background thread does not keep the process alive. The name shows the remote JID.
            thrd.IsBackground = true;
            thrd.Name = "DirectConnect to " + state.RemoteJID.ToString();
            thrd.Start();
        }

        private void SendPacketThread() {
            StreamState state;
            bool sendMore = false;
            bool released = false;

            lock (_stateQueue) {
                // The queue can be empty if a recursive call already took the state that was
                // queued for this thread.
                if (_stateQueue.Count == 0) {
                    return;
                }
                state = _stateQueue.Dequeue();
            }

            state.SendActive = true;

            BytestreamPacketWrapper outgoingPacketWrapper = null;
            try {
                OnNegotiate();
                // Peek, not Dequeue: the packet stays at the head during negotiation and writing,
                // so result_Data and the failure path can find it.
                outgoingPacketWrapper = state.PacketQueue.Peek();
                Packet outgoingPacket = outgoingPacketWrapper.Packet;


                byte[] data = outgoingPacket.GetXmlAsUTF8();
                string outgoingPacketMd5Hash = Utility.GetMD5HashAsHexString(data);


                // The announcement carries the byte count, hash and stream ID that
                // PrepareToReceive records on the other side.
                DirectConnectIncomingRequest outgoing = new DirectConnectIncomingRequest(state.RemoteJID, data.Length, outgoingPacketMd5Hash, state.StreamID);
                try {
                    // Session.Send answers null, not an exception, when the peer refuses the packet or lets it time out.
                    if (state.Session.Send(outgoing, 60000) == null) {
                        throw new InvalidOperationException("The peer did not accept the packet.");
                    }
                } catch (BadRequestPacketException) {
                    // A bad request moves every queued packet, this one included, onto a newly
                    // opened stream.
                    RetrySendPackets(state);
                    return;
                }
                // DataSent changes only in result_Data's outgoing branch. So the comparison after
                // Write reports Completed only if Data events counted every written byte.
                state.ExpectedSendSize = data.Length;
                state.DataSent = 0;


                //every stream write is a new event.
                try {
                    OnBeforePacketSend(new BytestreamPacketEventArgs(state.LocalJID, state.RemoteJID, state.Stream, null, BytestreamStatus.Open, outgoingPacket));

                    outgoingPacketWrapper.State = BytestreamPacketStatus.InProgress;
                    
                    // If the write throws, this packet is still at the head and is re-sent by
                    // RetrySendPackets or dequeued by the catch below.
                    state.Stream.Write(data, 0, data.Length);
                    //dequeue this packet.
                    lock (this) {
                        // The packet leaves the queue only after Write returns.
                        outgoingPacketWrapper = state.PacketQueue.Dequeue();
                    }
                    
                    if (state.ExpectedSendSize == state.DataSent) {
                        OnAfterPacketSend(new BytestreamPacketEventArgs(state.LocalJID, state.RemoteJID, state.Stream, null, BytestreamStatus.Open, outgoingPacket, BytestreamPacketStatus.Completed));
                    } else { 
                        OnAfterPacketSend(new BytestreamPacketEventArgs(state.LocalJID, state.RemoteJID, state.Stream, null, BytestreamStatus.Open, outgoingPacket, BytestreamPacketStatus.Cancelled));
                    }
                } catch (ObjectDisposedException) { 
                    // A disposed stream is handled the same way as a bad request: everything still
                    // queued is re-sent.
                    RetrySendPackets(state);
                    return;
                }
                lock (this) {
                    // released stops the finally block from clearing SendActive, which stays set
                    // while more packets are pending.
                    released = true;
                    sendMore = 0 < state.PacketQueue.Count;
                    if (sendMore) {
                        lock (_stateQueue) {
                            // The state is queued again and this same thread continues by
                            // recursion. The recursive call takes whatever state is at the head of
                            // the shared queue.
                            _stateQueue.Enqueue(state);
                        }
                    } else {
                        state.SendActive = false;
                    }
                }
                if (sendMore) {
                    SendPacketThread();
                }
                    
            }
            catch (Exception ex) {
                // The packet that failed leaves the queue, so the ones behind it are not held up, and
                // its sender is told, as of a packet cut short.
                bool failed;
                lock (this) {
                    // The packet is removed only if it is still at the head. If a handler throws
                    // after the dequeue following Write, the next packet is left alone.
                    failed = outgoingPacketWrapper != null && 0 < state.PacketQueue.Count && Object.ReferenceEquals(state.PacketQueue.Peek(), outgoingPacketWrapper);
                    if (failed) {
                        state.PacketQueue.Dequeue();
                    }
                }
                if (failed) {
                    outgoingPacketWrapper.State = BytestreamPacketStatus.Cancelled;
                    OnAfterPacketSend(new BytestreamPacketEventArgs(state.LocalJID, state.RemoteJID, state.Stream, ex, BytestreamStatus.Open, outgoingPacketWrapper.Packet, BytestreamPacketStatus.Cancelled));
                }
            } finally {
                // Clears SendActive on every exit that did not reach the decision above, including
                // returns after a retry and the catch path.
                if (!released) {
                    state.SendActive = false;
                }
            }
        }

        private void StreamOpenCallback(IAsyncResult asyncResult) {
            Bytestream result = BytestreamFactory.Instance.EndOpenBytestream(asyncResult);
            //use the object created next the call to begin...
            StreamState state;
            lock (this) {


                state = asyncResult.AsyncState as StreamState;
                // Handlers are attached under lock(this). When StreamPacketAsync's block runs on
                // another thread, it has finished queuing the packet before this check of
                // PacketQueue runs.
                state.Stream = result;
                result.Data += result_Data;
                result.Status += result_Status;


                // The cancel handler is added to the session each time a stream opens.
                state.Session.AddHandler(typeof(DirectConnectCancelRequest), IncomingCancelCallback);
                if (0 < state.PacketQueue.Count) {
                    // Starts sending the packets queued while the stream was opening.
                    SendNextPacket(state);
                }
            }
        }

        private void StreamPacketAsync(Packet outgoingPacket, Session cnn) {
            if (outgoingPacket == null) {
                throw new ArgumentNullException("outgoingPacket");
            }
            if (cnn == null) {
                throw new ArgumentNullException("cnn");
            }

            //IQ's must always have defined to and from
            if (!(outgoingPacket.To.IsFullJID())) {
                throw new ArgumentException("Packet must have a Full JID as the To address");
            }
            lock (this) {
                //do not re-open a stream for the same endpoint
                //instead, queue the packet.
                StreamState existingStream = GetStream(outgoingPacket.To, cnn);
                // Matches on this session and the exact full JID, so different resources of one
                // user get separate streams.
                if (existingStream == null) {

                    StreamState state = new StreamState() { RemoteJID = outgoingPacket.To, LocalJID = outgoingPacket.From, Session = cnn };
                    string newStreamID;
                    // Timeout of 60000 ms. The packet is only queued here; StreamOpenCallback
                    // starts sending once the stream is open.
                    BytestreamFactory.Instance.BeginOpenBytestream(MividorNamespaces.DirectConnect,
                        60000, cnn, outgoingPacket.To, out newStreamID, StreamOpenCallback, state);
                    state.StreamID = newStreamID;
                    state.EnqueuePacket(outgoingPacket);
                    
                    _streamState.Add(newStreamID, state);


                } else {
                    // If a send thread is active, it picks this packet up when it checks whether
                    // the queue still has packets. Otherwise a new thread is started.
                    existingStream.EnqueuePacket(outgoingPacket);
                    if (!existingStream.SendActive) {
                        SendNextPacket(existingStream);
                    }
                }

                

            }
        }

        public void StreamPacketAsync(Raldatro.DrareTro.Core.IQ.IQPacket outgoingPacket, Session cnn) {
            // Relies on the private overload's null and JID checks.
            StreamPacketAsync((Packet)outgoingPacket, cnn);
        }

        /// <summary>
        /// Checks the arguments before casting, then follows the same path as the IQ overload.
        /// </summary>
        public void StreamPacketAsync(Raldatro.DrareTro.Core.Message.AbstractMessagePacket outgoingPacket, Session cnn) {

            if (outgoingPacket == null) { 
                throw new ArgumentNullException("outgoingPacket");
            }
            if (cnn == null) { 
                throw new ArgumentNullException("cnn");
            }

            StreamPacketAsync((Packet)outgoingPacket, cnn);

        }

        public void StreamPacketAsync(Raldatro.DrareTro.Core.Presence.PresencePacket outgoingPacket, Session cnn) {
            if (outgoingPacket == null) {
                throw new ArgumentNullException("outgoingPacket");
            }
            if (cnn == null) {
                throw new ArgumentNullException("cnn");
            }

            StreamPacketAsync((Packet)outgoingPacket, cnn);

        }




        /// <summary>
        /// One record per stream ID, shared by the send thread and the Data handlers. The volatile
        /// flags keep the values that cross threads visible.
        /// </summary>
        private class StreamState {
            public Bytestream Stream;
            public String StreamID;

            /// <summary>
            /// Hex MD5 taken from the peer's announcement and compared once the whole packet has
            /// arrived.
            /// </summary>
            public String ReceiveMd5Hash;

            /// <summary>
            /// Set while a sender thread owns this state. It stops a second thread from being
            /// started.
            /// </summary>
            public volatile Boolean SendActive;
            public volatile Boolean CancelSend;
            public volatile Boolean ReceiveActive;

            // expected size of full packet received.
            public Int32 ExpectedSendSize;
            /// <summary>
            /// Announced receive size, used as the percentage divisor and as the buffer length.
            /// </summary>
            public Int32 ExpectedReceiveSize;

            /// <summary>
            /// Running byte counts, added to from Data events.
            /// </summary>
            public volatile Int32 DataSent;
            public volatile Int32 DataReceived;
            /// <summary>
            /// The head wrapper is the packet in flight. Wrappers stay queued until their write has
            /// returned.
            /// </summary>
            public Queue<BytestreamPacketWrapper> PacketQueue = new Queue<BytestreamPacketWrapper>();
            public void EnqueuePacket(Packet p) { 
                PacketQueue.Enqueue(new BytestreamPacketWrapper(p));
            }
            public Session Session;
            public JabberID RemoteJID;
            public JabberID LocalJID;
        }

        /// <summary>
        /// Pairs a packet with the status that result_Data, the send thread and the failure path
        /// update.
        /// </summary>
        private class BytestreamPacketWrapper { 
            public BytestreamPacketWrapper(Packet p) { 
                Packet = p;
            }
            public Packet Packet;
            public BytestreamPacketStatus State;
        }
    }
}
