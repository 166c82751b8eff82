using System;
using System.Threading;

namespace Raldatro.Threading
{
    /// <summary>
    /// Acquire and release must happen on the same thread, since ReaderWriterLock is thread-affine.
    /// Dispose must run exactly once; the constructor waits without a timeout.
    /// </summary>
    public sealed class ReaderLock : IDisposable
    {
        private readonly ReaderWriterLock _lock;

        public ReaderLock(ReaderWriterLock rwLock)
        {
            _lock = rwLock;
            _lock.AcquireReaderLock(Timeout.Infinite);
        }

        public void Dispose()
        {
            _lock.ReleaseReaderLock();
        }
    }

    public sealed class WriterLock : IDisposable
    {
        private readonly ReaderWriterLock _lock;

        public WriterLock(ReaderWriterLock rwLock)
        {
            _lock = rwLock;
            _lock.AcquireWriterLock(Timeout.Infinite);
        }

        public void Dispose()
        {
            _lock.ReleaseWriterLock();
        }
    }
}
