using System;
using System.Data;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data
{
	/// <summary>
	/// Data access wrapper for room affiliates; every method maps to a stored procedure whose name
	/// depends on the configured database type.
	/// </summary>
	[Traceable(TraceLevel.High)]
	public class AffiliatesData : MUCDataAccessLibraryBase
	{
		#region Constants

		/// <summary>
		/// Creates a trace category for the MUC AffiliatesData
		/// </summary>
		private const string TRACE_CATEGORY_MUC_Affiliates = "MUC_Data_Affiliates";

		/// <summary>
		/// Static type for Trace
		/// </summary>
		private static readonly Type _myType = typeof(AffiliatesData);

		#endregion

		#region Methods (7) 

		// Public Methods (7) 


		/// <summary>
		/// Create a new Affiliate in the Database
		/// </summary>
		public static Int32 CreateAffiliate(Int32 affiliationTypeID, Int32 roomID, String bareJID, Boolean isOnline,
			String reasonForAffiliation)
		{
			if(WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Affiliates, _myType,
				String.Format("Creating new Database MUC Affiliate for JID: {0}", bareJID));

			#region Pre-requisite Checks
			//Need to do a few runtime sanity checks before attempting to execute the stored proc.
			// If any of the params need validation then add them here.
			DataAccessHelper.ValidateParameterSize("bareJID", bareJID, 200);
			// Sizes here match the column limits, 200 for a JID and 1000 for the reason; the same
			// 1000 appears as ReasonForAffiliation_MaxLen.
			DataAccessHelper.ValidateParameterSize("ReasonForAffiliation", reasonForAffiliation, 1000);
			#endregion Pre-requisite Checks

			// The return value parameter comes first in every call; the order passed to
			// ExecuteNonQuery must match the procedure's parameter list.
			IDataParameter paramRet = daHelper.GetReturnValueParameter();

			IDataParameter paramAffiliationTypeID = daHelper.GetInputParameter(
				"@pAffiliationTypeID", DbType.Int32, affiliationTypeID);

			IDataParameter paramRoomID = daHelper.GetInputParameter(
				"@pRoomID", DbType.Int32, roomID);

			IDataParameter paramBareJID = daHelper.GetInputParameter(
				"@pBareJID", DbType.String, bareJID);

			IDataParameter paramIsOnline = daHelper.GetInputParameter(
				"@pIsOnline", DbType.Boolean, isOnline);

			IDataParameter paramReasonForAffiliation = daHelper.GetInputParameter(
				"@pReasonForAffiliation", DbType.String, reasonForAffiliation);


			// Output parameter receives the new affiliate's ID, but this method returns the row
			// count, not that ID.
			IDataParameter paramAffiliateID = daHelper.GetOutputParameter(
				"@pAffiliateID", DbType.Int32);

			Int32 rowsAffected = daHelper.ExecuteNonQuery(GetStoredProcName("CreateAffiliate"),
				paramRet, paramAffiliationTypeID, paramRoomID, paramBareJID,
				paramIsOnline, paramReasonForAffiliation, paramAffiliateID);

			// Zero rows means the procedure inserted nothing, which is reported as a bad argument
			// rather than a silent success.
			if(rowsAffected == 0)
			{
				throw new StoredProcedureArgumentException("CreateAffiliate");
			}
			return rowsAffected;
		}//CreateAffiliate


		/// <summary>
		/// Update an Affiliate
		/// </summary>
		public static Int32 UpdateAffiliate(Int32 affiliateID, Int32 affiliationTypeID, Int32 roomID, String bareJID, Boolean isOnline,
			String reasonForAffiliation)
		{
			if(WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Affiliates, _myType,
				  String.Format("Updating Database MUC Affiliate: {0}", affiliateID));

			#region Pre-requisite Checks
			//Need to do a few runtime sanity checks before attempting to execute the stored proc.
			// If any of the params need validation then add them here.
			DataAccessHelper.ValidateParameterSize("bareJID", bareJID, 200);
			DataAccessHelper.ValidateParameterSize("ReasonForAffiliation", reasonForAffiliation, 1000);
			#endregion Pre-requisite Checks


			IDataParameter paramRet = daHelper.GetReturnValueParameter();

			IDataParameter paramAffiliateID = daHelper.GetInputParameter(
				"@pAffiliateID", DbType.Int32, affiliateID);

			IDataParameter paramAffiliationTypeID = daHelper.GetInputParameter(
				"@pAffiliationTypeID", DbType.Int32, affiliationTypeID);

			IDataParameter paramRoomID = daHelper.GetInputParameter(
				"@pRoomID", DbType.Int32, roomID);

			IDataParameter paramBareJID = daHelper.GetInputParameter(
				"@pBareJID", DbType.String, bareJID);

			IDataParameter paramIsOnline = daHelper.GetInputParameter(
				"@pIsOnline", DbType.Boolean, isOnline);

			IDataParameter paramReasonForAffiliation = daHelper.GetInputParameter(
				"@pReasonForAffiliation", DbType.String, reasonForAffiliation);

			Int32 rowsAffected = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateAffiliate"),
				paramRet, paramAffiliateID, paramAffiliationTypeID, paramRoomID,
				paramBareJID, paramIsOnline, paramReasonForAffiliation);

			// An update that touches no rows, for example an unknown affiliateID, is raised as an
			// error.
			if(rowsAffected == 0)
			{
				throw new StoredProcedureArgumentException("UpdateAffiliate");
			}
			return rowsAffected;
		}//UpdateAffiliate

		/// <summary>
		/// Delete an Affiliate
		/// </summary>
		public static Int32 DeleteAffiliate(Int32 affiliateID)
		{
			if(WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Affiliates, _myType,
				  String.Format("Deleting Database MUC Affiliate: {0}", affiliateID));

			IDataParameter paramRet = daHelper.GetReturnValueParameter();

			IDataParameter paramAffiliateID = daHelper.GetInputParameter(
				"@pAffiliateID", DbType.Int32, affiliateID);

			Int32 rowsAffected = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteAffiliate"),
				paramRet, paramAffiliateID);

			// Deleting a missing affiliate throws instead of returning zero.
			if(rowsAffected == 0)
			{
				throw new StoredProcedureArgumentException("DeleteAffiliate");
			}
			return rowsAffected;
		}//DeleteAffiliate

		/// <summary>
		/// Read Affiliate from Database by Affiliate ID
		/// </summary>
		public static IDataReader ReadAffiliateByID(Int32 affiliateID)
		{
			if(WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Affiliates, _myType,
				   String.Format("Reading Database MUC Affiliate by ID: {0}", affiliateID));

			IDataParameter paramRet = daHelper.GetReturnValueParameter();

			IDataParameter paramAffiliateID = daHelper.GetInputParameter(
				"@pAffiliateID", DbType.Int32, affiliateID);

			// The dataset cursor output parameter lets databases such as Oracle return the result
			// set through a cursor.
			IDataParameter paramDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// The caller owns the returned reader and must close it.
			return daHelper.ExecuteReader(GetStoredProcName("ReadAffiliateByID"),
				paramRet, paramAffiliateID, paramDatasetCursor);
		}//ReadAffiliateByID

		/// <summary>
		/// Read Affiliate from Database by Affiliate RoomJID and BareJID
		/// </summary>
		public static IDataReader ReadAffiliateByRoomJIDAndBareJID(String roomJID, String bareJID)
		{
			if(WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Affiliates, _myType,
				   String.Format("Reading Database MUC Affiliate by Room JID: {0} and Bare JID: {1}", roomJID, bareJID));

			#region Pre-requisite Checks
			//Need to do a few runtime sanity checks before attempting to execute the stored proc.
			// If any of the params need validation then add them here.
			DataAccessHelper.ValidateParameterSize("bareJID", bareJID, 200);
			DataAccessHelper.ValidateParameterSize("roomJID", roomJID, 200);
			#endregion Pre-requisite Checks

			IDataParameter paramRet = daHelper.GetReturnValueParameter();

			IDataParameter paramRoomJID = daHelper.GetInputParameter(
				"@pRoomJID", DbType.String, roomJID);

			IDataParameter paramBareJID = daHelper.GetInputParameter(
				"@pBareJID", DbType.String, bareJID);

			IDataParameter paramDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			return daHelper.ExecuteReader(GetStoredProcName("ReadAffiliateByRoomJIDAndBareJID"),
				paramRet, paramRoomJID, paramBareJID, paramDatasetCursor);
		}//ReadAffiliateByRoomJIDAndBareJID


		/// <summary>
		/// Read Affiliates from Database by Affiliate Room JID
		/// </summary>
		public static IDataReader ReadAffiliatesByRoomJID(String roomJID)
		{
			if(WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Affiliates, _myType,
				   String.Format("Reading Database MUC Affiliates by Room JID: {0}", roomJID));

			#region Pre-requisite Checks
			//Need to do a few runtime sanity checks before attempting to execute the stored proc.
			// If any of the params need validation then add them here.
			DataAccessHelper.ValidateParameterSize("roomJID", roomJID, 200);
			#endregion Pre-requisite Checks

			IDataParameter paramRet = daHelper.GetReturnValueParameter();

			IDataParameter paramRoomJID = daHelper.GetInputParameter(
				"@pRoomJID", DbType.String, roomJID);

			IDataParameter paramDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			return daHelper.ExecuteReader(GetStoredProcName("ReadAffiliatesByRoomJID"),
				paramRet, paramRoomJID, paramDatasetCursor);
		}//ReadAffiliatesByRoomJID


		/// <summary>
		/// Read All Affiliates from Database
		/// </summary>
		public static IDataReader ReadAllAffiliates()
		{
			if(WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Affiliates, _myType,
				   "Reading All Database MUC Affiliates");

			IDataParameter paramRet = daHelper.GetReturnValueParameter();

			IDataParameter paramDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			return daHelper.ExecuteReader(GetStoredProcName("ReadAllAffiliates"),
				paramRet, paramDatasetCursor);
		}//ReadAllAffiliates

		#endregion

		#region Class Method (1) 

		/// <summary>
		/// Gets stored procedure name to call based on DBTYPE and methodName
		/// </summary>
		/// <param name="methodName">Wrapped method this is associated with</param>
		/// <returns>Fully qualified Stored Proc name</returns>
		private static string GetStoredProcName(string methodName)
		{
			// Read once so both switches below agree on the same database type.
			DataSourcesEnum dbType = daHelperType;

			string spPrefix = String.Empty;
			switch(dbType)
			{
				case DataSourcesEnum.MSSQLServer :
					// Only SQL Server needs the schema prefix; PostgreSQL and MySQL names are used
					// bare.
					spPrefix = "dbo.";
					break;
				default :
					spPrefix = String.Empty;
					break;
			}

			// Oracle procedures live in a package and use shortened names, so they are mapped
			// separately; any other data source throws.
			switch(dbType)
			{
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
				case DataSourcesEnum.MySQL:
					#region MSQL, PostgreSQL, MySQL
					switch(methodName)
					{
						case "CreateAffiliate":
							return spPrefix + "PRC_MUC_InsertAffiliate";
						case "UpdateAffiliate":
							return spPrefix + "PRC_MUC_UpdateAffiliate";
						case "DeleteAffiliate":
							return spPrefix + "PRC_MUC_DeleteAffiliate";
						case "ReadAffiliateByID":
							return spPrefix + "PRC_MUC_ReadAffiliateByID";
						case "ReadAffiliateByRoomJIDAndBareJID":
							return spPrefix + "PRC_MUC_ReadAffiliateByRoomJIDAndBareJID";
						case "ReadAffiliatesByRoomJID":
							return spPrefix + "PRC_MUC_ReadAffiliatesByRoomJID";
						case "ReadAllAffiliates":
							return spPrefix + "PRC_MUC_ReadAffiliates";
						// An unknown method name yields an empty procedure name rather than an
						// exception, so callers must pass one of the listed names.
						default:
							return string.Empty;
					}//switch
				#endregion MSQL, PostgreSQL, MySQL
				case DataSourcesEnum.Oracle:
					#region Oracle
					switch(methodName)
					{
						case "CreateAffiliate":
							return "PKG_MUC_AFFILIATE_PROCS.PRC_MUC_InsAffiliate";
						case "UpdateAffiliate":
							return "PKG_MUC_AFFILIATE_PROCS.PRC_MUC_UpdAffiliate";
						case "DeleteAffiliate":
							return "PKG_MUC_AFFILIATE_PROCS.PRC_MUC_DelAffiliate";
						case "ReadAffiliateByID":
							return "PKG_MUC_AFFILIATE_PROCS.PRC_MUC_ReadAffiliateByID";
						case "ReadAffiliateByRoomJIDAndBareJID":
							return "PKG_MUC_AFFILIATE_PROCS.PRC_MUC_ReadAffilByRoomBareJID";
						case "ReadAffiliatesByRoomJID":
							return "PKG_MUC_AFFILIATE_PROCS.PRC_MUC_ReadAffilsByRoomJID";
						case "ReadAllAffiliates":
							return "PKG_MUC_AFFILIATE_PROCS.PRC_MUC_ReadAllAffiliates";
						default:
							return string.Empty;
					}//switch
				#endregion Oracle
				default:
					throw new InvalidDataSourceException(methodName);
			}
		}//GetStoredProcName
		#endregion Class Method (1)


	}//AffiliatesData
}//namespace
