/*
 * Maps three families of lookup records (server statuses, resource statuses and resource
 * sub-statuses) onto stored procedures, with create, update, delete and three read operations for
 * each family. Every public method follows the same path: trace if tracing is on, check string
 * lengths where strings are passed, build parameters through the inherited daHelper, resolve the
 * procedure name with GetStoredProcName, and execute. Writes return the integer from
 * ExecuteNonQuery and throw StoredProcedureArgumentException when it is zero. Reads return the
 * DataSet after renaming it and its first table. The procedure name depends on the inherited
 * daHelperType: a dbo-prefixed name on SQL Server, an unprefixed name on PostgreSQL or MySQL, and
 * a package-qualified name on Oracle.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
	/// <summary>
	/// Static-only data access class; all state it relies on (daHelper and daHelperType) comes from
	/// DataAccessLibraryBase, so every method here shares the one configured data source.
	/// </summary>
	[Traceable(TraceLevel.Verbose)] 
	public class Statuses : DataAccessLibraryBase
	{

		/// <summary>
		/// Passed as the source type to every trace call so trace output is attributed to this
		/// class.
		/// </summary>
		static Type _myType = typeof(Statuses);	

		/// <summary>
		/// Each entity family logs under its own category, so tracing for server statuses can be
		/// told apart from resource statuses and sub-statuses.
		/// </summary>
		private const string TRACE_CATEGORY_ServerStatuses = "Server_Data_ServerStatuses";
		private const string TRACE_CATEGORY_ResourceStatuses = "Server_Data_ResourceStatuses";
		private const string TRACE_CATEGORY_ResourceSubStatuses = "Server_Data_ResourceSubStatuses";	

		/// <summary>
		/// Inserts one server status and returns the value ExecuteNonQuery reports; a zero result
		/// never reaches the caller because it is turned into an exception.
		/// </summary>
		public static int CreateServerStatus
			(
			string serverStatusName, 
			string serverStatusDescription, 
			bool active
			) 
		{
			// The guard skips building the format string entirely when tracing is off, so the
			// message cost is paid only while tracing.
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ServerStatuses, _myType, string.Format("Creating new Database Server Status: {0}", serverStatusName));

			// Length checks run before any parameter is built or the database is touched: names
			// are limited to 100 and descriptions to 1000, so a 101-character name is rejected
			// here rather than by the procedure.
			DataAccessHelper.ValidateParameterSize("serverStatusName", serverStatusName, 100);
			DataAccessHelper.ValidateParameterSize("serverStatusDescription", serverStatusDescription, 1000);

			// The return-value parameter is created first and passed first in every call in this
			// class, alongside the named input parameters.
			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _serverStatusName = daHelper.GetInputParameter("@pServerStatusName", System.Data.DbType.String, serverStatusName);
			IDataParameter _serverStatusDescription = daHelper.GetInputParameter("@pServerStatusDescription", System.Data.DbType.String, serverStatusDescription);
			IDataParameter _active = daHelper.GetInputParameter("@pActive", System.Data.DbType.Boolean, active);
			// Bound as an output so the procedure can fill in the new row's ID; the method's
			// return value comes from the execute call, not from this parameter.
			IDataParameter _serverStatusID = daHelper.GetOutputParameter("@pServerStatusID", System.Data.DbType.Int32);

			// GetStoredProcName is given the logical operation name, which must match one of its
			// case labels exactly, or the lookup yields an empty string for the known data
			// sources.
			int result = daHelper.ExecuteNonQuery(GetStoredProcName("CreateServerStatus"), 
				ReturnValue, 
				_serverStatusName, 
				_serverStatusDescription, 
				_active, 
				_serverStatusID);

			// Zero from the execute call is treated as failure, and the exception is given the
			// logical operation name rather than the resolved procedure name.
			if(result == 0)
			{
				throw new StoredProcedureArgumentException("CreateServerStatus");
			}
			
			return result;
		}

		/// <summary>
		/// Same shape as CreateServerStatus, except the ID is an input identifying the row to
		/// change and no output parameter is bound.
		/// </summary>
		public static int UpdateServerStatus
			(
			int serverStatusID, 
			string serverStatusName, 
			string serverStatusDescription, 
			bool active
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ServerStatuses, _myType, string.Format("Updating Database Server Status: {0}", serverStatusID));

			// Same limits as on create, so a name that could be stored can always be updated back
			// to itself.
			DataAccessHelper.ValidateParameterSize("serverStatusName", serverStatusName, 100);
			DataAccessHelper.ValidateParameterSize("serverStatusDescription", serverStatusDescription, 1000);

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			// The ID is only passed through; no range check is made here, so a zero or negative ID
			// goes to the procedure as given.
			IDataParameter _serverStatusID = daHelper.GetInputParameter("@pServerStatusID", System.Data.DbType.Int32, serverStatusID);
			IDataParameter _serverStatusName = daHelper.GetInputParameter("@pServerStatusName", System.Data.DbType.String, serverStatusName);
			IDataParameter _serverStatusDescription = daHelper.GetInputParameter("@pServerStatusDescription", System.Data.DbType.String, serverStatusDescription);
			IDataParameter _active = daHelper.GetInputParameter("@pActive", System.Data.DbType.Boolean, active);

			int result = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateServerStatus"), 
				ReturnValue, 
				_serverStatusID, 
				_serverStatusName, 
				_serverStatusDescription, 
				_active);

			// A zero result, for example when the procedure reports nothing changed, surfaces as
			// StoredProcedureArgumentException naming UpdateServerStatus.
			if(result == 0)
			{
				throw new StoredProcedureArgumentException("UpdateServerStatus");
			}
			
			return result;
		}

		/// <summary>
		/// Removes a server status by ID; there is no string input, so no length validation step
		/// precedes the call.
		/// </summary>
		public static int DeleteServerStatus
			(
			int serverStatusID
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ServerStatuses, _myType, string.Format("Deleting Database Server Status: {0}", serverStatusID));

			// Only the return value and the ID are sent; the parameter list is shorter than for
			// create and update.
			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _serverStatusID = daHelper.GetInputParameter("@pServerStatusID", System.Data.DbType.Int32, serverStatusID);

			int result = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteServerStatus"), 
				ReturnValue, 
				_serverStatusID);

			// As with the other writes, zero from the execute call is raised as an exception
			// instead of being returned.
			if(result == 0)
			{
				throw new StoredProcedureArgumentException("DeleteServerStatus");
			}
			
			return result;
		}

		/// <summary>
		/// Fetches one server status by ID into a DataSet whose shape the caller can rely on by
		/// name.
		/// </summary>
		public static DataSet ReadServerStatusByID
			(
			int serverStatusID
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ServerStatuses, _myType, string.Format("Reading Database Server Status: {0}", serverStatusID));

			// Passed by reference to ExecuteDataset, which may set it; this method does not read
			// it afterwards.
			int RecordCount = 0;

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _serverStatusID = daHelper.GetInputParameter("@pServerStatusID", System.Data.DbType.Int32, serverStatusID);
			// Output parameter for the dataset cursor; it is passed to every read in this class so
			// the procedure can return its rows through it.
			IDataParameter _dsServerStatus = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// The argument order here is return value, filter input, then the cursor output,
			// matching the other reads.
			DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadServerStatusByID"), ref RecordCount, ReturnValue, _serverStatusID, _dsServerStatus);

			// The DataSet and its first table are renamed so callers can address them as
			// ServerStatuses and ServerStatus whatever names the provider produced; this assumes
			// at least one table came back, or Tables[0] throws.
			ds.DataSetName = "ServerStatuses";
			ds.Tables[0].TableName = "ServerStatus";
			return ds;
		}

		/// <summary>
		/// Looks up a server status by name, with the same result shape as ReadServerStatusByID.
		/// </summary>
		public static DataSet ReadServerStatusByName
			(
			string serverStatusName
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ServerStatuses, _myType, string.Format("Reading Database Server Status: {0}", serverStatusName));

			// The 100-character limit matches the one applied when names are written, so a name
			// that could never be stored is rejected before querying.
			DataAccessHelper.ValidateParameterSize("serverStatusName", serverStatusName, 100);

			int RecordCount = 0;

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _serverStatusName = daHelper.GetInputParameter("@pServerStatusName", System.Data.DbType.String, serverStatusName);
			IDataParameter _dsServerStatus = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadServerStatusByName"), ref RecordCount, ReturnValue, _serverStatusName, _dsServerStatus);

			ds.DataSetName = "ServerStatuses";
			ds.Tables[0].TableName = "ServerStatus";
			return ds;

		}

		/// <summary>
		/// Returns every server status; no input parameters are sent, only the return value and the
		/// cursor.
		/// </summary>
		public static DataSet ReadAllServerStatuses
			(
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ServerStatuses, _myType, string.Format("Reading All Database Server Statuses"));

			int RecordCount = 0;

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _dsServerStatus = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// An empty result still needs one table in the DataSet for the renaming below to
			// succeed.
			DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadAllServerStatuses"), ref RecordCount, ReturnValue, _dsServerStatus);

			ds.DataSetName = "ServerStatuses";
			ds.Tables[0].TableName = "ServerStatus";
			return ds;

		}

		/// <summary>
		/// Resource-status counterpart of CreateServerStatus, with the same parameter order, the
		/// same limits and the same zero-result rule, but resource-status names and its own trace
		/// category.
		/// </summary>
		public static int CreateResourceStatus
			(
			string resourceStatusName, 
			string resourceStatusDescription, 
			bool active
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ResourceStatuses, _myType, string.Format("Creating new Database Resource Status: {0}", resourceStatusName));

			// Names up to 100 characters and descriptions up to 1000, checked before any parameter
			// is built.
			DataAccessHelper.ValidateParameterSize("resourceStatusName", resourceStatusName, 100);
			DataAccessHelper.ValidateParameterSize("resourceStatusDescription", resourceStatusDescription, 1000);

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _resourceStatusName = daHelper.GetInputParameter("@pResourceStatusName", System.Data.DbType.String, resourceStatusName);
			IDataParameter _resourceStatusDescription = daHelper.GetInputParameter("@pResourceStatusDescription", System.Data.DbType.String, resourceStatusDescription);
			IDataParameter _active = daHelper.GetInputParameter("@pActive", System.Data.DbType.Boolean, active);
			// Output slot for the new resource status ID; the method itself returns the execute
			// result.
			IDataParameter _resourceStatusID = daHelper.GetOutputParameter("@pResourceStatusID", System.Data.DbType.Int32);

			int result = daHelper.ExecuteNonQuery(GetStoredProcName("CreateResourceStatus"), 
				ReturnValue, 
				_resourceStatusName, 
				_resourceStatusDescription, 
				_active, 
				_resourceStatusID);

			// Zero from ExecuteNonQuery becomes StoredProcedureArgumentException carrying
			// CreateResourceStatus.
			if(result == 0)
			{
				throw new StoredProcedureArgumentException("CreateResourceStatus");
			}
			
			return result;
		}

		/// <summary>
		/// Updates a resource status by ID; validation, parameter order and error handling mirror
		/// UpdateServerStatus.
		/// </summary>
		public static int UpdateResourceStatus
			(
			int resourceStatusID, 
			string resourceStatusName, 
			string resourceStatusDescription, 
			bool active
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ResourceStatuses, _myType, string.Format("Updating Database Resource Status: {0}", resourceStatusID));

			DataAccessHelper.ValidateParameterSize("resourceStatusName", resourceStatusName, 100);
			DataAccessHelper.ValidateParameterSize("resourceStatusDescription", resourceStatusDescription, 1000);

			// Return value first, then ID, name, description and the active flag, in the same
			// order as the server-status update.
			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _resourceStatusID = daHelper.GetInputParameter("@pResourceStatusID", System.Data.DbType.Int32, resourceStatusID);
			IDataParameter _resourceStatusName = daHelper.GetInputParameter("@pResourceStatusName", System.Data.DbType.String, resourceStatusName);
			IDataParameter _resourceStatusDescription = daHelper.GetInputParameter("@pResourceStatusDescription", System.Data.DbType.String, resourceStatusDescription);
			IDataParameter _active = daHelper.GetInputParameter("@pActive", System.Data.DbType.Boolean, active);

			int result = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateResourceStatus"), 
				ReturnValue, 
				_resourceStatusID, 
				_resourceStatusName, 
				_resourceStatusDescription, 
				_active);

			if(result == 0)
			{
				throw new StoredProcedureArgumentException("UpdateResourceStatus");
			}
			
			return result;
		}

		/// <summary>
		/// Deletes a resource status by ID, with no string validation because only an integer is
		/// passed.
		/// </summary>
		public static int DeleteResourceStatus
			(
			int resourceStatusID
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ResourceStatuses, _myType, string.Format("Deleting Database Resource Status: {0}", resourceStatusID));

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _resourceStatusID = daHelper.GetInputParameter("@pResourceStatusID", System.Data.DbType.Int32, resourceStatusID);

			int result = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteResourceStatus"), 
				ReturnValue, 
				_resourceStatusID);

			// A zero result is reported as an exception naming DeleteResourceStatus.
			if(result == 0)
			{
				throw new StoredProcedureArgumentException("DeleteResourceStatus");
			}
			
			return result;
		}

		/// <summary>
		/// Reads one resource status by ID and returns it under the names ResourceStatuses and
		/// ResourceStatus.
		/// </summary>
		public static DataSet ReadResourceStatusByID
			(
			int resourceStatusID
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ResourceStatuses, _myType, string.Format("Reading Database Resource Status: {0}", resourceStatusID));

			int RecordCount = 0;

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _resourceStatusID = daHelper.GetInputParameter("@pResourceStatusID", System.Data.DbType.Int32, resourceStatusID);
			IDataParameter _dsResourceStatus = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadResourceStatusByID"), ref RecordCount, ReturnValue, _resourceStatusID, _dsResourceStatus);

			// Renaming relies on the first table existing; callers look the table up by these
			// names.
			ds.DataSetName = "ResourceStatuses";
			ds.Tables[0].TableName = "ResourceStatus";
			return ds;
		}

		/// <summary>
		/// Reads a resource status by name after the same 100-character check used on writes.
		/// </summary>
		public static DataSet ReadResourceStatusByName
			(
			string resourceStatusName
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ResourceStatuses, _myType, string.Format("Reading Database Resource Status: {0}", resourceStatusName));

			// Rejects over-long names before any database call is made.
			DataAccessHelper.ValidateParameterSize("resourceStatusName", resourceStatusName, 100);

			int RecordCount = 0;

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _resourceStatusName = daHelper.GetInputParameter("@pResourceStatusName", System.Data.DbType.String, resourceStatusName);
			IDataParameter _dsResourceStatus = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadResourceStatusByName"), ref RecordCount, ReturnValue, _resourceStatusName, _dsResourceStatus);

			ds.DataSetName = "ResourceStatuses";
			ds.Tables[0].TableName = "ResourceStatus";
			return ds;

		}

		/// <summary>
		/// Returns all resource statuses, passing only the return value and the cursor.
		/// </summary>
		public static DataSet ReadAllResourceStatuses
			(
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ResourceStatuses, _myType, string.Format("Reading All Database Resource Statuses"));

			int RecordCount = 0;

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _dsResourceStatus = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadAllResourceStatuses"), ref RecordCount, ReturnValue, _dsResourceStatus);

			// Gives the DataSet the same names as the single-row reads, so callers can treat all
			// three resource-status reads alike.
			ds.DataSetName = "ResourceStatuses";
			ds.Tables[0].TableName = "ResourceStatus";
			return ds;

		}

		/// <summary>
		/// Resource sub-status counterpart of the create methods above, with the same limits, the
		/// same output ID parameter and the same zero-result rule.
		/// </summary>
		public static int CreateResourceSubStatus
			(
			string resourceSubStatusName, 
			string resourceSubStatusDescription, 
			bool active
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ResourceSubStatuses, _myType, string.Format("Creating new Database Resource Sub Status: {0}", resourceSubStatusName));

			DataAccessHelper.ValidateParameterSize("resourceSubStatusName", resourceSubStatusName, 100);
			DataAccessHelper.ValidateParameterSize("resourceSubStatusDescription", resourceSubStatusDescription, 1000);

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _resourceSubStatusName = daHelper.GetInputParameter("@pResourceSubStatusName", System.Data.DbType.String, resourceSubStatusName);
			IDataParameter _resourceSubStatusDescription = daHelper.GetInputParameter("@pResourceSubStatusDescription", System.Data.DbType.String, resourceSubStatusDescription);
			IDataParameter _active = daHelper.GetInputParameter("@pActive", System.Data.DbType.Boolean, active);
			// Lets the procedure report the new sub-status ID; it is not read back by this method.
			IDataParameter _resourceSubStatusID = daHelper.GetOutputParameter("@pResourceSubStatusID", System.Data.DbType.Int32);

			int result = daHelper.ExecuteNonQuery(GetStoredProcName("CreateResourceSubStatus"), 
				ReturnValue, 
				_resourceSubStatusName, 
				_resourceSubStatusDescription, 
				_active, 
				_resourceSubStatusID);

			// Zero from the execute call is raised with the name CreateResourceSubStatus.
			if(result == 0)
			{
				throw new StoredProcedureArgumentException("CreateResourceSubStatus");
			}
			
			return result;
		}

		/// <summary>
		/// Updates a resource sub-status by ID, validating the name and description lengths first.
		/// </summary>
		public static int UpdateResourceSubStatus
			(
			int resourceSubStatusID, 
			string resourceSubStatusName, 
			string resourceSubStatusDescription, 
			bool active
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ResourceSubStatuses, _myType, string.Format("Updating Database Resource Sub Status: {0}", resourceSubStatusID));

			DataAccessHelper.ValidateParameterSize("resourceSubStatusName", resourceSubStatusName, 100);
			DataAccessHelper.ValidateParameterSize("resourceSubStatusDescription", resourceSubStatusDescription, 1000);

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _resourceSubStatusID = daHelper.GetInputParameter("@pResourceSubStatusID", System.Data.DbType.Int32, resourceSubStatusID);
			IDataParameter _resourceSubStatusName = daHelper.GetInputParameter("@pResourceSubStatusName", System.Data.DbType.String, resourceSubStatusName);
			IDataParameter _resourceSubStatusDescription = daHelper.GetInputParameter("@pResourceSubStatusDescription", System.Data.DbType.String, resourceSubStatusDescription);
			IDataParameter _active = daHelper.GetInputParameter("@pActive", System.Data.DbType.Boolean, active);

			int result = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateResourceSubStatus"), 
				ReturnValue, 
				_resourceSubStatusID, 
				_resourceSubStatusName, 
				_resourceSubStatusDescription, 
				_active);

			// A zero result throws instead of returning, as in every write method here.
			if(result == 0)
			{
				throw new StoredProcedureArgumentException("UpdateResourceSubStatus");
			}
			
			return result;
		}

		/// <summary>
		/// Deletes a resource sub-status by ID; only the return value and the ID are bound.
		/// </summary>
		public static int DeleteResourceSubStatus
			(
			int resourceSubStatusID
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ResourceSubStatuses, _myType, string.Format("Deleting Database Resource Sub Status: {0}", resourceSubStatusID));

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _resourceSubStatusID = daHelper.GetInputParameter("@pResourceSubStatusID", System.Data.DbType.Int32, resourceSubStatusID);

			int result = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteResourceSubStatus"), 
				ReturnValue, 
				_resourceSubStatusID);

			if(result == 0)
			{
				throw new StoredProcedureArgumentException("DeleteResourceSubStatus");
			}
			
			return result;
		}

		/// <summary>
		/// Reads one resource sub-status by ID; the result is renamed ResourceSubStatuses with a
		/// table named ResourceSubStatus.
		/// </summary>
		public static DataSet ReadResourceSubStatusByID
			(
			int resourceSubStatusID
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ResourceSubStatuses, _myType, string.Format("Reading Database Resource Sub Status: {0}", resourceSubStatusID));

			int RecordCount = 0;

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _resourceSubStatusID = daHelper.GetInputParameter("@pResourceSubStatusID", System.Data.DbType.Int32, resourceSubStatusID);
			IDataParameter _dsResourceSubStatus = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadResourceSubStatusByID"), ref RecordCount, ReturnValue, _resourceSubStatusID, _dsResourceSubStatus);

			// Requires the returned DataSet to hold at least one table before the rename.
			ds.DataSetName = "ResourceSubStatuses";
			ds.Tables[0].TableName = "ResourceSubStatus";
			return ds;
		}

		/// <summary>
		/// Looks up a sub-status by name after the 100-character length check.
		/// </summary>
		public static DataSet ReadResourceSubStatusByName
			(
			string resourceSubStatusName
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ResourceSubStatuses, _myType, string.Format("Reading Database Resource Sub Status: {0}", resourceSubStatusName));

			DataAccessHelper.ValidateParameterSize("resourceSubStatusName", resourceSubStatusName, 100);

			int RecordCount = 0;

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _resourceSubStatusName = daHelper.GetInputParameter("@pResourceSubStatusName", System.Data.DbType.String, resourceSubStatusName);
			IDataParameter _dsResourceSubStatus = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadResourceSubStatusByName"), ref RecordCount, ReturnValue, _resourceSubStatusName, _dsResourceSubStatus);

			ds.DataSetName = "ResourceSubStatuses";
			ds.Tables[0].TableName = "ResourceSubStatus";
			return ds;

		}

		/// <summary>
		/// Returns every resource sub-status through the cursor output parameter.
		/// </summary>
		public static DataSet ReadAllResourceSubStatuses
			(
			) 
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TRACE_CATEGORY_ResourceSubStatuses, _myType, string.Format("Reading All Database Resource Sub Statuses"));

			int RecordCount = 0;

			IDataParameter ReturnValue = daHelper.GetReturnValueParameter();
			IDataParameter _dsResourceSubStatus = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadAllResourceSubStatuses"), ref RecordCount, ReturnValue, _dsResourceSubStatus);

			ds.DataSetName = "ResourceSubStatuses";
			ds.Tables[0].TableName = "ResourceSubStatus";
			return ds;

		}

		/// <summary>
		/// Helper function to contain logic detailing which set of stored procedures to use in the 
		/// given data environment.
		/// </summary>
		private static string GetStoredProcName(string methodName)
		{
			// The data source type is read once and used by both switches below, so the prefix and
			// the name table always agree on the source.
			DataSourcesEnum DataSourceType = daHelperType;
			// Starts empty so that only SQL Server names get a schema prefix.
			string prefix = string.Empty;

			// Only MSSQLServer gets the dbo. prefix; every other type, including Oracle, keeps the
			// empty prefix.
			switch (DataSourceType)
			{
				case (DataSourcesEnum.MSSQLServer):
					prefix = "dbo.";
					break;
				default:
					prefix = string.Empty;
					break;
			}

			// Picks the naming scheme: SQL Server, PostgreSQL and MySQL share one table of PRC_
			// names, while Oracle uses package-qualified names; for example DeleteServerStatus
			// resolves to dbo.PRC_DeleteServerStatus on SQL Server, PRC_DeleteServerStatus on
			// PostgreSQL and PKG_SERVER_STATUS_PROCS.PRC_DelServerStatus on Oracle.
			switch (DataSourceType)
			{
				case (DataSourcesEnum.MSSQLServer):
				case (DataSourcesEnum.PostgreSQL):
				case (DataSourcesEnum.MySQL):
					// The string switch is case-sensitive, so the names the public methods pass
					// must match these labels character for character.
					switch (methodName)
					{
						case ("CreateServerStatus"):
							return prefix + "PRC_InsertServerStatus";
						case ("UpdateServerStatus"):
							return prefix + "PRC_UpdateServerStatus";
						case ("DeleteServerStatus"):
							return prefix + "PRC_DeleteServerStatus";
                        case ("ReadServerStatusByID"):
							return prefix + "PRC_ReadServerStatusByID";
                        case ("ReadServerStatusByName"):
							return prefix + "PRC_ReadServerStatusByName";
						// The read-all operations map to plural procedure names without a ReadAll
						// prefix, for example ReadAllServerStatuses becomes
						// PRC_ReadServerStatuses.
						case("ReadAllServerStatuses"):
							return prefix + "PRC_ReadServerStatuses";
						case ("CreateResourceStatus"):
							return prefix + "PRC_InsertResourceStatus";
						case ("UpdateResourceStatus"):
							return prefix + "PRC_UpdateResourceStatus";
						case ("DeleteResourceStatus"):
							return prefix + "PRC_DeleteResourceStatus";
                        case ("ReadResourceStatusByID"):
							return prefix + "PRC_ReadResourceStatusByID";
                        case ("ReadResourceStatusByName"):
							return prefix + "PRC_ReadResourceStatusByName";
						case("ReadAllResourceStatuses"):
							return prefix + "PRC_ReadResourceStatuses";
						case ("CreateResourceSubStatus"):
							return prefix + "PRC_InsertResourceSubStatus";
						case ("UpdateResourceSubStatus"):
							return prefix + "PRC_UpdateResourceSubStatus";
						case ("DeleteResourceSubStatus"):
							return prefix + "PRC_DeleteResourceSubStatus";
                        case ("ReadResourceSubStatusByID"):
							return prefix + "PRC_ReadResourceSubStatusByID";
                        case ("ReadResourceSubStatusByName"):
							return prefix + "PRC_ReadResourceSubStatusByName";
						case("ReadAllResourceSubStatuses"):
							return prefix + "PRC_ReadResourceSubStatuses";
						// An unknown operation name gives an empty string rather than an
						// exception, so the failure shows up only when the empty name is executed.
						default:
							return string.Empty;
					}
				// Oracle names use Ins, Upd and Del where the other sources use Insert, Update and
				// Delete, and each entity family lives in its own package, so no prefix is added.
				case (DataSourcesEnum.Oracle):
					switch (methodName)
					{
						case ("CreateServerStatus"):
							return "PKG_SERVER_STATUS_PROCS.PRC_InsServerStatus";
						case ("UpdateServerStatus"):
							return "PKG_SERVER_STATUS_PROCS.PRC_UpdServerStatus";
						case ("DeleteServerStatus"):
							return "PKG_SERVER_STATUS_PROCS.PRC_DelServerStatus";
                        case ("ReadServerStatusByID"):
							return "PKG_SERVER_STATUS_PROCS.PRC_ReadServerStatusByID";
                        case ("ReadServerStatusByName"):
							return "PKG_SERVER_STATUS_PROCS.PRC_ReadServerStatusByName";
						case("ReadAllServerStatuses"):
							return "PKG_SERVER_STATUS_PROCS.PRC_ReadServerStatuses";
						case ("CreateResourceStatus"):
							return "PKG_RESOURCE_STATUS_PROCS.PRC_InsResourceStatus";
						case ("UpdateResourceStatus"):
							return "PKG_RESOURCE_STATUS_PROCS.PRC_UpdResourceStatus";
						case ("DeleteResourceStatus"):
							return "PKG_RESOURCE_STATUS_PROCS.PRC_DelResourceStatus";
                        case ("ReadResourceStatusByID"):
							return "PKG_RESOURCE_STATUS_PROCS.PRC_ReadResourceStatusByID";
                        case ("ReadResourceStatusByName"):
							return "PKG_RESOURCE_STATUS_PROCS.PRC_ReadResourceStatusByName";
						case("ReadAllResourceStatuses"):
							return "PKG_RESOURCE_STATUS_PROCS.PRC_ReadResourceStatuses";
						case ("CreateResourceSubStatus"):
							return "PKG_RESOURCE_SUBSTATUS_PROCS.PRC_InsResourceSubStatus";
						case ("UpdateResourceSubStatus"):
							return "PKG_RESOURCE_SUBSTATUS_PROCS.PRC_UpdResourceSubStatus";
						case ("DeleteResourceSubStatus"):
							return "PKG_RESOURCE_SUBSTATUS_PROCS.PRC_DelResourceSubStatus";
                        case ("ReadResourceSubStatusByID"):
							return "PKG_RESOURCE_SUBSTATUS_PROCS.PRC_ReadResourceSubStatusByID";
                        case ("ReadResourceSubStatusByName"):
							return "PKG_RESOURCE_SUBSTATUS_PROCS.PRC_ReadResourcSubStatusByName";
						case("ReadAllResourceSubStatuses"):
							return "PKG_RESOURCE_SUBSTATUS_PROCS.PRC_ReadResourceSubStatuses";
						// As in the first table, an unmatched operation name returns an empty
						// string.
						default:
							return string.Empty;
					}
				// Any data source type not listed above throws InvalidDataSourceException carrying
				// the operation name, so every public method fails before executing on an
				// unsupported source.
				default:
					throw new InvalidDataSourceException(methodName);
			}
		}
		
	}
}
