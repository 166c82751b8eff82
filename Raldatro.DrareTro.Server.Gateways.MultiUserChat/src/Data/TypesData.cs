using System;
using System.Data;

using Raldatro.DrareTro;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data
{
	/// <summary>
	/// Data Access Class which gets / sets MUC Type data to/from a database.
	/// </summary>
	[Traceable(TraceLevel.False)]
	public class TypesData : MUCDataAccessLibraryBase
	{
		//
		// Private class constructor - hides public class constructor
		//
		private TypesData()
		{
			// This class contains only static methods and should not be
			// instanciated.
		}

		#region Affiliation Type CRUD: Create, Delete, Update and Read Operations
		
		/// <summary>
		/// Trace category shared by all affiliation type calls, so their messages can be filtered
		/// together.
		/// </summary>
		private const string TRACE_CATEGORY_MUC_AffiliationTypes		= "MUC_Data_AffiliationTypes";

		/// <summary>
		/// Creates a new  MUC Affiliation Type
		/// </summary>
		/// <param name="affiliationTypeName">Affiliation Type Name</param>
		/// <param name="affiliationTypeDescription">Affiliation Type Description</param>
		/// <param name="active">Affiliation Type Active Flag</param>
		/// <returns>Result of the stored procedure; a result of 0 raises
		/// a StoredProcedureArgumentException</returns>
		public static int CreateAffiliationType(
			string affiliationTypeName, 
			string affiliationTypeDescription, 
			bool active
			)
		{
			// The trace check comes first so the message string is formatted only when tracing is
			// on.
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_AffiliationTypes,
					_myType,
					string.Format("Creating new Database MUC Affiliation Type: {0}", 
					affiliationTypeName));
			}
			
			//define parameters
			IDataParameter affiliationTypeReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter pAffiliationTypeName = daHelper.GetInputParameter(
				"@pAffiliationTypeName", 
				DbType.String, 
				affiliationTypeName 
				);
			IDataParameter pAffiliationTypeDescription = daHelper.GetInputParameter(
				"@pAffiliationTypeDescription", 
				DbType.String, 
				affiliationTypeDescription 
				);
			IDataParameter pActive = daHelper.GetInputParameter(
				"@pActive", 
				DbType.Boolean, 
				active 
				);
			// The new ID is declared as an output parameter but its value is not read back here;
			// only the execute result is returned.
			IDataParameter pAffiliationId = daHelper.GetOutputParameter(
				"@pAffiliationTypeID", 
				DbType.Int32
				);

			//execute stored procedure 
			int result = daHelper.ExecuteNonQuery(GetStoredProcName("CreateAffiliationType"),
				affiliationTypeReturnValue,
				pAffiliationTypeName,
				pAffiliationTypeDescription,
				pActive,
				pAffiliationId);
			 
			// Check for failure
			if (result == 0) 
			{
				// The stored procedure result is treated as a count or status where zero means
				// nothing was created, and that is turned into an exception instead of being
				// returned, so callers never see a zero result.
				throw new StoredProcedureArgumentException("CreateAffiliationType");
			}

			// return result
			return result;
		}

		/// <summary>
		/// Updates an existing MUC Affiliation Type
		/// </summary>
		/// <param name="affiliationTypeID">Affiliation Type ID (Universally Unique)</param>
		/// <param name="affiliationTypeName">Affiliation Type Name</param>
		/// <param name="affiliationTypeDescription">Affiliation Type Description</param>
		/// <param name="active">Affiliation Type Active Flag</param>
		/// <returns>Result of the stored procedure; a result of 0 raises
		/// a StoredProcedureArgumentException</returns>
		public static int UpdateAffiliationType(
			int affiliationTypeID, 
			string affiliationTypeName, 
			string affiliationTypeDescription, 
			bool active
			)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_AffiliationTypes,
					_myType,
					string.Format("Updating Database MUC Affiliation Type: {0}", 
					affiliationTypeID));
			}

			//define parameters
			IDataParameter affiliationUpdate = daHelper.GetReturnValueParameter();
			IDataParameter pAffiliationTypeID = daHelper.GetInputParameter(
				"@pAffiliationTypeID", 
				DbType.Int32, 
				affiliationTypeID 
				);
			IDataParameter pAffiliationTypeName = daHelper.GetInputParameter(
				"@pAffiliationTypeName", 
				DbType.String, 
				affiliationTypeName 
				);
			IDataParameter pAffiliationTypeDescription = daHelper.GetInputParameter(
				"@pAffiliationTypeDescription", 
				DbType.String, 
				affiliationTypeDescription 
				);
			IDataParameter pActive = daHelper.GetInputParameter(
				"@pActive", 
				DbType.Boolean, 
				active 
				);

			//execute stored procedure
			int result = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateAffiliationType"),
				affiliationUpdate,
				pAffiliationTypeID,
				pAffiliationTypeName,
				pAffiliationTypeDescription,
				pActive);
				
			// Check to make sure update occurred
			if (result == 0) 
			{
				// A zero result means no row matched the given ID or nothing changed, and it is
				// reported as an exception rather than returned.
				throw new StoredProcedureArgumentException("UpdateAffiliationType");
			}

			// return result
			return result;
		}

		/// <summary>
		/// Deletes an existing MUC Affiliation Type
		/// </summary>
		/// <param name="affiliationTypeID">Affiliation Type ID (Universally Unique)</param>
		/// <returns>Result of the stored procedure; a result of 0 raises
		/// a StoredProcedureArgumentException</returns>
		public static int DeleteAffiliationType(int affiliationTypeID)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_AffiliationTypes,
					_myType,
					string.Format("Deleting Database MUC Affiliation Type: {0}", 
					affiliationTypeID));
			}

			//define parameters
			IDataParameter deletedParam = daHelper.GetReturnValueParameter();
			IDataParameter affiliationTypeIDParam = daHelper.GetInputParameter(
				"@pAffiliationTypeID", 
				DbType.Int32, 
				affiliationTypeID 
				);
			//execute stored procedure
			int result = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteAffiliationType"),
				deletedParam,
				affiliationTypeIDParam);
				
			// Check to make sure deletion occurred
			if (result == 0) 
			{
				// A zero result means no row with this ID was deleted, so deleting an ID that does
				// not exist throws rather than returning quietly.
				throw new StoredProcedureArgumentException("DeleteAffiliationType");
			}

			// return result
			return result;
		}

		/// <summary>
		/// Read a single MUC Affiliation Type from the Database by ID
		/// </summary>
		/// <param name="affiliationTypeID">Affiliation Type ID (Universally Unique)</param>
		/// <returns>IDataReader holding the MUC Affiliation Type</returns>
		public static System.Data.IDataReader ReadAffiliationTypeByID(int affiliationTypeID)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_AffiliationTypes,
					_myType,
					string.Format("Reading Database MUC Affiliation Type by ID: {0}", 
					affiliationTypeID));
			}

			//define parameters
			IDataParameter affiliationReturnValueParameter = daHelper.GetReturnValueParameter();
			IDataParameter pAffiliationTypeID = daHelper.GetInputParameter(
				"@pAffiliationTypeID", 
				DbType.Int32, 
				affiliationTypeID 
				);
			// The cursor output parameter lets databases that return result sets through a cursor,
			// such as Oracle, hand back rows; the same parameter is passed for every data source.
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			//execute stored procedure
			return daHelper.ExecuteReader(GetStoredProcName("ReadAffiliationTypeByID"),
				affiliationReturnValueParameter,
				pAffiliationTypeID,
				pDatasetCursor);
		}

		/// <summary>
		/// Read a single MUC Affiliation Type from the Database by Type Name
		/// </summary>
		/// <param name="affiliationTypeName">Affiliation Type Name</param>
		/// <returns>IDataReader holding the MUC Affiliation Type</returns>
		public static System.Data.IDataReader ReadAffiliationTypeByName(string affiliationTypeName)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_AffiliationTypes,
					_myType,
					string.Format("Reading Database MUC Affiliation Type by Name: {0}", 
					affiliationTypeName));
			}

			//define parameters
			IDataParameter affiliationReturnValueParameter = daHelper.GetReturnValueParameter();
			IDataParameter pAffiliationTypeName = daHelper.GetInputParameter(
				"@pAffiliationTypeName", 
				DbType.String, 
				affiliationTypeName 
				);
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			//execute stored procedure
			return daHelper.ExecuteReader(GetStoredProcName("ReadAffiliationTypeByName"),
				affiliationReturnValueParameter,
				pAffiliationTypeName,
				pDatasetCursor);
		}

		/// <summary>
		/// Read all MUC Affiliation Types from the Database 
		/// </summary>
		/// <returns>IDataReader holding the MUC Affiliation Types</returns>
		public static System.Data.IDataReader ReadAllAffiliationTypes()
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_AffiliationTypes,
					_myType,
					string.Format("Reading All Database MUC Affiliation Types"));
			}

			//define parameters
			IDataParameter affiliationReturnValueParameter = daHelper.GetReturnValueParameter();
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			//execute stored procedure
			return daHelper.ExecuteReader(GetStoredProcName("ReadAllAffiliationTypes"),
				affiliationReturnValueParameter,
				pDatasetCursor);
		}
		#endregion

		#region Role Type CRUD: Create, Delete, Update and Read Operations

		/// <summary>
		/// Trace category shared by all role type calls.
		/// </summary>
		private const string TRACE_CATEGORY_MUC_RoleTypes		= "MUC_Data_RoleTypes";

		/// <summary>
		/// Creates a new  MUC Role Type
		/// </summary>
		/// <param name="roleTypeName">Role Type Name</param>
		/// <param name="roleTypeDescription">Role Type Description</param>
		/// <param name="active">Role Type Active Flag</param>
		/// <returns>Result of the stored procedure; a result of 0 raises
		/// a StoredProcedureArgumentException</returns>
		public static int CreateRoleType(
			string roleTypeName, 
			string roleTypeDescription, 
			bool active
			)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_RoleTypes,
					_myType,
					string.Format("Creating new Database MUC Role Type: {0}", 
					roleTypeName));
			}
			
			//define parameters
			IDataParameter roleTypeReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeName = daHelper.GetInputParameter(
				"@pRoleTypeName", 
				DbType.String, 
				roleTypeName 
				);
			IDataParameter pRoleTypeDescription = daHelper.GetInputParameter(
				"@pRoleTypeDescription", 
				DbType.String, 
				roleTypeDescription 
				);
			IDataParameter pActive = daHelper.GetInputParameter(
				"@pActive", 
				DbType.Boolean, 
				active 
				);
			// As with affiliation types, the new role type ID is requested as output but is not
			// read back.
			IDataParameter pRoleId = daHelper.GetOutputParameter(
				"@pRoleTypeID", 
				DbType.Int32
				);

			//execute stored procedure 
			int result = daHelper.ExecuteNonQuery(GetStoredProcName("CreateRoleType"),
				roleTypeReturnValue,
				pRoleTypeName,
				pRoleTypeDescription,
				pActive,
				pRoleId);
			 
			// Check for failure
			if (result == 0) 
			{
				// A zero result is turned into an exception, so a successful call always returns a
				// non-zero value.
				throw new StoredProcedureArgumentException("CreateRoleType");
			}

			// return result
			return result;
		}

		/// <summary>
		/// Updates an existing MUC Role Type
		/// </summary>
		/// <param name="roleTypeID">Role Type ID (Universally Unique)</param>
		/// <param name="roleTypeName">Role Type Name</param>
		/// <param name="roleTypeDescription">Role Type Description</param>
		/// <param name="active">Role Type Active Flag</param>
		/// <returns>Result of the stored procedure; a result of 0 raises
		/// a StoredProcedureArgumentException</returns>
		public static int UpdateRoleType(
			int roleTypeID, 
			string roleTypeName, 
			string roleTypeDescription, 
			bool active
			)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_RoleTypes,
					_myType,
					string.Format("Updating Database MUC Role Type: {0}", 
					roleTypeID));
			}

			//define parameters
			IDataParameter roleUpdate = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeID = daHelper.GetInputParameter(
				"@pRoleTypeID", 
				DbType.Int32, 
				roleTypeID 
				);
			IDataParameter pRoleTypeName = daHelper.GetInputParameter(
				"@pRoleTypeName", 
				DbType.String, 
				roleTypeName 
				);
			IDataParameter pRoleTypeDescription = daHelper.GetInputParameter(
				"@pRoleTypeDescription", 
				DbType.String, 
				roleTypeDescription 
				);
			IDataParameter pActive = daHelper.GetInputParameter(
				"@pActive", 
				DbType.Boolean, 
				active 
				);

			//execute stored procedure
			int result = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateRoleType"),
				roleUpdate,
				pRoleTypeID,
				pRoleTypeName,
				pRoleTypeDescription,
				pActive);
				
			// Check to make sure update occurred
			if (result == 0) 
			{
				// Zero means the update did not take effect, for example because the ID matched no
				// row.
				throw new StoredProcedureArgumentException("UpdateRoleType");
			}

			// return result
			return result;
		}

		/// <summary>
		/// Deletes an existing MUC Role Type
		/// </summary>
		/// <param name="roleTypeID">Role Type ID (Universally Unique)</param>
		/// <returns>Result of the stored procedure; a result of 0 raises
		/// a StoredProcedureArgumentException</returns>
		public static int DeleteRoleType(int roleTypeID)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_RoleTypes,
					_myType,
					string.Format("Deleting Database MUC Role Type: {0}", 
					roleTypeID));
			}

			//define parameters
			IDataParameter deletedParam = daHelper.GetReturnValueParameter();
			IDataParameter roleTypeIDParam = daHelper.GetInputParameter(
				"@pRoleTypeID", 
				DbType.Int32, 
				roleTypeID 
				);
			//execute stored procedure
			int result = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteRoleType"),
				deletedParam,
				roleTypeIDParam);
				
			// Check to make sure deletion occurred
			if (result == 0) 
			{
				// Deleting an ID that matches no row throws rather than returning zero.
				throw new StoredProcedureArgumentException("DeleteRoleType");
			}

			// return result
			return result;
		}

		/// <summary>
		/// Read a single MUC Role Type from the Database by ID
		/// </summary>
		/// <param name="roleTypeID">Role Type ID (Universally Unique)</param>
		/// <returns>IDataReader holding the MUC Role Type</returns>
		public static System.Data.IDataReader ReadRoleTypeByID(int roleTypeID)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_RoleTypes,
					_myType,
					string.Format("Reading Database MUC Role Type by ID: {0}", 
					roleTypeID));
			}

			//define parameters
			IDataParameter roleReturnValueParameter = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeID = daHelper.GetInputParameter(
				"@pRoleTypeID", 
				DbType.Int32, 
				roleTypeID 
				);
			// The cursor output parameter is passed for every data source, and the caller must
			// dispose of the returned reader.
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			//execute stored procedure
			return daHelper.ExecuteReader(GetStoredProcName("ReadRoleTypeByID"),
				roleReturnValueParameter,
				pRoleTypeID,
				pDatasetCursor);
		}

		/// <summary>
		/// Read a single MUC Role Type from the Database by Type Name
		/// </summary>
		/// <param name="roleTypeName">Role Type Name</param>
		/// <returns>IDataReader holding the MUC Role Type</returns>
		public static System.Data.IDataReader ReadRoleTypeByName(string roleTypeName)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_RoleTypes,
					_myType,
					string.Format("Reading Database MUC Role Type by Name: {0}", 
					roleTypeName));
			}

			//define parameters
			IDataParameter roleReturnValueParameter = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeName = daHelper.GetInputParameter(
				"@pRoleTypeName", 
				DbType.String, 
				roleTypeName 
				);
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			//execute stored procedure
			return daHelper.ExecuteReader(GetStoredProcName("ReadRoleTypeByName"),
				roleReturnValueParameter,
				pRoleTypeName,
				pDatasetCursor);
		}

		/// <summary>
		/// Read all MUC Role Types from the Database 
		/// </summary>
		/// <returns>IDataReader holding the MUC Role Types</returns>
		public static System.Data.IDataReader ReadAllRoleTypes()
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_RoleTypes,
					_myType,
					string.Format("Reading All Database MUC Role Types"));
			}

			//define parameters
			IDataParameter roleReturnValueParameter = daHelper.GetReturnValueParameter();
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			//execute stored procedure
			return daHelper.ExecuteReader(GetStoredProcName("ReadAllRoleTypes"),
				roleReturnValueParameter,
				pDatasetCursor);
		}
		#endregion

		#region Message Type CRUD: Create, Delete, Update and Read Operations

		/// <summary>
		/// Trace category shared by all message type calls.
		/// </summary>
		private const string TRACE_CATEGORY_MUC_MessageTypes		= "MUC_Data_MessageTypes";

		/// <summary>
		/// Creates a new  MUC Message Type
		/// </summary>
		/// <param name="messageTypeName">Message Type Name</param>
		/// <param name="messageTypeDescription">Message Type Description</param>
		/// <param name="active">Message Type Active Flag</param>
		/// <returns>Result of the stored procedure; a result of 0 raises
		/// a StoredProcedureArgumentException</returns>
		public static int CreateMessageType(
			string messageTypeName, 
			string messageTypeDescription, 
			bool active
			)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_MessageTypes,
					_myType,
					string.Format("Creating new Database MUC Message Type: {0}", 
					messageTypeName));
			}
			
			//define parameters
			IDataParameter messageTypeReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter pMessageTypeName = daHelper.GetInputParameter(
				"@pMessageTypeName", 
				DbType.String, 
				messageTypeName 
				);
			IDataParameter pMessageTypeDescription = daHelper.GetInputParameter(
				"@pMessageTypeDescription", 
				DbType.String, 
				messageTypeDescription 
				);
			IDataParameter pActive = daHelper.GetInputParameter(
				"@pActive", 
				DbType.Boolean, 
				active 
				);
			// The new message type ID is requested as output but is not read back.
			IDataParameter pMessageId = daHelper.GetOutputParameter(
				"@pMessageTypeID", 
				DbType.Int32
				);

			//execute stored procedure 
			int result = daHelper.ExecuteNonQuery(GetStoredProcName("CreateMessageType"),
				messageTypeReturnValue,
				pMessageTypeName,
				pMessageTypeDescription,
				pActive,
				pMessageId);
			 
			// Check for failure
			if (result == 0) 
			{
				// A zero result is turned into an exception, so callers never see zero.
				throw new StoredProcedureArgumentException("CreateMessageType");
			}

			// return result
			return result;
		}

		/// <summary>
		/// Updates an existing MUC Message Type
		/// </summary>
		/// <param name="messageTypeID">Message Type ID (Universally Unique)</param>
		/// <param name="messageTypeName">Message Type Name</param>
		/// <param name="messageTypeDescription">Message Type Description</param>
		/// <param name="active">Message Type Active Flag</param>
		/// <returns>Result of the stored procedure; a result of 0 raises
		/// a StoredProcedureArgumentException</returns>
		public static int UpdateMessageType(
			int messageTypeID, 
			string messageTypeName, 
			string messageTypeDescription, 
			bool active
			)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_MessageTypes,
					_myType,
					string.Format("Updating Database MUC Message Type: {0}", 
					messageTypeID));
			}

			//define parameters
			IDataParameter messageUpdate = daHelper.GetReturnValueParameter();
			IDataParameter pMessageTypeID = daHelper.GetInputParameter(
				"@pMessageTypeID", 
				DbType.Int32, 
				messageTypeID 
				);
			IDataParameter pMessageTypeName = daHelper.GetInputParameter(
				"@pMessageTypeName", 
				DbType.String, 
				messageTypeName 
				);
			IDataParameter pMessageTypeDescription = daHelper.GetInputParameter(
				"@pMessageTypeDescription", 
				DbType.String, 
				messageTypeDescription 
				);
			IDataParameter pActive = daHelper.GetInputParameter(
				"@pActive", 
				DbType.Boolean, 
				active 
				);

			//execute stored procedure
			int result = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateMessageType"),
				messageUpdate,
				pMessageTypeID,
				pMessageTypeName,
				pMessageTypeDescription,
				pActive);
				
			// Check to make sure update occurred
			if (result == 0) 
			{
				// Zero means the update did not take effect for this ID.
				throw new StoredProcedureArgumentException("UpdateMessageType");
			}

			// return result
			return result;
		}

		/// <summary>
		/// Deletes an existing MUC Message Type
		/// </summary>
		/// <param name="messageTypeID">Message Type ID (Universally Unique)</param>
		/// <returns>Result of the stored procedure; a result of 0 raises
		/// a StoredProcedureArgumentException</returns>
		public static int DeleteMessageType(int messageTypeID)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_MessageTypes,
					_myType,
					string.Format("Deleting Database MUC Message Type: {0}", 
					messageTypeID));
			}

			//define parameters
			IDataParameter deletedParam = daHelper.GetReturnValueParameter();
			IDataParameter messageTypeIDParam = daHelper.GetInputParameter(
				"@pMessageTypeID", 
				DbType.Int32, 
				messageTypeID 
				);
			//execute stored procedure
			int result = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteMessageType"),
				deletedParam,
				messageTypeIDParam);
				
			// Check to make sure deletion occurred
			if (result == 0) 
			{
				// Deleting an ID that matches no row throws rather than returning zero.
				throw new StoredProcedureArgumentException("DeleteMessageType");
			}

			// return result
			return result;
		}

		/// <summary>
		/// Read a single MUC Message Type from the Database by ID
		/// </summary>
		/// <param name="messageTypeID">Message Type ID (Universally Unique)</param>
		/// <returns>IDataReader holding the MUC Message Type</returns>
		public static System.Data.IDataReader ReadMessageTypeByID(int messageTypeID)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_MessageTypes,
					_myType,
					string.Format("Reading Database MUC Message Type by ID: {0}", 
					messageTypeID));
			}

			//define parameters
			IDataParameter messageReturnValueParameter = daHelper.GetReturnValueParameter();
			IDataParameter pMessageTypeID = daHelper.GetInputParameter(
				"@pMessageTypeID", 
				DbType.Int32, 
				messageTypeID 
				);
			// The cursor output parameter is passed for every data source, and the caller must
			// dispose of the returned reader.
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			//execute stored procedure
			return daHelper.ExecuteReader(GetStoredProcName("ReadMessageTypeByID"),
				messageReturnValueParameter,
				pMessageTypeID,
				pDatasetCursor);
		}

		/// <summary>
		/// Read a single MUC Message Type from the Database by Type Name
		/// </summary>
		/// <param name="messageTypeName">Message Type Name</param>
		/// <returns>IDataReader holding the MUC Message Type</returns>
		public static System.Data.IDataReader ReadMessageTypeByName(string messageTypeName)
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_MessageTypes,
					_myType,
					string.Format("Reading Database MUC Message Type by Name: {0}", 
					messageTypeName));
			}

			//define parameters
			IDataParameter messageReturnValueParameter = daHelper.GetReturnValueParameter();
			IDataParameter pMessageTypeName = daHelper.GetInputParameter(
				"@pMessageTypeName", 
				DbType.String, 
				messageTypeName 
				);
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			//execute stored procedure
			return daHelper.ExecuteReader(GetStoredProcName("ReadMessageTypeByName"),
				messageReturnValueParameter,
				pMessageTypeName,
				pDatasetCursor);
		}

		/// <summary>
		/// Read all MUC Message Types from the Database 
		/// </summary>
		/// <returns>IDataReader holding the MUC Message Types</returns>
		public static System.Data.IDataReader ReadAllMessageTypes()
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose(
					TRACE_CATEGORY_MUC_MessageTypes,
					_myType,
					string.Format("Reading All Database MUC Message Types"));
			}

			//define parameters
			IDataParameter messageReturnValueParameter = daHelper.GetReturnValueParameter();
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			//execute stored procedure
			return daHelper.ExecuteReader(GetStoredProcName("ReadAllMessageTypes"),
				messageReturnValueParameter,
				pDatasetCursor);
		}
		#endregion

		#region Utility functions

		/// <summary>
		/// Determine what stored procedure to execute based on the method name.  
		/// This is done based on the configured data source type
		/// </summary>
		/// <param name="methodName">The name of the method that will call a stored procedure</param>
		/// <returns>The name of the stored procedures</returns>
		private static string GetStoredProcName(string methodName)
		{
			// The data source type is read once per call and drives both switches below, so a type
			// handled in one switch must also be handled in the other.
			DataSourcesEnum daHelperType = MUCDataAccessLibraryBase.daHelperType;

			// Only SQL Server gets a schema prefix; PostgreSQL and MySQL share the same procedure
			// names without it, so a name such as "PRC_MUC_InsertRoleType" becomes
			// "dbo.PRC_MUC_InsertRoleType" only on SQL Server.
			string dbSchema = string.Empty;
			
			// Determine database schema for MS SQL Server only
			switch(daHelperType)
			{
				case DataSourcesEnum.MSSQLServer:
				{
					// MS SQL Server DBO
					dbSchema = "dbo.";
					break;
				}
				default:
				{
					// Remove database schema prefix for other DBMS
					dbSchema = string.Empty;
					break;
				}
			}

			// Oracle names are package-qualified and use abbreviated procedure names, so they
			// cannot be built from the SQL Server, PostgreSQL and MySQL names by adding a prefix
			// and are listed separately.
			switch(daHelperType)
			{
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
				case DataSourcesEnum.MySQL:
				{
					// Select which SQL stored procedure to call
					switch(methodName)
					{
						// These case labels must match the literal strings passed by the public
						// methods above exactly; the match is case-sensitive.
						case "CreateAffiliationType":
						{
							return dbSchema + "PRC_MUC_InsertAffiliationType";
						}
						case "UpdateAffiliationType":
						{
							return dbSchema + "PRC_MUC_UpdateAffiliationType";
						}
						case "DeleteAffiliationType":
						{
							return dbSchema + "PRC_MUC_DeleteAffiliationType";
						}
						case "ReadAffiliationTypeByID":
						{
							return dbSchema + "PRC_MUC_ReadAffiliationTypeByID";
						}
						case "ReadAffiliationTypeByName":
						{
							return dbSchema + "PRC_MUC_ReadAffiliationTypeByName";
						}
						case "ReadAllAffiliationTypes":
						{
							// The "read all" procedures on these databases drop the "All" from the
							// method name, while the Oracle names keep it.
							return dbSchema + "PRC_MUC_ReadAffiliationTypes";
						}
						case "CreateRoleType":
						{
							return dbSchema + "PRC_MUC_InsertRoleType";
						}
						case "UpdateRoleType":
						{
							return dbSchema + "PRC_MUC_UpdateRoleType";
						}
						case "DeleteRoleType":
						{
							return dbSchema + "PRC_MUC_DeleteRoleType";
						}
						case "ReadRoleTypeByID":
						{
							return dbSchema + "PRC_MUC_ReadRoleTypeByID";
						}
						case "ReadRoleTypeByName":
						{
							return dbSchema + "PRC_MUC_ReadRoleTypeByName";
						}
						case "ReadAllRoleTypes":
						{
							return dbSchema + "PRC_MUC_ReadRoleTypes";
						}
						case "CreateMessageType":
						{
							return dbSchema + "PRC_MUC_InsertMessageType";
						}
						case "UpdateMessageType":
						{
							return dbSchema + "PRC_MUC_UpdateMessageType";
						}
						case "DeleteMessageType":
						{
							return dbSchema + "PRC_MUC_DeleteMessageType";
						}
						case "ReadMessageTypeByID":
						{
							return dbSchema + "PRC_MUC_ReadMessageTypeByID";
						}
						case "ReadMessageTypeByName":
						{
							return dbSchema + "PRC_MUC_ReadMessageTypeByName";
						}
						case "ReadAllMessageTypes":
						{
							return dbSchema + "PRC_MUC_ReadMessageTypes";
						}
						// An unknown method name returns an empty string rather than throwing, so
						// a misspelt name passed in by a caller surfaces only when the empty
						// procedure name reaches the data access helper.
						default:
						{
							return string.Empty;
						}
					}//End switch
				}//End Case Statement for DataSource == SQLServer, PostgreSQL and MySQL
				// Oracle groups the procedures into one package per type: affiliation, role and
				// message.
				case DataSourcesEnum.Oracle:
				{
					//Select which SQL stored procedure to call
					switch(methodName)
					{
						case "CreateAffiliationType":
						{
							return "PKG_MUC_AFFILIATION_TYPE_PROCS.PRC_MUC_InsAffilType";
						}
						case "UpdateAffiliationType":
						{
							return "PKG_MUC_AFFILIATION_TYPE_PROCS.PRC_MUC_UpdAffilType";
						}
						case "DeleteAffiliationType":
						{
							return "PKG_MUC_AFFILIATION_TYPE_PROCS.PRC_MUC_DelAffilType";
						}
						case "ReadAffiliationTypeByID":
						{
							return "PKG_MUC_AFFILIATION_TYPE_PROCS.PRC_MUC_ReadAffilTypeByID";
						}
						case "ReadAffiliationTypeByName":
						{
							return "PKG_MUC_AFFILIATION_TYPE_PROCS.PRC_MUC_ReadAffilTypeByName";
						}
						case "ReadAllAffiliationTypes":
						{
							return "PKG_MUC_AFFILIATION_TYPE_PROCS.PRC_MUC_ReadAllAffilTypes";
						}
						case "CreateRoleType":
						{
							return "PKG_MUC_ROLE_TYPE_PROCS.PRC_MUC_InsRoleType";
						}
						case "UpdateRoleType":
						{
							return "PKG_MUC_ROLE_TYPE_PROCS.PRC_MUC_UpdRoleType";
						}
						case "DeleteRoleType":
						{
							return "PKG_MUC_ROLE_TYPE_PROCS.PRC_MUC_DelRoleType";
						}
						case "ReadRoleTypeByID":
						{
							return "PKG_MUC_ROLE_TYPE_PROCS.PRC_MUC_ReadRoleTypeByID";
						}
						case "ReadRoleTypeByName":
						{
							return "PKG_MUC_ROLE_TYPE_PROCS.PRC_MUC_ReadRoleTypeByName";
						}
						case "ReadAllRoleTypes":
						{
							return "PKG_MUC_ROLE_TYPE_PROCS.PRC_MUC_ReadAllRoleTypes";
						}
						case "CreateMessageType":
						{
							return "PKG_MUC_MESSAGE_TYPE_PROCS.PRC_MUC_InsMessageType";
						}
						case "UpdateMessageType":
						{
							return "PKG_MUC_MESSAGE_TYPE_PROCS.PRC_MUC_UpdMessageType";
						}
						case "DeleteMessageType":
						{
							return "PKG_MUC_MESSAGE_TYPE_PROCS.PRC_MUC_DelMessageType";
						}
						case "ReadMessageTypeByID":
						{
							return "PKG_MUC_MESSAGE_TYPE_PROCS.PRC_MUC_ReadMessageTypeByID";
						}
						case "ReadMessageTypeByName":
						{
							return "PKG_MUC_MESSAGE_TYPE_PROCS.PRC_MUC_ReadMessageTypeByName";
						}
						case "ReadAllMessageTypes":
						{
							return "PKG_MUC_MESSAGE_TYPE_PROCS.PRC_MUC_ReadAllMessageTypes";
						}
						// As with the other branch, an unknown method name gives an empty string;
						// each new public method needs a matching case in both switches.
						default:
						{
							return string.Empty;
						}
					}
					//End switch
				}//End Case Statement for DataSource == Oracle  
				// Any data source other than the four listed throws here, naming the method that
				// was being resolved, before any parameter is sent to the database.
				default:
				{
					// If the data source does not match any of the known options, 
					// throw an exception to indicate an undefined data source
					// was used.  
					throw new InvalidDataSourceException(methodName);
				}
			}//End Switch
	
		}//End Method GetStoredProcName 
		#endregion

		/// <summary>
		/// The type is cached once for tracing and passed to every trace call in this class.
		/// </summary>
		private static System.Type _myType = typeof(TypesData);
	}
}
