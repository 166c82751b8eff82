using System;
using Raldatro.Threading;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    /// <summary>
    /// Tracks the opening of one bytestream: the stream id, profile and sending factory, and the
    /// opened stream or the error once done.
    /// </summary>
    public class OpenBytestreamAsyncResult : AsyncResultBase<object>
    {
        public OpenBytestreamAsyncResult(object state, AsyncCallback callback, string streamID, BytestreamProfile profile, PacketFactory sendingFactory, int timeoutMs)
            : base(callback, state)
        {
            StreamID = streamID;
            Profile = profile;
            SendingFactory = sendingFactory;
            TimeoutMs = timeoutMs;
        }

        public void SetComplete(Exception error, Bytestream result)
        {
            Result = result;
            SetComplete(error);
        }

        public Exception Error
        {
            get { return AsyncException; }
        }

        public BytestreamProfile Profile { get; private set; }

        public Bytestream Result { get; private set; }

        public PacketFactory SendingFactory { get; private set; }

        public string StreamID { get; private set; }

        public int TimeoutMs { get; private set; }
    }
}
