using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Ping
{
	/// <summary>
	/// Represents a Ping Request.
	/// </summary>
	public sealed class PingRequest : IQGetPacket
	{
		/// <summary>
		/// Constructs an instance of the class.
		/// </summary>
		public PingRequest() : base ("urn:xmpp:ping", "ping", typeof(PingResponse))
		{
		}

		/// <summary>
		/// Constructs an instance of the class, setting the \to property.
		/// </summary>
		public PingRequest(JabberID to) : this()
		{
			// Passes the ping namespace, element name and expected response type to the base
			// constructor. The overloads add only a target.
			To = to;
		}

		/// <summary>
		/// Constructs an instance of the class, setting the
		/// 'to' field.
		/// </summary>
		public PingRequest(string to) : this()
		{
			// The string is parsed by the JabberID constructor, and any error there propagates
			// from this constructor.
			To = new JabberID(to);
		}

		/// <summary>
		/// Creates a new instance for the class factory.
		/// </summary>
		public override Packet CreateInstance()
		{
			// Returns a fresh instance with no target, for the packet pool to fill.
			return new PingRequest();
		}
	}
}
