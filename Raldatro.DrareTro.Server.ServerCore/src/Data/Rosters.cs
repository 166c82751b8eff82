using System;
using System.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
	[Traceable(TraceLevel.Verbose)]
	public class Rosters : DataAccessLibraryBase
	{
		private const string TRACE_CATEGORY_Rosters = "Server_Data_Rosters";

		private static Type _myType = typeof(Rosters);

		#region Table: Roster Methods
		///<summary>Create a new Roster</summary>
		/// <param name="rosterOwnerJID">The Roster Owner's JID</param>
		/// <returns>A 1 when the operation succeeds.  0 if insufficient arguments, otherwise an exception is thrown</returns>
		public static int CreateRoster(string rosterOwnerJID)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Creating new Database Roster for UserJID: {0}", rosterOwnerJID);

			// Length is checked here so an oversized JID fails before any parameter is built or
			// the database is reached; 200 must match the procedure's column size.
			DataAccessHelper.ValidateParameterSize( "rosterOwnerJID", rosterOwnerJID, 200 );

			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter rosterOwnerJIDParameter = daHelper.GetInputParameter("@pRosterOwnerJID", DbType.String, rosterOwnerJID);
			// The new roster ID is written to this output parameter, but only the return value is
			// passed back to the caller.
			IDataParameter rosterIDParameter = daHelper.GetOutputParameter("@pRosterID", DbType.Int32);
	
			// The stored procedure's return value comes back as retVal; 0 is treated as an
			// argument error and thrown, so callers never see 0 from this method.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("CreateRoster"),returnParameter,rosterOwnerJIDParameter,rosterIDParameter);
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("CreateRoster");
			}

			return retVal;

		}

		///<summary>Update a Roster</summary>
		/// <param name="rosterID">The Roster ID</param>
		/// <param name="rosterOwnerJID">The Roster Owner's JID</param>
		/// <returns>A 1 when the operation succeeds.  0 if insufficient arguments, otherwise an exception is thrown</returns>
		public static int UpdateRoster(int rosterID, string rosterOwnerJID)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Updating Database Roster: {0}", rosterID);

			DataAccessHelper.ValidateParameterSize( "rosterOwnerJID", rosterOwnerJID, 200 );

			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter rosterIDParameter = daHelper.GetInputParameter("@pRosterID", DbType.Int32, rosterID);
			IDataParameter rosterOwnerJIDParameter = daHelper.GetInputParameter("@pRosterOwnerJID", DbType.String, rosterOwnerJID);

			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateRoster"),returnParameter,rosterIDParameter,rosterOwnerJIDParameter);
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateRoster");
			}

			return retVal;

		}

		///<summary>Delete a Roster</summary>
		/// <param name="rosterID">The Roster ID </param>
		/// <returns>A 1 when the operation succeeds.  0 if insufficient arguments, otherwise an exception is thrown</returns>
		public static int DeleteRoster(int rosterID)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Deleting Database Roster: {0}", rosterID);

			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter rosterIDParameter = daHelper.GetInputParameter("@pRosterID", DbType.Int32, rosterID);

			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteRoster"),returnParameter,rosterIDParameter);
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("DeleteRoster");
			}

			return retVal;

		}
		#endregion

		#region Table: RosterUser Methods

		// In most cases you don't want to use this method.  In most cases you want to use CreateRosterUserAndGroup() method instead.
		///<summary>Create a new Roster User</summary>
		/// <param name="rosterID">The Roster ID</param>
		/// <param name="subscribeType">The User's subscription type: 'both','from','none','remove','to'</param>
		/// <param name="userJID">The User's JID</param>/// <param name="userName">The User's Name</param>
		public static int CreateRosterUser(int rosterID, string subscribeType, string userJID, string userName)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Creating new Database Roster User for Roster: {0}, and UserJID: {1}", rosterID, userJID);

			DataAccessHelper.ValidateParameterSize( "subscribeType", subscribeType, 10 );
			DataAccessHelper.ValidateParameterSize( "userJID", userJID, 200 );
			DataAccessHelper.ValidateParameterSize( "userName", userName, 100 );

			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter rosterIDParameter = daHelper.GetInputParameter("@pRosterID", DbType.Int32, rosterID);
			IDataParameter subscribeTypeParameter = daHelper.GetInputParameter("@pSubscribeType", DbType.String, subscribeType);
			IDataParameter userJIDParameter = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			// An empty name is sent as DBNull so the database stores NULL rather than an empty
			// string; a null userName throws here on Equals before the call.
			IDataParameter userNameParameter = daHelper.GetInputParameter("@pUserName", DbType.String, ((userName.Equals(String.Empty)) ? System.DBNull.Value : (object) userName));
			IDataParameter rosterUserIDParameter = daHelper.GetOutputParameter("@pRosterUserID", DbType.Int32);
	
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("CreateRosterUser"), returnParameter, rosterIDParameter, subscribeTypeParameter, userJIDParameter, userNameParameter, rosterUserIDParameter);
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("CreateRosterUser");
			}

			return retVal;
		}

		// In most cases you don't want to use this method.  In most cases you want to use CreateRosterUserAndGroup() method instead.
		///<summary>Create a new Roster User</summary>
		/// <param name="rosterID">The Roster ID</param>
		/// <param name="subscribeType">The User's subscription type: 'both','from','none','remove','to'</param>
		/// <param name="userJID">The User's JID</param>
		public static int CreateRosterUser(int rosterID, string subscribeType, string userJID)
		{
			// Passing String.Empty routes through the DBNull branch of the full overload, so the
			// entry is created with no name.
			return CreateRosterUser( rosterID, subscribeType, userJID, String.Empty );
		}

		///<summary>Create both a new Roster User, and a Roster User Group</summary>
		/// <param name="rosterID">The Roster ID</param>
		/// <param name="subscribeType">The User's subscription type: 'both','from','none','remove','to'</param>
		/// <param name="userJID">The User's JID</param>
		/// <param name="userName">The User's Name</param>
		/// <param name="groupName">The Group's Name</param>
		public static int CreateRosterUserAndGroup(int rosterID, string subscribeType, string userJID, string userName, string groupName)
		{
			// All four sizes are checked up front so a bad group name fails before the roster user
			// is inserted, rather than leaving an entry without its group.
			DataAccessHelper.ValidateParameterSize( "subscribeType", subscribeType, 10 );
			DataAccessHelper.ValidateParameterSize( "userJID", userJID, 200 );
			DataAccessHelper.ValidateParameterSize( "userName", userName, 100 );
			DataAccessHelper.ValidateParameterSize( "groupName", groupName, 100 );

			// create roster user
			int retValRosterUser = CreateRosterUser( rosterID, subscribeType, userJID, userName );
			int retVal = retValRosterUser;
			// A return of 101 or more is taken as the new roster user's ID and passed on as the
			// group's rosterUserID; anything lower is returned unchanged and no group is created.
			if ( retValRosterUser >= 101 )
			{
				// created roster user, create groupname assigned to roster user
				int retValRosterUserGroup = CreateRosterUserGroup( retValRosterUser, groupName );
				// If the group insert returns below 101 its value replaces the roster user result,
				// but the roster user already created stays in place.
				if ( retValRosterUserGroup < 101 )
				{
					// error creating roster user group, return this error
					retVal = retValRosterUserGroup;
				}
			}

			return retVal;
		}

		///<summary>Create both a new Roster User, and a Roster User Group</summary>
		/// <param name="rosterID">The Roster ID</param>
		/// <param name="subscribeType">The User's subscription type: 'both','from','none','remove','to'</param>
		/// <param name="userJID">The User's JID</param>
		/// <param name="groupName">The Group's Name</param>
		public static int CreateRosterUserAndGroup(int rosterID, string subscribeType, string userJID, string groupName)
		{
			return CreateRosterUserAndGroup(rosterID, subscribeType, userJID, String.Empty, groupName);
		}

		///<summary>Update a Roster User</summary>
		/// <param name="rosterUserID">The Roster User ID</param>
		/// <param name="rosterID">The Roster ID</param>
		/// <param name="subscribeType">The User's subscription type: 'both','from','none','remove','to'</param>
		/// <param name="userJID">The User's JID</param>/// <param name="userName">The User's Name</param>
		/// <returns>A 1 when the operation succeeds.  0 if insufficient arguments, otherwise an exception is thrown</returns>
		public static int UpdateRosterUser(int rosterUserID, int rosterID, string subscribeType, string userJID, string userName, bool pendingIn, bool pendingOut)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Updating Database Roster User: {0}", rosterUserID);

			DataAccessHelper.ValidateParameterSize( "subscribeType", subscribeType, 10 );
			DataAccessHelper.ValidateParameterSize( "userJID", userJID, 200 );
			DataAccessHelper.ValidateParameterSize( "userName", userName, 100 );

			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter rosterUserIDParameter = daHelper.GetInputParameter("@pRosterUserID", DbType.Int32, rosterUserID);
			IDataParameter rosterIDParameter = daHelper.GetInputParameter("@pRosterID", DbType.Int32, rosterID);
			IDataParameter subscribeTypeParameter = daHelper.GetInputParameter("@pSubscribeType", DbType.String, subscribeType);
			IDataParameter userJIDParameter = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			// Same empty-to-DBNull rule as on create, so clearing a name with String.Empty sets
			// the column to NULL.
			IDataParameter userNameParameter = daHelper.GetInputParameter("@pUserName", DbType.String, ((userName.Equals(String.Empty)) ? System.DBNull.Value : (object) userName));
			// The pending flags are always written, so callers must pass the current values to
			// keep them unchanged.
			IDataParameter parmPendingIn = daHelper.GetInputParameter("@pPendingIn", DbType.Boolean, pendingIn);
			IDataParameter parmPendingOut = daHelper.GetInputParameter("@pPendingOut", DbType.Boolean, pendingOut);


			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateRosterUser"), returnParameter, rosterUserIDParameter, rosterIDParameter, subscribeTypeParameter, userJIDParameter, userNameParameter,parmPendingIn, parmPendingOut);
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateRosterUser");
			}

			return retVal;
		}

		///<summary>Update a Roster User</summary>
		/// <param name="rosterUserID">The Roster User ID</param>
		/// <param name="rosterID">The Roster ID</param>
		/// <param name="subscribeType">The User's subscription type: 'both','from','none','remove','to'</param>
		/// <param name="userJID">The User's JID</param>
		/// <returns>A 1 when the operation succeeds.  0 if insufficient arguments, otherwise an exception is thrown</returns>
		public static int UpdateRosterUser(int rosterUserID, int rosterID, string subscribeType, string userJID, bool pendingIn, bool pendingOut)
		{
			return UpdateRosterUser( rosterUserID, rosterID, subscribeType, userJID, String.Empty, pendingIn, pendingOut );
		}

		///<summary>Update a Roster User's JID and Name</summary>
		/// <param name="rosterUserID">The Roster User ID</param>
		/// <param name="rosterID">The Roster ID</param>
		/// <param name="userJID">The User's JID</param>
		/// <param name="userName">The User's Name</param>
		public static int UpdateRosterUserJIDName(int rosterUserID, int rosterID, string userJID, string userName)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Updating Database Roster User JID and Name: {0}", rosterUserID);

			DataAccessHelper.ValidateParameterSize( "userJID", userJID, 200 );
			DataAccessHelper.ValidateParameterSize( "userName", userName, 100 );

			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter rosterUserIDParameter = daHelper.GetInputParameter("@pRosterUserID", DbType.Int32, rosterUserID);
			IDataParameter rosterIDParameter = daHelper.GetInputParameter("@pRosterID", DbType.Int32, rosterID);
			IDataParameter userJIDParameter = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			// Sends NULL for an empty name, so calling the three-argument overload clears any
			// stored name.
			IDataParameter userNameParameter = daHelper.GetInputParameter("@pUserName", DbType.String, ((userName.Equals(String.Empty)) ? System.DBNull.Value : (object) userName));

			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateRosterUserJIDName"), returnParameter, rosterUserIDParameter, rosterIDParameter, userJIDParameter, userNameParameter);
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateRosterUserJIDName");
			}

			return retVal;
		}

		///<summary>Update a Roster User's JID</summary>
		/// <param name="rosterUserID">The Roster User ID</param>
		/// <param name="rosterID">The Roster ID</param>
		/// <param name="userJID">The User's JID</param>
		public static int UpdateRosterUserJIDName(int rosterUserID, int rosterID, string userJID)
		{
			return UpdateRosterUserJIDName( rosterUserID, rosterID, userJID, String.Empty );
		}

		///<summary>Delete a Roster User</summary>
		/// <param name="rosterUserID">The Roster User ID</param>
		/// <returns>A 1 when the operation succeeds.  0 if insufficient arguments, otherwise an exception is thrown</returns>
		public static int DeleteRosterUser(int rosterUserID)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Deleting Database Roster User: {0}", rosterUserID);

			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter rosterUserIDParameter = daHelper.GetInputParameter("@pRosterUserID", DbType.Int32, rosterUserID);

			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteRosterUser"),returnParameter,rosterUserIDParameter);
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("DeleteRosterUser");
			}

			return retVal;

		}

		///<summary>Read all Roster Users based on a User's JID</summary>
		/// <param name="userJID">The User's JID</param>
		/// <returns>DataSet of Roster Users</returns>
		public static DataSet ReadRosterUsersByUserJID(string userJID)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Reading Database Roster Users for UserJID: {0}", userJID);

			DataAccessHelper.ValidateParameterSize( "userJID", userJID, 200 );

			int rowCount = 0;
			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter userJIDParameter = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			// The rows come back through this cursor parameter, which the helper uses to fill the
			// dataset.
			IDataParameter datasetParameter = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet dataset = daHelper.ExecuteDataset(GetStoredProcName("ReadRosterUsersByUserJID"), ref rowCount, returnParameter, userJIDParameter, datasetParameter);
			dataset.DataSetName = "RosterUsers";
			// Tables[0] assumes the procedure always yields at least one result table; the names
			// set here are what callers and any XML output see.
			dataset.Tables[ 0 ].TableName = "RosterUser";

			return dataset;
		}

		///<summary>Read all Roster Users which a given user is associated with the pending In or Out flag</summary>
		/// <param name="userJID">The User's JID</param>
		/// <returns>dataset containing a single table, and single Rosters Element corresponding to the user's jid</returns>

		public static DataSet ReadRosterOwnersWithUserPending(string userJID){
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Reading Database Rosters containing UserJID: {0}", userJID);

			DataAccessHelper.ValidateParameterSize( "userJID", userJID, 200 );

			int rowCount = 0;
			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter userJIDParameter = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter datasetParameter = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet dataset = daHelper.ExecuteDataset(GetStoredProcName("ReadRosterOwnersWithUserPending"), ref rowCount, returnParameter, userJIDParameter, datasetParameter);
			dataset.DataSetName = "Rosters";
			// Renamed so the set reads as Rosters/Roster, the shape the summary describes for
			// callers.
			dataset.Tables[ 0 ].TableName = "Roster";

			return dataset;
		}
		#endregion

		#region Table: RosterUserGroup Methods
		///<summary>Create a new Roster User Group</summary>
		/// <param name="rosterUserID">The Roster User ID</param>
		/// <param name="groupName">The Group Name</param>
		public static int CreateRosterUserGroup(int rosterUserID, string groupName)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Creating new Database Roster User Group for Roster User: {0}", rosterUserID);

			DataAccessHelper.ValidateParameterSize( "groupName", groupName, 100 );

			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter rosterUserIDParameter = daHelper.GetInputParameter("@pRosterUserID", DbType.Int32, rosterUserID);
			IDataParameter groupNameParameter = daHelper.GetInputParameter("@pGroupName", DbType.String, groupName);
			IDataParameter rosterUserGroupIDParameter = daHelper.GetOutputParameter("@pRosterUserGroupID", DbType.Int32);
	
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("CreateRosterUserGroup"),returnParameter,rosterUserIDParameter,groupNameParameter,rosterUserGroupIDParameter);
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("CreateRosterUserGroup");
			}

			return retVal;
		}

		///<summary>Update a Roster User Group</summary>
		/// <param name="rosterUserGroupID">The Roster User Group ID</param>
		/// <param name="rosterUserID">The Roster User ID</param>
		/// <param name="groupName">The Group Name</param>
		public static int UpdateRosterUserGroup(int rosterUserGroupID, int rosterUserID, string groupName)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Updating Database Roster User Group: {0}", rosterUserGroupID);

			DataAccessHelper.ValidateParameterSize( "groupName", groupName, 100 );

			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter rosterUserGroupIDParameter = daHelper.GetInputParameter("@pRosterUserGroupID", DbType.Int32, rosterUserGroupID);
			IDataParameter rosterUserIDParameter = daHelper.GetInputParameter("@pRosterUserID", DbType.Int32, rosterUserID);
			IDataParameter groupNameParameter = daHelper.GetInputParameter("@pGroupName", DbType.String, groupName);

			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateRosterUserGroup"),returnParameter,rosterUserGroupIDParameter,rosterUserIDParameter,groupNameParameter);
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("UpdateRosterUserGroup");
			}

			return retVal;
		}

		///<summary>Delete a Roster User Group</summary>
		/// <param name="rosterUserGroupID">The Roster User Group Id</param>
		public static int DeleteRosterUserGroup(int rosterUserGroupID)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Deleting Database Roster User Group: {0}", rosterUserGroupID);

			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter rosterUserGroupIDParameter = daHelper.GetInputParameter("@pRosterUserGroupID", DbType.Int32, rosterUserGroupID);

			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteRosterUserGroup"),returnParameter,rosterUserGroupIDParameter);
			if (retVal == 0)
			{
				throw new StoredProcedureArgumentException("DeleteRosterUserGroup");
			}

			return retVal;

		}
		#endregion

		#region Custom Methods Related to Rosters methods
		///<summary>Read all RosterUserGroups based on a User's JID</summary>
		/// <param name="userJID">The User's JID</param>
		/// <returns>DataSet of RosterUserGroups</returns>
		public static DataSet ReadUserRosterGroupsByUserJID(string userJID)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Reading Database Roster User Group Names for UserJID: {0}", userJID);

			DataAccessHelper.ValidateParameterSize( "userJID", userJID, 200 );

			int rowCount = 0;
			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter userJIDParameter = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter datasetParameter = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet dataset = daHelper.ExecuteDataset(GetStoredProcName("ReadUserRosterGroupsByUserJID"), ref rowCount, returnParameter, userJIDParameter, datasetParameter);
			dataset.DataSetName = "UserRosterGroups";
			dataset.Tables[ 0 ].TableName = "UserRosterGroup";

			return dataset;
		}

		///<summary>Read UserRoster entries based on a User's JID</summary>
		/// <param name="userJID">The User's JID</param>
		/// <returns>DataSet of UserRoster entries</returns>
		public static DataSet ReadUserRosterByUserJID(string userJID, bool updateRetrievedRoster, string userResourceJID)
		{
			if ( WTrace.TraceEnabled )
				WTrace.TraceVerbose(TRACE_CATEGORY_Rosters, _myType, "Reading Database Roster for UserJID: {0}", userJID);

			DataAccessHelper.ValidateParameterSize( "userJID", userJID, 200 );

			int rowCount = 0;
			IDataParameter returnParameter = daHelper.GetReturnValueParameter();
			IDataParameter userJIDParameter = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			// When true, the procedure is also asked to update roster state for userResourceJID as
			// part of the read.
			IDataParameter updateRetrievedRosterParameter = daHelper.GetInputParameter("@pUpdateRetrievedRoster", DbType.Boolean, updateRetrievedRoster );
			IDataParameter userResourceJIDParameter = daHelper.GetInputParameter("@pUserResourceJID", DbType.String, userResourceJID);
			IDataParameter datasetParameter = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet dataset = daHelper.ExecuteDataset(GetStoredProcName("ReadUserRosterByUserJID"), ref rowCount, returnParameter, userJIDParameter, updateRetrievedRosterParameter, userResourceJIDParameter, datasetParameter);
			dataset.DataSetName = "UserRosters";
			dataset.Tables[ 0 ].TableName = "UserRoster";

			return dataset;
		}

		///<summary>Read UserRoster entries based on a User's JID</summary>
		/// <param name="userJID">The User's JID</param>
		/// <returns>DataSet of UserRoster entries</returns>
		public static DataSet ReadUserRosterByUserJID(string userJID)
		{
			// Reads without updating retrieved-roster state; the empty resource JID goes with
			// that.
			return ReadUserRosterByUserJID( userJID, false, String.Empty );
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Returns the stored procedure name, based on the Database type the application is connected to.  
		/// The following types are supported: MSSQLServer, PostgreSQL, MySQL, and Oracle
		/// </summary>
		/// <param name="methodName">The method name the stored procedure corresponds to</param>
		/// <returns>A string representing the stored procedure name</returns>
		private static string GetStoredProcName(string methodName)
		{
			// Both switches key off the helper's configured data source, so every method here
			// follows the connection's product.
			DataSourcesEnum dataSource = daHelperType;
			string dbOwner = String.Empty;
			switch(dataSource) 
			{
				case DataSourcesEnum.MSSQLServer: 
					// Only SQL Server procedures are schema-qualified; PostgreSQL and MySQL use
					// the bare name.
					dbOwner = "dbo.";
					break;
					
				case DataSourcesEnum.Oracle: 
				// Oracle names carry their package prefix in the second switch, so no owner is
				// added.
				default:
					dbOwner = String.Empty;
					break;
			}

			switch (dataSource)
			{
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
				{
					switch(methodName)
					{
						case "CreateRoster": 
						{
						   return dbOwner + "PRC_InsertRoster";
						}
						case "UpdateRoster": 
						{
							return dbOwner + "PRC_UpdateRoster";
						}
						case "DeleteRoster": 
						{
							return dbOwner + "PRC_DeleteRoster";
						}
						case "CreateRosterUser": 
						{
							return dbOwner + "PRC_InsertRosterUser";
						}
						case "UpdateRosterUser": 
						{
							return dbOwner + "PRC_UpdateRosterUser";
						}
						case "UpdateRosterUserJIDName": 
						{
							return dbOwner + "PRC_UpdateRosterUserJIDName";
						}
						case "DeleteRosterUser": 
						{
							return dbOwner + "PRC_DeleteRosterUser";
						}
						case "ReadRosterUsersByUserJID": 
						{
							return dbOwner + "PRC_ReadRosterUsersByUserJID";
						}
						case "ReadRosterOwnersWithUserPending": 
						{
							return dbOwner + "PRC_ReadRosterOwnersWithUserPending";
						}
						case "CreateRosterUserGroup": 
						{
							return dbOwner + "PRC_InsertRosterUserGroup";
						}
						case "UpdateRosterUserGroup": 
						{
							return dbOwner + "PRC_UpdateRosterUserGroup";
						}
						case "DeleteRosterUserGroup": 
						{
							return dbOwner + "PRC_DeleteRosterUserGroup";
						}
						case "ReadUserRosterGroupsByUserJID": 
						{
							return dbOwner + "PRC_ReadRosterUserGroupsByUserJID";
						}
						case "ReadUserRosterByUserJID": 
						{
							return dbOwner + "PRC_ReadUserRosterByUserJID";
						}
						// An unknown method name yields String.Empty rather than an error, so a
						// new method must be added to every product's list.
						default:
						{
							return String.Empty;
						}
					}
				}
				case DataSourcesEnum.Oracle: 
				{
					switch(methodName)
					{
						case "CreateRoster": 
						{
						   return "PKG_ROSTER_PROCS.PRC_InsRoster";
						}
						case "UpdateRoster": 
						{
							return "PKG_ROSTER_PROCS.PRC_UpdRoster";
						}
						case "DeleteRoster": 
						{
							return "PKG_ROSTER_PROCS.PRC_DelRoster";
						}
						case "CreateRosterUser": 
						{
							return "PKG_ROSTER_PROCS.PRC_InsRosterUser";
						}
						case "UpdateRosterUser": 
						{
							return "PKG_ROSTER_PROCS.PRC_UpdRosterUser";
						}
						case "UpdateRosterUserJIDName": 
						{
							return "PKG_ROSTER_PROCS.PRC_UpdRosterUserJIDName";
						}
						case "DeleteRosterUser": 
						{
							return "PKG_ROSTER_PROCS.PRC_DelRosterUser";
						}
						case "ReadRosterUsersByUserJID": 
						{
							return "PKG_ROSTER_PROCS.PRC_ReadRosterUsersByUserJID";
						}
						case "ReadRosterOwnersWithUserPending": 
						{
							// Oracle names are shortened, for example ReadRosterOwnerWithPending
							// and ReadRosterUserGroupsByUser, so they are not derived mechanically
							// from the method name.
							return "PKG_ROSTER_PROCS.PRC_ReadRosterOwnerWithPending";
						}
						case "CreateRosterUserGroup": 
						{
							return "PKG_ROSTER_PROCS.PRC_InsRosterUserGroup";
						}
						case "UpdateRosterUserGroup": 
						{
							return "PKG_ROSTER_PROCS.PRC_UpdRosterUserGroup";
						}
						case "DeleteRosterUserGroup": 
						{
							return "PKG_ROSTER_PROCS.PRC_DelRosterUserGroup";
						}
						case "ReadUserRosterGroupsByUserJID": 
						{
							return "PKG_ROSTER_PROCS.PRC_ReadRosterUserGroupsByUser";
						}
						case "ReadUserRosterByUserJID": 
						{
							return "PKG_ROSTER_PROCS.PRC_ReadUserRosterByUserJID";
						}
						default:
						{
							return String.Empty;
						}
					}
				}
				// Any data source other than the four listed throws before a procedure name is
				// built.
				default:
				{
					throw new InvalidDataSourceException(methodName);
				}
			}
		}

		#endregion

	}// End Rosters class definition
}// End namespace
