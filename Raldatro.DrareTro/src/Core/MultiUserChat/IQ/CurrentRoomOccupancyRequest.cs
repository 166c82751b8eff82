using System;
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	/// <summary>
	/// A request for the number of people in each chat room.
	/// 
	/// Once this packet is sent, a DiscoveryItemsResponse is also
	/// sent.  Each Item in the resposne equates to a single
	/// room, with the "Name" indicating the name of the room,
	/// and a subarray element with the number of occupants.
	/// </summary>
	public class CurrentRoomOccupancyRequest : DiscoveryItemsRequest
	{
		/// <summary>
		/// Init the packet as expected.
		/// </summary>
		public CurrentRoomOccupancyRequest() : base()
		{
			// Set through Node so that the parameterless form, which CreateInstance uses, also
			// targets the rooms node.
			this.Node = "http://jabber.org/protocol/muc#rooms";

		}

		/// <summary>
		/// Init the packet as expected.
		/// </summary>
		/// <param name="toJID">
		/// The JID of the muc object
		/// </param>
		public CurrentRoomOccupancyRequest(JabberID toJID) : base(toJID, "http://jabber.org/protocol/muc#rooms")
		{
			// The rooms node is passed to the base constructor, so Node is already set here.
			;
		}

		/// <summary>
		/// Creates an instance of itself.
		/// </summary>
		/// <returns>
		/// An instance.
		/// </returns>
		public override Packet CreateInstance()
		{
			// Must return this type so a matched packet is parsed as a room occupancy request, not
			// as a plain items request.
			return new CurrentRoomOccupancyRequest();
		}

		/// <summary>
		/// Matches the XML to the current packet.
		/// </summary>
		/// <param name="XML">
		/// The xml document to match against.
		/// </param>
		/// <returns>
		/// Whether/not the document matches the current packet.
		/// </returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			// It must match the base name space and query the rooms node
			return base.MatchesXML (XML) &&
					XMLNodeUtilities.GetElement(
					XML.DocumentElement,
					"query",
					"http://jabber.org/protocol/disco#items").
					GetAttribute("node").Equals("http://jabber.org/protocol/muc#rooms");
		}
	}
}
