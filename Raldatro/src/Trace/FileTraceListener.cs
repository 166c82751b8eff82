using System;
using System.IO;

namespace Raldatro.Trace
{
    public class FileTraceListener : TraceListener
    {
        /// <summary>
        /// These levels are finer than TraceLevel, and ConvertTraceLevel folds them into it.
        /// </summary>
        public enum FileTraceLevel
        {
            Off = 0,
            Error = 1,
            Minimal = 2,
            Medium = 3,
            Info = 4,
            Step = 5,
            Debug = 6,
            Verbose = 7,
            LogTrace = 8
        }

        private readonly string _fileName;
        private StreamWriter _writer;
        private FileTraceLevel _globalTraceLevel = FileTraceLevel.Error;

        public FileTraceListener(string fileName)
            : base("FileTraceListener")
        {
            _fileName = fileName;
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public FileTraceLevel GlobalTraceLevel
        {
            get { return _globalTraceLevel; }
            set
            {
                _globalTraceLevel = value;
                // Setting the level overwrites every class level in the shared settings
                // immediately, whether or not the listener has started.
                TraceLevelSettings.SetGlobalLevel(ConvertTraceLevel(value));
            }
        }

        protected static TraceLevel ConvertTraceLevel(FileTraceLevel level)
        {
            switch (level)
            {
                case FileTraceLevel.Off: return TraceLevel.Off;
                case FileTraceLevel.Error: return TraceLevel.Error;
                // Minimal maps to Warning, and Medium through Step all map to Information.
                case FileTraceLevel.Minimal: return TraceLevel.Warning;
                case FileTraceLevel.Medium:
                case FileTraceLevel.Info:
                case FileTraceLevel.Step: return TraceLevel.Information;
                // Debug and above, and any undefined numeric value, map to Verbose.
                default: return TraceLevel.Verbose;
            }
        }

        public override void Start()
        {
            lock (this)
            {
                if (_writer == null)
                {
                    // The file is opened in append mode. AutoFlush pushes each line to disk
                    // without waiting for Stop.
                    _writer = new StreamWriter(_fileName, true) { AutoFlush = true };
                }
            }
            // The writer exists before base.Start launches the writer thread, so early messages
            // are not dropped for lack of a file.
            base.Start();
            TraceLevelSettings.SetGlobalLevel(ConvertTraceLevel(_globalTraceLevel));
        }

        public override void Stop()
        {
            // base.Stop drains the queue and joins the writer thread first, so the file closes
            // only after queued messages are written.
            base.Stop();
            lock (this)
            {
                if (_writer != null)
                {
                    _writer.Close();
                    _writer = null;
                }
            }
        }

        public override void WriteLine(TraceMessage message)
        {
            lock (this)
            {
                // Messages reaching here after Stop are dropped.
                if (_writer != null)
                {
                    _writer.WriteLine(message.ToString());
                }
            }
        }
    }
}
