using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Presence;

namespace Raldatro.DrareTro.Core.MultiUserChat.Presence
{
	/// <summary>
	/// Presence sent to a room address whose resource is the new nickname, which is how a
	/// multi-user chat nick change is requested.
	/// </summary>
	public class ChangeNickNameRequest : AvailableRequest
	{
		#region (Public) Methods

		/// <summary>
		/// Creates an instance of ChangeNickNameRequest.
		/// </summary>
		public ChangeNickNameRequest()
		{
		}
		
		/// <summary>
		/// Creates an instance of ChangeNickNameRequest.
		/// </summary>
		/// <param name="newOccupantJID">Used to set the JID of the new occupant's name.</param>
		public ChangeNickNameRequest(JabberID newOccupantJID) : base(newOccupantJID)
		{
		}

		/// <summary>
		/// Creates an instance of ChangeNickNameRequest.
		/// </summary>
		/// <param name="roomJID">Room JID.  Do NOT create proper Jabber ID.  Instead a room JID like confrerence@server/nickname</param>
		/// <param name="newNickName">New Nick Name.</param>
		public ChangeNickNameRequest(JabberID roomJID, string newNickName) : base(new JabberID(roomJID.ToString(), newNickName))
		{
		}

		/// <summary>
		/// Returns a blank request with neither room address nor nickname set.
		/// </summary>
		public override Packet CreateInstance()
		{
			return new ChangeNickNameRequest();
		}

		#endregion
	}
}
