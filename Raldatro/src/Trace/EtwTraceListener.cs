using System;
using System.Text;
using System.Diagnostics.Eventing;
using System.Security.Permissions;
using System.Diagnostics;

namespace Raldatro.Trace
{
    /// <summary>
    /// The host protection marks that an abort during a call may leak the event provider handle.
    /// </summary>
    [HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
    public class EtwTraceListener : TraceListener
    {
        /// <summary>
        /// Provider identity used by the parameterless constructor; trace sessions must enable this
        /// GUID to receive any event.
        /// </summary>
        private static Guid _providerId = new Guid("{D9B453B9-BBBB-50A9-8DEC-C7C5A2230D04}");
        private EventProvider _eventProvider;
        private TraceLevel _globalTraceLevel;

        public EtwTraceListener()
            : this(_providerId.ToString())
        {
        }

        /// <summary>
        /// Throws FormatException if providerId is not a GUID string, because InitProvider parses
        /// it here.
        /// </summary>
        public EtwTraceListener(string providerId)
            : base("ETWTraceListener")
        {
            _globalTraceLevel = TraceLevel.UseDefault;

            InitProvider(providerId);
            // Subscribes so classes created after Start also pick up the global level.
            FoundTraceableClass += TraceListenerFoundTraceableClass;
        }

        #region Properties
        /// <summary>
        /// Setting this before Start only stores the value; Start applies it.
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
        /// Verbose maps to Warning, not Information, so verbose messages show at warning level in
        /// ETW; Off and UseDefault map to Information.
        /// </summary>
        protected TraceEventType ConvertTraceLevel(TraceLevel level)
        {
            switch (level)
            {
                case TraceLevel.Error:
                    {
                        return TraceEventType.Error;
                    }
                case TraceLevel.Warning:
                case TraceLevel.Verbose:
                    {
                        return TraceEventType.Warning;
                    }
                default:
                    {
                        return TraceEventType.Information;
                    }
            }
        }

        private void InitProvider(string providerId)
        {
            Guid provGuid = new Guid(providerId);

            //The .NET ETW overrides allow us to construct the EventProvider using
            //a GUID instead of instantiating the actual provider (which we would need 
            //to do if we were using the C ETW interface).
            _eventProvider = new EventProvider(provGuid);

        }

        /// <summary>
        /// If listener is enabled, creates an event message from the data passed and 
        /// sends the message via ETW tracing.
        /// </summary>
        /// <param name="eventText">the text of the event message</param>
        /// <param name="entryType">the type of event</param>
        protected virtual void OnWriteEvent(string eventText, TraceEventType entryType)
        {
            // Skips formatting work on the ETW side when no session has enabled the provider.
            if (_eventProvider.IsEnabled())
            {
                // The TraceEventType value is mapped to the matching ETW level; the
                // keyword is zero.
                _eventProvider.WriteMessageEvent(eventText, ToEtwLevel(entryType), 0);
            }
        }

        private static byte ToEtwLevel(TraceEventType entryType)
        {
            switch (entryType)
            {
                case TraceEventType.Critical:
                    return 1;
                case TraceEventType.Error:
                    return 2;
                case TraceEventType.Warning:
                    return 3;
                case TraceEventType.Information:
                    return 4;
                default:
                    return 5;
            }
        }

        /// <summary>
        /// Calls the base Start() then initializes the list of TraceableClasses by calling 
        /// TraceLevelSettings.SetGlobalLevel with the global trace level
        /// </summary>
        public override void Start()
        {
            base.Start();
            // Applied after the base start so State is already Started when classes register.
            TraceLevelSettings.SetGlobalLevel(_globalTraceLevel);
        }

        public override void Stop()
        {
            base.Stop();

            // Close releases the provider registration; after Stop, writes go to a closed
            // provider.
            if (_eventProvider != null)
            {
                _eventProvider.Close();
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

        protected void WriteEvent(string eventText, TraceEventType entryType)
        {
            OnWriteEvent(eventText, entryType);
        }

        /// <summary>
        /// The lock covers only building the text; the write itself happens outside it.
        /// </summary>
        public override void WriteLine(TraceMessage message)
        {
            StringBuilder sb = new StringBuilder();

            //make sure only one thread at a time tries to write to the event log
            lock (this)
            {
                try
                {
                    // "hh" is the 12-hour clock with no AM/PM marker, so 1 PM and 1 AM both print
                    // as 01.
                    sb.WriteLine("Time: {0} ", message.TimeStamp.ToString("hh:mm:ss:fffffff"));
                    sb.WriteLine("Class: {0} ", message.ClassName);
                    sb.WriteLine("Thread ID: {0} ", message.ThreadID);
                    sb.WriteLine("MessageLevel: {0} ", message.MessageLevel);
                    sb.WriteLine("Description: {0}", message.MessageText);
                }
                catch
                {
                    // If any field fails to format, only the message text is kept, appended after
                    // whatever lines were already written.
                    sb.WriteLine("{0}", message.MessageText);
                }
            }

            string eventText = sb.ToString();
            TraceEventType entryType = ConvertTraceLevel(message.MessageLevel);

            WriteEvent(eventText, entryType);
        }

        #endregion
    }
}
