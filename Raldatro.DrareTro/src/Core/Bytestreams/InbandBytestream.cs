/*
 * Bytestream that carries data inside ordinary packets exchanged through the PacketFactory, either
 * as IQ data requests or as messages. Incoming chunks are checked against a sequence counter that
 * wraps after 65535, appended to an in-memory buffer and handed out by Read. Read blocks on a
 * ManualResetEvent until data arrives or the stream closes. Write splits the caller's bytes into
 * BlockSize chunks and sends them as IQs, keeping up to four awaiting replies. If the first batch
 * times out, it switches to message packets. _errorTracker holds the IDs of chunks in flight so
 * incoming errors can be matched, and its lock guards the one-time close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Bytestreams;
using Raldatro.DrareTro.Core.IQ.Version;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    /// <summary>
    /// 
    /// </summary>
    public class InbandBytestream : Bytestream
    {

        private int _blockSize;
        /// <summary>
        /// Count of unread bytes in _bufferStream. It is volatile because Read and the packet
        /// handlers run on different threads; updates themselves happen under lock(this).
        /// </summary>
        private volatile int _bufferSize = 0;
        private MemoryStream _bufferStream;
        private volatile bool _closed = false;
        /// <summary>
        /// True while chunks are sent as IQ requests. Write sets it false when the first batch
        /// times out and nothing sets it back, so later writes go straight to message packets.
        /// </summary>
        private bool _doingIQ = true;
        /// <summary>
        /// Keys are the IDs of outgoing chunks not yet acknowledged; the values are unused. The
        /// object also serves as the lock for the _closed check in Close(bool).
        /// </summary>
        Dictionary<string, object> _errorTracker = new Dictionary<string, object>();
        private ManualResetEvent _gotData;
        /// <summary>
        /// Both sequences start at -1 (set in the constructor), so the first increment yields 0.
        /// </summary>
        private int _incomingSequence;
        private int _outgoingSequence;
        /// <summary>
        /// Each IQ timeout multiplies the per-chunk timeout by 1.5: 20000 ms, then 30000, then
        /// 45000. The grown value persists for the life of the stream.
        /// </summary>
        private float _writeChunkTimeoutIncreaseFactor = 1.5f;
        private volatile int _writeChunkTimeoutMs = 20 * 1000;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="blockSize"></param>
        /// <param name="factory"></param>
        /// <param name="streamID"></param>
        /// <param name="status"></param>
        /// <param name="direction"></param>
        /// <param name="endpoint"></param>
        public InbandBytestream(int blockSize, PacketFactory factory, string streamID, BytestreamStatus status, BytestreamDirection direction, JabberID endpoint)
            : base(factory, streamID, status, direction, endpoint)
        {
            // _bufferStream is still null here, so this only creates the empty MemoryStream that
            // incoming data is appended to.
            ResetBuffer();

            BlockSize = blockSize;
            // The base constructor already assigned this same factory and ran AddHandlers. The
            // setter's reference check makes this assignment a no-op, so handlers are registered
            // once.
            Factory = factory;
            IncomingSequence = -1;
            OutgoingSequence = -1;
            BufferSize = 0;
            GotData = new ManualResetEvent(false);
            Endpoint = endpoint;
            _errorTracker = new Dictionary<string, object>();
            _closed = false;
        }

        /// <summary>
        /// 
        /// </summary>
        protected override void AddHandlers()
        {
            // Every handler is keyed on the remote Endpoint. Both error packet types share
            // IncomingError, which filters by tracked ID.
            if (Factory != null)
            {
                Factory.AddHandler(
                    Endpoint
                    , typeof(InbandBytestreamMessage)
                    , IncomingMessage
                    , false
                );

                Factory.AddHandler(
                    Endpoint
                    , typeof(InBandBytestreamDataRequest)
                    , IncomingIQData
                    , false
                );

                Factory.AddHandler(
                     Endpoint
                     , typeof(IQErrorResponse)
                     , IncomingError
                     , false
                );

                Factory.AddHandler(
                    Endpoint
                    , typeof(CloseInbandBytestreamRequest)
                    , IncomingCloseRequest
                    , false
                );

                Factory.AddHandler(
                    Endpoint
                    , typeof(MessageErrorPacket)
                    , IncomingError
                    , false
                );

                Factory.AddHandler(
                    Endpoint
                    , typeof(UnavailableRequest)
                    , IncomingUnavailable
                    , false
                );
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override void Close()
        {
            Close(true);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sendClosePacket"></param>
        protected void Close(bool sendClosePacket)
        {
            // The check-and-set under the lock lets only the first of several concurrent closes
            // (from Read, Write or a packet handler) proceed; later calls return immediately.
            lock (_errorTracker)
            {
                if (_closed)
                    return;
                _closed = true;
            }

            // A failure while sending the close request is swallowed so local cleanup still
            // completes.
            if ((sendClosePacket == true) && (Factory != null))
                try
                {
                    Factory.SendAndForget(new CloseInbandBytestreamRequest(this.StreamID, this.Endpoint));
                }
                catch { }

            if (_bufferStream != null)
                _bufferStream.Close();

            // Setting the event wakes any thread blocked in Read, which then sees _closed and
            // throws ObjectDisposedException.
            _gotData.Set();

            base.Close();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pkt"></param>
        protected virtual void IncomingBytestreamData(IInBandBytestreamData pkt)
        {
            // The expected sequence is advanced before the comparison, so the first accepted chunk
            // must carry 0, the next 1 and so on, wrapping after 65535. Any gap or repeat closes
            // the stream and sends a close request to the peer.
            if (IncrementIncomingSequence() == pkt.Sequence)
            {
                // A null or empty payload is treated as the end of the stream and closes it, with
                // a close request sent to the peer.
                byte[] buffer = pkt.Data;

                // the code doesn't seem to handle that a zero close event being sent
                //  in fact, empty stuff doesn't seem to be used by anyone
                if (buffer != null && buffer.Length > 0)
                {
                    lock (this)
                    {
                        // ensure the next place to write is at end of buffer not appended to it
                        // on the next write
                        if (0 < BufferSize)
                        {
                            // Read compacts the buffer and leaves the position at 0, so without
                            // this seek new bytes would overwrite unread data. Example: with 6
                            // bytes unread at position 0, seek to 6 and write 10, and BufferSize
                            // becomes 16.
                            BufferStream.Seek(BufferSize, SeekOrigin.Begin);
                        }

                        BufferStream.Write(buffer, 0, buffer.Length);

                        BufferSize += buffer.Length;
                        // The event is set under the same lock as the BufferSize update, so a
                        // woken reader sees the new bytes.
                        _gotData.Set();
                    }

                    // The Data event is raised after the buffer lock is released, so subscribers
                    // run without holding it.
                    var data_args = new BytestreamDataEventArgs(this, buffer.Length, BytestreamDataDirection.Incoming);
                    OnData(this, data_args);
                }
                else
                    Close(true);
            }
            else
            {
                // Drop it like it's hot.
                // If we get an out of sequence packet just shut the bytestream  
                Close(true);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        protected virtual void IncomingCloseRequest(Packet p)
        {
            // The peer already closed, so no close request is sent back.
            Close(false);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p"></param>
        protected virtual void IncomingError(Packet p)
        {
            // The ID is taken from whichever of the two error types the packet is; any other
            // packet yields null and is ignored.
            MessageErrorPacket messagErrorP = p as MessageErrorPacket;
            IQErrorResponse iqErrorP = p as IQErrorResponse;
            string id;

            if (messagErrorP != null)
                id = messagErrorP.ID;
            else if (iqErrorP != null)
                id = iqErrorP.ID;
            else
                id = null;

            if (!string.IsNullOrEmpty(id))
            {
                bool idMatched = false;

                // Only an error whose ID matches a chunk registered by Write closes the stream;
                // errors for unrelated packets from the same endpoint pass through. The close
                // sends no close request.
                lock (_errorTracker)
                {
                    if (_errorTracker.ContainsKey(id))
                        idMatched = true;
                }

                if (idMatched)
                    Close(false);
            }

        }

        /// <summary>
        /// 
        /// </summary>
        protected virtual void IncomingIQData(Packet p)
        {

            // Data IQs carrying a different stream ID, compared ordinally, are ignored.
            if (p is InBandBytestreamDataRequest ibbIq
                && ibbIq.StreamID.Equals(StreamID, StringComparison.Ordinal))
            {
                try
                {
                    IncomingBytestreamData(ibbIq);

                    // The result acknowledgement goes out only after the chunk has been processed,
                    // and it is what completes the sender's pending IQ.
                    Factory.SendAndForget(new IQResultResponse(ibbIq));
                }
                catch (Exception e)
                {
                    // Any exception while buffering is answered with an internal-server-error IQ,
                    // followed by a close that notifies the peer.
                    Factory.SendAndForget(new IQErrorResponse(new InternalServerErrorPacketException("Unable to proccess data.", ibbIq, e)));
                    Close(true);
                }

            }

        }

        /// <summary>
        /// 
        /// </summary>
        protected virtual void IncomingMessage(Packet p)
        {

            // Message chunks get no acknowledgement. Only a failure produces a reply, as an error
            // message, followed by a close.
            if (p is InbandBytestreamMessage ibbMsg
                && ibbMsg.StreamID.Equals(StreamID, StringComparison.Ordinal))
                try
                {
                    IncomingBytestreamData(ibbMsg);
                }
                catch (Exception e)
                {
                    Factory.SendAndForget(new MessageErrorPacket(new InternalServerErrorPacketException("Unable to proccess data.", ibbMsg, e)));
                    Close(true);
                }


        }

        /// <summary>
        /// 
        /// </summary>
        protected virtual void IncomingUnavailable(Packet p)
        {
            // An UnavailableRequest from the endpoint ends the stream without sending a close
            // request.
            this.Close(false);
        }

        /// <summary>
        /// 
        /// </summary>
        protected virtual int IncrementIncomingSequence()
        {
            return IncrementSequence(ref _incomingSequence);
        }

        /// <summary>
        /// 
        /// </summary>
        protected virtual int IncrementOutgoingSequence()
        {
            return IncrementSequence(ref _outgoingSequence);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected virtual int IncrementSequence(ref int sequence)
        {
            int result;

            lock (this)
            {
                // Wraps at UInt16.MaxValue: 65534 becomes 65535, and 65535 becomes 0. The lock on
                // this makes the increment and read atomic, and it is the same lock Read and the
                // buffering code use.
                if (sequence == System.UInt16.MaxValue)
                    sequence = 0;
                else
                    sequence++;

                result = sequence;
            }

            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!CanRead)
                throw new InvalidOperationException();

            // Blocks until a chunk arrives or Close sets the event. The event stays set while
            // BufferSize is above zero, so repeated reads do not block until the buffer is
            // emptied.
            _gotData.WaitOne();

            // Close also closes the buffer stream, so once _closed is set Read throws rather than
            // returning data.
            if (_closed)
                throw new ObjectDisposedException(this.GetType().Name);

            int numberOfBytesRead = 0;

            lock (this)
            {
                if (0 < BufferSize)
                {
                    BufferStream.Seek(0, SeekOrigin.Begin);

                    // Partial read, for example 10 buffered and count 4. Four bytes go to the
                    // caller, the other 6 are copied to the front, length and capacity shrink to
                    // 6, and the event stays set.
                    if (BufferSize > count)
                    {
                        numberOfBytesRead = count;
                        // read from memory 
                        BufferStream.Read(buffer, offset, count);

                        // reset the contents of the buffer to the remnants

                        // the remnant size of the buffer
                        int remnantSize = BufferSize - count;

                        // the remnant copied of the buffer
                        byte[] bufRemnant = new byte[remnantSize];

                        BufferStream.Read(bufRemnant, 0, remnantSize);

                        // reset the buffer to the remnants
                        BufferStream.Seek(0, SeekOrigin.Begin);

                        BufferStream.Write(bufRemnant, 0, remnantSize);

                        BufferStream.Seek(0, SeekOrigin.Begin);

                        // change the buffer size
                        BufferSize = remnantSize;
                        BufferStream.SetLength(remnantSize);
                        // Capacity is trimmed to the remnant, so the stream drops the larger
                        // allocation left by earlier chunks.
                        BufferStream.Capacity = remnantSize;
                    }
                    else
                    {
                        // Drain case, for example 3 buffered and count 4: 3 bytes are returned,
                        // the buffer is emptied and the event is reset, so the next Read blocks
                        // for new data.
                        numberOfBytesRead = BufferSize;
                        // read from memory 
                        BufferStream.Read(buffer, offset, BufferSize);

                        // clear the buffer
                        BufferSize = 0;
                        BufferStream.Seek(0, SeekOrigin.Begin);
                        BufferStream.SetLength(0);

                        _gotData.Reset();
                    }
                }

            }
            return numberOfBytesRead;
        }

        /// <summary>
        /// 
        /// </summary>
        protected override void RemoveHandlers()
        {
            // Unregisters the six handlers AddHandlers registered, using the current Factory.
            // During a swap the base setter calls this while Factory still holds the old value.
            if (Factory != null)
            {
                Factory.RemoveHandler(
                    Endpoint
                    , typeof(InbandBytestreamMessage)
                    , IncomingMessage
                );

                Factory.RemoveHandler(
                    Endpoint
                    , typeof(InBandBytestreamDataRequest)
                    , IncomingIQData
                );

                Factory.RemoveHandler(
                    Endpoint
                    , typeof(IQErrorResponse)
                    , IncomingError
                );

                Factory.RemoveHandler(
                    Endpoint
                    , typeof(CloseInbandBytestreamRequest)
                    , IncomingCloseRequest
                );

                Factory.RemoveHandler(
                    Endpoint
                    , typeof(MessageErrorPacket)
                    , IncomingError
                );

                Factory.RemoveHandler(
                    Endpoint
                    , typeof(UnavailableRequest)
                    , IncomingUnavailable
                );
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void ResetBuffer()
        {
            // Any existing buffer is closed before being replaced, which discards its unread
            // bytes.
            if (_bufferStream != null)
                _bufferStream.Close();

            _bufferStream = new MemoryStream();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!CanWrite)
                throw new InvalidOperationException();

            if (_closed)
                throw new ObjectDisposedException(this.GetType().Name);

            // we wil write JUST this time, in case we error out and have to crank back the value I need to
            // use something as the ID. 
            // so, if ever there were an argument for local global variables - here it is
            lock (_errorTracker)
                _errorTracker.Clear();


            // countLeft, bufferOffset and savedSeq form the restart point. If the first IQ batch
            // times out, the whole write is resent as messages from offset, with the outgoing
            // sequence rolled back.
            int countLeft = count, bufferOffset = offset;
            var resendQueue = new List<System.IAsyncResult>();
            bool atFirstAttempt = true;
            int savedSeq = _outgoingSequence;
            while (countLeft > 0)
            {
                int chunkLength;
                // Example with BlockSize 4096 and count 10000: chunks of 4096, 4096 and 1808
                // bytes.
                if (countLeft > BlockSize)
                    chunkLength = BlockSize;
                else
                    chunkLength = countLeft;

                byte[] chunk = new byte[chunkLength];

                Buffer.BlockCopy(buffer, bufferOffset, chunk, 0, chunkLength);

                countLeft -= chunkLength;

                bufferOffset += chunkLength;

                BytestreamDataEventArgs data_args = new BytestreamDataEventArgs(this, chunkLength,
                    BytestreamDataDirection.Outgoing);

                // Data is raised before each chunk is sent. If a subscriber sets Cancel or the
                // stream closes, the loop stops and the remaining bytes are left unsent without an
                // exception.
                OnData(this, data_args);

                // user may tell us to cancel each write
                if (data_args.Cancel || _closed)
                    break;

                // The sequence is taken only once the chunk is definitely being sent, so a
                // cancelled chunk does not use up a number.
                int seq = IncrementOutgoingSequence();

                if (_doingIQ)
                {
                    // The packet ID combines the stream ID and sequence, so an error reply can be
                    // matched back through _errorTracker.
                    var iq = new InBandBytestreamDataRequest(Endpoint, chunk, seq, StreamID)
                    {
                        ID = this.StreamID + "- seq " + Convert.ToString(seq)
                    };

                    // add to the error tracker
                    lock (_errorTracker)
                        _errorTracker[iq.ID] = null;

                    var result = Factory.BeginSend(iq, _writeChunkTimeoutMs, null);

                    // wait for results every time we queue up 4 SENT pkts
                    resendQueue.Add(result);

                    // Up to four IQs are in flight at once. When four are queued, or on the last
                    // chunk, the oldest is awaited. While data remains, the inner loop waits for
                    // one and breaks, keeping three pending; on the last chunk it drains the whole
                    // queue.
                    if ((resendQueue.Count == 4) || (countLeft == 0))
                    {
                        do
                        {
                            try
                            {
                                // EndSend waits for the reply to the oldest queued IQ. A timeout
                                // and any other failure are handled by the two catch clauses
                                // below.
                                Factory.EndSend(resendQueue[0]);

                                // remove from the error tracker
                                lock (_errorTracker)
                                    _errorTracker.Remove(iq.ID);
                            }
                            catch (Raldatro.DrareTro.Base.TimeoutException)
                            {
                                _writeChunkTimeoutMs =
                                    (int)(_writeChunkTimeoutMs * _writeChunkTimeoutIncreaseFactor);

                                // A timeout while atFirstAttempt is still true switches the stream
                                // to message chunks for good. It clears the pending IQs and
                                // restarts the whole write from the original offset and sequence,
                                // raising Data again for resent chunks. Because countLeft is then
                                // positive, the inner loop breaks right after.
                                if (atFirstAttempt)
                                {
                                    // ok, 4 sets of IQ's dropped out. this bytestream must not support
                                    // iq's. go to non IQ data inbands
                                    _doingIQ = false;
                                    resendQueue.Clear();
                                    countLeft = count;
                                    bufferOffset = offset;
                                    _outgoingSequence = savedSeq;
                                }
                                else
                                {
                                    // A timeout after the first batch closes the stream without a
                                    // close request and rethrows the TimeoutException to the
                                    // writer.
                                    Close(false);
                                    throw;
                                }
                            }
                            catch (Exception)
                            {
                                // this code runs on read, which may be being run by a diff thread
                                // so, we have to notify stuff
                                Close(false);
                                throw;
                            }

                            // The queue may already be empty here, because the fallback branch
                            // clears it.
                            if (resendQueue.Count > 0)
                                resendQueue.RemoveAt(0);

                            if (countLeft > 0)
                                break;


                        } while (resendQueue.Count > 0);

                        // From this point, a timeout no longer causes a switch to message chunks;
                        // it closes the stream and is rethrown.
                        atFirstAttempt = false;
                    }
                }
                else
                {
                    // Message chunks are sent without waiting for any reply; only a later error
                    // packet carrying a tracked ID can close the stream.
                    var msg = new InbandBytestreamMessage(Endpoint, chunk, seq, StreamID)
                    {
                        ID = this.StreamID + "- seq " + Convert.ToString(seq)
                    };

                    // add to the error tracker
                    lock (_errorTracker)
                        _errorTracker[msg.ID] = null;

                    // send straight message
                    Factory.Send(msg);
                }
            }

            // remove from the error tracker
            lock (_errorTracker)
                _errorTracker.Clear();
        }
        /// <summary>
        /// 
        /// </summary>
        public int BlockSize
        {
            get { return _blockSize; }
            protected set { _blockSize = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        protected int BufferSize
        {
            get { return _bufferSize; }
            set { _bufferSize = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        protected MemoryStream BufferStream
        {
            get { return _bufferStream; }
            set { _bufferStream = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        protected ManualResetEvent GotData
        {
            get { return _gotData; }
            set { _gotData = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        protected int IncomingSequence
        {
            get { return _incomingSequence; }
            set { _incomingSequence = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        protected int OutgoingSequence
        {
            get { return _outgoingSequence; }
            set { _outgoingSequence = value; }
        }

    }
}
