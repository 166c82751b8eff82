using System;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    /// <summary>
    /// An application use of a bytestream (such as a file transfer), negotiated through a
    /// StreamInitiationManager with its options.
    /// </summary>
    public abstract class BytestreamTransaction
    {
        /// <summary>
        /// One pool is shared by every transaction of every subclass.
        /// </summary>
        protected static readonly BufferPool Buffers = new BufferPool();

        /// <summary>
        /// Stream may later be replaced by InitiateAndOpenStream or InitWithNegotiatedStream.
        /// </summary>
        protected BytestreamTransaction(Bytestream bytestream, StreamInitiationOptions options)
        {
            Stream = bytestream;
            Options = options;
        }

        public abstract IAsyncResult BeginExecute(StreamInitiationManager siManager, JabberID to);

        public abstract void Execute(StreamInitiationManager siManager, JabberID to);

        protected void InitiateAndOpenStream(StreamInitiationManager siManager, JabberID to)
        {
            // Overwrites Stream with the one siManager negotiates from these Options.
            Stream = siManager.InitiateAndOpenStream(Options, to);
        }

        public virtual void InitWithNegotiatedStream(Bytestream bytestream)
        {
            Stream = bytestream;
        }

        public abstract void OnTransferComplete();

        public abstract void OnTransferFailed(Exception ex);

        /// <summary>
        /// Fixed at construction. Only Stream changes afterwards.
        /// </summary>
        public StreamInitiationOptions Options { get; private set; }

        public Bytestream Stream { get; protected set; }
    }
}
