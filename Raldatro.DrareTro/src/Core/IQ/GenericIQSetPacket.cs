using System;
using System.Xml;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ
{
	/// <summary>
	/// GenericIQ packet. Generic type to handle tweeners.
	/// </summary>
	public sealed class GenericIQSetPacket : IQSetPacket
	{
		#region Constructor(s)
		/// <summary>
		/// Constructor.
		/// </summary>
		public GenericIQSetPacket()
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Create instance of this packet with default address and itself as the response.
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance()
		{
			return new GenericIQSetPacket();
		}

		/// <summary>
		/// The XMLPacket received must match this specific packet structure.
		/// </summary>
		/// <param name="XML">The XMLPacket recieved</param>
		/// <returns>Boolean. True if can be handled by this object</returns>
		public override bool MatchesXML(XmlDocument XML)
		{			
			// Matches any iq set regardless of payload, so it only suits being tried after more
			// specific packets.
			return (XML.DocumentElement.Name.Equals(Strings.iq) && XML.DocumentElement.GetAttribute(Strings.type).Equals(Strings.set));
		}
		#endregion
	}
}
