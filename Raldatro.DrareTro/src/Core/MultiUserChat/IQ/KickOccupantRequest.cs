namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	using Raldatro.DrareTro.Base;

	/// <summary>
	/// Use this class to kick a temporary occupant(s) out of the room.
	/// </summary>
	public class KickOccupantRequest : ChangeOccupantRoleRequest
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public KickOccupantRequest() : base()
		{
		}

		//****************************
		// Constructor
		public KickOccupantRequest(JabberID jidToKick, string reason, JabberID toJID) : base(jidToKick, MUCRoleEnum.none, reason, toJID)
		{
		}

		//****************************
		// Constructor
		public KickOccupantRequest(string[] nicks, string reason, JabberID toJID) : base(nicks, MUCRoleEnum.none, reason, toJID)
		{
		}

		//****************************
		// Constructor
		public KickOccupantRequest(JabberIDCollection jidsToKick, string reason, JabberID toJID) : base(jidsToKick, MUCRoleEnum.none, reason, toJID)
		{
		}

		//****************************
		// Constructor
		public KickOccupantRequest(string nick, string reason, JabberID toJID) : base(nick, MUCRoleEnum.none, reason, toJID)
		{
		}

		/// <summary>
		/// Construct the items we need to send in the request.
		/// </summary>
		/// <param name="jidToKick">
		/// Jabber ID of the person.
		/// </param>
		/// <param name="reason">
		/// Reason for the kick.
		/// </param>
		public void AddItemToKick(JabberID jidToKick, string reason)
		{
			// Kicking is expressed as a role change to none, so the item goes through the same
			// list that the base class serialises for role changes.
			this.AddItemToChange(jidToKick, MUCRoleEnum.none, reason);

		} // AddItemToKick

		/// <summary>
		/// Construct the items we need to send in the request.
		/// </summary>
		/// <param name="nick">
		/// Nick name of the person.
		/// </param>
		/// <param name="reason">
		/// Reason for the kick.
		/// </param>
		public void AddItemToKick(string nick, string reason)
		{
			// Same as the JID overload, but the occupant is addressed by room nickname instead of
			// by Jabber ID.
			this.AddItemToChange(nick, MUCRoleEnum.none, reason);

		} // AddItemToKick

	} // KickOccupantRequest

} // namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
