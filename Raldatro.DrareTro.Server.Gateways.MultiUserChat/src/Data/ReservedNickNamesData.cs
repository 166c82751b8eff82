/*
 * Runs the chat service's reserved-nickname stored procedures through the inherited daHelper,
 * using static methods only. Create, Update and Delete trace, check string lengths where they take
 * strings, build their parameters, run the procedure and throw when the result is 0. The two read
 * methods build a dataset-cursor output parameter and hand the open reader straight back. Every
 * method resolves its procedure name through GetStoredProcName, whose result depends on
 * daHelperType, so the same calls work across the supported databases.
 */
#region Using Directives
using System;
using System.Data;

using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data
{
    /// <summary>
    /// Static wrappers around the reserved-nickname stored procedures; GetStoredProcName picks the
    /// procedure name for the configured database.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class ReservedNickNamesData : MUCDataAccessLibraryBase
    {
        /// <summary>
        /// Passed as the source type to every trace call in this class.
        /// </summary>
        private static Type _myType = typeof(ReservedNickNamesData);
        /// <summary>
        /// Every trace message from this class is logged under this one category.
        /// </summary>
        private const string TRACE_CATEGORY_MUC_ReservedNickNames = "MUC_Data_ReservedNickNames";
        #region Constructors

        /// <summary>
        /// Private, so no instance can be created and every member is reached statically.
        /// </summary>
        private ReservedNickNamesData()
        {
        }

        #endregion

        #region Public Methods: ReservedNickNames

        #region Documentation
        /// <summary>
        /// Executes the Stored Procedure to CreateReservedNickName
        /// </summary>
        #endregion
        public static int CreateReservedNickName
        (
			int affiliateID,
			string nickName,
			string firstName,
			string lastName,
			string userURL,
			string emailAddress,
			string fAQEntry,
			bool allowed,
			bool pending
		)
		{
			// The check means the trace string is formatted only while tracing is on, so the
			// disabled path costs nothing.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_ReservedNickNames, _myType,
					string.Format("Creating new Database MUC Reserved NickName for Affiliate: {0}",
					affiliateID));
			}
			// These limits match the *_MaxLen constants in ReservedNickNameFields and are checked
			// before any parameter is built.
			DataAccessHelper.ValidateParameterSize("nickName", nickName, 100);
			DataAccessHelper.ValidateParameterSize("firstName", firstName, 50);
			DataAccessHelper.ValidateParameterSize("lastName", lastName, 50);
			DataAccessHelper.ValidateParameterSize("userURL", userURL, 255);
			DataAccessHelper.ValidateParameterSize("emailAddress", emailAddress, 255);
			DataAccessHelper.ValidateParameterSize("fAQEntry", fAQEntry, 500);

			// Collects the procedure's RETURN value; it is passed to the procedure but this method
			// never reads it back.
			IDataParameter retValParam = daHelper.GetReturnValueParameter();
			// Each "@p" name here must agree with the parameter names the procedure declares.
			IDataParameter affiliateIDParam = daHelper.GetInputParameter("@pAffiliateID"
				, DbType.Int32, affiliateID);
			IDataParameter nickNameParam = daHelper.GetInputParameter("@pNickName"
				, DbType.String, nickName);
			IDataParameter firstNameParam = daHelper.GetInputParameter("@pFirstName"
				, DbType.String, firstName);
			IDataParameter lastNameParam = daHelper.GetInputParameter("@pLastName"
				, DbType.String, lastName);
			IDataParameter userURLParam = daHelper.GetInputParameter("@pUserURL"
				, DbType.String, userURL);
			IDataParameter emailAddressParam = daHelper.GetInputParameter("@pEmailAddress"
				, DbType.String, emailAddress);
			IDataParameter fAQEntryParam = daHelper.GetInputParameter("@pFAQEntry"
				, DbType.String, fAQEntry);
			// The two flags are sent as DbType.Boolean, not as numbers, and the helper converts
			// them for the target database.
			IDataParameter allowedParam = daHelper.GetInputParameter("@pAllowed"
				, DbType.Boolean, allowed);
			IDataParameter pendingParam = daHelper.GetInputParameter("@pPending"
				, DbType.Boolean, pending);

            // The procedure returns the new ID through this output parameter, but the method
            // returns the ExecuteNonQuery result, not this value.
            IDataParameter rNickNameIDParam = daHelper.GetOutputParameter("@pReservedNickNameID"
                , DbType.Int32);

			// The helper runs the resolved procedure with all parameters and returns the count
			// that the zero check below tests.
			int returnValue = daHelper.ExecuteNonQuery
			(
				GetStoredProcName("CreateReservedNickName"),
				retValParam,
				affiliateIDParam,
				nickNameParam,
				firstNameParam,
				lastNameParam,
				userURLParam,
				emailAddressParam,
				fAQEntryParam,
				allowedParam,
				pendingParam,
                rNickNameIDParam
			);
			// A result of 0 is treated as failure, so a call that affects no rows throws instead
			// of returning.
			if (returnValue == 0)
			{
				// The exception is given the method name, not the resolved procedure name, so the
				// same text appears on every database.
				throw new StoredProcedureArgumentException("CreateReservedNickName");
			}

			// Any non-zero result passes through unchanged, including a negative one such as -1.
			return returnValue;
		}

        #region Documentation
        /// <summary>
        /// Executes the Stored Procedure to UpdateReservedNickName
        /// </summary>
        #endregion
        public static int UpdateReservedNickName
        (
			int reservedNickNameID,
			int affiliateID,
			string nickName,
			string firstName,
			string lastName,
			string userURL,
			string emailAddress,
			string fAQEntry,
			bool allowed,
			bool pending
		)
		{
			// Uses the same category and guard as Create, but logs the row ID instead of the
			// affiliate.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_ReservedNickNames, _myType,
					string.Format("Updating Database MUC Reserved NickName: {0}",
					reservedNickNameID));
			}
			// These limits repeat the ones in Create exactly, so changing a column size means
			// editing both methods.
			DataAccessHelper.ValidateParameterSize("nickName", nickName, 100);
			DataAccessHelper.ValidateParameterSize("firstName", firstName, 50);
			DataAccessHelper.ValidateParameterSize("lastName", lastName, 50);
			DataAccessHelper.ValidateParameterSize("userURL", userURL, 255);
			DataAccessHelper.ValidateParameterSize("emailAddress", emailAddress, 255);
			DataAccessHelper.ValidateParameterSize("fAQEntry", fAQEntry, 500);
			IDataParameter retValParam = daHelper.GetReturnValueParameter();
			// Unlike Create, the row ID is an input here, and no output parameter is built for it.
			IDataParameter reservedNickNameIDParam = daHelper.GetInputParameter("@pReservedNickNameID"
				, DbType.Int32, reservedNickNameID);
			IDataParameter affiliateIDParam = daHelper.GetInputParameter("@pAffiliateID"
				, DbType.Int32, affiliateID);
			IDataParameter nickNameParam = daHelper.GetInputParameter("@pNickName"
				, DbType.String, nickName);
			IDataParameter firstNameParam = daHelper.GetInputParameter("@pFirstName"
				, DbType.String, firstName);
			IDataParameter lastNameParam = daHelper.GetInputParameter("@pLastName"
				, DbType.String, lastName);
			IDataParameter userURLParam = daHelper.GetInputParameter("@pUserURL"
				, DbType.String, userURL);
			IDataParameter emailAddressParam = daHelper.GetInputParameter("@pEmailAddress"
				, DbType.String, emailAddress);
			IDataParameter fAQEntryParam = daHelper.GetInputParameter("@pFAQEntry"
				, DbType.String, fAQEntry);
			IDataParameter allowedParam = daHelper.GetInputParameter("@pAllowed"
				, DbType.Boolean, allowed);
			IDataParameter pendingParam = daHelper.GetInputParameter("@pPending"
				, DbType.Boolean, pending);
			// The name is looked up again on every call, so a change to daHelperType affects the
			// next call.
			int returnValue = daHelper.ExecuteNonQuery
			(
				GetStoredProcName("UpdateReservedNickName"),
				retValParam,
				reservedNickNameIDParam,
				affiliateIDParam,
				nickNameParam,
				firstNameParam,
				lastNameParam,
				userURLParam,
				emailAddressParam,
				fAQEntryParam,
				allowedParam,
				pendingParam
			);
			// A result of 0, for example when no row has this ID, throws rather than returning.
			if (returnValue == 0)
			{
				throw new StoredProcedureArgumentException("UpdateReservedNickName");
			}

			// As in Create, the non-zero result is returned as it is, not turned into a boolean.
			return returnValue;
		}

        #region Documentation
        /// <summary>
        /// Executes the Stored Procedure to DeleteReservedNickName
        /// </summary>
        #endregion
        public static int DeleteReservedNickName
        (
			int reservedNickNameID
		)
		{
			// Delete takes no strings, so it has no length checks and goes straight from tracing
			// to building parameters.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_ReservedNickNames, _myType,
					string.Format("Deleting Database MUC Reserved NickName: {0}",
					reservedNickNameID));
			}
			IDataParameter retValParam = daHelper.GetReturnValueParameter();
			IDataParameter reservedNickNameIDParam = daHelper.GetInputParameter("@pReservedNickNameID"
				, DbType.Int32, reservedNickNameID);
			// Only the return-value and ID parameters are sent; the zero check below follows the
			// same rule as the other write methods.
			int returnValue = daHelper.ExecuteNonQuery
			(
				GetStoredProcName("DeleteReservedNickName"),
				retValParam,
				reservedNickNameIDParam
			);
			// Deleting an ID that does not exist gives 0 and so throws.
			if (returnValue == 0)
			{
				throw new StoredProcedureArgumentException("DeleteReservedNickName");
			}

			return returnValue;
		}

        /// <summary>
        /// The caller owns the returned reader and must close it.
        /// </summary>
        public static IDataReader ReadReservedNickNameByID(int reservedNickNameID)
        {
            // Logs the requested ID before the reader is opened.
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_MUC_ReservedNickNames, _myType,
                    string.Format("Reading Database MUC Reserved NickName by ID: {0}",
                    reservedNickNameID));
            }
            // The return value is bound here but can't be read until the returned reader is
            // closed, and this method never reads it.
            IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
            IDataParameter reservedNickNameIDParam = daHelper.GetInputParameter("@pReservedNickNameID"
                , DbType.Int32, reservedNickNameID);
            // The cursor output parameter carries the result set on databases that return rows
            // through a cursor.
            IDataParameter datasetCursorParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            // No zero check is made here; whatever reader the helper opens is returned without
            // being read.
            return daHelper.ExecuteReader
            (
                GetStoredProcName("ReadReservedNickNameByID"),
                returnValueParam,
                reservedNickNameIDParam,
                datasetCursorParam
            );
        }
        #region Documentation
        /// <summary>
        /// Executes the Stored Procedure to ReadAllReservedNickNames
        /// </summary>
        #endregion
		public static IDataReader ReadAllReservedNickNames()
        {
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_ReservedNickNames, _myType,
					string.Format("Reading All Database MUC Reserved NickNames"
					));
			}
            IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
			// The cursor parameter has the same name as in ReadReservedNickNameByID, and both
			// procedures must declare it under that name.
			IDataParameter datasetCursorParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// Only the return value and the cursor are sent, so every reserved nickname comes back
			// in one result set, whatever the affiliate.
			return daHelper.ExecuteReader
			(
				GetStoredProcName("ReadAllReservedNickNames"),
                returnValueParam,
				datasetCursorParam
			);
		}

		#endregion

		#region Utilities

		/// <summary>
		/// Maps a method name to the procedure to run. SQL Server names get the "dbo." prefix;
		/// Oracle names are package-qualified and shortened. An unknown method name gives an empty
		/// string, and an unknown database type throws.
		/// </summary>
		private static string GetStoredProcName(string methodName)
		{
			// Read once into a local so that both switches below act on the same data source
			// value.
			DataSourcesEnum dataSourceType = daHelperType;
			string schemaPrefix = string.Empty;
			switch (dataSourceType)
			{
				case DataSourcesEnum.MSSQLServer:
					// Only SQL Server names get a schema prefix.
					schemaPrefix = "dbo.";
					break;
				default:
					// PostgreSQL and MySQL get no prefix, and the Oracle branch below never uses
					// this value.
					schemaPrefix = string.Empty;
					break;
			}
			// SQL Server, PostgreSQL and MySQL share the same procedure names and differ only in
			// the prefix chosen above.
			switch (dataSourceType)
			{
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
					// For example, MSSQLServer with "DeleteReservedNickName" gives
					// "dbo.PRC_MUC_DeleteReservedNickName", while MySQL with the same name gives
					// "PRC_MUC_DeleteReservedNickName".
					switch (methodName)
					{
						case "CreateReservedNickName":
							return schemaPrefix + "PRC_MUC_InsertReservedNickName";
						case "UpdateReservedNickName":
							return schemaPrefix + "PRC_MUC_UpdateReservedNickName";
						case "DeleteReservedNickName":
							return schemaPrefix + "PRC_MUC_DeleteReservedNickName";
						case "ReadReservedNickNameByID":
							return schemaPrefix + "PRC_MUC_ReadReservedNickNameByID";
						case "ReadAllReservedNickNames":
							// The procedure name here drops "All", unlike the method name.
							return schemaPrefix + "PRC_MUC_ReadReservedNickNames";
						default:
							return string.Empty;
					}
				// Oracle names are qualified with their package and use shortened forms such as
				// Ins, Upd, Del and Resrvd in place of the full words.
				case DataSourcesEnum.Oracle:
					switch (methodName)
					{
						case "CreateReservedNickName":
							return "PKG_MUC_RESERVD_NICKNAME_PROCS.PRC_MUC_InsReservedNickName";
						case "UpdateReservedNickName":
							return "PKG_MUC_RESERVD_NICKNAME_PROCS.PRC_MUC_UpdReservedNickName";
						case "DeleteReservedNickName":
							return "PKG_MUC_RESERVD_NICKNAME_PROCS.PRC_MUC_DelReservedNickName";
						case "ReadReservedNickNameByID":
							return "PKG_MUC_RESERVD_NICKNAME_PROCS.PRC_MUC_ReadResrvdNickNameByID";
						case "ReadAllReservedNickNames":
							return "PKG_MUC_RESERVD_NICKNAME_PROCS.PRC_MUC_ReadAllResrvdNickNames";
						default:
							return string.Empty;
					}
				default:
					// Reached for any data source other than the four listed, and the exception is
					// given the method name that was requested.
					throw new InvalidDataSourceException(methodName);
			}
		}

		#endregion

	}
}
