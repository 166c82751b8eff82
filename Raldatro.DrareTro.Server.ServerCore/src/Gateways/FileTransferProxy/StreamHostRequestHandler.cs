/*
 * Answers stream-host queries for the file transfer proxy. Request and response packets are routed
 * by attribute to the base class's IQ handling. The override builds the reply from the recipient
 * domain's file transfer settings.
 */
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Bytestreams;
namespace Raldatro.DrareTro.Server.ServerCore.Gateways.FileTransferProxy
{
	public class StreamHostRequestHandler : IQPacketHandlerBase
	{
		private FileTransferProxyComponent _gw;

		public StreamHostRequestHandler(FileTransferProxyComponent gw) : base(gw)
		{
			_gw = gw;

		}

		[HandlesPacketOfTypeAttribute(typeof(StreamHostRequest))]
		public void StreamHostRequestHandlerMethod(PacketTransaction pt)
		{
			this.BasicIQRequestHandler(pt);
		}

		[HandlesPacketOfTypeAttribute(typeof(StreamHostResponse))]
		public void StreamHostResponseHandler(PacketTransaction pt)
		{
			this.BasicIQResponseHandler(pt);
		}

		protected override IQResultPacket InboundIQRequestToServer(IQPacket p)
		{
			// Looks up the settings by the root domain name derived from the recipient's server,
			// not by the server name itself.
			ServerCore.Configuration.DomainProperties props = SessionManager.GetDomainProperties(SessionManager.GetRootDomainName(p.To.Server));
			// Both file transfer and the proxy must be enabled for a reply to be built. Otherwise
			// a not-authorized exception with no action is passed to the server's exception
			// handler, and null is returned instead of a reply.
			if(props.FileTransferConfiguration.Enabled && props.FileTransferConfiguration.ProxyEnabled)
			{
				StreamHostCollection hosts = props.FileTransferConfiguration.StreamHosts;
				StreamHostRequest hostRequest = WConvert.ToStreamHostRequest(p);
				return new StreamHostResponse(hostRequest, hosts);
			}
			else
			{
				SessionManager.Server.HandleException(new NotAuthorizedPacketException("File transfer is not enabled for this domain", p, PacketExceptionActionTypeEnum.None));
				return null;
			}
		}

	}
}
