using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
    /// <summary>
	/// CreateInstantRoomRequest wraps a stanza for creating instant rooms
	/// </summary>
	public class CreateInstantRoomRequest : RoomConfigurationRequest
	{
		/// <summary>
		/// Creates a new instance of the CreateInstantRoomRequest class
		/// </summary>
		public CreateInstantRoomRequest() : base(){}

		/// <summary>
		/// Creates a new instance of the CreateInstantRoomRequest class
		/// </summary>
		/// <param name="roomJID"></param>
		public CreateInstantRoomRequest(JabberID roomJID) : base(roomJID){}

		/// <summary>
		/// This is the same test as the base class, plus the rule that the submitted form is empty.
		/// An empty submit is what asks for an instant room with default settings.
		/// </summary>
		public override bool MatchesXML(System.Xml.XmlDocument XML)
		{
			/* <iq from='crone1@shakespeare.lit/desktop'
				id='create1'
				to='heath@macbeth.shakespeare.lit'
				type='set'>
				<query xmlns='http://jabber.org/protocol/muc#owner'>
					<x xmlns='jabber:x:data' type='submit'/>
		      </query>
		    </iq> */

			XmlElement root = XML.DocumentElement;
			if(root.Name.Equals("iq") && root.GetAttribute("type").Equals("set"))
			{
				XmlElement query = XMLNodeUtilities.GetElement(root, "query", "http://jabber.org/protocol/muc#owner");
				if(query != null && query.ChildNodes.Count > 0)
				{
					XmlElement x = XMLNodeUtilities.GetElement(query, "x", "jabber:x:data");
					// An x element with any child nodes, including fields or whitespace text, is a
					// full configuration and falls through to RoomConfigurationRequest.
					if(
						x != null && x.GetAttribute("type").Equals("submit") &&
						x.ChildNodes.Count == 0
						)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
