#region Using

using System;
using System.Data;

using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
	/// <summary>
	/// The ManagedGroups class provides all the functionality for performing database operations
	/// on the ManagedGroups, ManagedGroupMembers and ManagedGroupOwners tables, along with the linked key tables.
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class ManagedGroups : DataAccessLibraryBase
	{
		public enum ManagedRosterMemberType
		{
			InternalUser = Constants.ManagedGroupMemberType_InternalUser,
			ExternalUser = Constants.ManagedGroupMemberType_ExternalUser,
			ManagedGroup = Constants.ManagedGroupMemberType_ManagedGroup,
			DrareTroRole = Constants.ManagedGroupMemberType_XMPPRole,
			BuiltInGroup = Constants.ManagedGroupMemberType_ActiveDirectoryRole,
			LDAPGroup = Constants.ManagedGroupMemberType_LDAPRole
		}


		#region Constants

		/// <summary>
		/// Every trace entry in this class uses this one category.
		/// </summary>
		private const string TRACE_CATEGORY_ManagedGroups = "Managed Groups";

		#endregion

		#region Fields

		/// <summary>
		/// This type is passed with every trace call so that entries are attributed to this class.
		/// </summary>
		private static Type _myType = typeof(ManagedGroups);

		#endregion

		#region Methods

		#region Managed Group Database Methods

		/// <summary>
		/// Creates a new Managed Group in the database.
		/// </summary>
		/// <param name="managedGroupJID">Managed Group JID of the Managed Group.</param>
		/// <param name="displayName">Display Name of the Managed Group.</param>
		/// <param name="domainName">Domain Name of the Managed Group.</param>
		/// <param name="description">Description of the Managed Group.</param>
		/// <param name="broadcastEnabled">Denotes whether broadcast messages sent to this group are enabled.</param>
		/// <param name="broadcastOffline">Denotes whether the server should broadcast messages to offline users.</param>
		/// <param name="prioritizedGroup">Denotes if this group should be prioritized</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int CreateManagedGroup(string managedGroupJID, string displayName, string domainName, string description, bool broadcastEnabled, bool broadcastOffline, bool prioritizedGroup)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Creating new Database Managed Group: {0}", managedGroupJID));
			}
			// Length limits are checked before any parameter is built, so a value that is too long
			// throws StringArgumentTooLongException without reaching the database. The limits are
			// 200 for a JID, 100 for display and domain names, and 500 for a description.
			DataAccessHelper.ValidateParameterSize("managedGroupJID", managedGroupJID, 200);
			DataAccessHelper.ValidateParameterSize("displayName", displayName, 100);
			DataAccessHelper.ValidateParameterSize("domainName", domainName, 100);
			DataAccessHelper.ValidateParameterSize("description", description, 500);
			// The parameter array passed below begins with this return-value parameter in every
			// method of this class.
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupJIDParam = daHelper.GetInputParameter("@pManagedGroupJID", DbType.String, managedGroupJID);
			IDataParameter displayNameParam = daHelper.GetInputParameter("@pDisplayName", DbType.String, displayName);
			IDataParameter domainNameParam = daHelper.GetInputParameter("@pDomainName", DbType.String, domainName);
			IDataParameter descriptionParam = daHelper.GetInputParameter("@pDescription", DbType.String, description);
			IDataParameter broadcastEnabledParam = daHelper.GetInputParameter("@pBroadcastEnabled", DbType.Boolean, broadcastEnabled);
			IDataParameter broadcastOfflineParam = daHelper.GetInputParameter("@pBroadcastOffline", DbType.Boolean, broadcastOffline);
			IDataParameter prioritizedGroupParam = daHelper.GetInputParameter("@pPrioritizedGroup", DbType.Boolean, prioritizedGroup);
			// The new group's ID is returned through this output parameter, but this method does
			// not read it back. Only the affected-row count is returned.
			IDataParameter managedGroupIDParam = daHelper.GetOutputParameter("@pManagedGroupID", DbType.Int32);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("CreateManagedGroup"),
					new IDataParameter[] {returnValue, managedGroupJIDParam, displayNameParam, domainNameParam, descriptionParam, broadcastEnabledParam, broadcastOfflineParam, prioritizedGroupParam, managedGroupIDParam}
					);
			
			// A count of zero means the procedure changed nothing. That is reported as an argument
			// error instead of returning 0 to the caller.
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("CreateManagedGroup");
			}

			return retVal;
		}

		/// <summary>
		/// Creates a new Managed Group with a default Member and Owner.
		/// </summary>
		/// <param name="managedGroupJID">Managed Group JID of the Managed Group.</param>
		/// <param name="displayName">Display Name of the Managed Group Member.</param>
		/// <param name="domainName">Domain Name of the Managed Group.</param>
		/// <param name="description">Description of the Managed Group.</param>
		/// <param name="broadcastEnabled">Denotes whether broadcast messages sent to this group are enabled.</param>
		/// <param name="broadcastOffline">Denotes whether the server should broadcast messages to offline users.</param>
		/// <param name="prioritizedGroup">Denotes if this group should be prioritized</param>
		/// <param name="containedRoleName">Contained Role Name for the Member and Owner.</param>
		/// <param name="managedGroupMemberTypeID">The Type of Member to add.</param>
		/// <param name="managedGroupOwnerTypeID">The Type of Owner to add.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int CreateManagedGroupRoleMemberOwner(string managedGroupJID, string displayName, string domainName, string description, bool broadcastEnabled, bool broadcastOffline, bool prioritizedGroup, string containedRoleName, int managedGroupMemberTypeID, int managedGroupOwnerTypeID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Creating new Database Managed Group (with Member and Owner): {0}", managedGroupJID));
			}
			DataAccessHelper.ValidateParameterSize("managedGroupJID", managedGroupJID, 200);
			DataAccessHelper.ValidateParameterSize("displayName", displayName, 100);
			DataAccessHelper.ValidateParameterSize("domainName", domainName, 100);
			DataAccessHelper.ValidateParameterSize("description", description, 500);
			// The role name is capped at 100, matching the other role-name checks in this class.
			DataAccessHelper.ValidateParameterSize("containedRoleName", containedRoleName, 100);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupJIDParam = daHelper.GetInputParameter("@pManagedGroupJID", DbType.String, managedGroupJID);
			IDataParameter displayNameParam = daHelper.GetInputParameter("@pDisplayName", DbType.String, displayName);
			IDataParameter domainNameParam = daHelper.GetInputParameter("@pDomainName", DbType.String, domainName);
			IDataParameter descriptionParam = daHelper.GetInputParameter("@pDescription", DbType.String, description);
			IDataParameter broadcastEnabledParam = daHelper.GetInputParameter("@pBroadcastEnabled", DbType.Boolean, broadcastEnabled);
			IDataParameter broadcastOfflineParam = daHelper.GetInputParameter("@pBroadcastOffline", DbType.Boolean, broadcastOffline);
			IDataParameter prioritizedGroupParam = daHelper.GetInputParameter("@pPrioritizedGroup", DbType.Boolean, prioritizedGroup);
			IDataParameter containedRoleNameParam = daHelper.GetInputParameter("@pContainedRoleName", DbType.String, containedRoleName);
			IDataParameter managedGroupMemberTypeIDParam = daHelper.GetInputParameter("@pManagedGroupMemberTypeID", DbType.Int32, managedGroupMemberTypeID);
			IDataParameter managedGroupOwnerTypeIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerTypeID", DbType.Int32, managedGroupOwnerTypeID);
			IDataParameter managedGroupIDParam = daHelper.GetOutputParameter("@pManagedGroupID", DbType.Int32);

			// Creates the group together with a default member and owner in one procedure call.
			// The member and owner type IDs are passed straight through without checks.
			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("CreateManagedGroupRoleMemberOwner"),
					new IDataParameter[] {returnValue, managedGroupJIDParam, displayNameParam, domainNameParam, descriptionParam, broadcastEnabledParam, broadcastOfflineParam, prioritizedGroupParam, containedRoleNameParam, managedGroupMemberTypeIDParam, managedGroupOwnerTypeIDParam, managedGroupIDParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("CreateManagedGroupRoleMemberOwner");
			}

			return retVal;
		}

		/// <summary>
		/// Updates the Managed Group identified by ID with the provided information.
		/// </summary>
		/// <param name="managedGroupID">Managed Group ID of the Managed Group.</param>
		/// <param name="displayName">Display Name of the Managed Group.</param>
		/// <param name="domainName">Domain Name of the Managed Group.</param>
		/// <param name="description">Description of the Managed Group.</param>
		/// <param name="broadcastEnabled">Denotes whether broadcast messages sent to this group are enabled.</param>
		/// <param name="broadcastOffline">Denotes whether the server should broadcast messages to offline users.</param>
		/// <param name="prioritizedGroup">Denotes if this group should be prioritized</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int UpdateManagedGroupByID(int managedGroupID, string displayName, string domainName, string description, bool broadcastEnabled, bool broadcastOffline, bool prioritizedGroup)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Updating Database Managed Group by ID: {0}", managedGroupID));
			}
			DataAccessHelper.ValidateParameterSize("displayName", displayName, 100);
			DataAccessHelper.ValidateParameterSize("domainName", domainName, 100);
			DataAccessHelper.ValidateParameterSize("description", description, 500);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupIDParam = daHelper.GetInputParameter("@pManagedGroupID", DbType.Int32, managedGroupID);
			IDataParameter displayNameParam = daHelper.GetInputParameter("@pDisplayName", DbType.String, displayName);
			IDataParameter domainNameParam = daHelper.GetInputParameter("@pDomainName", DbType.String, domainName);
			IDataParameter descriptionParam = daHelper.GetInputParameter("@pDescription", DbType.String, description);
			IDataParameter broadcastEnabledParam = daHelper.GetInputParameter("@pBroadcastEnabled", DbType.Boolean, broadcastEnabled);
			IDataParameter broadcastOfflineParam = daHelper.GetInputParameter("@pBroadcastOffline", DbType.Boolean, broadcastOffline);
			IDataParameter prioritizedGroupParam = daHelper.GetInputParameter("@pPrioritizedGroup", DbType.Boolean, prioritizedGroup);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("UpdateManagedGroupByID"),
					new IDataParameter[] {returnValue, managedGroupIDParam, displayNameParam, domainNameParam, descriptionParam, broadcastEnabledParam, broadcastOfflineParam, prioritizedGroupParam}
					);
			
			// Zero rows updated, for example because no group has this ID, throws rather than
			// returning 0.
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateManagedGroupByID");
			}

			return retVal;
		}

		/// <summary>
		/// Updates the Managed Group identified by JID with the provided information.
		/// </summary>
		/// <param name="managedGroupJID">Managed Group JID of the Managed Group.</param>
		/// <param name="displayName">Display Name of the Managed Group.</param>
		/// <param name="domainName">Domain Name of the Managed Group.</param>
		/// <param name="description">Description of the Managed Group.</param>
		/// <param name="broadcastEnabled">Denotes whether broadcast messages sent to this group are enabled.</param>
		/// <param name="broadcastOffline">Denotes whether the server should broadcast messages to offline users.</param>
		/// <param name="prioritizedGroup">Denotes if this group should be prioritized</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int UpdateManagedGroupByManagedGroupJID(string managedGroupJID, string displayName, string domainName, string description, bool broadcastEnabled, bool broadcastOffline, bool prioritizedGroup)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Updating Database Managed Group by JID: {0}", managedGroupJID));
			}
			DataAccessHelper.ValidateParameterSize("managedGroupJID", managedGroupJID, 200);
			DataAccessHelper.ValidateParameterSize("displayName", displayName, 100);
			DataAccessHelper.ValidateParameterSize("domainName", domainName, 100);
			DataAccessHelper.ValidateParameterSize("description", description, 500);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupJIDParam = daHelper.GetInputParameter("@pManagedGroupJID", DbType.String, managedGroupJID);
			IDataParameter displayNameParam = daHelper.GetInputParameter("@pDisplayName", DbType.String, displayName);
			IDataParameter domainNameParam = daHelper.GetInputParameter("@pDomainName", DbType.String, domainName);
			IDataParameter descriptionParam = daHelper.GetInputParameter("@pDescription", DbType.String, description);
			IDataParameter broadcastEnabledParam = daHelper.GetInputParameter("@pBroadcastEnabled", DbType.Boolean, broadcastEnabled);
			IDataParameter broadcastOfflineParam = daHelper.GetInputParameter("@pBroadcastOffline", DbType.Boolean, broadcastOffline);
			IDataParameter prioritizedGroupParam = daHelper.GetInputParameter("@pPrioritizedGroup", DbType.Boolean, prioritizedGroup);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("UpdateManagedGroupByManagedGroupJID"),
					new IDataParameter[] {returnValue, managedGroupJIDParam, displayNameParam, domainNameParam, descriptionParam, broadcastEnabledParam, broadcastOfflineParam, prioritizedGroupParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateManagedGroupByManagedGroupJID");
			}

			return retVal;
		}

		/// <summary>
		/// Deletes the Managed Group identified by ID from the database.
		/// </summary>
		/// <param name="managedGroupID">Managed Group ID of the Managed Group.</param>
		/// <returns>Number of records deleted. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		public static int DeleteManagedGroupByID(int managedGroupID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Deleting Database Managed Group by ID: {0}", managedGroupID));
			}
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupIDParam = daHelper.GetInputParameter("@pManagedGroupID", DbType.Int32, managedGroupID);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("DeleteManagedGroupByID"),
					new IDataParameter[] {returnValue, managedGroupIDParam}
					);
			
			// Deleting an ID that matches no row throws instead of returning 0.
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("DeleteManagedGroupByID");
			}

			return retVal;
		}

		/// <summary>
		/// Deletes the Managed Group identified by JID from the database.
		/// </summary>
		/// <param name="managedGroupJID">Managed Group JID of the Managed Group.</param>
		/// <returns>Number of records deleted. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		public static int DeleteManagedGroupByManagedGroupJID(string managedGroupJID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Deleting Database Managed Group by JID: {0}", managedGroupJID));
			}
			DataAccessHelper.ValidateParameterSize("managedGroupJID", managedGroupJID, 200);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupJIDParam = daHelper.GetInputParameter("@pManagedGroupJID", DbType.String, managedGroupJID);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("DeleteManagedGroupByManagedGroupJID"),
					new IDataParameter[] {returnValue, managedGroupJIDParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("DeleteManagedGroupByManagedGroupJID");
			}

			return retVal;
		}

		/// <summary>
		/// Returns the Managed Group identified by ID.
		/// </summary>
		/// <param name="managedGroupID">Managed Group ID of the Managed Group.</param>
		/// <returns>Flattened dataset of Managed Groups that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupByID(int managedGroupID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group by ID: {0}", managedGroupID));
			}
			// For reads, the row count is passed by reference but never checked. An empty result
			// is returned as a DataSet with an empty table, not as an error.
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupIDParam = daHelper.GetInputParameter("@pManagedGroupID", DbType.Int32, managedGroupID);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
				GetStoredProcName("ReadManagedGroupByID"),
				ref retVal,
				new IDataParameter[] {returnValue, managedGroupIDParam, datasetCursor}
				);
			
			// Tables[0] assumes the cursor produced at least one table. The names set here become
			// the element names when the DataSet is written as XML.
			dataSetToReturn.DataSetName = "ManagedGroups";
			dataSetToReturn.Tables[0].TableName = "ManagedGroup";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns the Managed Group identified by JID.
		/// </summary>
		/// <param name="managedGroupJID">Managed Group JID of the Managed Group.</param>
		/// <returns>Flattened dataset of Managed Groups that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupByManagedGroupJID(string managedGroupJID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group by JID: {0}", managedGroupJID));
			}
			DataAccessHelper.ValidateParameterSize("managedGroupJID", managedGroupJID, 200);
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupJIDParam = daHelper.GetInputParameter("@pManagedGroupJID", DbType.String, managedGroupJID);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
				GetStoredProcName("ReadManagedGroupByManagedGroupJID"),
				ref retVal,
				new IDataParameter[] {returnValue, managedGroupJIDParam, datasetCursor}
				);
			
			dataSetToReturn.DataSetName = "ManagedGroups";
			dataSetToReturn.Tables[0].TableName = "ManagedGroup";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns list of Managed Groups in specified domain.
		/// </summary>
		/// <param name="domainName">Domain Name of the Managed Group.</param>
		/// <returns>Flattened dataset of Managed Groups that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupsByDomain(string domainName)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Groups by Domain: {0}", domainName));
			}
			DataAccessHelper.ValidateParameterSize("domainName", domainName, 100);
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter domainNameParam = daHelper.GetInputParameter("@pDomainName", DbType.String, domainName);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
				GetStoredProcName("ReadManagedGroupsByDomain"),
				ref retVal,
				new IDataParameter[] {returnValue, domainNameParam, datasetCursor}
				);
			
			dataSetToReturn.DataSetName = "ManagedGroups";
			dataSetToReturn.Tables[0].TableName = "ManagedGroup";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns list of Managed Groups by containing a Managed Group by the specified JID.
		/// </summary>
		/// <param name="containedManagedGroupJID">Managed Group JID of the Managed Group.</param>
		/// <returns>Flattened dataset of Managed Groups that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupsByContainedManagedGroupJID(string containedManagedGroupJID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Groups by ContainedManagedGroupJID: {0}", containedManagedGroupJID));
			}
			DataAccessHelper.ValidateParameterSize("containedManagedGroupJID", containedManagedGroupJID, 200);
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter containedManagedGroupJIDParam = daHelper.GetInputParameter("@pContainedManagedGroupJID", DbType.String, containedManagedGroupJID);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
				GetStoredProcName("ReadManagedGroupsByContainedManagedGroupJID"),
				ref retVal,
				new IDataParameter[] {returnValue, containedManagedGroupJIDParam, datasetCursor}
				);
			
			dataSetToReturn.DataSetName = "ManagedGroups";
			dataSetToReturn.Tables[0].TableName = "ManagedGroup";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns list of Managed Groups by containing a User by the specified JID.
		/// </summary>
		/// <param name="containedUserJID">User JID of the User.</param>
		/// <returns>Flattened dataset of Managed Groups that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupsByContainedUserJID(string containedUserJID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Groups by ContainedUserJID: {0}", containedUserJID));
			}
			DataAccessHelper.ValidateParameterSize("containedUserJID", containedUserJID, 200);
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter containedUserJIDParam = daHelper.GetInputParameter("@pContainedUserJID", DbType.String, containedUserJID);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
				GetStoredProcName("ReadManagedGroupsByContainedUserJID"),
				ref retVal,
				new IDataParameter[] {returnValue, containedUserJIDParam, datasetCursor}
				);
			
			dataSetToReturn.DataSetName = "ManagedGroups";
			dataSetToReturn.Tables[0].TableName = "ManagedGroup";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns list of Managed Groups by containing a Role by the specified Name.
		/// </summary>
		/// <param name="containedRoleName">Role Name of the Role.</param>
		/// <returns>Flattened dataset of Managed Groups that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupsByContainedRoleName(string containedRoleName)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Groups by ContainedRoleName: {0}", containedRoleName));
			}
			DataAccessHelper.ValidateParameterSize("containedRoleName", containedRoleName, 100);
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter containedRoleNameParam = daHelper.GetInputParameter("@pContainedRoleName", DbType.String, containedRoleName);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
				GetStoredProcName("ReadManagedGroupsByContainedRoleName"),
				ref retVal,
				new IDataParameter[] {returnValue, containedRoleNameParam, datasetCursor}
				);
			
			dataSetToReturn.DataSetName = "ManagedGroups";
			dataSetToReturn.Tables[0].TableName = "ManagedGroup";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns list of Managed Groups by containing a Role by the specified list of Roles.
		/// </summary>
		/// <param name="containedRoleNamesList">List of Role Names of the Roles.</param>
		/// <returns>Flattened dataset of Managed Groups that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupsByContainedRoleNames(String[] containedRoleNamesList)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, "Reading Database Managed Groups by provided list of ContainedRoleNames");
			}

			// Every role name is followed by the delimiter, including the last one. For example,
			// {"A","B"} becomes "A|B|", and an empty array becomes just "|". The delimiter sent in
			// @pDelimiter must stay the same character used here. A null array throws from
			// string.Join before the database is called.
			string RolesSplit = string.Join("|", containedRoleNamesList)+"|";

			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			// This parameter carries the delimiter character, despite its variable name. It must
			// match the separator used to build the list above.
			IDataParameter RoleNamesParam = daHelper.GetInputParameter("@pDelimiter", DbType.String, "|");
			// No per-name length check is applied here, unlike the single-name lookup, which caps
			// a role name at 100.
			IDataParameter Roles = daHelper.GetInputParameter("@pContainedRoleNamesList", DbType.String, RolesSplit, true);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
				GetStoredProcName("ReadManagedGroupsByContainedRoleNames"),
				ref retVal,
				new IDataParameter[] {returnValue, RoleNamesParam, Roles, datasetCursor}
				);
			
			dataSetToReturn.DataSetName = "ManagedGroups";
			dataSetToReturn.Tables[0].TableName = "ManagedGroup";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns list of all Managed Groups.
		/// </summary>
		/// <returns>Flattened dataset of Managed Groups that matches the selection criteria.</returns>
		public static DataSet ReadAllManagedGroups()
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading All Database Managed Groups"));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
                GetStoredProcName("ReadAllManagedGroups"),
				ref retVal,
				new IDataParameter[] {returnValue, datasetCursor}
				);
			
			dataSetToReturn.DataSetName = "ManagedGroups";
			dataSetToReturn.Tables[0].TableName = "ManagedGroup";

			return dataSetToReturn;
		}

		#endregion

		#region Managed Group Member Database Methods

		/// <summary>
		/// Creates a new Managed Group Member in the database.
		/// </summary>
		/// <param name="managedGroupMemberTypeID">Managed Group Member Type ID of the Managed Group Member.</param>
		/// <param name="managedGroupID">Managed Group ID of the membership association.</param>
		/// <param name="displayName">Display Name of the Managed Group Member.</param>
		/// <param name="containedInternalUserJID">User JID of the Managed Group Member.</param>
		/// <param name="containedExternalUserJID">User JID of the Managed Group Member.</param>
		/// <param name="containedManagedGroupJID">Managed Group JID of the Managed Group Member.</param>
		/// <param name="containedRoleName">Role Name of the Managed Group Member.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int CreateManagedGroupMember(int managedGroupMemberTypeID, int managedGroupID, string displayName, string containedInternalUserJID, string containedExternalUserJID, string containedManagedGroupJID, string containedRoleName)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Creating new Database Managed Group Member: {0}", displayName));
			}
			DataAccessHelper.ValidateParameterSize("displayName", displayName, 100);
			DataAccessHelper.ValidateParameterSize("containedInternalUserJID", containedInternalUserJID, 200);
			DataAccessHelper.ValidateParameterSize("containedExternalUserJID", containedExternalUserJID, 200);
			DataAccessHelper.ValidateParameterSize("containedManagedGroupJID", containedManagedGroupJID, 200);
			DataAccessHelper.ValidateParameterSize("containedRoleName", containedRoleName, 100);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberTypeIDParam = daHelper.GetInputParameter("@pManagedGroupMemberTypeID", DbType.Int32, managedGroupMemberTypeID);
			IDataParameter managedGroupIDParam = daHelper.GetInputParameter("@pManagedGroupID", DbType.Int32, managedGroupID);
			IDataParameter displayNameParam = daHelper.GetInputParameter("@pDisplayName", DbType.String, displayName);
			// An empty string is sent as DBNull, so the stored column stores NULL, not an empty
			// value. A null argument throws NullReferenceException from Equals, so callers must
			// pass String.Empty for "none".
			IDataParameter containedInternalUserJIDParam = daHelper.GetInputParameter("@pContainedInternalUserJID", DbType.String, (!(containedInternalUserJID.Equals(String.Empty))) ? (object)containedInternalUserJID : DBNull.Value);
			IDataParameter containedExternalUserJIDParam = daHelper.GetInputParameter("@pContainedExternalUserJID", DbType.String, (!(containedExternalUserJID.Equals(String.Empty))) ? (object)containedExternalUserJID : DBNull.Value);
			// Each contained-JID or role field follows the same rule. Normally only the field that
			// fits the member type is non-empty.
			IDataParameter containedManagedGroupJIDParam = daHelper.GetInputParameter("@pContainedManagedGroupJID", DbType.String, (!(containedManagedGroupJID.Equals(String.Empty))) ? (object)containedManagedGroupJID : DBNull.Value);
			IDataParameter containedRoleNameParam = daHelper.GetInputParameter("@pContainedRoleName", DbType.String, (!(containedRoleName.Equals(String.Empty))) ? (object)containedRoleName : DBNull.Value);
			IDataParameter managedGroupMemberIDParam = daHelper.GetOutputParameter("@pManagedGroupMemberID", DbType.Int32);
			
			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("CreateManagedGroupMember"),
					new IDataParameter[] {returnValue, managedGroupMemberTypeIDParam, managedGroupIDParam, displayNameParam, containedInternalUserJIDParam, containedExternalUserJIDParam, containedManagedGroupJIDParam, containedRoleNameParam, managedGroupMemberIDParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("CreateManagedGroupMember");
			}

			return retVal;
		}

		/// <summary>
		/// Updates the Managed Group Member identified by ID with the provided information.
		/// </summary>
		/// <param name="managedGroupMemberID">Managed Group Member ID of the Managed Group Member.</param>
		/// <param name="managedGroupMemberTypeID">Managed Group Member Type ID of the Managed Group Member.</param>
		/// <param name="managedGroupID">Managed Group ID of the membership association.</param>
		/// <param name="displayName">Display Name of the Managed Group Member.</param>
		/// <param name="containedInternalUserJID">User JID of the Managed Group Member.</param>
		/// <param name="containedExternalUserJID">User JID of the Managed Group Member.</param>
		/// <param name="containedManagedGroupJID">Managed Group JID of the Managed Group Member.</param>
		/// <param name="containedRoleName">Role Name of the Managed Group Member.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int UpdateManagedGroupMember(int managedGroupMemberID, int managedGroupMemberTypeID, int managedGroupID, string displayName, string containedInternalUserJID, string containedExternalUserJID, string containedManagedGroupJID, string containedRoleName)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Updating Database Managed Group Member by ID: {0}", managedGroupMemberID));
			}
			DataAccessHelper.ValidateParameterSize("displayName", displayName, 100);
			DataAccessHelper.ValidateParameterSize("containedInternalUserJID", containedInternalUserJID, 200);
			DataAccessHelper.ValidateParameterSize("containedExternalUserJID", containedExternalUserJID, 200);
			DataAccessHelper.ValidateParameterSize("containedManagedGroupJID", containedManagedGroupJID, 200);
			DataAccessHelper.ValidateParameterSize("containedRoleName", containedRoleName, 100);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberIDParam = daHelper.GetInputParameter("@pManagedGroupMemberID", DbType.Int32, managedGroupMemberID);
			IDataParameter managedGroupMemberTypeIDParam = daHelper.GetInputParameter("@pManagedGroupMemberTypeID", DbType.Int32, managedGroupMemberTypeID);
			IDataParameter managedGroupIDParam = daHelper.GetInputParameter("@pManagedGroupID", DbType.Int32, managedGroupID);
			IDataParameter displayNameParam = daHelper.GetInputParameter("@pDisplayName", DbType.String, displayName);
			// The update applies the same empty-to-NULL rule as create. An empty argument
			// therefore clears the stored value rather than leaving it unchanged.
			IDataParameter containedInternalUserJIDParam = daHelper.GetInputParameter("@pContainedInternalUserJID", DbType.String, (!(containedInternalUserJID.Equals(String.Empty))) ? (object)containedInternalUserJID : DBNull.Value);
			IDataParameter containedExternalUserJIDParam = daHelper.GetInputParameter("@pContainedExternalUserJID", DbType.String, (!(containedExternalUserJID.Equals(String.Empty))) ? (object)containedExternalUserJID : DBNull.Value);
			IDataParameter containedManagedGroupJIDParam = daHelper.GetInputParameter("@pContainedManagedGroupJID", DbType.String, (!(containedManagedGroupJID.Equals(String.Empty))) ? (object)containedManagedGroupJID : DBNull.Value);
			IDataParameter containedRoleNameParam = daHelper.GetInputParameter("@pContainedRoleName", DbType.String, (!(containedRoleName.Equals(String.Empty))) ? (object)containedRoleName : DBNull.Value);
			
			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("UpdateManagedGroupMember"),
					new IDataParameter[] {returnValue, managedGroupMemberIDParam, managedGroupMemberTypeIDParam, managedGroupIDParam, displayNameParam, containedInternalUserJIDParam, containedExternalUserJIDParam, containedManagedGroupJIDParam, containedRoleNameParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateManagedGroupMember");
			}

			return retVal;
		}

		/// <summary>
		/// Deletes the Managed Group Member identified by ID from the database.
		/// </summary>
		/// <param name="managedGroupMemberID">Managed Group Member ID of the Managed Group Member.</param>
		/// <returns>Number of records deleted. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		public static int DeleteManagedGroupMember(int managedGroupMemberID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Deleting Database Managed Group Member by ID: {0}", managedGroupMemberID));
			}
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberIDParam = daHelper.GetInputParameter("@pManagedGroupMemberID", DbType.Int32, managedGroupMemberID);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("DeleteManagedGroupMember"),
					new IDataParameter[] {returnValue, managedGroupMemberIDParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("DeleteManagedGroupMember");
			}

			return retVal;
		}

		/// <summary>
		/// Returns the Managed Group Member identified by ID.
		/// </summary>
		/// <param name="managedGroupMemberID">Managed Group Member ID of the Managed Group Member.</param>
		/// <returns>Flattened dataset of Managed Group Members that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupMemberByID(int managedGroupMemberID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group Member by ID: {0}", managedGroupMemberID));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberIDParam = daHelper.GetInputParameter("@pManagedGroupMemberID", DbType.Int32, managedGroupMemberID);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadManagedGroupMemberByID"),
					ref retVal,
					new IDataParameter[] {returnValue, managedGroupMemberIDParam, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupMembers";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupMember";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns the Managed Group Members identified by Managed Group ID.
		/// </summary>
		/// <param name="managedGroupID">Managed Group ID of the membership association.</param>
		/// <returns>Flattened dataset of Managed Group Members that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupMembersByManagedGroup(int managedGroupID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group Members by Managed Group ID: {0}", managedGroupID));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupIDParam = daHelper.GetInputParameter("@pManagedGroupID", DbType.Int32, managedGroupID);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadManagedGroupMembersByManagedGroup"),
					ref retVal,
					new IDataParameter[] {returnValue, managedGroupIDParam, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupMembers";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupMember";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns all Managed Group Members.
		/// </summary>
		/// <returns>Flattened dataset of Managed Group Members that matches the selection criteria.</returns>
		public static DataSet ReadAllManagedGroupMembers()
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading All Database Managed Group Members"));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadAllManagedGroupMembers"),
					ref retVal,
					new IDataParameter[] {returnValue, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupMembers";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupMember";

			return dataSetToReturn;
		}

		#endregion

		#region Managed Group Owner Database Methods

		/// <summary>
		/// Creates a new Managed Group Owner in the database.
		/// </summary>
		/// <param name="managedGroupOwnerTypeID">Managed Group Owner Type ID of the Managed Group Owner.</param>
		/// <param name="managedGroupID">Managed Group ID of the owner association.</param>
		/// <param name="ownerUserJID">User JID of the Managed Group Owner.</param>
		/// <param name="ownerRoleName">Role Name of the Managed Group Owner.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int CreateManagedGroupOwner(int managedGroupOwnerTypeID, int managedGroupID, string ownerUserJID, string ownerRoleName)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Creating new Database Managed Group Owner for Managed Group: {0}", managedGroupID));
			}
			DataAccessHelper.ValidateParameterSize("ownerUserJID", ownerUserJID, 200);
			DataAccessHelper.ValidateParameterSize("ownerRoleName", ownerRoleName, 100);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerTypeIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerTypeID", DbType.Int32, managedGroupOwnerTypeID);
			IDataParameter managedGroupIDParam = daHelper.GetInputParameter("@pManagedGroupID", DbType.Int32, managedGroupID);
			// An empty owner JID or role name is stored as NULL. Null arguments throw from Equals.
			IDataParameter ownerUserJIDParam = daHelper.GetInputParameter("@pOwnerUserJID", DbType.String, (!(ownerUserJID.Equals(String.Empty))) ? (object)ownerUserJID : DBNull.Value);
			IDataParameter ownerRoleNameParam = daHelper.GetInputParameter("@pOwnerRoleName", DbType.String, (!(ownerRoleName.Equals(String.Empty))) ? (object)ownerRoleName : DBNull.Value);
			IDataParameter managedGroupOwnerIDParam = daHelper.GetOutputParameter("@pManagedGroupOwnerID", DbType.Int32);
			
			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("CreateManagedGroupOwner"),
					new IDataParameter[] {returnValue, managedGroupOwnerTypeIDParam, managedGroupIDParam, ownerUserJIDParam, ownerRoleNameParam, managedGroupOwnerIDParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("CreateManagedGroupOwner");
			}

			return retVal;
		}

		/// <summary>
		/// Updates the Managed Group Owner identified by ID with the provided information.
		/// </summary>
		/// <param name="managedGroupOwnerID">Managed Group Owner ID of the Managed Group Owner.</param>
		/// <param name="managedGroupOwnerTypeID">Managed Group Owner Type ID of the Managed Group Owner.</param>
		/// <param name="managedGroupID">Managed Group ID of the owner association.</param>
		/// <param name="ownerUserJID">User JID of the Managed Group Owner.</param>
		/// <param name="ownerRoleName">Role Name of the Managed Group Owner.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int UpdateManagedGroupOwner(int managedGroupOwnerID, int managedGroupOwnerTypeID, int managedGroupID, string ownerUserJID, string ownerRoleName)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Updating Database Managed Group Owner by ID: {0}", managedGroupOwnerID));
			}
			DataAccessHelper.ValidateParameterSize("ownerUserJID", ownerUserJID, 200);
			DataAccessHelper.ValidateParameterSize("ownerRoleName", ownerRoleName, 100);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerID", DbType.Int32, managedGroupOwnerID);
			IDataParameter managedGroupOwnerTypeIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerTypeID", DbType.Int32, managedGroupOwnerTypeID);
			IDataParameter managedGroupIDParam = daHelper.GetInputParameter("@pManagedGroupID", DbType.Int32, managedGroupID);
			IDataParameter ownerUserJIDParam = daHelper.GetInputParameter("@pOwnerUserJID", DbType.String, (!(ownerUserJID.Equals(String.Empty))) ? (object)ownerUserJID : DBNull.Value);
			IDataParameter ownerRoleNameParam = daHelper.GetInputParameter("@pOwnerRoleName", DbType.String, (!(ownerRoleName.Equals(String.Empty))) ? (object)ownerRoleName : DBNull.Value);
			
			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("UpdateManagedGroupOwner"),
					new IDataParameter[] {returnValue, managedGroupOwnerIDParam, managedGroupOwnerTypeIDParam, managedGroupIDParam, ownerUserJIDParam, ownerRoleNameParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateManagedGroupOwner");
			}

			return retVal;
		}

		/// <summary>
		/// Deletes the Managed Group Owner identified by ID from the database.
		/// </summary>
		/// <param name="managedGroupOwnerID">Managed Group Owner ID of the Managed Group Owner.</param>
		/// <returns>Number of records deleted. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		public static int DeleteManagedGroupOwner(int managedGroupOwnerID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Deleting Database Managed Group Owner by ID: {0}", managedGroupOwnerID));
			}
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerID", DbType.Int32, managedGroupOwnerID);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("DeleteManagedGroupOwner"),
					new IDataParameter[] {returnValue, managedGroupOwnerIDParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("DeleteManagedGroupOwner");
			}

			return retVal;
		}

		/// <summary>
		/// Returns the Managed Group Owner identified by ID.
		/// </summary>
		/// <param name="managedGroupOwnerID">Managed Group Owner ID of the Managed Group Owner.</param>
		/// <returns>Flattened dataset of Managed Group Owners that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupOwnerByID(int managedGroupOwnerID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group Owner by ID: {0}", managedGroupOwnerID));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerID", DbType.Int32, managedGroupOwnerID);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadManagedGroupOwnerByID"),
					ref retVal,
					new IDataParameter[] {returnValue, managedGroupOwnerIDParam, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupOwners";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupOwner";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns the list of Managed Group Owners identified by Managed Group ID.
		/// </summary>
		/// <param name="managedGroupID">Managed Group ID of the owner association.</param>
		/// <returns>Flattened dataset of Managed Group Owners that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupOwnersByManagedGroup(int managedGroupID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group Owners by Managed Group ID: {0}", managedGroupID));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupIDParam = daHelper.GetInputParameter("@pManagedGroupID", DbType.Int32, managedGroupID);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadManagedGroupOwnersByManagedGroup"),
					ref retVal,
					new IDataParameter[] {returnValue, managedGroupIDParam, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupOwners";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupOwner";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns all Managed Group Owners.
		/// </summary>
		/// <returns>Flattened dataset of Managed Group Owners that matches the selection criteria.</returns>
		public static DataSet ReadAllManagedGroupOwners()
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading All Database Managed Group Owners"));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadAllManagedGroupOwners"),
					ref retVal,
					new IDataParameter[] {returnValue, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupOwners";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupOwner";

			return dataSetToReturn;
		}

		#endregion

		#region Managed Group Member Key Values Database Methods

		/// <summary>
		/// Creates a new Managed Group Member Key Value in the database.
		/// </summary>
		/// <param name="managedGroupMemberID">Managed Group Member ID of the Managed Group Member Key Value.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <param name="keyValue">Short Value of the Key.</param>
		/// <param name="keyLongValue">Long Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int CreateManagedGroupMemberKeyValue(int managedGroupMemberID, string keyName, string keyValue, string keyLongValue)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Creating new Database Managed Group Member Key Value: {0}", keyName));
			}
			DataAccessHelper.ValidateParameterSize("keyName", keyName, 255);
			DataAccessHelper.ValidateParameterSize("keyValue", keyValue, 255);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberIDParam = daHelper.GetInputParameter("@pManagedGroupMemberID", DbType.Int32, managedGroupMemberID);
			IDataParameter keyNameParam = daHelper.GetInputParameter("@pKeyName", DbType.String, keyName);
			// An empty short value becomes NULL, and the long value follows the same rule. The
			// short and long wrappers below rely on this: they pass String.Empty for the half they
			// do not set.
			IDataParameter keyValueParam = daHelper.GetInputParameter("@pKeyValue", DbType.String, (!(keyValue.Equals(String.Empty))) ? (object)keyValue : DBNull.Value);
			// The long value gets no size check, unlike the short value, which is capped at 255.
			IDataParameter keyLongValueParam = daHelper.GetInputParameter("@pKeyLongValue", DbType.String, (!(keyLongValue.Equals(String.Empty))) ? (object)keyLongValue : DBNull.Value, true);
			IDataParameter managedGroupMemberKeyValueIDParam = daHelper.GetOutputParameter("@pManagedGroupMemberKeyValueID", DbType.Int32);
			
			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("CreateManagedGroupMemberKeyValue"),
					new IDataParameter[] {returnValue, managedGroupMemberIDParam, keyNameParam, keyValueParam, keyLongValueParam, managedGroupMemberKeyValueIDParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("CreateManagedGroupMemberKeyValue");
			}

			return retVal;
		}

		/// <summary>
		/// Creates a new Managed Group Member Key Short Value in the database.
		/// </summary>
		/// <param name="managedGroupMemberID">Managed Group Member ID of the Managed Group Member Key Value.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <param name="keyValue">Short Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int CreateManagedGroupMemberKeyShortValue(int managedGroupMemberID, string keyName, string keyValue)
		{
			// Passes an empty long value, which the core create method turns into NULL.
			return CreateManagedGroupMemberKeyValue(managedGroupMemberID, keyName, keyValue, string.Empty);
		}

		/// <summary>
		/// Creates a new Managed Group Member Key Long Value in the database.
		/// </summary>
		/// <param name="managedGroupMemberID">Managed Group Member ID of the Managed Group Member Key Value.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <param name="keyLongValue">Long Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int CreateManagedGroupMemberKeyLongValue(int managedGroupMemberID, string keyName, string keyLongValue)
		{
			// Passes an empty short value, which the core create method turns into NULL.
			return CreateManagedGroupMemberKeyValue(managedGroupMemberID, keyName, string.Empty, keyLongValue);
		}

		/// <summary>
		/// Updates the specified Managed Group Member Key Value with a new Key Short Value identified by ID.
		/// </summary>
		/// <param name="managedGroupMemberKeyValueID">Managed Group Member Key Value ID of the Managed Group Member Key Value.</param>
		/// <param name="keyValue">Short Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int UpdateManagedGroupMemberKeyShortValueByID(int managedGroupMemberKeyValueID, string keyValue)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Updating Database Managed Group Member Key Short Value by ID: {0}", managedGroupMemberKeyValueID));
			}
			// The short value is capped at 255, the same limit as key names.
			DataAccessHelper.ValidateParameterSize("keyValue", keyValue, 255);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberKeyValueIDParam = daHelper.GetInputParameter("@pManagedGroupMemberKeyValueID", DbType.Int32, managedGroupMemberKeyValueID);
			// Unlike create, the by-ID and by-key updates send the value as given. An empty string
			// is stored as empty, not NULL.
			IDataParameter keyValueParam = daHelper.GetInputParameter("@pKeyValue", DbType.String, keyValue);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("UpdateManagedGroupMemberKeyShortValueByID"),
					new IDataParameter[] {returnValue, managedGroupMemberKeyValueIDParam, keyValueParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateManagedGroupMemberKeyShortValueByID");
			}

			return retVal;
		}

		/// <summary>
		/// Updates the specified Managed Group Member Key Value with a new Key Long Value identified by ID.
		/// </summary>
		/// <param name="managedGroupMemberKeyValueID">Managed Group Member Key Value ID of the Managed Group Member Key Value.</param>
		/// <param name="keyLongValue">Long Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		public static int UpdateManagedGroupMemberKeyLongValueByID(int managedGroupMemberKeyValueID, string keyLongValue)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Updating Database Managed Group Member Key Long Value by ID: {0}", managedGroupMemberKeyValueID));
			}
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberKeyValueIDParam = daHelper.GetInputParameter("@pManagedGroupMemberKeyValueID", DbType.Int32, managedGroupMemberKeyValueID);
			// The long value gets no size check here.
			IDataParameter keyLongValueParam = daHelper.GetInputParameter("@pKeyLongValue", DbType.String, keyLongValue, true);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("UpdateManagedGroupMemberKeyLongValueByID"),
					new IDataParameter[] {returnValue, managedGroupMemberKeyValueIDParam, keyLongValueParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateManagedGroupMemberKeyLongValueByID");
			}

			return retVal;
		}

		/// <summary>
		/// Updates the specified Managed Group Member Key Value with a new Key Short Value identified by key name.
		/// </summary>
		/// <param name="managedGroupMemberID">Managed Group Member ID of the Managed Group Member.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <param name="keyValue">Short Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int UpdateManagedGroupMemberKeyShortValueByKey(int managedGroupMemberID, string keyName, string keyValue)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Updating Database Managed Group Member Key Short Value by Key Name: {0}", keyName));
			}
			// The key name together with the member ID identifies the row to update.
			DataAccessHelper.ValidateParameterSize("keyName", keyName, 255);
			DataAccessHelper.ValidateParameterSize("keyValue", keyValue, 255);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberIDParam = daHelper.GetInputParameter("@pManagedGroupMemberID", DbType.Int32, managedGroupMemberID);
			IDataParameter keyNameParam = daHelper.GetInputParameter("@pKeyName", DbType.String, keyName);
			IDataParameter keyValueParam = daHelper.GetInputParameter("@pKeyValue", DbType.String, keyValue);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("UpdateManagedGroupMemberKeyShortValueByKey"),
					new IDataParameter[] {returnValue, managedGroupMemberIDParam, keyNameParam, keyValueParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateManagedGroupMemberKeyShortValueByKey");
			}

			return retVal;
		}

		/// <summary>
		/// Updates the specified Managed Group Member Key Value with a new Key Long Value identified by key name.
		/// </summary>
		/// <param name="managedGroupMemberID">Managed Group Member ID of the Managed Group Member.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <param name="keyLongValue">Long Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int UpdateManagedGroupMemberKeyLongValueByKey(int managedGroupMemberID, string keyName, string keyLongValue)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Updating Database Managed Group Member Key Long Value by Key Name: {0}", keyName));
			}
			DataAccessHelper.ValidateParameterSize("keyName", keyName, 255);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberIDParam = daHelper.GetInputParameter("@pManagedGroupMemberID", DbType.Int32, managedGroupMemberID);
			IDataParameter keyNameParam = daHelper.GetInputParameter("@pKeyName", DbType.String, keyName);
			IDataParameter keyLongValueParam = daHelper.GetInputParameter("@pKeyLongValue", DbType.String, keyLongValue, true);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("UpdateManagedGroupMemberKeyLongValueByKey"),
					new IDataParameter[] {returnValue, managedGroupMemberIDParam, keyNameParam, keyLongValueParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateManagedGroupMemberKeyLongValueByKey");
			}

			return retVal;
		}

		/// <summary>
		/// Deletes the Managed Group Member Key Value identified by ID from the database.
		/// </summary>
		/// <param name="managedGroupMemberKeyValueID">Managed Group Member Key Value ID of the Managed Group Member Key Value.</param>
		/// <returns>Number of records deleted. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		public static int DeleteManagedGroupMemberKeyValueByID(int managedGroupMemberKeyValueID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Deleting Database Managed Group Member Key Value by ID: {0}", managedGroupMemberKeyValueID));
			}
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberKeyValueIDParam = daHelper.GetInputParameter("@pManagedGroupMemberKeyValueID", DbType.Int32, managedGroupMemberKeyValueID);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("DeleteManagedGroupMemberKeyValueByID"),
					new IDataParameter[] {returnValue, managedGroupMemberKeyValueIDParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("DeleteManagedGroupMemberKeyValueByID");
			}

			return retVal;
		}

		/// <summary>
		/// Deletes the Managed Group Member Key Value identified by key name from the database.
		/// </summary>
		/// <param name="managedGroupMemberID">Managed Group Member ID of the Managed Group Member.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <returns>Number of records deleted. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int DeleteManagedGroupMemberKeyValueByKey(int managedGroupMemberID, string keyName)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Deleting Database Managed Group Member Key Value by Key Name: {0}", keyName));
			}
			DataAccessHelper.ValidateParameterSize("keyName", keyName, 255);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberIDParam = daHelper.GetInputParameter("@pManagedGroupMemberID", DbType.Int32, managedGroupMemberID);
			IDataParameter keyNameParam = daHelper.GetInputParameter("@pKeyName", DbType.String, keyName);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("DeleteManagedGroupMemberKeyValueByKey"),
					new IDataParameter[] {returnValue, managedGroupMemberIDParam, keyNameParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("DeleteManagedGroupMemberKeyValueByKey");
			}

			return retVal;
		}

		/// <summary>
		/// Returns the Managed Group Member Key Value identified by ID.
		/// </summary>
		/// <param name="managedGroupMemberKeyValueID">Managed Group Member Key Value ID of the Managed Group Member Key Value.</param>
		/// <returns>Flattened dataset of Managed Group Member Key Values that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupMemberKeyValueByID(int managedGroupMemberKeyValueID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group Member Key Value by ID: {0}", managedGroupMemberKeyValueID));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberKeyValueIDParam = daHelper.GetInputParameter("@pManagedGroupMemberKeyValueID", DbType.Int32, managedGroupMemberKeyValueID);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			// The by-ID key-value read returns its rows in a table named in the singular, inside a
			// plural DataSet, like the other flat reads.
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadManagedGroupMemberKeyValueByID"),
					ref retVal,
					new IDataParameter[] {returnValue, managedGroupMemberKeyValueIDParam, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupMemberKeyValues";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupMemberKeyValue";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns the Managed Group Member Key Value identified by Managed Group Member ID and key name.
		/// </summary>
		/// <param name="managedGroupMemberID">Managed Group Member ID of the Managed Group Member.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <returns>Flattened dataset of Managed Group Member Key Values that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupMemberKeyValueByKey(int managedGroupMemberID, string keyName)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group Member Key Value by Key Name: {0}", keyName));
			}
			DataAccessHelper.ValidateParameterSize("keyName", keyName, 255);
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberIDParam = daHelper.GetInputParameter("@pManagedGroupMemberID", DbType.Int32, managedGroupMemberID);
			IDataParameter keyNameParam = daHelper.GetInputParameter("@pKeyName", DbType.String, keyName);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			// The key name is length-checked before the lookup, since it is also capped at 255.
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadManagedGroupMemberKeyValueByKey"),
					ref retVal,
					new IDataParameter[] {returnValue, managedGroupMemberIDParam, keyNameParam, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupMemberKeyValues";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupMemberKeyValue";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns the Managed Group Member Key Values identified by Managed Group Member ID.
		/// </summary>
		/// <param name="managedGroupMemberID">Managed Group Member ID of the Managed Group Member.</param>
		/// <returns>Flattened dataset of Managed Group Member Key Values that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupMemberKeyValuesByManagedGroupMember(int managedGroupMemberID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group Member Key Values by Managed Group Member ID: {0}", managedGroupMemberID));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupMemberIDParam = daHelper.GetInputParameter("@pManagedGroupMemberID", DbType.Int32, managedGroupMemberID);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadManagedGroupMemberKeyValuesByManagedGroupMember"),
					ref retVal,
					new IDataParameter[] {returnValue, managedGroupMemberIDParam, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupMemberKeyValues";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupMemberKeyValue";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns all Managed Group Member Key Values.
		/// </summary>
		/// <returns>Flattened dataset of Managed Group Member Key Values that matches the selection criteria.</returns>
		public static DataSet ReadAllManagedGroupMemberKeyValues()
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading All Database Managed Group Member Key Values"));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadAllManagedGroupMemberKeyValues"),
					ref retVal,
					new IDataParameter[] {returnValue, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupMemberKeyValues";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupMemberKeyValue";

			return dataSetToReturn;
		}

		#endregion

		#region Managed Group Owner Key Values Database Methods

		/// <summary>
		/// Creates a new Managed Group Owner Key Value in the database.
		/// </summary>
		/// <param name="managedGroupOwnerID">Managed Group Owner ID of the Managed Group Owner Key Value.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <param name="keyValue">Short Value of the Key.</param>
		/// <param name="keyLongValue">Long Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int CreateManagedGroupOwnerKeyValue(int managedGroupOwnerID, string keyName, string keyValue, string keyLongValue)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Creating new Database Managed Group Owner Key Value: {0}", keyName));
			}
			DataAccessHelper.ValidateParameterSize("keyName", keyName, 255);
			DataAccessHelper.ValidateParameterSize("keyValue", keyValue, 255);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerID", DbType.Int32, managedGroupOwnerID);
			IDataParameter keyNameParam = daHelper.GetInputParameter("@pKeyName", DbType.String, keyName);
			// Same empty-to-NULL rule as the member key values. Null arguments throw from Equals.
			IDataParameter keyValueParam = daHelper.GetInputParameter("@pKeyValue", DbType.String, (!(keyValue.Equals(String.Empty))) ? (object)keyValue : DBNull.Value);
			IDataParameter keyLongValueParam = daHelper.GetInputParameter("@pKeyLongValue", DbType.String, (!(keyLongValue.Equals(String.Empty))) ? (object)keyLongValue : DBNull.Value, true);
			IDataParameter managedGroupOwnerKeyValueIDParam = daHelper.GetOutputParameter("@pManagedGroupOwnerKeyValueID", DbType.Int32);
			
			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("CreateManagedGroupOwnerKeyValue"),
					new IDataParameter[] {returnValue, managedGroupOwnerIDParam, keyNameParam, keyValueParam, keyLongValueParam, managedGroupOwnerKeyValueIDParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("CreateManagedGroupOwnerKeyValue");
			}

			return retVal;
		}

		/// <summary>
		/// Creates a new Managed Group Owner Key Short Value in the database.
		/// </summary>
		/// <param name="managedGroupOwnerID">Managed Group Owner ID of the Managed Group Owner Key Value.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <param name="keyValue">Short Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int CreateManagedGroupOwnerKeyShortValue(int managedGroupOwnerID, string keyName, string keyValue)
		{
			// Passes an empty long value, which becomes NULL.
			return CreateManagedGroupOwnerKeyValue(managedGroupOwnerID, keyName, keyValue, string.Empty);
		}

		/// <summary>
		/// Creates a new Managed Group Owner Key Long Value in the database.
		/// </summary>
		/// <param name="managedGroupOwnerID">Managed Group Owner ID of the Managed Group Owner Key Value.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <param name="keyLongValue">Long Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int CreateManagedGroupOwnerKeyLongValue(int managedGroupOwnerID, string keyName, string keyLongValue)
		{
			// Passes an empty short value, which becomes NULL.
			return CreateManagedGroupOwnerKeyValue(managedGroupOwnerID, keyName, string.Empty, keyLongValue);
		}

		/// <summary>
		/// Updates the specified Managed Group Owner Key Value with a new Key Short Value identified by ID.
		/// </summary>
		/// <param name="managedGroupOwnerKeyValueID">Managed Group Owner Key Value ID of the Managed Group Owner Key Value.</param>
		/// <param name="keyValue">Short Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int UpdateManagedGroupOwnerKeyShortValueByID(int managedGroupOwnerKeyValueID, string keyValue)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Updating Database Managed Group Owner Key Short Value by ID: {0}", managedGroupOwnerKeyValueID));
			}
			DataAccessHelper.ValidateParameterSize("keyValue", keyValue, 255);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerKeyValueIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerKeyValueID", DbType.Int32, managedGroupOwnerKeyValueID);
			// The value is sent as given, with no empty-to-NULL conversion.
			IDataParameter keyValueParam = daHelper.GetInputParameter("@pKeyValue", DbType.String, keyValue);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("UpdateManagedGroupOwnerKeyShortValueByID"),
					new IDataParameter[] {returnValue, managedGroupOwnerKeyValueIDParam, keyValueParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateManagedGroupOwnerKeyShortValueByID");
			}

			return retVal;
		}

		/// <summary>
		/// Updates the specified Managed Group Owner Key Value with a new Key Long Value identified by ID.
		/// </summary>
		/// <param name="managedGroupOwnerKeyValueID">Managed Group Owner Key Value ID of the Managed Group Owner Key Value.</param>
		/// <param name="keyLongValue">Long Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		public static int UpdateManagedGroupOwnerKeyLongValueByID(int managedGroupOwnerKeyValueID, string keyLongValue)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Updating Database Managed Group Owner Key Long Value by ID: {0}", managedGroupOwnerKeyValueID));
			}
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerKeyValueIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerKeyValueID", DbType.Int32, managedGroupOwnerKeyValueID);
			IDataParameter keyLongValueParam = daHelper.GetInputParameter("@pKeyLongValue", DbType.String, keyLongValue, true);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("UpdateManagedGroupOwnerKeyLongValueByID"),
					new IDataParameter[] {returnValue, managedGroupOwnerKeyValueIDParam, keyLongValueParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateManagedGroupOwnerKeyLongValueByID");
			}

			return retVal;
		}

		/// <summary>
		/// Updates the specified Managed Group Owner Key Value with a new Key Short Value identified by key name.
		/// </summary>
		/// <param name="managedGroupOwnerID">Managed Group Owner ID of the Managed Group Owner.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <param name="keyValue">Short Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int UpdateManagedGroupOwnerKeyShortValueByKey(int managedGroupOwnerID, string keyName, string keyValue)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Updating Database Managed Group Owner Key Short Value by Key Name: {0}", keyName));
			}
			DataAccessHelper.ValidateParameterSize("keyName", keyName, 255);
			DataAccessHelper.ValidateParameterSize("keyValue", keyValue, 255);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerID", DbType.Int32, managedGroupOwnerID);
			IDataParameter keyNameParam = daHelper.GetInputParameter("@pKeyName", DbType.String, keyName);
			IDataParameter keyValueParam = daHelper.GetInputParameter("@pKeyValue", DbType.String, keyValue);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("UpdateManagedGroupOwnerKeyShortValueByKey"),
					new IDataParameter[] {returnValue, managedGroupOwnerIDParam, keyNameParam, keyValueParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateManagedGroupOwnerKeyShortValueByKey");
			}

			return retVal;
		}

		/// <summary>
		/// Updates the specified Managed Group Owner Key Value with a new Key Long Value identified by key name.
		/// </summary>
		/// <param name="managedGroupOwnerID">Managed Group Owner ID of the Managed Group Owner.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <param name="keyLongValue">Long Value of the Key.</param>
		/// <returns>Number of records updated. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int UpdateManagedGroupOwnerKeyLongValueByKey(int managedGroupOwnerID, string keyName, string keyLongValue)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Updating Database Managed Group Owner Key Long Value by Key Name: {0}", keyName));
			}
			DataAccessHelper.ValidateParameterSize("keyName", keyName, 255);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerID", DbType.Int32, managedGroupOwnerID);
			IDataParameter keyNameParam = daHelper.GetInputParameter("@pKeyName", DbType.String, keyName);
			IDataParameter keyLongValueParam = daHelper.GetInputParameter("@pKeyLongValue", DbType.String, keyLongValue, true);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("UpdateManagedGroupOwnerKeyLongValueByKey"),
					new IDataParameter[] {returnValue, managedGroupOwnerIDParam, keyNameParam, keyLongValueParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateManagedGroupOwnerKeyLongValueByKey");
			}

			return retVal;
		}

		/// <summary>
		/// Deletes the Managed Group Owner Key Value identified by ID from the database.
		/// </summary>
		/// <param name="managedGroupOwnerKeyValueID">Managed Group Owner Key Value ID of the Managed Group Owner Key Value.</param>
		/// <returns>Number of records deleted. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		public static int DeleteManagedGroupOwnerKeyValueByID(int managedGroupOwnerKeyValueID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Deleting Database Managed Group Owner Key Value by ID: {0}", managedGroupOwnerKeyValueID));
			}
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerKeyValueIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerKeyValueID", DbType.Int32, managedGroupOwnerKeyValueID);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("DeleteManagedGroupOwnerKeyValueByID"),
					new IDataParameter[] {returnValue, managedGroupOwnerKeyValueIDParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("DeleteManagedGroupOwnerKeyValueByID");
			}

			return retVal;
		}

		/// <summary>
		/// Deletes the Managed Group Owner Key Value identified by key name from the database.
		/// </summary>
		/// <param name="managedGroupOwnerID">Managed Group Owner ID of the Managed Group Owner.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <returns>Number of records deleted. Should be 1.</returns>
		/// <exception cref="StoredProcedureArgumentException" />
		/// <exception cref="StringArgumentTooLongException" />
		public static int DeleteManagedGroupOwnerKeyValueByKey(int managedGroupOwnerID, string keyName)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Deleting Database Managed Group Owner Key Value by Key Name: {0}", keyName));
			}
			DataAccessHelper.ValidateParameterSize("keyName", keyName, 255);
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerID", DbType.Int32, managedGroupOwnerID);
			IDataParameter keyNameParam = daHelper.GetInputParameter("@pKeyName", DbType.String, keyName);

			int retVal =
				daHelper.ExecuteNonQuery(
					GetStoredProcName("DeleteManagedGroupOwnerKeyValueByKey"),
					new IDataParameter[] {returnValue, managedGroupOwnerIDParam, keyNameParam}
					);
			
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("DeleteManagedGroupOwnerKeyValueByKey");
			}

			return retVal;
		}

		/// <summary>
		/// Returns the Managed Group Owner Key Value identified by ID.
		/// </summary>
		/// <param name="managedGroupOwnerKeyValueID">Managed Group Owner Key Value ID of the Managed Group Owner Key Value.</param>
		/// <returns>Flattened dataset of Managed Group Owner Key Values that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupOwnerKeyValueByID(int managedGroupOwnerKeyValueID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group Owner Key Value by ID: {0}", managedGroupOwnerKeyValueID));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerKeyValueIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerKeyValueID", DbType.Int32, managedGroupOwnerKeyValueID);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadManagedGroupOwnerKeyValueByID"),
					ref retVal,
					new IDataParameter[] {returnValue, managedGroupOwnerKeyValueIDParam, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupOwnerKeyValues";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupOwnerKeyValue";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns the Managed Group Owner Key Value identified by Managed Group Owner ID and key name.
		/// </summary>
		/// <param name="managedGroupOwnerID">Managed Group Owner ID of the Managed Group Owner.</param>
		/// <param name="keyName">Name of the Key.</param>
		/// <returns>Flattened dataset of Managed Group Owner Key Values that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupOwnerKeyValueByKey(int managedGroupOwnerID, string keyName)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group Owner Key Value by Key Name: {0}", keyName));
			}
			// The key name is length-checked before the lookup, with the same 255 limit as for
			// member keys.
			DataAccessHelper.ValidateParameterSize("keyName", keyName, 255);
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerID", DbType.Int32, managedGroupOwnerID);
			IDataParameter keyNameParam = daHelper.GetInputParameter("@pKeyName", DbType.String, keyName);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadManagedGroupOwnerKeyValueByKey"),
					ref retVal,
					new IDataParameter[] {returnValue, managedGroupOwnerIDParam, keyNameParam, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupOwnerKeyValues";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupOwnerKeyValue";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns the Managed Group Owner Key Values identified by Managed Group Owner ID.
		/// </summary>
		/// <param name="managedGroupOwnerID">Managed Group Owner ID of the Managed Group Owner.</param>
		/// <returns>Flattened dataset of Managed Group Owner Key Values that matches the selection criteria.</returns>
		public static DataSet ReadManagedGroupOwnerKeyValuesByManagedGroupOwner(int managedGroupOwnerID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group Owner Key Values by Managed Group Owner ID: {0}", managedGroupOwnerID));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupOwnerIDParam = daHelper.GetInputParameter("@pManagedGroupOwnerID", DbType.Int32, managedGroupOwnerID);
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadManagedGroupOwnerKeyValuesByManagedGroupOwner"),
					ref retVal,
					new IDataParameter[] {returnValue, managedGroupOwnerIDParam, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupOwnerKeyValues";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupOwnerKeyValue";

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns all Managed Group Owner Key Values.
		/// </summary>
		/// <returns>Flattened dataset of Managed Group Owner Key Values that matches the selection criteria.</returns>
		public static DataSet ReadAllManagedGroupOwnerKeyValues()
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading All Database Managed Group Owner Key Values"));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			DataSet dataSetToReturn = daHelper.ExecuteDataset(
					GetStoredProcName("ReadAllManagedGroupOwnerKeyValues"),
					ref retVal,
					new IDataParameter[] {returnValue, datasetCursor}
					);
			
			dataSetToReturn.DataSetName = "ManagedGroupOwnerKeyValues";
			dataSetToReturn.Tables[0].TableName = "ManagedGroupOwnerKeyValue";

			return dataSetToReturn;
		}

		#endregion

		#region Combined List Methods

		/// <summary>
		/// Returns a managed group tree identified by managed group ID.
		/// </summary>
		/// <param name="managedGroupID">Managed group ID to retrieve.</param>
		/// <returns>Hierarchical dataset containing managed group and all contained members.</returns>
		public static DataSet ReadManagedGroupTreeByID(int managedGroupID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group Tree by ID: {0}", managedGroupID));
			}
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupIDParam = daHelper.GetInputParameter("@pManagedGroupID", DbType.Int32, managedGroupID);
            IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
            IDataParameter datasetCursor2 = daHelper.GetOutputParameterForDataset("@pDatasetCursor2");
			IDataParameter datasetCursor3 = daHelper.GetOutputParameterForDataset("@pDatasetCursor3");
            IDataParameter datasetCursor4 = daHelper.GetOutputParameterForDataset("@pDatasetCursor4");
            IDataParameter datasetCursor5 = daHelper.GetOutputParameterForDataset("@pDatasetCursor5");
            // The five cursors come back as five tables, in the order they are passed. The
            // renaming below depends on that order: groups, members, member keys, owners, owner
            // keys.
            DataSet dataSetToReturn = daHelper.ExecuteDataset(
				GetStoredProcName("ReadManagedGroupTreeByID"),
				ref retVal,
                new IDataParameter[] { returnValue, managedGroupIDParam, datasetCursor, datasetCursor2, datasetCursor3, datasetCursor4, datasetCursor5 }
				);
			
            dataSetToReturn.DataSetName = "ManagedGroups";
            // The first table is named "ManagedGroups", the same as the DataSet itself. The flat
            // reads name their table "ManagedGroup" instead. The relations below look tables up by
            // these exact names.
            dataSetToReturn.Tables[0].TableName = "ManagedGroups";
            dataSetToReturn.Tables[1].TableName = "ManagedGroupMembers";
            dataSetToReturn.Tables[2].TableName = "ManagedGroupMemberKeyValues";
            dataSetToReturn.Tables[3].TableName = "ManagedGroupOwners";
            dataSetToReturn.Tables[4].TableName = "ManagedGroupOwnerKeyValues";

            // Setup the table relationships
            DataRelation newDataRelation;
            // Every relation is Nested, so writing the DataSet as XML puts members and owners
            // inside their group, and key values inside their member or owner.
            newDataRelation = new DataRelation("ManagedGroups_ManagedGroupMembers", dataSetToReturn.Tables["ManagedGroups"].Columns["ManagedGroupID"], dataSetToReturn.Tables["ManagedGroupMembers"].Columns["ManagedGroupID"]);
            newDataRelation.Nested = true;
            // Adding a relation with the default constructor also adds key constraints. A child
            // row whose parent key is absent from the parent table makes this call fail.
            dataSetToReturn.Relations.Add(newDataRelation);
            
            // Member key values hang off members by ManagedGroupMemberID, not directly off the
            // group.
            newDataRelation = new DataRelation("ManagedGroupMembers_ManagedGroupMemberKeyValues", dataSetToReturn.Tables["ManagedGroupMembers"].Columns["ManagedGroupMemberID"], dataSetToReturn.Tables["ManagedGroupMemberKeyValues"].Columns["ManagedGroupMemberID"]);
            newDataRelation.Nested = true;
            dataSetToReturn.Relations.Add(newDataRelation);
            
            // Owners are a second child table of the same group rows, alongside members.
            newDataRelation = new DataRelation("ManagedGroups_ManagedGroupOwners", dataSetToReturn.Tables["ManagedGroups"].Columns["ManagedGroupID"], dataSetToReturn.Tables["ManagedGroupOwners"].Columns["ManagedGroupID"]);
            newDataRelation.Nested = true;
            dataSetToReturn.Relations.Add(newDataRelation);
            
            // Owner key values are linked by ManagedGroupOwnerID, the same way member keys are.
            newDataRelation = new DataRelation("ManagedGroupOwners_ManagedGroupOwnerKeyValues", dataSetToReturn.Tables["ManagedGroupOwners"].Columns["ManagedGroupOwnerID"], dataSetToReturn.Tables["ManagedGroupOwnerKeyValues"].Columns["ManagedGroupOwnerID"]);
            newDataRelation.Nested = true;
            dataSetToReturn.Relations.Add(newDataRelation);

			return dataSetToReturn;
		}

		/// <summary>
		/// Returns a managed group tree identified by managed group JID.
		/// </summary>
		/// <param name="managedGroupJID">Managed group JID to retrieve.</param>
		/// <returns>Hierarchical dataset containing managed group and all contained members.</returns>
		public static DataSet ReadManagedGroupTreeByManagedGroupJID(string managedGroupJID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_ManagedGroups, _myType, String.Format("Reading Database Managed Group Tree by JID: {0}", managedGroupJID));
			}
			DataAccessHelper.ValidateParameterSize("managedGroupJID", managedGroupJID, 200);
			int retVal = 0;
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter managedGroupJIDParam = daHelper.GetInputParameter("@pManagedGroupJID", DbType.String, managedGroupJID);
            IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
            IDataParameter datasetCursor2 = daHelper.GetOutputParameterForDataset("@pDatasetCursor2");
            IDataParameter datasetCursor3 = daHelper.GetOutputParameterForDataset("@pDatasetCursor3");
            IDataParameter datasetCursor4 = daHelper.GetOutputParameterForDataset("@pDatasetCursor4");
            IDataParameter datasetCursor5 = daHelper.GetOutputParameterForDataset("@pDatasetCursor5");
            // This call must return exactly the same five-table layout as the by-ID tree. The
            // naming and relations below repeat that method step for step.
            DataSet dataSetToReturn = daHelper.ExecuteDataset(
				GetStoredProcName("ReadManagedGroupTreeByManagedGroupJID"),
				ref retVal,
                new IDataParameter[] { returnValue, managedGroupJIDParam, datasetCursor, datasetCursor2, datasetCursor3, datasetCursor4, datasetCursor5 }
				);

            dataSetToReturn.DataSetName = "ManagedGroups";
            // The tables must be renamed before the relations are built, because the relations
            // look tables up by name.
            dataSetToReturn.Tables[0].TableName = "ManagedGroups";
            dataSetToReturn.Tables[1].TableName = "ManagedGroupMembers";
            dataSetToReturn.Tables[2].TableName = "ManagedGroupMemberKeyValues";
            dataSetToReturn.Tables[3].TableName = "ManagedGroupOwners";
            dataSetToReturn.Tables[4].TableName = "ManagedGroupOwnerKeyValues";

            // Setup the table relationships
            DataRelation newDataRelation;
            // The relation names and nesting are the same as in the by-ID tree, so both methods
            // produce identical XML shapes.
            newDataRelation = new DataRelation("ManagedGroups_ManagedGroupMembers", dataSetToReturn.Tables["ManagedGroups"].Columns["ManagedGroupID"], dataSetToReturn.Tables["ManagedGroupMembers"].Columns["ManagedGroupID"]);
            newDataRelation.Nested = true;
            dataSetToReturn.Relations.Add(newDataRelation);
            
            newDataRelation = new DataRelation("ManagedGroupMembers_ManagedGroupMemberKeyValues", dataSetToReturn.Tables["ManagedGroupMembers"].Columns["ManagedGroupMemberID"], dataSetToReturn.Tables["ManagedGroupMemberKeyValues"].Columns["ManagedGroupMemberID"]);
            newDataRelation.Nested = true;
            dataSetToReturn.Relations.Add(newDataRelation);
            
            newDataRelation = new DataRelation("ManagedGroups_ManagedGroupOwners", dataSetToReturn.Tables["ManagedGroups"].Columns["ManagedGroupID"], dataSetToReturn.Tables["ManagedGroupOwners"].Columns["ManagedGroupID"]);
            newDataRelation.Nested = true;
            dataSetToReturn.Relations.Add(newDataRelation);
            
            newDataRelation = new DataRelation("ManagedGroupOwners_ManagedGroupOwnerKeyValues", dataSetToReturn.Tables["ManagedGroupOwners"].Columns["ManagedGroupOwnerID"], dataSetToReturn.Tables["ManagedGroupOwnerKeyValues"].Columns["ManagedGroupOwnerID"]);
            newDataRelation.Nested = true;
            dataSetToReturn.Relations.Add(newDataRelation);

			return dataSetToReturn;
		}

		#endregion

        /// <summary>
        /// Gets the name of the stored proc.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <returns>The name of the stored procedure</returns>
        private static string GetStoredProcName(string methodName)
        {
            // Every stored procedure name in this class comes from this method. The database type
            // alone decides both the name and whether a schema prefix is used.
            DataSourcesEnum dataSource = daHelperType;
            string storedProcPrefix = string.Empty;
            // Only SQL Server names get the "dbo." schema prefix. PostgreSQL and MySQL use the
            // same bare names without a schema.
            if (dataSource == DataSourcesEnum.MSSQLServer)
            {
                storedProcPrefix = "dbo.";
            }
            else
            {
                storedProcPrefix = string.Empty;
            }
 
            // SQL Server, PostgreSQL and MySQL share one table of names. Oracle uses its own
            // package-qualified names. Any other data source throws.
            switch (dataSource)
            {
                case DataSourcesEnum.MSSQLServer:
                case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
                    // Each key is the name the public method passes in, not the procedure name. A
                    // new method needs a case here and a matching case in the Oracle table.
                    switch (methodName)
                    {
                        #region Managed Groups

                        case "CreateManagedGroup":
                            return storedProcPrefix + "PRC_InsertManagedGroup";
                        case "CreateManagedGroupRoleMemberOwner":
                            return storedProcPrefix + "PRC_InsertManagedGroupRoleMemberOwner";
                        case "UpdateManagedGroupByID":
                            return storedProcPrefix + "PRC_UpdateManagedGroupByID";
                        case "UpdateManagedGroupByManagedGroupJID":
                            return storedProcPrefix + "PRC_UpdateManagedGroupByManagedGroupJID";
                        case "DeleteManagedGroupByID":
                            return storedProcPrefix + "PRC_DeleteManagedGroupByID";
                        case "DeleteManagedGroupByManagedGroupJID":
                            return storedProcPrefix + "PRC_DeleteManagedGroupByManagedGroupJID";
                        case "ReadManagedGroupByID":
                            return storedProcPrefix + "PRC_ReadManagedGroupByID";
                        case "ReadManagedGroupByManagedGroupJID":
                            return storedProcPrefix + "PRC_ReadManagedGroupByManagedGroupJID";
                        case "ReadManagedGroupsByDomain":
                            return storedProcPrefix + "PRC_ReadManagedGroupsByDomain";
                        case "ReadManagedGroupsByContainedManagedGroupJID":
                            return storedProcPrefix + "PRC_ReadManagedGroupsByContainedManagedGroupJID";
                        case "ReadManagedGroupsByContainedUserJID":
                            return storedProcPrefix + "PRC_ReadManagedGroupsByContainedUserJID";
                        case "ReadManagedGroupsByContainedRoleName":
                            return storedProcPrefix + "PRC_ReadManagedGroupsByContainedRoleName";
                        // The procedure name has a "List" suffix that the method key does not
                        // have.
                        case "ReadManagedGroupsByContainedRoleNames":
                            return storedProcPrefix + "PRC_ReadManagedGroupsByContainedRoleNamesList";
                        // "ReadAllManagedGroups" maps to the plural table-read procedure, not to a
                        // name with "All" in it.
                        case "ReadAllManagedGroups":
                            return storedProcPrefix + "PRC_ReadManagedGroups";

                        #endregion

                        #region Managed Group Members

                        case "CreateManagedGroupMember":
                            return storedProcPrefix + "PRC_InsertManagedGroupMember";
                        case "UpdateManagedGroupMember":
                            return storedProcPrefix + "PRC_UpdateManagedGroupMember";
                        case "DeleteManagedGroupMember":
                            return storedProcPrefix + "PRC_DeleteManagedGroupMember";
                        case "ReadManagedGroupMemberByID":
                            return storedProcPrefix + "PRC_ReadManagedGroupMemberByID";
                        // The procedure name ends in "ManagedGroupID", while the method key ends
                        // in "ManagedGroup".
                        case "ReadManagedGroupMembersByManagedGroup":
                            return storedProcPrefix + "PRC_ReadManagedGroupMembersByManagedGroupID";
                        case "ReadAllManagedGroupMembers":
                            return storedProcPrefix + "PRC_ReadManagedGroupMembers";

                        #endregion

                        #region Managed Group Owners

                        case "CreateManagedGroupOwner":
                            return storedProcPrefix + "PRC_InsertManagedGroupOwner";
                        case "UpdateManagedGroupOwner":
                            return storedProcPrefix + "PRC_UpdateManagedGroupOwner";
                        case "DeleteManagedGroupOwner":
                            return storedProcPrefix + "PRC_DeleteManagedGroupOwner";
                        case "ReadManagedGroupOwnerByID":
                            return storedProcPrefix + "PRC_ReadManagedGroupOwnerByID";
                        case "ReadManagedGroupOwnersByManagedGroup":
                            return storedProcPrefix + "PRC_ReadManagedGroupOwnersByManagedGroupID";
                        case "ReadAllManagedGroupOwners":
                            return storedProcPrefix + "PRC_ReadManagedGroupOwners";

                        #endregion

                        #region Managed Group Member Key Values

                        case "CreateManagedGroupMemberKeyValue":
                            return storedProcPrefix + "PRC_InsertManagedGroupMemberKeyValue";
                        case "UpdateManagedGroupMemberKeyShortValueByID":
                            return storedProcPrefix + "PRC_UpdateManagedGroupMemberKeyShortValueByID";
                        case "UpdateManagedGroupMemberKeyLongValueByID":
                            return storedProcPrefix + "PRC_UpdateManagedGroupMemberKeyLongValueByID";
                        // Key-name lookups map to procedures ending in "ByKeyName", not "ByKey".
                        case "UpdateManagedGroupMemberKeyShortValueByKey":
                            return storedProcPrefix + "PRC_UpdateManagedGroupMemberKeyShortValueByKeyName";
                        case "UpdateManagedGroupMemberKeyLongValueByKey":
                            return storedProcPrefix + "PRC_UpdateManagedGroupMemberKeyLongValueByKeyName";
                        case "DeleteManagedGroupMemberKeyValueByID":
                            return storedProcPrefix + "PRC_DeleteManagedGroupMemberKeyValueByID";
                        case "DeleteManagedGroupMemberKeyValueByKey":
                            return storedProcPrefix + "PRC_DeleteManagedGroupMemberKeyValueByKeyName";
                        case "ReadManagedGroupMemberKeyValueByID":
                            return storedProcPrefix + "PRC_ReadManagedGroupMemberKeyValueByID";
                        case "ReadManagedGroupMemberKeyValueByKey":
                            return storedProcPrefix + "PRC_ReadManagedGroupMemberKeyValueByKeyName";
                        case "ReadManagedGroupMemberKeyValuesByManagedGroupMember":
                            return storedProcPrefix + "PRC_ReadManagedGroupMemberKeyValuesByManagedGroupMember";
                        case "ReadAllManagedGroupMemberKeyValues":
                            return storedProcPrefix + "PRC_ReadManagedGroupMemberKeyValues";

                        #endregion

                        #region Managed Group Owner Key Values

                        case "CreateManagedGroupOwnerKeyValue":
                            return storedProcPrefix + "PRC_InsertManagedGroupOwnerKeyValue";
                        case "UpdateManagedGroupOwnerKeyShortValueByID":
                            return storedProcPrefix + "PRC_UpdateManagedGroupOwnerKeyShortValueByID";
                        case "UpdateManagedGroupOwnerKeyLongValueByID":
                            return storedProcPrefix + "PRC_UpdateManagedGroupOwnerKeyLongValueByID";
                        case "UpdateManagedGroupOwnerKeyShortValueByKey":
                            return storedProcPrefix + "PRC_UpdateManagedGroupOwnerKeyShortValueByKeyName";
                        case "UpdateManagedGroupOwnerKeyLongValueByKey":
                            return storedProcPrefix + "PRC_UpdateManagedGroupOwnerKeyLongValueByKeyName";
                        case "DeleteManagedGroupOwnerKeyValueByID":
                            return storedProcPrefix + "PRC_DeleteManagedGroupOwnerKeyValueByID";
                        case "DeleteManagedGroupOwnerKeyValueByKey":
                            return storedProcPrefix + "PRC_DeleteManagedGroupOwnerKeyValueByKeyName";
                        case "ReadManagedGroupOwnerKeyValueByID":
                            return storedProcPrefix + "PRC_ReadManagedGroupOwnerKeyValueByID";
                        case "ReadManagedGroupOwnerKeyValueByKey":
                            return storedProcPrefix + "PRC_ReadManagedGroupOwnerKeyValueByKeyName";
                        case "ReadManagedGroupOwnerKeyValuesByManagedGroupOwner":
                            return storedProcPrefix + "PRC_ReadManagedGroupOwnerKeyValuesByManagedGroupOwner";
                        case "ReadAllManagedGroupOwnerKeyValues":
                            return storedProcPrefix + "PRC_ReadManagedGroupOwnerKeyValues";

                        #endregion

                        #region Combined List Methods

                        case "ReadManagedGroupTreeByID":
                            return storedProcPrefix + "PRC_ReadManagedGroupTreeByID";
                        case "ReadManagedGroupTreeByManagedGroupJID":
                            return storedProcPrefix + "PRC_ReadManagedGroupTreeByManagedGroupJID";

                        #endregion

                        // An unknown method name returns an empty string instead of throwing. The
                        // caller then runs a command with no procedure name, so it fails later and
                        // further from the cause.
                        default:
                            return string.Empty;
                    }
			// Oracle procedures sit in per-entity packages, and many names are shortened forms of
			// the SQL names. Changes here must match the deployed package exactly.
			case DataSourcesEnum.Oracle:
				switch (methodName)
				{
					#region Managed Groups

					case "CreateManagedGroup":
						return "PKG_MANAGED_GROUP_PROCS.PRC_InsManagedGroup";
					case "CreateManagedGroupRoleMemberOwner":
						return "PKG_MANAGED_GROUP_PROCS.PRC_InsManGroupRoleMemOwner";
					case "UpdateManagedGroupByID":
						return "PKG_MANAGED_GROUP_PROCS.PRC_UpdManagedGroup";
					case "UpdateManagedGroupByManagedGroupJID":
						return "PKG_MANAGED_GROUP_PROCS.PRC_UpdManagedGroupByJID";
					case "DeleteManagedGroupByID":
						return "PKG_MANAGED_GROUP_PROCS.PRC_DelManagedGroup";
					case "DeleteManagedGroupByManagedGroupJID":
						return "PKG_MANAGED_GROUP_PROCS.PRC_DelManagedGroupByJID";
					case "ReadManagedGroupByID":
						return "PKG_MANAGED_GROUP_PROCS.PRC_ReadManagedGroupByID";
					case "ReadManagedGroupByManagedGroupJID":
						return "PKG_MANAGED_GROUP_PROCS.PRC_ReadManagedGroupByJID";
					case "ReadManagedGroupsByDomain":
						return "PKG_MANAGED_GROUP_PROCS.PRC_ReadManagedGroupsByDomain";
					case "ReadManagedGroupsByContainedManagedGroupJID":
						return "PKG_MANAGED_GROUP_PROCS.PRC_ReadManGroupsByMemGroupJID";
					case "ReadManagedGroupsByContainedUserJID":
						return "PKG_MANAGED_GROUP_PROCS.PRC_ReadManGroupsByMemUserJID";
					case "ReadManagedGroupsByContainedRoleName":
						return "PKG_MANAGED_GROUP_PROCS.PRC_ReadManGroupsByMemRoleName";
					case "ReadManagedGroupsByContainedRoleNames":
						return "PKG_MANAGED_GROUP_PROCS.PRC_ReadManGroupsByMemRoles";
					case "ReadAllManagedGroups":
						return "PKG_MANAGED_GROUP_PROCS.PRC_ReadAllManagedGroups";

					#endregion

					#region Managed Group Members

					case "CreateManagedGroupMember":
						return "PKG_MANAGED_GROUP_MEMBER_PROCS.PRC_InsManagedGroupMember";
					case "UpdateManagedGroupMember":
						return "PKG_MANAGED_GROUP_MEMBER_PROCS.PRC_UpdManagedGroupMember";
					case "DeleteManagedGroupMember":
						return "PKG_MANAGED_GROUP_MEMBER_PROCS.PRC_DelManagedGroupMember";
					case "ReadManagedGroupMemberByID":
						return "PKG_MANAGED_GROUP_MEMBER_PROCS.PRC_ReadManagedGroupMemberByID";
					case "ReadManagedGroupMembersByManagedGroup":
						return "PKG_MANAGED_GROUP_MEMBER_PROCS.PRC_ReadManGroupMembersByGroup";
					case "ReadAllManagedGroupMembers":
						return "PKG_MANAGED_GROUP_MEMBER_PROCS.PRC_ReadAllManagedGroupMembers";

					#endregion

					#region Managed Group Owners

					case "CreateManagedGroupOwner":
						return "PKG_MANAGED_GROUP_OWNER_PROCS.PRC_InsManagedGroupOwner";
					case "UpdateManagedGroupOwner":
						return "PKG_MANAGED_GROUP_OWNER_PROCS.PRC_UpdManagedGroupOwner";
					case "DeleteManagedGroupOwner":
						return "PKG_MANAGED_GROUP_OWNER_PROCS.PRC_DelManagedGroupOwner";
					case "ReadManagedGroupOwnerByID":
						return "PKG_MANAGED_GROUP_OWNER_PROCS.PRC_ReadManagedGroupOwnerByID";
					case "ReadManagedGroupOwnersByManagedGroup":
						return "PKG_MANAGED_GROUP_OWNER_PROCS.PRC_ReadManGroupOwnersByGroup";
					case "ReadAllManagedGroupOwners":
						return "PKG_MANAGED_GROUP_OWNER_PROCS.PRC_ReadAllManagedGroupOwners";

					#endregion

					#region Managed Group Member Key Values

					case "CreateManagedGroupMemberKeyValue":
						return "PKG_MAN_GRP_MEMBER_KEYS_PROCS.PRC_InsManagedGroupMemberKey";
					case "UpdateManagedGroupMemberKeyShortValueByID":
						return "PKG_MAN_GRP_MEMBER_KEYS_PROCS.PRC_UpdManGroupMemberKeyShort";
					case "UpdateManagedGroupMemberKeyLongValueByID":
						return "PKG_MAN_GRP_MEMBER_KEYS_PROCS.PRC_UpdManGroupMemberKeyLong";
					case "UpdateManagedGroupMemberKeyShortValueByKey":
						return "PKG_MAN_GRP_MEMBER_KEYS_PROCS.PRC_UpdManGrpMemKeyShortByName";
					case "UpdateManagedGroupMemberKeyLongValueByKey":
						return "PKG_MAN_GRP_MEMBER_KEYS_PROCS.PRC_UpdManGrpMemKeyLongByName";
					case "DeleteManagedGroupMemberKeyValueByID":
						return "PKG_MAN_GRP_MEMBER_KEYS_PROCS.PRC_DelManGroupMemberKey";
					case "DeleteManagedGroupMemberKeyValueByKey":
						return "PKG_MAN_GRP_MEMBER_KEYS_PROCS.PRC_DelManGroupMemberKeyByName";
					case "ReadManagedGroupMemberKeyValueByID":
						return "PKG_MAN_GRP_MEMBER_KEYS_PROCS.PRC_ReadManGrpMemKeyByID";
					case "ReadManagedGroupMemberKeyValueByKey":
						return "PKG_MAN_GRP_MEMBER_KEYS_PROCS.PRC_ReadManGrpMemKeyByName";
					case "ReadManagedGroupMemberKeyValuesByManagedGroupMember":
						return "PKG_MAN_GRP_MEMBER_KEYS_PROCS.PRC_ReadManGrpMemKeysByMember";
					case "ReadAllManagedGroupMemberKeyValues":
						return "PKG_MAN_GRP_MEMBER_KEYS_PROCS.PRC_ReadAllManGrpMemKeys";

					#endregion

					#region Managed Group Owner Key Values

					case "CreateManagedGroupOwnerKeyValue":
						return "PKG_MAN_GRP_OWNER_KEYS_PROCS.PRC_InsManagedGroupOwnerKey";
					case "UpdateManagedGroupOwnerKeyShortValueByID":
						return "PKG_MAN_GRP_OWNER_KEYS_PROCS.PRC_UpdManGroupOwnerKeyShort";
					case "UpdateManagedGroupOwnerKeyLongValueByID":
						return "PKG_MAN_GRP_OWNER_KEYS_PROCS.PRC_UpdManGroupOwnerKeyLong";
					case "UpdateManagedGroupOwnerKeyShortValueByKey":
						return "PKG_MAN_GRP_OWNER_KEYS_PROCS.PRC_UpdManGrpOwnKeyShortByName";
					case "UpdateManagedGroupOwnerKeyLongValueByKey":
						return "PKG_MAN_GRP_OWNER_KEYS_PROCS.PRC_UpdManGrpOwnKeyLongByName";
					case "DeleteManagedGroupOwnerKeyValueByID":
						return "PKG_MAN_GRP_OWNER_KEYS_PROCS.PRC_DelManGroupOwnerKey";
					case "DeleteManagedGroupOwnerKeyValueByKey":
						return "PKG_MAN_GRP_OWNER_KEYS_PROCS.PRC_DelManGroupOwnerKeyByName";
					case "ReadManagedGroupOwnerKeyValueByID":
						return "PKG_MAN_GRP_OWNER_KEYS_PROCS.PRC_ReadManGrpOwnKeyByID";
					case "ReadManagedGroupOwnerKeyValueByKey":
						return "PKG_MAN_GRP_OWNER_KEYS_PROCS.PRC_ReadManGrpOwnKeyByName";
					case "ReadManagedGroupOwnerKeyValuesByManagedGroupOwner":
						return "PKG_MAN_GRP_OWNER_KEYS_PROCS.PRC_ReadManGrpOwnKeysByOwner";
					case "ReadAllManagedGroupOwnerKeyValues":
						return "PKG_MAN_GRP_OWNER_KEYS_PROCS.PRC_ReadAllManGrpOwnKeys";

					#endregion

					#region Combined List Methods

					case "ReadManagedGroupTreeByID":
						return "PKG_MANAGED_GROUP_PROCS.PRC_ReadManagedGroupTreeByID";
					case "ReadManagedGroupTreeByManagedGroupJID":
						return "PKG_MANAGED_GROUP_PROCS.PRC_ReadManagedGroupTreeByJID";

					#endregion

					// Same as above: an unknown method name returns an empty string for Oracle
					// too.
					default:
						return string.Empty;
				}
				// Only reached when the configured data source is none of the four handled here.
				default:
					throw new InvalidDataSourceException(methodName);
            }
        }
		#endregion

	}
}
