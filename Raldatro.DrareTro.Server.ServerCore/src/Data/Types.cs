using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data.OleDb;

using Raldatro.Trace;
using Raldatro.DrareTro.Server;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
	#region Types Data Access Class
	/// <summary>
	/// Data access methods for the role, packet, resource, storage and managed group type tables.
	/// </summary>
	[Traceable( TraceLevel.Verbose )]
	public class Types : DataAccessLibraryBase
	{
		/// <summary>
		/// Used to declare the trace category for the RoleTypes methods.
		/// </summary>
		private const String TRACE_CATEGORY_RoleTypes = "Server_Data_RoleTypes";

		/// <summary>
		/// Used to declare the trace category for the RoleTypeDescriptions methods
		/// </summary>
		private const String TRACE_CATEGORY_RoleTypeDescriptions = "Server_Data_RoleTypeDescriptions";

		/// <summary>
		/// Used to declare the trace category for the PacketTypes methods.
		/// </summary>
		private const String TRACE_CATEGORY_PacketTypes = "Server_Data_PacketTypes";

		/// <summary>
		/// Used to declare the trace category for the ResourceTypes methods.
		/// </summary>
		private const String TRACE_CATEGORY_ResourceTypes = "Server_Data_ResourceTypes";

		/// <summary>
		/// Used to declare the trace category for the StorageTypes methods.
		/// </summary>
		private const String TRACE_CATEGORY_StorageTypes = "Server_Data_StorageTypes";

		/// <summary>
		/// Used to declare the trace category for the ManagedGroupMemberTypes methods.
		/// </summary>
		private const String TRACE_CATEGORY_ManagedGroupMemberTypes = "Server_Data_ManagedGroupMemberTypes";

		/// <summary>
		/// Used to declare the trace category for the ManagedGroupOwnerTypes methods.
		/// </summary>
		private const String TRACE_CATEGORY_ManagedGroupOwnerTypes = "Server_Data_ManagedGroupOwnerTypes";

		/// <summary>
		/// The type used when tracing.
		/// </summary>
		private static Type _myType = typeof( Types );

		/// <summary>
		/// The CreateRoleType method creates a new role type.
		/// </summary>
		/// 
		/// <param name="roleTypeName">The role type name.</param>
		/// <param name="domainName">The domain name to which this role type belongs to.</param>
		/// <param name="active">Indicates if the role type is active or not (inactive).</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int CreateRoleType( String roleTypeName, String domainName, bool active )
		{
			// The check avoids building the trace string when tracing is off; the same guard opens
			// every method here.
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypes, _myType, 
					String.Format( "Creating new Database Role Type: {0}", roleTypeName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "roleTypeName", roleTypeName, 100 );
			// Lengths are checked before any parameter is built or the database is touched: names
			// and domains allow up to 100 characters.
			DataAccessHelper.ValidateParameterSize( "domainName", domainName, 100 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			// Parameter names must match those declared by the procedure that GetStoredProcName
			// returns for the configured vendor.
			IDataParameter pRoleTypeName = daHelper.GetInputParameter( "@pRoleTypeName", DbType.String, roleTypeName );
			IDataParameter pDomainName = daHelper.GetInputParameter( "@pDomainName", DbType.String, domainName );
			IDataParameter pActive = daHelper.GetInputParameter( "@pActive", DbType.Boolean, active );
			// The new ID comes back in this output parameter but is never read. The method still
			// returns the affected-row count, so callers needing the ID must read the type back,
			// for example by name and domain.
			IDataParameter pRoleTypeID = daHelper.GetOutputParameter( "@pRoleTypeID", DbType.Int32 );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "CreateRoleType" ), returnValue, pRoleTypeName, pDomainName, pActive, pRoleTypeID );
			
			// validate result
			if ( result == 0 )
			{
				// The procedure reporting zero affected rows is treated as bad arguments and
				// thrown. Any non-zero count is returned unchanged, without checking that it
				// equals 1.
				throw new StoredProcedureArgumentException( "CreateRoleType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// The UpdateRoleType method updates a role type.
		/// </summary>
		/// 
		/// <param name="roleTypeID">The role type to be updated.</param>
		/// <param name="roleTypeName">The role type name.</param>
		/// <param name="domainName">The domain name to which this role type belongs to.</param>
		/// <param name="active">Indicates if the role type is active or not (inactive).</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int UpdateRoleType( int roleTypeID, String roleTypeName, String domainName, bool active )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypes, _myType, 
					String.Format( "Updating Database Role Type: {0}", roleTypeID ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "roleTypeName", roleTypeName, 100 );
			DataAccessHelper.ValidateParameterSize( "domainName", domainName, 100 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeID = daHelper.GetInputParameter( "@pRoleTypeID", DbType.Int32, roleTypeID );
			IDataParameter pRoleTypeName = daHelper.GetInputParameter( "@pRoleTypeName", DbType.String, roleTypeName );
			IDataParameter pDomainName = daHelper.GetInputParameter( "@pDomainName", DbType.String, domainName );
			IDataParameter pActive = daHelper.GetInputParameter( "@pActive", DbType.Boolean, active );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "UpdateRoleType" ), returnValue, pRoleTypeID, pRoleTypeName, pDomainName, pActive );
			
			// validate result
			if ( result == 0 )
			{
				// Zero affected rows, for example an unknown roleTypeID, is turned into
				// StoredProcedureArgumentException.
				throw new StoredProcedureArgumentException( "UpdateRoleType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// The DeleteRoleType method deletes a role type.
		/// </summary>
		/// 
		/// <param name="roleTypeID">The role type to be deleted.</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int DeleteRoleType( int roleTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypes, _myType, 
					String.Format( "Deleting Database Role Type: {0}", roleTypeID ) );
			}

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeID = daHelper.GetInputParameter( "@pRoleTypeID", DbType.Int32, roleTypeID );
			
			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteRoleType" ), returnValue, pRoleTypeID );
			
			// validate result
			if ( result == 0 )
			{
				// Deleting an ID that matches no row affects zero rows and throws here instead of
				// returning 0.
				throw new StoredProcedureArgumentException( "DeleteRoleType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// Reads a RoleType based upon its unique ID
		/// </summary>
		/// <param name="roleTypeID">int with the ID of the roleType to get</param>
		/// <returns>DataSet that contains a RoleTypes and RoleType table</returns>
		public static DataSet ReadRoleTypeByID( int roleTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypes, _myType, 
					String.Format( "Reading Database Role Type: {0}", roleTypeID ) );
			}

			// setup local variables
			int recordCount = 0;

			// create the parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeID = daHelper.GetInputParameter( "@pRoleTypeID", DbType.Int32, roleTypeID );
			// The rows come back through this cursor output parameter, which ExecuteDataset fills
			// into the returned DataSet.
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadRoleTypeByID" ), ref recordCount, returnValue, pRoleTypeID, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "RoleTypes";
			// Assumes the procedure produced at least one table. The fixed dataset and table names
			// are what callers look tables up by, so they must stay as they are.
			dataSet.Tables[ 0 ].TableName = "RoleType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads a RoleType based upon its unique name and domain name
		/// </summary>
		/// <param name="roleTypeName">String containing the roleType name</param>
		/// <param name="domainName">String containing the roleType domain name</param>
		/// <returns>DataSet that contains a RoleTypes and RoleType table</returns>
		public static DataSet ReadRoleTypeByName( String roleTypeName, String domainName )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypes, _myType, 
					String.Format( "Reading Database Role Type: {0}", roleTypeName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "roleTypeName", roleTypeName, 100 );
			DataAccessHelper.ValidateParameterSize( "domainName", domainName, 100 );

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeName = daHelper.GetInputParameter( "@pRoleTypeName", DbType.String, roleTypeName );
			IDataParameter pDomainName = daHelper.GetInputParameter( "@pDomainName", DbType.String, domainName );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadRoleTypeByName" ), ref recordCount, returnValue, pRoleTypeName, pDomainName, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "RoleTypes";
			// Same naming as ReadRoleTypeByID, so callers can treat either result the same way.
			dataSet.Tables[ 0 ].TableName = "RoleType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads the RoleTypes for a specified domain
		/// </summary>
		/// <param name="domainName">String containing the roleType domain name</param>
		/// <returns>DataSet that contains a RoleTypes and RoleType table</returns>
		public static DataSet ReadRoleTypesByDomain( String domainName )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypes, _myType, 
					String.Format( "Reading Database Role Types by Domain: {0}", domainName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "domainName", domainName, 100 );

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pDomainName = daHelper.GetInputParameter( "@pDomainName", DbType.String, domainName );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadRoleTypesByDomain" ), ref recordCount, returnValue, pDomainName, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "RoleTypes";
			// A domain with no role types still yields a "RoleType" table, just with no rows,
			// provided the procedure returns a result set.
			dataSet.Tables[ 0 ].TableName = "RoleType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads all RoleTypes
		/// </summary>
		/// <returns>DataSet that contains a RoleTypes and RoleType table</returns>
		public static DataSet ReadAllRoleTypes()
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypes, _myType, 
					String.Format( "Reading All Database Role Types" ) );
			}

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadAllRoleTypes" ), ref recordCount, returnValue, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "RoleTypes";
			// Same "RoleTypes"/"RoleType" naming as the other role type reads.
			dataSet.Tables[ 0 ].TableName = "RoleType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// The CreateRoleTypeDescription method creates a new role type description.
		/// </summary>
		/// <param name="roleTypeID">The role type being described.</param>
		/// <param name="language">The language of the description.</param>
		/// <param name="roleTypeDescription">The actual description.</param>
		/// <returns>The number of records affected (should be 1).</returns>
		public static int CreateRoleTypeDescription( int roleTypeID, String language, String roleTypeDescription )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypeDescriptions, _myType, 
					String.Format( "Creating new Database Role Type Description for RoleTypeID: {0} and Language: {1}", roleTypeID, language ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "language", language, 100 );
			// Descriptions allow up to 1000 characters and languages up to 100, both checked
			// before the call.
			DataAccessHelper.ValidateParameterSize( "roleTypeDescription", roleTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeID = daHelper.GetInputParameter( "@pRoleTypeID", DbType.Int32, roleTypeID );
			IDataParameter pLanguage = daHelper.GetInputParameter( "@pLanguage", DbType.String, language );
			IDataParameter pRoleTypeDescription = daHelper.GetInputParameter( "@pRoleTypeDescription", DbType.String, roleTypeDescription );
			// The generated description ID is output only and is not returned to the caller.
			IDataParameter pRoleTypeDescriptionID = daHelper.GetOutputParameter( "@pRoleTypeDescriptionID", DbType.Int32 );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "CreateRoleTypeDescription" ), returnValue, pRoleTypeID, pLanguage, pRoleTypeDescription, pRoleTypeDescriptionID );
			
			// validate result
			if ( result == 0 )
			{
				// Zero affected rows means the insert did not happen and is reported as an
				// argument error.
				throw new StoredProcedureArgumentException( "CreateRoleTypeDescription" );
			}

			// return it
			return result;

		}

		/// <summary>
		/// The UpdateRoleTypeDescription method updates a role type description.
		/// </summary>
		/// <param name="roleTypeDescriptionID">The role type description to be updated.</param>
		/// <param name="roleTypeID">The role type being described.</param>
		/// <param name="language">The language of the description.</param>
		/// <param name="roleTypeDescription">The actual description.</param>
		/// <returns>The number of records affected (should be 1).</returns>
		public static int UpdateRoleTypeDescription( int roleTypeDescriptionID, int roleTypeID, String language, String roleTypeDescription )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypeDescriptions, _myType, 
					String.Format( "Updating Database Role Type Description: {0}", roleTypeDescriptionID ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "language", language, 100 );
			DataAccessHelper.ValidateParameterSize( "roleTypeDescription", roleTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			// This overload addresses the description by its own ID; roleTypeID and language are
			// written as new values.
			IDataParameter pRoleTypeDescriptionID = daHelper.GetInputParameter( "@pRoleTypeDescriptionID", DbType.Int32, roleTypeDescriptionID );
			IDataParameter pRoleTypeID = daHelper.GetInputParameter( "@pRoleTypeID", DbType.Int32, roleTypeID );
			IDataParameter pLanguage = daHelper.GetInputParameter( "@pLanguage", DbType.String, language );
			IDataParameter pRoleTypeDescription = daHelper.GetInputParameter( "@pRoleTypeDescription", DbType.String, roleTypeDescription );
			
			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "UpdateRoleTypeDescription" ), returnValue, pRoleTypeDescriptionID, pRoleTypeID, pLanguage, pRoleTypeDescription );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "UpdateRoleTypeDescription" );
			}

			// return it
			return result;

		}

		/// <summary>
		/// The UpdateRoleTypeDescription method updates a role type description.
		/// </summary>
		/// <param name="roleTypeID">The role type being described.</param>
		/// <param name="language">The language of the description.</param>
		/// <param name="roleTypeDescription">The actual description.</param>
		/// <returns>The number of records affected (should be 1).</returns>
		public static int UpdateRoleTypeDescription( int roleTypeID, String language, String roleTypeDescription )
		{
			// This overload locates the description by role type and language rather than by
			// description ID, so only the text is changed.
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypeDescriptions, _myType, 
					String.Format( "Updating Database Role Type Description for RoleTypeID: {0} and Language: {1}", roleTypeID, language ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "language", language, 100 );
			DataAccessHelper.ValidateParameterSize( "roleTypeDescription", roleTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeID = daHelper.GetInputParameter( "@pRoleTypeID", DbType.Int32, roleTypeID );
			IDataParameter pLanguage = daHelper.GetInputParameter( "@pLanguage", DbType.String, language );
			IDataParameter pRoleTypeDescription = daHelper.GetInputParameter( "@pRoleTypeDescription", DbType.String, roleTypeDescription );
			
			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "UpdateRoleTypeDescription2" ), returnValue, pRoleTypeID, pLanguage, pRoleTypeDescription );
			
			// validate result
			if ( result == 0 )
			{
				// The exception is named after the public method, not after the "2" lookup key.
				throw new StoredProcedureArgumentException( "UpdateRoleTypeDescription" );
			}

			// return it
			return result;

		}

		/// <summary>
		/// The DeleteRoleTypeDescription method deletes a role type description.
		/// </summary>
		/// <param name="roleTypeDescriptionID">The role type description to be deleted.</param>
		/// <returns>The number of records affected (should be 1).</returns>
		public static int DeleteRoleTypeDescription( int roleTypeDescriptionID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypeDescriptions, _myType, 
					String.Format( "Deleting Database Role Type Description: {0}", roleTypeDescriptionID ) );
			}

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeDescriptionID = daHelper.GetInputParameter( "@pRoleTypeDescriptionID", DbType.Int32, roleTypeDescriptionID );
			
			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteRoleTypeDescription" ), returnValue, pRoleTypeDescriptionID );
			
			// validate result
			if ( result == 0 )
			{
				// Zero affected rows means no description had that ID.
				throw new StoredProcedureArgumentException( "DeleteRoleTypeDescription" );
			}

			// return it
			return result;

		}

		/// <summary>
		/// The DeleteRoleTypeDescription method deletes a role type description.
		/// </summary>
		/// <param name="roleTypeID">The role type being described.</param>
		/// <param name="language">The language of the description.</param>
		/// <returns>The number of records affected (should be 1).</returns>
		public static int DeleteRoleTypeDescription( int roleTypeID, String language )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypeDescriptions, _myType, 
					String.Format( "Deleting Database Role Type Description for RoleTypeID: {0} and Language: {1}", roleTypeID, language ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "language", language, 100 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeID = daHelper.GetInputParameter( "@pRoleTypeID", DbType.Int32, roleTypeID );
			IDataParameter pLanguage = daHelper.GetInputParameter( "@pLanguage", DbType.String, language );
			
			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteRoleTypeDescription2" ), returnValue, pRoleTypeID, pLanguage );
			
			// validate result
			if ( result == 0 )
			{
				// The exception is named after the public method, as in the other overload.
				throw new StoredProcedureArgumentException( "DeleteRoleTypeDescription" );
			}

			// return it
			return result;

		}

		/// <summary>
		/// Reads a RoleTypeDescription based upon its unique ID
		/// </summary>
		/// <param name="roleTypeDescriptionID">int with the ID of the roleTypeDescription to get</param>
		/// <returns>DataSet that contains a RoleTypeDescriptions and RoleTypeDescription table</returns>
		public static DataSet ReadRoleTypeDescriptionByID( int roleTypeDescriptionID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypeDescriptions, _myType, 
					String.Format( "Reading Database Role Type Description by ID: {0}", roleTypeDescriptionID ) );
			}

			// setup local variables
			int recordCount = 0;

			// create the parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeDescriptionID = daHelper.GetInputParameter( "@pRoleTypeDescriptionID", DbType.Int32, roleTypeDescriptionID );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadRoleTypeDescriptionByID" ), ref recordCount, returnValue, pRoleTypeDescriptionID, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "RoleTypeDescriptions";
			// Description reads are named "RoleTypeDescriptions"/"RoleTypeDescription" regardless
			// of which filter was used.
			dataSet.Tables[ 0 ].TableName = "RoleTypeDescription";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads a RoleTypeDescription based upon its unique role type id and language
		/// </summary>
		/// <param name="roleTypeID">int with the role type ID of the roleTypeDescription to get</param>
		/// <param name="language">string with the language of the roleTypeDescription to get</param>
		/// <returns>DataSet that contains a RoleTypeDescriptions and RoleTypeDescription table</returns>
		public static DataSet ReadRoleTypeDescriptionByRoleTypeLanguage( int roleTypeID, String language )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypeDescriptions, _myType, 
					String.Format( "Reading Database Role Type Description for RoleTypeID: {0} and Language: {1}", roleTypeID, language ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "language", language, 100 );

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeID = daHelper.GetInputParameter( "@pRoleTypeID", DbType.Int32, roleTypeID );
			IDataParameter pLanguage = daHelper.GetInputParameter( "@pLanguage", DbType.String, language );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadRoleTypeDescriptionByRoleTypeLanguage" ), ref recordCount, returnValue, pRoleTypeID, pLanguage, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "RoleTypeDescriptions";
			// Assumes the procedure produced at least one table; the name is shared with the other
			// description reads.
			dataSet.Tables[ 0 ].TableName = "RoleTypeDescription";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads all RoleTypeDescriptions for a specified role type id
		/// </summary>
		/// <param name="roleTypeID">int with the role type ID of the roleTypeDescription to get</param>
		/// <returns>DataSet that contains a RoleTypeDescriptions and RoleTypeDescription table</returns>
		public static DataSet ReadRoleTypeDescriptionsByRoleType( int roleTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypeDescriptions, _myType, 
					String.Format( "Reading Database Role Type Descriptions for RoleTypeID: {0}", roleTypeID ) );
			}

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeID = daHelper.GetInputParameter( "@pRoleTypeID", DbType.Int32, roleTypeID );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadRoleTypeDescriptionsByRoleType" ), ref recordCount, returnValue, pRoleTypeID, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "RoleTypeDescriptions";
			dataSet.Tables[ 0 ].TableName = "RoleTypeDescription";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads all RoleTypeDescriptions for a specified language
		/// </summary>
		/// <param name="language">string with the language of the roleTypeDescriptions to get</param>
		/// <returns>DataSet that contains a RoleTypeDescriptions and RoleTypeDescription table</returns>
		public static DataSet ReadRoleTypeDescriptionsByLanguage( String language )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypeDescriptions, _myType, 
					String.Format( "Reading Database Role Type Descriptions for Language: {0}", language ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "language", language, 100 );

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pLanguage = daHelper.GetInputParameter( "@pLanguage", DbType.String, language );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadRoleTypeDescriptionsByLanguage" ), ref recordCount, returnValue, pLanguage, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "RoleTypeDescriptions";
			dataSet.Tables[ 0 ].TableName = "RoleTypeDescription";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads all RoleTypeDescriptions
		/// </summary>
		/// <returns>DataSet that contains a RoleTypeDescriptions and RoleTypeDescription table</returns>
		public static DataSet ReadAllRoleTypeDescriptions()
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_RoleTypeDescriptions, _myType, 
					String.Format( "Reading All Database Role Type Descriptions" ) );
			}

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadAllRoleTypeDescriptions" ), ref recordCount, returnValue, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "RoleTypeDescriptions";
			dataSet.Tables[ 0 ].TableName = "RoleTypeDescription";

			// return it
			return dataSet;
		}

		/// <summary>
		/// The CreatePacketType method creates a new packet type.
		/// </summary>
		/// 
		/// <param name="packetTypeName">The packet type name.</param>
		/// <param name="packetTypeDescription">The packet type description.</param>
		/// <param name="active">Indicates if the packet type is active or not (inactive).</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int CreatePacketType( String packetTypeName, String packetTypeDescription, bool active )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_PacketTypes, _myType, 
					String.Format( "Creating new Database Packet Type: {0}", packetTypeName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "packetTypeName", packetTypeName, 100 );
			// Type names are limited to 100 characters and descriptions to 1000, the same limits
			// used for every type table in this class.
			DataAccessHelper.ValidateParameterSize( "packetTypeDescription", packetTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pPacketTypeName = daHelper.GetInputParameter( "@pPacketTypeName", DbType.String, packetTypeName );
			IDataParameter pPacketTypeDescription = daHelper.GetInputParameter( "@pPacketTypeDescription", DbType.String, packetTypeDescription );
			IDataParameter pActive = daHelper.GetInputParameter( "@pActive", DbType.Boolean, active );
			// As with the other creates, the generated ID stays in this output parameter and is
			// not returned.
			IDataParameter pPacketTypeID = daHelper.GetOutputParameter( "@pPacketTypeID", DbType.Int32 );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "CreatePacketType" ), returnValue, pPacketTypeName, pPacketTypeDescription, pActive, pPacketTypeID );
			
			// validate result
			if ( result == 0 )
			{
				// Zero affected rows is reported as an argument error; any other count is returned
				// as is.
				throw new StoredProcedureArgumentException( "CreatePacketType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// The UpdatePacketType method updates a packet type.
		/// </summary>
		/// 
		/// <param name="packetTypeID">The packet type to be updated.</param>
		/// <param name="packetTypeName">The packet type name.</param>
		/// <param name="packetTypeDescription">The packet type description.</param>
		/// <param name="active">Indicates if the packet type is active or not (inactive).</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int UpdatePacketType( int packetTypeID, String packetTypeName, String packetTypeDescription, bool active )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_PacketTypes, _myType, 
					String.Format( "Updating Database Packet Type: {0}", packetTypeID ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "packetTypeName", packetTypeName, 100 );
			DataAccessHelper.ValidateParameterSize( "packetTypeDescription", packetTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pPacketTypeID = daHelper.GetInputParameter( "@pPacketTypeID", DbType.Int32, packetTypeID );
			IDataParameter pPacketTypeName = daHelper.GetInputParameter( "@pPacketTypeName", DbType.String, packetTypeName );
			IDataParameter pPacketTypeDescription = daHelper.GetInputParameter( "@pPacketTypeDescription", DbType.String, packetTypeDescription );
			IDataParameter pActive = daHelper.GetInputParameter( "@pActive", DbType.Boolean, active );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "UpdatePacketType" ), returnValue, pPacketTypeID, pPacketTypeName, pPacketTypeDescription, pActive );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "UpdatePacketType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// The DeletePacketType method deletes a packet type.
		/// </summary>
		/// 
		/// <param name="packetTypeID">The packet type to be deleted.</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int DeletePacketType( int packetTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_PacketTypes, _myType, 
					String.Format( "Deleting Database Packet Type: {0}", packetTypeID ) );
			}

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pPacketTypeID = daHelper.GetInputParameter( "@pPacketTypeID", DbType.Int32, packetTypeID );
			
			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "DeletePacketType" ), returnValue, pPacketTypeID );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "DeletePacketType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// Reads a PacketType based upon its unique ID
		/// </summary>
		/// <param name="packetTypeID">int with the ID of the packetType to get</param>
		/// <returns>DataSet that contains a PacketTypes and PacketType table</returns>
		public static DataSet ReadPacketTypeByID( int packetTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_PacketTypes, _myType, 
					String.Format( "Reading Database Packet Type: {0}", packetTypeID ) );
			}

			// setup local variables
			int recordCount = 0;

			// create the parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pPacketTypeID = daHelper.GetInputParameter( "@pPacketTypeID", DbType.Int32, packetTypeID );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadPacketTypeByID" ), ref recordCount, returnValue, pPacketTypeID, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "PacketTypes";
			// Fixed names so callers can find the table as "PacketType" in the "PacketTypes"
			// dataset.
			dataSet.Tables[ 0 ].TableName = "PacketType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads a PacketType based upon its unique name
		/// </summary>
		/// <param name="packetTypeName">String containing the packetType name</param>
		/// <returns>DataSet that contains a PacketTypes and PacketType table</returns>
		public static DataSet ReadPacketTypeByName( String packetTypeName )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_PacketTypes, _myType, 
					String.Format( "Reading Database Packet Type: {0}", packetTypeName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "packetTypeName", packetTypeName, 100 );

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pPacketTypeName = daHelper.GetInputParameter( "@pPacketTypeName", DbType.String, packetTypeName );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadPacketTypeByName" ), ref recordCount, returnValue, pPacketTypeName, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "PacketTypes";
			dataSet.Tables[ 0 ].TableName = "PacketType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads all PacketTypes
		/// </summary>
		/// <returns>DataSet that contains a PacketTypes and PacketType table</returns>
		public static DataSet ReadAllPacketTypes()
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_PacketTypes, _myType, 
					String.Format( "Reading All Database Packet Types" ) );
			}

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadAllPacketTypes" ), ref recordCount, returnValue, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "PacketTypes";
			dataSet.Tables[ 0 ].TableName = "PacketType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// The CreateResourceType method creates a new resource type.
		/// </summary>
		/// 
		/// <param name="resourceTypeName">The resource type name.</param>
		/// <param name="resourceTypeDescription">The resource type description.</param>
		/// <param name="active">Indicates if the resource type is active or not (inactive).</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int CreateResourceType( String resourceTypeName, String resourceTypeDescription, bool active )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ResourceTypes, _myType, 
					String.Format( "Creating new Database Resource Type: {0}", resourceTypeName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "resourceTypeName", resourceTypeName, 100 );
			DataAccessHelper.ValidateParameterSize( "resourceTypeDescription", resourceTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pResourceTypeName = daHelper.GetInputParameter( "@pResourceTypeName", DbType.String, resourceTypeName );
			IDataParameter pResourceTypeDescription = daHelper.GetInputParameter( "@pResourceTypeDescription", DbType.String, resourceTypeDescription );
			IDataParameter pActive = daHelper.GetInputParameter( "@pActive", DbType.Boolean, active );
			// The generated ID is output only and is not returned.
			IDataParameter pResourceTypeID = daHelper.GetOutputParameter( "@pResourceTypeID", DbType.Int32 );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "CreateResourceType" ), returnValue, pResourceTypeName, pResourceTypeDescription, pActive, pResourceTypeID );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "CreateResourceType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// The UpdateResourceType method updates a resource type.
		/// </summary>
		/// 
		/// <param name="resourceTypeID">The resource type to be updated.</param>
		/// <param name="resourceTypeName">The resource type name.</param>
		/// <param name="resourceTypeDescription">The resource type description.</param>
		/// <param name="active">Indicates if the resource type is active or not (inactive).</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int UpdateResourceType( int resourceTypeID, String resourceTypeName, String resourceTypeDescription, bool active )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ResourceTypes, _myType, 
					String.Format( "Updating Database Resource Type: {0}", resourceTypeID ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "resourceTypeName", resourceTypeName, 100 );
			DataAccessHelper.ValidateParameterSize( "resourceTypeDescription", resourceTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pResourceTypeID = daHelper.GetInputParameter( "@pResourceTypeID", DbType.Int32, resourceTypeID );
			IDataParameter pResourceTypeName = daHelper.GetInputParameter( "@pResourceTypeName", DbType.String, resourceTypeName );
			IDataParameter pResourceTypeDescription = daHelper.GetInputParameter( "@pResourceTypeDescription", DbType.String, resourceTypeDescription );
			IDataParameter pActive = daHelper.GetInputParameter( "@pActive", DbType.Boolean, active );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "UpdateResourceType" ), returnValue, pResourceTypeID, pResourceTypeName, pResourceTypeDescription, pActive );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "UpdateResourceType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// The DeleteResourceType method deletes a resource type.
		/// </summary>
		/// 
		/// <param name="resourceTypeID">The resource type to be deleted.</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int DeleteResourceType( int resourceTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ResourceTypes, _myType, 
					String.Format( "Deleting Database Resource Type: {0}", resourceTypeID ) );
			}

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pResourceTypeID = daHelper.GetInputParameter( "@pResourceTypeID", DbType.Int32, resourceTypeID );
			
			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteResourceType" ), returnValue, pResourceTypeID );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "DeleteResourceType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// Reads a ResourceType based upon its unique ID
		/// </summary>
		/// <param name="resourceTypeID">int with the ID of the resourceType to get</param>
		/// <returns>DataSet that contains a ResourceTypes and ResourceType table</returns>
		public static DataSet ReadResourceTypeByID( int resourceTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ResourceTypes, _myType, 
					String.Format( "Reading Database Resource Type: {0}", resourceTypeID ) );
			}

			// setup local variables
			int recordCount = 0;

			// create the parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pResourceTypeID = daHelper.GetInputParameter( "@pResourceTypeID", DbType.Int32, resourceTypeID );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadResourceTypeByID" ), ref recordCount, returnValue, pResourceTypeID, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "ResourceTypes";
			// Fixed names "ResourceTypes"/"ResourceType" for callers.
			dataSet.Tables[ 0 ].TableName = "ResourceType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads a ResourceType based upon its unique name
		/// </summary>
		/// <param name="resourceTypeName">String containing the resourceType name</param>
		/// <returns>DataSet that contains a ResourceTypes and ResourceType table</returns>
		public static DataSet ReadResourceTypeByName( String resourceTypeName )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ResourceTypes, _myType, 
					String.Format( "Reading Database Resource Type: {0}", resourceTypeName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "resourceTypeName", resourceTypeName, 100 );

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pResourceTypeName = daHelper.GetInputParameter( "@pResourceTypeName", DbType.String, resourceTypeName );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadResourceTypeByName" ), ref recordCount, returnValue, pResourceTypeName, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "ResourceTypes";
			dataSet.Tables[ 0 ].TableName = "ResourceType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads all ResourceTypes
		/// </summary>
		/// <returns>DataSet that contains a ResourceTypes and ResourceType table</returns>
		public static DataSet ReadAllResourceTypes()
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ResourceTypes, _myType, 
					String.Format( "Reading All Database Resource Types" ) );
			}

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadAllResourceTypes" ), ref recordCount, returnValue, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "ResourceTypes";
			dataSet.Tables[ 0 ].TableName = "ResourceType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// The CreateStorageType method creates a new storage type.
		/// </summary>
		/// 
		/// <param name="storageTypeName">The storage type name.</param>
		/// <param name="storageTypeDescription">The storage type description.</param>
		/// <param name="active">Indicates if the storage type is active or not (inactive).</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int CreateStorageType( String storageTypeName, String storageTypeDescription, bool active )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_StorageTypes, _myType, 
					String.Format( "Creating new Database Storage Type: {0}", storageTypeName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "storageTypeName", storageTypeName, 100 );
			DataAccessHelper.ValidateParameterSize( "storageTypeDescription", storageTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pStorageTypeName = daHelper.GetInputParameter( "@pStorageTypeName", DbType.String, storageTypeName );
			IDataParameter pStorageTypeDescription = daHelper.GetInputParameter( "@pStorageTypeDescription", DbType.String, storageTypeDescription );
			IDataParameter pActive = daHelper.GetInputParameter( "@pActive", DbType.Boolean, active );
			// The generated ID is output only and is not returned.
			IDataParameter pStorageTypeID = daHelper.GetOutputParameter( "@pStorageTypeID", DbType.Int32 );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "CreateStorageType" ), returnValue, pStorageTypeName, pStorageTypeDescription, pActive, pStorageTypeID );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "CreateStorageType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// The UpdateStorageType method updates a storage type.
		/// </summary>
		/// 
		/// <param name="storageTypeID">The storage type to be updated.</param>
		/// <param name="storageTypeName">The storage type name.</param>
		/// <param name="storageTypeDescription">The storage type description.</param>
		/// <param name="active">Indicates if the storage type is active or not (inactive).</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int UpdateStorageType( int storageTypeID, String storageTypeName, String storageTypeDescription, bool active )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_StorageTypes, _myType, 
					String.Format( "Updating Database Storage Type: {0}", storageTypeID ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "storageTypeName", storageTypeName, 100 );
			DataAccessHelper.ValidateParameterSize( "storageTypeDescription", storageTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pStorageTypeID = daHelper.GetInputParameter( "@pStorageTypeID", DbType.Int32, storageTypeID );
			IDataParameter pStorageTypeName = daHelper.GetInputParameter( "@pStorageTypeName", DbType.String, storageTypeName );
			IDataParameter pStorageTypeDescription = daHelper.GetInputParameter( "@pStorageTypeDescription", DbType.String, storageTypeDescription );
			IDataParameter pActive = daHelper.GetInputParameter( "@pActive", DbType.Boolean, active );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "UpdateStorageType" ), returnValue, pStorageTypeID, pStorageTypeName, pStorageTypeDescription, pActive );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "UpdateStorageType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// The DeleteStorageType method deletes a storage type.
		/// </summary>
		/// 
		/// <param name="storageTypeID">The storage type to be deleted.</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int DeleteStorageType( int storageTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_StorageTypes, _myType, 
					String.Format( "Deleting Database Storage Type: {0}", storageTypeID ) );
			}

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pStorageTypeID = daHelper.GetInputParameter( "@pStorageTypeID", DbType.Int32, storageTypeID );
			
			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteStorageType" ), returnValue, pStorageTypeID );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "DeleteStorageType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// Reads a StorageType based upon its unique ID
		/// </summary>
		/// <param name="storageTypeID">int with the ID of the storageType to get</param>
		/// <returns>DataSet that contains a StorageTypes and StorageType table</returns>
		public static DataSet ReadStorageTypeByID( int storageTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_StorageTypes, _myType, 
					String.Format( "Reading Database Storage Type: {0}", storageTypeID ) );
			}

			// setup local variables
			int recordCount = 0;

			// create the parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pStorageTypeID = daHelper.GetInputParameter( "@pStorageTypeID", DbType.Int32, storageTypeID );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadStorageTypeByID" ), ref recordCount, returnValue, pStorageTypeID, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "StorageTypes";
			// Fixed names "StorageTypes"/"StorageType" for callers.
			dataSet.Tables[ 0 ].TableName = "StorageType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads a StorageType based upon its unique name
		/// </summary>
		/// <param name="storageTypeName">String containing the storageType name</param>
		/// <returns>DataSet that contains a StorageTypes and StorageType table</returns>
		public static DataSet ReadStorageTypeByName( String storageTypeName )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_StorageTypes, _myType, 
					String.Format( "Reading Database Storage Type: {0}", storageTypeName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "storageTypeName", storageTypeName, 100 );

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pStorageTypeName = daHelper.GetInputParameter( "@pStorageTypeName", DbType.String, storageTypeName );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadStorageTypeByName" ), ref recordCount, returnValue, pStorageTypeName, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "StorageTypes";
			dataSet.Tables[ 0 ].TableName = "StorageType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads all StorageTypes
		/// </summary>
		/// <returns>DataSet that contains a StorageTypes and StorageType table</returns>
		public static DataSet ReadAllStorageTypes()
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_StorageTypes, _myType, 
					String.Format( "Reading All Database Storage Types" ) );
			}

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadAllStorageTypes" ), ref recordCount, returnValue, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "StorageTypes";
			dataSet.Tables[ 0 ].TableName = "StorageType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// The CreateManagedGroupMemberType method creates a new managed group member type.
		/// </summary>
		/// 
		/// <param name="managedGroupMemberTypeName">The managed group member type name.</param>
		/// <param name="managedGroupMemberTypeDescription">The managed group member type description.</param>
		/// <param name="active">Indicates if the managed group member type is active or not (inactive).</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int CreateManagedGroupMemberType( String managedGroupMemberTypeName, String managedGroupMemberTypeDescription, bool active )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ManagedGroupMemberTypes, _myType, 
					String.Format( "Creating new Database Managed Group Member Type: {0}", managedGroupMemberTypeName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "managedGroupMemberTypeName", managedGroupMemberTypeName, 100 );
			DataAccessHelper.ValidateParameterSize( "managedGroupMemberTypeDescription", managedGroupMemberTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pManagedGroupMemberTypeName = daHelper.GetInputParameter( "@pManagedGroupMemberTypeName", DbType.String, managedGroupMemberTypeName );
			// Oracle is given the shorter parameter name "@pManagedGroupMemberTypeDesc", and every
			// other vendor gets the full name. Each name must match what that vendor's procedure
			// declares, so renaming either one breaks binding for that vendor only.
			IDataParameter pManagedGroupMemberTypeDescription = daHelper.GetInputParameter( daHelperType == DataSourcesEnum.Oracle ? "@pManagedGroupMemberTypeDesc" : "@pManagedGroupMemberTypeDescription", DbType.String, managedGroupMemberTypeDescription );
			IDataParameter pActive = daHelper.GetInputParameter( "@pActive", DbType.Boolean, active );
			// The generated ID is output only and is not returned.
			IDataParameter pManagedGroupMemberTypeID = daHelper.GetOutputParameter( "@pManagedGroupMemberTypeID", DbType.Int32 );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "CreateManagedGroupMemberType" ), returnValue, pManagedGroupMemberTypeName, pManagedGroupMemberTypeDescription, pActive, pManagedGroupMemberTypeID );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "CreateManagedGroupMemberType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// The UpdateManagedGroupMemberType method updates a managed group member type.
		/// </summary>
		/// 
		/// <param name="managedGroupMemberTypeID">The managed group member type to be updated.</param>
		/// <param name="managedGroupMemberTypeName">The managed group member type name.</param>
		/// <param name="managedGroupMemberTypeDescription">The managed group member type description.</param>
		/// <param name="active">Indicates if the managed group member type is active or not (inactive).</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int UpdateManagedGroupMemberType( int managedGroupMemberTypeID, String managedGroupMemberTypeName, String managedGroupMemberTypeDescription, bool active )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ManagedGroupMemberTypes, _myType, 
					String.Format( "Updating Database Managed Group Member Type: {0}", managedGroupMemberTypeID ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "managedGroupMemberTypeName", managedGroupMemberTypeName, 100 );
			DataAccessHelper.ValidateParameterSize( "managedGroupMemberTypeDescription", managedGroupMemberTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pManagedGroupMemberTypeID = daHelper.GetInputParameter( "@pManagedGroupMemberTypeID", DbType.Int32, managedGroupMemberTypeID );
			IDataParameter pManagedGroupMemberTypeName = daHelper.GetInputParameter( "@pManagedGroupMemberTypeName", DbType.String, managedGroupMemberTypeName );
			// Same vendor split as in CreateManagedGroupMemberType. Keep the Oracle name and the
			// other name in step with their procedures separately.
			IDataParameter pManagedGroupMemberTypeDescription = daHelper.GetInputParameter( daHelperType == DataSourcesEnum.Oracle ? "@pManagedGroupMemberTypeDesc" : "@pManagedGroupMemberTypeDescription", DbType.String, managedGroupMemberTypeDescription );
			IDataParameter pActive = daHelper.GetInputParameter( "@pActive", DbType.Boolean, active );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "UpdateManagedGroupMemberType" ), returnValue, pManagedGroupMemberTypeID, pManagedGroupMemberTypeName, pManagedGroupMemberTypeDescription, pActive );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "UpdateManagedGroupMemberType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// The DeleteManagedGroupMemberType method deletes a managed group member type.
		/// </summary>
		/// 
		/// <param name="managedGroupMemberTypeID">The managed group member type to be deleted.</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int DeleteManagedGroupMemberType( int managedGroupMemberTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ManagedGroupMemberTypes, _myType, 
					String.Format( "Deleting Database Managed Group Member Type: {0}", managedGroupMemberTypeID ) );
			}

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pManagedGroupMemberTypeID = daHelper.GetInputParameter( "@pManagedGroupMemberTypeID", DbType.Int32, managedGroupMemberTypeID );
			
			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteManagedGroupMemberType" ), returnValue, pManagedGroupMemberTypeID );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "DeleteManagedGroupMemberType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// Reads a ManagedGroupMemberType based upon its unique ID
		/// </summary>
		/// <param name="managedGroupMemberTypeID">int with the ID of the managedGroupMemberType to get</param>
		/// <returns>DataSet that contains a ManagedGroupMemberTypes and ManagedGroupMemberType table</returns>
		public static DataSet ReadManagedGroupMemberTypeByID( int managedGroupMemberTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ManagedGroupMemberTypes, _myType, 
					String.Format( "Reading Database Managed Group Member Type: {0}", managedGroupMemberTypeID ) );
			}

			// setup local variables
			int recordCount = 0;

			// create the parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pManagedGroupMemberTypeID = daHelper.GetInputParameter( "@pManagedGroupMemberTypeID", DbType.Int32, managedGroupMemberTypeID );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadManagedGroupMemberTypeByID" ), ref recordCount, returnValue, pManagedGroupMemberTypeID, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "ManagedGroupMemberTypes";
			// Fixed names "ManagedGroupMemberTypes"/"ManagedGroupMemberType" for callers.
			dataSet.Tables[ 0 ].TableName = "ManagedGroupMemberType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads a ManagedGroupMemberType based upon its unique name
		/// </summary>
		/// <param name="managedGroupMemberTypeName">String containing the managedGroupMemberType name</param>
		/// <returns>DataSet that contains a ManagedGroupMemberTypes and ManagedGroupMemberType table</returns>
		public static DataSet ReadManagedGroupMemberTypeByName( String managedGroupMemberTypeName )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ManagedGroupMemberTypes, _myType, 
					String.Format( "Reading Database Managed Group Member Type: {0}", managedGroupMemberTypeName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "managedGroupMemberTypeName", managedGroupMemberTypeName, 100 );

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pManagedGroupMemberTypeName = daHelper.GetInputParameter( "@pManagedGroupMemberTypeName", DbType.String, managedGroupMemberTypeName );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadManagedGroupMemberTypeByName" ), ref recordCount, returnValue, pManagedGroupMemberTypeName, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "ManagedGroupMemberTypes";
			dataSet.Tables[ 0 ].TableName = "ManagedGroupMemberType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads all ManagedGroupMemberTypes
		/// </summary>
		/// <returns>DataSet that contains a ManagedGroupMemberTypes and ManagedGroupMemberType table</returns>
		public static DataSet ReadAllManagedGroupMemberTypes()
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ManagedGroupMemberTypes, _myType, 
					String.Format( "Reading All Database Managed Group Member Types" ) );
			}

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadAllManagedGroupMemberTypes" ), ref recordCount, returnValue, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "ManagedGroupMemberTypes";
			dataSet.Tables[ 0 ].TableName = "ManagedGroupMemberType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// The CreateManagedGroupOwnerType method creates a new managed group owner type.
		/// </summary>
		/// 
		/// <param name="managedGroupOwnerTypeName">The managed group owner type name.</param>
		/// <param name="managedGroupOwnerTypeDescription">The managed group owner type description.</param>
		/// <param name="active">Indicates if the managed group owner type is active or not (inactive).</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int CreateManagedGroupOwnerType( String managedGroupOwnerTypeName, String managedGroupOwnerTypeDescription, bool active )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ManagedGroupOwnerTypes, _myType, 
					String.Format( "Creating new Database Managed Group Owner Type: {0}", managedGroupOwnerTypeName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "managedGroupOwnerTypeName", managedGroupOwnerTypeName, 100 );
			DataAccessHelper.ValidateParameterSize( "managedGroupOwnerTypeDescription", managedGroupOwnerTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pManagedGroupOwnerTypeName = daHelper.GetInputParameter( "@pManagedGroupOwnerTypeName", DbType.String, managedGroupOwnerTypeName );
			// Oracle binds the description under the shorter name "@pManagedGroupOwnerTypeDesc";
			// all other vendors use the full name. Both must match the procedure declarations.
			IDataParameter pManagedGroupOwnerTypeDescription = daHelper.GetInputParameter( daHelperType == DataSourcesEnum.Oracle ? "@pManagedGroupOwnerTypeDesc" : "@pManagedGroupOwnerTypeDescription", DbType.String, managedGroupOwnerTypeDescription );
			IDataParameter pActive = daHelper.GetInputParameter( "@pActive", DbType.Boolean, active );
			// The generated ID is output only and is not returned.
			IDataParameter pManagedGroupOwnerTypeID = daHelper.GetOutputParameter( "@pManagedGroupOwnerTypeID", DbType.Int32 );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "CreateManagedGroupOwnerType" ), returnValue, pManagedGroupOwnerTypeName, pManagedGroupOwnerTypeDescription, pActive, pManagedGroupOwnerTypeID );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "CreateManagedGroupOwnerType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// The UpdateManagedGroupOwnerType method updates a managed group owner type.
		/// </summary>
		/// 
		/// <param name="managedGroupOwnerTypeID">The managed group owner type to be updated.</param>
		/// <param name="managedGroupOwnerTypeName">The managed group owner type name.</param>
		/// <param name="managedGroupOwnerTypeDescription">The managed group owner type description.</param>
		/// <param name="active">Indicates if the managed group owner type is active or not (inactive).</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int UpdateManagedGroupOwnerType( int managedGroupOwnerTypeID, String managedGroupOwnerTypeName, String managedGroupOwnerTypeDescription, bool active )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ManagedGroupOwnerTypes, _myType, 
					String.Format( "Updating Database Managed Group Owner Type: {0}", managedGroupOwnerTypeID ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "managedGroupOwnerTypeName", managedGroupOwnerTypeName, 100 );
			DataAccessHelper.ValidateParameterSize( "managedGroupOwnerTypeDescription", managedGroupOwnerTypeDescription, 1000 );

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pManagedGroupOwnerTypeID = daHelper.GetInputParameter( "@pManagedGroupOwnerTypeID", DbType.Int32, managedGroupOwnerTypeID );
			IDataParameter pManagedGroupOwnerTypeName = daHelper.GetInputParameter( "@pManagedGroupOwnerTypeName", DbType.String, managedGroupOwnerTypeName );
			// Same vendor-dependent parameter name as in CreateManagedGroupOwnerType.
			IDataParameter pManagedGroupOwnerTypeDescription = daHelper.GetInputParameter( daHelperType == DataSourcesEnum.Oracle ? "@pManagedGroupOwnerTypeDesc" : "@pManagedGroupOwnerTypeDescription", DbType.String, managedGroupOwnerTypeDescription );
			IDataParameter pActive = daHelper.GetInputParameter( "@pActive", DbType.Boolean, active );

			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "UpdateManagedGroupOwnerType" ), returnValue, pManagedGroupOwnerTypeID, pManagedGroupOwnerTypeName, pManagedGroupOwnerTypeDescription, pActive );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "UpdateManagedGroupOwnerType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// The DeleteManagedGroupOwnerType method deletes a managed group owner type.
		/// </summary>
		/// 
		/// <param name="managedGroupOwnerTypeID">The managed group owner type to be deleted.</param>
		/// 
		/// <returns>The number of records affected (should be 1).</returns>
		public static int DeleteManagedGroupOwnerType( int managedGroupOwnerTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ManagedGroupOwnerTypes, _myType, 
					String.Format( "Deleting Database Managed Group Owner Type: {0}", managedGroupOwnerTypeID ) );
			}

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pManagedGroupOwnerTypeID = daHelper.GetInputParameter( "@pManagedGroupOwnerTypeID", DbType.Int32, managedGroupOwnerTypeID );
			
			// execute the method
			int result = daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteManagedGroupOwnerType" ), returnValue, pManagedGroupOwnerTypeID );
			
			// validate result
			if ( result == 0 )
			{
				throw new StoredProcedureArgumentException( "DeleteManagedGroupOwnerType" );
			}

			// return it
			return result;
		}

		/// <summary>
		/// Reads a ManagedGroupOwnerType based upon its unique ID
		/// </summary>
		/// <param name="managedGroupOwnerTypeID">int with the ID of the managedGroupOwnerType to get</param>
		/// <returns>DataSet that contains a ManagedGroupOwnerTypes and ManagedGroupOwnerType table</returns>
		public static DataSet ReadManagedGroupOwnerTypeByID( int managedGroupOwnerTypeID )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ManagedGroupOwnerTypes, _myType, 
					String.Format( "Reading Database Managed Group Owner Type: {0}", managedGroupOwnerTypeID ) );
			}

			// setup local variables
			int recordCount = 0;

			// create the parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pManagedGroupOwnerTypeID = daHelper.GetInputParameter( "@pManagedGroupOwnerTypeID", DbType.Int32, managedGroupOwnerTypeID );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadManagedGroupOwnerTypeByID" ), ref recordCount, returnValue, pManagedGroupOwnerTypeID, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "ManagedGroupOwnerTypes";
			// Fixed names "ManagedGroupOwnerTypes"/"ManagedGroupOwnerType" for callers.
			dataSet.Tables[ 0 ].TableName = "ManagedGroupOwnerType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads a ManagedGroupOwnerType based upon its unique name
		/// </summary>
		/// <param name="managedGroupOwnerTypeName">String containing the managedGroupOwnerType name</param>
		/// <returns>DataSet that contains a ManagedGroupOwnerTypes and ManagedGroupOwnerType table</returns>
		public static DataSet ReadManagedGroupOwnerTypeByName( String managedGroupOwnerTypeName )
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ManagedGroupOwnerTypes, _myType, 
					String.Format( "Reading Database Managed Group Owner Type: {0}", managedGroupOwnerTypeName ) );
			}

			// first things first: validate parameters
			DataAccessHelper.ValidateParameterSize( "managedGroupOwnerTypeName", managedGroupOwnerTypeName, 100 );

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pManagedGroupOwnerTypeName = daHelper.GetInputParameter( "@pManagedGroupOwnerTypeName", DbType.String, managedGroupOwnerTypeName );
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadManagedGroupOwnerTypeByName" ), ref recordCount, returnValue, pManagedGroupOwnerTypeName, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "ManagedGroupOwnerTypes";
			dataSet.Tables[ 0 ].TableName = "ManagedGroupOwnerType";

			// return it
			return dataSet;
		}

		/// <summary>
		/// Reads all ManagedGroupOwnerTypes
		/// </summary>
		/// <returns>DataSet that contains a ManagedGroupOwnerTypes and ManagedGroupOwnerType table</returns>
		public static DataSet ReadAllManagedGroupOwnerTypes()
		{
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose( TRACE_CATEGORY_ManagedGroupOwnerTypes, _myType, 
					String.Format( "Reading All Database Managed Group Owner Types" ) );
			}

			// setup local variables
			int recordCount = 0;

			// create parameters
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset( "@pDatasetCursor" );

			// execute the method
			DataSet dataSet = daHelper.ExecuteDataset( GetStoredProcName( "ReadAllManagedGroupOwnerTypes" ), ref recordCount, returnValue, pDatasetCursor );

			// setup the dataset
			dataSet.DataSetName = "ManagedGroupOwnerTypes";
			dataSet.Tables[ 0 ].TableName = "ManagedGroupOwnerType";

			// return it
			return dataSet;
		}

		#region Class Private Methods
		/// <summary>
		/// This method determines the stored procedure name to call for each method call
		/// based upon the selected data source.
		/// </summary>
		/// <param name="methodName">The name of this object's method (case sensitive).</param>
		/// <returns>The stored procedure name to call.</returns>
		private static string GetStoredProcName( string methodName )
		{
			// get the data source type
			DataAccessLibraryBase.DataSourcesEnum dataSource = DataAccessLibraryBase.daHelperType;

			// set a prefix, if necessary, for the sp name (because multiple datasources may exist
			// in a single database)
			string storedProcPrefix = string.Empty;

			// Only MSSQLServer names get the "dbo." schema prefix. PostgreSQL and MySQL get an
			// empty prefix, and the Oracle branch below ignores the prefix entirely.
			switch ( dataSource )
			{
				case DataAccessLibraryBase.DataSourcesEnum.MSSQLServer:
					{
						storedProcPrefix = "dbo.";

						break;
					}
				default:
					{
						storedProcPrefix = string.Empty;
						break;
					}
			}

			// PostgreSQL, MySQL and MSSQLServer share one table of procedure names, differing only
			// by the prefix. Oracle uses package-qualified names. Any other data source throws
			// InvalidDataSourceException before a name is produced, so adding a vendor means
			// adding a case here.
			switch ( dataSource )
			{
				case DataAccessLibraryBase.DataSourcesEnum.MSSQLServer:
				case DataAccessLibraryBase.DataSourcesEnum.PostgreSQL:
				case DataAccessLibraryBase.DataSourcesEnum.MySQL:
				{
					// Keys are matched case-sensitively against the literal passed by each public
					// method. A method renamed without its key changing here stops resolving to
					// its procedure.
					switch ( methodName )
			{
				// RoleType stored proc names
				case "CreateRoleType":
					return storedProcPrefix + "PRC_InsertRoleType";
				case "UpdateRoleType":
					return storedProcPrefix + "PRC_UpdateRoleType";
				case "DeleteRoleType":
					return storedProcPrefix + "PRC_DeleteRoleType";
				case "ReadRoleTypeByID":
					return storedProcPrefix + "PRC_ReadRoleTypeByID";
				case "ReadRoleTypeByName":
					return storedProcPrefix + "PRC_ReadRoleTypeByName";
				case "ReadRoleTypesByDomain":
					return storedProcPrefix + "PRC_ReadRoleTypesByDomain";
				case "ReadAllRoleTypes":
					return storedProcPrefix + "PRC_ReadRoleTypes";

				// RoleTypeDescription stored proc names
				case "CreateRoleTypeDescription":
					return storedProcPrefix + "PRC_InsertRoleTypeDescription";
				case "UpdateRoleTypeDescription":
					return storedProcPrefix + "PRC_UpdateRoleTypeDescription";
				// The "2" keys belong to the overloads that address a description by role type and
				// language instead of by description ID. They map to separate procedures.
				case "UpdateRoleTypeDescription2":
					return storedProcPrefix + "PRC_UpdateRoleTypeDescriptionByRoleTypeLanguage";
				case "DeleteRoleTypeDescription":
					return storedProcPrefix + "PRC_DeleteRoleTypeDescription";
				// The delete overload that takes role type and language resolves through this key,
				// not through "DeleteRoleTypeDescription".
				case "DeleteRoleTypeDescription2":
					return storedProcPrefix + "PRC_DeleteRoleTypeDescriptionByRoleTypeLanguage";
				case "ReadRoleTypeDescriptionByID":
					return storedProcPrefix + "PRC_ReadRoleTypeDescriptionByID";
				case "ReadRoleTypeDescriptionByRoleTypeLanguage":
					return storedProcPrefix + "PRC_ReadRoleTypeDescriptionByRoleTypeLanguage";
				case "ReadRoleTypeDescriptionsByRoleType":
					return storedProcPrefix + "PRC_ReadRoleTypeDescriptionsByRoleType";
				case "ReadRoleTypeDescriptionsByLanguage":
					return storedProcPrefix + "PRC_ReadRoleTypeDescriptionsByLanguage";
				case "ReadAllRoleTypeDescriptions":
					return storedProcPrefix + "PRC_ReadRoleTypeDescriptions";

				// PacketType stored proc names
				case "CreatePacketType":
					return storedProcPrefix + "PRC_InsertPacketType";
				case "UpdatePacketType":
					return storedProcPrefix + "PRC_UpdatePacketType";
				case "DeletePacketType":
					return storedProcPrefix + "PRC_DeletePacketType";
				case "ReadPacketTypeByID":
					return storedProcPrefix + "PRC_ReadPacketTypeByID";
				case "ReadPacketTypeByName":
					return storedProcPrefix + "PRC_ReadPacketTypeByName";
				case "ReadAllPacketTypes":
					return storedProcPrefix + "PRC_ReadPacketTypes";

				// ResourceType stored proc names
				case "CreateResourceType":
					return storedProcPrefix + "PRC_InsertResourceType";
				case "UpdateResourceType":
					return storedProcPrefix + "PRC_UpdateResourceType";
				case "DeleteResourceType":
					return storedProcPrefix + "PRC_DeleteResourceType";
				case "ReadResourceTypeByID":
					return storedProcPrefix + "PRC_ReadResourceTypeByID";
				case "ReadResourceTypeByName":
					return storedProcPrefix + "PRC_ReadResourceTypeByName";
				case "ReadAllResourceTypes":
					return storedProcPrefix + "PRC_ReadResourceTypes";

				// StorageType stored proc names
				case "CreateStorageType":
					return storedProcPrefix + "PRC_InsertStorageType";
				case "UpdateStorageType":
					return storedProcPrefix + "PRC_UpdateStorageType";
				case "DeleteStorageType":
					return storedProcPrefix + "PRC_DeleteStorageType";
				case "ReadStorageTypeByID":
					return storedProcPrefix + "PRC_ReadStorageTypeByID";
				case "ReadStorageTypeByName":
					return storedProcPrefix + "PRC_ReadStorageTypeByName";
				case "ReadAllStorageTypes":
					return storedProcPrefix + "PRC_ReadStorageTypes";

				// ManagedGroupMemberType stored proc names
				case "CreateManagedGroupMemberType":
					return storedProcPrefix + "PRC_InsertManagedGroupMemberType";
				case "UpdateManagedGroupMemberType":
					return storedProcPrefix + "PRC_UpdateManagedGroupMemberType";
				case "DeleteManagedGroupMemberType":
					return storedProcPrefix + "PRC_DeleteManagedGroupMemberType";
				case "ReadManagedGroupMemberTypeByID":
					return storedProcPrefix + "PRC_ReadManagedGroupMemberTypeByID";
				case "ReadManagedGroupMemberTypeByName":
					return storedProcPrefix + "PRC_ReadManagedGroupMemberTypeByName";
				case "ReadAllManagedGroupMemberTypes":
					return storedProcPrefix + "PRC_ReadManagedGroupMemberTypes";

				// ManagedGroupOwnerType stored proc names
				case "CreateManagedGroupOwnerType":
					return storedProcPrefix + "PRC_InsertManagedGroupOwnerType";
				case "UpdateManagedGroupOwnerType":
					return storedProcPrefix + "PRC_UpdateManagedGroupOwnerType";
				case "DeleteManagedGroupOwnerType":
					return storedProcPrefix + "PRC_DeleteManagedGroupOwnerType";
				case "ReadManagedGroupOwnerTypeByID":
					return storedProcPrefix + "PRC_ReadManagedGroupOwnerTypeByID";
				case "ReadManagedGroupOwnerTypeByName":
					return storedProcPrefix + "PRC_ReadManagedGroupOwnerTypeByName";
				case "ReadAllManagedGroupOwnerTypes":
					return storedProcPrefix + "PRC_ReadManagedGroupOwnerTypes";

				// A key not listed here yields an empty procedure name rather than an exception.
				default:
					return string.Empty;
			}

				}
				// Oracle procedures live in packages, so the package name is part of every
				// returned name. Their procedure names are abbreviated forms (Ins, Upd, Del, Desc,
				// Lang), so they cannot be derived from the other vendors' names.
				case DataAccessLibraryBase.DataSourcesEnum.Oracle:
				{
					switch ( methodName )
					{
						// RoleType stored proc names
						case "CreateRoleType":
							// Oracle names carry no schema prefix; storedProcPrefix is not applied
							// in this branch.
							return "PKG_ROLE_TYPE_PROCS.PRC_InsRoleType";
						case "UpdateRoleType":
							return "PKG_ROLE_TYPE_PROCS.PRC_UpdRoleType";
						case "DeleteRoleType":
							return "PKG_ROLE_TYPE_PROCS.PRC_DelRoleType";
						case "ReadRoleTypeByID":
							return "PKG_ROLE_TYPE_PROCS.PRC_ReadRoleTypeByID";
						case "ReadRoleTypeByName":
							return "PKG_ROLE_TYPE_PROCS.PRC_ReadRoleTypeByName";
						case "ReadRoleTypesByDomain":
							return "PKG_ROLE_TYPE_PROCS.PRC_ReadRoleTypesByDomain";
						case "ReadAllRoleTypes":
							return "PKG_ROLE_TYPE_PROCS.PRC_ReadRoleTypes";


						// RoleTypeDescription stored proc names
						case "CreateRoleTypeDescription":
							// This package name is spelled as it stands and must match the package
							// in the database exactly.
							return "PKG_ROLE_TYPE_DESCRPTION_PROCS.PRC_InsRoleTypeDesc";
						case "UpdateRoleTypeDescription":
							return "PKG_ROLE_TYPE_DESCRPTION_PROCS.PRC_UpdRoleTypeDesc";
						case "UpdateRoleTypeDescription2":
							// Oracle counterpart of "UpdateRoleTypeDescription2", which addresses
							// the row by role type and language.
							return "PKG_ROLE_TYPE_DESCRPTION_PROCS.PRC_UpdRoleTypeDescByRoleLang";
						case "DeleteRoleTypeDescription":
							return "PKG_ROLE_TYPE_DESCRPTION_PROCS.PRC_DelRoleTypeDesc";
						case "DeleteRoleTypeDescription2":
							// Oracle counterpart of "DeleteRoleTypeDescription2".
							return "PKG_ROLE_TYPE_DESCRPTION_PROCS.PRC_DelRoleTypeDescByRoleLang";
						case "ReadRoleTypeDescriptionByID":
							return "PKG_ROLE_TYPE_DESCRPTION_PROCS.PRC_ReadRoleTypeDescByID";
						case "ReadRoleTypeDescriptionByRoleTypeLanguage":
							return "PKG_ROLE_TYPE_DESCRPTION_PROCS.PRC_ReadRoleTypeDescByRoleLang";
						case "ReadRoleTypeDescriptionsByRoleType":
							return "PKG_ROLE_TYPE_DESCRPTION_PROCS.PRC_ReadRoleTypeDescsByRole";
						case "ReadRoleTypeDescriptionsByLanguage":
							return "PKG_ROLE_TYPE_DESCRPTION_PROCS.PRC_ReadRoleTypeDescsByLang";
						case "ReadAllRoleTypeDescriptions":
							return "PKG_ROLE_TYPE_DESCRPTION_PROCS.PRC_ReadRoleTypeDescs";


						// PacketType stored proc names
						case "CreatePacketType":
							return "PKG_PACKET_TYPE_PROCS.PRC_InsPacketType";
						case "UpdatePacketType":
							return "PKG_PACKET_TYPE_PROCS.PRC_UpdPacketType";
						case "DeletePacketType":
							return "PKG_PACKET_TYPE_PROCS.PRC_DelPacketType";
						case "ReadPacketTypeByID":
							return "PKG_PACKET_TYPE_PROCS.PRC_ReadPacketTypeByID";
						case "ReadPacketTypeByName":
							return "PKG_PACKET_TYPE_PROCS.PRC_ReadPacketTypeByName";
						case "ReadAllPacketTypes":
							return "PKG_PACKET_TYPE_PROCS.PRC_ReadPacketTypes";


						// ResourceType stored proc names
						case "CreateResourceType":
							return "PKG_RESOURCE_TYPE_PROCS.PRC_InsResourceType";
						case "UpdateResourceType":
							return "PKG_RESOURCE_TYPE_PROCS.PRC_UpdResourceType";
						case "DeleteResourceType":
							return "PKG_RESOURCE_TYPE_PROCS.PRC_DelResourceType";
						case "ReadResourceTypeByID":
							return "PKG_RESOURCE_TYPE_PROCS.PRC_ReadResourceTypeByID";
						case "ReadResourceTypeByName":
							return "PKG_RESOURCE_TYPE_PROCS.PRC_ReadResourceTypeByName";
						case "ReadAllResourceTypes":
							return "PKG_RESOURCE_TYPE_PROCS.PRC_ReadResourceTypes";


						// StorageType stored proc names
						case "CreateStorageType":
							return "PKG_STORAGE_TYPE_PROCS.PRC_InsStorageType";
						case "UpdateStorageType":
							return "PKG_STORAGE_TYPE_PROCS.PRC_UpdStorageType";
						case "DeleteStorageType":
							return "PKG_STORAGE_TYPE_PROCS.PRC_DelStorageType";
						case "ReadStorageTypeByID":
							return "PKG_STORAGE_TYPE_PROCS.PRC_ReadStorageTypeByID";
						case "ReadStorageTypeByName":
							return "PKG_STORAGE_TYPE_PROCS.PRC_ReadStorageTypeByName";
						case "ReadAllStorageTypes":
							return "PKG_STORAGE_TYPE_PROCS.PRC_ReadStorageTypes";


						// ManagedGroupMemberType stored proc names
						case "CreateManagedGroupMemberType":
							// Member and owner type packages use the shortened forms
							// "MANAGED_GRP_MEM" and "MANAGED_GRP_OWN". The procedures inside use
							// "ManGroupMem" and "ManGroupOwn".
							return "PKG_MANAGED_GRP_MEM_TYPE_PROCS.PRC_InsManGroupMemType";
						case "UpdateManagedGroupMemberType":
							return "PKG_MANAGED_GRP_MEM_TYPE_PROCS.PRC_UpdManGroupMemType";
						case "DeleteManagedGroupMemberType":
							return "PKG_MANAGED_GRP_MEM_TYPE_PROCS.PRC_DelManGroupMemType";
						case "ReadManagedGroupMemberTypeByID":
							return "PKG_MANAGED_GRP_MEM_TYPE_PROCS.PRC_ReadManGroupMemTypeByID";
						case "ReadManagedGroupMemberTypeByName":
							return "PKG_MANAGED_GRP_MEM_TYPE_PROCS.PRC_ReadManGroupMemTypeByName";
						case "ReadAllManagedGroupMemberTypes":
							return "PKG_MANAGED_GRP_MEM_TYPE_PROCS.PRC_ReadManGroupMemTypes";


						// ManagedGroupOwnerType stored proc names
						case "CreateManagedGroupOwnerType":
							return "PKG_MANAGED_GRP_OWN_TYPE_PROCS.PRC_InsManGroupOwnType";
						case "UpdateManagedGroupOwnerType":
							return "PKG_MANAGED_GRP_OWN_TYPE_PROCS.PRC_UpdManGroupOwnType";
						case "DeleteManagedGroupOwnerType":
							return "PKG_MANAGED_GRP_OWN_TYPE_PROCS.PRC_DelManGroupOwnType";
						case "ReadManagedGroupOwnerTypeByID":
							return "PKG_MANAGED_GRP_OWN_TYPE_PROCS.PRC_ReadManGroupOwnTypeByID";
						case "ReadManagedGroupOwnerTypeByName":
							return "PKG_MANAGED_GRP_OWN_TYPE_PROCS.PRC_ReadManGroupOwnTypeByName";
						case "ReadAllManagedGroupOwnerTypes":
							return "PKG_MANAGED_GRP_OWN_TYPE_PROCS.PRC_ReadManGroupOwnTypes";
						
						// As in the shared branch, an unlisted key yields an empty name instead of
						// throwing.
						default:
							return string.Empty;

					}

				}
				// Reached for any data source other than the four handled above. The exception
				// carries the method name that was being resolved.
				default:
				{
					// throw an error
					throw new InvalidDataSourceException( methodName );
				}
			}
		}
		#endregion
	}
	#endregion
}
