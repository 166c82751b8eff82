using System;
using System.Text;
using System.Diagnostics;

namespace Raldatro.Trace
{
    public class EventLogWTraceListener : TraceListener
    {        
        /// <summary>
        /// The log and source names must match what was registered on the machine; WriteEntry may
        /// try to create the source, which needs administrative rights.
        /// </summary>
        public const string LogName = "DrareTro Platform";
        public const string LogSource = "DrareTro Platform Event Source";
        private TraceLevel _globalTraceLevel;

        public EventLogWTraceListener()
            : base("EventLogWTraceListener")
        {
            _globalTraceLevel = TraceLevel.UseDefault;

            //each event log trace listener can attach to its own event log
            EventLog = new EventLog { Log = LogName, Source = LogSource };
            FoundTraceableClass += TraceListenerFoundTraceableClass;
        }

        #region Properties

        protected EventLog EventLog { get; set; }


        /// <summary>
        /// Reads or Sets the global trace level.
        /// </summary>
        public TraceLevel GlobalTraceLevel
        {
            get { return _globalTraceLevel; }
            set
            {
                _globalTraceLevel = value;
                if (State == TraceState.Started)
                {
                    TraceLevelSettings.SetGlobalLevel(_globalTraceLevel);
                }
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Unlike the ETW listener, Verbose here falls to Information.
        /// </summary>
        protected EventLogEntryType ConvertTraceLevel(TraceLevel level)
        {
            switch (level)
            {
                case TraceLevel.Error: { return EventLogEntryType.Error; }
                case TraceLevel.Warning: { return EventLogEntryType.Warning; }
                default: { return EventLogEntryType.Information; }
            }
        }

        protected virtual void OnWriteEvent(string eventText, EventLogEntryType entryType)
        {
            // EventLog rejects entries longer than its size limit with an exception, which
            // propagates to the caller.
            EventLog.WriteEntry(eventText, entryType);
        }


        /// <summary>
        /// Calls the base Start() then initializes the list of TraceableClasses by calling 
        /// TraceLevelSettings.SetGlobalLevel with the global trace level
        /// </summary>
        public override void Start()
        {
            base.Start();
            TraceLevelSettings.SetGlobalLevel(_globalTraceLevel);
        }

        public override void Stop()
        {
            base.Stop();

            // Close releases the handle; a later WriteEntry reopens the log.
            if (EventLog != null)
            {
                EventLog.Close();
            }
        }

        /// <summary>
        /// Called when any class is initialized and inherits from TraceSettingSource. 
        /// Unless the user has specifically overridden the trace level for the class, 
        /// the class's trace level will be set equal to GlobalTraceLevel.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="defaultLevel"></param>
        private void TraceListenerFoundTraceableClass(Type t, TraceLevel defaultLevel)
        {
            //to handle classes which inherit from TraceSettingSource being created after Trace is started
            if (State == TraceState.Started)
            {
                //register this module to trace level of new class
                TraceLevelSettings.SetLevel(t.Name, _globalTraceLevel);
            }
        }

        #endregion

        #region Public Methods

        protected void WriteEvent(string eventText, EventLogEntryType entryType)
        {
            OnWriteEvent(eventText, entryType);
        }

        public override void WriteLine(TraceMessage message)
        {
            StringBuilder sb = new StringBuilder();

            //make sure only one thread at a time tries to write to the event log
            lock (this)
            {
                try
                {
                    sb.WriteLine("Time: {0}", message.TimeStamp.ToString("hh:mm:ss:fffffff"));
                    sb.WriteLine("Class: {0}", message.ClassName);
                    sb.WriteLine("Thread ID: {0}", message.ThreadID);
                    sb.WriteLine("MessageLevel: {0}", message.MessageLevel);
                    // The description label and text sit on separate lines here, unlike the
                    // single-line layout in the ETW listener.
                    sb.WriteLine("Description");
                    sb.WriteLine("{0}", message.MessageText);
                }
                catch
                {
                    sb.WriteLine("{0}", message.MessageText);
                }
            }

            string eventText = sb.ToString();
            EventLogEntryType entryType = ConvertTraceLevel(message.MessageLevel);

            WriteEvent(eventText, entryType);
        }
        #endregion
    }
}
