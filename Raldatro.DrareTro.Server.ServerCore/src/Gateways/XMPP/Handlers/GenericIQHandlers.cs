using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.MessageRouting;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers
{
	/// <summary>
	/// Passes generic IQ traffic on unchanged; requests and replies take separate base-class paths.
	/// </summary>
	[Traceable(TraceLevel.Normal)]
	public class GenericIQHandlers : IQPacketHandlerBase
	{


		#region Initialization
		public GenericIQHandlers(XMPPGateway g) : base(g)
		{
		}
		#endregion

		#region Handlers

		/// <summary>
		/// Handles Generic IQ packet requests.
		/// </summary>
		/// <param name="pt"></param>
		[HandlesPacketOfType(typeof(GenericIQPacket))]
		protected void GenericIQHandler(PacketTransaction pt)
		{

			IQPacket p = (IQPacket)pt.Packet;

			try
			{
				// Get, set and plain generic requests all go through the same request path.
				BasicIQRequestHandler(pt);
			}
			finally
			{
				// Marks the transaction handled even when the base handler throws.
				pt.SetHandledTrueAllowFalse();
			}

		}

		/// <summary>
		/// Handles IQ Set requests
		/// </summary>
		/// <param name="pt"></param>
		[HandlesPacketOfType(typeof(GenericIQSetPacket))]
		protected void GenericIQSetHandler(PacketTransaction pt)
		{

			IQPacket p = (IQPacket)pt.Packet;

			try
			{
				BasicIQRequestHandler(pt);
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}

		}
		
		/// <summary>
		/// Handles IQ Get requests
		/// </summary>
		/// <param name="pt"></param>
		[HandlesPacketOfType(typeof(GenericIQGetPacket))]
		protected void GenericIQGetHandler(PacketTransaction pt)
		{

			IQPacket p = (IQPacket)pt.Packet;

			try
			{
				BasicIQRequestHandler(pt);
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}

		}

		/// <summary>
		/// Handles IQ Result responses
		/// </summary>
		/// <param name="pt"></param>
		[HandlesPacketOfType(typeof(IQResultPacket))]
		protected void GenericIQResultHandler(PacketTransaction pt)
		{

			IQPacket p = (IQPacket)pt.Packet;

			try
			{
				// Result and error replies share the response path, so both are treated as answers
				// to an earlier request.
				BasicIQResponseHandler(pt);
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}

		}

		/// <summary>
		/// Handles IQ error responses
		/// </summary>
		/// <param name="pt"></param>
		[HandlesPacketOfType(typeof(IQErrorResponse))]
		protected void GenericIQErrorHandler(PacketTransaction pt)
		{

			IQPacket p = (IQPacket)pt.Packet;

			try
			{
				BasicIQResponseHandler(pt);
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}

        #endregion
    }
}
