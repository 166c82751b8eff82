/*
 * Wraps the datasource procedures for a packet audit log and its broadcast recipient rows as
 * static calls on one class. Each public method follows the same path: emit a verbose trace when
 * tracing is on, check string lengths against sizes in Constants, build parameters through the
 * inherited daHelper, map the logical operation to a procedure name with GetStoredProcName, and
 * run it. Write methods treat a zero result from ExecuteNonQuery as failure and throw
 * StoredProcedureArgumentException. Read methods rename the returned DataSet and its first table
 * before handing it back. Reads send sentinel inputs such as -1, empty strings and the Constants
 * null dates as DBNull.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
    #region Class PacketLogging

    /// <summary>
    /// The PacketLogging class contains all methods used for accessing packet logging 
    /// information and packet logging broadcast recipient information stored in the 
    /// datasource.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class PacketLogging : DataAccessLibraryBase
    {
        #region Constants

        /// <summary>
        /// Used to denote the different packet types that are logged to the datasource.
        /// </summary>
        public enum PacketTypeEnum
        {
            Other = 0,
            /// <summary>
            /// Message, Presence and IQ take 101 to 103 while Other is 0; the methods below take
            /// packetTypeID as a plain int, so callers cast these members to int.
            /// </summary>
            Message = 101,
            Presence = 102,
            IQ = 103,
        }

        #endregion

        #region Private Static Declarations

        /// <summary>
        /// Category string passed to every WTrace call in this class, so its trace lines can be
        /// grouped under one name.
        /// </summary>
        private const string TRACE_CATEGORY_PacketLogging = "Server_Data_PacketLogging";
        /// <summary>
        /// Cached Type passed as the source of each trace call, so typeof is not repeated on every
        /// call.
        /// </summary>
        private static Type _myType = typeof(PacketLogging);

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds one recipient row tied to an existing packet audit record, identified by
        /// packetAuditID, for the full JID the packet was sent to. It returns the ExecuteNonQuery
        /// value; since zero throws, a normal return is never zero.
        /// </summary>
        public static int CreateBroadcastRecipient(int packetAuditID, string toUserJIDFull)
        {
            // The trace call sits behind TraceEnabled so its arguments are not formatted when
            // tracing is off; every public method here uses the same guard.
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(
                    TRACE_CATEGORY_PacketLogging,
                    _myType,
                    "Creating new Database Broadcast Recipient for UserJID: {0}",
                    toUserJIDFull);
            }

            // Validate Parameters
            DataAccessHelper.ValidateParameterSize("toUserJIDFull", toUserJIDFull, Constants.UserJIDFullSize);

            // Create Data Parameters
            IDataParameter returnValue = daHelper.GetReturnValueParameter();
            // The audit ID is sent as given; the -1 to DBNull mapping used by the read methods is
            // not applied on this write path.
            IDataParameter inptPacketAuditID = daHelper.GetInputParameter("@pPacketAuditID", DbType.Int32, packetAuditID);
            IDataParameter inptToJID = daHelper.GetInputParameter("@pFullJID", DbType.String, toUserJIDFull);
            IDataParameter outptBroadcastRecipientID = daHelper.GetOutputParameter("@pBroadcastRecipientID", DbType.Int32);
            // Execute Stored Procedure
            int result= daHelper.ExecuteNonQuery(
                GetStoredProcName("CreateBroadcastRecipient"),
                returnValue,
                inptPacketAuditID,
                inptToJID,
                outptBroadcastRecipientID);
            
            // Validate Database Operation
            if (result == 0)
            {
                // A zero result from ExecuteNonQuery is reported as an argument exception that
                // names the logical operation, so a caller never gets 0 back.
                throw new StoredProcedureArgumentException("CreateBroadcastRecipient");
            }

            return result;
        }
        public static int CreatePacketLogging(
            int packetTypeID, 
            string threadID, 
            string fromUserJIDFull, 
            string fromUserJIDDomain,
            string fromUserJIDNode,
            string fromUserJIDResource,
            string toUserJIDFull,
            string toUserJIDDomain,
            string toUserJIDNode,
            string toUserJIDResource,
            DateTime datePacketSent,
            int packetSize,
            string packetXML)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(
                    TRACE_CATEGORY_PacketLogging,
                    _myType,
                    "Creating new Database Packet Logging Record for UserJID: {0}",
                    fromUserJIDFull);
            }

            // Validate Parameters
            DataAccessHelper.ValidateParameterSize("threadID", threadID, Constants.ThreadIDSize);
            // Each JID part is checked against the Constants size for its kind: full JIDs,
            // domains, nodes and resources each have their own limit, and all checks run before
            // any parameter is built.
            DataAccessHelper.ValidateParameterSize("fromUserJIDFull", fromUserJIDFull, Constants.UserJIDFullSize);
            DataAccessHelper.ValidateParameterSize("fromUserJIDDomain", fromUserJIDDomain, Constants.DomainValueSize);
            DataAccessHelper.ValidateParameterSize("fromUserJIDNode", fromUserJIDNode, Constants.NodeValueSize);
            DataAccessHelper.ValidateParameterSize("rosterOwfromUserJIDResourcenerJID", fromUserJIDResource, Constants.ResourceValueSize);
            DataAccessHelper.ValidateParameterSize("toUserJIDFull", toUserJIDFull, Constants.UserJIDFullSize);
            DataAccessHelper.ValidateParameterSize("toUserJIDDomain", toUserJIDDomain, Constants.DomainValueSize);
            DataAccessHelper.ValidateParameterSize("toUserJIDNode", toUserJIDNode, Constants.NodeValueSize);
            DataAccessHelper.ValidateParameterSize("toUserJIDResource", toUserJIDResource, Constants.ResourceValueSize);

            // Create Data Parameters
            IDataParameter returnValue = daHelper.GetReturnValueParameter();
            // packetTypeID is sent as a plain int; PacketTypeEnum values can be cast to it.
            IDataParameter inptPacketTypeID = daHelper.GetInputParameter("@pPacketTypeID", DbType.Int32, packetTypeID);
            // A null threadID becomes DBNull, but an empty string is sent as an empty string,
            // which is what the shorter overload passes.
            IDataParameter inptThreadID = daHelper.GetInputParameter("@pThreadID", DbType.String, (threadID == null)? DBNull.Value : (object)threadID);
            // The sender's full JID and domain are passed without null mapping, unlike the
            // sender's node and resource just below.
            IDataParameter inptFromUserJIDFull = daHelper.GetInputParameter("@pFromUserJIDFull", DbType.String, fromUserJIDFull);
            IDataParameter inptFromUserJIDDomain = daHelper.GetInputParameter("@pFromUserJIDDomain", DbType.String, fromUserJIDDomain);
            // Node and resource are optional parts of a JID, so a null here is sent as DBNull
            // rather than an empty string.
            IDataParameter inptFromUserJIDNode = daHelper.GetInputParameter("@pFromUserJIDNode", DbType.String, (fromUserJIDNode == null)? DBNull.Value : (object)fromUserJIDNode);
            IDataParameter inptFromUserJIDResource = daHelper.GetInputParameter("@pFromUserJIDResource", DbType.String, (fromUserJIDResource == null)? DBNull.Value : (object)fromUserJIDResource);
            // Every receiver part, including the full JID, may be null and is then sent as DBNull.
            IDataParameter inptToUserJIDFull = daHelper.GetInputParameter("@pToUserJIDFull", DbType.String, (toUserJIDFull == null)? DBNull.Value : (object)toUserJIDFull);
            IDataParameter inptToUserJIDDomain = daHelper.GetInputParameter("@pToUserJIDDomain", DbType.String, (toUserJIDDomain == null)? DBNull.Value : (object)toUserJIDDomain);
            IDataParameter inptToUserJIDNode = daHelper.GetInputParameter("@pToUserJIDNode", DbType.String, (toUserJIDNode == null)? DBNull.Value : (object)toUserJIDNode);
            IDataParameter inptToUserJIDResource = daHelper.GetInputParameter("@pToUserJIDResource", DbType.String, (toUserJIDResource == null)? DBNull.Value : (object)toUserJIDResource);
            // The DateTime is sent unchanged; the Constants null date and time sentinels get
            // DBNull mapping only in ReadPacketLogging.
            IDataParameter inptDatePacketSent = daHelper.GetInputParameter("@pDatePacketSent", DbType.DateTime, datePacketSent);
            // packetSize is taken from the caller and is not compared with packetXML's length
            // here.
            IDataParameter inptPacketSize = daHelper.GetInputParameter("@pPacketSize", DbType.Int32, packetSize);
            // packetXML has no length check before this call, unlike the JID strings above.
            IDataParameter inptPacketXML = daHelper.GetInputParameter("@pPacketXML", DbType.String, packetXML, true);

            // Receives the new audit record ID from the procedure; the method returns this ID.
            IDataParameter outptPacketAuditID = daHelper.GetOutputParameter("@pPacketAuditID", DbType.Int32);

            // Execute Stored Procedure
            int result = daHelper.ExecuteNonQuery(
                GetStoredProcName("CreatePacketLogging"),
                returnValue,
                inptPacketTypeID,
                inptThreadID,
                inptFromUserJIDFull,
                inptFromUserJIDDomain,
                inptFromUserJIDNode,
                inptFromUserJIDResource,
                inptToUserJIDFull,
                inptToUserJIDDomain,
                inptToUserJIDNode,
                inptToUserJIDResource,
                inptDatePacketSent,
                inptPacketSize,
                inptPacketXML,
                outptPacketAuditID);

            // Validate Database Operation
            if (result == 0)
            {
                // The throw comes before the output value is read, so a failed insert never yields
                // an ID.
                throw new StoredProcedureArgumentException("CreatePacketLogging");
            }

            // Convert.ToInt32 turns the output value into the new ID; if the procedure left it as
            // DBNull, this conversion throws InvalidCastException instead of returning a value.
            return Convert.ToInt32(outptPacketAuditID.Value);
        }
        /// <summary>
        /// Overload for packets with no thread that forwards to the full CreatePacketLogging with
        /// string.Empty as threadID. Because the full method maps only null to DBNull, the
        /// procedure receives an empty thread string, not DBNull.
        /// </summary>
        public static int CreatePacketLogging(
            int packetTypeID,
            string fromUserJIDFull,
            string fromUserJIDDomain,
            string fromUserJIDNode,
            string fromUserJIDResource,
            string toUserJIDFull,
            string toUserJIDDomain,
            string toUserJIDNode,
            string toUserJIDResource,
            DateTime datePacketSent,
            int packetSize,
            string packetXML)
        {
            return PacketLogging.CreatePacketLogging(
                packetTypeID,
                string.Empty,
                fromUserJIDFull,
                fromUserJIDDomain,
                fromUserJIDNode,
                fromUserJIDResource,
                toUserJIDFull,
                toUserJIDDomain,
                toUserJIDNode,
                toUserJIDResource,
                datePacketSent,
                packetSize,
                packetXML);
        }

        /// <summary>
        /// Rewrites the columns of the audit record identified by packetAuditID with the given
        /// values. It uses the same length checks and null-to-DBNull mapping as
        /// CreatePacketLogging. It returns the ExecuteNonQuery value, which is nonzero whenever the
        /// method returns.
        /// </summary>
        public static int UpdatePacketLogging(
            int packetAuditID, 
            int packetTypeID, 
            string threadID,
            string fromUserJIDFull,
            string fromUserJIDDomain,
            string fromUserJIDNode,
            string fromUserJIDResource,
            string toUserJIDFull,
            string toUserJIDDomain,
            string toUserJIDNode,
            string toUserJIDResource,
            DateTime datePacketSent,
            int packetSize,
            string packetXML)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(
                    TRACE_CATEGORY_PacketLogging,
                    _myType,
                    "Updating Database Packet Logging Record: {0}",
                    packetAuditID);
            }

            // Validate Parameters
            DataAccessHelper.ValidateParameterSize("threadID", threadID, Constants.ThreadIDSize);
            DataAccessHelper.ValidateParameterSize("fromUserJIDFull", fromUserJIDFull, Constants.UserJIDFullSize);
            DataAccessHelper.ValidateParameterSize("fromUserJIDDomain", fromUserJIDDomain, Constants.DomainValueSize);
            DataAccessHelper.ValidateParameterSize("fromUserJIDNode", fromUserJIDNode, Constants.NodeValueSize);
            DataAccessHelper.ValidateParameterSize("rosterOwfromUserJIDResourcenerJID", fromUserJIDResource, Constants.ResourceValueSize);
            DataAccessHelper.ValidateParameterSize("toUserJIDFull", toUserJIDFull, Constants.UserJIDFullSize);
            DataAccessHelper.ValidateParameterSize("toUserJIDDomain", toUserJIDDomain, Constants.DomainValueSize);
            DataAccessHelper.ValidateParameterSize("toUserJIDNode", toUserJIDNode, Constants.NodeValueSize);
            DataAccessHelper.ValidateParameterSize("toUserJIDResource", toUserJIDResource, Constants.ResourceValueSize);

            // Create Data Parameters
            IDataParameter returnValue = daHelper.GetReturnValueParameter();
            // packetAuditID selects the record to change; unlike the create path there is no
            // output parameter, so nothing is read back after the call.
            IDataParameter inptPacketAuditID = daHelper.GetInputParameter("@pPacketAuditID", DbType.Int32, packetAuditID);
            IDataParameter inptPacketTypeID = daHelper.GetInputParameter("@pPacketTypeID", DbType.Int32, packetTypeID);
            // Null threadID becomes DBNull here too, so the shorter overload's empty string still
            // reaches the procedure as an empty string.
            IDataParameter inptThreadID = daHelper.GetInputParameter("@pThreadID", DbType.String, (threadID == null) ? DBNull.Value : (object)threadID);
            IDataParameter inptFromUserJIDFull = daHelper.GetInputParameter("@pFromUserJIDFull", DbType.String, fromUserJIDFull);
            IDataParameter inptFromUserJIDDomain = daHelper.GetInputParameter("@pFromUserJIDDomain", DbType.String, fromUserJIDDomain);
            IDataParameter inptFromUserJIDNode = daHelper.GetInputParameter("@pFromUserJIDNode", DbType.String, (fromUserJIDNode == null) ? DBNull.Value : (object)fromUserJIDNode);
            IDataParameter inptFromUserJIDResource = daHelper.GetInputParameter("@pFromUserJIDResource", DbType.String, (fromUserJIDResource == null) ? DBNull.Value : (object)fromUserJIDResource);
            IDataParameter inptToUserJIDFull = daHelper.GetInputParameter("@pToUserJIDFull", DbType.String, (toUserJIDFull == null) ? DBNull.Value : (object)toUserJIDFull);
            IDataParameter inptToUserJIDDomain = daHelper.GetInputParameter("@pToUserJIDDomain", DbType.String, (toUserJIDDomain == null) ? DBNull.Value : (object)toUserJIDDomain);
            IDataParameter inptToUserJIDNode = daHelper.GetInputParameter("@pToUserJIDNode", DbType.String, (toUserJIDNode == null) ? DBNull.Value : (object)toUserJIDNode);
            IDataParameter inptToUserJIDResource = daHelper.GetInputParameter("@pToUserJIDResource", DbType.String, (toUserJIDResource == null) ? DBNull.Value : (object)toUserJIDResource);
            IDataParameter inptDatePacketSent = daHelper.GetInputParameter("@pDatePacketSent", DbType.DateTime, datePacketSent);
            IDataParameter inptPacketSize = daHelper.GetInputParameter("@pPacketSize", DbType.Int32, packetSize);
            IDataParameter inptPacketXML = daHelper.GetInputParameter("@pPacketXML", DbType.String, packetXML, true);

            // Execute Stored Procedure
            int result = daHelper.ExecuteNonQuery(
                GetStoredProcName("UpdatePacketLogging"),
                returnValue,
                inptPacketAuditID,
                inptPacketTypeID,
                inptThreadID,
                inptFromUserJIDFull,
                inptFromUserJIDDomain,
                inptFromUserJIDNode,
                inptFromUserJIDResource,
                inptToUserJIDFull,
                inptToUserJIDDomain,
                inptToUserJIDNode,
                inptToUserJIDResource,
                inptDatePacketSent,
                inptPacketSize,
                inptPacketXML);

            // Validate Database Operation
            if (result == 0)
            {
                // A zero result throws instead of being returned, so the result is nonzero
                // whenever the method returns.
                throw new StoredProcedureArgumentException("UpdatePacketLogging");
            }

            return result;
        }
        public static int UpdatePacketLogging(
            int packetAuditID,
            int packetTypeID,
            string fromUserJIDFull,
            string fromUserJIDDomain,
            string fromUserJIDNode,
            string fromUserJIDResource,
            string toUserJIDFull,
            string toUserJIDDomain,
            string toUserJIDNode,
            string toUserJIDResource,
            DateTime datePacketSent,
            int packetSize,
            string packetXML)
        {
            return PacketLogging.UpdatePacketLogging(
                packetAuditID,
                packetTypeID,
                string.Empty,
                fromUserJIDFull,
                fromUserJIDDomain,
                fromUserJIDNode,
                fromUserJIDResource,
                toUserJIDFull,
                toUserJIDDomain,
                toUserJIDNode,
                toUserJIDResource,
                datePacketSent,
                packetSize,
                packetXML);
        }

        /// <summary>
        /// Removes the audit record for packetAuditID and returns the nonzero ExecuteNonQuery
        /// value; there is no sentinel mapping, so -1 is sent as -1.
        /// </summary>
        public static int DeletePacketLogging(int packetAuditID)
        {
            if (WTrace.TraceEnabled)
            {
                // This trace call formats its message with string.Format first, while the others
                // hand the format arguments to TraceVerbose.
                WTrace.TraceVerbose(
                    TRACE_CATEGORY_PacketLogging,
                    _myType,
                    string.Format("Deleting Database Packet Logging Record: {0}", packetAuditID));
            }

            // Create Data Parameters
            IDataParameter returnValue = daHelper.GetReturnValueParameter();
            IDataParameter inptPacketAuditID = daHelper.GetInputParameter("@pPacketAuditID", DbType.Int32, packetAuditID);

            // Execute Stored Procedure
            int result = daHelper.ExecuteNonQuery(GetStoredProcName("DeletePacketLogging"), returnValue, inptPacketAuditID);

            // Validate Database Operation
            if (result == 0)
            {
                throw new StoredProcedureArgumentException("DeletePacketLogging");
            }

            return result;
        }

        /// <summary>
        /// Returns the domain list the procedure produces for senders of logged packets, as a
        /// DataSet named Domains with one table named Domain. It takes no criteria; only the return
        /// value and cursor parameters are passed.
        /// </summary>
        public static DataSet ReadPacketLoggingFromUserJIDDomains()
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(
                    TRACE_CATEGORY_PacketLogging,
                    _myType,
                    string.Format("Reading Database Packet Logging FromUserJID Domains"));
            }

            // Create Data Parameters
            int rowCount = 0;
            IDataParameter returnValue = daHelper.GetReturnValueParameter();
            // Each read procedure gets an output parameter named @pDatasetCursor, built by
            // GetOutputParameterForDataset rather than GetOutputParameter.
            IDataParameter outptDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            // Execute Stored Procedure
            DataSet dsResult = daHelper.ExecuteDataset(
                GetStoredProcName("ReadPacketLoggingFromUserJIDDomains"),
                ref rowCount,
                returnValue,
                outptDatasetCursor);

            // Name DataSet and DataTables
            dsResult.DataSetName = "Domains";
            // Renaming indexes Tables[0], so the result must hold at least one table; an empty
            // DataSet would throw IndexOutOfRangeException here.
            dsResult.Tables[0].TableName = "Domain";

            // These names are what the DataSet's XML output uses for its root and row elements,
            // for example Domains wrapping Domain rows.
            return dsResult;
        }

        /// <summary>
        /// Same shape as ReadPacketLoggingFromUserJIDDomains but for receivers of logged packets;
        /// the result carries the same Domains and Domain names, so callers can treat both lists
        /// alike.
        /// </summary>
        public static DataSet ReadPacketLoggingToUserJIDDomains()
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(
                    TRACE_CATEGORY_PacketLogging,
                    _myType,
                    string.Format("Reading Database Packet Logging ToUserJID Domains"));
            }

            // Create Data Parameters
            int rowCount = 0;
            IDataParameter returnValue = daHelper.GetReturnValueParameter();
            IDataParameter outptDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            // Execute Stored Procedure
            DataSet dsResult = daHelper.ExecuteDataset(
                GetStoredProcName("ReadPacketLoggingToUserJIDDomains"),
                ref rowCount,
                returnValue,
                outptDatasetCursor);

            // Name DataSet and DataTables
            dsResult.DataSetName = "Domains";
            dsResult.Tables[0].TableName = "Domain";

            return dsResult;
        }

        /// <summary>
        /// Third domain read with the same shape as the sender and receiver reads; only the
        /// operation name passed to GetStoredProcName differs.
        /// </summary>
        public static DataSet ReadPacketLoggingUserJIDDomains()
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(
                    TRACE_CATEGORY_PacketLogging,
                    _myType,
                    string.Format("Reading Database Packet Logging UserJID Domains"));
            }

            // Create Data Parameters
            int rowCount = 0;
            IDataParameter returnValue = daHelper.GetReturnValueParameter();
            IDataParameter outptDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            // Execute Stored Procedure
            DataSet dsResult = daHelper.ExecuteDataset(
                GetStoredProcName("ReadPacketLoggingUserJIDDomains"),
                ref rowCount,
                returnValue,
                outptDatasetCursor);

            // Name DataSet and DataTables
            dsResult.DataSetName = "Domains";
            dsResult.Tables[0].TableName = "Domain";

            return dsResult;
        }
        /// <summary>
        /// Lists the recipient rows for one audit record, returned as a BroadcastRecipients DataSet
        /// with a BroadcastRecipient table.
        /// </summary>
        public static DataSet ReadBroadcastRecipients(int packetAuditID)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(
                    TRACE_CATEGORY_PacketLogging,
                    _myType,
                    "Reading Database Broadcast Recipients for Given Criteria");
            }

            // Create Data Parameters
            int rowCount = 0;
            IDataParameter returnValue = daHelper.GetReturnValueParameter();
            // -1 is the sentinel for no ID: packetAuditID -1 sends DBNull, while 0 or any other
            // value is sent unchanged.
            IDataParameter inptPacketAuditID = daHelper.GetInputParameter(
                "@pPacketAuditID",
                DbType.Int32,
                packetAuditID.Equals(-1) ? DBNull.Value : (object)packetAuditID);
            IDataParameter outptDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            // Execute Stored Procedure
            DataSet dsResult = daHelper.ExecuteDataset(
                GetStoredProcName("ReadBroadcastRecipients"),
                ref rowCount,
                returnValue,
                inptPacketAuditID,
                outptDatasetCursor);

            // Name DataSet and DataTables
            dsResult.DataSetName = "BroadcastRecipients";
            // As in the other reads, this expects at least one table in the result.
            dsResult.Tables[0].TableName = "BroadcastRecipient";

            return dsResult;
        }
        /// <summary>
        /// Searches the audit log by any mix of criteria and returns one page as LoggedPackets and
        /// LoggedPacket. Each argument has an unset form sent as DBNull: -1 for type, size limits
        /// and max count; empty string for thread and JID parts; the Constants null date or time
        /// for dates; pageSize below 0 and pageNumber below 1. The two JID triples go as separate
        /// parameter sets numbered 1 and 2.
        /// </summary>
        public static DataSet ReadPacketLogging(
            int packetTypeID,
            string threadID,
            string userJIDDomain1,
            string userJIDNode1,
            string userJIDResource1,
            string userJIDDomain2,
            string userJIDNode2,
            string userJIDResource2,
            DateTime datePacketSentStartDate,
            DateTime datePacketSentEndDate,
            int packetMinSizeLimit,
            int packetMaxSizeLimit,
            int maxPacketsReturned,
            int pageSize,
            int pageNumber)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(
                    TRACE_CATEGORY_PacketLogging,
                    _myType,
                    "Reading Database Packet Logging for Given Criteria");
            }

            // Validate Parameters
            DataAccessHelper.ValidateParameterSize("threadID", threadID, Constants.ThreadIDSize);
            // Every search JID part, node and resource included, is checked against
            // ShortDomainValueSize rather than the node and resource sizes the write methods use.
            DataAccessHelper.ValidateParameterSize("userJIDDomain1", userJIDDomain1, Constants.ShortDomainValueSize);
            DataAccessHelper.ValidateParameterSize("userJIDNode1", userJIDNode1, Constants.ShortDomainValueSize);
            DataAccessHelper.ValidateParameterSize("userJIDResource1", userJIDResource1, Constants.ShortDomainValueSize);
            DataAccessHelper.ValidateParameterSize("userJIDDomain2", userJIDDomain2, Constants.ShortDomainValueSize);
            DataAccessHelper.ValidateParameterSize("userJIDNode2", userJIDNode2, Constants.ShortDomainValueSize);
            DataAccessHelper.ValidateParameterSize("userJIDResource2", userJIDResource2, Constants.ShortDomainValueSize);

            // Create Data Parameters
            int rowCount = 0;
            IDataParameter returnValue = daHelper.GetReturnValueParameter();
            // packetTypeID -1 sends DBNull; 0 is a real value here and equals
            // PacketTypeEnum.Other.
            IDataParameter inptPacketTypeID = daHelper.GetInputParameter(
                "@pPacketTypeID",
                DbType.Int32, 
                packetTypeID.Equals(-1) ? DBNull.Value : (object)packetTypeID);
            // Equals is called on threadID itself, so a null threadID throws
            // NullReferenceException; callers pass string.Empty to leave it unset. The same holds
            // for the six JID strings below.
            IDataParameter inptThreadID = daHelper.GetInputParameter(
                "@pThreadID",
                DbType.String,
                (!threadID.Equals(string.Empty) ? (object)threadID : DBNull.Value));
            // Non-empty values have '*' replaced with '%', the SQL LIKE wildcard, so 'conf*' is
            // sent as 'conf%'; an empty string is sent as DBNull.
            IDataParameter inptUserJIDDomain1 = daHelper.GetInputParameter(
                "@pUserJIDDomain1",
                DbType.String,
                !userJIDDomain1.Equals(string.Empty) ? (object)userJIDDomain1.Replace("*", "%") : DBNull.Value);
            IDataParameter inptUserJIDNode1 = daHelper.GetInputParameter(
                "@pUserJIDNode1",
                DbType.String,
                !userJIDNode1.Equals(string.Empty) ? (object)userJIDNode1.Replace("*", "%") : DBNull.Value);
            IDataParameter inptUserJIDResource1 = daHelper.GetInputParameter(
                "@pUserJIDResource1",
                DbType.String,
                !userJIDResource1.Equals(string.Empty) ? (object)userJIDResource1.Replace("*", "%") : DBNull.Value);
            IDataParameter inptUserJIDDomain2 = daHelper.GetInputParameter(
                "@pUserJIDDomain2",
                DbType.String,
                !userJIDDomain2.Equals(string.Empty) ? (object)userJIDDomain2.Replace("*", "%") : DBNull.Value);
            IDataParameter inptUserJIDNode2 = daHelper.GetInputParameter(
                "@pUserJIDNode2",
                DbType.String,
                !userJIDNode2.Equals(string.Empty) ? (object)userJIDNode2.Replace("*", "%") : DBNull.Value);
            IDataParameter inptUserJIDResource2 = daHelper.GetInputParameter(
                "@pUserJIDResource2",
                DbType.String,
                !userJIDResource2.Equals(string.Empty) ? (object)userJIDResource2.Replace("*", "%") : DBNull.Value);
            // Either Constants sentinel, the null date or the null time, counts as an unset start
            // date and is sent as DBNull; any other DateTime is sent as given.
            IDataParameter inptDatePacketSentStartDate = null;
            if ((datePacketSentStartDate.Equals(Constants.NullDateValue)) || (datePacketSentStartDate.Equals(Constants.NullTimeValue)))
            {
                inptDatePacketSentStartDate = daHelper.GetInputParameter("@pDatePacketSentStartDate", DbType.DateTime, DBNull.Value);
            }
            else
            {
                inptDatePacketSentStartDate = daHelper.GetInputParameter("@pDatePacketSentStartDate", DbType.DateTime, datePacketSentStartDate);
            }
            IDataParameter inptDatePacketSentEndDate = null;
            // The end date follows the same rule independently, so each bound can be set or left
            // unset on its own.
            if ((datePacketSentEndDate.Equals(Constants.NullDateValue)) || (datePacketSentEndDate.Equals(Constants.NullTimeValue)))
            {
                inptDatePacketSentEndDate = daHelper.GetInputParameter("@pDatePacketSentEndDate", DbType.DateTime, DBNull.Value);
            }
            else
            {
                inptDatePacketSentEndDate = daHelper.GetInputParameter("@pDatePacketSentEndDate", DbType.DateTime, datePacketSentEndDate);
            }
            // -1 is the only size sentinel; other negative values are sent as they are.
            IDataParameter inptPacketMinSizeLimit = daHelper.GetInputParameter(
                "@pPacketMinSizeLimit",
                DbType.Int32,
                packetMinSizeLimit.Equals(-1) ? DBNull.Value : (object)packetMinSizeLimit);
            IDataParameter inptPacketMaxSizeLimit = daHelper.GetInputParameter(
                "@pPacketMaxSizeLimit",
                DbType.Int32,
                packetMaxSizeLimit.Equals(-1) ? DBNull.Value : (object)packetMaxSizeLimit);
            // maxPacketsReturned uses the same -1 rule, separate from the paging values below.
            IDataParameter inptMaxPacketsReturned = daHelper.GetInputParameter(
                "@pMaxPacketsReturned", 
                DbType.Int32,
                maxPacketsReturned.Equals(-1) ? DBNull.Value : (object)maxPacketsReturned);
            // Paging uses range checks rather than -1: any negative pageSize becomes DBNull, but 0
            // is sent as 0.
            IDataParameter inptPageSize = daHelper.GetInputParameter(
                "@pPageSize",
                DbType.Int32,
                pageSize < 0 ? DBNull.Value : (object)pageSize);
            // Only page numbers from 1 up are sent as values: 0 or any negative becomes DBNull,
            // and 1 is sent as 1.
            IDataParameter inptPageNumber = daHelper.GetInputParameter(
                "@pPageNumber",
                DbType.Int32,
                pageNumber < 1 ? DBNull.Value : (object)pageNumber);
            IDataParameter outptDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            // Execute Stored Procedure
            DataSet dsResult = daHelper.ExecuteDataset(
                GetStoredProcName("ReadPacketLogging"),
                ref rowCount,
                returnValue,
                inptPacketTypeID,
                inptThreadID,
                inptUserJIDDomain1,
                inptUserJIDNode1,
                inptUserJIDResource1,
                inptUserJIDDomain2,
                inptUserJIDNode2,
                inptUserJIDResource2,
                inptDatePacketSentStartDate,
                inptDatePacketSentEndDate,
                inptPacketMinSizeLimit,
                inptPacketMaxSizeLimit,
                inptMaxPacketsReturned,
                inptPageSize,
                inptPageNumber,
                outptDatasetCursor);

            // Name DataSet and DataTables
            dsResult.DataSetName = "LoggedPackets";
            // Same names as ReadPacketLoggingById, so both results share one shape for callers.
            dsResult.Tables[0].TableName = "LoggedPacket";

            return dsResult;
        }

        /// <summary>
        /// Fetches one audit record by ID as LoggedPackets and LoggedPacket; -1 is sent as DBNull,
        /// as in ReadBroadcastRecipients.
        /// </summary>
        public static DataSet ReadPacketLoggingById(int packetAuditID)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(
                    TRACE_CATEGORY_PacketLogging,
                    _myType,
                    "Reading Database Packet Logging for Given Packet Audit Id");
            }

            // Create Data Parameters
            int rowCount = 0;
            IDataParameter returnValue = daHelper.GetReturnValueParameter();
            IDataParameter inptPacketAuditID = daHelper.GetInputParameter(
                "@pPacketAuditID",
                DbType.Int32,
                packetAuditID.Equals(-1) ? DBNull.Value : (object)packetAuditID);
            IDataParameter outptDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            // Execute Stored Procedure
            DataSet dsResult = daHelper.ExecuteDataset(
                GetStoredProcName("ReadPacketLoggingById"),
                ref rowCount,
                returnValue, 
                inptPacketAuditID,
                outptDatasetCursor);

            // Name DataSet and DataTables
            dsResult.DataSetName = "LoggedPackets";
            dsResult.Tables[0].TableName = "LoggedPacket";

            return dsResult;
        }

        #endregion

        #region Private Static Methods

        /// <summary>
        /// Maps a logical operation name to the procedure name for the datasource chosen by the
        /// inherited daHelperType. SQL Server names get a 'dbo.' schema prefix, PostgreSQL and
        /// MySQL use the bare name, and Oracle uses names qualified by the PKG_PACKET_LOGGING_PROCS
        /// package. An unknown method name yields string.Empty, and an unlisted datasource throws
        /// InvalidDataSourceException.
        /// </summary>
        private static string GetStoredProcName(string methodName)
        {
            string storedProcNamePrefix = string.Empty;
            DataSourcesEnum dataSource = daHelperType;

            // The prefix is set before the switch so the shared SQL Server, PostgreSQL and MySQL
            // branch can build every name with one expression.
            if (dataSource == DataSourcesEnum.MSSQLServer)
            {
                storedProcNamePrefix = "dbo.";
            }
            else
            {
                storedProcNamePrefix = string.Empty;
            }

            // For example, ReadPacketLogging on SQL Server returns
            // 'dbo.PRC_ReadPacketLoggingWithPaging', and on MySQL it returns
            // 'PRC_ReadPacketLoggingWithPaging'.
            switch (dataSource)
            {
                case DataSourcesEnum.MSSQLServer:
                case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
                    {
                        switch (methodName)
                        {
                            // Each case string must match what the public methods pass exactly, or
                            // the lookup falls through to default.
                            case "CreatePacketLogging":
                                return storedProcNamePrefix + "PRC_InsertPacketLogging";
                            case "UpdatePacketLogging":
                                return storedProcNamePrefix + "PRC_UpdatePacketLogging";
                            case "DeletePacketLogging":
                                return storedProcNamePrefix + "PRC_DeletePacketLogging";
                            case "ReadPacketLoggingFromUserJIDDomains":
                                return storedProcNamePrefix + "PRC_ReadPacketLoggingFromUserJIDDomains";
                            case "ReadPacketLoggingToUserJIDDomains":
                                return storedProcNamePrefix + "PRC_ReadPacketLoggingToUserJIDDomains";
                            case "ReadPacketLoggingUserJIDDomains":
                                return storedProcNamePrefix + "PRC_ReadPacketLoggingUserJIDDomains";
                            case "ReadPacketLogging":
                                // ReadPacketLogging maps to a paging procedure, which fits the
                                // pageSize and pageNumber parameters it sends.
                                return storedProcNamePrefix + "PRC_ReadPacketLoggingWithPaging";
                            case "ReadPacketLoggingById":
                                return storedProcNamePrefix + "PRC_ReadPacketLoggingByID";
                            case "ReadBroadcastRecipients":
                                return storedProcNamePrefix + "PRC_ReadBroadcastRecipients";
                            case "CreateBroadcastRecipient":
                                return storedProcNamePrefix + "PRC_InsertBroadcastRecipient";
                            // Unknown names return string.Empty here rather than throwing.
                            default:
                                return string.Empty;
                        }
                    }
                // Oracle names carry a package prefix instead of 'dbo.', and several use shortened
                // forms such as PRC_ReadPackLogWithPaging.
                case DataSourcesEnum.Oracle:
                    {
                        switch (methodName)
                        {
                            case "CreatePacketLogging":
                                return "PKG_PACKET_LOGGING_PROCS.PRC_InsPacketLogging";
                            case "UpdatePacketLogging":
                                return "PKG_PACKET_LOGGING_PROCS.PRC_UpdPacketLogging";
                            case "DeletePacketLogging":
                                return "PKG_PACKET_LOGGING_PROCS.PRC_DelPacketLogging";
                            case "ReadPacketLoggingFromUserJIDDomains":
                                return "PKG_PACKET_LOGGING_PROCS.PRC_ReadPackLogFromJIDDomains";
                            case "ReadPacketLoggingToUserJIDDomains":
                                return "PKG_PACKET_LOGGING_PROCS.PRC_ReadPackLogToJIDDomains";
                            case "ReadPacketLoggingUserJIDDomains":
                                return "PKG_PACKET_LOGGING_PROCS.PRC_ReadPackLogJIDDomains";
                            case "ReadPacketLogging":
                                return "PKG_PACKET_LOGGING_PROCS.PRC_ReadPackLogWithPaging";
                            case "ReadPacketLoggingById":
                                return "PKG_PACKET_LOGGING_PROCS.PRC_ReadPacketLoggingByID";
                            default:
                                return string.Empty;
                        }
                    }
                // Any other DataSourcesEnum value throws with the requested operation name; this
                // is the only throw in the method.
                default:
                    throw new InvalidDataSourceException(methodName);
            }
        }

        #endregion
    }

    #endregion
}
