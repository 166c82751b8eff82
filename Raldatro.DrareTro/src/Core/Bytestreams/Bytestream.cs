/*
 * Abstract System.IO.Stream for a byte stream identified by a stream ID and a remote JabberID.
 * Seeking, length and position are unsupported, and CanRead and CanWrite follow the configured
 * direction. Subclasses hook packet handling through AddHandlers and RemoveHandlers. The Factory
 * setter calls these whenever the PacketFactory reference changes, so handler registration follows
 * the current factory. Data and Status events are raised through the virtual OnData and OnStatus,
 * and Close detaches handlers before reporting a Closed status.
 */
using System;
using System.IO;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    /// <summary>
    /// 
    /// </summary>
    public abstract class Bytestream : System.IO.Stream
    {

        /// <summary>
        /// Starts as Closed, but the constructor overwrites it with the caller's status.
        /// </summary>
        private BytestreamStatus _currentStatus = BytestreamStatus.Closed;
        private BytestreamDirection _direction = BytestreamDirection.Both;
        private JabberID _endpoint;
        private PacketFactory _factory;
        private string _streamID;

        /// <summary>
        /// 
        /// </summary>
        public event EventHandler<BytestreamDataEventArgs> Data;

        /// <summary>
        /// 
        /// </summary>
        public event EventHandler<BytestreamEventArgs> Status;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="streamID"></param>
        /// <param name="status"></param>
        /// <param name="direction"></param>
        /// <param name="endpoint"></param>
        public Bytestream(PacketFactory factory, string streamID, BytestreamStatus status, BytestreamDirection direction, JabberID endpoint)
        {
            // Factory is assigned last because its setter calls the virtual AddHandlers, and a
            // subclass override registers handlers keyed on Endpoint. Setting StreamID and
            // Endpoint first means they are already in place when that happens.
            StreamID = streamID;
            CurrentStatus = status;
            Direction = direction;
            Endpoint = endpoint;
            Factory = factory;
        }

        /// <summary>
        /// 
        /// </summary>
        protected virtual void AddHandlers()
        {
            // nothing to do
        }

        /// <summary>
        /// 
        /// </summary>
        public override void Close()
        {
            // Handlers are detached before the stream is closed and the Closed status is raised,
            // so the subclass's packet handlers are gone by the time Status subscribers run.
            RemoveHandlers();
            base.Close();
            OnStatus(this, new BytestreamEventArgs(this, null, BytestreamStatus.Closed));
        }

        /// <summary>
        /// 
        /// </summary>
        public override void Flush()
        {
            // nothing to do
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected virtual void OnData(object sender, BytestreamDataEventArgs args)
        {
            // Subscribers run synchronously on the calling thread and share the args object. A
            // writer can therefore inspect fields such as Cancel after this returns.
            if (Data != null)
                Data(sender, args);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected virtual void OnStatus(object sender, BytestreamEventArgs args)
        {
            if (Status != null)
                Status(sender, args);
        }

        /// <summary>
        /// 
        /// </summary>
        protected virtual void RemoveHandlers()
        {
            // nothing to do
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="origin"></param>
        /// <returns></returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            // Byte streams are forward-only, so Seek, SetLength, Length and Position all throw
            // NotSupportedException, consistent with CanSeek returning false.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="value"></param>
        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 
        /// </summary>
        public override bool CanRead
        {
            // Example: Direction Incoming gives CanRead true and CanWrite false, while Both makes
            // both true.
            get { return (_direction == BytestreamDirection.Both) || (_direction == BytestreamDirection.Incoming); }
        }

        /// <summary>
        /// 
        /// </summary>
        public override bool CanSeek
        {
            get { return false; }
        }

        /// <summary>
        /// 
        /// </summary>
        public override bool CanWrite
        {
            get { return (_direction == BytestreamDirection.Both) || (_direction == BytestreamDirection.Outgoing); }
        }

        /// <summary>
        /// 
        /// </summary>
        public BytestreamStatus CurrentStatus
        {
            get { return _currentStatus; }
            protected set { _currentStatus = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public BytestreamDirection Direction
        {
            get { return _direction; }
            protected set { _direction = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public JabberID Endpoint
        {
            get { return _endpoint; }
            protected set { _endpoint = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        protected PacketFactory Factory
        {
            get { return _factory; }
            set
            {
                // The reference check makes reassigning the same factory a no-op, so handlers are
                // neither removed and re-added nor registered twice.
                if (!Object.ReferenceEquals(_factory, value))
                {
                    // RemoveHandlers runs while Factory still returns the old value, so the
                    // subclass unregisters from the factory it actually registered with. The order
                    // of these three lines matters.
                    RemoveHandlers(); // unwire the old value
                    _factory = value;
                    AddHandlers(); // wire the new value
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// 
        /// </summary>
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// 
        /// </summary>
        public string StreamID
        {
            get { return _streamID; }
            protected set { _streamID = value; }
        }
    }
}
