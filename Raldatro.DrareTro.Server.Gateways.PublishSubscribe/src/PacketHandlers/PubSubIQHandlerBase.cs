/*
 * Common base for the publish-subscribe IQ packet handlers. The constructor passes the gateway to
 * the IQ handler base and keeps a typed copy, so subclasses can reach PubSubGateway members
 * through _gw or Gateway.
 */
using System.Data.Common;


using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;

using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data;

using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities;

using Raldatro.Trace;

using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;

using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PacketHandlers
{
	/// <summary>
	/// Tracing for these handlers is set to the error level.
	/// </summary>
	[Traceable(TraceLevel.Error)]
	public class PubSubIQHandlerBase : IQPacketHandlerBase
	{
		protected PubSubGateway _gw;

    public PubSubGateway Gateway
    {
      get { return _gw; }
    }

		/// <summary>
		/// A per-instance field, not a constant, so subclasses can change the category they trace
		/// under.
		/// </summary>
		protected string TRACE_CATEGORY = "PubSub IQ";

		public PubSubIQHandlerBase(PubSubGateway gw) : base(gw)
		{
			_gw = gw;
		}
	}
}//namespace
