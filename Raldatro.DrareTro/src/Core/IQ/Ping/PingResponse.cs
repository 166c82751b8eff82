using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Ping
{
	/// <summary>
	/// Response to a ping request.  While the ping request is a get request,
	/// the response is a result request.
	/// </summary>
	public sealed class PingResponse : IQResultPacket
	{
		/// <summary>
		/// Creates a new PingResponse instance.
		/// </summary>
		public PingResponse():base("urn:xmpp:ping")
		{
		}

		/// <summary>
		/// Creates a new PingResponse instance.
		/// </summary>
		/// <param name="request">The original request.</param>
		public PingResponse(PingRequest request):base("urn:xmpp:ping", request)
		{
		}

		/// <summary>
		/// Creates another instance of the PingResponse class.
		/// </summary>
		/// <returns>Returns a Packet instance.</returns>
		public override Packet CreateInstance ()
		{
			// Factory hook used to build a blank instance before its properties are set.
			return new PingResponse();
		}
	}
}
