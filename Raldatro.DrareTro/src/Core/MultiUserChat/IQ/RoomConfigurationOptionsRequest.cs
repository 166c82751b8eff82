using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	/// <summary>
	/// Class representing a request for more information about
	/// the room.
	/// </summary>
	public class RoomConfigurationOptionsRequest : IQGetPacket
	{
		/// <summary>
		/// Shared, stateless templates used only to test response XML, so one pair serves every
		/// request.
		/// </summary>
		private static NoRoomConfigurationOptionsResponse noOptionsResponse = new NoRoomConfigurationOptionsResponse();
		private static RoomConfigurationOptionsResponse optionsResponse = new RoomConfigurationOptionsResponse();

		/// <summary>
		/// Creates a new instance of the RoomConfigurationOptionsRequest
		/// class.
		/// </summary>
		public RoomConfigurationOptionsRequest():
			base ("http://jabber.org/protocol/muc#owner")
		{
		}

		/// <summary>
		/// Creates a new instance of the RoomConfigurationOptionsRequest
		/// class.
		/// </summary>
		/// <param name="roomJID">The JabberID of the room to ask options
		/// about.</param>
		public RoomConfigurationOptionsRequest(
			JabberID roomJID):
			base ("http://jabber.org/protocol/muc#owner", roomJID)
		{
		}

		/// <summary>
		/// Determines whether a given XML document matches
		/// the request.
		/// </summary>
		/// <param name="XML">XML document to match against.</param>
		/// <returns>Returns whether the XML document is a valid
		/// RoomConfigurationOptionsRequest.</returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			// The base check covers the get type and owner namespace; an empty query is what
			// separates this request from one that submits a form.
			if (base.MatchesXML (XML))
			{
				// No namespace check required because the query element is part of owner namespace
				XmlElement queryElement = XML.DocumentElement["query"];
				// No child nodes should be returned
				if (queryElement.ChildNodes.Count == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether a given XML document matches the
		/// type of response expected for the request.
		/// </summary>
		/// <param name="responseXML">XML document to match against.</param>
		/// <returns>Returns whether the XML document matches the
		/// noOptionsResponse object or the optionsResponse object.</returns>
		public override bool ResponseMatchesXML(XmlDocument responseXML)
		{
			// The no-options response is tried first; ResponsePacketType records which class the
			// caller should build, and stays unchanged on no match.
			if (noOptionsResponse.MatchesXML (responseXML))
			{
				ResponsePacketType = noOptionsResponse.GetType();
				return true;
			}
			if (optionsResponse.MatchesXML (responseXML))
			{
				ResponsePacketType = optionsResponse.GetType();
				return true;
			}
			return false;
		}
	}
}
