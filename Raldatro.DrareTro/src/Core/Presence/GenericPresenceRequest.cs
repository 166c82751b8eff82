using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Presence
{
	/// <summary>
	/// Unspecified or default presence request which can return many subtypes.
	/// Does not have the "Type" attribute such as "Available" and "Unavailable" present.
	/// </summary>
	public sealed class GenericPresenceRequest : PresencePacket
	{
		/// <summary>
		/// Constructor for the generic presence packet.
		/// </summary>
		public GenericPresenceRequest()
		{ }

		/// <summary>
		/// Constructor for the generic presence packet.
		/// </summary>
		/// <param name="ToUser">The destination of the presence packet.</param>
		public GenericPresenceRequest(JabberID ToUser)
			: this()
		{
			To = ToUser;
		}

		/// <summary>
		/// Constructor for the generic presence packet.
		/// </summary>
		/// <param name="ToUser">The destination of the presence packet.</param>
		/// <param name="FromUser">The sender of the presence packet.</param>
		public GenericPresenceRequest(JabberID ToUser, JabberID FromUser)
			: this(ToUser)
		{
			From = FromUser;
		}

		/// <summary>
		/// Creates an instance of the packet
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance()
		{
			return new GenericPresenceRequest();
		}

		/// <summary>
		/// Checks whether the root element of the XML is a presence tag.
		/// </summary>
		/// <param name="XML">XML to check for matches</param>
		public override bool MatchesXML(System.Xml.XmlDocument XML)
		{
			// Matches any document whose root is presence, whatever its type attribute, so it also
			// accepts packets that more specific presence classes match.
			return XML.DocumentElement.Name.Equals("presence");
		}

		/// <summary>
		/// Gets the XML for this packet.
		/// </summary>
		/// <returns>This method will never return null.</returns>
		public override System.Xml.XmlDocument XMLSkeleton
		{
			// Shared presence skeleton from XMLSkeletons; no type attribute is added here.
			get { return XMLSkeletons.Presence; }
		}
	}
}
