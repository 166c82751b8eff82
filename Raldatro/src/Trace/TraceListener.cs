using System;
using System.Collections.Generic;
using System.Threading;

namespace Raldatro.Trace
{
    public abstract class TraceListener : IDisposable
    {
        /// <summary>
        /// Subclasses may raise this to write in batches; values below 1 act as 1.
        /// </summary>
        protected int dequeueChunkSize = 1;

        private readonly Queue<TraceMessage> _queue = new Queue<TraceMessage>();
        private readonly TraceLevelSettings _traceLevelSettings = new TraceLevelSettings();
        private Thread _writerThread;
        private bool _pause;

        protected TraceListener(string name)
        {
            Name = name;
            State = TraceState.Created;
        }

        public event FoundTraceableClassEventHandler FoundTraceableClass;

        public string Name { get; private set; }

        public TraceState State { get; protected set; }

        public TraceLevelSettings TraceLevelSettings
        {
            get { return _traceLevelSettings; }
        }

        public bool Pause
        {
            get { return _pause; }
            set
            {
                lock (_queue)
                {
                    _pause = value;
                    // Before Start or during Stop only the flag changes. Start then reads it, so a
                    // listener paused beforehand starts paused.
                    if (State == TraceState.Started || State == TraceState.Paused)
                    {
                        State = value ? TraceState.Paused : TraceState.Started;
                    }
                    Monitor.PulseAll(_queue);
                }
            }
        }

        public virtual void Start()
        {
            lock (_queue)
            {
                // A second Start does nothing while a writer thread exists.
                if (_writerThread != null)
                {
                    return;
                }
                State = TraceState.Starting;
                _writerThread = new Thread(WriterThreadProc);
                _writerThread.IsBackground = true;
                _writerThread.Name = Name;
                _writerThread.Start();
                State = _pause ? TraceState.Paused : TraceState.Started;
            }
            // The listener is registered only once the thread runs, and outside the lock.
            WTrace.AddListener(this);
        }

        public virtual void Stop()
        {
            Thread writer;
            lock (_queue)
            {
                writer = _writerThread;
                if (writer == null)
                {
                    return;
                }
                // Once Stopping is set, Enqueue refuses new messages. The writer then drains what
                // is queued, even while paused, and exits.
                State = TraceState.Stopping;
                Monitor.PulseAll(_queue);
            }
            WTrace.RemoveListener(this);
            // Stop called from the writer thread, for example inside WriteLine, skips Join, which
            // would never return.
            if (writer != Thread.CurrentThread)
            {
                writer.Join();
            }
            // _writerThread is cleared only after the join, so a Start during Stop returns early.
            lock (_queue)
            {
                _writerThread = null;
                State = TraceState.Stopped;
            }
        }

        public virtual bool MatchesFilter(TraceSetting associatedSetting)
        {
            return true;
        }

        public virtual void Write(TraceMessage message)
        {
            WriteLine(message);
        }

        public abstract void WriteLine(TraceMessage message);

        public virtual void WriteLine(TraceMessage[] messages)
        {
            foreach (TraceMessage message in messages)
            {
                WriteLine(message);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        internal void OnFoundTraceableClass(Type t, TraceLevel defaultLevel)
        {
            FoundTraceableClassEventHandler handler = FoundTraceableClass;
            if (handler != null)
            {
                handler(t, defaultLevel);
            }
        }

        internal void Enqueue(TraceMessage message)
        {
            if (message.MessageLevel == TraceLevel.Off)
            {
                return;
            }
            // Messages without a source type skip level and filter checks.
            if (message.SourceType != null)
            {
                TraceSetting setting = _traceLevelSettings.GetSetting(message.SourceType);
                // A message is dropped when its level exceeds the class's effective level or the
                // subclass filter rejects it.
                if (message.MessageLevel > setting.EffectiveLevel || !MatchesFilter(setting))
                {
                    return;
                }
            }
            lock (_queue)
            {
                // Messages arriving before Start or once Stop has begun are dropped.
                if (_writerThread == null || State == TraceState.Stopping)
                {
                    return;
                }
                _queue.Enqueue(message);
                Monitor.PulseAll(_queue);
            }
        }

        private void WriterThreadProc()
        {
            while (true)
            {
                TraceMessage[] chunk;
                lock (_queue)
                {
                    while (State != TraceState.Stopping && (_queue.Count == 0 || _pause))
                    {
                        Monitor.Wait(_queue);
                    }
                    // The writer ends only when stopping and the queue is empty.
                    if (_queue.Count == 0)
                    {
                        return;
                    }
                    // With dequeueChunkSize 10 and 3 queued messages, the chunk holds 3.
                    chunk = new TraceMessage[Math.Min(Math.Max(dequeueChunkSize, 1), _queue.Count)];
                    for (int i = 0; i < chunk.Length; i++)
                    {
                        chunk[i] = _queue.Dequeue();
                    }
                }
                // Writing happens outside the lock so Enqueue never waits on I/O. A failing write
                // loses that chunk but keeps the thread alive.
                try
                {
                    WriteLine(chunk);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
