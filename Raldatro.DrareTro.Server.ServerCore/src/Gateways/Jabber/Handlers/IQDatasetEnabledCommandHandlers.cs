/*
 * Handles dataset-enabled ad-hoc command IQ packets sent to the server or to a local user without
 * a resource. The constructor makes sure the server's IQ factory can build
 * DatasetEnabledCommandRequest packets. Both InboundIQRequest overrides pass the packet to
 * ProcessCommand. ProcessCommand asks the gateway's command processor for a response and falls
 * back to the plain command path when the dataset path finds no item.
 */
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Server;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
	[Traceable(TraceLevel.Verbose)]
    [Raldatro.DrareTro.Server.ServerCore.Discovery.Feature("http://jabber.org/protocol/commands")]
	public class IQDatasetEnabledCommandHandlers : IQPacketHandlerBase
	{
		#region Constructor

		public IQDatasetEnabledCommandHandlers(InProcessGatewayBase g) : base(g)
		{
			// The prototype is added only when the factory has none of that type, so creating more
			// than one handler does not register it twice.
			PacketFactory iqFactory = base.Gateway.SessionManager.Server.IQFactory;

            // Attempt to add DatasetEnabledCommandReqeust to the iqFactory
            if ( iqFactory.PrototypePackets.FindPacketByType( typeof(DatasetEnabledCommandRequest) ) == null )
                Raldatro.DrareTro.Core.AssemblyPacketScanner.AddToPriorityTree( new DatasetEnabledCommandRequest(), iqFactory );
		}

		#endregion

		#region Packet Handlers

		[HandlesPacketOfTypeAttribute(typeof(DatasetEnabledCommandRequest))]
		protected void CommandRequestHandler(PacketTransaction pt)
		{
		
				BasicIQRequestHandler(pt);
			
		}

		[HandlesPacketOfTypeAttribute(typeof(DatasetEnabledCommandResponse))]
		protected void CommandResponseHandler(PacketTransaction pt)
		{
			
				BasicIQResponseHandler(pt);
		}


		private IQResultPacket ProcessCommand(IQPacket p)
		{
			// A command sent to a resource is refused: the error goes to the server's exception
			// handling and no response is returned.
			if (p.To.HasResource)
			{
				SessionManager.Server.HandleException(new JIDMalformedPacketException("Resource Forbidden", p));

				return null;
			}

			DatasetEnabledCommandRequest cmdReq = (DatasetEnabledCommandRequest)p;
			DatasetEnabledCommandResponse cmdRsp;

			try
			{
				cmdRsp = Gateway.AdHocCommandProcessor.ProcessDatasetEnabledCommand(cmdReq);

				// A null response from the processor gives null here as well.
				if(cmdRsp == null) 
				{
					return null;
				}

				// The response takes the request's ID so the sender can match it to its request.
				cmdRsp.ID = p.ID;
				return cmdRsp;
			}
			catch (ItemNotFoundPacketException )
			{
				
				// When the dataset-enabled path throws ItemNotFoundPacketException, the same
				// request is processed again as a plain ad-hoc command, and its ID is copied the
				// same way.
				ExecuteCommandResponse cmdRsp2 = Gateway.AdHocCommandProcessor.ProcessCommand(cmdReq);

				if(cmdRsp2 == null) 
				{
					return null;
				}

				cmdRsp2.ID = p.ID;
				return cmdRsp2;
			}
		}

		#endregion

		protected override IQResultPacket InboundIQRequestToServer(IQPacket p)
		{
			return ProcessCommand(p);			
		}
	
		protected override IQResultPacket InboundIQRequestToLocalUserNoResource(IQPacket p)
		{
			return ProcessCommand(p);
		}
	}
}
