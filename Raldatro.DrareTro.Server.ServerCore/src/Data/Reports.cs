/*
 * Runs the administrative report queries against the database. Every report method except the
 * short ReadLoggedPackets overload follows the same path. It turns its filter arguments into
 * parameters, gets a stored procedure name for the configured database from GetStoredProcName, and
 * runs it with ExecuteDataset. It then renames the returned DataSet and its first table before
 * returning it. Sentinel inputs (Constants.NullDateValue for dates, -1 for integers, empty
 * strings) become DBNull, so the procedure receives no value for that filter. GetStoredProcName
 * reads the data source type from the base class and either adds a schema prefix, adds an Oracle
 * package name, or throws for a source it does not list.
 */
using System;
using System.Data;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;


namespace Raldatro.DrareTro.Server.ServerCore.Data
{
	/// <summary>
	/// Data access for administrative reports.
	/// </summary>
  [Traceable(TraceLevel.Verbose)]
  public class Reports : DataAccessLibraryBase
  {
    // Constants
    private const string TRACE_CATEGORY_Reports = "Server_Data_Reports";
    /// <summary>
    /// Row cap used only by the ReadLoggedPackets overload that takes no maxPacketsReturned
    /// argument.
    /// </summary>
    private const int DefaultMaxPacketsReturned = 100;  // defaults to 100

    // Static Variables
    private static Type _myType = typeof( Reports );

    // Methods
    #region Reports Methods

    /// <summary>
    /// Method for Read Top Active Users
    /// </summary>
    /// <returns>DataSet</returns>
    public static DataSet ReadTopActiveUsers(DateTime startDate, DateTime endDate)
    {
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_Reports, _myType, "Reading Database Report of Top Active Users"); }

			// ExecuteDataset needs this variable because it takes the count by reference; the
			// method returns only the DataSet.
			int rows = 0;

      // The return-value parameter goes first in the ExecuteDataset call below, ahead of the input
      // filters.
      IDataParameter parmReturn					  = daHelper.GetReturnValueParameter();
      // A start date equal to Constants.NullDateValue is sent as DBNull instead of a date, so
      // callers pass that constant to leave the bound open.
      IDataParameter parmStartDate          = daHelper.GetInputParameter("@pStartDate",         DbType.DateTime, startDate.Equals(Constants.NullDateValue) ? System.DBNull.Value : (object) startDate);
      // Same sentinel rule as the start date; either bound can be open independently of the other.
      IDataParameter parmEndDate            = daHelper.GetInputParameter("@pEndDate",           DbType.DateTime, endDate.Equals(Constants.NullDateValue) ? System.DBNull.Value : (object) endDate);
			// The cursor output parameter is passed last, after the inputs, in the ExecuteDataset
			// call.
			IDataParameter parmDataset					  = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// Execute the ExecuteDataset method using the four parameters.
			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName( "ReadTopActiveUsers" ), ref rows, parmReturn, parmStartDate, parmEndDate, parmDataset );
			
			// Name the tables 'TopActiveUsers'. 
			ds.DataSetName = "TopActiveUsers";
			// Only the first table is renamed; if the DataSet has no tables, this indexer throws
			// instead of returning an empty report.
			ds.Tables[0].TableName = "TopActiveUser";

			// The caller receives the DataSet named "TopActiveUsers" containing the table
			// "TopActiveUser".
			return ds;
    }

    /// <summary>
    /// Method for Read Top InActive Users
    /// </summary>
    /// <returns>DataSet</returns>
    public static DataSet ReadTopInActiveUsers(DateTime startDate, DateTime endDate)
    {
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_Reports, _myType, "Reading Database Report of Top InActive Users"); }

			// Only needed for the ref argument of ExecuteDataset.
			int rows = 0;

      // This method builds the same four parameters as ReadTopActiveUsers; only the procedure key
      // and the DataSet and table names differ.
      IDataParameter parmReturn					  = daHelper.GetReturnValueParameter();
      // A NullDateValue start date becomes DBNull, which leaves the lower bound open.
      IDataParameter parmStartDate          = daHelper.GetInputParameter("@pStartDate",         DbType.DateTime, startDate.Equals(Constants.NullDateValue) ? System.DBNull.Value : (object) startDate);
      // A NullDateValue end date becomes DBNull, which leaves the upper bound open.
      IDataParameter parmEndDate            = daHelper.GetInputParameter("@pEndDate",           DbType.DateTime, endDate.Equals(Constants.NullDateValue) ? System.DBNull.Value : (object) endDate);
			// The cursor parameter stays last in the argument list.
			IDataParameter parmDataset					  = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// Execute the ExecuteDataset method using the four parameters.
			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName( "ReadTopInActiveUsers" ), ref rows, parmReturn, parmStartDate, parmEndDate, parmDataset );
			
			// Name the tables 'TopInActiveUsers'. 
			ds.DataSetName = "TopInActiveUsers";
			// A result without a first table makes this indexer throw.
			ds.Tables[0].TableName = "TopInActiveUser";

			// The caller receives the DataSet named "TopInActiveUsers".
			return ds;
    }
    
    /// <summary>
    /// Method for Read Top Storage Users
    /// </summary>
    /// <returns>DataSet</returns>
    public static DataSet ReadTopStorageUsers()
    {
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_Reports, _myType, "Reading Database Report of Top Storage Users"); }

			// Only needed for the ref argument of ExecuteDataset.
			int rows = 0;

      // This report takes no filters, so only the return-value and cursor parameters are built.
      IDataParameter parmReturn					  = daHelper.GetReturnValueParameter();
			// The cursor parameter comes last in the call, as in the other reports.
			IDataParameter parmDataset					  = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// Execute the ExecuteDataset method using the two parameters.
			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName( "ReadTopStorageUsers" ), ref rows, parmReturn, parmDataset );
			
			// Name the tables 'TopStorageUsers'. 
			ds.DataSetName = "TopStorageUsers";
			// If the procedure returns no table, this indexer throws.
			ds.Tables[0].TableName = "TopStorageUser";

			// The caller receives the DataSet named "TopStorageUsers".
			return ds;     
    }
    /// <summary>
    /// Method for Read Users Currently Online
    /// </summary>
    /// <returns>DataSet</returns>
    public static DataSet ReadUsersCurrentlyOnline()
    {
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_Reports, _myType, "Reading Database Report of Users Currently Online"); }

			// Only needed for the ref argument of ExecuteDataset.
			int rows = 0;

      // This report takes no filters and has the same two-parameter shape as ReadTopStorageUsers.
      IDataParameter parmReturn					  = daHelper.GetReturnValueParameter();
			// The cursor parameter is passed after the return value.
			IDataParameter parmDataset					  = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// Execute the ExecuteDataset method using the two parameters.
			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName( "ReadUsersCurrentlyOnline" ), ref rows, parmReturn, parmDataset );
			
			// Name the tables 'OnlineUsers'. 
			ds.DataSetName = "OnlineUsers";
			// The names here ("OnlineUsers" and "OnlineUser") differ from the method name, so
			// consumers must look up these exact strings.
			ds.Tables[0].TableName = "OnlineUser";

			// The caller receives the renamed DataSet.
			return ds;     
    }
    /// <summary>
    /// Method for Read License Violations
    /// </summary>
    /// <returns>DataSet</returns>
    public static DataSet ReadLicenseViolations(DateTime startDate, DateTime endDate)
    {
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_Reports, _myType, "Reading Database Report of License Violations"); }

			// Only needed for the ref argument of ExecuteDataset.
			int rows = 0;

      // This method uses the same date-range parameter shape as the active-user reports.
      IDataParameter parmReturn					  = daHelper.GetReturnValueParameter();
      // NullDateValue becomes DBNull, which leaves the start of the range open.
      IDataParameter parmStartDate          = daHelper.GetInputParameter("@pStartDate",         DbType.DateTime, startDate.Equals(Constants.NullDateValue) ? System.DBNull.Value : (object) startDate);
      // NullDateValue becomes DBNull, which leaves the end of the range open.
      IDataParameter parmEndDate            = daHelper.GetInputParameter("@pEndDate",           DbType.DateTime, endDate.Equals(Constants.NullDateValue) ? System.DBNull.Value : (object) endDate);
			// The cursor parameter is passed last.
			IDataParameter parmDataset					  = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// Execute the ExecuteDataset method using the four parameters.
			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName( "ReadLicenseViolations" ), ref rows, parmReturn, parmStartDate, parmEndDate, parmDataset );
			
			// Name the tables 'LicenseViolations'. 
			ds.DataSetName = "LicenseViolations";
			// If the procedure returns no table, this indexer throws.
			ds.Tables[0].TableName = "LicenseViolation";

			// The caller receives the DataSet named "LicenseViolations".
			return ds;     
    }
    /// <summary>
    /// Method for Read Logged Packets
    /// </summary>
    /// <returns>DataSet</returns>
    public static DataSet ReadLoggedPackets(int packetTypeID, 
                                                string threadID, 
                                                string fromUserJIDDomain, 
                                                string fromUserJIDNode, 
                                                string fromUserJIDResource, 
                                                string toUserJIDDomain,
                                                string toUserJIDNode,
                                                string toUserJIDResource,
                                                DateTime datePacketSentStartDate,
                                                DateTime datePacketSentEndDate,
                                                int packetMinSizeLimit,
                                                int packetMaxSizeLimit,
                                                int maxPacketsReturned
                                                )
    {
      // Trace if needed
			if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY_Reports, _myType, "Reading Database Report of Logged Packets"); }

			// Only needed for the ref argument of ExecuteDataset.
			int rows = 0;

      // Perform validations, all inputs are string so this is necessary
      DataAccessHelper.ValidateParameterSize("threadID", threadID, Constants.ThreadIDSize);
      // All the size checks run before any parameter is built or GetStoredProcName is called, so
      // an exception from one of them surfaces before the database is reached.
      DataAccessHelper.ValidateParameterSize("fromUserJIDDomain", fromUserJIDDomain, Constants.DomainValueSize);
      // The node is checked against the node width.
      DataAccessHelper.ValidateParameterSize("fromUserJIDNode", fromUserJIDNode, Constants.NodeValueSize);
      // The resource is checked against the resource width.
      DataAccessHelper.ValidateParameterSize("fromUserJIDResource", fromUserJIDResource, Constants.ResourceValueSize);
      // The recipient's parts use the same width constants as the sender's parts.
      DataAccessHelper.ValidateParameterSize("toUserJIDDomain", toUserJIDDomain, Constants.DomainValueSize);
      // The recipient node is checked against the node width.
      DataAccessHelper.ValidateParameterSize("toUserJIDNode", toUserJIDNode, Constants.NodeValueSize);
      // The recipient resource is checked against the resource width.
      DataAccessHelper.ValidateParameterSize("toUserJIDResource", toUserJIDResource, Constants.ResourceValueSize);

      // The return-value parameter leads the long argument list passed to ExecuteDataset.
      IDataParameter parmReturn					                   = daHelper.GetReturnValueParameter();
      // A packetTypeID of -1 means no type filter and is sent as DBNull; any other value,
      // including 0, is sent as given.
      IDataParameter parmPacketTypeID                       = daHelper.GetInputParameter("@pPacketTypeID",                DbType.Int32,    packetTypeID.Equals(-1) ? System.DBNull.Value : (object) packetTypeID);
      // An empty threadID is sent as DBNull. Unlike the address parts below, an asterisk here is
      // passed through unchanged.
      IDataParameter parmThreadID                           = daHelper.GetInputParameter("@pThreadID",                    DbType.String,   !threadID.Equals(string.Empty) ? (object) threadID : System.DBNull.Value);
      // A non-empty value has each '*' replaced with '%', the SQL wildcard. For example, "*abc"
      // becomes "%abc". Whether the procedure matches by pattern is decided in the database. An
      // empty string becomes DBNull.
      IDataParameter parmFromUserJIDDomain                  = daHelper.GetInputParameter("@pFromUserJIDDomain",           DbType.String,   !fromUserJIDDomain.Equals(string.Empty) ? (object) fromUserJIDDomain.Replace("*","%") : System.DBNull.Value );
      // The same '*' to '%' replacement and empty-to-DBNull rule apply to the sender node.
      IDataParameter parmFromUserJIDNode                    = daHelper.GetInputParameter("@pFromUserJIDNode",             DbType.String,   !fromUserJIDNode.Equals(string.Empty) ? (object) fromUserJIDNode.Replace("*","%") : System.DBNull.Value );
      // The same rule applies to the sender resource.
      IDataParameter parmFromUserJIDResource                = daHelper.GetInputParameter("@pFromUserJIDResource",         DbType.String,   !fromUserJIDResource.Equals(string.Empty) ? (object) fromUserJIDResource.Replace("*","%") : System.DBNull.Value );
      // The recipient parts are converted exactly like the sender parts.
      IDataParameter parmToUserJIDDomain                    = daHelper.GetInputParameter("@pToUserJIDDomain",             DbType.String,   !toUserJIDDomain.Equals(string.Empty) ? (object) toUserJIDDomain.Replace("*","%") : System.DBNull.Value );
      // The recipient node is converted with the same wildcard rule.
      IDataParameter parmToUserJIDNode                      = daHelper.GetInputParameter("@pToUserJIDNode",               DbType.String,   !toUserJIDNode.Equals(string.Empty) ? (object) toUserJIDNode.Replace("*","%") : System.DBNull.Value );
      // The recipient resource is converted with the same wildcard rule.
      IDataParameter parmToUserJIDResource                  = daHelper.GetInputParameter("@pToUserJIDResource",           DbType.String,   !toUserJIDResource.Equals(string.Empty) ? (object) toUserJIDResource.Replace("*","%") : System.DBNull.Value  );
      // NullDateValue becomes DBNull, which leaves the earliest send date open.
      IDataParameter parmDatePacketSentStartDate            = daHelper.GetInputParameter("@pDatePacketSentStartDate",     DbType.DateTime, datePacketSentStartDate.Equals(Constants.NullDateValue) ? System.DBNull.Value : (object) datePacketSentStartDate);
      // NullDateValue becomes DBNull, which leaves the latest send date open.
      IDataParameter parmDatePacketSentEndDate              = daHelper.GetInputParameter("@pDatePacketSentEndDate",       DbType.DateTime, datePacketSentEndDate.Equals(Constants.NullDateValue) ? System.DBNull.Value : (object) datePacketSentEndDate);
      // A minimum size of -1 is sent as DBNull, meaning no lower size filter.
      IDataParameter parmPacketMinSizeLimit                 = daHelper.GetInputParameter("@pPacketMinSizeLimit",          DbType.Int32,    packetMinSizeLimit.Equals(-1) ? System.DBNull.Value : (object) packetMinSizeLimit);
      // A maximum size of -1 is sent as DBNull, meaning no upper size filter.
      IDataParameter parmPacketMaxSizeLimit                 = daHelper.GetInputParameter("@pPacketMaxSizeLimit",          DbType.Int32,    packetMaxSizeLimit.Equals(-1) ? System.DBNull.Value : (object) packetMaxSizeLimit);
      // A cap of -1 is sent as DBNull, not as DefaultMaxPacketsReturned. The procedure decides
      // what a null cap means.
      IDataParameter parmMaxPacketsReturned                 = daHelper.GetInputParameter("@pMaxPacketsReturned",          DbType.Int32,    maxPacketsReturned.Equals(-1)  ? System.DBNull.Value : (object) maxPacketsReturned);
			// The cursor parameter must stay after all thirteen filter parameters in the call
			// below.
			IDataParameter parmDataset					                  = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			
			// Execute the ExecuteDataset method using the parameters.
			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName( "ReadLoggedPackets" ), ref rows, parmReturn, parmPacketTypeID, parmThreadID, parmFromUserJIDDomain, parmFromUserJIDNode, parmFromUserJIDResource, parmToUserJIDDomain, parmToUserJIDNode, parmToUserJIDResource, parmDatePacketSentStartDate, parmDatePacketSentEndDate, parmPacketMinSizeLimit, parmPacketMaxSizeLimit, parmMaxPacketsReturned, parmDataset );
			
			// Name the tables 'LoggedPackets'. 
			ds.DataSetName = "LoggedPackets";
			// If the procedure returns no table, this indexer throws.
			ds.Tables[0].TableName = "LoggedPacket";

			// The caller receives the DataSet named "LoggedPackets".
			return ds;
     
    }
    /// <summary>
    /// Method for Read Logged Packets
    /// </summary>
    /// <returns>DataSet</returns>
    public static DataSet ReadLoggedPackets(int packetTypeID, 
                                                string threadID, 
                                                string fromUserJIDDomain, 
                                                string fromUserJIDNode, 
                                                string fromUserJIDResource, 
                                                string toUserJIDDomain,
                                                string toUserJIDNode,
                                                string toUserJIDResource,
                                                DateTime datePacketSentStartDate,
                                                DateTime datePacketSentEndDate,
                                                int packetMinSizeLimit,
                                                int packetMaxSizeLimit)
    {      
        // This overload forwards every filter unchanged and adds DefaultMaxPacketsReturned (100).
        // To send no cap, call the full overload with -1.
        return ReadLoggedPackets(packetTypeID, threadID, fromUserJIDDomain, 
        fromUserJIDNode, 
        fromUserJIDResource, 
        toUserJIDDomain,
        toUserJIDNode,
        toUserJIDResource,
        datePacketSentStartDate,
        datePacketSentEndDate,
        packetMinSizeLimit,
        packetMaxSizeLimit,
        DefaultMaxPacketsReturned);
    }
    #endregion


    #region Utility Methods

    /// <summary>
    /// Method to return the stored procedure name
    /// </summary>
    /// <returns>stored procedure name</returns>
		private static string GetStoredProcName(string methodName)
		{						
			// The data source type comes from the shared base class, so every call resolves names
			// for the same configured database.
			DataAccessLibraryBase.DataSourcesEnum daEnum = DataAccessLibraryBase.daHelperType;

			// NB: Specify the fully qualified stored procedure name including the name of the schema next to which means from which dbo is referenced 
			string strDB = string.Empty;


			// Give a proper handle on fully qualified stored proc names			
			switch (daEnum)
			{
				// Only SQL Server names carry a schema prefix. For example, ReadTopActiveUsers
				// resolves to "dbo.PRC_RPT_ReadTopActiveUsers".
				case DataAccessLibraryBase.DataSourcesEnum.MSSQLServer:
					// The prefix is joined directly to the procedure name in the second switch.
					strDB = "dbo.";
					// SQL Server continues to the shared name table below.
					break;
				// PostgreSQL, MySQL and Oracle all get an empty prefix here.
				default:
					// With no prefix, PostgreSQL and MySQL receive the bare procedure name, for
					// example "PRC_RPT_ReadTopActiveUsers".
					strDB = string.Empty;		// PostgreSQL doesnt need fully qualified names						
					
					// Oracle reaches its own case below, which does not use strDB.
					break;
			}
				
			// Return the name of the stored procedure based on which daHelper is being used, MSSQLServer, Oracle or PostgreSQL
			// All supported report methods must be listed
			switch (daEnum)
			{															
          // These three sources share one name table and differ only by the prefix set above.
          case DataAccessLibraryBase.DataSourcesEnum.MSSQLServer: 
            // PostgreSQL uses the shared name table with no prefix.
            case DataAccessLibraryBase.DataSourcesEnum.PostgreSQL: 
            // MySQL uses the shared name table with no prefix.
            case DataAccessLibraryBase.DataSourcesEnum.MySQL:
            // The key is the name passed by each report method, not the procedure name.
            switch( methodName )
            {
              // This key is passed by ReadTopActiveUsers.
              case "ReadTopActiveUsers":
                // The procedure for the top active users report.
                return strDB + "PRC_RPT_ReadTopActiveUsers";
              // This key is passed by ReadTopInActiveUsers.
              case "ReadTopInActiveUsers":
                // The procedure for the top inactive users report.
                return strDB + "PRC_RPT_ReadTopInActiveUsers";
              // This key is passed by ReadTopStorageUsers.
              case "ReadTopStorageUsers":
                // The procedure for the top storage users report.
                return strDB + "PRC_RPT_ReadTopStorageUsers";
              // This key is passed by ReadUsersCurrentlyOnline.
              case "ReadUsersCurrentlyOnline":
                // The procedure name ends in ReadUsersOnline, so it does not mirror the key.
                return strDB + "PRC_RPT_ReadUsersOnline";
              // This key is passed by ReadLicenseViolations.
              case "ReadLicenseViolations":
                // The procedure for the license violations report.
                return strDB + "PRC_RPT_ReadLicenseViolations";
              // Both ReadLoggedPackets overloads end up here through the full overload.
              case "ReadLoggedPackets":
                // The procedure is named PacketLogging rather than LoggedPackets.
                return strDB + "PRC_RPT_ReadPacketLogging";
              // An unlisted key returns an empty name, which is then handed to ExecuteDataset. A
              // new report needs an entry in both this switch and the Oracle switch.
              default:
                // An unlisted key returns an empty string rather than throwing.
                return string.Empty;
            }

			
				// Oracle names are qualified by the PKG_REPORT_PROCS package instead of a schema
				// prefix.
				case DataAccessLibraryBase.DataSourcesEnum.Oracle:

          // This switch uses the same keys as the shared switch above.
          switch( methodName )
          {
            // This key is passed by ReadTopActiveUsers.
            case "ReadTopActiveUsers":
              // The package-qualified procedure for the top active users report.
              return "PKG_REPORT_PROCS.PRC_RPT_ReadTopActiveUsers";
            // This key is passed by ReadTopInActiveUsers.
            case "ReadTopInActiveUsers":
              // The package-qualified procedure for the top inactive users report.
              return "PKG_REPORT_PROCS.PRC_RPT_ReadTopInActiveUsers";
            // This key is passed by ReadTopStorageUsers.
            case "ReadTopStorageUsers":
              // The package-qualified procedure for the top storage users report.
              return "PKG_REPORT_PROCS.PRC_RPT_ReadTopStorageUsers";
            // This key is passed by ReadUsersCurrentlyOnline.
            case "ReadUsersCurrentlyOnline":
              // The procedure name ends in ReadUsersOnline, as in the shared switch.
              return "PKG_REPORT_PROCS.PRC_RPT_ReadUsersOnline";
            // This key is passed by ReadLicenseViolations.
            case "ReadLicenseViolations":
              // The package-qualified procedure for the license violations report.
              return "PKG_REPORT_PROCS.PRC_RPT_ReadLicenseViolations";
            // This key is passed by both ReadLoggedPackets overloads.
            case "ReadLoggedPackets":
              // As in the shared switch, the procedure is named PacketLogging.
              return "PKG_REPORT_PROCS.PRC_RPT_ReadPacketLogging";
            // An unlisted key returns an empty name here as well.
            default:
              // An empty string is returned rather than an exception.
              return string.Empty;
          }
      			
				// Any other data source value reaches this case.
				default:					
					// This runs while the ExecuteDataset arguments are evaluated, after the
					// parameters are built but before the query executes. The exception carries
					// the method key.
					throw new InvalidDataSourceException(methodName);
			}
		}

    #endregion

 
	}
}
