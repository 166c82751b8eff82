using System;
using System.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data
{
	/// <summary>
	/// Data Access Class for accessing/manipulating Occupant Data
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class OccupantsData : MUCDataAccessLibraryBase
	{	
		// Define the MUC Occupants Trace Categories
		#region MUC Occupants Trace Categories
		private const string TRACE_CATEGORY_MUC_Occupants = "MUC_Data_Occupants";		
		#endregion

		/// <summary>
		/// Type handle passed to every trace call so entries are attributed to this class; cached
		/// once rather than evaluated per call.
		/// </summary>
		private static Type _myType = typeof(OccupantsData);
		
		#region Constructor

		// Since this class provides only static methods, make the default constructor private to
		// prevent instances from being created with "new OccupantsData()".
		private OccupantsData() { }
		
		#endregion
		
		#region Methods

		/// <summary>
		/// Create a new Occupant
		/// </summary>
		/// <param name="roomID">The Room ID the Occupant is currently in</param>
		/// <param name="roleTypeID">The Role ID the Occupant currently has</param>
		/// <param name="affiliateID">The Affiliate ID the Occupant currently has</param>
		/// <param name="occupantJID">The JID of the Occupant</param>
		/// <param name="fullJID">The fully qualified JabberID of the Occupant. Format: user@host/resource</param>
		/// <param name="supportsMUC">Whether or not the Occupant supports MultiUserChat</param>
		/// <param name="reasonForRole">The Reason for the Occupants Role</param>
		/// <param name="currentPresenceXML">The current Node Presence XML of the Occupant</param>
		/// <returns>Success (>0) or Failure (= 0) [Key Column from table entry]</returns>
		public static int CreateOccupant(int roomID, int roleTypeID, int affiliateID, string occupantJID, string fullJID,
			bool supportsMUC, string reasonForRole, string currentPresenceXML)
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Creating new Database MUC Occupant: {0}", occupantJID));
			}

			// Validate the data sizes
			DataAccessHelper.ValidateParameterSize("occupantJID",occupantJID,200);
			// Both JID limits are fixed at 200 here, while the reason limit comes from
			// OccupantFields; keep these in step with the column sizes.
			DataAccessHelper.ValidateParameterSize("fullJID",fullJID,200);
			DataAccessHelper.ValidateParameterSize("reasonForRole",reasonForRole,OccupantFields.ReasonForRole_MaxLen);

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();
			IDataParameter inRoomID = daHelper.GetInputParameter("@pRoomID",DbType.Int32,roomID);
			IDataParameter inRoleTypeID = daHelper.GetInputParameter("@pRoleTypeID",DbType.Int32,roleTypeID);
			// An affiliateID of -1 means no affiliation and is sent as a database NULL; any other
			// value, including 0, is stored as given.
			IDataParameter inAffiliateID = daHelper.GetInputParameter("@pAffiliateID",DbType.Int32,affiliateID.Equals(-1) ? DBNull.Value : (object)affiliateID);
			IDataParameter inOccupantJID = daHelper.GetInputParameter("@pOccupantJID",DbType.String,occupantJID);
			IDataParameter inFullJID = daHelper.GetInputParameter("@pFullJID",DbType.String,fullJID);
			IDataParameter inSupportsMUC = daHelper.GetInputParameter("@pSupportsMUC", DbType.Boolean, supportsMUC);
			IDataParameter inReasonForRole = daHelper.GetInputParameter("@pReasonForRole",DbType.String,reasonForRole);
			// Only the presence XML is built with the extra true argument, which sets this
			// parameter apart from the plain strings above it.
			IDataParameter inCurrentPresenceXML = daHelper.GetInputParameter("@pCurrentPresenceXML",DbType.String,currentPresenceXML, true);			
			// The new key comes back through this output parameter, but the method returns the
			// ExecuteNonQuery result, not this value.
			IDataParameter outOccupantID = daHelper.GetOutputParameter("@pOccupantID", DbType.Int32);

			// The parameter order here must match the procedure signature on every database
			// product, since some providers bind by position rather than by name.
			int outVal = daHelper.ExecuteNonQuery( GetStoredProcName( "CreateOccupant" ),
				retVal, inRoomID, inRoleTypeID, inAffiliateID, inOccupantJID, inFullJID, inSupportsMUC, inReasonForRole, inCurrentPresenceXML, outOccupantID
				);
			
			// Check the results - throw exception if a failure
			if (outVal == 0) 
			{
				// A zero result is treated as the procedure rejecting its arguments, so callers
				// never see a 0 return from this method.
				throw new StoredProcedureArgumentException("CreateOccupant");
			}

			return outVal;
		}

		/// <summary>
		/// Update an existing Occupant
		/// </summary>
		/// <param name="occupantID">The Occupant ID</param>
		/// <param name="roomID">The Room ID the Occupant is currently in</param>
		/// <param name="roleTypeID">The Role ID the Occupant currently has</param>
		/// <param name="affiliateID">The Affiliate ID the Occupant currently has</param>
		/// <param name="occupantJID">The JID of the Occupant</param>
		/// <param name="fullJID">The fully qualified JabberID of the Occupant. Format: user@host/resource</param>
		/// <param name="supportsMUC">Whether or not the Occupant supports MultiUserChat</param>
		/// <param name="reasonForRole">The Reason for the Occupants Role</param>
		/// <param name="currentPresenceXML">The current Node Presence XML of the Occupant</param>
		/// <returns>Success (>0) or Failure (= 0) [Key Column from table entry]</returns>
		public static int UpdateOccupant(int occupantID, int roomID, int roleTypeID, int affiliateID, string occupantJID, string fullJID,
			bool supportsMUC, string reasonForRole, string currentPresenceXML)
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Updating Database MUC Occupant: {0}", occupantID));
			}

			// Validate the data sizes
			DataAccessHelper.ValidateParameterSize("occupantJID",occupantJID,200);
			DataAccessHelper.ValidateParameterSize("fullJID",fullJID,200);
			DataAccessHelper.ValidateParameterSize("reasonForRole",reasonForRole,OccupantFields.ReasonForRole_MaxLen);

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();
			IDataParameter inOccupantID = daHelper.GetInputParameter("@pOccupantID",DbType.Int32,occupantID);
			IDataParameter inRoomID = daHelper.GetInputParameter("@pRoomID",DbType.Int32,roomID);
			IDataParameter inRoleTypeID = daHelper.GetInputParameter("@pRoleTypeID",DbType.Int32,roleTypeID);
			// Same rule as on create: -1 becomes NULL so the occupant is left without an
			// affiliation.
			IDataParameter inAffiliateID = daHelper.GetInputParameter("@pAffiliateID",DbType.Int32,affiliateID.Equals(-1) ? DBNull.Value : (object)affiliateID);
			IDataParameter inOccupantJID = daHelper.GetInputParameter("@pOccupantJID",DbType.String,occupantJID);
			IDataParameter inFullJID = daHelper.GetInputParameter("@pFullJID",DbType.String,fullJID);
			IDataParameter inSupportsMUC = daHelper.GetInputParameter("@pSupportsMUC", DbType.Boolean, supportsMUC);
			IDataParameter inReasonForRole = daHelper.GetInputParameter("@pReasonForRole",DbType.String,reasonForRole);
			IDataParameter inCurrentPresenceXML = daHelper.GetInputParameter("@pCurrentPresenceXML",DbType.String,currentPresenceXML, true);			

			// Unlike create, there is no output key; the occupant is identified by the occupantID
			// input alone.
			int outVal = daHelper.ExecuteNonQuery( GetStoredProcName( "UpdateOccupant" ),
				retVal, inOccupantID, inRoomID, inRoleTypeID, inAffiliateID, inOccupantJID, inFullJID, inSupportsMUC, inReasonForRole, inCurrentPresenceXML
				);

			// Check the results - throw exception if a failure
			if (outVal == 0) 
			{
				// Any zero result, including an update that matched no row, is raised as an
				// argument exception.
				throw new StoredProcedureArgumentException("UpdateOccupant");
			}

			return outVal;
		}

		/// <summary>
		/// Update an existing Occupant by Occupant JID
		/// </summary>
		/// <param name="occupantJID">The OccupantJID</param>
		/// <param name="roomID">The Room ID the Occupant is currently in</param>
		/// <param name="roleTypeID">The Role ID the Occupant currently has</param>
		/// <param name="affiliateID">The Affiliate ID the Occupant currently has</param>
		/// <param name="fullJID">The fully qualified JabberID of the Occupant. Format: user@host/resource</param>
		/// <param name="supportsMUC">Whether or not the Occupant supports MultiUserChat</param>
		/// <param name="reasonForRole">The Reason for the Occupants Role</param>
		/// <param name="currentPresenceXML">The current Node Presence XML of the Occupant</param>
		/// <returns>Success (>0) or Failure (= 0) [Key Column from table entry]</returns>
		public static int UpdateOccupantByOccupantJID(string occupantJID, int roomID, int roleTypeID, int affiliateID,string fullJID,
			bool supportsMUC, string reasonForRole, string currentPresenceXML)
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Updating Database MUC Occupant: {0}", occupantJID));
			}

			// Validate the data sizes
			DataAccessHelper.ValidateParameterSize("occupantJID",occupantJID,200);
			DataAccessHelper.ValidateParameterSize("fullJID",fullJID,200);
			DataAccessHelper.ValidateParameterSize("reasonForRole",reasonForRole,OccupantFields.ReasonForRole_MaxLen);

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();
			IDataParameter inOccupantJID = daHelper.GetInputParameter("@pOccupantJID",DbType.String,occupantJID);
			IDataParameter inRoomID = daHelper.GetInputParameter("@pRoomID",DbType.Int32,roomID);
			IDataParameter inRoleTypeID = daHelper.GetInputParameter("@pRoleTypeID",DbType.Int32,roleTypeID);
			// -1 is mapped to NULL here too, so all three write paths treat a missing affiliation
			// the same way.
			IDataParameter inAffiliateID = daHelper.GetInputParameter("@pAffiliateID",DbType.Int32,affiliateID.Equals(-1) ? DBNull.Value : (object)affiliateID);
			IDataParameter inFullJID = daHelper.GetInputParameter("@pFullJID",DbType.String,fullJID);
			IDataParameter inSupportsMUC = daHelper.GetInputParameter("@pSupportsMUC", DbType.Boolean, supportsMUC);
			IDataParameter inReasonForRole = daHelper.GetInputParameter("@pReasonForRole",DbType.String,reasonForRole);
			IDataParameter inCurrentPresenceXML = daHelper.GetInputParameter("@pCurrentPresenceXML",DbType.String,currentPresenceXML, true);			

			// The occupant JID is the lookup key here, so it is passed first and is not itself
			// changed by this call.
			int outVal = daHelper.ExecuteNonQuery( GetStoredProcName( "UpdateOccupantByOccupantJID" ),
				retVal, inOccupantJID, inRoomID, inRoleTypeID, inAffiliateID, inFullJID, inSupportsMUC, inReasonForRole, inCurrentPresenceXML
				);

			// Check the results - throw exception if a failure
			if (outVal == 0) 
			{
				// The exception reports the name "UpdateOccupant", so a failure here cannot be
				// told apart from a failure of the by-ID update from its message alone.
				throw new StoredProcedureArgumentException("UpdateOccupant");
			}

			return outVal;
		}

		/// <summary>
		/// Delete an Occupant by ID
		/// </summary>
		/// <param name="occupantID">The unique Occupant ID</param>
		/// <returns>Success (>0) or Failure (= 0) [Key Column from table entry]</returns>
		public static int DeleteOccupant(int occupantID)
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Deleting Database MUC Occupant: {0}", occupantID));
			}

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();
			IDataParameter inOccupantID = daHelper.GetInputParameter("@pOccupantID",DbType.Int32,occupantID);

			// Zero means the procedure reported nothing deleted, which is raised rather than
			// returned.
			int outVal = daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteOccupant" ),
				retVal, inOccupantID
				);

			// Check the results - throw exception if a failure
			if (outVal == 0) 
			{
				throw new StoredProcedureArgumentException("DeleteOccupant");
			}

			return outVal;
		}

		/// <summary>
		/// Delete an Occupant by Occupant JID
		/// </summary>
		/// <param name="occupantJID">The JID of the Occupant</param>
		/// <returns>Success (>0) or Failure (= 0) [Key Column from table entry]</returns>
		public static int DeleteOccupantByOccupantJID(string occupantJID)
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Deleting Database MUC Occupant: {0}", occupantJID));
			}

			// Validate the data sizes
			DataAccessHelper.ValidateParameterSize("occupantJID",occupantJID,200);

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();
			IDataParameter inOccupantJID = daHelper.GetInputParameter("@pOccupantJID",DbType.String,occupantJID);

			// An empty or unknown JID produces a zero result and therefore an exception, not a
			// silent no-op.
			int outVal = daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteOccupantByOccupantJID" ),
				retVal, inOccupantJID
				);

			// Check the results - throw exception if a failure
			if (outVal == 0) 
			{
				throw new StoredProcedureArgumentException("DeleteOccupantByOccupantJID");
			}

			return outVal;
		}

		/// <summary>
		/// Delete All Occupants
		/// </summary>
		/// <returns>Success (>0) or Failure (= 0)</returns>
		public static int DeleteAllOccupants()
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Deleting All Database MUC Occupants"));
			}

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();

			// No zero check is made here: clearing an already empty table returns 0 without
			// raising an exception.
			return daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteAllOccupants" ),
				retVal
				);
		}

		/// <summary>
		/// Read an Occupant By ID
		/// </summary>
		/// <param name="occupantID">The unique OccupantID</param>
		/// <returns>An IDataReader object containing the Occupant row</returns>
		public static IDataReader ReadOccupantByID(int occupantID)
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Reading Database MUC Occupant by ID: {0}", occupantID));
			}

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();
			IDataParameter inOccupantID = daHelper.GetInputParameter("@pOccupantID",DbType.Int32,occupantID);
			// The dataset cursor output parameter is needed by products that return rows through a
			// reference cursor; the helper decides how it is bound for the current product.
			IDataParameter outDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// The caller owns the returned reader and must close it, or the underlying connection
			// stays in use.
			IDataReader outVal = daHelper.ExecuteReader( GetStoredProcName( "ReadOccupantByID" ),
				retVal, inOccupantID, outDatasetCursor
				);
	
			// Return the IDataReader with results
			return outVal;	
		}

		/// <summary>
		/// Read an Occupant By Occupant JID
		/// </summary>
		/// <param name="occupantJID">The JID of the Occupant</param>
		/// <returns>An IDataReader object containing the Occupant row</returns>
		public static IDataReader ReadOccupantByOccupantJID(string occupantJID)
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Reading Database MUC Occupant by Occupant JID: {0}", occupantJID));
			}

			// Validate the data sizes
			DataAccessHelper.ValidateParameterSize("occupantJID",occupantJID,200);

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();
			IDataParameter inOccupantJID = daHelper.GetInputParameter("@pOccupantJID",DbType.String,occupantJID);
			IDataParameter outDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			IDataReader outVal = daHelper.ExecuteReader( GetStoredProcName( "ReadOccupantByOccupantJID" ),
				retVal, inOccupantJID, outDatasetCursor
				);
	
			// Return the IDataReader with results
			return outVal;	
		}


		/// <summary>
		/// Read an Occupant along with their Current Room Affiliate By Occupant JID
		/// </summary>
		/// <param name="occupantJID">The JID of the Occupant</param>
		/// <returns>An IDataReader object containing the Occupant row</returns>
		public static IDataReader ReadOccupantWithAffiliateByOccupantJID(string occupantJID)
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Reading Database MUC Occupant with Affiliate by Occupant JID: {0}", occupantJID));
			}

			// Validate the data sizes
			DataAccessHelper.ValidateParameterSize("occupantJID",occupantJID,200);

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();
			IDataParameter inOccupantJID = daHelper.GetInputParameter("@pOccupantJID",DbType.String,occupantJID);
			IDataParameter outDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// The result includes the occupant's current room affiliation alongside the occupant
			// row; a JID with no occupant yields an empty reader.
			IDataReader outVal = daHelper.ExecuteReader( GetStoredProcName( "ReadOccupantWithAffiliateByOccupantJID" ),
				retVal, inOccupantJID, outDatasetCursor
				);
	
			// Return the IDataReader with results
			return outVal;	
		}


		/// <summary>
		/// Read Occupants with their Current Room Affiliate By Full JID
		/// </summary>
		/// <param name="fullJID">The full JID of the Occupant</param>
		/// <returns>An IDataReader object containing the Occupant rows</returns>
		public static IDataReader ReadOccupantsWithAffiliateByFullJID(string fullJID)
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Reading Database MUC Occupants with Affiliate by Full JID: {0}", fullJID));
			}

			// Validate the data sizes
			DataAccessHelper.ValidateParameterSize("fullJID",fullJID,200);

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();
			IDataParameter inFullJID = daHelper.GetInputParameter("@pFullJID",DbType.String,fullJID);
			IDataParameter outDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// A full JID can match several rows, for example one per room the same resource has
			// joined.
			IDataReader outVal = daHelper.ExecuteReader( GetStoredProcName( "ReadOccupantsWithAffiliateByFullJID" ),
				retVal, inFullJID, outDatasetCursor
				);
	
			// Return the IDataReader with results
			return outVal;	
		}


		/// <summary>
		/// Read Occupants in a Room by Room JID
		/// </summary>
		/// <param name="roomJID">The JID of the Room</param>
		/// <returns>An IDataReader object containing the Occupant rows</returns>
		public static IDataReader ReadOccupantsByRoomJID(string roomJID)
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Reading Database MUC Occupants for Room JID: {0}", roomJID));
			}

			// Validate the data sizes
			DataAccessHelper.ValidateParameterSize("roomJID",roomJID,200);

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();
			IDataParameter inRoomJID = daHelper.GetInputParameter("@pRoomJID",DbType.String,roomJID);
			IDataParameter outDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			IDataReader outVal = daHelper.ExecuteReader( GetStoredProcName( "ReadOccupantsByRoomJID" ),
				retVal, inRoomJID, outDatasetCursor
				);
	
			// Return the IDataReader with results
			return outVal;	
		}


		/// <summary>
		/// Read Occupants with their Current Room Affiliate By BareJID
		/// </summary>
		/// <param name="bareJID">The Bare JID of the Occupant</param>
		/// <returns>An IDataReader object containing the Occupant rows</returns>
		public static IDataReader ReadOccupantsWithAffiliateByBareJID(string bareJID)
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Reading Database MUC Occupants with Affiliate by Bare JID: {0}", bareJID));
			}

			// Validate the data sizes
			DataAccessHelper.ValidateParameterSize("bareJID",bareJID,200);

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();
			IDataParameter inBareJID = daHelper.GetInputParameter("@pBareJID",DbType.String,bareJID);
			IDataParameter outDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// A bare JID can match every resource of the user across all rooms, so expect multiple
			// rows.
			IDataReader outVal = daHelper.ExecuteReader( GetStoredProcName( "ReadOccupantsWithAffiliateByBareJID" ),
				retVal, inBareJID, outDatasetCursor
				);
	
			// Return the IDataReader with results
			return outVal;	
		}

		/// <summary>
		/// Read All Occupants
		/// </summary>
		/// <returns>An IDataReader object containing the Occupant rows</returns>
		public static IDataReader ReadAllOccupants()
		{
			// Trace arguments
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_MUC_Occupants, _myType,
					string.Format("Reading All Database MUC Occupants"));
			}

			// Call the Database based on the DataSource
			IDataParameter retVal = daHelper.GetReturnValueParameter();
			IDataParameter outDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// The logical name "ReadAllOccupants" maps to a procedure whose name differs from it
			// for SQL Server, PostgreSQL and MySQL; see the lookup below.
			IDataReader outVal = daHelper.ExecuteReader( GetStoredProcName( "ReadAllOccupants" ),
				retVal, outDatasetCursor
				);
	
			// Return the IDataReader with results
			return outVal;	
		}
		
		/// <summary>
		/// Maps a logical method name to the product-specific procedure name. An unknown method
		/// name yields an empty string rather than an exception, while an unsupported product
		/// throws.
		/// </summary>
		private static string GetStoredProcName(string methodName)
		{
			// The product is read on every call, so the mapping follows whatever data source the
			// helper is currently configured for.
			DataSourcesEnum rdbms = daHelperType;
			String schemaPrefix = String.Empty;
			switch (rdbms) 
			{
				case DataSourcesEnum.MSSQLServer:
					// Only SQL Server qualifies the names with the dbo schema; PostgreSQL and
					// MySQL use the bare procedure names.
					schemaPrefix = "dbo.";
					break;
				default:
					schemaPrefix = String.Empty;
					break;
			}
			switch (rdbms) 
			{
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
				case DataSourcesEnum.MySQL:
					// All the above DBs have common storedproc names but
					// differ in the Schema
				{
					// Adding a method requires a case both here and in the Oracle branch, or that
					// product gets an empty procedure name.
					switch(methodName)
						{
							case "CreateOccupant":
								return schemaPrefix + "PRC_MUC_InsertOccupant";
							case "UpdateOccupant":
								return schemaPrefix + "PRC_MUC_UpdateOccupant";
							case "UpdateOccupantByOccupantJID":
								return schemaPrefix + "PRC_MUC_UpdateOccupantByOccupantJID";
							case "DeleteOccupant":
								return schemaPrefix + "PRC_MUC_DeleteOccupant";
							case "DeleteOccupantByOccupantJID":
								return schemaPrefix + "PRC_MUC_DeleteOccupantByOccupantJID";
							case "DeleteAllOccupants":
								return schemaPrefix + "PRC_MUC_DeleteAllOccupants";
							case "ReadOccupantByID":
								return schemaPrefix + "PRC_MUC_ReadOccupantByID";
							case "ReadOccupantByOccupantJID":
								return schemaPrefix + "PRC_MUC_ReadOccupantByOccupantJID";
							case "ReadOccupantWithAffiliateByOccupantJID":
								return schemaPrefix + "PRC_MUC_ReadOccupantWithAffiliateByOccupantJID";
							case "ReadOccupantsWithAffiliateByFullJID":
								return schemaPrefix + "PRC_MUC_ReadOccupantsWithAffiliateByFullJID";
							case "ReadOccupantsByRoomJID":
								return schemaPrefix + "PRC_MUC_ReadOccupantsByRoomJID";
							case "ReadOccupantsWithAffiliateByBareJID":
								return schemaPrefix + "PRC_MUC_ReadOccupantsWithAffiliateByBareJID";
							case "ReadAllOccupants":
								return schemaPrefix + "PRC_MUC_ReadOccupants";
							default:
								return string.Empty;
						}
				}
				// Oracle places the procedures in a package with shortened names, for example
				// PRC_MUC_ReadOccupsAffByOccJID, so the names are listed separately instead of
				// being prefixed.
				case DataSourcesEnum.Oracle:
				{
					switch(methodName)
						{
							case "CreateOccupant":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_InsOccupant";
							case "UpdateOccupant":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_UpdOccupant";
							case "UpdateOccupantByOccupantJID":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_UpdOccupantByJID";
							case "DeleteOccupant":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_DelOccupant";
							case "DeleteOccupantByOccupantJID":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_DelOccupantByJID";
							case "DeleteAllOccupants":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_DelAllOccupants";
							case "ReadOccupantByID":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_ReadOccupantByID";
							case "ReadOccupantByOccupantJID":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_ReadOccupantByJID";
							case "ReadOccupantWithAffiliateByOccupantJID":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_ReadOccupsAffByOccJID";
							case "ReadOccupantsWithAffiliateByFullJID":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_ReadOccupsAffByFullJID";
							case "ReadOccupantsByRoomJID":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_ReadOccupantsByRoomJID";
							case "ReadOccupantsWithAffiliateByBareJID":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_ReadOccupsAffByBareJID";
							case "ReadAllOccupants":
								return "PKG_MUC_OCCUPANT_PROCS.PRC_MUC_ReadAllOccupants";
							default:
								return string.Empty;
						}
				}
				default:
					// Reached for any product not listed above, before a procedure name is chosen.
					throw new InvalidDataSourceException(methodName);
			}
		}
		#endregion
		
	}
}
