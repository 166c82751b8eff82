using System;
using System.Data;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data
{
    /// <summary>
    /// The attribute marks the whole class for verbose tracing. The WTrace.TraceEnabled checks in
    /// each method keep the message formatting from running when tracing is off.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class Types : DataAccessLibraryBase
    {

		// Constants
		private const string TRACE_CATEGORY_PUBSUB_AffiliationTypes =  "PUBSUB_Data_AffiliationTypes";
		// PubSub - SubscriptionTypes
		private const string TRACE_CATEGORY_PUBSUB_SubscriptionTypes =  "PUBSUB_Data_SubscriptionTypes";
		// PubSub - PublishModels
		private const string TRACE_CATEGORY_PUBSUB_PublishModels =  "PUBSUB_Data_PublishModels";
		// PubSub - SubscriptionModels
		private const string TRACE_CATEGORY_PUBSUB_SubscriptionModels =  "PUBSUB_Data_SubscriptionModels";

		/// <summary>
		/// Cached once and passed to every trace call so that each entry records this class as its
		/// source.
		/// </summary>
		private static Type _myType = typeof(Types);

		#region PubSubAffiliationTypes

		/// <summary>
		/// Creates a new pub/sub affiliation type in the Database.
		/// </summary>
		/// <param name="affiliationTypeName">The unique name of the new pub/sub affiliation type</param>
		/// <param name="affiliationTypeDescription">The optional text description of the new pub/sub affiliation type</param>
		/// <param name="active">The state of the pub/sub affiliation type to create in the Database</param>
		/// <returns>The number of rows affected</returns>
		public static int CreateAffiliationType(
		    string affiliationTypeName, string affiliationTypeDescription, bool active)
		{
		    // The check keeps String.Format from running when tracing is disabled.
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_AffiliationTypes,
		            _myType, 
		            String.Format("Creating new Database PUBSUB Affiliation Type: {0}", 
		                          affiliationTypeName));
		    }

		    // Listed first in every parameter array in this class. Keep that position when adding
		    // parameters.
		    IDataParameter returnValue           = daHelper.GetReturnValueParameter();
		    
		    IDataParameter paramAffiliationTypeName     = daHelper.GetInputParameter(
										"@pAffiliationTypeName", DbType.String, affiliationTypeName);
		    IDataParameter paramAffiliationTypeDescription     = daHelper.GetInputParameter(
										"@pAffiliationTypeDescription", DbType.String, affiliationTypeDescription);
		    IDataParameter paramActive      = daHelper.GetInputParameter(
										"@pActive", DbType.Boolean, active);
		    // Declared as an output, so the procedure is expected to assign the new affiliation
		    // type's ID to it.
		    IDataParameter paramAffiliationTypeID     = daHelper.GetOutputParameter(
										"@pAffiliationTypeID", DbType.Int32);

			// The parameter order here (return value first, then inputs, then the output ID) must
			// match what the stored procedure expects on each back end.
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("CreateAffiliationType"), new IDataParameter[] {
										returnValue, paramAffiliationTypeName, paramAffiliationTypeDescription, paramActive, paramAffiliationTypeID});

			// A call that affects zero rows is reported as a StoredProcedureArgumentException
			// named after the method, never as a return of 0. So callers only ever see a positive
			// count or an exception.
			if (rc == 0)
			{   // Parameter exception
				throw new StoredProcedureArgumentException("CreateAffiliationType");
			}

			// Always greater than zero when it gets here, because zero was turned into an
			// exception above.
			return rc;		// Return the number of rows affected

		} // end CreateAffiliationType

		/// <summary>
		/// Updates the specified pub/sub affiliation type in the Database.
		/// </summary>
		/// <param name="affiliationTypeID">The unique ID of the pub/sub affiliation type to update</param>
		/// <param name="affiliationTypeName">The name to update with</param>
		/// <param name="affiliationTypeDescription">The text description to update with</param>
		/// <param name="active">The state of the pub/sub affiliation type</param>
		/// <returns>The number of rows affected</returns>
		public static int UpdateAffiliationType(
		    int affiliationTypeID, string affiliationTypeName, string affiliationTypeDescription, bool active)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_AffiliationTypes,
		            _myType, 
		            String.Format("Updating Database PUBSUB Affiliation Type: {0}", 
		                          affiliationTypeID));
		    }

		    IDataParameter returnValue        = daHelper.GetReturnValueParameter();
		    
		    IDataParameter paramAffiliationTypeID    = daHelper.GetInputParameter(
										"@pAffiliationTypeID", DbType.Int32, affiliationTypeID);
		    IDataParameter paramAffiliationTypeName     = daHelper.GetInputParameter(
										"@pAffiliationTypeName", DbType.String, affiliationTypeName);
		    IDataParameter paramAffiliationTypeDescription     = daHelper.GetInputParameter(
										"@pAffiliationTypeDescription", DbType.String, affiliationTypeDescription);
		    IDataParameter paramActive      = daHelper.GetInputParameter(
										"@pActive", DbType.Boolean, active);

			// The ID comes before the name, description and active flag. This order is part of the
			// contract with the update procedure.
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateAffiliationType"), new IDataParameter[] {
										returnValue, paramAffiliationTypeID, paramAffiliationTypeName, paramAffiliationTypeDescription, paramActive});

			// Zero rows affected, for example when no affiliation type has the given ID, is turned
			// into an exception here.
			if (rc == 0)
			{   // Parameter exception
				throw new StoredProcedureArgumentException("UpdateAffiliationType");
			}

			return rc;		// Return the number of rows affected

		} // end UpdateAffiliationType

		/// <summary>
		/// Deletes the specified pub/sub affiliation type from the Database.
		/// </summary>
		/// <param name="affiliationTypeID">The unique ID of the affiliation type to delete</param>
		/// <returns>The number of rows affected</returns>
		public static int DeleteAffiliationType(int affiliationTypeID)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_AffiliationTypes,
		            _myType, 
		            String.Format("Deleting Database PUBSUB Affiliation Type: {0}", 
		                          affiliationTypeID));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramAffiliationTypeID    = daHelper.GetInputParameter(
										"@pAffiliationTypeID", DbType.Int32, affiliationTypeID);

			// The affiliation type is identified only by its ID.
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteAffiliationType"), new IDataParameter[] {
										returnValue, paramAffiliationTypeID});

			// Deleting an ID that matches no row affects zero rows and therefore throws, instead
			// of returning 0.
			if (rc == 0)
			{   // Parameter exception
				throw new StoredProcedureArgumentException("DeleteAffiliationType");
			}

			return rc;		// Return the number of rows affected

		} // end DeleteAffiliationType

		/// <summary>
		/// Reads the data for the specified pub/sub affiliation type in the Database.
		/// </summary>
		/// <param name="affiliationTypeID">The unique ID of the pub/sub affiliation type to read</param>
		/// <returns>A DataReader containing the data</returns>
		public static IDataReader ReadAffiliationTypeByID(int affiliationTypeID)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_AffiliationTypes,
		            _myType, 
		            String.Format("Reading Database PUBSUB Affiliation Type by ID: {0}", 
		                          affiliationTypeID));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramAffiliationTypeID    = daHelper.GetInputParameter(
										"@pAffiliationTypeID", DbType.Int32, affiliationTypeID);
		    // Every reader passes a dataset cursor output parameter alongside its inputs, so the
		    // same parameter list serves back ends that return rows through a cursor.
		    IDataParameter paramDatasetCursor        = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// The reader is handed to the caller without being closed here. The caller owns it and
			// must dispose of it.
			IDataReader dr = daHelper.ExecuteReader(GetStoredProcName("ReadAffiliationTypeByID"), new IDataParameter[] {
										returnValue, paramAffiliationTypeID, paramDatasetCursor});
			// No row-count check is made for reads, so an unknown ID gives a reader with no rows
			// rather than an exception.
			return dr;

		} // end ReadAffiliationTypeByID

		/// <summary>
		/// Reads the data for the specified pub/sub affiliation type in the Database.
		/// </summary>
		/// <param name="affiliationTypeName">The name of the pub/sub affiliation type to read</param>
		/// <returns>A DataReader containing the data</returns>
		public static IDataReader ReadAffiliationTypeByName(string affiliationTypeName)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_AffiliationTypes,
		            _myType, 
		            String.Format("Reading Database PUBSUB Affiliation Type by Name: {0}", 
		                          affiliationTypeName));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramAffiliationTypeName     = daHelper.GetInputParameter(
										"@pAffiliationTypeName", DbType.String, affiliationTypeName);
		    IDataParameter paramDatasetCursor        = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			IDataReader dr = daHelper.ExecuteReader(GetStoredProcName("ReadAffiliationTypeByName"), new IDataParameter[] {
										returnValue, paramAffiliationTypeName, paramDatasetCursor});
			// An unknown name gives a reader with no rows rather than an exception.
			return dr;

		} // end ReadAffiliationTypeByName

		/// <summary>
		/// Reads all the pub/sub affiliation types from the Database.
		/// </summary>
		/// <returns>A DataReader containing the pub/sub affiliation types</returns>
		public static IDataReader ReadAllAffiliationTypes()
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_AffiliationTypes,
		            _myType, 
		            String.Format("Reading All Database PUBSUB Affiliation Types"));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramDatasetCursor        = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// Only the return value and the cursor are passed, because this procedure takes no
			// filter.
			return daHelper.ExecuteReader(GetStoredProcName("ReadAllAffiliationTypes"), new IDataParameter[] {
										returnValue, paramDatasetCursor});

		} // end ReadAllAffiliationTypes

		#endregion PubSubAffiliationTypes

		#region PubSubSubscriptionTypes

		/// <summary>
		/// Creates a new pub/sub subscription type in the Database.
		/// </summary>
		/// <param name="subscriptionTypeName">The unique name of the new pub/sub subscription type</param>
		/// <param name="subscriptionTypeDescription">The optional text description of the new pub/sub subscription type</param>
		/// <param name="active">The state of the new pub/sub subscription type in the Database</param>
		/// <returns>The number of rows affected</returns>
		public static int CreateSubscriptionType(
		    string subscriptionTypeName, string subscriptionTypeDescription, bool active)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_SubscriptionTypes,
		            _myType, 
		            String.Format("Creating new Database PUBSUB Subscription Type: {0}", 
		                          subscriptionTypeName));
		    }

		    IDataParameter returnValue           = daHelper.GetReturnValueParameter();
		    
		    IDataParameter paramSubscriptionTypeName     = daHelper.GetInputParameter(
										"@pSubscriptionTypeName", DbType.String, subscriptionTypeName);
		    IDataParameter paramSubscriptionTypeDescription     = daHelper.GetInputParameter(
										"@pSubscriptionTypeDescription", DbType.String, subscriptionTypeDescription);
		    IDataParameter paramActive      = daHelper.GetInputParameter(
										"@pActive", DbType.Boolean, active);
		    IDataParameter paramSubscriptionTypeID     = daHelper.GetOutputParameter(
										"@pSubscriptionTypeID", DbType.Int32);

			// Same parameter layout as CreateAffiliationType: return value, name, description,
			// active flag, then the output ID.
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("CreateSubscriptionType"), new IDataParameter[] {
										returnValue, paramSubscriptionTypeName, paramSubscriptionTypeDescription, paramActive, paramSubscriptionTypeID});

			// Zero rows affected throws, so the caller never receives 0.
			if (rc == 0)
			{   // Parameter exception
				throw new StoredProcedureArgumentException("CreateSubscriptionType");
			}

			return rc;		// Return the number of rows affected

		} // end CreateSubscriptionType

		/// <summary>
		/// Updates the specified pub/sub subscription type in the Database.
		/// </summary>
		/// <param name="subscriptionTypeID">The unique ID of the pub/sub subscription type to update</param>
		/// <param name="subscriptionTypeName">The name to update with</param>
		/// <param name="subscriptionTypeDescription">The text description to update with</param>
		/// <param name="active">The state of the pub/sub subscription type</param>
		/// <returns>The number of rows affected</returns>
		public static int UpdateSubscriptionType(
		    int subscriptionTypeID, string subscriptionTypeName, string subscriptionTypeDescription, bool active)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_SubscriptionTypes,
		            _myType, 
		            String.Format("Updating Database PUBSUB Subscription Type: {0}", 
		                          subscriptionTypeID));
		    }

		    IDataParameter returnValue        = daHelper.GetReturnValueParameter();
		    
		    IDataParameter paramSubscriptionTypeID    = daHelper.GetInputParameter(
										"@pSubscriptionTypeID", DbType.Int32, subscriptionTypeID);
		    IDataParameter paramSubscriptionTypeName     = daHelper.GetInputParameter(
										"@pSubscriptionTypeName", DbType.String, subscriptionTypeName);
		    IDataParameter paramSubscriptionTypeDescription     = daHelper.GetInputParameter(
										"@pSubscriptionTypeDescription", DbType.String, subscriptionTypeDescription);
		    IDataParameter paramActive      = daHelper.GetInputParameter(
										"@pActive", DbType.Boolean, active);

			// The ID comes first among the inputs, as in every update in this class.
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateSubscriptionType"), new IDataParameter[] {
										returnValue, paramSubscriptionTypeID, paramSubscriptionTypeName, paramSubscriptionTypeDescription, paramActive});

			if (rc == 0)
			{   // Parameter exception
				throw new StoredProcedureArgumentException("UpdateSubscriptionType");
			}

			return rc;		// Return the number of rows affected

		} // end UpdateSubscriptionType

		/// <summary>
		/// Deletes the specified pub/sub subscription type from the Database.
		/// </summary>
		/// <param name="subscriptionTypeID">The unique ID of the subscription type to delete</param>
		/// <returns>The number of rows affected</returns>
		public static int DeleteSubscriptionType(int subscriptionTypeID)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_SubscriptionTypes,
		            _myType, 
		            String.Format("Deleting Database PUBSUB Subscription Type: {0}", 
		                          subscriptionTypeID));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramSubscriptionTypeID    = daHelper.GetInputParameter(
										"@pSubscriptionTypeID", DbType.Int32, subscriptionTypeID);

			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteSubscriptionType"), new IDataParameter[] {
										returnValue, paramSubscriptionTypeID});

			// A missing subscription type affects zero rows and throws.
			if (rc == 0)
			{   // Parameter exception
				throw new StoredProcedureArgumentException("DeleteSubscriptionType");
			}

			return rc;		// Return the number of rows affected

		} // end DeleteSubscriptionType

		/// <summary>
		/// Reads the data for the specified pub/sub subscription type in the Database.
		/// </summary>
		/// <param name="subscriptionTypeID">The unique ID of the pub/sub subscription type to read</param>
		/// <returns>A DataReader containing the data</returns>
		public static IDataReader ReadSubscriptionTypeByID(int subscriptionTypeID)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_SubscriptionTypes,
		            _myType, 
		            String.Format("Reading Database PUBSUB Subscription Type by ID: {0}", 
		                          subscriptionTypeID));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramSubscriptionTypeID    = daHelper.GetInputParameter(
										"@pSubscriptionTypeID", DbType.Int32, subscriptionTypeID);
		    IDataParameter paramDatasetCursor        = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// The caller must dispose of the returned reader.
			return daHelper.ExecuteReader(GetStoredProcName("ReadSubscriptionTypeByID"), new IDataParameter[] {
										returnValue, paramSubscriptionTypeID, paramDatasetCursor});

		} // end ReadSubscriptionTypeByID

		/// <summary>
		/// Reads the data for the specified pub/sub subscription type in the Database.
		/// </summary>
		/// <param name="subscriptionTypeName">The name of the pub/sub subscription type to read</param>
		/// <returns>A DataReader containing the data</returns>
		public static IDataReader ReadSubscriptionTypeByName(string subscriptionTypeName)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_SubscriptionTypes,
		            _myType, 
		            String.Format("Reading Database PUBSUB Subscription Type by Name: {0}", 
		                          subscriptionTypeName));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramSubscriptionTypeName     = daHelper.GetInputParameter(
										"@pSubscriptionTypeName", DbType.String, subscriptionTypeName);
		    IDataParameter paramDatasetCursor        = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			return daHelper.ExecuteReader(GetStoredProcName("ReadSubscriptionTypeByName"), new IDataParameter[] {
										returnValue, paramSubscriptionTypeName, paramDatasetCursor});

		} // end ReadSubscriptionTypeByName

		/// <summary>
		/// Reads all the pub/sub subscription types from the Database.
		/// </summary>
		/// <returns>A DataReader containing the pub/sub subscription types</returns>
		public static IDataReader ReadAllSubscriptionTypes()
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_SubscriptionTypes,
		            _myType, 
		            String.Format("Reading All Database PUBSUB Subscription Types"));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramDatasetCursor        = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			return daHelper.ExecuteReader(GetStoredProcName("ReadAllSubscriptionTypes"), new IDataParameter[] {
										returnValue, paramDatasetCursor});

		} // end ReadAllSubscriptionTypes

		#endregion PubSubSubscriptionTypes

		#region PubSubSubscriptionModels

		/// <summary>
		/// Creates a new pub/sub subscription model in the Database.
		/// </summary>
		/// <param name="subscriptionModelName">The unique name of the new pub/sub subscription model</param>
		/// <param name="subscriptionModelDescription">The optional text description of the new pub/sub subscription model</param>
		/// <param name="active">The state of the new pub/sub subscription model in the Database</param>
		/// <returns>The number of rows affected</returns>
		public static int CreateSubscriptionModel(
		    string subscriptionModelName, string subscriptionModelDescription, bool active)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_SubscriptionModels,
		            _myType, 
		            String.Format("Creating new Database PUBSUB Subscription Model: {0}", 
		                          subscriptionModelName));
		    }

		    IDataParameter returnValue           = daHelper.GetReturnValueParameter();
		    
		    IDataParameter paramSubscriptionModelName     = daHelper.GetInputParameter(
										"@pSubscriptionModelName", DbType.String, subscriptionModelName);
		    IDataParameter paramSubscriptionModelDescription     = daHelper.GetInputParameter(
										"@pSubscriptionModelDescription", DbType.String, subscriptionModelDescription);
		    IDataParameter paramActive      = daHelper.GetInputParameter(
										"@pActive", DbType.Boolean, active);
		    IDataParameter paramSubscriptionModelID     = daHelper.GetOutputParameter(
										"@pSubscriptionModelID", DbType.Int32);

			// Same parameter layout and zero-row rule as the other create methods.
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("CreateSubscriptionModel"), new IDataParameter[] {
										returnValue, paramSubscriptionModelName, paramSubscriptionModelDescription, paramActive, paramSubscriptionModelID});

			if (rc == 0)
			{   // Parameter exception
				throw new StoredProcedureArgumentException("CreateSubscriptionModel");
			}

			return rc;		// Return the number of rows affected

		} // end CreateSubscriptionModel

		/// <summary>
		/// Updates the specified pub/sub subscription model in the Database.
		/// </summary>
		/// <param name="subscriptionModelID">The unique ID of the pub/sub subscription model to update</param>
		/// <param name="subscriptionModelName">The name to update with</param>
		/// <param name="subscriptionModelDescription">The text description to update with</param>
		/// <param name="active">The state of the pub/sub subscription model</param>
		/// <returns>The number of rows affected</returns>
		public static int UpdateSubscriptionModel(
		    int subscriptionModelID, string subscriptionModelName, string subscriptionModelDescription, bool active)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_SubscriptionModels,
		            _myType, 
		            String.Format("Updating Database PUBSUB Subscription Model: {0}", 
		                          subscriptionModelID));
		    }

		    IDataParameter returnValue        = daHelper.GetReturnValueParameter();
		    
		    IDataParameter paramSubscriptionModelID    = daHelper.GetInputParameter(
										"@pSubscriptionModelID", DbType.Int32, subscriptionModelID);
		    IDataParameter paramSubscriptionModelName     = daHelper.GetInputParameter(
										"@pSubscriptionModelName", DbType.String, subscriptionModelName);
		    IDataParameter paramSubscriptionModelDescription     = daHelper.GetInputParameter(
										"@pSubscriptionModelDescription", DbType.String, subscriptionModelDescription);
		    IDataParameter paramActive      = daHelper.GetInputParameter(
										"@pActive", DbType.Boolean, active);

			// Zero rows affected, including an unknown ID, raises
			// StoredProcedureArgumentException.
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateSubscriptionModel"), new IDataParameter[] {
										returnValue, paramSubscriptionModelID, paramSubscriptionModelName, paramSubscriptionModelDescription, paramActive});

			if (rc == 0)
			{   // Parameter exception
				throw new StoredProcedureArgumentException("UpdateSubscriptionModel");
			}

			return rc;		// Return the number of rows affected

		} // end UpdateSubscriptionModel

		/// <summary>
		/// Deletes the specified pub/sub subscription model from the Database.
		/// </summary>
		/// <param name="subscriptionModelID">The unique ID of the subscription model to delete</param>
		/// <returns>The number of rows affected</returns>
		public static int DeleteSubscriptionModel(int subscriptionModelID)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_SubscriptionModels,
		            _myType, 
		            String.Format("Deleting Database PUBSUB Subscription Model: {0}", 
		                          subscriptionModelID));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramSubscriptionModelID    = daHelper.GetInputParameter(
										"@pSubscriptionModelID", DbType.Int32, subscriptionModelID);

			// Deleting an ID that matches no row throws rather than returning 0.
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteSubscriptionModel"), new IDataParameter[] {
										returnValue, paramSubscriptionModelID});

			if (rc == 0)
			{   // Parameter exception
				throw new StoredProcedureArgumentException("DeleteSubscriptionModel");
			}

			return rc;		// Return the number of rows affected

		} // end DeleteSubscriptionModel

		/// <summary>
		/// Reads the data for the specified pub/sub subscription model in the Database.
		/// </summary>
		/// <param name="subscriptionModelID">The unique ID of the pub/sub subscription model to read</param>
		/// <returns>A DataReader containing the data</returns>
		public static IDataReader ReadSubscriptionModelByID(int subscriptionModelID)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_SubscriptionModels,
		            _myType, 
		            String.Format("Reading Database PUBSUB Subscription Model by ID: {0}", 
		                          subscriptionModelID));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramSubscriptionModelID    = daHelper.GetInputParameter(
										"@pSubscriptionModelID", DbType.Int32, subscriptionModelID);
		    IDataParameter paramDatasetCursor        = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// The caller owns the returned reader and must close it.
			return daHelper.ExecuteReader(GetStoredProcName("ReadSubscriptionModelByID"), new IDataParameter[] {
										returnValue, paramSubscriptionModelID, paramDatasetCursor});

		} // end ReadSubscriptionModelByID

		/// <summary>
		/// Reads the data for the specified pub/sub subscription model in the Database.
		/// </summary>
		/// <param name="subscriptionModelName">The name of the pub/sub subscription model to read</param>
		/// <returns>A DataReader containing the data</returns>
		public static IDataReader ReadSubscriptionModelByName(string subscriptionModelName)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_SubscriptionModels,
		            _myType, 
		            String.Format("Reading Database PUBSUB Subscription Model by Name: {0}", 
		                          subscriptionModelName));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramSubscriptionModelName     = daHelper.GetInputParameter(
										"@pSubscriptionModelName", DbType.String, subscriptionModelName);
		    IDataParameter paramDatasetCursor        = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// On Oracle this resolves to the "ReadSubscrptModlByName" spelling in the lookup.
			return daHelper.ExecuteReader(GetStoredProcName("ReadSubscriptionModelByName"), new IDataParameter[] {
										returnValue, paramSubscriptionModelName, paramDatasetCursor});

		} // end ReadSubscriptionModelByName

		/// <summary>
		/// Reads all the pub/sub subscription models from the Database.
		/// </summary>
		/// <returns>A DataReader containing the pub/sub subscription models</returns>
		public static IDataReader ReadAllSubscriptionModels()
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_SubscriptionModels,
		            _myType, 
		            String.Format("Reading All Database PUBSUB Subscription Models"));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramDatasetCursor        = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			return daHelper.ExecuteReader(GetStoredProcName("ReadAllSubscriptionModels"), new IDataParameter[] {
										returnValue, paramDatasetCursor});

		} // end ReadAllSubscriptionModels

		#endregion PubSubSubscriptionModels

		#region PubSubPublishModels

		/// <summary>
		/// Creates a new pub/sub publish model in the Database.
		/// </summary>
		/// <param name="publishModelName">The unique name of the new pub/sub publish model</param>
		/// <param name="publishModelDescription">The optional text description of the new pub/sub publish model</param>
		/// <param name="active">The state of the new pub/sub publish model in the Database</param>
		/// <returns>The number of rows affected</returns>
		public static int CreatePublishModel(
		    string publishModelName, string publishModelDescription, bool active)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_PublishModels,
		            _myType, 
		            String.Format("Creating new Database PUBSUB Publish Model: {0}", 
		                          publishModelName));
		    }

		    IDataParameter returnValue           = daHelper.GetReturnValueParameter();
		    
		    IDataParameter paramPublishModelName     = daHelper.GetInputParameter(
										"@pPublishModelName", DbType.String, publishModelName);
		    IDataParameter paramPublishModelDescription     = daHelper.GetInputParameter(
										"@pPublishModelDescription", DbType.String, publishModelDescription);
		    IDataParameter paramActive      = daHelper.GetInputParameter(
										"@pActive", DbType.Boolean, active);
		    IDataParameter paramPublishModelID     = daHelper.GetOutputParameter(
										"@pPublishModelID", DbType.Int32);

			// Same parameter layout as the other create methods, with the new ID returned through
			// the output parameter.
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("CreatePublishModel"), new IDataParameter[] {
										returnValue, paramPublishModelName, paramPublishModelDescription, paramActive, paramPublishModelID});

			if (rc == 0)
			{   // Parameter exception
				throw new StoredProcedureArgumentException("CreatePublishModel");
			}

			return rc;		// Return the number of rows affected

		} // end CreatePublishModel

		/// <summary>
		/// Updates the specified pub/sub publish model in the Database.
		/// </summary>
		/// <param name="publishModelID">The unique ID of the pub/sub publish model to update</param>
		/// <param name="publishModelName">The name to update with</param>
		/// <param name="publishModelDescription">The text description to update with</param>
		/// <param name="active">The state of the pub/sub publish model</param>
		/// <returns>The number of rows affected</returns>
		public static int UpdatePublishModel(
		    int publishModelID, string publishModelName, string publishModelDescription, bool active)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_PublishModels,
		            _myType, 
		            String.Format("Updating Database PUBSUB Publish Model: {0}", 
		                          publishModelID));
		    }

		    IDataParameter returnValue        = daHelper.GetReturnValueParameter();
		    
		    IDataParameter paramPublishModelID    = daHelper.GetInputParameter(
										"@pPublishModelID", DbType.Int32, publishModelID);
		    IDataParameter paramPublishModelName     = daHelper.GetInputParameter(
										"@pPublishModelName", DbType.String, publishModelName);
		    IDataParameter paramPublishModelDescription     = daHelper.GetInputParameter(
										"@pPublishModelDescription", DbType.String, publishModelDescription);
		    IDataParameter paramActive      = daHelper.GetInputParameter(
										"@pActive", DbType.Boolean, active);

			// The parameter order must match the update procedure on each back end.
			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("UpdatePublishModel"), new IDataParameter[] {
										returnValue, paramPublishModelID, paramPublishModelName, paramPublishModelDescription, paramActive});

			if (rc == 0)
			{   // Parameter exception
				throw new StoredProcedureArgumentException("UpdatePublishModel");
			}

			return rc;		// Return the number of rows affected

		} // end UpdatePublishModel

		/// <summary>
		/// Deletes the specified pub/sub publish model from the Database.
		/// </summary>
		/// <param name="publishModelID">The unique ID of the publish model to delete</param>
		/// <returns>The number of rows affected</returns>
		public static int DeletePublishModel(int publishModelID)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_PublishModels,
		            _myType, 
		            String.Format("Deleting Database PUBSUB Publish Model: {0}", 
		                          publishModelID));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramPublishModelID    = daHelper.GetInputParameter(
										"@pPublishModelID", DbType.Int32, publishModelID);

			int rc = daHelper.ExecuteNonQuery(GetStoredProcName("DeletePublishModel"), new IDataParameter[] {
										returnValue, paramPublishModelID});

			// An unknown publish model ID affects zero rows and throws.
			if (rc == 0)
			{   // Parameter exception
				throw new StoredProcedureArgumentException("DeletePublishModel");
			}

			return rc;		// Return the number of rows affected

		} // end DeletePublishModel

		/// <summary>
		/// Reads the data for the specified pub/sub publish model in the Database.
		/// </summary>
		/// <param name="publishModelID">The unique ID of the pub/sub publish model to read</param>
		/// <returns>A DataReader containing the data</returns>
		public static IDataReader ReadPublishModelByID(int publishModelID)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_PublishModels,
		            _myType, 
		            String.Format("Reading Database PUBSUB Publish Model by ID: {0}", 
		                          publishModelID));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramPublishModelID    = daHelper.GetInputParameter(
										"@pPublishModelID", DbType.Int32, publishModelID);
		    IDataParameter paramDatasetCursor        = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// The caller must dispose of the returned reader.
			return daHelper.ExecuteReader(GetStoredProcName("ReadPublishModelByID"), new IDataParameter[] {
										returnValue, paramPublishModelID, paramDatasetCursor});

		} // end ReadPublishModelByID

		/// <summary>
		/// Reads the data for the specified pub/sub publish model in the Database.
		/// </summary>
		/// <param name="publishModelName">The name of the pub/sub publish model to read</param>
		/// <returns>A DataReader containing the data</returns>
		public static IDataReader ReadPublishModelByName(string publishModelName)
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_PublishModels,
		            _myType, 
		            String.Format("Reading Database PUBSUB Publish Model by Name: {0}", 
		                          publishModelName));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramPublishModelName     = daHelper.GetInputParameter(
										"@pPublishModelName", DbType.String, publishModelName);
		    IDataParameter paramDatasetCursor        = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			return daHelper.ExecuteReader(GetStoredProcName("ReadPublishModelByName"), new IDataParameter[] {
										returnValue, paramPublishModelName, paramDatasetCursor});

		} // end ReadPublishModelByName

		/// <summary>
		/// Reads all the pub/sub publish models from the Database.
		/// </summary>
		/// <returns>A DataReader containing the pub/sub publish models</returns>
		public static IDataReader ReadAllPublishModels()
		{
		    if (WTrace.TraceEnabled)
		    {
		        WTrace.TraceVerbose(
		            TRACE_CATEGORY_PUBSUB_PublishModels,
		            _myType, 
		            String.Format("Reading All Database PUBSUB Publish Models"));
		    }

		    IDataParameter returnValue 				= daHelper.GetReturnValueParameter();		    
		    
		    IDataParameter paramDatasetCursor        = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// Same cursor-only call shape as the other ReadAll methods.
			return daHelper.ExecuteReader(GetStoredProcName("ReadAllPublishModels"), new IDataParameter[] {
										returnValue, paramDatasetCursor});

		} // end ReadAllPublishModels

		#endregion PubSubPublishModels


		// Helper method specific to this Library, to determine which stored procedure to call,
		// based on the type of n-tier data source specified in the RaldaTro.DrareTro.xml config file
		/// <summary>
		/// Helper method specific to this DataAccessLibrary, to determine which stored procedure to call,
		/// based on the type of n-tier DataSource specified in the Raldatro.DrareTro.xml configuration file
		/// </summary>
		/// <param name="methodName">The name of the Data Access method we wish to call</param>
		/// <returns>The string containing the stored procedure name to call</returns>
		private static string GetStoredProcName(string methodName)
		{
		    // The back-end type comes from the inherited daHelperType, so every method in this
		    // class follows the configured data source and needs no argument to pick it.
		    DataSourcesEnum dataSourceType = daHelperType;
 			string dbPrefix = String.Empty;
			switch (dataSourceType)
			{
				// Only SQL Server qualifies procedure names with the "dbo." schema. For example,
				// "CreateAffiliationType" becomes "dbo.PRC_PSB_InsertAffiliationType".
				case Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.DataSourcesEnum.MSSQLServer:
					dbPrefix = "dbo.";
					break;
				// Shared memory and DB2 use the same procedure names as SQL Server but without a
				// schema prefix, so "CreateAffiliationType" maps to
				// "PRC_PSB_InsertAffiliationType" there.
				default:
					dbPrefix = String.Empty;
					break;
			} // end switch dataSourceType

			// This switch decides both the naming scheme and whether the call may go ahead. SQL
			// Server, shared memory and DB2 share one set of procedure names, Oracle has its own
			// package-qualified set, and any other source type throws instead of returning a name.
			switch (dataSourceType)
			{
				// SQL Server, shared memory and DB2 fall through to one shared table of names.
				// Adding a back end here gives it the same procedure names and the same prefix
				// rule as above.
				case Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.DataSourcesEnum.MSSQLServer:
				case Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.DataSourcesEnum.PostgreSQL:
				case Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.DataSourcesEnum.MySQL:
				    // Each case must match, character for character, the literal that the public
				    // methods pass in. A name not listed here falls to the default and comes back
				    // as an empty string, not an exception.
				    switch (methodName)
				    {
						// Procs for PubSubAffiliationTypes
					    case "CreateAffiliationType":
				            // The Create methods map to "Insert" procedures, so the method name
				            // and the procedure name differ on purpose.
				            return dbPrefix + "PRC_PSB_InsertAffiliationType";
					    case "UpdateAffiliationType":
				            return dbPrefix + "PRC_PSB_UpdateAffiliationType";					    
					    case "DeleteAffiliationType":
				            return dbPrefix + "PRC_PSB_DeleteAffiliationType";					    
					    case "ReadAffiliationTypeByID":
				            return dbPrefix + "PRC_PSB_ReadAffiliationTypeByID";					    
					    case "ReadAffiliationTypeByName":
				            return dbPrefix + "PRC_PSB_ReadAffiliationTypeByName";					    
					    case "ReadAllAffiliationTypes":
				            // The ReadAll methods map to plural procedure names without "All", as
				            // in PRC_PSB_ReadAffiliationTypes.
				            return dbPrefix + "PRC_PSB_ReadAffiliationTypes";
						// Procs for PubSubSubscriptionTypes
					    case "CreateSubscriptionType":
				            return dbPrefix + "PRC_PSB_InsertSubscriptionType";
					    case "UpdateSubscriptionType":
				            return dbPrefix + "PRC_PSB_UpdateSubscriptionType";					    
					    case "DeleteSubscriptionType":
				            return dbPrefix + "PRC_PSB_DeleteSubscriptionType";					    
					    case "ReadSubscriptionTypeByID":
				            return dbPrefix + "PRC_PSB_ReadSubscriptionTypeByID";					    
					    case "ReadSubscriptionTypeByName":
				            return dbPrefix + "PRC_PSB_ReadSubscriptionTypeByName";					    
					    case "ReadAllSubscriptionTypes":
				            return dbPrefix + "PRC_PSB_ReadSubscriptionTypes";
						// Procs for PubSubSubscriptionModels
					    case "CreateSubscriptionModel":
				            return dbPrefix + "PRC_PSB_InsertSubscriptionModel";
					    case "UpdateSubscriptionModel":
				            return dbPrefix + "PRC_PSB_UpdateSubscriptionModel";					    
					    case "DeleteSubscriptionModel":
				            return dbPrefix + "PRC_PSB_DeleteSubscriptionModel";					    
					    case "ReadSubscriptionModelByID":
				            return dbPrefix + "PRC_PSB_ReadSubscriptionModelByID";					    
					    case "ReadSubscriptionModelByName":
				            return dbPrefix + "PRC_PSB_ReadSubscriptionModelByName";					    
					    case "ReadAllSubscriptionModels":
				            return dbPrefix + "PRC_PSB_ReadSubscriptionModels";
						// Procs for PubSubPublishModels
					    case "CreatePublishModel":
				            return dbPrefix + "PRC_PSB_InsertPublishModel";
					    case "UpdatePublishModel":
				            return dbPrefix + "PRC_PSB_UpdatePublishModel";					    
					    case "DeletePublishModel":
				            return dbPrefix + "PRC_PSB_DeletePublishModel";					    
					    case "ReadPublishModelByID":
				            return dbPrefix + "PRC_PSB_ReadPublishModelByID";					    
					    case "ReadPublishModelByName":
				            return dbPrefix + "PRC_PSB_ReadPublishModelByName";					    
					    case "ReadAllPublishModels":
				            return dbPrefix + "PRC_PSB_ReadPublishModels";
					    // An unknown method name yields String.Empty rather than throwing, so a
					    // misspelt literal in a caller only fails later, when the empty name
					    // reaches daHelper.
					    default:
						    return String.Empty;
				    } // end switch methodName
			    // Oracle names are always package-qualified and never take dbPrefix, so the "dbo."
			    // prefix has no effect on this branch.
			    case Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.DataSourcesEnum.Oracle:
				    switch(methodName)
				    {
						// Packages and Procs for PubSubAffiliationTypes
					    case "CreateAffiliationType":
				            // The Oracle procedure names are shortened (Ins, Upd, Del, Affil,
				            // Subscrpt) and differ from the other back ends. Each must match the
				            // name declared in its package exactly.
				            return "PKG_PSB_AFFILIATION_TYPE_PROCS.PRC_PSB_InsAffiliationType";
					    case "UpdateAffiliationType":
				            return "PKG_PSB_AFFILIATION_TYPE_PROCS.PRC_PSB_UpdAffiliationType";
					    case "DeleteAffiliationType":
				            return "PKG_PSB_AFFILIATION_TYPE_PROCS.PRC_PSB_DelAffiliationType";
					    case "ReadAffiliationTypeByID":
				            return "PKG_PSB_AFFILIATION_TYPE_PROCS.PRC_PSB_ReadAffilTypeByID";
					    case "ReadAffiliationTypeByName":
				            return "PKG_PSB_AFFILIATION_TYPE_PROCS.PRC_PSB_ReadAffilTypeByName";
					    case "ReadAllAffiliationTypes":
				            return "PKG_PSB_AFFILIATION_TYPE_PROCS.PRC_PSB_ReadAllAffilTypes";
						// Packages and Procs for PubSubSubscriptionTypes
					    case "CreateSubscriptionType":
				            // The package name is spelt "SUBSCRPTION" and must stay that way to
				            // match the database object. Correcting the spelling here alone would
				            // break every subscription-type call on Oracle.
				            return "PKG_PSB_SUBSCRPTION_TYPE_PROCS.PRC_PSB_InsSubscriptionType";
					    case "UpdateSubscriptionType":
				            return "PKG_PSB_SUBSCRPTION_TYPE_PROCS.PRC_PSB_UpdSubscriptionType";
					    case "DeleteSubscriptionType":
				            return "PKG_PSB_SUBSCRPTION_TYPE_PROCS.PRC_PSB_DelSubscriptionType";
					    case "ReadSubscriptionTypeByID":
				            return "PKG_PSB_SUBSCRPTION_TYPE_PROCS.PRC_PSB_ReadSubscrptTypeByID";
					    case "ReadSubscriptionTypeByName":
				            return "PKG_PSB_SUBSCRPTION_TYPE_PROCS.PRC_PSB_ReadSubscrptTypeByName";
					    case "ReadAllSubscriptionTypes":
				            return "PKG_PSB_SUBSCRPTION_TYPE_PROCS.PRC_PSB_ReadAllSubscrptTypes";
						// Packages and Procs for PubSubSubscriptionModels
					    case "CreateSubscriptionModel":
				            // This package uses "SUBSCRIPT_MODEL", and the by-name reader further
				            // down abbreviates "Model" to "Modl". Keep both spellings in step with
				            // the Oracle schema.
				            return "PKG_PSB_SUBSCRIPT_MODEL_PROCS.PRC_PSB_InsSubscriptionModel";
					    case "UpdateSubscriptionModel":
				            return "PKG_PSB_SUBSCRIPT_MODEL_PROCS.PRC_PSB_UpdSubscriptionModel";
					    case "DeleteSubscriptionModel":
				            return "PKG_PSB_SUBSCRIPT_MODEL_PROCS.PRC_PSB_DelSubscriptionModel";
					    case "ReadSubscriptionModelByID":
				            return "PKG_PSB_SUBSCRIPT_MODEL_PROCS.PRC_PSB_ReadSubscrptModelByID";
					    case "ReadSubscriptionModelByName":
				            return "PKG_PSB_SUBSCRIPT_MODEL_PROCS.PRC_PSB_ReadSubscrptModlByName";
					    case "ReadAllSubscriptionModels":
				            return "PKG_PSB_SUBSCRIPT_MODEL_PROCS.PRC_PSB_ReadAllSubscrptModels";
						// Packages and Procs for PubSubPublishModels
					    case "CreatePublishModel":
				            return "PKG_PSB_PUBLISH_MODEL_PROCS.PRC_PSB_InsPublishModel";
					    case "UpdatePublishModel":
				            return "PKG_PSB_PUBLISH_MODEL_PROCS.PRC_PSB_UpdPublishModel";
					    case "DeletePublishModel":
				            return "PKG_PSB_PUBLISH_MODEL_PROCS.PRC_PSB_DelPublishModel";
					    case "ReadPublishModelByID":
				            return "PKG_PSB_PUBLISH_MODEL_PROCS.PRC_PSB_ReadPublishModelByID";
					    case "ReadPublishModelByName":
				            return "PKG_PSB_PUBLISH_MODEL_PROCS.PRC_PSB_ReadPublishModelByName";
					    case "ReadAllPublishModels":
				            return "PKG_PSB_PUBLISH_MODEL_PROCS.PRC_PSB_ReadAllPublishModels";
					    default:
						    return String.Empty;
				    } // end switch methodName
			    // Data source types with no procedure mapping throw InvalidDataSourceException
			    // carrying the method name, so each of the public methods fails before any
			    // database call.
			    default:
					throw new InvalidDataSourceException(methodName);
			} // end switch dataSourceType

		} // end GetStoredProcName

    }
}
