using System.Data;
using Raldatro.DrareTro.Administration.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Xml;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Extensions.Core;
using Raldatro.DrareTro.Base;
using d = Raldatro.Diagnostics;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Administration.AdminTrace
{
    /// <summary>
    /// Admin trace session on an existing connection. It raises events for trace lines and for
    /// newly loaded traceable classes.
    /// </summary>
    public class TraceSession : SecureConnectedAdminBase
    {
        public delegate void TraceMessagesReceivedEventHandler(TraceSession sender, TraceItem Messages);
        public event TraceMessagesReceivedEventHandler TraceMessagesReceived;

        public delegate void NewTraceableClassLoadedEventHandler(TraceSession sender, DataSet traceLevelSettings);
        public event NewTraceableClassLoadedEventHandler NewTraceableClassLoaded;

        public delegate void ConnectionClosedEventHandler(TraceSession sender, ConnectionCloseReason reason);
        public event ConnectionClosedEventHandler ConnectionClosed;

        bool _started;

        #region C'Tors

        /// <summary>
        /// The connection is assigned after base construction through Cnn.
        /// </summary>
        public TraceSession(Session connection)
            : base(null, null, null, null, null)
        {
            Cnn = connection;
        }

        #endregion

        #region Properties

        public bool Started
        {
            get { return this._started; }
        }

        #endregion

        #region Connection Event Handlers

        protected virtual void ConnectionClosedHandler(ConnectionCloseReason reason)
        {
            if (ConnectionClosed != null)
                ConnectionClosed(this, reason);
        }
        #endregion

        #region Setup and Tear Down

        /// <summary>
        /// TearDownHandlers must unregister exactly these two callback pairs.
        /// </summary>
        protected virtual void SetupHandlers()
        {
            this.RegisterPacketCallback(PacketType.Message, PacketPath.NameSpace(AdminTraceMessage.NameSpaceAdminTraceMessage), TraceMessagePacketReceived);
            this.RegisterPacketCallback(PacketType.Message, PacketPath.NameSpace(TraceLevels.ThisClassMessageType), NewTraceableClassMessagePacketReceived);
        }

        protected virtual void TearDownHandlers()
        {
            this.UnRegisterPacketCallback(PacketType.Message, PacketPath.NameSpace(AdminTraceMessage.NameSpaceAdminTraceMessage), TraceMessagePacketReceived);
            this.UnRegisterPacketCallback(PacketType.Message, PacketPath.NameSpace(TraceLevels.ThisClassMessageType), NewTraceableClassMessagePacketReceived);
        }

        #endregion

        #region Packet Event Handlers

        protected virtual void TraceMessagePacketReceived(Packet p)
        {
            AdminTraceMessage tpasMessage = AdminTraceMessage.FromMessage(p as Message);
            // Messages that do not parse, or arrive with no subscriber, are dropped.
            if (tpasMessage != null && TraceMessagesReceived != null )
                TraceMessagesReceived(this, TraceItem.FromString(tpasMessage.TraceLine));
        }

        protected virtual void NewTraceableClassMessagePacketReceived(Packet p)
        {
            TraceLevels tpasTraceLevels = TraceLevels.FromMessage(p as Message);

            // The levels are passed to subscribers as a DataSet.
            if (tpasTraceLevels != null)
                if (NewTraceableClassLoaded != null)
                    NewTraceableClassLoaded(this, tpasTraceLevels.DataSet);
        }
        #endregion

        #region Public Methods
        public DataSet Begin(bool applyAdminFilter)
        {
            XMPPIQ response;
            IQPacket iq;

            // A second Begin skips registration and only returns the current levels.
            if (this.Started) return this.GetCurrentTraceLevels();

            // Handlers are registered before the request, so trace messages sent right after the
            // reply are not lost.
            this.SetupHandlers();

            this._started = true;

            iq = IQPacket.CreateIQGetPacket(this, true);   

            iq.NamespaceURI = AdminTraceMessage.NameSpaceAdminTrace;
            iq.FromJID = Cnn.JID;  
            iq.ToJID = new JabberID(Cnn.StreamHost);

            Write(iq);

            // Polls until the reply arrives. There is no timeout, so this blocks for as long as
            // the server stays silent.
            do
            {
                response = this.GetResponse(iq.id) as XMPPIQ;
            } while (response == null);
          
            TraceLevels tlCmd = TraceLevels.FromResponse(response);

            // A null result means all traces are off.
            if (tlCmd == null)
                return null;

            return tlCmd.DataSet;
        }

        public void End()
        {
            // Tears down only after a Begin. _started stays true.
            if (!this.Started) return;

            this.TearDownHandlers();
        }

        public void ChangeTraceLevels(DataSet levelsDataSet)
        {
            // The levels are bound to the schema before they are serialized below.
            TraceLevels tlCmd = new TraceLevels(levelsDataSet);
            IQPacket iq = IQPacket.CreateIQSetPacket(this, true);

            iq.NamespaceURI = AdminTraceMessage.NameSpaceAdminTrace;
            iq.FromJID = Cnn.JID;
            iq.ToJID = new JabberID(Cnn.StreamHost);

            tlCmd.BindToXMLSchema();

            // The IQ and the levels XML are written separately, and no reply is awaited.
            Write(iq);
            Write(tlCmd.OuterXml);
        }

        public DataSet GetCurrentTraceLevels()
        {
            XMPPIQ response;
            IQPacket iq;

            iq = IQPacket.CreateIQGetPacket(this, true);

            iq.NamespaceURI = AdminTraceMessage.NameSpaceAdminTrace;
            iq.FromJID = Cnn.JID;
            iq.ToJID = new JabberID(Cnn.StreamHost);

            Write(iq);
            
            // Polls without a timeout, as in Begin.
            do
            {
                response = this.GetResponse(iq.id) as XMPPIQ;
            } while (response == null);

            TraceLevels tl = TraceLevels.FromResponse(response);

            // if TLs are null, all traces must be off
            if (tl == null)
                return null;

            return tl.DataSet;
        }

        #endregion
    }

}
