/*
 * Reads the latest database schema version through a stored procedure. The procedure's name
 * depends on the configured data source type. ReadLatestDraretroDatabaseVersion gets that name
 * from GetStoredProcName and runs it through the inherited helper. It then renames the resulting
 * data set and its first table before returning it.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.Trace;

namespace Raldatro.Server.Multicast.Data
{
	[Traceable( TraceLevel.Verbose )]
	public class MulticastDBVersions : DataAccessLibraryBase
	{
		private static Type _myType = typeof( MulticastDBVersions );


		public MulticastDBVersions()
		{
		}


		public static DataSet ReadLatestDraretroDatabaseVersion()
		{
			if ( WTrace.TraceEnabled ) WTrace.TraceVerbose( "Server", _myType, "Reading Latest Database Version" );

			int recordsAffected = 0;

			// The return-code parameter and the output dataset parameter are both passed to the
			// helper together with the procedure name.
			IDataParameter pRetCode = daHelper.GetReturnValueParameter();
			IDataParameter pDataSet = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			DataSet ds = daHelper.ExecuteDataset( GetStoredProcName( "ReadLatestDraretroDatabaseVersion" ),
				ref recordsAffected, pRetCode, pDataSet );
			// The renames assume the procedure produced at least one table; Tables[0] is read
			// without a check.
			ds.DataSetName = "DBVersionRecords";
			ds.Tables[0].TableName = "DBVersion";
			return ds;
		}


		private static string GetStoredProcName( string methodName )
		{
			DataSourcesEnum ds = daHelperType;
			string objectOwner = string.Empty;

			// Only SQL Server gets the "dbo." owner prefix. For example, it yields
			// "dbo.PRC_PSB_ReadLatestPubSubDatabaseVersion", while PostgreSQL and MySQL get the
			// bare name.
			switch ( ds )
			{
				case DataSourcesEnum.MSSQLServer:

					objectOwner = "dbo.";
					break;

				default:
					objectOwner = string.Empty;
					break;
			}

			switch ( ds )
			{
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
				case DataSourcesEnum.MySQL:

					switch ( methodName )
					{
						case "ReadLatestDraretroDatabaseVersion":
							return objectOwner + "PRC_PSB_ReadLatestPubSubDatabaseVersion";
					}
					// A method name with no mapping returns an empty string instead of throwing.
					return string.Empty;


				// Oracle uses a package-qualified procedure name, and no owner prefix is applied.
				case DataSourcesEnum.Oracle:

					switch ( methodName )
					{
						case "ReadLatestDraretroDatabaseVersion":
							return "PKG_PSB_DRARETRO_VERSION_PROCS.PRC_PSB_ReadLatestDBVersion";
					}
					return string.Empty;


				default:
					// Any other data source type throws, with the requested method name in the
					// exception.
					throw new Raldatro.DrareTro.Server.ServerCore.DataAccess.InvalidDataSourceException( methodName );
			}

		}

	}
}
