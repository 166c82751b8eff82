namespace Raldatro.DrareTro.Core.MultiUserChat
{
	/// <summary>
	/// Summary description for DiscoNodes.
	/// </summary>
	public sealed class MUCDiscoNodes
	{
		/// <summary>
		/// 
		///Requests XMPP discovery items related to roomuser-items.
		///
		///The qualifier for requesting information about roomuser-items
		///is "x-roomuser-item." The results of a disco#items request on the
		///"x-roomuser-item" will contain:
		///
		///- A single result describing the component itself.
		///- A list of rooms which are subscribed to.
		///- Participants mentioned at specific times in one or more rooms.
		/// </summary>
		public const string NICK_NAME = "x-roomuser-item";

		/// <summary>
		/// Requests XMPP discovery items related to rooms.
		///
		///The qualifier for requesting information about rooms is "jabber:iq:conference."
		///The results of a disco#items request on "jabber:iq:conference" will contain:
		///- A single result describing the conference component itself.
		///- A number of results describing XMPP rooms the user is currently subscribed to,
		/// using the JID of the room as the "jid" attribute and the nick of the subscriber as the "name" attribute.
		/// </summary>
		public const string ROOMS = "http://jabber.org/protocol/muc#rooms";

		/// <summary>
		/// Requests XMPP traffic limit information.
		///
		///The qualifier for retrieving XMPP traffic limit information is "http://jabber.org/protocol/muc#traffic."
		///The results of the disco#info request on "http://jabber.org/protocol/muc#traffic" will contain:
		///
		// - A qualification stating how much XMPP traffic from non-occupants is enabled.
		///- The number of minutes over which XMPP traffic is counted from non-occupants.
		///- Any XMPP traffic limits which still have not been damped (on a per-user basis).
		/// <x xmlns='http://jabber.org/protocol/muc#traffic'>
		///	<quota chars='5000' limit='2800' interval='15' />
		/// </x>
		/// </summary>
		public const string TRAFFIC = "http://jabber.org/protocol/muc#traffic";

		
		/// <summary>
		/// Private so that this holder of constants is never instantiated.
		/// </summary>
		private MUCDiscoNodes()
		{
		}
	}
}
