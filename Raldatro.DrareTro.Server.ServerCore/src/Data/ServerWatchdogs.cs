using System;
using System.Data;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
  /// <summary>
  /// Data access for server watchdog records.
  /// </summary>
  [Traceable(TraceLevel.Verbose)]
  public class ServerWatchdogs : DataAccessLibraryBase
  {				
		// Constants

    // Trace Categories
    private const string TRACE_CATEGORY_ServerWatchdogs = "Server_Data_Server_Watchdogs";

    // Static Variables
		private static Type _myType = typeof( ServerWatchdogs );
		
		// Methods
    #region ServerWatchdogs Methods

    /// <summary>
    /// Method for Create ServerWatchdog
    /// </summary>
    /// <returns>Number of rows affected</returns>
    public static int CreateServerWatchdog(int serverID, DateTime lastCheckedInDate, int maxDateIntervalMinutes)
    {
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_ServerWatchdogs, _myType, String.Format("Creating Database Server Watchdog Record for Server: {0}", serverID)); }

      IDataParameter parmReturn				  = daHelper.GetReturnValueParameter();

      IDataParameter parmServerID				= daHelper.GetInputParameter("@pServerID",             DbType.Int32,        serverID);
      IDataParameter parmLastCheckedInDate  = daHelper.GetInputParameter("@pLastCheckedInDate",    DbType.DateTime,     lastCheckedInDate);

      // A maxDateIntervalMinutes of -1 is sent as database NULL, so callers pass -1 to leave the
      // interval unset; any other value, including 0, is stored as given.
      IDataParameter parmMaxDateIntervalMinutes  = daHelper.GetInputParameter("@pMaxDateIntervalMinutes", DbType.Int32,        maxDateIntervalMinutes.Equals(-1) ? System.DBNull.Value  : (object) maxDateIntervalMinutes );

			// This output parameter is passed to ExecuteNonQuery below and receives the new
			// watchdog ID from the insert procedure.
			IDataParameter parmServerWatchdogID = daHelper.GetOutputParameter("@pServerWatchdogID",   DbType.Int32);

			// An unknown method name maps to an empty procedure name here, so a name must be added
			// to both branches of GetStoredProcName before it can be called.
			int rows			= daHelper.ExecuteNonQuery( GetStoredProcName( "CreateServerWatchdog" ),
				parmReturn,
        parmServerID,
        parmLastCheckedInDate,
        parmMaxDateIntervalMinutes,
        parmServerWatchdogID
				);

			// Zero rows affected is treated as a failed call rather than a quiet no-op, so callers
			// see an exception instead of a count of 0.
			if( rows == 0 )
			{
				throw new StoredProcedureArgumentException("CreateServerWatchdog");
			}

			return rows;
    }
    /// <summary>
    /// Method for Update ServerWatchdog
    /// </summary>
    /// <returns>Number of rows affected</returns>
    public static int UpdateServerWatchdog(int serverWatchdogID, int serverID, DateTime lastCheckedInDate, int maxDateIntervalMinutes)
    {
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_ServerWatchdogs, _myType, String.Format("Updating Database Server Watchdog Record for ServerWatchdogID: {0}", serverWatchdogID)); }

      IDataParameter parmReturn				  = daHelper.GetReturnValueParameter();

      IDataParameter parmServerWatchdogID    = daHelper.GetInputParameter("@pServerWatchdogID",    DbType.Int32,    serverWatchdogID);
      IDataParameter parmServerID				     = daHelper.GetInputParameter("@pServerID",            DbType.Int32,    serverID);
      IDataParameter parmLastCheckedInDate   = daHelper.GetInputParameter("@pLastCheckedInDate",   DbType.DateTime, lastCheckedInDate);

      // The same -1 convention as on create: -1 clears the interval to NULL rather than leaving
      // the stored value as it was.
      IDataParameter parmMaxDateIntervalMinutes  = daHelper.GetInputParameter("@pMaxDateIntervalMinutes", DbType.Int32,        maxDateIntervalMinutes.Equals(-1) ? System.DBNull.Value  : (object) maxDateIntervalMinutes );

			int rows			= daHelper.ExecuteNonQuery( GetStoredProcName( "UpdateServerWatchdog" ),
				parmReturn,
        parmServerWatchdogID,
        parmServerID,
        parmLastCheckedInDate,
        parmMaxDateIntervalMinutes
				);

			// An update that matches no watchdog ID throws, so updating a record that was already
			// deleted surfaces as an error.
			if( rows == 0 )
			{
				throw new StoredProcedureArgumentException("UpdateServerWatchdog");
			}

			return rows;
    }
    /// <summary>
    /// Method for Update ServerWatchdog By Server
    /// </summary>
    /// <returns>Number of rows affected</returns>
    public static int UpdateServerWatchdogByServer(int serverID, DateTime lastCheckedInDate, int maxDateIntervalMinutes)
    {
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_ServerWatchdogs, _myType, String.Format("Updating Database Server Watchdog Record for Server: {0}", serverID)); }

      IDataParameter parmReturn				  = daHelper.GetReturnValueParameter();

      IDataParameter parmServerID				     = daHelper.GetInputParameter("@pServerID",            DbType.Int32,    serverID);
      IDataParameter parmLastCheckedInDate   = daHelper.GetInputParameter("@pLastCheckedInDate",   DbType.DateTime, lastCheckedInDate);

      // The record is located by server ID alone, so this relies on one watchdog row per server.
      IDataParameter parmMaxDateIntervalMinutes  = daHelper.GetInputParameter("@pMaxDateIntervalMinutes", DbType.Int32,        maxDateIntervalMinutes.Equals(-1) ? System.DBNull.Value  : (object) maxDateIntervalMinutes );

			int rows			= daHelper.ExecuteNonQuery( GetStoredProcName( "UpdateServerWatchdogByServer" ),
				parmReturn,
        parmServerID,
        parmLastCheckedInDate,
        parmMaxDateIntervalMinutes
				);

			// Throws when the server has no watchdog row yet; callers that want upsert behaviour
			// must create the row on this failure.
			if( rows == 0 )
			{
				throw new StoredProcedureArgumentException("UpdateServerWatchdogByServer");
			}

			return rows;
    }
    /// <summary>
    /// Method for Delete ServerWatchdog
    /// </summary>
    /// <returns>Number of rows affected</returns>
    public static int DeleteServerWatchdog(int serverWatchdogID)
    {			
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_ServerWatchdogs, _myType, String.Format("Deleting Database Server Watchdog Record for ServerWatchdogID: {0}", serverWatchdogID)); }

      IDataParameter parmReturn				  = daHelper.GetReturnValueParameter();

      IDataParameter parmServerWatchdogID	= daHelper.GetInputParameter("@pServerWatchdogID",  DbType.Int32,     serverWatchdogID);

			int rows			= daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteServerWatchdog" ),
        parmReturn, 
        parmServerWatchdogID
				);

			// Deleting an ID that does not exist throws rather than returning 0, so repeated
			// deletes are not idempotent.
			if( rows == 0 )
			{
				throw new StoredProcedureArgumentException("DeleteServerWatchdog");
			}

			return rows;
    }

    /// <summary>
    /// Method for Delete ServerWatchdog By Server
    /// </summary>
    /// <returns>Number of rows affected</returns>
    public static int DeleteServerWatchdogByServer(int serverID)
    {			
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_ServerWatchdogs, _myType, String.Format("Deleting Database Server Watchdog Record for Server: {0}", serverID)); }

      IDataParameter parmReturn				  = daHelper.GetReturnValueParameter();
      IDataParameter parmServerID	      = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);

      int rows = daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteServerWatchdogByServer" ),
        parmReturn,
        parmServerID
				);

      // The same rule applies by server: a server with no watchdog row makes this throw.
      if( rows == 0 )
			{
        throw new StoredProcedureArgumentException("DeleteServerWatchdogByServer");
			}

			return rows;
    }

    /// <summary>
    /// Method for Read ServerWatchdog By ID
    /// </summary>
    /// <returns>DataSet</returns>
    public static DataSet ReadServerWatchdogByID(int serverWatchdogID)
    {
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_ServerWatchdogs, _myType, String.Format("Reading Database Server Watchdog Record for ServerWatchdogID: {0}", serverWatchdogID)); }

			int rows							      = 0;


			IDataParameter parmReturn					  = daHelper.GetReturnValueParameter();
      IDataParameter parmServerWatchdogID	  = daHelper.GetInputParameter("@pServerWatchdogID", DbType.Int32, serverWatchdogID);
			// The cursor output parameter lets Oracle and PostgreSQL return the result set; it is
			// passed on every engine so a single call path serves all of them.
			IDataParameter parmDataset					  = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// Execute the ExecuteDataset method using the three parameters.
			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName( "ReadServerWatchdogByID" ), ref rows, parmReturn, parmServerWatchdogID, parmDataset );
			
			// Name the tables 'ServerWatchdog'. 
			ds.DataSetName = "ServerWatchdogRecords";
			// Tables[0] must exist; if the procedure returns no result set this throws, while an
			// empty result still yields an empty named table.
			ds.Tables[0].TableName = "ServerWatchdog";

			return ds;

    }

    /// <summary>
    /// Method for Read ServerWatchdog By Server
    /// </summary>
    /// <returns>DataSet</returns>
    public static DataSet ReadServerWatchdogByServer(int serverID)
    {
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_ServerWatchdogs, _myType, String.Format("Reading Database Server Watchdog Record for Server: {0}", serverID)); }

			int rows							      = 0;


			IDataParameter parmReturn					  = daHelper.GetReturnValueParameter();
      IDataParameter parmServerID	  = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);
			IDataParameter parmDataset					  = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// Execute the ExecuteDataset method using the three parameters.
			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName( "ReadServerWatchdogByServer" ), ref rows, parmReturn, parmServerID, parmDataset );
			
			// Name the tables 'ServerWatchdog'. 
			ds.DataSetName = "ServerWatchdogRecords";
			// Callers find the rows by the table name "ServerWatchdog", so it must match across
			// all three read methods.
			ds.Tables[0].TableName = "ServerWatchdog";

			return ds;

    }

    /// <summary>
    /// Method for Read all ServerWatchdog
    /// </summary>
    /// <returns>DataSet</returns>
    public static DataSet ReadAllServerWatchdogs()
    {
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_ServerWatchdogs, _myType, String.Format("Reading All Database Server Watchdog Records")); }

			int rows							      = 0;


			IDataParameter parmReturn					  = daHelper.GetReturnValueParameter();
			IDataParameter parmDataset					  = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// Execute the ExecuteDataset method using the two parameters.
			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName( "ReadAllServerWatchdogs" ), ref rows, parmReturn, parmDataset );
			
			// Name the tables 'ServerWatchdog'. 
			ds.DataSetName = "ServerWatchdogRecords";
			ds.Tables[0].TableName = "ServerWatchdog";

			return ds;

    }
     
    #endregion


    #region Utility Methods
    
    /// <summary>
    /// Method to return the stored procedure name
    /// </summary>
    /// <returns>stored procedure name</returns>
		private static string GetStoredProcName(string methodName)
		{						
			// The engine is read on every call, so the prefix and the name map always follow the
			// current helper type.
			DataAccessLibraryBase.DataSourcesEnum daEnum = DataAccessLibraryBase.daHelperType;

			// NB: Specify the fully qualified stored procedure name including the name of the schema next to which means from which dbo is referenced 
			string strDB = string.Empty;

			// Give a proper handle on fully qualified stored proc names			
			switch (daEnum)
			{
				case DataAccessLibraryBase.DataSourcesEnum.MSSQLServer:
					// Only SQL Server gets the schema prefix; for example, "CreateServerWatchdog"
					// becomes "dbo.PRC_InsertServerWatchdog" there and "PRC_InsertServerWatchdog"
					// on PostgreSQL or MySQL.
					strDB = "dbo.";
					break;
				default:
					strDB = string.Empty;		// PostgreSQL doesnt need fully qualified names													
					break;
			}

			// Return the name of the stored procedure based on which daHelper is being used, MSSQLServer, Oracle or PostgreSQL
			// All supported server watchdog methods must be listed
			switch (daEnum)
			{															
          // These three engines share one set of procedure names and differ only by the prefix
          // chosen above.
          case DataAccessLibraryBase.DataSourcesEnum.MSSQLServer: 
            case DataAccessLibraryBase.DataSourcesEnum.PostgreSQL: 
            case DataAccessLibraryBase.DataSourcesEnum.MySQL:
            switch( methodName )
            {
              case "CreateServerWatchdog":
                return strDB + "PRC_InsertServerWatchdog";
              case "UpdateServerWatchdog":
                return strDB + "PRC_UpdateServerWatchdog";
              case "UpdateServerWatchdogByServer":
                return strDB + "PRC_UpdateServerWatchdogByServer";
              case "DeleteServerWatchdog":
                return strDB + "PRC_DeleteServerWatchdog";
              case "DeleteServerWatchdogByServer":
                return strDB + "PRC_DeleteServerWatchdogByServer";
              case "ReadServerWatchdogByID":
                return strDB + "PRC_ReadServerWatchdogByID";
              case "ReadServerWatchdogByServer":
                // The procedure names here differ from the method names, so a lookup by method
                // name alone would not find them; the map is the only link between the two.
                return strDB + "PRC_ReadServerWatchdogByServerID";
              case "ReadAllServerWatchdogs":
                return strDB + "PRC_ReadAllServerWatchdoges";
              default:
                return string.Empty;
            }
					
				// Oracle procedures sit in a package and use shortened names such as
				// PRC_InsServerWatchdog, so they cannot share the map above.
				case DataAccessLibraryBase.DataSourcesEnum.Oracle:
          switch( methodName )
          {
            case "CreateServerWatchdog":
              return "PKG_SERVER_WATCHDOG_PROCS.PRC_InsServerWatchdog";
            case "UpdateServerWatchdog":
              return "PKG_SERVER_WATCHDOG_PROCS.PRC_UpdServerWatchdog";
            case "UpdateServerWatchdogByServer":
              return "PKG_SERVER_WATCHDOG_PROCS.PRC_UpdServerWatchdogByServer";
            case "DeleteServerWatchdog":
              return "PKG_SERVER_WATCHDOG_PROCS.PRC_DelServerWatchdog";
            case "DeleteServerWatchdogByServer":
              return "PKG_SERVER_WATCHDOG_PROCS.PRC_DelServerWatchdogByServer";
            case "ReadServerWatchdogByID":
              return "PKG_SERVER_WATCHDOG_PROCS.PRC_ReadServerWatchdogByID";
            case "ReadServerWatchdogByServer":
              return "PKG_SERVER_WATCHDOG_PROCS.PRC_ReadServerWatchdogByServer";
            case "ReadAllServerWatchdogs":
              return "PKG_SERVER_WATCHDOG_PROCS.PRC_ReadAllServerWatchdoges";
            default:
              return string.Empty;
          }

				// Any engine not listed above throws, so adding an engine needs a branch in both
				// switches.
				default:					
					throw new InvalidDataSourceException(methodName);
			}
		}

    #endregion
	}
}
