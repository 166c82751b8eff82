/*
 * Room and occupant status codes as numeric values. NoValue (0) is the default, and members from
 * None onward are aliases. For example, Status_104 equals RoomConfigurationChanged.
 */
namespace Raldatro.DrareTro.Core.MultiUserChat
{
	/// <summary>
	/// A correlation of the status codes handled by the remote
	/// service
	/// </summary>
	public enum MUCStatusEnum
	{
		NoValue=0,
		RoomIsNonAnonymous=100,
		/// <summary>
		/// Declaration order doesn't set the values. 103 is listed before 102, and 101 comes after
		/// the 3xx codes.
		/// </summary>
		RoomDoesNotShowUnavailbleMembers=103,
		RoomShowsUnavailableMembers=102,
		RoomConfigurationChanged=104,
		RoomCreated=201,
		AffiliateBannedFromRoom=301,
		OccupantNewNickName=303,
		OccupantKickedFromRoom=307,
		OccupantRemovedAffiliationChange=321,
		OccupantRemovedMembersOnlyRoom=322,
		OccupantRemovedSystemShutdown=332,
		AffiliateAffiliationChanged=101,
		None=NoValue,
		NoStatusCode=NoValue,
		Unknown=NoValue,
		/// <summary>
		/// RoomNotAnonymous and OccupantsMadeRoomNonAnonymous both equal 100, and
		/// RoomNoLongerMemberOnly equals 322.
		/// </summary>
		RoomNotAnonymous=RoomIsNonAnonymous,
		OccupantsMadeRoomNonAnonymous=RoomIsNonAnonymous,
		Status_104=RoomConfigurationChanged,
		Room_created_to_Create_instant_room=RoomCreated,
		OccupantIsNoLongerAllowedToEnterThisRoom=AffiliateBannedFromRoom,
		NickNameChanged=OccupantNewNickName,
		OccupantHasBeenKickedFromTheRoom=OccupantKickedFromRoom,
		RoomNoLongerMemberOnly=OccupantRemovedMembersOnlyRoom
	}
}
