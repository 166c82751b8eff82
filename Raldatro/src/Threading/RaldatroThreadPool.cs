using System;
using System.Collections.Generic;
using System.Threading;
using Raldatro.Trace;

namespace Raldatro.Threading
{
    /// <summary>
    /// Execute throws NullReferenceException if Callback is null.
    /// </summary>
    public class RaldatroThreadPoolWorkItem
    {
        public RaldatroThreadPoolWorkItem(IAsyncResult asyncResult, AsyncCallback callback)
        {
            AsyncResult = asyncResult;
            Callback = callback;
        }

        public IAsyncResult AsyncResult { get; private set; }

        public AsyncCallback Callback { get; private set; }

        /// <summary>
        /// Stamped with local time under the pool lock at enqueue, and compared only for the
        /// late-item warning.
        /// </summary>
        public DateTime EnqueuedTime { get; internal set; }

        public void Execute()
        {
            Callback(AsyncResult);
        }
    }

    public class RaldatroThreadPool
    {
        private readonly Queue<RaldatroThreadPoolWorkItem> _queue = new Queue<RaldatroThreadPoolWorkItem>();
        private readonly List<Thread> _threads = new List<Thread>();
        /// <summary>
        /// The pool uses one thread per processor until SetOptions changes it.
        /// </summary>
        private int _threadCount = Environment.ProcessorCount;
        private int _requestTimeoutSeconds;
        private bool _running;

        public int ThreadCount
        {
            get { return _threadCount; }
        }

        public int RequestTimeoutSeconds
        {
            get { return _requestTimeoutSeconds; }
        }

        public void SetOptions(int threadCount, int requestTimeoutSeconds)
        {
            lock (_queue)
            {
                // Values below 1 become 1. A timeout of 0 or less turns the late-item warning off.
                _threadCount = Math.Max(threadCount, 1);
                _requestTimeoutSeconds = requestTimeoutSeconds;
                if (_running)
                {
                    // Growing starts new threads at once. PulseAll wakes idle workers so that,
                    // after shrinking, surplus ones see the count above _threadCount and exit.
                    StartThreads();
                    Monitor.PulseAll(_queue);
                }
            }
        }

        public void Start()
        {
            lock (_queue)
            {
                _running = true;
                StartThreads();
            }
        }

        public void Stop()
        {
            lock (_queue)
            {
                _running = false;
                Monitor.PulseAll(_queue);
            }
        }

        public void EnqueueWorkItem(RaldatroThreadPoolWorkItem workItem)
        {
            lock (_queue)
            {
                workItem.EnqueuedTime = DateTime.Now;
                _queue.Enqueue(workItem);
                Monitor.Pulse(_queue);
            }
        }

        private void StartThreads()
        {
            // Dead threads are dropped before counting so exited workers are replaced.
            _threads.RemoveAll(t => !t.IsAlive);
            while (_threads.Count < _threadCount)
            {
                Thread t = new Thread(WorkerThreadProc);
                t.IsBackground = true;
                t.Name = "RaldatroThreadPool " + _threads.Count;
                _threads.Add(t);
                t.Start();
            }
        }

        private void WorkerThreadProc()
        {
            while (true)
            {
                RaldatroThreadPoolWorkItem item;
                lock (_queue)
                {
                    // A worker also leaves its wait when the pool has more threads than allowed.
                    while (_running && _queue.Count == 0 && _threads.Count <= _threadCount)
                    {
                        Monitor.Wait(_queue);
                    }
                    // Stop does not drain the queue: items still queued stay there when workers
                    // exit.
                    if (!_running || _threads.Count > _threadCount)
                    {
                        _threads.Remove(Thread.CurrentThread);
                        return;
                    }
                    item = _queue.Dequeue();
                }
                // A late item is only traced; it still runs.
                if (_requestTimeoutSeconds > 0 && item.EnqueuedTime.AddSeconds(_requestTimeoutSeconds) < DateTime.Now)
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceWarning("Thread Pool", typeof(RaldatroThreadPool), "Work item waited longer than {0} seconds", _requestTimeoutSeconds);
                }
                try
                {
                    item.Execute();
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceError("Thread Pool", typeof(RaldatroThreadPool), "Unhandled exception in work item: {0}", ex);
                }
            }
        }
    }
}
