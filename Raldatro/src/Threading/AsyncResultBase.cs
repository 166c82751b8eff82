using System;
using System.Threading;

namespace Raldatro.Threading
{
    /// <summary>
    /// T needs a parameterless constructor because the callback-only constructors create a fresh
    /// state object.
    /// </summary>
    public abstract class AsyncResultBase<T> : IAsyncResult where T : new()
    {
        private readonly AsyncCallback _callback;
        private readonly object _userState;
        private readonly ManualResetEvent _waitHandle = new ManualResetEvent(false);
        private bool _completed;

        protected AsyncResultBase()
            : this(null, null)
        {
        }

        protected AsyncResultBase(AsyncCallback callback, object userState)
        {
            _callback = callback;
            _userState = userState;
            MyAsyncState = new T();
        }

        /// <summary>
        /// Here the state object is also what AsyncState returns.
        /// </summary>
        protected AsyncResultBase(T myAsyncState, AsyncCallback callback)
        {
            _callback = callback;
            _userState = myAsyncState;
            MyAsyncState = myAsyncState;
        }

        public T MyAsyncState { get; protected set; }

        public Exception AsyncException { get; private set; }

        public object AsyncState
        {
            get { return _userState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _waitHandle; }
        }

        public bool CompletedSynchronously
        {
            // Always false, even if completion happens on the caller's thread.
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return _completed; }
        }

        public void SetComplete()
        {
            SetComplete(null);
        }

        public void SetComplete(Exception ex)
        {
            // Completion is one-shot: a later SetComplete returns without replacing AsyncException
            // or calling the callback again.
            lock (_waitHandle)
            {
                if (_completed)
                {
                    return;
                }
                AsyncException = ex;
                _completed = true;
                _waitHandle.Set();
            }
            // The callback runs after the lock is released, on the thread that called SetComplete.
            // Waiters on the handle are already released by then.
            if (_callback != null)
            {
                _callback(this);
            }
        }
    }
}
