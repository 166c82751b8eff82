using System;
using System.Text;
using System.Net.Sockets;
using System.Data;

using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.AdminTrace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.AdministrationGateway.AdminTrace
{
    /// <summary>
    /// The trace listener class for the admin gateway.
    /// </summary>
    public class AdminTraceListener : TraceListener
    {
        #region Constants

        private const int DEQUEUE_CHUNK_SIZE = 50;
        private const string MY_NAME = "Admin Trace Listener - ";
        private const TraceLevel DEFAULT_TRACE_LEVEL = TraceLevel.High;
        private const string TRACE_DISPLAY_FILTER = "admin";

        #endregion

        #region Members

        //How we talk to the admin gateway client
        private XMPPSocket _mySocket;
        private JabberID _adminJID;
        private JabberID _traceJID;
        private SessionManager _sm;
        //Does the client just want to see the admin gateway traces?
        private bool _filter;
        #endregion

        #region Constructor
        public AdminTraceListener(SessionManager sm, JabberID adminGatewayJID, 
            long socketID, bool filter)
            : base(MY_NAME + socketID.ToString())
        {
            this.FoundTraceableClass += new FoundTraceableClassEventHandler(AdminTraceListener_FoundTraceableClass);
            _sm = sm;
            _mySocket = _sm.GetXMPPSocket(socketID);
            _adminJID = _sm.GetJID(socketID);
            _traceJID = adminGatewayJID;
            // Messages are handed out from the base listener's queue in batches of up to 50.
            dequeueChunkSize = DEQUEUE_CHUNK_SIZE;
            _filter = filter;
        }

        #endregion

        #region Accessors
        public bool AdminOnlyFilter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
            }
        }
        
        public XMPPSocket Socket
        {
            get
            {
                return _mySocket;
            }
        }

        public JabberID AdminJID
        {
            get
            {
                return _adminJID;
            }
        }

        public JabberID TraceHostJID
        {
            get
            {
                return _traceJID;
            }
        }

        public SessionManager SessionManager
        {
            get
            {
                return _sm;
            }
        }
        #endregion

        #region Utility

        private bool CanIUseTheSocket()
        {
            // Checked before building a packet and again before sending, because the socket can
            // drop while the XML is prepared.
            return (_mySocket.Client != null && _mySocket.Active && _mySocket.Client.Connected);
        }

        public DatasetEnabledCommandResponse GetCommandResponseWithTraceLevels(DatasetEnabledCommandRequest req)
        {
            DataSet ds = this.TraceLevelSettings.GetAsDataSet();

            return new DatasetEnabledCommandResponse(
                req,
                CommandStatusAttributeEnum.Completed,
                ds
                );
        }

        #endregion

        public override void Write(TraceMessage traceMessage)
        {
            WriteLine(new TraceMessage[] { traceMessage });
        }

        /// <summary>
        /// Packs the messages into a trace packet and delivers it to the client.
        /// </summary>
        public override void WriteLine(TraceMessage[] traceMessage)
        {
            //Be sure to check for exceptions all over the place
            try
            {
                if (CanIUseTheSocket())
                {
                    TraceMessagePacket outgoingPacket = new TraceMessagePacket(_adminJID, _traceJID, traceMessage);
                    string xml = outgoingPacket.GetXML();
                    byte[] raw = System.Text.Encoding.UTF8.GetBytes(xml);
                    if (this.CanIUseTheSocket())
                    {
                        _mySocket.Send(raw);
                    }
                }
            }
            catch // For now
            {
            }
        }

        public override void WriteLine(TraceMessage traceMessage)
        {
            WriteLine(new TraceMessage[] { traceMessage });
        }

        /// <summary>
        /// Called when the tracing class finds a new traceable class, needs to set-up the new line in the DB
        /// and tell the AdminGateway-Client that something has changed.
        /// </summary>
        private void AdminTraceListener_FoundTraceableClass(Type t, TraceLevel defaultLevel)
        {
            //We only want to do this when able to write to the DB (i.e. we are running!)
            if (this.State == TraceState.Running)
            {
                //Set the (known) line to the default level
                this.TraceLevelSettings.SetLevel(t.FullName, DEFAULT_TRACE_LEVEL);
                //Get data set from trace level settings
                DataSet ds = this.TraceLevelSettings.GetSettingAsDataSet(t.FullName);
                //Make the packet
                NewTraceableClassMessagePacket m = new NewTraceableClassMessagePacket(_adminJID, _traceJID, ds);
                //Send to the client
                try
                {
                    string xml = m.GetXML();
                    byte[] raw = System.Text.Encoding.UTF8.GetBytes(xml);
                    if (CanIUseTheSocket())
                    {
                        _mySocket.Send(raw);
                    }
                }
                catch (Exception) // For now
                {
                }
            }
        }

        #region Public method overrides
        /// <summary>
        /// We set the global level to be the default level
        /// </summary>
        public override void Start()
        {
            // Pausing during startup keeps messages from going out before the global level is set
            // to the default.
            this.Pause = true;
            base.Start();
            this.TraceLevelSettings.SetGlobalLevel(DEFAULT_TRACE_LEVEL);
            this.Pause = false;
        }

        /// <summary>
        /// Only display the admin trace if the client has asked for it, i.e. the tracelevels have the right filter value OR
        /// the client has asked for the full trace.
        /// </summary>
        /// <param name="associatedSetting"></param>
        /// <returns></returns>
        public override bool MatchesFilter(TraceSetting associatedSetting)
        {
            // With the filter off every setting matches; with it on only settings whose display
            // filter is exactly "admin" match.
            return !_filter || associatedSetting.DisplayFilter.Equals(TRACE_DISPLAY_FILTER);
        }
        #endregion
    }
}
