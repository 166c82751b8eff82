using System;
using System.Data;
using System.Data.SqlClient;
using Raldatro.Trace;
using Raldatro.DrareTro;

using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data

{
	/// <summary>
	/// RoomsData is a data access class dedicated to MUC Room Methods for CRUD, etc.
	///
	/// @file		RoomsData.cs
	/// @date		04-27-2005
	/// </summary>

	[Traceable(TraceLevel.Verbose)]
	public class RoomsData : MUCDataAccessLibraryBase
	{
		#region Private Members
		/// <summary>
		/// All trace output from this class is logged under this single category.
		/// </summary>
		private const string TRACE_CATEGORY_MUC_Rooms = "MUC_Data_Rooms";
		private static Type _myType = typeof(RoomsData);

		#endregion

		#region Private Constructors

		/// <summary>
		/// Every member is static and the constructor is private, so the class is used only through
		/// its static methods.
		/// </summary>
		private RoomsData() {} // do not allow instantiation of class

		#endregion

		#region Public Data Access Methods

		/// <summary>
		/// Create a MUC Room
		/// </summary>
		/// <param name="roomJID">MUC Room JID</param>
		/// <param name="serviceJID">MUC Service JID</param>
		/// <param name="roomLanguage">Language code of MUC Room</param>
		/// <param name="roomSubject">Subject of MUC Room</param>
		/// <param name="subjectChangedByOccupantJID">JID of the Occupant who set the Subject</param>
		/// <param name="roomName">Name of MUC Room</param>
		/// <param name="roomDescription">Description of MUC Room</param>
		/// <param name="locked">True if the Room is locked</param>
		/// <param name="moderated">True if the Room is moderated</param>
		/// <param name="anonymous">True if the Room is anonymous</param>
		/// <param name="semiAnonymous">True if the Room is semi-anonymous</param>
		/// <param name="publicRoom">True if the Room is public</param>
		/// <param name="persistent">True if the Room is persistent</param>
		/// <param name="membersOnly">True if the Room is members-only</param>
		/// <param name="passwordProtected">True if the Room is password-protected</param>
		/// <param name="roomPassword">Password of this Room</param>
		/// <param name="maxMessageHistorySize">Maximum message history size for the Room</param>
		/// <param name="allowInvites">True if the Room allows invites</param>
		/// <param name="allowChangeSubject">True if the Room allows occupants to change subject</param>
		/// <param name="maxUsers">Maximum number of allowable Room Occupants</param>
		/// <param name="broadcastRoles">String of Presense Roles to broadcast</param>
		/// <param name="continued">True if the Room is continued</param>
		/// <param name="allowRegistration">True if the Room allows registration</param>
		/// <param name="requireRegistrationApproval">True if the Room requires registration approval</param>
		/// <returns>Room ID for created Room</returns>
		public static int CreateRoom(    string roomJID,
										 string serviceJID,
										 string roomLanguage,
										 string roomSubject,
										 string subjectChangedByOccupantJID,
										 string roomName,
										 string roomDescription,
										 bool locked,
										 bool moderated,
										 bool anonymous,
										 bool semiAnonymous,
										 bool publicRoom,
										 bool persistent,
										 bool membersOnly,
										 bool passwordProtected,
										 string roomPassword,
										 int maxMessageHistorySize,
										 bool allowInvites,
										 bool allowChangeSubject,
										 int maxUsers,
										 string broadcastRoles,
										 bool continued,
										 bool allowRegistration,
										 bool requireRegistrationApproval )
		{
			// The trace check comes before string.Format, so the message is not formatted at all
			// while tracing is off.
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Creating new Database MUC Room: {0}", roomJID));


			// All sizes are checked before any parameter is built or the database is reached, so
			// an oversized value fails here without a round trip. For example, a 21-character
			// password exceeds the limit of 20 on the password check. Keep these limits the same
			// in CreateRoom and in both update methods.
			DataAccessHelper.ValidateParameterSize("roomJID", roomJID, 200);
			DataAccessHelper.ValidateParameterSize("serviceJID", serviceJID, 200);
			DataAccessHelper.ValidateParameterSize("roomLanguage", roomLanguage, 10);
			DataAccessHelper.ValidateParameterSize("roomSubject", roomSubject, 100);
			DataAccessHelper.ValidateParameterSize("subjectChangedByOccupantJID", subjectChangedByOccupantJID, 200);
			DataAccessHelper.ValidateParameterSize("roomName", roomName, 100);
			DataAccessHelper.ValidateParameterSize("roomDescription", roomDescription, 1000);
			DataAccessHelper.ValidateParameterSize("roomPassword", roomPassword, 20);
			DataAccessHelper.ValidateParameterSize("broadcastRoles", broadcastRoles, 30);


			// The return-value parameter is built first and passed first to the helper in every
			// method of this class.
			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			IDataParameter roomJIDParam = daHelper.GetInputParameter("@pRoomJID", DbType.String,
															   roomJID);
			IDataParameter serviceJIDParam = daHelper.GetInputParameter("@pServiceJID",
															   DbType.String, serviceJID);
			IDataParameter roomLanguageParam = daHelper.GetInputParameter("@pRoomLanguage", DbType.String,
															   roomLanguage);
			IDataParameter roomSubjectParam = daHelper.GetInputParameter("@pRoomSubject", DbType.String,
															   roomSubject);
			IDataParameter subjectChangedByOccupantJIDParam = daHelper.GetInputParameter("@pSubjectChangedByOccupantJID",
															   DbType.String, subjectChangedByOccupantJID);
			IDataParameter roomNameParam = daHelper.GetInputParameter("@pRoomName", DbType.String,
															   roomName);
			IDataParameter roomDescriptionParam = daHelper.GetInputParameter("@pRoomDescription", DbType.String,
															   roomDescription);
			IDataParameter lockedParam = daHelper.GetInputParameter("@pLocked", DbType.Boolean,
															   locked);
			IDataParameter moderatedParam = daHelper.GetInputParameter("@pModerated", DbType.Boolean,
															   moderated);
			IDataParameter anonymousParam = daHelper.GetInputParameter("@pAnonymous", DbType.Boolean,
																anonymous);
			IDataParameter semiAnonymousParam = daHelper.GetInputParameter("@pSemiAnonymous", DbType.Boolean,
																semiAnonymous);
			IDataParameter publicParam = daHelper.GetInputParameter("@pPublic", DbType.Boolean,
																publicRoom);
			IDataParameter persistentParam = daHelper.GetInputParameter("@pPersistent", DbType.Boolean,
																persistent);
			IDataParameter membersOnlyParam = daHelper.GetInputParameter("@pMembersOnly", DbType.Boolean,
																membersOnly);
			IDataParameter passwordProtectedParam = daHelper.GetInputParameter("@pPasswordProtected", DbType.Boolean,
																passwordProtected);
			// An empty password is sent as DBNull, so "no password" is stored as NULL rather than
			// as an empty string. Equals is called on the argument itself, so roomPassword must
			// not be null. Callers pass String.Empty for no password.
			IDataParameter roomPasswordParam =
				daHelper.GetInputParameter("@pRoomPassword", DbType.String,
										   (roomPassword.Equals(String.Empty) ? DBNull.Value : (object)roomPassword));
			IDataParameter maxMessageHistorySizeParam = daHelper.GetInputParameter("@pMaxMessageHistorySize", DbType.Int32,
																maxMessageHistorySize);
			IDataParameter allowInvitesParam = daHelper.GetInputParameter("@pAllowInvites", DbType.Boolean,
																allowInvites);
			IDataParameter allowChangeSubjectParam = daHelper.GetInputParameter("@pAllowChangeSubject", DbType.Boolean,
																allowChangeSubject);
			IDataParameter maxUsersParam = daHelper.GetInputParameter("@pMaxUsers", DbType.Int32,
																maxUsers);
			IDataParameter broadcastRolesParam = daHelper.GetInputParameter("@pBroadcastRoles", DbType.String,
																broadcastRoles);
			IDataParameter continuedParam = daHelper.GetInputParameter("@pContinued", DbType.Boolean,
																continued);
			IDataParameter allowRegistrationParam = daHelper.GetInputParameter("@pAllowRegistration", DbType.Boolean,
																allowRegistration);
			IDataParameter requireRegistrationApprovalParam = daHelper.GetInputParameter("@pRequireRegistrationApproval", DbType.Boolean,
																requireRegistrationApproval);
			// The room ID comes back through this output parameter. The value returned below is
			// the row count from ExecuteNonQuery.
			IDataParameter roomIDParam =
				daHelper.GetOutputParameter("@pRoomID", DbType.Int32);
			// The parameters are passed in the order they are declared above, with the return
			// value first. Keep that order when adding a setting.
			int rows = daHelper.ExecuteNonQuery(
				GetStoredProcName("CreateRoom"),
				retValueParam, roomJIDParam, serviceJIDParam, roomLanguageParam, roomSubjectParam,
				subjectChangedByOccupantJIDParam, roomNameParam, roomDescriptionParam, lockedParam, moderatedParam,
				anonymousParam, semiAnonymousParam, publicParam, persistentParam, membersOnlyParam,
				passwordProtectedParam, roomPasswordParam, maxMessageHistorySizeParam, allowInvitesParam, allowChangeSubjectParam,
				maxUsersParam, broadcastRolesParam, continuedParam, allowRegistrationParam, requireRegistrationApprovalParam, roomIDParam);

			// Zero affected rows is treated as a rejected call and raised as
			// StoredProcedureArgumentException. Callers therefore never see 0 from this method.
			if (0 == rows)
			{
				throw new StoredProcedureArgumentException("CreateRoom");
			}

			return rows;

		}

		/// <summary>
		/// Update a MUC Room by RoomID
		/// </summary>
		/// <param name="roomID">MUC Room ID</param>
		/// <param name="roomJID">MUC Room JID</param>
		/// <param name="serviceJID">MUC Service JID</param>
		/// <param name="roomLanguage">Language code of MUC Room</param>
		/// <param name="roomSubject">Subject of MUC Room</param>
		/// <param name="subjectChangedByOccupantJID">JID of the Occupant who set the Subject</param>
		/// <param name="roomName">Name of MUC Room</param>
		/// <param name="roomDescription">Description of MUC Room</param>
		/// <param name="locked">True if the Room is locked</param>
		/// <param name="moderated">True if the Room is moderated</param>
		/// <param name="anonymous">True if the Room is anonymous</param>
		/// <param name="semiAnonymous">True if the Room is semi-anonymous</param>
		/// <param name="publicRoom">True if the Room is public</param>
		/// <param name="persistent">True if the Room is persistent</param>
		/// <param name="membersOnly">True if the Room is members-only</param>
		/// <param name="passwordProtected">True if the Room is password-protected</param>
		/// <param name="roomPassword">Password of this Room</param>
		/// <param name="maxMessageHistorySize">Maximum message history size for the Room</param>
		/// <param name="allowInvites">True if the Room allows invites</param>
		/// <param name="allowChangeSubject">True if the Room allows occupants to change subject</param>
		/// <param name="maxUsers">Maximum number of allowable Room Occupants</param>
		/// <param name="broadcastRoles">String of Presense Roles to broadcast</param>
		/// <param name="continued">True if the Room is continued</param>
		/// <param name="allowRegistration">True if the Room allows registration</param>
		/// <param name="requireRegistrationApproval">True if the Room requires registration approval</param>
		/// <returns>Row count for Update</returns>
		public static int UpdateRoom(    int roomID,
										 string roomJID,
										 string serviceJID,
										 string roomLanguage,
										 string roomSubject,
										 string subjectChangedByOccupantJID,
										 string roomName,
										 string roomDescription,
										 bool locked,
										 bool moderated,
										 bool anonymous,
										 bool semiAnonymous,
										 bool publicRoom,
										 bool persistent,
										 bool membersOnly,
										 bool passwordProtected,
										 string roomPassword,
										 int maxMessageHistorySize,
										 bool allowInvites,
										 bool allowChangeSubject,
										 int maxUsers,
										 string broadcastRoles,
										 bool continued,
										 bool allowRegistration,
										 bool requireRegistrationApproval )
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Updating Database MUC Room: {0}", roomID));


			// These limits match those in CreateRoom. Changing one method without the others lets
			// a value be created that cannot be updated, or the reverse.
			DataAccessHelper.ValidateParameterSize("roomJID", roomJID, 200);
			DataAccessHelper.ValidateParameterSize("serviceJID", serviceJID, 200);
			DataAccessHelper.ValidateParameterSize("roomLanguage", roomLanguage, 10);
			DataAccessHelper.ValidateParameterSize("roomSubject", roomSubject, 100);
			DataAccessHelper.ValidateParameterSize("subjectChangedByOccupantJID", subjectChangedByOccupantJID, 200);
			DataAccessHelper.ValidateParameterSize("roomName", roomName, 100);
			DataAccessHelper.ValidateParameterSize("roomDescription", roomDescription, 1000);
			DataAccessHelper.ValidateParameterSize("roomPassword", roomPassword, 20);
			DataAccessHelper.ValidateParameterSize("broadcastRoles", broadcastRoles, 30);

			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			// The room is identified by roomID, and the JID is passed as an ordinary value
			// alongside the other settings. That is why this method takes 25 input parameters,
			// where the JID-keyed update takes 24.
			IDataParameter roomIDParam = daHelper.GetInputParameter("@pRoomID", DbType.Int32,
															   roomID);
			IDataParameter roomJIDParam = daHelper.GetInputParameter("@pRoomJID", DbType.String,
															   roomJID);
			IDataParameter serviceJIDParam = daHelper.GetInputParameter("@pServiceJID",
															   DbType.String, serviceJID);
			IDataParameter roomLanguageParam = daHelper.GetInputParameter("@pRoomLanguage", DbType.String,
															   roomLanguage);
			IDataParameter roomSubjectParam = daHelper.GetInputParameter("@pRoomSubject", DbType.String,
															   roomSubject);
			IDataParameter subjectChangedByOccupantJIDParam = daHelper.GetInputParameter("@pSubjectChangedByOccupantJID",
															   DbType.String, subjectChangedByOccupantJID);
			IDataParameter roomNameParam = daHelper.GetInputParameter("@pRoomName", DbType.String,
															   roomName);
			IDataParameter roomDescriptionParam = daHelper.GetInputParameter("@pRoomDescription", DbType.String,
															   roomDescription);
			IDataParameter lockedParam = daHelper.GetInputParameter("@pLocked", DbType.Boolean,
															   locked);
			IDataParameter moderatedParam = daHelper.GetInputParameter("@pModerated", DbType.Boolean,
																moderated);
			IDataParameter anonymousParam = daHelper.GetInputParameter("@pAnonymous", DbType.Boolean,
																anonymous);
			IDataParameter semiAnonymousParam = daHelper.GetInputParameter("@pSemiAnonymous", DbType.Boolean,
																semiAnonymous);
			IDataParameter publicParam = daHelper.GetInputParameter("@pPublic", DbType.Boolean,
																publicRoom);
			IDataParameter persistentParam = daHelper.GetInputParameter("@pPersistent", DbType.Boolean,
																persistent);
			IDataParameter membersOnlyParam = daHelper.GetInputParameter("@pMembersOnly", DbType.Boolean,
																membersOnly);
			IDataParameter passwordProtectedParam = daHelper.GetInputParameter("@pPasswordProtected", DbType.Boolean,
																passwordProtected);
			// Same rule as in CreateRoom: String.Empty becomes DBNull, and a null roomPassword
			// throws when Equals is called on it.
			IDataParameter roomPasswordParam =
				daHelper.GetInputParameter("@pRoomPassword", DbType.String,
										   (roomPassword.Equals(String.Empty) ? DBNull.Value : (object)roomPassword));
			IDataParameter maxMessageHistorySizeParam = daHelper.GetInputParameter("@pMaxMessageHistorySize", DbType.Int32,
																maxMessageHistorySize);
			IDataParameter allowInvitesParam = daHelper.GetInputParameter("@pAllowInvites", DbType.Boolean,
																allowInvites);
			IDataParameter allowChangeSubjectParam = daHelper.GetInputParameter("@pAllowChangeSubject", DbType.Boolean,
																allowChangeSubject);
			IDataParameter maxUsersParam = daHelper.GetInputParameter("@pMaxUsers", DbType.Int32,
																maxUsers);
			IDataParameter broadcastRolesParam = daHelper.GetInputParameter("@pBroadcastRoles", DbType.String,
																broadcastRoles);
			IDataParameter continuedParam = daHelper.GetInputParameter("@pContinued", DbType.Boolean,
																continued);
			IDataParameter allowRegistrationParam = daHelper.GetInputParameter("@pAllowRegistration", DbType.Boolean,
																allowRegistration);
			IDataParameter requireRegistrationApprovalParam = daHelper.GetInputParameter("@pRequireRegistrationApproval", DbType.Boolean,
																requireRegistrationApproval);
			int rows = daHelper.ExecuteNonQuery(
				GetStoredProcName("UpdateRoom"),
				retValueParam, roomIDParam, roomJIDParam, serviceJIDParam, roomLanguageParam,
				roomSubjectParam, subjectChangedByOccupantJIDParam, roomNameParam, roomDescriptionParam, lockedParam,
				moderatedParam, anonymousParam, semiAnonymousParam, publicParam, persistentParam,
				membersOnlyParam, passwordProtectedParam, roomPasswordParam, maxMessageHistorySizeParam, allowInvitesParam,
				allowChangeSubjectParam, maxUsersParam, broadcastRolesParam, continuedParam, allowRegistrationParam, requireRegistrationApprovalParam);

			// Zero rows, for example an unknown roomID, throws instead of returning 0.
			if (0 == rows)
			{
				throw new StoredProcedureArgumentException("UpdateRoom");
			}

			return rows;

		}

		/// <summary>
		/// Update a MUC Room by RoomJID
		/// </summary>
		/// <param name="roomJID">MUC Room JID</param>
		/// <param name="serviceJID">MUC Service JID</param>
		/// <param name="roomLanguage">Language code of MUC Room</param>
		/// <param name="roomSubject">Subject of MUC Room</param>
		/// <param name="subjectChangedByOccupantJID">JID of the Occupant who set the Subject</param>
		/// <param name="roomName">Name of MUC Room</param>
		/// <param name="roomDescription">Description of MUC Room</param>
		/// <param name="locked">True if the Room is locked</param>
		/// <param name="moderated">True if the Room is moderated</param>
		/// <param name="anonymous">True if the Room is anonymous</param>
		/// <param name="semiAnonymous">True if the Room is semi-anonymous</param>
		/// <param name="publicRoom">True if the Room is public</param>
		/// <param name="persistent">True if the Room is persistent</param>
		/// <param name="membersOnly">True if the Room is members-only</param>
		/// <param name="passwordProtected">True if the Room is password-protected</param>
		/// <param name="roomPassword">Password of this Room</param>
		/// <param name="maxMessageHistorySize">Maximum message history size for the Room</param>
		/// <param name="allowInvites">True if the Room allows invites</param>
		/// <param name="allowChangeSubject">True if the Room allows occupants to change subject</param>
		/// <param name="maxUsers">Maximum number of allowable Room Occupants</param>
		/// <param name="broadcastRoles">String of Presense Roles to broadcast</param>
		/// <param name="continued">True if the Room is continued</param>
		/// <param name="allowRegistration">True if the Room allows registration</param>
		/// <param name="requireRegistrationApproval">True if the Room requires registration approval</param>
		/// <returns>Row count for Update</returns>
		public static int UpdateRoomByRoomJID(    string roomJID,
												  string serviceJID,
												  string roomLanguage,
												  string roomSubject,
												  string subjectChangedByOccupantJID,
												  string roomName,
												  string roomDescription,
												  bool locked,
												  bool moderated,
												  bool anonymous,
												  bool semiAnonymous,
												  bool publicRoom,
												  bool persistent,
												  bool membersOnly,
												  bool passwordProtected,
												  string roomPassword,
												  int maxMessageHistorySize,
												  bool allowInvites,
												  bool allowChangeSubject,
												  int maxUsers,
												  string broadcastRoles,
												  bool continued,
												  bool allowRegistration,
												  bool requireRegistrationApproval )
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Updating Database MUC Room: {0}", roomJID));


			// These limits match those in CreateRoom and UpdateRoom.
			DataAccessHelper.ValidateParameterSize("roomJID", roomJID, 200);
			DataAccessHelper.ValidateParameterSize("serviceJID", serviceJID, 200);
			DataAccessHelper.ValidateParameterSize("roomLanguage", roomLanguage, 10);
			DataAccessHelper.ValidateParameterSize("roomSubject", roomSubject, 100);
			DataAccessHelper.ValidateParameterSize("subjectChangedByOccupantJID", subjectChangedByOccupantJID, 200);
			DataAccessHelper.ValidateParameterSize("roomName", roomName, 100);
			DataAccessHelper.ValidateParameterSize("roomDescription", roomDescription, 1000);
			DataAccessHelper.ValidateParameterSize("roomPassword", roomPassword, 20);
			DataAccessHelper.ValidateParameterSize("broadcastRoles", broadcastRoles, 30);


			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			// The room is identified by roomJID and no ID is sent, so the parameter list is one
			// shorter than in UpdateRoom.
			IDataParameter roomJIDParam = daHelper.GetInputParameter("@pRoomJID", DbType.String,
															   roomJID);
			IDataParameter serviceJIDParam = daHelper.GetInputParameter("@pServiceJID",
															   DbType.String, serviceJID);
			IDataParameter roomLanguageParam = daHelper.GetInputParameter("@pRoomLanguage", DbType.String,
															   roomLanguage);
			IDataParameter roomSubjectParam = daHelper.GetInputParameter("@pRoomSubject", DbType.String,
															   roomSubject);
			IDataParameter subjectChangedByOccupantJIDParam = daHelper.GetInputParameter("@pSubjectChangedByOccupantJID",
															   DbType.String, subjectChangedByOccupantJID);
			IDataParameter roomNameParam = daHelper.GetInputParameter("@pRoomName", DbType.String,
															   roomName);
			IDataParameter roomDescriptionParam = daHelper.GetInputParameter("@pRoomDescription", DbType.String,
															   roomDescription);
			IDataParameter lockedParam = daHelper.GetInputParameter("@pLocked", DbType.Boolean,
															   locked);
			IDataParameter moderatedParam = daHelper.GetInputParameter("@pModerated", DbType.Boolean,
															   moderated);
			IDataParameter anonymousParam = daHelper.GetInputParameter("@pAnonymous", DbType.Boolean,
																anonymous);
			IDataParameter semiAnonymousParam = daHelper.GetInputParameter("@pSemiAnonymous", DbType.Boolean,
																semiAnonymous);
			IDataParameter publicParam = daHelper.GetInputParameter("@pPublic", DbType.Boolean,
																publicRoom);
			IDataParameter persistentParam = daHelper.GetInputParameter("@pPersistent", DbType.Boolean,
																persistent);
			IDataParameter membersOnlyParam = daHelper.GetInputParameter("@pMembersOnly", DbType.Boolean,
																membersOnly);
			IDataParameter passwordProtectedParam = daHelper.GetInputParameter("@pPasswordProtected", DbType.Boolean,
																passwordProtected);
			// Same rule: String.Empty becomes DBNull, and a null roomPassword throws when Equals
			// is called on it.
			IDataParameter roomPasswordParam =
				daHelper.GetInputParameter("@pRoomPassword", DbType.String,
										   (roomPassword.Equals(String.Empty) ? DBNull.Value : (object)roomPassword));
			IDataParameter maxMessageHistorySizeParam = daHelper.GetInputParameter("@pMaxMessageHistorySize", DbType.Int32,
																maxMessageHistorySize);
			IDataParameter allowInvitesParam = daHelper.GetInputParameter("@pAllowInvites", DbType.Boolean,
																allowInvites);
			IDataParameter allowChangeSubjectParam = daHelper.GetInputParameter("@pAllowChangeSubject", DbType.Boolean,
																allowChangeSubject);
			IDataParameter maxUsersParam = daHelper.GetInputParameter("@pMaxUsers", DbType.Int32,
																maxUsers);
			IDataParameter broadcastRolesParam = daHelper.GetInputParameter("@pBroadcastRoles", DbType.String,
																broadcastRoles);
			IDataParameter continuedParam = daHelper.GetInputParameter("@pContinued", DbType.Boolean,
																continued);
			IDataParameter allowRegistrationParam = daHelper.GetInputParameter("@pAllowRegistration", DbType.Boolean,
																allowRegistration);
			IDataParameter requireRegistrationApprovalParam = daHelper.GetInputParameter("@pRequireRegistrationApproval", DbType.Boolean,
																requireRegistrationApproval);
			int rows = daHelper.ExecuteNonQuery(
				GetStoredProcName("UpdateRoomByRoomJID"),
				retValueParam, roomJIDParam, serviceJIDParam, roomLanguageParam, roomSubjectParam,
				subjectChangedByOccupantJIDParam, roomNameParam, roomDescriptionParam, lockedParam, moderatedParam,
				anonymousParam, semiAnonymousParam, publicParam, persistentParam, membersOnlyParam,
				passwordProtectedParam, roomPasswordParam, maxMessageHistorySizeParam, allowInvitesParam, allowChangeSubjectParam,
				maxUsersParam, broadcastRolesParam, continuedParam, allowRegistrationParam, requireRegistrationApprovalParam);

			// Zero rows, for example an unknown roomJID, throws instead of returning 0.
			if (0 == rows)
			{
				throw new StoredProcedureArgumentException("UpdateRoomByRoomJID");
			}

			return rows;

		}

		/// <summary>
		/// Delete a specific MUC Room
		/// </summary>
		/// <param name="roomID">MUC Room ID</param>
		/// <returns>Row count for Delete</returns>
		public static int DeleteRoom( int roomID )
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Deleting Database MUC Room: {0}", roomID));

			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			IDataParameter roomIDParam = daHelper.GetInputParameter("@pRoomID", DbType.Int32,
															   roomID);
			int rows = daHelper.ExecuteNonQuery(
				GetStoredProcName("DeleteRoom"),
				retValueParam, roomIDParam);

			// Deleting a roomID that matches nothing throws rather than returning 0. A repeated
			// delete of the same ID therefore raises on the second call.
			if (0 == rows)
			{
				throw new StoredProcedureArgumentException("DeleteRoom");
			}

			return rows;
		}

		/// <summary>
		/// Delete a specific MUC Room
		/// </summary>
		/// <param name="roomJID">MUC Room JID</param>
		/// <returns>Row count for Delete</returns>
		public static int DestroyRoomByRoomJID( string roomJID )
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Destroying Database MUC Room: {0}", roomJID));

			DataAccessHelper.ValidateParameterSize("roomJID", roomJID, 200);

			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			IDataParameter roomJIDParam = daHelper.GetInputParameter("@pRoomJID", DbType.String,
															   roomJID);
			int rows = daHelper.ExecuteNonQuery(
				GetStoredProcName("DestroyRoomByRoomJID"),
				retValueParam, roomJIDParam);

			// Destroying an unknown or already destroyed JID throws rather than returning 0.
			if (0 == rows)
			{
				throw new StoredProcedureArgumentException("DestroyRoomByRoomJID");
			}

			return rows;
		}

		/// <summary>
		/// Destroy All Non-Persistent Rooms
		/// </summary>
		/// <returns>Row count for Delete</returns>
		public static int DestroyNonPersistentRooms()
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Destroying Database MUC Non Persistent Rooms"));

			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			// There is no zero-row check here. When no non-persistent rooms exist, 0 is returned
			// normally, unlike the single-room deletes above.
			return daHelper.ExecuteNonQuery(
				GetStoredProcName("DestroyNonPersistentRooms"),
				retValueParam);

		}


		/// <summary>
		/// Read a specific MUC Room data
		/// </summary>
		/// <param name="roomID">MUC Room ID</param>
		/// <returns>IDataReader of Room Data</returns>
		public static IDataReader ReadRoomByID( int roomID )
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Reading Database MUC Room by ID: {0}", roomID));

			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			IDataParameter roomIDParam = daHelper.GetInputParameter("@pRoomID", DbType.Int32,
															   roomID);
			// The result set is requested through an output cursor parameter. How that cursor is
			// bound depends on the database helper. The reader is returned open, and the caller
			// owns it and must close it.
			IDataParameter datasetCursorParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			return daHelper.ExecuteReader(
				GetStoredProcName("ReadRoomByID"),
				retValueParam, roomIDParam, datasetCursorParam);
		}

		/// <summary>
		/// Read a specific MUC Room data
		/// </summary>
		/// <param name="roomJID">MUC Room JID</param>
		/// <returns>IDataReader of Room Data</returns>
		public static IDataReader ReadRoomByRoomJID( string roomJID )
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Reading Database MUC Room by Room JID: {0}", roomJID));


			DataAccessHelper.ValidateParameterSize("roomJID", roomJID, 200);


			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			IDataParameter roomJIDParam = daHelper.GetInputParameter("@pRoomJID", DbType.String,
															   roomJID);
			// One cursor parameter for the single room result set. The returned reader stays open
			// and is closed by the caller.
			IDataParameter datasetCursorParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			return daHelper.ExecuteReader(
				GetStoredProcName("ReadRoomByRoomJID"),
				retValueParam, roomJIDParam, datasetCursorParam);
		}

		/// <summary>
		/// Read a specific MUC Room data with MUC Occupants
		/// </summary>
		/// <param name="roomJID">MUC Room JID</param>
		/// <returns>IDataReader of Room Data with Occupants</returns>
		public static IDataReader ReadRoomByRoomJIDWithOccupants( string roomJID )
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Reading Database MUC Room with Occupants by Room JID: {0}", roomJID));


			DataAccessHelper.ValidateParameterSize("roomJID", roomJID, 200);


			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			IDataParameter roomJIDParam = daHelper.GetInputParameter("@pRoomJID", DbType.String,
															   roomJID);
			// Two cursors: the room comes first, then its occupants. The caller advances the
			// reader to the next result to reach the occupants.
			IDataParameter datasetCursorParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			IDataParameter datasetCursor2Param = daHelper.GetOutputParameterForDataset("@pDatasetCursor2");

			return daHelper.ExecuteReader(
				GetStoredProcName("ReadRoomByRoomJIDWithOccupants"),
				retValueParam, roomJIDParam, datasetCursorParam, datasetCursor2Param);
		}

		/// <summary>
		/// Read a specific MUC Room data with MUC Occupants &amp; MUC Affiliates
		/// </summary>
		/// <param name="roomJID">MUC Room JID</param>
		/// <returns>IDataReader of Room Data with Occupants &amp; Affiliates</returns>
		public static IDataReader ReadRoomByRoomJIDWithOccupantsAndAffiliates( string roomJID )
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Reading Database MUC Room with Occupants & Affiliates by Room JID: {0}", roomJID));


			DataAccessHelper.ValidateParameterSize("roomJID", roomJID, 200);


			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			IDataParameter roomJIDParam = daHelper.GetInputParameter("@pRoomJID", DbType.String,
															   roomJID);
			// Three cursors, named in the order room, occupants, affiliates. The caller reads the
			// result sets in that order.
			IDataParameter datasetCursorParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			IDataParameter datasetCursor2Param = daHelper.GetOutputParameterForDataset("@pDatasetCursor2");
			IDataParameter datasetCursor3Param = daHelper.GetOutputParameterForDataset("@pDatasetCursor3");

			return daHelper.ExecuteReader(
				GetStoredProcName("ReadRoomByRoomJIDWithOccupantsAndAffiliates"),
				retValueParam, roomJIDParam, datasetCursorParam, datasetCursor2Param, datasetCursor3Param);
		}

		/// <summary>
		/// Read a specific MUC Room data with MUC Affiliates
		/// </summary>
		/// <param name="roomJID">MUC Room JID</param>
		/// <returns>IDataReader of Room Data with Affiliates</returns>
		public static IDataReader ReadRoomByRoomJIDWithAffiliates( string roomJID )
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Reading Database MUC Room with Affiliates by Room JID: {0}", roomJID));


			DataAccessHelper.ValidateParameterSize("roomJID", roomJID, 200);


			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			IDataParameter roomJIDParam = daHelper.GetInputParameter("@pRoomJID", DbType.String,
															   roomJID);
			// Two cursors: the room, then its affiliates. The second result set holds affiliates
			// here, not occupants as in ReadRoomByRoomJIDWithOccupants.
			IDataParameter datasetCursorParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			IDataParameter datasetCursor2Param = daHelper.GetOutputParameterForDataset("@pDatasetCursor2");

			return daHelper.ExecuteReader(
				GetStoredProcName("ReadRoomByRoomJIDWithAffiliates"),
				retValueParam, roomJIDParam, datasetCursorParam, datasetCursor2Param);
		}

		/// <summary>
		/// Read all MUC Rooms by Service JID
		/// </summary>
		/// <param name="serviceJID">MUC Room Service JID</param>
		/// <returns>IDataReader of Room Data for All Rooms</returns>
		public static IDataReader ReadRoomsByServiceJID(
			string serviceJID )
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Reading All Database MUC Rooms by Service JID: {0}", serviceJID));


			DataAccessHelper.ValidateParameterSize("serviceJID", serviceJID, 200);


			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			IDataParameter serviceJIDParam = daHelper.GetInputParameter("@pServiceJID", DbType.String,
															   serviceJID);
			// One cursor returning every room for the service. The reader is left open for the
			// caller to close.
			IDataParameter datasetCursorParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			return daHelper.ExecuteReader(
				GetStoredProcName("ReadRoomsByServiceJID"),
				retValueParam, serviceJIDParam, datasetCursorParam);
		}

		/// <summary>
		/// Read all public MUC Rooms by Service JID
		/// </summary>
		/// <param name="serviceJID">MUC Room Service JID</param>
		/// <returns>IDataReader of Room Data for All Public Rooms</returns>
		public static IDataReader ReadPublicRoomsByServiceJID(
			string serviceJID )
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Reading All Database MUC Public Rooms by Service JID: {0}", serviceJID));


			DataAccessHelper.ValidateParameterSize("serviceJID", serviceJID, 200);


			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			IDataParameter serviceJIDParam = daHelper.GetInputParameter("@pServiceJID", DbType.String,
															   serviceJID);
			// One cursor returning the public rooms for the service. The reader is left open for
			// the caller to close.
			IDataParameter datasetCursorParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			return daHelper.ExecuteReader(
				GetStoredProcName("ReadPublicRoomsByServiceJID"),
				retValueParam, serviceJIDParam, datasetCursorParam);
		}

		/// <summary>
		/// Read all MUC Rooms
		/// </summary>
		/// <returns>IDataReader of Room Data for All Rooms</returns>
		public static IDataReader ReadAllRooms()
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Reading All Database MUC Rooms"));


			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			// No input parameters, so the only output is the cursor holding all rooms. The reader
			// is left open for the caller to close.
			IDataParameter datasetCursorParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			return daHelper.ExecuteReader(
				GetStoredProcName("ReadAllRooms"),
				retValueParam, datasetCursorParam);
		}

		/// <summary>
		/// Cleanup Rooms at Start
		/// </summary>
		/// <returns>Row count for Delete</returns>
		public static int CleanUpRoomsAtStart()
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Rooms, _myType,
									string.Format("Destroying Database MUC Non Persistent Rooms & MUC Occupants"));

			IDataParameter retValueParam = daHelper.GetReturnValueParameter();
			// As with DestroyNonPersistentRooms, no rows to clean up yields 0, not an exception.
			// Call this when nothing can have been left behind and it still succeeds.
			return daHelper.ExecuteNonQuery(
				GetStoredProcName("CleanUpRoomsAtStart"),
				retValueParam);

		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Maps a method name to the stored procedure for the configured database. SQL Server,
		/// PostgreSQL and MySQL share one set of names. Oracle uses its own package-qualified
		/// names. Any other data source throws InvalidDataSourceException. A method name that is
		/// not listed returns String.Empty instead of throwing, so a new public method needs a case
		/// in both inner switches.
		/// </summary>
		static private string GetStoredProcName(string methodName)
		{
			DataSourcesEnum dataSource = daHelperType;
			string procNamePrefix = String.Empty;

			// Sql Server requires 'dbo.' prefix
			switch(dataSource)
			{
				// Only SQL Server gets the "dbo." prefix. PostgreSQL and MySQL get an empty
				// prefix, so the shared names below resolve unqualified for them. The Oracle
				// branch ignores the prefix entirely.
				case DataSourcesEnum.MSSQLServer:
					procNamePrefix = "dbo.";
	break;
				default:
					procNamePrefix = String.Empty;
	break;
			}


			// MultiUserChat SP

			// Sql Server, PostgreSQL, and MySQL will use the same Stored Procedures and Prefix
			switch (dataSource)
			{
				// These three share one case list, so renaming a procedure here affects all three
				// databases at once.
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
				case DataSourcesEnum.MySQL:
					switch(methodName)
					{
					// MUC Room
					case "CreateRoom":
	return procNamePrefix + "PRC_MUC_InsertRoom";
					case "UpdateRoom":
	return procNamePrefix + "PRC_MUC_UpdateRoom";
					case "UpdateRoomByRoomJID":
	return procNamePrefix + "PRC_MUC_UpdateRoomByRoomJID";
					case "DeleteRoom":
	return procNamePrefix + "PRC_MUC_DeleteRoom";
					case "DestroyRoomByRoomJID":
	return procNamePrefix + "PRC_MUC_DestroyRoomByRoomJID";
					case "DestroyNonPersistentRooms":
	return procNamePrefix + "PRC_MUC_DestroyNonPersistentRooms";
					case "ReadRoomByID":
	return procNamePrefix + "PRC_MUC_ReadRoomByID";
					case "ReadRoomByRoomJID":
	return procNamePrefix + "PRC_MUC_ReadRoomByRoomJID";
					case "ReadRoomByRoomJIDWithOccupants":
	return procNamePrefix + "PRC_MUC_ReadRoomByRoomJIDWithOccupants";
					case "ReadRoomByRoomJIDWithOccupantsAndAffiliates":
	return procNamePrefix + "PRC_MUC_ReadRoomByRoomJIDWithOccupantsAndAffiliates";
					case "ReadRoomByRoomJIDWithAffiliates":
	return procNamePrefix + "PRC_MUC_ReadRoomByRoomJIDWithAffiliates";
					case "ReadRoomsByServiceJID":
	return procNamePrefix + "PRC_MUC_ReadRoomsByServiceJID";
					case "ReadPublicRoomsByServiceJID":
	return procNamePrefix + "PRC_MUC_ReadPublicRoomsByServiceJID";
					case "ReadAllRooms":
	// The procedure name differs from the method name here ("ReadRooms", not "ReadAllRooms").
	// Searching by method name will not find it.
	return procNamePrefix + "PRC_MUC_ReadRooms";
					case "CleanUpRoomsAtStart":
	return procNamePrefix + "PRC_MUC_CleanUpRoomsAtStart";
					default:
	return string.Empty;
					}
				// Oracle names do not follow the pattern of the other databases. They are
				// shortened and qualified by a package name, and no prefix is added. An Oracle
				// entry cannot be built from the SQL Server one, so each must be written out.
				case DataSourcesEnum.Oracle:
					switch(methodName)
					{
					// MUC Room
					case "CreateRoom":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_InsRoom";
					case "UpdateRoom":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_UpdRoom";
					case "UpdateRoomByRoomJID":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_UpdRoomByJID";
					case "DeleteRoom":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_DelRoom";
					case "DestroyRoomByRoomJID":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_DestroyRoomByJID";
					case "DestroyNonPersistentRooms":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_DestroyNonPersistRooms";
					case "ReadRoomByID":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_ReadRoomByID";
					case "ReadRoomByRoomJID":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_ReadRoomByJID";
					case "ReadRoomByRoomJIDWithOccupants":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_ReadRoomByJIDWithOcc";
					case "ReadRoomByRoomJIDWithOccupantsAndAffiliates":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_ReadRoomByJIDWithAAndO";
					case "ReadRoomByRoomJIDWithAffiliates":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_ReadRoomByJIDWithAff";
					case "ReadRoomsByServiceJID":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_ReadRoomsByServiceJID";
					case "ReadPublicRoomsByServiceJID":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_ReadPubRoomsByServJID";
					case "ReadAllRooms":
	return "PKG_MUC_ROOM_PROCS.PRC_MUC_ReadAllRooms";
					case "CleanUpRoomsAtStart":
	// This is the only procedure in the maintenance package rather than the room package. Keep
	// this if the packages are reorganised.
	return "PKG_MUC_MAINTENANCE_PROCS.PRC_MUC_CleanUpRoomsAtStart";
					default:
	return string.Empty;
					}
				default:
	// Any DataSourcesEnum value not handled above ends up here, including values added to the enum
	// later. Every room call made under such a configuration fails at this point.
	throw new InvalidDataSourceException(methodName);
			}
		}

		#endregion
	}
}
