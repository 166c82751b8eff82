/*
 * Tracks one asynchronous authentication through a manual-reset event. SetComplete stores the
 * AuthResult, sets the event and invokes the callback, and callers poll IsCompleted or wait on the
 * handle before reading Result.
 */
using System;
using System.Security.Cryptography;
using System.Threading;

namespace Raldatro.DrareTro.Core.SASL
{
    public class AuthAsyncResult : IAsyncResult
    {
        private Exception _asyncException;
        private AsyncCallback _cb;
        private ManualResetEvent _complete = new ManualResetEvent(false);
        private AuthResult _result;
        private object _state;

        internal AuthAsyncResult(AsyncCallback cb, object state)
        {
            _state = state;
            _cb = cb;
        }

        internal Exception AsyncException
        {
            get { return _asyncException; }
            set { _asyncException = value; }
        }

        internal void SetComplete(AuthResult r)
        {
            // Checking the event first stops a later call from replacing the stored result or
            // running the callback again.
            if (!IsCompleted)
            {
                _result = r;
                // The event is set before the callback runs, so the callback already sees
                // IsCompleted as true and can read Result.
                _complete.Set();
                if (_cb != null)
                    _cb(this);
            }
        }

        #region IAsyncResult Members

        public object AsyncState
        {
            get { return _state; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _complete; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            // need to do quick poll so that we can catch 
            // false positives 
            get { return _complete.WaitOne(0, false); }
        }

        internal ManualResetEvent OurWaitHandle
        {
            get { return _complete; }
        }

        internal AuthResult Result
        {
            get { return _result; }
        }

        #endregion
    }
}
