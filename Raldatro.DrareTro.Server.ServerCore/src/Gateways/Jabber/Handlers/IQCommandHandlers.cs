using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
    /// <summary>
    /// A handler that processes Ad-Hoc Command requests.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    [Raldatro.DrareTro.Server.ServerCore.Discovery.Feature("http://jabber.org/protocol/commands")]
    public class IQCommandHandlers : IQPacketHandlerBase
    {
        /// <summary>
        /// Constructs a new PacketHandler.
        /// </summary>
        /// <param name="g">The Gateway it handles for.</param>
        public IQCommandHandlers(InProcessGatewayBase g)
            : base(g)
        {
            // Lets the command processor act after the reply has been sent, such as on session
            // state for multi-step commands.
            AfterHandledIQRequest += new AfterHandledIQRequestEventHandler(IQCommandHandlers_AfterHandledIQRequest);
        }

        /// <summary>
        /// Handles packets of the type <see cref="ExecuteCommandRequest"/>.
        /// </summary>
        /// <param name="pt">The transaction state object.</param>
        [HandlesPacketOfTypeAttribute(
            typeof(ExecuteCommandRequest))]
        protected void CommandRequestHandler(PacketTransaction pt)
        {
            BasicIQRequestHandler(pt);
        }

        /// <summary>
        /// Handles packets of the type <see cref="ExecuteCommandResponse"/>.
        /// </summary>
        /// <param name="pt">The transaction state object.</param>
        [HandlesPacketOfTypeAttribute(
            typeof(ExecuteCommandResponse))]
        protected void CommandResponseHandler(PacketTransaction pt)
        {
            BasicIQResponseHandler(pt);
        }

        #region Inbound IQ Request Methods

        private IQResultPacket ProcessCommand(IQPacket p)
        {
            // Commands are addressed to a bare JID or host; a resource in the target is refused as
            // malformed.
            if (p.To.HasResource)
            {
                throw new JIDMalformedPacketException("Resource Forbidden", p);
            }

            ExecuteCommandRequest ecr = WConvert.ToCommandRequest(p);
            ExecuteCommandResponse ecresp = Gateway.AdHocCommandProcessor.ProcessCommand(ecr);

            // A null result is passed back to the base handler unchanged; what it sends then is
            // decided there.
            if (ecresp == null)
            {
                return null;
            }
            else
            {
                // The response reuses the request ID so the requester can match the reply to its
                // request.
                ecresp.ID = p.ID;
                return ecresp;
            }
        }

        /// <summary>
        /// Handles an inbound IQ request from the server.
        /// </summary>
        /// <param name="p">The IQ request packet from the server.</param>
        protected override IQResultPacket InboundIQRequestToServer(IQPacket p)
        {
            return ProcessCommand(p);
        }

        /// <summary>
        /// Handles IQ Requests from the Local User to a Local Host with no resource. 
        /// </summary>
        /// <param name="p">The IQ request from the user.</param>
        protected override IQResultPacket InboundIQRequestToLocalUserNoResource(IQPacket p)
        {
            return ProcessCommand(p);
        }

        /// <summary>
        /// The casts assume this event only fires for command requests and responses; any other
        /// packet type would throw here.
        /// </summary>
        private void IQCommandHandlers_AfterHandledIQRequest(IQPacketHandlerBase sender, IQHandledEventArgs args)
        {
            Gateway.AdHocCommandProcessor.OnAfterResponseSent((ExecuteCommandRequest)args.RequestPacket,
                (ExecuteCommandResponse)args.ResponsePacket);
        }

        #endregion
    }
}
