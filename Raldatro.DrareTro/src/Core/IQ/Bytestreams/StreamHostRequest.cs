using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.IQ.Bytestreams
{
	/// <summary>
	/// When participants negotiate a SOCKS5 bytestream, after one participant
	/// has allocated the SOCKS5 channels it sends the following to its peer in order to communicate
	/// the proper information about how to connect to that SOCKS5 services
	/// (i.e., the SOCKS5 server or proxy).
	/// 
	/// <requestPacket />
	/// </summary>
	public class StreamHostRequest : IQGetPacket
	{
		/// <summary>
		/// The request has no To address, so the caller sets the target.
		/// </summary>
		public StreamHostRequest() : base("http://jabber.org/protocol/bytestreams", typeof(StreamHostResponse))
		{}
	}
}
