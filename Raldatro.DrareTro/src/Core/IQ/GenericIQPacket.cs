using System;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ
{
	/// <summary>
	/// Used for translating raw data from the listener into <see paramref="IQPacket" />S before they are pipelined to sessions.
	/// </summary>
	/// <remarks>
	/// Usually listeners return packets of the appropriate type, however in special cases, listeners may not know how to represent
	/// a given packet based on a client request.  In such cases, listeners will return a general <see cref="GenericIQPacket" />
	/// and trusts the sessions to convert this <see cref="GenericIQPacket" /> into a more specialized type.
	/// </remarks>
	public sealed class GenericIQPacket : IQPacket
	{
		/// <summary>
		/// 
		/// </summary>
		public GenericIQPacket()
			: base(IQTypeEnum.novalue)
		{ }

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance()
		{
			// Returns a fresh instance so each parsed packet gets its own object.
			return new GenericIQPacket();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="XML"></param>
		/// <returns></returns>
		public override bool MatchesXML(System.Xml.XmlDocument XML)
		{
			// Any element named iq matches, whatever its type or content, so this is the catch-all
			// for IQ packets.
			return XML.DocumentElement.Name.Equals("iq");
		}
	}
}
