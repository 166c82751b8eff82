namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data
{
	/// <summary>
	/// Const Definitions for Database Table MUC_ALLROOMOCCUPANTS (Occupant Fields)
	/// </summary>
	public class OccupantFields
	{
		/// <summary>
		/// Maximum Length for the Reason for Role Field
		/// </summary>
		public const int ReasonForRole_MaxLen = 1000;

		/// <summary>
		/// The Query Field Name for the OccupantID
		/// </summary>
		public const string OccupantID = "OccupantID";

		/// <summary>
		/// The Query Field Name for the RoomID
		/// </summary>
		public const string RoomID = "RoomID";

		/// <summary>
		/// The Query Field Name for the RoleID
		/// </summary>
		public const string Role = "RoleTypeID";

		/// <summary>
		/// The Query Field Name for the AffiliateID
		/// </summary>
		public const string AffiliateID = "AffiliateID";

		/// <summary>
		/// The Query Field Name for the OccupantJID
		/// </summary>
		public const string OccupantJID = "OccupantJID";

		/// <summary>
		/// The Query Field Name for the Full JID
		/// </summary>
		public const string FullJID = "FullJID";

		/// <summary>
		/// The Query Field Name for the Supports MUC flag
		/// </summary>
		public const string SupportsMUC = "SupportsMUC";

		/// <summary>
		/// The Query Field Name for the Reason For rloe
		/// </summary>
		public const string ReasonForRole = "ReasonForRole";

		/// <summary>
		/// The Query Field Name for the Current Presence
		/// </summary>
		public const string CurrentPresence = "CurrentPresenceXML";

		#region Constructor

		/// <summary>
		/// A private constructor prevents instances; the class is only a holder of constants.
		/// </summary>
		private OccupantFields() {}
							 
		#endregion

	}
}
