/*
 * Carries the exception that ended a stream transfer to TransferFailed handlers, exposing it
 * read-only through StreamException.
 */
using System;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    public class StreamErrorEventArgs : EventArgs
    {
        private Exception _streamException;

        public StreamErrorEventArgs(Exception ex)
        {
            _streamException = ex;
        }

        public Exception StreamException { get { return _streamException; } }
    }
}
