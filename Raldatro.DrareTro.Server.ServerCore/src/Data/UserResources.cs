namespace Raldatro.DrareTro.Server.ServerCore.Data
{
    using System;
    using System.Data;
    using System.Data.OracleClient;
    using Raldatro.DrareTro.Base;
    using Raldatro.DrareTro.Server.ServerCore.DataAccess;
    using Raldatro.Trace;

    /// <summary>
    /// This class is responsible for
    /// all database access related to
    /// Central User Resources.
    /// </summary>
    [Traceable(TraceLevel.Error)]
    public class UserResources : DataAccessLibraryBase
    {
        /// <summary>
        /// This trace category is shared by every trace call in the class.
        /// </summary>
        private const string TRACE_CATEGORY_UserResources = "Server_Data_User_Resources";

        /// <summary>
        /// The cached Type is passed to each trace call so that no lookup is needed per call.
        /// </summary>
        private static Type _myType = typeof(UserResources);

        /// <summary>
        /// This method inserts a new User Resource into the Database
        /// </summary>
        /// <param name="userResourceJID">The Full JID for the new User Resource</param>
        /// <param name="userJID">The Bare JID for the new User Resource</param>
        /// <param name="serverID">The ServerID for the new User Resource</param>
        /// <param name="resourceStatusID">The Resource Status ID for the new User Resource</param>
        /// <param name="resourceSubStatusID">The Resource Sub Status for the new User Resource</param>
        /// <param name="resourceStatusFreeText">The Resource Status Text for the new User Resource</param>
        /// <param name="retrievedRoster">A bool indicating whether or not the user has retreived their roster</param>
        /// <param name="resourceTypeID">Resource Type ID - this can be -1 if not used</param>
        /// <param name="priority">The priority</param>
        /// <param name="lastActivityTime"></param>
        /// <param name="lastPresencePacketDate">The date of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketSize">The size of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketXML">The XML of the last Presence Packet sent from a user</param>
        /// <returns>An int containing the UserResourceID if the new User Resource.</returns>
        public static int CreateUserResource(JabberID userResourceJID, JabberID userJID, int serverID,
                                             int resourceStatusID,
                                             int resourceSubStatusID, string resourceStatusFreeText,
                                             bool retrievedRoster, int resourceTypeID, int priority,
                                             DateTime lastActivityTime, DateTime lastPresencePacketDate,
                                             int lastPresencePacketSize, string lastPresencePacketXML)
        {
            // The resource is keyed by its full JID text, and the owner by its bare form. Both
            // must fit within 200 characters.
            string userResourceString = userResourceJID.ToString();
            string userBareString = userJID.ToBareString();

            // The trace message is built only when tracing is enabled, which avoids the formatting
            // cost on every call.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType,
                                    String.Format("Creating new Database User Resource: {0}", userResourceString));

            // Size checks run before any parameter is built, so oversized input fails without a
            // database round trip. The limits are 200 characters for JIDs and 500 for the free
            // status text.
            DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceString, 200);
            DataAccessHelper.ValidateParameterSize("userJID", userBareString, 200);
            DataAccessHelper.ValidateParameterSize("resourceStatusFreeText", resourceStatusFreeText, 500);

            // The return-value parameter is listed first in every call in this class.
            IDataParameter returnParameter = daHelper.GetReturnValueParameter();
            IDataParameter userResourceJidParameter = daHelper.GetInputParameter("@pUserResourceJID", DbType.String,
                                                                                 userResourceString);
            IDataParameter userJidParameter = daHelper.GetInputParameter("@pUserJID", DbType.String, userBareString);
            IDataParameter serverIDParameter = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);
            IDataParameter resourceStatusIDParameter = daHelper.GetInputParameter("@pResourceStatusID", DbType.Int32,
                                                                                  resourceStatusID);
            IDataParameter resourceSubStatusIDParameter = daHelper.GetInputParameter("@pResourceSubStatusID",
                                                                                     DbType.Int32, resourceSubStatusID);
            IDataParameter resourceStatusFreeTextParameter = daHelper.GetInputParameter("@pResourceStatusFreeText",
                                                                                        DbType.String,
                                                                                        resourceStatusFreeText);
            IDataParameter retrievedRosterParameter = daHelper.GetInputParameter("@pRetrievedRoster", DbType.Boolean,
                                                                                 retrievedRoster);
            // A resourceTypeID of -1 means "not used" and is stored as database NULL. Every other
            // value, including 0, is stored as given. The boxing cast to object lets both branches
            // of the conditional share a single type.
            IDataParameter resourceTypeIDParameter = daHelper.GetInputParameter("@pResourceTypeID", DbType.Int32,
                                                                                resourceTypeID.Equals(-1)
                                                                                    ? DBNull.Value
                                                                                    : (object)resourceTypeID);
            IDataParameter priorityParameter = daHelper.GetInputParameter("@pPriority", DbType.Int32, priority);
            IDataParameter lastActivityTimeParameter = daHelper.GetInputParameter("@pLastActivityTime", DbType.DateTime,
                                                                                  lastActivityTime);
            IDataParameter lastPresencePacketDateParameter = daHelper.GetInputParameter("@pLastPresencePacketDate",
                                                                                        DbType.DateTime,
                                                                                        lastPresencePacketDate);
            IDataParameter lastPresencePacketSizeParameter = daHelper.GetInputParameter("@pLastPresencePacketSize",
                                                                                        DbType.Int32,
                                                                                        lastPresencePacketSize);
            // The trailing true is passed only for the presence XML and, on line 812, for the role
            // list. These are the free-size text values that are not run through
            // ValidateParameterSize first.
            IDataParameter lastPresencePacketXMLParameter = daHelper.GetInputParameter("@pLastPresencePacketXML",
                                                                                       DbType.String,
                                                                                       lastPresencePacketXML, true);

            // This output parameter is created but never read back after the call. The method
            // returns the procedure's return value instead.
            IDataParameter userResourceIDParameter = daHelper.GetOutputParameter("@pUserResourceID", DbType.Int32);

            // The parameter order follows the declaration order above, with the return value first
            // and the output parameter last.
            int returnValue = daHelper.ExecuteNonQuery(GetStoredProcName("CreateUserResource"), returnParameter,
                                                       userResourceJidParameter, userJidParameter, serverIDParameter,
                                                       resourceStatusIDParameter, resourceSubStatusIDParameter,
                                                       resourceStatusFreeTextParameter, retrievedRosterParameter,
                                                       resourceTypeIDParameter, priorityParameter,
                                                       lastActivityTimeParameter, lastPresencePacketDateParameter,
                                                       lastPresencePacketSizeParameter, lastPresencePacketXMLParameter,
                                                       userResourceIDParameter);

            // A return value of 0 is treated as a procedure failure and becomes a
            // StoredProcedureArgumentException. When that happens the cache is not touched.
            if (returnValue == 0)
            {
                throw new StoredProcedureArgumentException("CreateUserResource");
            }

            // The cache is refreshed only after the database write succeeds, so the cache never
            // reflects a row the procedure rejected.
            UserResourcesCache.OverwriteCacheByUserResource(userResourceJID);

            return returnValue;
        }

        /// <summary>
        /// This method inserts a new User Resource into the Database
        /// </summary>
        /// <param name="userResourceJID">The Full JID for the new User Resource</param>
        /// <param name="userJID">The Bare JID for the new User Resource</param>
        /// <param name="serverID">The ServerID for the new User Resource</param>
        /// <param name="resourceStatusID">The Resource Status ID for the new User Resource</param>
        /// <param name="resourceSubStatusID">The Resource Sub Status for the new User Resource</param>
        /// <param name="resourceStatusFreeText">The Resource Status Text for the new User Resource</param>
        /// <param name="retrievedRoster">A bool indicating whether or not the user has retreived their roster</param>
        /// <param name="priority">The priority</param>
        /// <param name="lastActivityTime"></param>
        /// <param name="lastPresencePacketDate">The date of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketSize">The size of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketXML">The XML of the last Presence Packet sent from a user</param>
        /// <returns>An int containing the UserResourceID if the new User Resource.</returns>
        public static int CreateUserResource(JabberID userResourceJID, JabberID userJID, int serverID,
                                             int resourceStatusID,
                                             int resourceSubStatusID, string resourceStatusFreeText,
                                             bool retrievedRoster, int priority,
                                             DateTime lastActivityTime, DateTime lastPresencePacketDate,
                                             int lastPresencePacketSize, string lastPresencePacketXML)
        {
            // This overload has no resource type and passes -1, which is stored as NULL.
            return CreateUserResource(userResourceJID, userJID, serverID, resourceStatusID,
                                                 resourceSubStatusID, resourceStatusFreeText, retrievedRoster, -1,
                                                 priority, lastActivityTime, lastPresencePacketDate,
                                                 lastPresencePacketSize, lastPresencePacketXML);
        }


        /// <summary>
        /// This method inserts a new User Resource into the Database
        /// </summary>
        /// <param name="userResourceJID">The Full JID for the new User Resource</param>
        /// <param name="userJID">The Bare JID for the new User Resource</param>
        /// <param name="serverID">The ServerID for the new User Resource</param>
        /// <param name="resourceStatusID">The Resource Status ID for the new User Resource</param>
        /// <param name="resourceSubStatusID">The Resource Sub Status for the new User Resource</param>
        /// <param name="resourceStatusFreeText">The Resource Status Text for the new User Resource</param>
        /// <param name="retrievedRoster">A bool indicating whether or not the user has retreived their roster</param>
        /// <param name="resourceTypeID">Resource Type ID - this can be -1 if not used</param>
        /// <param name="priority">The priority</param>
        /// <param name="lastPresencePacketDate">The date of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketSize">The size of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketXML">The XML of the last Presence Packet sent from a user</param>
        /// <returns>An int containing the UserResourceID if the new User Resource.</returns>
        public static int CreateUserResource(JabberID userResourceJID, JabberID userJID, int serverID,
                                             int resourceStatusID,
                                             int resourceSubStatusID, string resourceStatusFreeText,
                                             bool retrievedRoster, int resourceTypeID, int priority,
                                             DateTime lastPresencePacketDate,
                                             int lastPresencePacketSize, string lastPresencePacketXML)
        {
            // This overload has no activity time, so it stamps the local DateTime.Now at the
            // moment of the call.
            return CreateUserResource(userResourceJID, userJID, serverID, resourceStatusID,
                                                 resourceSubStatusID, resourceStatusFreeText, retrievedRoster,
                                                 resourceTypeID,
                                                 priority, DateTime.Now, lastPresencePacketDate, lastPresencePacketSize,
                                                 lastPresencePacketXML);
        }

        /// <summary>
        /// This method inserts a new User Resource into the Database
        /// </summary>
        /// <param name="userResourceJID">The Full JID for the new User Resource</param>
        /// <param name="userJID">The Bare JID for the new User Resource</param>
        /// <param name="serverID">The ServerID for the new User Resource</param>
        /// <param name="resourceStatusID">The Resource Status ID for the new User Resource</param>
        /// <param name="resourceSubStatusID">The Resource Sub Status for the new User Resource</param>
        /// <param name="resourceStatusFreeText">The Resource Status Text for the new User Resource</param>
        /// <param name="retrievedRoster">A bool indicating whether or not the user has retreived their roster</param>
        /// <param name="priority">The priority</param>
        /// <param name="lastPresencePacketDate">The date of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketSize">The size of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketXML">The XML of the last Presence Packet sent from a user</param>
        /// <returns>An int containing the UserResourceID if the new User Resource.</returns>
        public static int CreateUserResource(JabberID userResourceJID, JabberID userJID, int serverID,
                                             int resourceStatusID,
                                             int resourceSubStatusID, string resourceStatusFreeText,
                                             bool retrievedRoster, int priority,
                                             DateTime lastPresencePacketDate,
                                             int lastPresencePacketSize, string lastPresencePacketXML)
        {
            // This overload has neither a resource type nor an activity time, so it passes -1
            // (stored as NULL) and DateTime.Now.
            return CreateUserResource(userResourceJID, userJID, serverID, resourceStatusID,
                                                 resourceSubStatusID, resourceStatusFreeText, retrievedRoster, -1,
                                                 priority, DateTime.Now, lastPresencePacketDate, lastPresencePacketSize,
                                                 lastPresencePacketXML);
        }


        /// <summary>
        /// This method updates a User Resource in the database
        /// </summary>
        /// <param name="userResourceJID">The Full JID for the new User Resource</param>
        /// <param name="userJID">The Bare JID for the new User Resource</param>
        /// <param name="serverID">The ServerID for the new User Resource</param>
        /// <param name="resourceStatusID">The Resource Status ID for the new User Resource</param>
        /// <param name="resourceSubStatusID">The Resource Sub Status for the new User Resource</param>
        /// <param name="resourceStatusFreeText">The Resource Status Text for the new User Resource</param>
        /// <param name="retrievedRoster">A bool indicating whether or not the user has retreived their roster</param>
        /// <param name="resourceTypeID">Resource Type ID - this can be -1 if not used</param>
        /// <param name="priority">The priority</param>
        /// <param name="lastActivityTime"></param>
        /// <param name="lastPresencePacketDate">The date of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketSize">The size of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketXML">The XML of the last Presence Packet sent from a user</param>
        /// <returns>An int containing the number of rows affected</returns>
        public static int UpdateUserResource(JabberID userResourceJID, JabberID userJID, int serverID,
                                             int resourceStatusID,
                                             int resourceSubStatusID, string resourceStatusFreeText,
                                             bool retrievedRoster, int resourceTypeID, int priority,
                                             DateTime lastActivityTime, DateTime lastPresencePacketDate,
                                             int lastPresencePacketSize, string lastPresencePacketXML)
        {
            // This mirrors CreateUserResource, except that no resource ID is read back and the
            // result is the procedure's return value.
            string userResourceString = userResourceJID.ToString();
            string userBareString = userJID.ToBareString();

            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType,
                                    String.Format("Updating Database User Resource: {0}", userResourceString));

            DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceString, 200);
            DataAccessHelper.ValidateParameterSize("userJID", userBareString, 200);
            DataAccessHelper.ValidateParameterSize("resourceStatusFreeText", resourceStatusFreeText, 500);

            IDataParameter returnParameter = daHelper.GetReturnValueParameter();
            IDataParameter userResourceJidParameter = daHelper.GetInputParameter("@pUserResourceJID", DbType.String,
                                                                                 userResourceString);
            IDataParameter userJidParameter = daHelper.GetInputParameter("@pUserJID", DbType.String, userBareString);
            IDataParameter serverIDParameter = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);
            IDataParameter resourceStatusIDParameter = daHelper.GetInputParameter("@pResourceStatusID", DbType.Int32,
                                                                                  resourceStatusID);
            IDataParameter resourceSubStatusIDParameter = daHelper.GetInputParameter("@pResourceSubStatusID",
                                                                                     DbType.Int32, resourceSubStatusID);
            IDataParameter resourceStatusFreeTextParameter = daHelper.GetInputParameter("@pResourceStatusFreeText",
                                                                                        DbType.String,
                                                                                        resourceStatusFreeText);
            IDataParameter retrievedRosterParameter = daHelper.GetInputParameter("@pRetrievedRoster", DbType.Boolean,
                                                                                 retrievedRoster);
            IDataParameter resourceTypeIDParameter = daHelper.GetInputParameter("@pResourceTypeID", DbType.Int32,
                                                                                resourceTypeID.Equals(-1)
                                                                                    ? DBNull.Value
                                                                                    : (object) resourceTypeID);
            IDataParameter priorityParameter = daHelper.GetInputParameter("@pPriority", DbType.Int32, priority);
            IDataParameter lastActivityTimeParameter = daHelper.GetInputParameter("@pLastActivityTime", DbType.DateTime,
                                                                                  lastActivityTime);
            IDataParameter lastPresencePacketDateParameter = daHelper.GetInputParameter("@pLastPresencePacketDate",
                                                                                        DbType.DateTime,
                                                                                        lastPresencePacketDate);
            IDataParameter lastPresencePacketSizeParameter = daHelper.GetInputParameter("@pLastPresencePacketSize",
                                                                                        DbType.Int32,
                                                                                        lastPresencePacketSize);
            IDataParameter lastPresencePacketXMLParameter = daHelper.GetInputParameter("@pLastPresencePacketXML",
                                                                                       DbType.String,
                                                                                       lastPresencePacketXML, true);

            int returnValue = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateUserResource"), returnParameter,
                                                       userResourceJidParameter, userJidParameter, serverIDParameter,
                                                       resourceStatusIDParameter, resourceSubStatusIDParameter,
                                                       resourceStatusFreeTextParameter,
                                                       retrievedRosterParameter, resourceTypeIDParameter,
                                                       priorityParameter, lastActivityTimeParameter,
                                                       lastPresencePacketDateParameter,
                                                       lastPresencePacketSizeParameter, lastPresencePacketXMLParameter);

            // A zero result is treated as a failure, for example when no matching resource exists,
            // and is thrown before the cache refresh.
            if (returnValue == 0)
            {
                throw new StoredProcedureArgumentException("UpdateUserResource");
            }

            UserResourcesCache.OverwriteCacheByUserResource(userResourceJID);

            return returnValue;
        }

        /// <summary>
        /// This method updates a User Resource in the database
        /// </summary>
        /// <param name="userResourceJID">The Full JID for the new User Resource</param>
        /// <param name="userJID">The Bare JID for the new User Resource</param>
        /// <param name="serverID">The ServerID for the new User Resource</param>
        /// <param name="resourceStatusID">The Resource Status ID for the new User Resource</param>
        /// <param name="resourceSubStatusID">The Resource Sub Status for the new User Resource</param>
        /// <param name="resourceStatusFreeText">The Resource Status Text for the new User Resource</param>
        /// <param name="retrievedRoster">A bool indicating whether or not the user has retreived their roster</param>
        /// <param name="priority">The priority</param>
        /// <param name="lastActivityTime"></param>
        /// <param name="lastPresencePacketDate">The date of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketSize">The size of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketXML">The XML of the last Presence Packet sent from a user</param>
        /// <returns>An int containing the number of rows affected</returns>
        public static int UpdateUserResource(JabberID userResourceJID, JabberID userJID, int serverID,
                                             int resourceStatusID,
                                             int resourceSubStatusID, string resourceStatusFreeText,
                                             bool retrievedRoster, int priority,
                                             DateTime lastActivityTime, DateTime lastPresencePacketDate,
                                             int lastPresencePacketSize, string lastPresencePacketXML)
        {
            // This overload passes -1 for the resource type, so any stored type is overwritten
            // with NULL rather than kept.
            return UpdateUserResource(userResourceJID, userJID, serverID, resourceStatusID,
                                                 resourceSubStatusID, resourceStatusFreeText, retrievedRoster,
                                                 -1, priority, lastActivityTime, lastPresencePacketDate,
                                                 lastPresencePacketSize, lastPresencePacketXML);
        }


        /// <summary>
        /// This method updates a User Resource in the database
        /// </summary>
        /// <param name="userResourceJID">The Full JID for the new User Resource</param>
        /// <param name="userJID">The Bare JID for the new User Resource</param>
        /// <param name="serverID">The ServerID for the new User Resource</param>
        /// <param name="resourceStatusID">The Resource Status ID for the new User Resource</param>
        /// <param name="resourceSubStatusID">The Resource Sub Status for the new User Resource</param>
        /// <param name="resourceStatusFreeText">The Resource Status Text for the new User Resource</param>
        /// <param name="retrievedRoster">A bool indicating whether or not the user has retreived their roster</param>
        /// <param name="resourceTypeID">Resource Type ID - this can be -1 if not used</param>
        /// <param name="priority">The priority</param>
        /// <param name="lastPresencePacketDate">The date of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketSize">The size of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketXML">The XML of the last Presence Packet sent from a user</param>
        /// <returns>An int containing the number of rows affected</returns>
        public static int UpdateUserResource(JabberID userResourceJID, JabberID userJID, int serverID,
                                             int resourceStatusID,
                                             int resourceSubStatusID, string resourceStatusFreeText,
                                             bool retrievedRoster, int resourceTypeID, int priority,
                                             DateTime lastPresencePacketDate,
                                             int lastPresencePacketSize, string lastPresencePacketXML)
        {
            // Local time at the moment of the call is written as the last activity time.
            return UpdateUserResource(userResourceJID, userJID, serverID, resourceStatusID,
                                                 resourceSubStatusID, resourceStatusFreeText, retrievedRoster,
                                                 resourceTypeID, priority, DateTime.Now, lastPresencePacketDate,
                                                 lastPresencePacketSize, lastPresencePacketXML);
        }


        /// <summary>
        /// This method updates a User Resource in the database
        /// </summary>
        /// <param name="userResourceJID">The Full JID for the new User Resource</param>
        /// <param name="userJID">The Bare JID for the new User Resource</param>
        /// <param name="serverID">The ServerID for the new User Resource</param>
        /// <param name="resourceStatusID">The Resource Status ID for the new User Resource</param>
        /// <param name="resourceSubStatusID">The Resource Sub Status for the new User Resource</param>
        /// <param name="resourceStatusFreeText">The Resource Status Text for the new User Resource</param>
        /// <param name="retrievedRoster">A bool indicating whether or not the user has retreived their roster</param>
        /// <param name="priority">The priority</param>
        /// <param name="lastPresencePacketDate">The date of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketSize">The size of the last Presence Packet sent from a user</param>
        /// <param name="lastPresencePacketXML">The XML of the last Presence Packet sent from a user</param>
        /// <returns>An int containing the number of rows affected</returns>
        public static int UpdateUserResource(JabberID userResourceJID, JabberID userJID, int serverID,
                                             int resourceStatusID,
                                             int resourceSubStatusID, string resourceStatusFreeText,
                                             bool retrievedRoster, int priority,
                                             DateTime lastPresencePacketDate,
                                             int lastPresencePacketSize, string lastPresencePacketXML)
        {
            // Both defaults apply here: the resource type becomes NULL and the activity time
            // becomes DateTime.Now.
            return UpdateUserResource(userResourceJID, userJID, serverID, resourceStatusID,
                                                 resourceSubStatusID, resourceStatusFreeText, retrievedRoster, -1,
                                                 priority, DateTime.Now, lastPresencePacketDate, lastPresencePacketSize,
                                                 lastPresencePacketXML);
        }


        /// <summary>
        /// This method Updates the status parameters of a User Resource in the database
        /// </summary>
        /// <param name="userResourceJID">The User Resource to change</param>
        /// <param name="resourceStatusID">The Resource Status for the User Resource</param>
        /// <param name="resourceSubStatusID">The Resource Sub Status for the User Resource</param>
        /// <param name="resourceStatusFreeText">The Resource Status Text for the User Resource</param>
        /// <param name="priority">The priority of the status message</param>
        /// <returns>An int containing the number of rows affected</returns>
        public static int UpdateUserResourceStatus(JabberID userResourceJID, int resourceStatusID,
                                                   int resourceSubStatusID, string resourceStatusFreeText, int priority)
        {
            // Only the status fields and priority are sent, so the roster flag, type, activity
            // time and presence data are left to the procedure.
            string userResourceString = userResourceJID.ToString();

            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType,
                                    String.Format("Updating Database User Resource Status: {0}", userResourceString));

            DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceString, 200);
            DataAccessHelper.ValidateParameterSize("resourceStatusFreeText", resourceStatusFreeText, 500);

            IDataParameter returnParameter = daHelper.GetReturnValueParameter();
            IDataParameter userResourceJidParameter = daHelper.GetInputParameter("@pUserResourceJID", DbType.String,
                                                                                 userResourceString);
            IDataParameter resourceStatusIDParameter = daHelper.GetInputParameter("@pResourceStatusID", DbType.Int32,
                                                                                  resourceStatusID);
            IDataParameter resourceSubStatusIDParameter = daHelper.GetInputParameter("@pResourceSubStatusID",
                                                                                     DbType.Int32, resourceSubStatusID);
            IDataParameter resourceStatusFreeTextParameter = daHelper.GetInputParameter("@pResourceStatusFreeText",
                                                                                        DbType.String,
                                                                                        resourceStatusFreeText);
            IDataParameter priorityParameter = daHelper.GetInputParameter("@pPriority", DbType.Int32, priority);

            int returnValue =
                daHelper.ExecuteNonQuery(GetStoredProcName("UpdateUserResourceStatus"), returnParameter,
                                         userResourceJidParameter, resourceStatusIDParameter,
                                         resourceSubStatusIDParameter, resourceStatusFreeTextParameter,
                                         priorityParameter);

            if (returnValue == 0)
            {
                throw new StoredProcedureArgumentException("UpdateUserResourceStatus");
            }

            UserResourcesCache.OverwriteCacheByUserResource(userResourceJID);

            return returnValue;
        }

        /// <summary>
        /// This method Updates the status parameters of a User Resource in the database
        /// </summary>
        /// <param name="userResourceJID">The User Resource to change</param>
        /// <param name="resourceStatusID">The Resource Status for the User Resource</param>
        /// <param name="resourceSubStatusID">The Resource Sub Status for the User Resource</param>
        /// <param name="resourceStatusFreeText">The Resource Status Text for the User Resource</param>
        /// <returns>An int containing the number of rows affected</returns>
        public static int UpdateUserResourceStatus(JabberID userResourceJID, int resourceStatusID,
                                                   int resourceSubStatusID, string resourceStatusFreeText)
        {
            // When no priority is given, 0 is written, replacing whatever priority was stored
            // before.
            return UpdateUserResourceStatus(userResourceJID, resourceStatusID, resourceSubStatusID,
                                                       resourceStatusFreeText, 0);
        }

        /// <summary>
        /// This method updates the given User Resource's flag indicating that it
        /// has retrieved its roster.
        /// </summary>
        /// <param name="userResourceJID">The Full JID for the User Resource</param>
        /// <param name="retrievedRoster">A bool indicating whether or not the user has retreived the roster</param>
        /// <returns>An int containing the number of rows affected</returns>
        public static int UpdateUserResourceRetrievedRoster(JabberID userResourceJID, bool retrievedRoster)
        {
            // The procedure receives only the full JID and the flag. A zero result throws, and the
            // cache is refreshed only on success.
            string userResourceString = userResourceJID.ToString();

            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType,
                                    String.Format("Updating Database User Resource: {0}", userResourceString));

            DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceString, 200);

            IDataParameter returnParameter = daHelper.GetReturnValueParameter();
            IDataParameter userResourceJidParameter = daHelper.GetInputParameter("@pUserResourceJID", DbType.String,
                                                                                 userResourceString);
            IDataParameter retrievedRosterParameter = daHelper.GetInputParameter("@pRetrievedRoster", DbType.Boolean,
                                                                                 retrievedRoster);


            int returnValue =
                daHelper.ExecuteNonQuery(GetStoredProcName("UpdateUserResourceRetrievedRoster"), returnParameter,
                                         userResourceJidParameter, retrievedRosterParameter);

            if (returnValue == 0)
            {
                throw new StoredProcedureArgumentException("UpdateUserResourceRetrievedRoster");
            }

            UserResourcesCache.OverwriteCacheByUserResource(userResourceJID);
            return returnValue;
        }


        /// <summary>
        /// This method updates the given User Resource's last activity time.
        /// </summary>
        /// <param name="userResourceJID">The Full JID for the User Resource</param>
        /// <param name="lastActivityTime">The time of the last activity for this user resource.</param>
        /// <returns>An int containing the number of rows affected</returns>
        public static int UpdateUserResourceLastActivityTime(JabberID userResourceJID, DateTime lastActivityTime)
        {
            // The time is passed through unchanged. This method does not substitute DateTime.Now
            // the way the overloads above do.
            string userResourceString = userResourceJID.ToString();

            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType,
                                    String.Format("Updating Database User Resource: {0}", userResourceString));

            DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceString, 200);

            IDataParameter returnParameter = daHelper.GetReturnValueParameter();
            IDataParameter userResourceJidParameter = daHelper.GetInputParameter("@pUserResourceJID", DbType.String,
                                                                                 userResourceString);
            IDataParameter lastActivityTimeParameter = daHelper.GetInputParameter("@pLastActivityTime", DbType.DateTime,
                                                                                  lastActivityTime);

            int returnValue =
                daHelper.ExecuteNonQuery(GetStoredProcName("UpdateUserResourceLastActivityTime"), returnParameter,
                                         userResourceJidParameter, lastActivityTimeParameter);

            if (returnValue == 0)
            {
                throw new StoredProcedureArgumentException("UpdateUserResourceLastActivityTime");
            }

            UserResourcesCache.OverwriteCacheByUserResource(userResourceJID);

            return returnValue;
        }

        /// <summary>
        /// This method deletes a given User Resource from the Database
        /// </summary>
        /// <param name="userResourceJID">The User Resource to delete</param>
        /// <returns>An int containing the number of rows affected</returns>
        public static int DeleteUserResource(JabberID userResourceJID)
        {
            // A zero result, such as when no row matched, throws instead of returning 0.
            string userResourceString = userResourceJID.ToString();

            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType,
                                    String.Format("Deleting Database User Resource: {0}", userResourceString));

            DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceString, 200);

            IDataParameter returnParameter = daHelper.GetReturnValueParameter();
            IDataParameter userResourceJidParameter = daHelper.GetInputParameter("@pUserResourceJID", DbType.String,
                                                                                 userResourceString);

            int returnValue =
                daHelper.ExecuteNonQuery(GetStoredProcName("DeleteUserResource"), returnParameter, userResourceJidParameter);

            if (returnValue == 0)
            {
                throw new StoredProcedureArgumentException("DeleteUserResource");
            }

            // The cache entry is overwritten rather than left stale, so later reads see the
            // deletion.
            UserResourcesCache.OverwriteCacheByUserResource(userResourceJID);

            return returnValue;
        }

        /// <summary>
        /// This method deletes all Old User Resources from the Database
        /// In addition, for MSSQL, it sets all User Resources to Offline
        /// </summary>
        /// <param name="serverID">The ServerID for which to delete old User resources</param>
        /// <returns>An int containing the number of rows affected</returns>
        public static int DeleteOldUserResources(int serverID)
        {
            // This method has no zero-result check and no cache refresh. It returns whatever the
            // procedure reports, including 0 when there was nothing to delete.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType,
                                    String.Format("Deleting Database Old User Resources for Server: {0}",
                                                  serverID));

            IDataParameter returnParameter = daHelper.GetReturnValueParameter();
            IDataParameter serverIDPameter = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);

            // The parameter is named serverIDPameter but is the @pServerID input.
            return daHelper.ExecuteNonQuery(GetStoredProcName("DeleteOldUserResources"), returnParameter, serverIDPameter);
        }

        /// <summary>
        /// This method reads a User Resource from the Database
        /// </summary>
        /// <param name="userResourceJID">The User Resource to read</param>
        /// <returns>A DataSet containing the User Resource</returns>
        public static DataSet ReadUserResourceByID(string userResourceJID)
        {
            // This takes the full JID as raw text, with no JabberID conversion, and its length is
            // checked before the call.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType,
                                    String.Format("Reading Database User Resource: {0}", userResourceJID));

            DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceJID, 200);

            int recordAffected = 0;

            IDataParameter returnParameter = daHelper.GetReturnValueParameter();
            IDataParameter userResourceJidParameter = daHelper.GetInputParameter("@pUserResourceJID", DbType.String,
                                                                                 userResourceJID);
            // This cursor parameter carries the result set for engines that return cursors. The
            // result table is then renamed to UserResource.
            IDataParameter cursorParameter = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            DataSet dsUserResource = daHelper.ExecuteDataset(GetStoredProcName("ReadUserResourceByID"),
                                                             ref recordAffected,
                                                             returnParameter, userResourceJidParameter,
                                                             cursorParameter);

            // Callers rely on these fixed names. Tables[0] is assumed to exist whenever the
            // procedure returns at least one result set.
            dsUserResource.DataSetName = "UserResources";
            dsUserResource.Tables[0].TableName = "UserResource";

            return dsUserResource;
        }

        /// <summary>
        /// This method reads all of the User Resources for a Given User JID from the Database
        /// </summary>
        /// <param name="userJID">The Bare User JID for which to read User Resources</param>
        /// <returns>A DataSet containing all of the User Resources for a given User JID</returns>
        public static DataSet ReadUserResourcesByUserJIDAsDataset(JabberID userJID)
        {
            // userJID is formatted in full for the trace, but the bare form is what gets queried.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType,
                                    String.Format("Reading Database User Resources for UserJID: {0}", userJID));

            // The JID is reduced to its bare form before the lookup, so a full JID reads the
            // resources of every session belonging to the user.
            string bareUserString = userJID.BareJID.ToString();

            DataAccessHelper.ValidateParameterSize("userJID", bareUserString, 200);

            int recordAffected = 0;

            IDataParameter returnParameter = daHelper.GetReturnValueParameter();
            IDataParameter userJidParameter = daHelper.GetInputParameter("@pUserJID", DbType.String, bareUserString);
            IDataParameter cursorParameter = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            DataSet dsUserResource =
                daHelper.ExecuteDataset(GetStoredProcName("ReadUserResourcesByUserJID"), ref recordAffected,
                                        returnParameter, userJidParameter, cursorParameter);

            dsUserResource.DataSetName = "UserResources";
            dsUserResource.Tables[0].TableName = "UserResource";

            return dsUserResource;
        }

        /// <summary>
        /// Returns true if the given user resource has retrieved its roster.
        /// </summary>
        /// <param name="userResourceJID">The Full User JID for the User</param>
        /// <returns>True if the user resource has retrieved its roster, false if not.</returns>
        public static bool UserResourceRetrievedRoster(string userResourceJID)
        {
            // The check returns a bool and never throws on a zero result, unlike the update
            // methods.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType,
                                    String.Format("Checking if User Resource has Retrieved Roster in Database for UserResourceJID: {0}",
                                                  userResourceJID));

            DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceJID, 200);

            IDataParameter returnParameter = daHelper.GetReturnValueParameter();
            IDataParameter userResourceJidParameter = daHelper.GetInputParameter("@pUserResourceJID", DbType.String,
                                                                                 userResourceJID);
            // The procedure's return value is the answer: exactly 1 means the roster was
            // retrieved, and any other value, including for an unknown resource, means it was not.
            int returnValue = daHelper.ExecuteNonQuery(GetStoredProcName("UserResourceRetrievedRoster"), returnParameter,
                                                       userResourceJidParameter);

            // Only an exact value of 1 counts as true.
            if (returnValue == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method reads all of the User Resources from the Database
        /// </summary>
        /// <returns>An IDataReader over all of the User Resources</returns>
        public static IDataReader ReadAllUserResources()
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType, String.Format("Reading All Database User Resources"));

            IDataParameter returnParameter = daHelper.GetReturnValueParameter();
            IDataParameter cursorParameter = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            // The reader is returned open, and the caller owns it and must dispose it.
            return daHelper.ExecuteReader(GetStoredProcName("ReadAllUserResources"), returnParameter, cursorParameter);
        }

        /// <summary>
        /// Logging out records the logoff through Users.UpdateUserLastLogoffDate, which receives
        /// the full text of both JIDs, and then refreshes this resource's cache entry. The result
        /// is returned without a zero check.
        /// </summary>
        public static int UserResourceLogout(JabberID userJID, DateTime lastLogoffDate, JabberID userResourceJID)
        {
            int returnValue = Users.UpdateUserLastLogoffDate(
                    userJID.ToString(), lastLogoffDate, userResourceJID.ToString());

            UserResourcesCache.OverwriteCacheByUserResource(userResourceJID);

            return returnValue;
        }

        /// <summary>
        /// Updates User Resource when a user logs in
        /// </summary>
        /// <param name="userResourceJID">User Resource JID</param>
        /// <param name="userJID">User JID</param>
        /// <param name="serverID">Current Central Server ID</param>
        /// <returns>Number of rows affected</returns>
        public static int UserResourceLogin(JabberID userResourceJID, JabberID userJID, int serverID)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType,
                                    String.Format("User Resource Login: {0}", userResourceJID));

            // As in ReadUserDataOnStatusChange, userJID is sent using ToString rather than
            // ToBareString.
            string userResourceString = userResourceJID.ToString();
            string bareUserString = userJID.ToString();

            DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceString, 200);
            DataAccessHelper.ValidateParameterSize("userJID", bareUserString, 200);

            IDataParameter returnParameter = daHelper.GetReturnValueParameter();

            IDataParameter userResourceJidParameter = daHelper.GetInputParameter("@pUserResourceJID", DbType.String, userResourceString);
            IDataParameter userJidParameter = daHelper.GetInputParameter("@pUserJID", DbType.String, bareUserString);
            IDataParameter serverIDParameter = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);

            // Only the identity and the server are sent, so other resource fields are left to the
            // procedure. A zero result throws before the cache refresh.
            int returnValue = daHelper.ExecuteNonQuery(GetStoredProcName("UserResourceLogin"), returnParameter, userResourceJidParameter, userJidParameter, serverIDParameter);

            if (returnValue == 0)
            {
                throw new StoredProcedureArgumentException("UserResourceLogin");
            }

            UserResourcesCache.OverwriteCacheByUserResource(userResourceJID);

            return returnValue;
        }

        /// <summary>
        /// Create/Update User Resource
        /// Get User Roster, User Roster Plus User Roles...
        /// ...By: User Resource JID
        /// </summary>
        /// <param name="userResourceJID"></param>
        /// <param name="userJID"></param>
        /// <param name="serverID"></param>
        /// <param name="resourceStatusID"></param>
        /// <param name="resourceSubStatusID"></param>
        /// <param name="resourceStatusFreeText"></param>
        /// <param name="retrievedRoster"></param>
        /// <param name="resourceTypeID"></param>
        /// <param name="priority"></param>
        /// <param name="lastActivityTime"></param>
        /// <param name="lastPresencePacketDate"></param>
        /// <param name="lastPresencePacketSize"></param>
        /// <param name="lastPresencePacketXML"></param>
        /// <param name="packetSizeLimit"></param>
        /// <param name="userRolesList"></param>
        /// <returns></returns>
        public static DataSet ReadUserDataOnStatusChange(JabberID userResourceJID, JabberID userJID, int serverID,
            int resourceStatusID, int resourceSubStatusID, string resourceStatusFreeText,
            bool retrievedRoster, int resourceTypeID, int priority, 
            DateTime lastActivityTime, DateTime lastPresencePacketDate, int lastPresencePacketSize, 
            string lastPresencePacketXML, int packetSizeLimit, string[] userRolesList)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_UserResources, _myType, String.Format("Reading Database User Info for User Resource Status Change"));

            // Roles are sent as a single string joined by "|" and ending with a trailing "|". For
            // example, { "admin", "user" } becomes "admin|user|". An empty array becomes "|". The
            // same delimiter is also passed separately as @pDelimiter on line 811, so both must
            // change together.
            string userRoles = string.Join("|", userRolesList) + "|";

            string userResourceString = userResourceJID.ToString();
            // This method sends the full text of userJID, not ToBareString as the create and
            // update paths do. Callers must therefore pass a bare JID if the procedure expects
            // one.
            string userBareString = userJID.ToString();

            DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceString, 200);
            DataAccessHelper.ValidateParameterSize("userJID", userBareString, 200);
            DataAccessHelper.ValidateParameterSize("resourceStatusFreeText", resourceStatusFreeText, 500);

            int recordsAffected = 0;

            IDataParameter returnParameter = daHelper.GetReturnValueParameter();

            IDataParameter userResourceJidParameter = daHelper.GetInputParameter("@pUserResourceJID", 
                DbType.String, userResourceString);
            IDataParameter userJidParameter = daHelper.GetInputParameter("@pUserJID", 
                DbType.String, userBareString);
            IDataParameter serverIDParameter = daHelper.GetInputParameter("@pServerID", 
                DbType.Int32, serverID);
            IDataParameter resourceStatusIDParameter = daHelper.GetInputParameter("@pResourceStatusID", 
                DbType.Int32, resourceStatusID);
            IDataParameter resourceSubStatusIDParameter = daHelper.GetInputParameter("@pResourceSubStatusID", 
                DbType.Int32, resourceSubStatusID);
            IDataParameter resourceStatusFreeTextParameter;

            resourceStatusFreeTextParameter = daHelper.GetInputParameter("@pResourceStatusFreeText",
                DbType.String, resourceStatusFreeText);

            IDataParameter retrievedRosterParameter = daHelper.GetInputParameter("@pRetrievedRoster", 
                DbType.Boolean, retrievedRoster);
            IDataParameter resourceTypeIDParameter = daHelper.GetInputParameter("@pResourceTypeID", 
                DbType.Int32, resourceTypeID.Equals(-1) ? DBNull.Value : (object)resourceTypeID);
            IDataParameter priorityParameter = daHelper.GetInputParameter("@pPriority", 
                DbType.Int32, priority);
            IDataParameter lastActivityTimeParameter = daHelper.GetInputParameter("@pLastActivityTime", 
                DbType.DateTime, lastActivityTime);
            IDataParameter lastPresencePacketDateParameter = daHelper.GetInputParameter("@pLastPresencePacketDate", 
                DbType.DateTime, lastPresencePacketDate);
            IDataParameter lastPresencePacketSizeParameter = daHelper.GetInputParameter("@pLastPresencePacketSize", 
                DbType.Int32, lastPresencePacketSize);
            IDataParameter lastPresencePacketXMLParameter = daHelper.GetInputParameter("@pLastPresencePacketXML", 
                DbType.String, lastPresencePacketXML, true);

            IDataParameter packetSizeLimitParameter = daHelper.GetInputParameter("@pPacketSizeLimit", DbType.Int32, packetSizeLimit);
            IDataParameter delimiterParameter = daHelper.GetInputParameter("@pDelimiter", DbType.String, "|");
            IDataParameter userRolesListParameter = daHelper.GetInputParameter("@pUserRolesList", DbType.String, userRoles, true);

            // The procedure returns seven cursors. Their order fixes which table index each result
            // set lands in when the tables are renamed below.
            IDataParameter cursorParameter1 = daHelper.GetOutputParameterForDataset("@pDatasetCursor1");
            IDataParameter cursorParameter2 = daHelper.GetOutputParameterForDataset("@pDatasetCursor2");
            IDataParameter cursorParameter3 = daHelper.GetOutputParameterForDataset("@pDatasetCursor3");
            IDataParameter cursorParameter4 = daHelper.GetOutputParameterForDataset("@pDatasetCursor4");
            IDataParameter cursorParameter5 = daHelper.GetOutputParameterForDataset("@pDatasetCursor5");
            IDataParameter cursorParameter6 = daHelper.GetOutputParameterForDataset("@pDatasetCursor6");
            IDataParameter cursorParameter7 = daHelper.GetOutputParameterForDataset("@pDatasetCursor7");   

            // One call both writes the resource's new status (it takes the same inputs as
            // UpdateUserResource) and reads back the user data for the status change. The returned
            // DataSet holds queued packets as well as roster data, which is why the variable
            // carries that name.
            DataSet dsQueuedPackets = daHelper.ExecuteDataset(GetStoredProcName("ReadUserDataOnStatusChange"), ref recordsAffected,
                returnParameter,
                userResourceJidParameter, userJidParameter, serverIDParameter, resourceStatusIDParameter,
                resourceSubStatusIDParameter, resourceStatusFreeTextParameter, 
                retrievedRosterParameter, resourceTypeIDParameter, priorityParameter, 
                lastActivityTimeParameter, lastPresencePacketDateParameter, lastPresencePacketSizeParameter, lastPresencePacketXMLParameter,
                packetSizeLimitParameter, delimiterParameter, userRolesListParameter,
                cursorParameter1, cursorParameter2, cursorParameter3, cursorParameter4, 
                cursorParameter5, cursorParameter6, cursorParameter7);

            // Tables are named by position, so the procedure must return exactly these seven
            // result sets in this order. If fewer than seven come back, the indexing throws before
            // the cache is refreshed.
            dsQueuedPackets.DataSetName = "UserData";
            dsQueuedPackets.Tables[0].TableName = "QueuedPackets";
            dsQueuedPackets.Tables[1].TableName = "UserRoster";
            dsQueuedPackets.Tables[2].TableName = "UniqueRosterUsers";
            dsQueuedPackets.Tables[3].TableName = "ManagedGroupListJID";
            dsQueuedPackets.Tables[4].TableName = "ManagedGroupListRoles";
            dsQueuedPackets.Tables[5].TableName = "PendingUsers";
            dsQueuedPackets.Tables[6].TableName = "UserResource";

            // The cache is refreshed after the read because the same procedure also changed the
            // stored resource.
            UserResourcesCache.OverwriteCacheByUserResource(userResourceJID);

            return dsQueuedPackets;
        }

        /// <summary>
        /// Maps a logical operation name to the engine's stored procedure name. SQL Server,
        /// PostgreSQL and MySQL share the PRC_ names, and only SQL Server gets the "dbo." schema
        /// prefix. Oracle uses package-qualified, often shortened names, so
        /// "UpdateUserResourceRetrievedRoster" becomes
        /// "PKG_USER_RESOURCE_PROCS.PRC_UpdUserResourceGotRoster". Any engine not listed throws
        /// InvalidDataSourceException. Within a known engine, an unknown operation name returns an
        /// empty string rather than throwing, so a new operation must be added to every engine's
        /// table.
        /// </summary>
        private static string GetStoredProcName(string methodName)
        {
            string dbPrefix = String.Empty;

            // The prefix is chosen in its own switch so that the name tables below can stay shared
            // by the three engines that use the same names.
            switch (daHelperType)
            {
                case DataSourcesEnum.MSSQLServer:
                    dbPrefix = "dbo.";
                    break;
                default:
                    dbPrefix = String.Empty;
                    break;
            }

            switch (daHelperType)
            {
                case DataSourcesEnum.MSSQLServer:
                case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
                    switch (methodName)
                    {
                        case "CreateUserResource":
                            return dbPrefix + "PRC_InsertUserResource";
                        case "UpdateUserResource":
                            return dbPrefix + "PRC_UpdateUserResource";
                        case "UpdateUserResourceStatus":
                            return dbPrefix + "PRC_UpdateUserResourceStatus";
                        case "UpdateUserResourceRetrievedRoster":
                            return dbPrefix + "PRC_UpdateUserResourceRetrievedRoster";
                        case "UpdateUserResourceLastActivityTime":
                            return dbPrefix + "PRC_UpdateUserResourceLastActivityTime";
                        case "DeleteUserResource":
                            return dbPrefix + "PRC_DeleteUserResource";
                        case "DeleteOldUserResources":
                            return dbPrefix + "PRC_DeleteOldUserResources";
                        case "ReadUserResourceByID":
                            return dbPrefix + "PRC_ReadUserResourceByID";
                        case "ReadUserResourcesByUserJID":
                            return dbPrefix + "PRC_ReadUserResourcesByUserJID";
                        case "UserResourceRetrievedRoster":
                            return dbPrefix + "PRC_UserResourceRetrievedRoster";
                        case "ReadAllUserResources":
                            return dbPrefix + "PRC_ReadAllUserResources";
                        case "UserResourceLogin":
                            return dbPrefix + "PRC_UserResourceLogin";
                        case "ReadUserDataOnStatusChange":
                            return dbPrefix + "PRC_ReadUserDataOnStatusChange";
                        default:
                            return string.Empty;
                    }
                // The Oracle names are written out in full and never take dbPrefix.
                // UserResourceLogin and ReadUserDataOnStatusChange live in
                // PKG_USER_RESOURCE2_PROCS, while every other operation lives in
                // PKG_USER_RESOURCE_PROCS.
                case DataSourcesEnum.Oracle:
                    switch (methodName)
                    {
                        case "CreateUserResource":
                            return "PKG_USER_RESOURCE_PROCS.PRC_InsUserResource";
                        case "UpdateUserResource":
                            return "PKG_USER_RESOURCE_PROCS.PRC_UpdUserResource";
                        case "UpdateUserResourceStatus":
                            return "PKG_USER_RESOURCE_PROCS.PRC_UpdUserResourceStatus";
                        case "UpdateUserResourceRetrievedRoster":
                            return "PKG_USER_RESOURCE_PROCS.PRC_UpdUserResourceGotRoster";
                        case "UpdateUserResourceLastActivityTime":
                            return "PKG_USER_RESOURCE_PROCS.PRC_UpdUserResourceLastActivty";
                        case "DeleteUserResource":
                            return "PKG_USER_RESOURCE_PROCS.PRC_DelUserResource";
                        case "DeleteOldUserResources":
                            return "PKG_USER_RESOURCE_PROCS.PRC_DelOldUserResources";
                        case "ReadUserResourceByID":
                            return "PKG_USER_RESOURCE_PROCS.PRC_ReadUserResourceByID";
                        case "ReadUserResourcesByUserJID":
                            return "PKG_USER_RESOURCE_PROCS.PRC_ReadUserResourcesByUser";
                        case "UserResourceRetrievedRoster":
                            return "PKG_USER_RESOURCE_PROCS.PRC_UserResourceGotRoster";
                        case "ReadAllUserResources":
                            return "PKG_USER_RESOURCE_PROCS.PRC_ReadAllUserResources";
                        case "UserResourceLogin":
                            return "PKG_USER_RESOURCE2_PROCS.PRC_UserResourceLogin";
                        case "ReadUserDataOnStatusChange":
                            return "PKG_USER_RESOURCE2_PROCS.PRC_ReadUserDataOnStatusChange";
                        default:
                            return string.Empty;
                    }
                // Reaching this branch means daHelperType holds an engine with no table here, so
                // the call fails before any parameters are sent.
                default:
                    throw new InvalidDataSourceException(methodName);
            }
        }
    }
}
