/*
 * Wraps the stored procedures behind licences, server licence leases and licence violations as
 * static calls that build parameters through the inherited daHelper and run them. Every write
 * method builds a return-value parameter and its inputs, then runs ExecuteNonQuery on the name
 * GetStoredProcName resolves. It throws StoredProcedureArgumentException when the result is 0 and
 * otherwise returns that result. Every read method runs ExecuteDataset with a @pDatasetCursor
 * output parameter, then renames the returned DataSet and its first table. GetStoredProcName turns
 * a method key into a procedure name for the data source held in daHelperType, so a new call needs
 * its key in both database branches. In licence create and update, -1 for server, cluster or CAL
 * count and, in lease calls, Constants.NullDateValue for the expiry date are sent as DBNull.
 */
using System;
using System.Data;

using Raldatro.Trace;

using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
    /// <summary>
    /// All members are static, so the class keeps no per-instance state; the shared state is the
    /// two static fields below plus the inherited daHelper and daHelperType, which every method
    /// uses.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class Licenses : DataAccessLibraryBase
	{
        /// <summary>
        /// Trace category passed as the first argument to every WTrace.TraceVerbose call in this
        /// class, so all of its messages fall under one category.
        /// </summary>
        private const string TRACE_CATEGORY_ServerLicenses = "Server_Licenses";
		/// <summary>
		/// Type handed to WTrace.TraceVerbose alongside the category; it is computed once and
		/// reused by every method.
		/// </summary>
		private static Type _myType = typeof(Licenses);
		#region Create
		/// <summary>
		/// Creates a Database License
		/// </summary>
		/// <param name="licenseTypeID"></param>
		/// <param name="serverID"></param>
		/// <param name="clusterID"></param>
		/// <param name="isLicenseValid"></param>
		/// <param name="numberOfCALs"></param>
		/// <param name="licenseXML"></param>
		/// <returns>the identity value for the Database License</returns>
		public static int CreateLicense( int licenseTypeID, int serverID, int clusterID, bool isLicenseValid, int numberOfCALs, string licenseXML )
		{	

			// Builds the licence row's parameters and runs the create procedure. serverID,
			// clusterID and numberOfCALs use -1 as a none marker that becomes DBNull, which lets
			// the wrappers below leave out whichever of server or cluster does not apply.
			// licenseTypeID and isLicenseValid are always sent as given, and the trace message is
			// written only when tracing is on.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Creating new Database License of Type: {0}", licenseTypeID);
			}

			// The return-value parameter is built first and passed first to ExecuteNonQuery; every
			// method in this class keeps that order.
			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter licenseTypeParam = daHelper.GetInputParameter( "@pLicenseTypeID", DbType.Int32, licenseTypeID );
			// Example: serverID 42 is sent as 42, while serverID -1 becomes DBNull.Value. The cast
			// to object gives both arms of the conditional the same type.
			IDataParameter serverIDParam = daHelper.GetInputParameter( "@pServerID", DbType.Int32, serverID.Equals(-1) ? DBNull.Value : (object) serverID );
			IDataParameter clusterIDParam = daHelper.GetInputParameter( "@pClusterID", DbType.Int32, clusterID.Equals(-1) ? DBNull.Value : (object) clusterID );
			IDataParameter isLicenseValidParam = daHelper.GetInputParameter( "@pIsLicenseValid", DbType.Boolean, isLicenseValid);
			// A numberOfCALs of -1 is the value the no-CAL-limit overloads pass, and it is stored
			// as NULL; any other value, including 0, is sent unchanged.
			IDataParameter numberOfCALsParam = daHelper.GetInputParameter( "@pNumberOfCALs", DbType.Int32, numberOfCALs.Equals(-1) ? DBNull.Value : (object) numberOfCALs );
			// Only the XML parameter passes the extra true argument to GetInputParameter; the
			// other string parameters in this class omit it.
			IDataParameter licenseXMLParam = daHelper.GetInputParameter( "@pLicenseXML", DbType.String, licenseXML, true);
			// Declared as an output Int32 and passed last, after the XML parameter, in the call
			// below.
			IDataParameter licenseIDParam = daHelper.GetOutputParameter( "@pLicenseID", DbType.Int32 );

			// The parameter order here matches the order they were built. The name depends on the
			// data source, for example PKG_LICENSE_PROCS.PRC_InsLicense on Oracle or
			// dbo.PRC_InsertLicense on SQL Server.
			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("CreateLicense")
				, retParam
                , licenseTypeParam
				, serverIDParam
				, clusterIDParam
				, isLicenseValidParam
				, numberOfCALsParam
				, licenseXMLParam
                , licenseIDParam );

			// A zero result is raised as StoredProcedureArgumentException with the method key as
			// its argument; any other value, including a negative one, is returned unchanged.
			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "CreateLicense");
			}
			return RetCode;
		}

		/// <summary>
		/// Creates a cluster database license
		/// </summary>
		/// <param name="licenseTypeID"></param>
		/// <param name="clusterID"></param>
		/// <param name="isLicenseValid"></param>
		/// <param name="numberOfCALs"></param>
		/// <param name="licenseXML"></param>
		/// <returns>the identity value for the Database License</returns>
		public static int CreateClusterLicense( int licenseTypeID, int clusterID, bool isLicenseValid, int numberOfCALs, string licenseXML  )
		{					
			// Cluster licence: passes -1 as serverID so @pServerID reaches the database as NULL,
			// while clusterID and the CAL count are kept.
			int RetCode = CreateLicense( licenseTypeID, -1, clusterID, isLicenseValid, numberOfCALs, licenseXML);

			return RetCode;
		}

		/// <summary>
		/// Creates a cluster database for licenses that do not limit the number of CALs
		/// </summary>
		/// <param name="licenseTypeID"></param>
		/// <param name="clusterID"></param>
		/// <param name="isLicenseValid"></param>
		/// <param name="licenseXML"></param>
		/// <returns>the identity value for the Database License</returns>
		public static int CreateClusterLicense( int licenseTypeID, int clusterID, bool isLicenseValid, string licenseXML  )
		{					
			// Unlimited variant: both serverID and numberOfCALs are -1. For
			// CreateClusterLicense(2, 7, true, xml), the procedure receives server NULL, cluster 7
			// and CALs NULL.
			int RetCode = CreateLicense( licenseTypeID, -1, clusterID, isLicenseValid, -1, licenseXML);

			return RetCode;
		}

		/// <summary>
		/// Creates a server database license
		/// </summary>
		/// <param name="licenseTypeID"></param>
		/// <param name="serverID"></param>
		/// <param name="isLicenseValid"></param>
		/// <param name="numberOfCALs"></param>
		/// <param name="licenseXML"></param>
		/// <returns>the identity value for the Database License</returns>
		public static int CreateServerLicense( int licenseTypeID, int serverID, bool isLicenseValid, int numberOfCALs, string licenseXML)	
		{					
			// Server licence: clusterID is forced to -1 and sent as NULL. A serverID of -1 passed
			// here would also become NULL, leaving neither server nor cluster set.
			int RetCode = CreateLicense(licenseTypeID, serverID, -1, isLicenseValid, numberOfCALs, licenseXML);

			return RetCode;
		}

		/// <summary>
		/// Creates a server database license that does not limit the number of CALs
		/// </summary>
		/// <param name="licenseTypeID"></param>
		/// <param name="serverID"></param>
		/// <param name="isLicenseValid"></param>
		/// <param name="licenseXML"></param>
		/// <returns>the identity value for the Database License</returns>
		public static int CreateServerLicense( int licenseTypeID, int serverID, bool isLicenseValid, string licenseXML)	
		{					
			// Both clusterID and numberOfCALs are -1, so only the server ID, type, validity flag
			// and XML reach the database as values.
			int RetCode = CreateLicense(licenseTypeID, serverID, -1, isLicenseValid, -1, licenseXML);

			return RetCode;
		}
		#endregion
		#region Update
		/// <summary>
		/// Updates a Database License
		/// </summary>
		/// <param name="licenseID"></param>
		/// <param name="licenseTypeID"></param>
		/// <param name="serverID"></param>
		/// <param name="clusterID"></param>
		/// <param name="isLicenseValid"></param>
		/// <param name="numberOfCALs"></param>
		/// <param name="licenseXML"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int UpdateLicense( int licenseID, int licenseTypeID, int serverID, int clusterID, bool isLicenseValid, int numberOfCALs, string licenseXML  )
		{

			// Uses the same parameter set and -1 to NULL handling as CreateLicense, plus
			// @pLicenseID as the first input to select the row. There is no output ID parameter
			// here.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Updating Database License: {0}", licenseID);
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter licenseIDParam = daHelper.GetInputParameter( "@pLicenseID", DbType.Int32, licenseID );
			IDataParameter licenseTypeParam = daHelper.GetInputParameter( "@pLicenseTypeID", DbType.Int32, licenseTypeID );
			IDataParameter serverIDParam = daHelper.GetInputParameter( "@pServerID", DbType.Int32, serverID.Equals(-1) ? DBNull.Value : (object) serverID );
			IDataParameter clusterIDParam = daHelper.GetInputParameter( "@pClusterID", DbType.Int32, clusterID.Equals(-1) ? DBNull.Value : (object) clusterID );
			IDataParameter isLicenseValidParam = daHelper.GetInputParameter( "@pIsLicenseValid", DbType.Boolean, isLicenseValid);
			IDataParameter numberOfCALsParam = daHelper.GetInputParameter( "@pNumberOfCALs", DbType.Int32, numberOfCALs.Equals(-1) ? DBNull.Value : (object) numberOfCALs );
			IDataParameter licenseXMLParam = daHelper.GetInputParameter( "@pLicenseXML", DbType.String, licenseXML, true);

			// Resolves to PRC_UpdateLicense, with a dbo. prefix on SQL Server, or to
			// PKG_LICENSE_PROCS.PRC_UpdLicense on Oracle.
			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("UpdateLicense")
				, retParam
				, licenseIDParam
				, licenseTypeParam
				, serverIDParam
				, clusterIDParam
				, isLicenseValidParam
				, numberOfCALsParam
				, licenseXMLParam );

			// Zero raises StoredProcedureArgumentException, so a caller only ever receives
			// non-zero codes from this method.
			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "UpdateLicense");
			}
			return RetCode;
		}

		/// <summary>
		/// Updates a cluster Database License
		/// </summary>
		/// <param name="licenseID"></param>
		/// <param name="licenseTypeID"></param>
		/// <param name="clusterID"></param>
		/// <param name="isLicenseValid"></param>
		/// <param name="numberOfCALs"></param>
		/// <param name="licenseXML"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int UpdateClusterLicense( int licenseID, int licenseTypeID, int clusterID, bool isLicenseValid, int numberOfCALs, string licenseXML )
		{						
			// Cluster update: serverID is fixed at -1, so @pServerID reaches the procedure as
			// NULL.
			int RetCode = UpdateLicense(licenseID, licenseTypeID, -1, clusterID, isLicenseValid, numberOfCALs, licenseXML);

			return RetCode;
		}

		/// <summary>
		/// Updates a cluster database license that is not CAL limited
		/// </summary>
		/// <param name="licenseID"></param>
		/// <param name="licenseTypeID"></param>
		/// <param name="clusterID"></param>
		/// <param name="isLicenseValid"></param>
		/// <param name="licenseXML"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int UpdateClusterLicense( int licenseID, int licenseTypeID, int clusterID, bool isLicenseValid, string licenseXML )
		{			
			// The CAL count and the server both become NULL; only clusterID is sent as an owner.
			int RetCode = UpdateLicense( licenseID, licenseTypeID, -1, clusterID, isLicenseValid, -1, licenseXML);

			return RetCode;
		}

		/// <summary>
		/// Updates a server Database License
		/// </summary>
		/// <param name="licenseID"></param>
		/// <param name="licenseTypeID"></param>
		/// <param name="serverID"></param>
		/// <param name="isLicenseValid"></param>
		/// <param name="numberOfCALs"></param>
		/// <param name="licenseXML"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int UpdateServerLicense( int licenseID, int licenseTypeID, int serverID, bool isLicenseValid, int numberOfCALs, string licenseXML  )
		{					
			// Server update: clusterID is fixed at -1 so @pClusterID is NULL, the mirror of
			// UpdateClusterLicense.
			int RetCode = UpdateLicense( licenseID, licenseTypeID, serverID, -1, isLicenseValid, numberOfCALs , licenseXML);

			return RetCode;
		}

		/// <summary>
		/// Update a server database license that is not CAL limited
		/// </summary>
		/// <param name="licenseID"></param>
		/// <param name="licenseTypeID"></param>
		/// <param name="serverID"></param>
		/// <param name="isLicenseValid"></param>
		/// <param name="licenseXML"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int UpdateServerLicense( int licenseID, int licenseTypeID, int serverID, bool isLicenseValid, string licenseXML )
		{			
			// Server update with no CAL limit: @pClusterID and @pNumberOfCALs are both sent as
			// NULL.
			int RetCode = UpdateLicense( licenseID, licenseTypeID, serverID, -1, isLicenseValid, -1, licenseXML);

			return RetCode;
		}
		#endregion
		#region InvalidateLicense
		/// <summary>
		/// Invalidates a Database License
		/// </summary>
		/// <param name="licenseID"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int InvalidateLicense( int licenseID )
		{

			// Runs the invalidate procedure with just the licence ID. It is a separate procedure
			// from the one DeleteLicense calls, and its result handling matches the other write
			// methods.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Invalidating Database License: {0}", licenseID);
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter licenseIDParam = daHelper.GetInputParameter( "@pLicenseID", DbType.Int32, licenseID );

			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("InvalidateLicense")
				, retParam
				, licenseIDParam );

			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "InvalidateLicense");
			}
			return RetCode;
		}
		#endregion
		#region TransferServerLicense
		/// <summary>
		/// Transfers a single Server License
		/// </summary>
		/// <param name="licenseID"></param>
		/// <param name="newServerID"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int TransferServerLicense( int licenseID, int newServerID )
		{

			// Moves the licence chosen by licenseID to newServerID. Unlike CreateLicense,
			// newServerID gets no -1 to NULL mapping and is sent as given.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Transferring 1 Database License: {0} to Server: {1}", licenseID, newServerID);
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter licenseIDParam = daHelper.GetInputParameter( "@pLicenseID", DbType.Int32, licenseID );
			IDataParameter newServerIDParam = daHelper.GetInputParameter( "@pNewServerID", DbType.Int32, newServerID );

			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("TransferServerLicense")
				, retParam
				, licenseIDParam
				, newServerIDParam );

			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "TransferServerLicense");
			}
			return RetCode;
		}
		#endregion
		#region TransferAllServerLicenses
		/// <summary>
		/// Transfers all Server Licenses
		/// </summary>
		/// <param name="oldServerID"></param>
		/// <param name="newServerID"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int TransferAllServerLicenses( int oldServerID, int newServerID )
		{

			// Bulk form of TransferServerLicense, keyed by the old server rather than by one
			// licence; neither ID gets the -1 to NULL mapping.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Transferring All Database Licenses from Server: {0} to Server: {1}", oldServerID, newServerID);
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter oldServerIDParam = daHelper.GetInputParameter( "@pOldServerID", DbType.Int32, oldServerID );
			IDataParameter newServerIDParam = daHelper.GetInputParameter( "@pNewServerID", DbType.Int32, newServerID );

			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("TransferAllServerLicenses")
				, retParam
				, oldServerIDParam
				, newServerIDParam );

			// Zero raises StoredProcedureArgumentException carrying the key
			// TransferAllServerLicenses.
			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "TransferAllServerLicenses");
			}
			return RetCode;
		}
		#endregion
		#region Delete
		/// <summary>
		/// Deletes a Database License
		/// </summary>
		/// <param name="licenseID"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int DeleteLicense( int licenseID )
		{

			// Deletes one licence by ID, with the same zero-throws handling of the return code as
			// the other write methods.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Deleting Database License: {0}", licenseID);
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter licenseIDParam = daHelper.GetInputParameter( "@pLicenseID", DbType.Int32, licenseID );

			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("DeleteLicense")
				, retParam
				, licenseIDParam );

			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "DeleteLicense");
			}
			return RetCode;
		}
		#endregion
		#region Read
		/// <summary>
		/// Reads the Database Licenses by ID
		/// </summary>
		/// <param name="licenseID"></param>
		/// <returns>A dataset representing the Database License</returns>
		public static DataSet ReadLicenseByID( int licenseID )
		{

			// The read methods share one shape: a return-value parameter, the inputs, then an
			// output parameter made by GetOutputParameterForDataset. RetCode is passed by ref but
			// not checked afterwards, so reads never raise StoredProcedureArgumentException.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Reading Database License: {0}", licenseID );
			}

			int RetCode = 0;
			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter licenseIDParam = daHelper.GetInputParameter( "@pLicenseID", DbType.Int32, licenseID );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName("ReadLicenseByID")
				, ref RetCode
				, retParam
				, licenseIDParam
				, pDatasetCursor );

			// Renames the set and its first table so callers see Licenses and License. This needs
			// at least one table in the result, because Tables[0] on an empty collection throws.
			ds.DataSetName = "Licenses";
			ds.Tables[0].TableName = "License";
			return ds;
		}

		/// <summary>
		/// Reads the Database Licenses by Server ID
		/// </summary>
		/// <param name="serverID"></param>
		/// <returns>A dataset representing the Database License</returns>
		public static DataSet ReadLicensesByServerID( int serverID )
		{

			// Lists licences for one server. serverID is passed as is, so -1 is sent as -1 rather
			// than as NULL.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Reading Database Licenses for Server: {0}", serverID );
			}

			int RetCode = 0;
			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter serverIDParam = daHelper.GetInputParameter( "@pServerID", DbType.Int32, serverID );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName("ReadLicensesByServerID")
				, ref RetCode
				, retParam
				, serverIDParam
				, pDatasetCursor );

			// Uses the same Licenses and License names as ReadLicenseByID, so callers can treat
			// both results alike.
			ds.DataSetName = "Licenses";
			ds.Tables[0].TableName = "License";
			return ds;
		}

        /// <summary>
        /// Reads the Licensed Database Servers that are not deleted
        /// </summary>
        /// <returns>A dataset representing the Servers</returns>
        public static DataSet ReadLicensedServers()
        {
            // Takes no inputs; only the return-value and cursor parameters are passed.
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_ServerLicenses, _myType,
                    "Reading All Database Licensed Servers");
            }

            int RetCode = 0;
            IDataParameter retParam = daHelper.GetReturnValueParameter();
            IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadLicensedServers")
                , ref RetCode
                , retParam
                , pDatasetCursor);

            // Named Servers and Server instead of the Licenses and License pair used by the other
            // reads in this region.
            ds.DataSetName = "Servers";
            ds.Tables[0].TableName = "Server";
            return ds;
        }

        /// <summary>
        /// Reads All Database Licenses
        /// </summary>
        /// <returns>A dataset representing all Database Licenses</returns>
        public static DataSet ReadAllLicenses()
        {

            // Reads every licence row. The key ReadAllLicenses resolves to PRC_ReadLicenses,
            // dbo.PRC_ReadLicenses on SQL Server or PKG_LICENSE_PROCS.PRC_ReadLicenses on Oracle,
            // not to a name containing All.
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_ServerLicenses, _myType,
                    "Reading All Database Licenses");
            }

            int RetCode = 0;
            IDataParameter retParam = daHelper.GetReturnValueParameter();
            IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadAllLicenses")
                , ref RetCode
                , retParam
                , pDatasetCursor);

            // Uses the Licenses and License names, matching the other licence reads.
            ds.DataSetName = "Licenses";
            ds.Tables[0].TableName = "License";
            return ds;
        }
		#endregion

		#region Server License Leases
		#region Create
		/// <summary>
		/// Creates a Database Server License Lease
		/// </summary>
		/// <param name="serverID"></param>
		/// <param name="licenseID"></param>
		/// <param name="leaseStartDate"></param>
		/// <param name="leaseExpirationDate"></param>
		/// <returns>the identity value for the Database License Lease</returns>
		public static int CreateServerLicenseLease( int serverID, int licenseID, DateTime leaseStartDate, DateTime leaseExpirationDate )
		{	

			// Creates a lease row for serverID and licenseID over a date range. Both IDs are sent
			// as given; only the expiry date has a NULL marker.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Creating new Database Server License Lease for Server: {0}", serverID );
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter serverIDParam = daHelper.GetInputParameter( "@pServerID", DbType.Int32, serverID );
			IDataParameter licenseIDParam = daHelper.GetInputParameter( "@pLicenseID", DbType.Int32, licenseID );
			IDataParameter leaseStartDateParam = daHelper.GetInputParameter( "@pLeaseStartDate", DbType.DateTime, leaseStartDate );
			// An expiry equal to Constants.NullDateValue is sent as DBNull. Any other date,
			// including one earlier than leaseStartDate, is passed unchanged.
			IDataParameter leaseExpirationDateParam = daHelper.GetInputParameter( "@pLeaseExpirationDate", DbType.DateTime, (leaseExpirationDate.Equals(Constants.NullDateValue) ? DBNull.Value : (object) leaseExpirationDate) );
			// Output Int32 parameter, placed last in the list passed to ExecuteNonQuery.
			IDataParameter serverLicenseLeaseIDParam = daHelper.GetOutputParameter( "@pServerLicenseLeaseID", DbType.Int32 );

			// Parameter order: return value, server, licence, start date, expiry date, then the
			// output parameter.
			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("CreateServerLicenseLease")
				, retParam
				, serverIDParam
				, licenseIDParam
				, leaseStartDateParam
				, leaseExpirationDateParam
				, serverLicenseLeaseIDParam );

			// Zero raises StoredProcedureArgumentException carrying the key
			// CreateServerLicenseLease.
			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "CreateServerLicenseLease");
			}
			return RetCode;
		}
		#endregion

		#region Update
		/// <summary>
		/// Updates a Database Server License Lease
		/// </summary>
		/// <param name="serverLicenseLeaseID"></param>
		/// <param name="serverID"></param>
		/// <param name="licenseID"></param>
		/// <param name="leaseStartDate"></param>
		/// <param name="leaseExpirationDate"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int UpdateServerLicenseLease( int serverLicenseLeaseID, int serverID, int licenseID, DateTime leaseStartDate, DateTime leaseExpirationDate )
		{				

			// Updates the lease selected by serverLicenseLeaseID. It uses the key
			// UpdateServerLicenseLease1, so it maps to a different procedure from the overload
			// below.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Updating Database Server License Lease for ServerLicenseLease: {0}", serverLicenseLeaseID);
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter serverLicenseLeaseIDParam = daHelper.GetInputParameter( "@pServerLicenseLeaseID", DbType.Int32, serverLicenseLeaseID );
			IDataParameter serverIDParam = daHelper.GetInputParameter( "@pServerID", DbType.Int32, serverID );
			IDataParameter licenseIDParam = daHelper.GetInputParameter( "@pLicenseID", DbType.Int32, licenseID );
			IDataParameter leaseStartDateParam = daHelper.GetInputParameter( "@pLeaseStartDate", DbType.DateTime, leaseStartDate );
			// Follows the same NullDateValue to DBNull rule as CreateServerLicenseLease; the start
			// date has no such mapping.
			IDataParameter leaseExpirationDateParam = daHelper.GetInputParameter( "@pLeaseExpirationDate", DbType.DateTime, (leaseExpirationDate.Equals(Constants.NullDateValue) ? DBNull.Value : (object) leaseExpirationDate) );


			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("UpdateServerLicenseLease1")
				, retParam
				, serverLicenseLeaseIDParam
				, serverIDParam
				, licenseIDParam
				, leaseStartDateParam
				, leaseExpirationDateParam );

			if (RetCode == 0)
			{
				// The exception text drops the 1 suffix, so both overloads raise with the same
				// UpdateServerLicenseLease key.
				throw new StoredProcedureArgumentException( "UpdateServerLicenseLease");
			}
			return RetCode;
		}

		/// <summary>
		/// Updates a Database Server License Lease
		/// </summary>
		/// <param name="serverID"></param>
		/// <param name="licenseID"></param>
		/// <param name="leaseStartDate"></param>
		/// <param name="leaseExpirationDate"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int UpdateServerLicenseLease( int serverID, int licenseID, DateTime leaseStartDate, DateTime leaseExpirationDate )
		{				

			// Overload without a lease ID: only serverID, licenseID and the two dates reach the
			// procedure.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Updating Database Server License Lease for Server: {0}", serverID);
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter serverIDParam = daHelper.GetInputParameter( "@pServerID", DbType.Int32, serverID );
			IDataParameter licenseIDParam = daHelper.GetInputParameter( "@pLicenseID", DbType.Int32, licenseID );
			IDataParameter leaseStartDateParam = daHelper.GetInputParameter( "@pLeaseStartDate", DbType.DateTime, leaseStartDate );
			IDataParameter leaseExpirationDateParam = daHelper.GetInputParameter( "@pLeaseExpirationDate", DbType.DateTime, (leaseExpirationDate.Equals(Constants.NullDateValue) ? DBNull.Value : (object) leaseExpirationDate) );

			// The key UpdateServerLicenseLease2 maps to PRC_UpdateServerLicenseLeaseByServer, or
			// to PRC_UpdServerLicLeaseByServer on Oracle.
			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("UpdateServerLicenseLease2")
				, retParam
				, serverIDParam
				, licenseIDParam
				, leaseStartDateParam
				, leaseExpirationDateParam );

			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "UpdateServerLicenseLease");
			}
			return RetCode;
		}

		/// <summary>
		/// Updates the LeaseExpirationDate for a server
		/// </summary>
		/// <param name="serverID"></param>
		/// <param name="leaseExpirationDate"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int UpdateLeaseExpirationDate( int serverID, DateTime leaseExpirationDate )
		{				

			// Sends only serverID and the expiry date; passing Constants.NullDateValue sends NULL
			// as the expiry.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Updating Database Server License Lease for Server: {0}", serverID);
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter serverIDParam = daHelper.GetInputParameter( "@pServerID", DbType.Int32, serverID );
			IDataParameter leaseExpirationDateParam = daHelper.GetInputParameter( "@pLeaseExpirationDate", DbType.DateTime, (leaseExpirationDate.Equals(Constants.NullDateValue) ? DBNull.Value : (object) leaseExpirationDate) );

			// Resolves to PRC_UpdateLeaseExpirationDate, or to
			// PKG_SERVER_LICENSE_LEASE_PROCS.PRC_UpdLeaseExpirationDate on Oracle.
			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("UpdateLeaseExpirationDate")
				, retParam
				, serverIDParam
				, leaseExpirationDateParam );

			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "UpdateLeaseExpirationDate");
			}
			return RetCode;
		}
		#endregion

		#region Delete
		/// <summary>
		/// Deletes a Database Server License Lease
		/// </summary>
		/// <param name="serverLicenseLeaseID">the DB ID to delete</param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int DeleteServerLicenseLease( int serverLicenseLeaseID )
		{

			// Deletes one lease by its own ID. DeleteServerLicenseLeaseByServer is the
			// server-keyed form, and DeleteAllServerLicenseLeases takes no key at all.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Deleting Database Server License Lease for ServerLicenseLease: {0}", serverLicenseLeaseID);
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter serverLicenseLeaseIDParam = daHelper.GetInputParameter( "@pServerLicenseLeaseID", DbType.Int32, serverLicenseLeaseID );

			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("DeleteServerLicenseLease")
				, retParam
				, serverLicenseLeaseIDParam );

			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "DeleteServerLicenseLease");
			}
			return RetCode;
		}
		
		/// <summary>
		/// Deletes a Database Server License Lease
		/// </summary>
		/// <param name="serverID"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int DeleteServerLicenseLeaseByServer( int serverID )
		{

			// Same pattern keyed by serverID; the trace text matches DeleteServerLicenseLease
			// except for which ID it names.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Deleting Database Server License Lease for Server: {0}", serverID);
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter serverIDParam = daHelper.GetInputParameter( "@pServerID", DbType.Int32, serverID );

			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("DeleteServerLicenseLeaseByServer")
				, retParam
				, serverIDParam );

			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "DeleteServerLicenseLeaseByServer");
			}
			return RetCode;
		}
		/// <summary>
		/// Runs the delete-all procedure with only the return-value parameter, so nothing in this
		/// call narrows which rows it affects. A result of 0 still throws.
		/// </summary>
		public static int DeleteAllServerLicenseLeases()
		{

			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Deleting All Database Server License Leases" );
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		

			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("DeleteAllServerLicenseLeases")
				, retParam);

			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "DeleteAllServerLicenseLeases");
			}
			return RetCode;
		}

		#endregion
		
		#region Server Obtains Lease
		/// <summary>
		/// Obtains a lease for the server
		/// </summary>
		/// <param name="serverID"></param>
		/// <returns>A dataset representing a Database Server License Lease</returns>
		public static DataSet ServerObtainLease( int serverID )
		{
			// Runs the obtain-lease procedure for serverID and returns its rows as a DataSet. It
			// is the only lease method that reads rather than writes, and like the other reads it
			// never throws on the return code.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Obtaining Database Server License Lease for Server: {0}", serverID );
			}

			int RetCode = 0;
			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter serverIDParam = daHelper.GetInputParameter( "@pServerID", DbType.Int32, serverID );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName("ServerObtainLease")
				, ref RetCode
				, retParam
				, serverIDParam
				, pDatasetCursor );

			// Names the results LicenseLeases and LicenseLease. An empty table list makes
			// Tables[0] throw here as well.
			ds.DataSetName = "LicenseLeases";
			ds.Tables[0].TableName = "LicenseLease";
			return ds;
		}
		#endregion

		#endregion Server License Leases

		#region License Violations
		#region Create
		/// <summary>
		/// Creates a Database License Violation
		/// </summary>
		/// <param name="serverID"></param>
		/// <param name="userJID"></param>
		/// <param name="userResourceJID"></param>
		/// <returns>the identity value for the Database License Violation</returns>
		public static int CreateLicenseViolation( int serverID, string userJID, string userResourceJID)
		{	

			// Records a violation for a server and two JID strings. No date is passed, unlike
			// UpdateLicenseViolation, which takes violationDate.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Creating new Database License Violation for UserJID: {0}", userJID);
			}

			// Both strings are passed to DataAccessHelper.ValidateParameterSize with a limit of
			// 200 before any parameter is built or the procedure is called.
			DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
			DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceJID, 200);

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter serverIDParam = daHelper.GetInputParameter( "@pServerID", DbType.Int32, serverID );
			// The JIDs are sent as DbType.String without the extra argument used for the licence
			// XML.
			IDataParameter userJIDParam = daHelper.GetInputParameter( "@pUserJID", DbType.String, userJID );
			IDataParameter userResourceJIDParam = daHelper.GetInputParameter( "@pUserResourceJID", DbType.String, userResourceJID );
			IDataParameter licensedViolationIDParam = daHelper.GetOutputParameter( "@pLicenseViolationID", DbType.Int32 );

			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("CreateLicenseViolation")
				, retParam
				, serverIDParam
				, userJIDParam
				, userResourceJIDParam
				, licensedViolationIDParam );

			// Zero raises StoredProcedureArgumentException carrying the key
			// CreateLicenseViolation.
			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "CreateLicenseViolation");
			}
			return RetCode;
		}
		#endregion
		#region Update
		/// <summary>
		/// Updates a Database License Violation
		/// </summary>
		/// <param name="licenseViolationID"></param>
		/// <param name="serverID"></param>
		/// <param name="userJID"></param>
		/// <param name="userResourceJID"></param>
		/// <param name="violationDate"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int UpdateLicenseViolation( int licenseViolationID, int serverID, string userJID, string userResourceJID, DateTime violationDate)
		{

			// Rewrites the violation selected by licenseViolationID. violationDate is sent as
			// given with no NullDateValue mapping, so every call passes a date value.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Updating Database License Violation: {0}", licenseViolationID);
			}
			
			// Applies the same 200 limit checks as CreateLicenseViolation, again before any
			// database work.
			DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
			DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceJID, 200);

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter licenseViolationIDParam = daHelper.GetInputParameter( "@pLicenseViolationID", DbType.Int32, licenseViolationID );
			IDataParameter serverIDParam = daHelper.GetInputParameter( "@pServerID", DbType.Int32, serverID );
			IDataParameter userJIDParam = daHelper.GetInputParameter( "@pUserJID", DbType.String, userJID );
			IDataParameter userResourceJIDParam = daHelper.GetInputParameter( "@pUserResourceJID", DbType.String, userResourceJID );
			IDataParameter violationDateParam = daHelper.GetInputParameter( "@pViolationDate", DbType.DateTime, violationDate );

			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("UpdateLicenseViolation")
				, retParam
				, licenseViolationIDParam
				, serverIDParam
				, userJIDParam
				, userResourceJIDParam
				, violationDateParam );

			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "UpdateLicenseViolation");
			}
			return RetCode;
		}
		#endregion


		#region Delete
		/// <summary>
		/// Deletes a Database License Violation
		/// </summary>
		/// <param name="licenseViolationID"></param>
		/// <returns>value indicating success, -1 no records affected</returns>
		public static int DeleteLicenseViolation( int licenseViolationID )
		{

			// Deletes one violation by ID, with the usual rule that a zero result throws.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Deleting Database License Violation: {0}", licenseViolationID);
			}

			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter licenseViolationIDParam = daHelper.GetInputParameter( "@pLicenseViolationID", DbType.Int32, licenseViolationID );

			int RetCode = daHelper.ExecuteNonQuery( GetStoredProcName("DeleteLicenseViolation")
				, retParam
				, licenseViolationIDParam );

			if (RetCode == 0)
			{
				throw new StoredProcedureArgumentException( "DeleteLicenseViolation");
			}
			return RetCode;
		}
		#endregion
		#region Read
		/// <summary>
		/// Reads the Database License Violations by Server ID
		/// </summary>
		/// <param name="serverID"></param>
		/// <returns>A dataset representing the Database License Violation</returns>
		public static DataSet ReadLicenseViolationsByServerID( int serverID )
		{

			// Reads violations for one server into LicenseViolations and LicenseViolation. No size
			// check applies here because the input is an int.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Reading Database License Violations for Server: {0}", serverID );
			}

			int RetCode = 0;
			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter serverIDParam = daHelper.GetInputParameter( "@pServerID", DbType.Int32, serverID );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName("ReadLicenseViolationsByServerID")
				, ref RetCode
				, retParam
				, serverIDParam
				, pDatasetCursor );

			ds.DataSetName = "LicenseViolations";
			ds.Tables[0].TableName = "LicenseViolation";
			return ds;
		}

		/// <summary>
		/// Reads the Database License Violations by User JID
		/// </summary>
		/// <param name="userJID"></param>
		/// <returns>A dataset representing the Database License Violation</returns>
		public static DataSet ReadLicenseViolationsByUserJID( string userJID )
		{

			// The trace line is written before the size check, so the JID appears in the log
			// whatever its length.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ServerLicenses, _myType,
					"Reading Database License Violations for UserJID: {0}", userJID );
			}

			// The only read that checks size. Its limit of 200 matches the one used when
			// violations are created and updated.
			DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);

			int RetCode = 0;
			IDataParameter retParam = daHelper.GetReturnValueParameter();		
			IDataParameter userJIDParam = daHelper.GetInputParameter( "@pUserJID", DbType.String, userJID );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName("ReadLicenseViolationsByUserJID")
				, ref RetCode
				, retParam
				, userJIDParam
				, pDatasetCursor );

			ds.DataSetName = "LicenseViolations";
			ds.Tables[0].TableName = "LicenseViolation";
			return ds;
		}

        /// <summary>
        /// Reads All Database License Violations
        /// </summary>
        /// <returns>A dataset representing all Database License Violations</returns>
        public static DataSet ReadAllLicenseViolations()
        {

            // Reads every violation. The key resolves to PRC_ReadLicenseViolations, or to
            // PKG_LICENSE_VIOLATION_PROCS.PRC_ReadAllLicenseViolations on Oracle.
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_ServerLicenses, _myType,
                    "Reading All Database License Violations");
            }

            int RetCode = 0;
            IDataParameter retParam = daHelper.GetReturnValueParameter();
            IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadAllLicenseViolations")
                , ref RetCode
                , retParam
                , pDatasetCursor);

            // Uses the same LicenseViolations and LicenseViolation names as the two keyed
            // violation reads.
            ds.DataSetName = "LicenseViolations";
            ds.Tables[0].TableName = "LicenseViolation";
            return ds;
        }
		#endregion				
		#endregion License Violations
				
		/// <summary>
		/// Maps a method key to a procedure name for the data source in the inherited daHelperType.
		/// Keys are plain strings matched exactly and case-sensitively, so a mistyped key falls
		/// through to an inner default.
		/// </summary>
		private static string GetStoredProcName( string methodName )
		{
			// first, find the prefix used by the database setup
			DataSourcesEnum dbType = daHelperType;
			// Only SQL Server gets the dbo. schema prefix; every other source gets an empty
			// prefix. The Oracle branch never uses the prefix, because its names carry a package
			// instead.
			string DBOPrefix = string.Empty;
			switch (dbType)
			{
				case DataSourcesEnum.MSSQLServer:
					DBOPrefix = "dbo.";
					break;
				default:
					DBOPrefix = string.Empty;
					break;
			}
			// The outer switch picks the naming scheme. Oracle names are package-qualified, the
			// three other listed sources share one set of PRC_ names, and any source not listed
			// throws.
			switch (dbType)
			{
				case DataSourcesEnum.Oracle:
					// Oracle names sit in three packages, one each for licences, leases and
					// violations. Several are shortened forms of the names in the other branch,
					// such as PRC_ReadLicViolationsByServer for
					// PRC_ReadLicenseViolationsByServerID.
					switch (methodName)
					{
						#region Licenses
						case "CreateLicense":
							return "PKG_LICENSE_PROCS.PRC_InsLicense";
						case "UpdateLicense":
							return "PKG_LICENSE_PROCS.PRC_UpdLicense";
						case "InvalidateLicense":
							return "PKG_LICENSE_PROCS.PRC_InvalidateLicense";
						case "TransferServerLicense":
							return "PKG_LICENSE_PROCS.PRC_TransferServerLicense";
						case "TransferAllServerLicenses":
							return "PKG_LICENSE_PROCS.PRC_TransferAllServerLicenses";
						case "DeleteLicense":
							return "PKG_LICENSE_PROCS.PRC_DelLicense";
						case "ReadLicenseByID":
							return "PKG_LICENSE_PROCS.PRC_ReadLicenseByID";
						case "ReadLicensesByServerID":
							return "PKG_LICENSE_PROCS.PRC_ReadLicensesByServer";
                        case "ReadLicensedServers":
                            return "PKG_LICENSE_PROCS.PRC_ReadLicensedServers";	
                        case "ReadAllLicenses":
							return "PKG_LICENSE_PROCS.PRC_ReadLicenses";						
						#endregion

						#region Server License Leases
						case "CreateServerLicenseLease":
							return "PKG_SERVER_LICENSE_LEASE_PROCS.PRC_InsServerLicenseLease";
						case "UpdateServerLicenseLease1":
							return "PKG_SERVER_LICENSE_LEASE_PROCS.PRC_UpdServerLicenseLease";
						case "UpdateServerLicenseLease2":
							return "PKG_SERVER_LICENSE_LEASE_PROCS.PRC_UpdServerLicLeaseByServer";
						case "UpdateLeaseExpirationDate":
							return "PKG_SERVER_LICENSE_LEASE_PROCS.PRC_UpdLeaseExpirationDate";
						case "DeleteServerLicenseLease":
							return "PKG_SERVER_LICENSE_LEASE_PROCS.PRC_DelServerLicenseLease";
						case "DeleteServerLicenseLeaseByServer":
							return "PKG_SERVER_LICENSE_LEASE_PROCS.PRC_DelServerLicLeaseByServer";
						case "DeleteAllServerLicenseLeases":
							return "PKG_SERVER_LICENSE_LEASE_PROCS.PRC_DelAllServerLicenseLeases";
						case "ServerObtainLease":
							return "PKG_SERVER_LICENSE_LEASE_PROCS.PRC_ServerObtainLease";
						#endregion

						#region License Violations
						case "CreateLicenseViolation":
							return "PKG_LICENSE_VIOLATION_PROCS.PRC_InsLicenseViolation";
						case "UpdateLicenseViolation":
							return "PKG_LICENSE_VIOLATION_PROCS.PRC_UpdLicenseViolation";
						case "DeleteLicenseViolation":
							return "PKG_LICENSE_VIOLATION_PROCS.PRC_DelLicenseViolation";
						case "ReadLicenseViolationsByServerID":
							return "PKG_LICENSE_VIOLATION_PROCS.PRC_ReadLicViolationsByServer";
						case "ReadLicenseViolationsByUserJID":
							return "PKG_LICENSE_VIOLATION_PROCS.PRC_ReadLicViolationsByUser";
                        case "ReadAllLicenseViolations":
                            return "PKG_LICENSE_VIOLATION_PROCS.PRC_ReadAllLicenseViolations";
						#endregion
						// An unknown key yields string.Empty, which is passed on unchanged as the
						// procedure name to ExecuteNonQuery or ExecuteDataset.
						default:
							return string.Empty;				
					}
				// SQL Server, PostgreSQL and MySQL share this branch and differ only by DBOPrefix.
				// For example, ReadLicensesByServerID gives dbo.PRC_ReadLicensesByServerID on SQL
				// Server and PRC_ReadLicensesByServerID on PostgreSQL or MySQL.
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
				case DataSourcesEnum.MySQL:
					switch (methodName)
					{
						#region Licenses
						case "CreateLicense":
							return DBOPrefix + "PRC_InsertLicense";
						case "UpdateLicense":
							return DBOPrefix + "PRC_UpdateLicense";
						case "InvalidateLicense":
							return DBOPrefix + "PRC_InvalidateLicense";
						case "TransferServerLicense":
							return DBOPrefix + "PRC_TransferServerLicense";
						case "TransferAllServerLicenses":
							return DBOPrefix + "PRC_TransferAllServerLicenses";
						case "DeleteLicense":
							return DBOPrefix + "PRC_DeleteLicense";
						case "ReadLicenseByID":
							return DBOPrefix + "PRC_ReadLicenseByID";
						case "ReadLicensesByServerID":
							return DBOPrefix + "PRC_ReadLicensesByServerID";
                        case "ReadLicensedServers":
                            return DBOPrefix + "PRC_ReadLicensedServers";
						case "ReadAllLicenses":
							return DBOPrefix + "PRC_ReadLicenses";						
						#endregion

						#region Server License Leases
						case "CreateServerLicenseLease":
							return DBOPrefix + "PRC_InsertServerLicenseLease";
						case "UpdateServerLicenseLease1":
							return DBOPrefix + "PRC_UpdateServerLicenseLease";
						// The second lease-update key maps to the ByServer procedure, whose caller
						// passes no lease ID.
						case "UpdateServerLicenseLease2":
							return DBOPrefix + "PRC_UpdateServerLicenseLeaseByServer";
						case "UpdateLeaseExpirationDate":
							return DBOPrefix + "PRC_UpdateLeaseExpirationDate";
						case "DeleteServerLicenseLease":
							return DBOPrefix + "PRC_DeleteServerLicenseLease";
						case "DeleteServerLicenseLeaseByServer":
							return DBOPrefix + "PRC_DeleteServerLicenseLeaseByServer";
						case "DeleteAllServerLicenseLeases":
							return DBOPrefix + "PRC_DeleteAllServerLicenseLeases";
						case "ServerObtainLease":
							return DBOPrefix + "PRC_ServerObtainLease";
						#endregion

						#region License Violations
						case "CreateLicenseViolation":
							return DBOPrefix + "PRC_InsertLicenseViolation";
						case "UpdateLicenseViolation":
							return DBOPrefix + "PRC_UpdateLicenseViolation";
						case "DeleteLicenseViolation":
							return DBOPrefix + "PRC_DeleteLicenseViolation";
						case "ReadLicenseViolationsByServerID":
							return DBOPrefix + "PRC_ReadLicenseViolationsByServerID";
						case "ReadLicenseViolationsByUserJID":
							return DBOPrefix + "PRC_ReadLicenseViolationsByUserJID";
                        case "ReadAllLicenseViolations":
                            return DBOPrefix + "PRC_ReadLicenseViolations";
						#endregion
						// As in the Oracle branch, an unlisted key returns string.Empty instead of
						// throwing.
						default:
							return string.Empty;				
					}
				// Any data source other than the four listed throws InvalidDataSourceException
				// carrying the method key. The name is resolved as an argument to the execute
				// call, so the throw happens before any procedure runs.
				default:
					throw new InvalidDataSourceException( methodName );
			}
		}
	}
}
