using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Presence;

namespace Raldatro.DrareTro.Core.MultiUserChat.Presence
{
	/// <summary>
	/// Unavailable presence sent to the occupant JID to leave a room.
	/// </summary>
	public class LeaveRoomRequest : UnavailableRequest
	{
		public LeaveRoomRequest()
		{
		}

		public LeaveRoomRequest(JabberID occupantJID) : base(occupantJID)
		{
		}

		public LeaveRoomRequest(JabberID occupantJID, string unavailableStatus) : base(occupantJID, unavailableStatus)
		{
		}

		public override Packet CreateInstance()
		{
			return new LeaveRoomRequest();
		}
	}
}
