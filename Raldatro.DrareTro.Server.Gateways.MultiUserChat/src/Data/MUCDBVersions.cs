using System;
using System.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data
{
	/// <summary>
	/// Data access layer for Draretro Database Version
	/// </summary>
	[Traceable( TraceLevel.Info )]
	public class MUCDBVersions : MUCDataAccessLibraryBase
	{
		static Type _myType = typeof( MUCDBVersions );

		/// <summary>
		/// Get the data that consists of the current data in the database DB
		/// for the draretro DBVersion table
		/// </summary>
		/// 
		/// <returns>
		/// Returns dataset consisting of draretro DBVersion table schema and data.
		/// </returns>
		///
		public static DataSet ReadLatestDraretroDatabaseVersion()
		{
			// trace
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose( "Server", _myType, "Reading Latest Database Version" ); 

			DataSet ds;
			
			//Declare status of sp execution
			int procedureStatus = 0;

			//Create parms
			IDataParameter returnParm = daHelper.GetReturnValueParameter();
			// The cursor output parameter returns the result set on databases that need one; the
			// name is database specific.
			IDataParameter cursorParm = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" ); //Database specific

			//******************************
			//Execute
			//******************************
			ds = daHelper.ExecuteDataset( GetStoredProcName( "ReadLatestDraretroDatabaseVersion" ), ref procedureStatus, returnParm, cursorParm  );
		
			// Table 0 is renamed for consumers; this assumes the procedure returned at least one
			// table.
			ds.DataSetName = "DBVersionRecords";
			ds.Tables[0].TableName = "DBVersion";		   
			
			return ds;
		}
			
		/// <summary>
		/// The method to retreive the name of stored procedure to execute 
		/// based on the database type
		/// </summary>
		/// 
		/// <param name="methodName">
		/// Name of the method
		/// </param>
		/// 
		/// <returns>
		/// The database specific stored procedure name.
		/// </returns>

		private static string GetStoredProcName( string methodName )
		{
			DataSourcesEnum dataSource = daHelperType;
			string spPrefix = string.Empty;

			// Only SQL Server procedure names get the schema prefix; Oracle uses a
			// package-qualified name instead.
			if ( dataSource == DataSourcesEnum.MSSQLServer )
				spPrefix = "dbo.";

			switch( dataSource ) 
			{
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
				case DataSourcesEnum.MySQL:

					switch( methodName ) 
					{
						case "ReadLatestDraretroDatabaseVersion":
							return spPrefix + "PRC_MUC_ReadLatestMUCDatabaseVersion";

						default:
							break;
					}
					break;

				case DataSourcesEnum.Oracle:

					switch( methodName ) 
					{
						case "ReadLatestDraretroDatabaseVersion":
							return "PKG_MUC_DRARETRO_VERSION_PROCS.PRC_MUC_ReadLatestDBVersion";

						default:
							break;
					}
					break;

				// An unsupported data source throws rather than returning a name.
				default :
					// throw a new exception if the database execution is not available
					throw new InvalidDataSourceException( methodName );
			}

			// An unknown method name on a supported source falls through to an empty procedure
			// name.
			return string.Empty;
		}
	}
}
