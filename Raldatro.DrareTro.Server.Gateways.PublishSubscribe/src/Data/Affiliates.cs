/*
 * Wraps the affiliate table's stored procedures behind static methods that share one pattern:
 * trace the call when tracing is on, size-check the JID where the method does so, build parameters
 * through the shared daHelper, then run the procedure named by GetStoredProcName. The create,
 * update and delete methods treat a zero result from ExecuteNonQuery as failure and throw
 * StoredProcedureArgumentException. The read methods return the IDataReader opened on the
 * procedure's cursor output parameter. The data source type held in
 * DataAccessLibraryBase.daHelperType decides which procedure name every call uses.
 */
using System;
using System.Data;

using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;


namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data {
	/// <summary>
	/// Summary description for Affiliates.
	/// </summary>
	[Traceable(TraceLevel.Info)]
	public class Affiliates : DataAccessLibraryBase {
		/// <summary>
		/// TRACE constants
		/// </summary>
		private static Type _myType = typeof(Affiliates);
		/// <summary>
		/// Category passed to every WTrace.TraceVerbose call in this class.
		/// </summary>
		private const string TRACE_CATEGORY_PUBSUB_Affiliates = "PUBSUB_Data_Affiliates";	

		#region Data Access Members
		
		/// <summary>
		/// Inserts one affiliate and returns the ID the database assigned, not the value
		/// ExecuteNonQuery returned; the JID goes through ValidateParameterSize with a limit of 200
		/// before any parameter is built.
		/// </summary>
		public static int CreateAffiliate( string affiliateJID ) {
			// Testing TraceEnabled first means string.Format runs only when tracing is on, which
			// is why every method guards its trace this way.
			if ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Affiliates, _myType, string.Format("Creating new Database PUBSUB Affiliate: {0}", affiliateJID));
			}
		
			// check parameters to see if they will fit into db colums
			DataAccessHelper.ValidateParameterSize("affiliateJID", affiliateJID, 200);
			
			// create param objs for stored proc
			IDataParameter returnParameter		= daHelper.GetReturnValueParameter();
			IDataParameter affiliateJIDParam		= daHelper.GetInputParameter("@pAffiliateJID",	DbType.String,	affiliateJID);
			// This output parameter holds no value until ExecuteNonQuery has run, so its Value can
			// only be read after the call.
			IDataParameter affiliateIDParam		= daHelper.GetOutputParameter("@pAffiliateID",	DbType.Int32);
			
			// The new ID comes back in the output parameter; the result of ExecuteNonQuery is taken
			// as the signal that a row was inserted; zero is treated as failure.
			int affiliateID = daHelper.ExecuteNonQuery(GetStoredProcName("CreateAffiliate"),
				returnParameter, affiliateJIDParam, affiliateIDParam);
			
			// check if no records were inserted
			if( affiliateID == 0 ) {
				throw new StoredProcedureArgumentException("CreateAffiliate");
			}
			return Convert.ToInt32(affiliateIDParam.Value);
		}
				
		/// <summary>
		/// Rewrites the JID of the row with the given ID and returns the value from
		/// ExecuteNonQuery.
		/// </summary>
		public static int UpdateAffiliate( int affiliateID, string affiliateJID ) {
			if ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Affiliates, _myType, string.Format("Updating Database PUBSUB Affiliate: {0}", affiliateID));
			}
		
			// create param objs for stored proc
			IDataParameter returnParameter		= daHelper.GetReturnValueParameter();
			IDataParameter affiliateIDParam		= daHelper.GetInputParameter("@pAffiliateID",	DbType.Int32,	affiliateID);			
			IDataParameter affiliateJIDParam		= daHelper.GetInputParameter("@pAffiliateJID",	DbType.String,	affiliateJID);
			
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateAffiliate"),
				returnParameter, affiliateIDParam, affiliateJIDParam);
			
			// check number of records affected
			if( rc == 0 ) {
				throw new StoredProcedureArgumentException("UpdateAffiliate");
			}
			return rc;
		}
		
		/// <summary>
		/// Removes by numeric ID; the mapped procedure is PRC_PSB_DeleteAffiliate, or
		/// PRC_PSB_DelAffiliate on Oracle, with no ByID suffix.
		/// </summary>
		public static int DeleteAffiliateByID( int affiliateID ) {
			if ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Affiliates, _myType, string.Format("Deleting Database PUBSUB Affiliate: {0}", affiliateID));
			}
		
			// create param objs for stored proc
			IDataParameter returnParameter		= daHelper.GetReturnValueParameter();
			IDataParameter affiliateIDParam		= daHelper.GetInputParameter("@pAffiliateID",	DbType.Int32,	affiliateID);
			
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteAffiliateByID"),
				returnParameter, affiliateIDParam);
			
			// check number of records affected
			if( rc == 0 ) {
				throw new StoredProcedureArgumentException("DeleteAffiliateByID");
			}
			return rc;
		}
		
		/// <summary>
		/// Works like DeleteAffiliateByID but is keyed by the JID string, and runs the
		/// 200-character check first.
		/// </summary>
		public static int DeleteAffiliateByJID( string affiliateJID ) {
			if ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Affiliates, _myType, string.Format("Deleting Database PUBSUB Affiliate by JID: {0}", affiliateJID));
			}

			// check parameters to see if they will fit into db colums
			DataAccessHelper.ValidateParameterSize("affiliateJID", affiliateJID, 200);
			
			// create param objs for stored proc
			IDataParameter returnParameter		= daHelper.GetReturnValueParameter();
			IDataParameter affiliateJIDParam		= daHelper.GetInputParameter("@pAffiliateJID",	DbType.String,	affiliateJID);
			
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteAffiliateByJID"),
				returnParameter, affiliateJIDParam);
			
			// check number of records affected
			if( rc == 0 ) {
				throw new StoredProcedureArgumentException("DeleteAffiliateByJID");
			}
			return rc;
		}
		
		/// <summary>
		/// The returned reader is not closed here, so the caller owns it and must dispose it;
		/// Affiliate.CreateFromDataReader can turn its rows into entities.
		/// </summary>
		public static IDataReader ReadAffiliateByID( int affiliateID ) {
			if ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Affiliates, _myType, string.Format("Reading Database PUBSUB Affiliate by ID: {0}", affiliateID));
			}
			
			// create param objs for stored proc
			IDataParameter returnParameter		= daHelper.GetReturnValueParameter();
			IDataParameter affiliateIDParam		= daHelper.GetInputParameter("@pAffiliateID",	DbType.Int32,	affiliateID);
			// Every read method passes this cursor output parameter so the result set can come
			// back through it.
			IDataParameter datasetCursorParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			return daHelper.ExecuteReader(GetStoredProcName("ReadAffiliateByID"),
				returnParameter, affiliateIDParam, datasetCursorParam);
		}
		
		public static IDataReader ReadAffiliateByJID( string affiliateJID ) {
			if ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Affiliates, _myType, string.Format("Reading Database PUBSUB Affiliate by JID: {0}", affiliateJID));
			}
			
			// check parameters to see if they will fit into db colums
			DataAccessHelper.ValidateParameterSize("affiliateJID", affiliateJID, 200);
			
			// create param objs for stored proc
			IDataParameter returnParameter		= daHelper.GetReturnValueParameter();
			IDataParameter affiliateJIDParam		= daHelper.GetInputParameter("@pAffiliateJID",	DbType.String,	affiliateJID);
			IDataParameter datasetCursorParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			return daHelper.ExecuteReader(GetStoredProcName("ReadAffiliateByJID"),
				returnParameter, affiliateJIDParam, datasetCursorParam);
		}

		/// <summary>
		/// Takes no filter; the reader spans every row the procedure returns.
		/// </summary>
		public static IDataReader ReadAllAffiliates() {
			if ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Affiliates, _myType, string.Format("Reading All Database PUBSUB Affiliates"));
			}
			
			// create param objs for stored proc
			IDataParameter returnParameter		= daHelper.GetReturnValueParameter();
			IDataParameter datasetCursorParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			return daHelper.ExecuteReader(GetStoredProcName("ReadAllAffiliates"),
				returnParameter, datasetCursorParam);
		}
		
		#endregion

		#region Get Destination Names
		/// <summary>
		/// Maps a method name to the procedure name for the current data source. For example,
		/// MSSQLServer with "DeleteAffiliateByID" gives "dbo.PRC_PSB_DeleteAffiliate", and Oracle
		/// with "CreateAffiliate" gives "PKG_PSB_AFFILIATE_PROCS.PRC_PSB_InsAffiliate".
		/// </summary>
		private static string GetStoredProcName(string methodName) {
			DataSourcesEnum dsType = DataAccessLibraryBase.daHelperType;
			string dbName = string.Empty;

			// Only MSSQLServer gets a schema prefix; PostgreSQL and MySQL end up with an empty
			// prefix.
			switch ( dsType ) {
				case DataSourcesEnum.MSSQLServer:
					dbName = "dbo.";
					break;
				case DataSourcesEnum.MySQL:
				default:
					dbName = string.Empty;
					break;
			}

			switch ( dsType ) {
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
				case DataSourcesEnum.MySQL:
					// MSSQLServer, PostgreSQL and MySQL share these names and differ only by the
					// prefix computed above.
					switch ( methodName ) {
						case "CreateAffiliate":
							return dbName + "PRC_PSB_InsertAffiliate";
						case "UpdateAffiliate":
							return dbName + "PRC_PSB_UpdateAffiliate";
						case "DeleteAffiliateByID":
							return dbName + "PRC_PSB_DeleteAffiliate";
						case "DeleteAffiliateByJID":
							return dbName + "PRC_PSB_DeleteAffiliateByJID";
						case "ReadAffiliateByID":
							return dbName + "PRC_PSB_ReadAffiliateByID";
						case "ReadAffiliateByJID":
							return dbName + "PRC_PSB_ReadAffiliateByJID";
						case "ReadAllAffiliates":
							return dbName + "PRC_PSB_ReadAffiliates";
						// An unmatched method name yields an empty string here rather than an
						// exception.
						default:
							return string.Empty;
					}
				// Oracle names are qualified by package instead of schema and use the shortened
				// Ins, Upd and Del verbs.
				case DataSourcesEnum.Oracle:
					switch ( methodName ) {
						case "CreateAffiliate":
							return "PKG_PSB_AFFILIATE_PROCS.PRC_PSB_InsAffiliate";
						case "UpdateAffiliate":
							return "PKG_PSB_AFFILIATE_PROCS.PRC_PSB_UpdAffiliate";
						case "DeleteAffiliateByID":
							return "PKG_PSB_AFFILIATE_PROCS.PRC_PSB_DelAffiliate";
						case "DeleteAffiliateByJID":
							return "PKG_PSB_AFFILIATE_PROCS.PRC_PSB_DelAffiliateByJID";
						case "ReadAffiliateByID":
							return "PKG_PSB_AFFILIATE_PROCS.PRC_PSB_ReadAffiliateByID";
						case "ReadAffiliateByJID":
							return "PKG_PSB_AFFILIATE_PROCS.PRC_PSB_ReadAffiliateByJID";
						case "ReadAllAffiliates":
							return "PKG_PSB_AFFILIATE_PROCS.PRC_PSB_ReadAllAffiliates";
						default:
							return string.Empty;
					}
				// Any other data source throws, whatever the method name.
				default:
					throw new InvalidDataSourceException(methodName);
			}
		}
		#endregion
	}
}
