/*
 * Runs an admin trace session on an existing server connection. Begin registers packet handlers on
 * the connection, sends a begin-session command to the trace node and sets the started flag only
 * if no exception is thrown; End removes the handlers and sends an end-session command. While the
 * handlers are registered, trace message packets become a TraceItem table raised through
 * TraceMessagesReceived, and new-traceable-class packets pass their dataset to
 * NewTraceableClassLoaded. ChangeTraceLevels and GetCurrentTraceLevels send their commands whether
 * or not the session is started.
 */
using System.Data;
using Raldatro.DrareTro.Administration.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Extensions.Core;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Administration.AdminTrace
{
    /// <summary>
    /// Admin trace session on an existing connection. It raises events for trace lines and for
    /// newly loaded traceable classes.
    /// </summary>
    public class TraceSession : SecureConnectedAdminBase
    {
        /// <summary>
        /// Messages carries one batch: one row for each message in a single trace packet.
        /// </summary>
        public delegate void TraceMessagesReceivedEventHandler(TraceSession sender, TraceItem Messages);
        public event TraceMessagesReceivedEventHandler TraceMessagesReceived;

        public delegate void NewTraceableClassLoadedEventHandler(TraceSession sender, DataSet traceLevelSettings);
        public event NewTraceableClassLoadedEventHandler NewTraceableClassLoaded;

        public delegate void ConnectionClosedEventHandler(TraceSession sender, ConnectionCloseReason reason);
        public event ConnectionClosedEventHandler ConnectionClosed;

        /// <summary>
        /// Set only after a begin request returns without throwing and cleared by End, so repeated
        /// Begin or End calls do not re-register or re-send.
        /// </summary>
        bool _started;

        #region C'Tors

        /// <summary>
        /// The connection is assigned after base construction through Cnn.
        /// </summary>
        public TraceSession(Session connection)
            : base(null, null, null, null, null)
        {
            // Every handler registration and command goes through Cnn, so it must be set here
            // before Begin is called.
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

        protected virtual void SetupHandlers()
        {
            // The handlers are added before the begin request is sent, so packets that arrive as
            // soon as the server starts the session are already handled.
            Cnn.AddHandler(typeof(TraceMessagePacket), TraceMessagePacketReceived);
            Cnn.AddHandler(typeof(NewTraceableClassMessagePacket), NewTraceableClassMessagePacketReceived);
        }

        protected virtual void TearDownHandlers()
        {
            Cnn.RemoveHandler(typeof(TraceMessagePacket), TraceMessagePacketReceived);
            Cnn.RemoveHandler(typeof(NewTraceableClassMessagePacket), NewTraceableClassMessagePacketReceived);
        }

        #endregion

        #region Packet Event Handlers

        protected virtual void TraceMessagePacketReceived(Packet p)
        {
            TraceMessagePacket tpasMessage = p as TraceMessagePacket;
            // The table is built only when someone subscribes; without a subscriber the packet is
            // dropped.
            if (tpasMessage != null && TraceMessagesReceived != null )
            {
                TraceItem messages = new TraceItem();
                // Values are added by position, so this order must match the column order of the
                // TraceItems table.
                foreach (TraceMessage m in tpasMessage.TraceMessages)
                    messages.TraceItems.Rows.Add(m.TimeStamp, m.LevelName, m.Category, m.ThreadID, m.ThreadName, m.ClassName, m.MessageText);
                TraceMessagesReceived(this, messages);
            }
        }

        protected virtual void NewTraceableClassMessagePacketReceived(Packet p)
        {
            NewTraceableClassMessagePacket tpasTraceLevels = p as NewTraceableClassMessagePacket;

            if (tpasTraceLevels != null)
                if (NewTraceableClassLoaded != null)
                    NewTraceableClassLoaded(this, tpasTraceLevels.Dataset);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Starts the session on the server and returns the trace levels it reports; a running
        /// session only returns the current levels. A refusal throws, and the session stays
        /// stopped.
        /// </summary>
        public DataSet Begin(bool applyAdminFilter)
        {
            // A second Begin does not send the filter again; the applyAdminFilter argument is
            // ignored.
            if (this.Started) return this.GetCurrentTraceLevels();

            this.SetupHandlers();

            DatasetEnabledCommandRequest request = new DatasetEnabledCommandRequest(TraceCommands.BeginSession, TraceAddress);
            // bool.ToString sends the filter as "True" or "False".
            request.Package.Add("filter", applyAdminFilter.ToString());

            DataSet levels;
            try
            {
                levels = DatasetOf(SendAndReceive(request));
            }
            catch
            {
                // Removing the handlers before rethrowing leaves the connection as it was, so a
                // later Begin does not register them twice.
                this.TearDownHandlers();
                throw;
            }

            this._started = true;
            return levels;
        }

        public void End()
        {
            if (!this.Started) return;

            this.TearDownHandlers();
            // The handlers are removed before the end command is sent, so trace packets arriving
            // afterwards are ignored.
            Cnn.Send(new Raldatro.DrareTro.Core.IQ.Commands.ExecuteCommandRequest(TraceCommands.EndSession, TraceAddress));
            this._started = false;
        }

        public void ChangeTraceLevels(DataSet levelsDataSet)
        {
            Cnn.Send(new DatasetEnabledCommandRequest(TraceCommands.ChangeLevel, TraceAddress, levelsDataSet));
        }

        public DataSet GetCurrentTraceLevels()
        {
            // If the reply is not a dataset response, this returns null.
            return DatasetOf(Cnn.Send(new DatasetEnabledCommandRequest(TraceCommands.GetLevels, TraceAddress)));
        }

        /// <summary>
        /// The admin service's trace node, where the trace commands are served.
        /// </summary>
        private JabberID TraceAddress
        {
            // Built on each read from the admin gateway's server, with an empty resource.
            get { return new JabberID("trace", AdminGatewayAddress.Server, string.Empty); }
        }

        private static DataSet DatasetOf(Packet response)
        {
            DatasetEnabledCommandResponse levels = response as DatasetEnabledCommandResponse;

            // A null reply or any other response type gives null rather than an exception.
            if (levels == null)
                return null;

            return levels.Dataset;
        }

        #endregion
    }

}
