using System;
using System.Data;

using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data
{
  /// <summary>
  /// Abstracts all the data aspects of message history.
  /// </summary>
  [Traceable(TraceLevel.Verbose)]
  public class MessageHistoryData : MUCDataAccessLibraryBase
  {
    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    private MessageHistoryData() { }
    #endregion

    #region Constants
    private const string TRACE_CATEGORY_MUC_MessageHistory = "MUC_Data_MessageHistory";
    private const string TRACE_CATEGORY_MUC_MessageLogging = "MUC_Data_MessageLogging";
    #endregion

    /// <summary>
    /// Type handed to every trace call so that trace output is attributed to this class; it is
    /// static because every member of the class is static.
    /// </summary>
    private static Type _myType = typeof(MessageHistoryData);

    /// <summary>
    /// Message types are used to quickly differentiate between different types
    /// of messages in the Database
    /// </summary>
    public enum MessageTypes
    {
      GroupChat         = 101,
      Invitation        = 102,
      DeclineInvitation = 103,
      ChangeSubject     = 104
    }

    #region Public Static Methods
    /// <summary>
    /// Create a new MUC Message History
    /// </summary>
    /// <param name="messageTypeID">the type of message stored.  This is approximately the stanza type.</param>
    /// <param name="roomID">the room this history is being collected for, we do not use the jid because this allows quick changes of jids</param>
    /// <param name="fromJID">the message sender</param>
    /// <param name="toJID">the message recipient</param>
    /// <param name="dateMessageSent">the requested time at which the message was sent</param>
    /// <param name="continued">whether the full message data is stored in this version, or whether other messages contain pieces of the whole</param>
    /// <param name="messageSize">the total size of the initial message</param>
    /// <param name="messageXML">the xml of the message</param>
    /// <returns>the number of rows affected</returns>
    public static int CreateMessageHistory(
      int messageTypeID,
      int roomID,
      string fromJID,
      string toJID,
      DateTime dateMessageSent,
      bool continued,
      int messageSize,
      string messageXML)
    {
      if (WTrace.TraceEnabled)
      {
        WTrace.TraceVerbose(TRACE_CATEGORY_MUC_MessageHistory, _myType, String.Format("Creating new Database MUC Message History for Room: {0}", roomID));
      }

      // Both addresses are checked against the 200-character limit before any parameter is built,
      // so an overlong value stops the call before the database is reached.
      DataAccessHelper.ValidateParameterSize("fromJID", fromJID, 200);
      DataAccessHelper.ValidateParameterSize("toJID", toJID, 200);

      IDataParameter returnValueParam       = daHelper.GetReturnValueParameter();
      IDataParameter messageTypeIDParam     = daHelper.GetInputParameter("@pMessageTypeID",      DbType.Int32,      messageTypeID);
      IDataParameter roomIDParam            = daHelper.GetInputParameter("@pRoomID",             DbType.Int32,      roomID);
      IDataParameter fromJIDParam           = daHelper.GetInputParameter("@pFromJID",            DbType.String,     fromJID);
      IDataParameter toJIDParam             = daHelper.GetInputParameter("@pToJID",              DbType.String,     toJID);
      IDataParameter dateMessageSentParam   = daHelper.GetInputParameter("@pDateMessageSent",    DbType.DateTime,   dateMessageSent);
      IDataParameter continuedParam         = daHelper.GetInputParameter("@pContinued",          DbType.Boolean,    continued);
      IDataParameter messageSizeParam       = daHelper.GetInputParameter("@pMessageSize",        DbType.Int32,      messageSize);
      // The extra true argument is passed only for the message XML, the one field that can be far
      // longer than the address fields.
      IDataParameter messageXMLParam        = daHelper.GetInputParameter("@pMessageXML",         DbType.String,     messageXML, true);
      // The procedure fills in the new row's identifier here, but this method returns only the row
      // count and never reads the value back.
      IDataParameter messageHistoryIDParam  = daHelper.GetOutputParameter("@pMessageHistoryID",  DbType.Int32);

      int affectedRows = daHelper.ExecuteNonQuery(
        GetStoredProcName("CreateMessageHistory"),
        returnValueParam,
        messageTypeIDParam,
        roomIDParam,
        fromJIDParam,
        toJIDParam,
        dateMessageSentParam,
        continuedParam,
        messageSizeParam,
        messageXMLParam,
        messageHistoryIDParam);

      // If no row is affected the insert is treated as failed and an exception is thrown, so a
      // successful call always returns a count of at least one.
      if (affectedRows == 0)
      {
        throw new StoredProcedureArgumentException("CreateMessageHistory");
      }

      return affectedRows;
    }

    /// <summary>
    /// Update an existing MUC Message History
    /// </summary>
    /// <param name="messageHistoryID">the unique id of the history item</param>
    /// <param name="messageTypeID">the type of message stored.  This is approximately the stanza type.</param>
    /// <param name="roomID">the room this history is being collected for, we do not use the jid because this allows quick changes of jids</param>
    /// <param name="fromJID">the message sender</param>
    /// <param name="toJID">the message recipient</param>
    /// <param name="dateMessageSent">the requested time at which the message was sent</param>
    /// <param name="continued">whether the full message data is stored in this version, or whether other messages contain pieces of the whole</param>
    /// <param name="messageSize">the total size of the initial message</param>
    /// <param name="messageXML">the xml of the message</param>
    /// <returns>the number of rows affected</returns>
    public static int UpdateMessageHistory(
      int messageHistoryID,
      int messageTypeID,
      int roomID,
      string fromJID,
      string toJID,
      DateTime dateMessageSent,
      bool continued,
      int messageSize,
      string messageXML)
    {
      if (WTrace.TraceEnabled)
      {
        WTrace.TraceVerbose(TRACE_CATEGORY_MUC_MessageHistory, _myType, String.Format("Updating Database MUC Message History: {0}", messageHistoryID));
      }

      // These are the same 200-character address limits that the create call applies, so a row
      // that passed at insert time also passes here.
      DataAccessHelper.ValidateParameterSize("fromJID", fromJID, 200);
      DataAccessHelper.ValidateParameterSize("toJID", toJID, 200);

      IDataParameter returnValueParam       = daHelper.GetReturnValueParameter();
      IDataParameter messageHistoryIDParam  = daHelper.GetInputParameter("@pMessageHistoryID",   DbType.Int32,      messageHistoryID);
      IDataParameter messageTypeIDParam     = daHelper.GetInputParameter("@pMessageTypeID",      DbType.Int32,      messageTypeID);
      IDataParameter roomIDParam            = daHelper.GetInputParameter("@pRoomID",             DbType.Int32,      roomID);
      IDataParameter fromJIDParam           = daHelper.GetInputParameter("@pFromJID",            DbType.String,     fromJID);
      IDataParameter toJIDParam             = daHelper.GetInputParameter("@pToJID",              DbType.String,     toJID);
      IDataParameter dateMessageSentParam   = daHelper.GetInputParameter("@pDateMessageSent",    DbType.DateTime,   dateMessageSent);
      IDataParameter continuedParam         = daHelper.GetInputParameter("@pContinued",          DbType.Boolean,    continued);
      IDataParameter messageSizeParam       = daHelper.GetInputParameter("@pMessageSize",        DbType.Int32,      messageSize);
      IDataParameter messageXMLParam        = daHelper.GetInputParameter("@pMessageXML",         DbType.String,     messageXML, true);

      int affectedRows = daHelper.ExecuteNonQuery(
        GetStoredProcName("UpdateMessageHistory"),
        returnValueParam,
        messageHistoryIDParam,
        messageTypeIDParam,
        roomIDParam,
        fromJIDParam,
        toJIDParam,
        dateMessageSentParam,
        continuedParam,
        messageSizeParam,
        messageXMLParam);

      // Zero rows usually means that no history row has this messageHistoryID; the call throws in
      // that case instead of returning zero.
      if (affectedRows == 0)
      {
        throw new StoredProcedureArgumentException("UpdateMessageHistory");
      }

      return affectedRows;
    }

    /// <summary>
    /// Delete a MUC Message History
    /// </summary>
    /// <param name="messageHistoryID">the unique id of the history item</param>
    /// <returns>the number of rows affected</returns>
    public static int DeleteMessageHistory(int messageHistoryID)
    {
      if (WTrace.TraceEnabled)
      {
        WTrace.TraceVerbose(TRACE_CATEGORY_MUC_MessageHistory, _myType, String.Format("Deleting Database MUC Message History: {0}", messageHistoryID));
      }

      IDataParameter returnValueParam       = daHelper.GetReturnValueParameter();
      IDataParameter messageHistoryIDParam  = daHelper.GetInputParameter("@pMessageHistoryID",  DbType.Int32,      messageHistoryID);


      int affectedRows = daHelper.ExecuteNonQuery(
        GetStoredProcName("DeleteMessageHistory"),
        returnValueParam,
        messageHistoryIDParam);

      // Deleting an identifier that does not exist, or one that was already deleted, throws here,
      // so a second delete of the same row is not a silent no-op.
      if (affectedRows == 0)
      {
        throw new StoredProcedureArgumentException("DeleteMessageHistory");
      }

      return affectedRows;
    }

    /// <summary>
    /// Deletes the specified number of messages from the specified room
    /// </summary>
    /// <param name="roomID">the room messages are being deleted from</param>
    /// <param name="maxMessages">the number of messages to delete</param>
    /// <returns>the number of rows affected</returns>
    public static int DeleteMessageHistoryByRoom(int roomID, int maxMessages)
    {
      if (WTrace.TraceEnabled)
      {
        WTrace.TraceVerbose(TRACE_CATEGORY_MUC_MessageHistory, _myType, String.Format("Deleting Database MUC Message History for Room: {0}", roomID));
      }

      IDataParameter returnValueParam  = daHelper.GetReturnValueParameter();
      IDataParameter roomIDParam       = daHelper.GetInputParameter("@pRoomID", DbType.Int32, roomID);
      IDataParameter maxMessagesParam  = daHelper.GetInputParameter("@pMaxMessages", DbType.Int32, maxMessages);


      // This is the only write method with no zero-row check, so a room with nothing to trim
      // returns 0 and does not throw.
      return daHelper.ExecuteNonQuery(
        GetStoredProcName("DeleteMessageHistoryByRoom"),
        returnValueParam,
        roomIDParam,
        maxMessagesParam);
    }

    /// <summary>
    /// Returns a set of results containing a list of Histories for the given room
    /// </summary>
    /// <param name="roomID">the room to get history from</param>
    /// <param name="maxMessagesReturned">the maximum number of messages to return, -1 if unlimited</param>
    /// <param name="maxCharactersReturned">the maximum number of characters to return, -1 if unlimited</param>
    /// <param name="secondsAgo">the number of seconds ago we wish to return history messages after, -1 if unlimited</param>
    /// <param name="sinceDate">the datetime we request history messages after</param>
    /// <returns>a reader over the message history resultsets returned by the stored procedure</returns>
    public static IDataReader ReadMessageHistory(
      int roomID,
      int maxMessagesReturned,
      int maxCharactersReturned,
      int secondsAgo,
      DateTime sinceDate)
    {
      if (WTrace.TraceEnabled)
      {
        WTrace.TraceVerbose(TRACE_CATEGORY_MUC_MessageHistory, _myType, String.Format("Reading Database MUC Message History for Room: {0}", roomID));
      }

      IDataParameter returnValueParam                 = daHelper.GetReturnValueParameter();
      IDataParameter roomIDParam                      = daHelper.GetInputParameter("@pRoomID",                    DbType.Int32,     roomID);
      // The value -1 means "no limit" and is sent as DBNull, so the procedure receives NULL rather
      // than -1; any other negative value is passed through unchanged.
      IDataParameter maxMessagesReturnedParam         = daHelper.GetInputParameter("@pMaxMessagesReturned",       DbType.Int32,     maxMessagesReturned.Equals(-1)         ? DBNull.Value : (object) maxMessagesReturned);
      IDataParameter maxCharactersReturnedParam       = daHelper.GetInputParameter("@pMaxCharactersReturned",     DbType.Int32,     maxCharactersReturned.Equals(-1)       ? DBNull.Value : (object) maxCharactersReturned);
      IDataParameter secondsAgoParam                  = daHelper.GetInputParameter("@pSecondsAgo",                DbType.Int32,     secondsAgo.Equals(-1)                  ? DBNull.Value : (object) secondsAgo);
      // The sentinel Constants.NullDateValue plays the same role for dates as -1 does for the
      // integer limits, and is sent as NULL.
      IDataParameter sinceDateParam                   = daHelper.GetInputParameter("@pSinceDate",                 DbType.DateTime,  sinceDate.Equals(Constants.NullDateValue) ? DBNull.Value : (object) sinceDate);
      // A cursor output parameter is included for every database type, because on some providers
      // the result set comes back through a cursor and not as a plain select.
      IDataParameter cursorParam                      = daHelper.GetOutputParameterForDataset("@pDatasetCursor");


      // The caller owns the returned reader and must dispose it, because this method neither
      // closes nor wraps it.
      IDataReader rd = daHelper.ExecuteReader(
        GetStoredProcName("ReadMessageHistory"),
        returnValueParam,
        roomIDParam,
        maxMessagesReturnedParam,
        maxCharactersReturnedParam,
        secondsAgoParam,
        sinceDateParam,
        cursorParam);

      // The reader is returned open and still unread, so any failure inside the procedure shows up
      // when the caller reads from it.
      return rd;
    }

    /// <summary>
    /// Creates a Message Logging Entry
    /// </summary>
    /// <param name="messageTypeID">the type of message stored.  This is approximately the stanza type.</param>
    /// <param name="fromRealJID">the real jid of the stanza sender</param>
    /// <param name="fromOccupantJID">the occupant jid of the stanza sender</param>
    /// <param name="toJID">the message recipient</param>
    /// <param name="dateMessageSent">the requested time at which the message was sent</param>
    /// <param name="messageSize">the total size of the initial message, in terms of number of bytes</param>
    /// <param name="messageXML">the xml of the message</param>
    /// <returns>the number of rows affected</returns>
    public static int CreateMessageLogging(
      int messageTypeID,
      string fromRealJID,
      string fromOccupantJID,
      string toJID,
      DateTime dateMessageSent,
      int messageSize,
      string messageXML)
    {
      if (WTrace.TraceEnabled)
      {
        WTrace.TraceVerbose(TRACE_CATEGORY_MUC_MessageLogging, _myType, String.Format("Creating new Database MUC Message Logging for RealJID: {0}", fromRealJID));
      }

      // Each address may be up to 200 characters on its own.
      DataAccessHelper.ValidateParameterSize("fromRealJID", fromRealJID, 200);
      DataAccessHelper.ValidateParameterSize("fromOccupantJID", fromOccupantJID, 200);
      DataAccessHelper.ValidateParameterSize("toJID", toJID, 200);
      // The three addresses together are also capped at 396 characters, so all three at the 200
      // maximum (600 in total) fail this check even though each passes alone.
      DataAccessHelper.ValidateMultiParameterSize(
       "fromRealJID", "fromOccupantJID", "toJID", 
        fromRealJID, fromOccupantJID, toJID, 
        396);

      IDataParameter returnValueParam       = daHelper.GetReturnValueParameter();
      IDataParameter messageTypeIDParam     = daHelper.GetInputParameter("@pMessageTypeID",      DbType.Int32,      messageTypeID);
      IDataParameter fromRealJIDParam       = daHelper.GetInputParameter("@pFromRealJID",        DbType.String,     fromRealJID);
      IDataParameter fromOccupantJIDParam   = daHelper.GetInputParameter("@pFromOccupantJID",    DbType.String,     fromOccupantJID);
      IDataParameter toJIDParam             = daHelper.GetInputParameter("@pToJID",              DbType.String,     toJID);
      IDataParameter dateMessageSentParam   = daHelper.GetInputParameter("@pDateMessageSent",    DbType.DateTime,   dateMessageSent);
      IDataParameter messageSizeParam       = daHelper.GetInputParameter("@pMessageSize",        DbType.Int32,      messageSize);
      IDataParameter messageXMLParam        = daHelper.GetInputParameter("@pMessageXML",         DbType.String,     messageXML, true);
      // The generated logging identifier is written to this output parameter but is not returned
      // to the caller.
      IDataParameter messageLoggingIDParam  = daHelper.GetOutputParameter("@pMessageLoggingID",  DbType.Int32);

      int affectedRows = daHelper.ExecuteNonQuery(
        GetStoredProcName("CreateMessageLogging"),
        returnValueParam,
        messageTypeIDParam,
        fromRealJIDParam,
        fromOccupantJIDParam,
        toJIDParam,
        dateMessageSentParam,
        messageSizeParam,
        messageXMLParam,
        messageLoggingIDParam);

      // Zero affected rows means the insert failed and raises an exception, the same rule the
      // history insert follows.
      if (affectedRows == 0)
      {
        throw new StoredProcedureArgumentException("CreateMessageLogging");
      }

      return affectedRows;
    }

    /// <summary>
    /// Update an existing MUC Message Logging
    /// </summary>
    /// <param name="messageLoggingID">the unique id of the message logging item</param>
    /// <param name="messageTypeID">the type of message stored.  This is approximately the stanza type.</param>
    /// <param name="fromRealJID">the real jid of the stanza sender</param>
    /// <param name="fromOccupantJID">the occupant jid of the stanza sender</param>
    /// <param name="toJID">the message recipient</param>
    /// <param name="dateMessageSent">the requested time at which the message was sent</param>
    /// <param name="messageSize">the total size of the initial message</param>
    /// <param name="messageXML">the xml of the message</param>
    /// <returns>the number of rows affected</returns>
    public static int UpdateMessageLogging(
      int messageLoggingID,
      int messageTypeID,
      string fromRealJID,
      string fromOccupantJID,
      string toJID,
      DateTime dateMessageSent,
      int messageSize,
      string messageXML)
    {
      if (WTrace.TraceEnabled)
      {
        WTrace.TraceVerbose(TRACE_CATEGORY_MUC_MessageLogging, _myType, String.Format("Updating Database MUC Message Logging: {0}", messageLoggingID));
      }

      DataAccessHelper.ValidateParameterSize("fromRealJID", fromRealJID, 200);
      DataAccessHelper.ValidateParameterSize("fromOccupantJID", fromOccupantJID, 200);
      DataAccessHelper.ValidateParameterSize("toJID", toJID, 200);

      // The same combined cap of 396 characters applies as on create, so an update can never store
      // an address set that create would have rejected.
      DataAccessHelper.ValidateMultiParameterSize(
       "fromRealJID", "fromOccupantJID", "toJID", 
        fromRealJID, fromOccupantJID, toJID, 
        396);

      IDataParameter returnValueParam       = daHelper.GetReturnValueParameter();
      IDataParameter messageLoggingIDParam  = daHelper.GetInputParameter("@pMessageLoggingID",   DbType.Int32,      messageLoggingID);
      IDataParameter messageTypeIDParam     = daHelper.GetInputParameter("@pMessageTypeID",      DbType.Int32,      messageTypeID);
      IDataParameter fromRealJIDParam       = daHelper.GetInputParameter("@pFromRealJID",        DbType.String,     fromRealJID);
      IDataParameter fromOccupantJIDParam   = daHelper.GetInputParameter("@pFromOccupantJID",    DbType.String,     fromOccupantJID);
      IDataParameter toJIDParam             = daHelper.GetInputParameter("@pToJID",              DbType.String,     toJID);
      IDataParameter dateMessageSentParam   = daHelper.GetInputParameter("@pDateMessageSent",    DbType.DateTime,   dateMessageSent);
      IDataParameter messageSizeParam       = daHelper.GetInputParameter("@pMessageSize",        DbType.Int32,      messageSize);
      IDataParameter messageXMLParam        = daHelper.GetInputParameter("@pMessageXML",         DbType.String,     messageXML, true);

      int affectedRows = daHelper.ExecuteNonQuery(
        GetStoredProcName("UpdateMessageLogging"),
        returnValueParam,
        messageLoggingIDParam,
        messageTypeIDParam,
        fromRealJIDParam,
        fromOccupantJIDParam,
        toJIDParam,
        dateMessageSentParam,
        messageSizeParam,
        messageXMLParam);

      // If no logging row has this messageLoggingID, the call throws instead of returning zero.
      if (affectedRows == 0)
      {
        throw new StoredProcedureArgumentException("UpdateMessageLogging");
      }

      return affectedRows;
    }

    /// <summary>
    /// Delete a MUC Message Logging
    /// </summary>
    /// <param name="messageLoggingID">the unique id of the message logging item</param>
    /// <returns>the number of rows affected</returns>
    public static int DeleteMessageLogging(int messageLoggingID)
    {
      if (WTrace.TraceEnabled)
      {
        WTrace.TraceVerbose(TRACE_CATEGORY_MUC_MessageLogging, _myType, String.Format("Deleting Database MUC Message Logging: {0}", messageLoggingID));
      }

      IDataParameter returnValueParam       = daHelper.GetReturnValueParameter();
      IDataParameter messageLoggingIDParam  = daHelper.GetInputParameter("@pMessageLoggingID",  DbType.Int32,      messageLoggingID);


      int affectedRows = daHelper.ExecuteNonQuery(
        GetStoredProcName("DeleteMessageLogging"),
        returnValueParam,
        messageLoggingIDParam);

      // Deleting a logging row that is missing or already deleted throws, just as the history
      // delete does.
      if (affectedRows == 0)
      {
        throw new StoredProcedureArgumentException("DeleteMessageLogging");
      }

      return affectedRows;
    }

    /// <summary>
    /// A transaction aware procedure to insert messages into both
    /// the Message History and Logging Database Tables.
    /// </summary>
    /// <param name="messageTypeID">the type of message stored.  This is approximately the stanza type.</param>
    /// <param name="roomID">the room this history is being collected for, we do not use the jid because this allows quick changes of jids</param>
    /// <param name="fromRealJID">the sender of the history message</param>
    /// <param name="fromOccupantJID">the occupant id of the sender of the history message.  May be the same as fromJID.</param>
    /// <param name="toJID">the recipient of the history message</param>
    /// <param name="dateMessageSent">the requested time at which the message was sent</param>
    /// <param name="continued">whether the full message data is stored in this version, or whether other messages contain pieces of the whole</param>
    /// <param name="messageSize">the total size of the initial message, in number of bytes</param>
    /// <param name="messageXML">the xml of the message</param>
    /// <returns>the number of rows affected</returns>
    public static int AddMessageHistoryAndLogging(
      int messageTypeID,
      int roomID,
      string fromRealJID,
      string fromOccupantJID,
      string toJID,
      DateTime dateMessageSent,
      bool continued,
      int messageSize,
      string messageXML)
    {
      if (WTrace.TraceEnabled)
      {
        WTrace.TraceVerbose(TRACE_CATEGORY_MUC_MessageHistory, _myType, String.Format("Creating new Database MUC Message History and Message Logging for Room: {0}", roomID));
      }

      // These checks are the union of the history and logging checks: 200 characters per address
      // plus the combined 396-character cap. The stored history row's sender is fromRealJID, whose
      // length is already covered here.
      DataAccessHelper.ValidateParameterSize("fromRealJID", fromRealJID, 200);
      DataAccessHelper.ValidateParameterSize("fromOccupantJID", fromOccupantJID, 200);
      DataAccessHelper.ValidateParameterSize("toJID", toJID, 200);

      DataAccessHelper.ValidateMultiParameterSize(
       "fromRealJID", "fromOccupantJID", "toJID", 
        fromRealJID, fromOccupantJID, toJID, 
        396);

      IDataParameter returnValueParam       = daHelper.GetReturnValueParameter();
      IDataParameter messageTypeIDParam     = daHelper.GetInputParameter("@pMessageTypeID",     DbType.Int32,     messageTypeID);
      IDataParameter roomIDParam            = daHelper.GetInputParameter("@pRoomID",            DbType.Int32,     roomID);
      IDataParameter fromRealJIDParam       = daHelper.GetInputParameter("@pFromRealJID",       DbType.String,    fromRealJID);
      IDataParameter fromOccupantJIDParam   = daHelper.GetInputParameter("@pFromOccupantJID",   DbType.String,    fromOccupantJID);
      IDataParameter toJIDParam             = daHelper.GetInputParameter("@pToJID",             DbType.String,    toJID);
      IDataParameter dateMessageSentParam   = daHelper.GetInputParameter("@pDateMessageSent",   DbType.DateTime,  dateMessageSent);
      IDataParameter continuedParam         = daHelper.GetInputParameter("@pContinued",         DbType.Boolean,   continued);
      IDataParameter messageSizeParam       = daHelper.GetInputParameter("@pMessageSize",       DbType.Int32,     messageSize);
      IDataParameter messageXMLParam        = daHelper.GetInputParameter("@pMessageXML",        DbType.String,    messageXML, true);

      // A single procedure call writes both the history row and the logging row, so the two
      // inserts succeed or fail together inside the database and never half-way from this side.
      int affectedRows = daHelper.ExecuteNonQuery(
        GetStoredProcName("AddMessageHistoryAndLogging"),
        returnValueParam,
        messageTypeIDParam,
        roomIDParam,
        fromRealJIDParam,
        fromOccupantJIDParam,
        toJIDParam,
        dateMessageSentParam,
        continuedParam,
        messageSizeParam,
        messageXMLParam);

      // Here the row count covers both inserts together, so a nonzero result does not show that
      // each table got its row.
      if (affectedRows == 0)
      {
        throw new StoredProcedureArgumentException("AddMessageHistoryAndLogging");
      }

      return affectedRows;
    }
    #endregion //Public Static Methods

    #region Private Methods
    /// <summary>
    /// The caller passes a method name as a key, and this function maps it to a database-specific
    /// procedure name; each key must exactly match a case below.
    /// </summary>
    private static string GetStoredProcName(string methodName)
    {
      // Only SQL Server procedure names carry the "dbo." schema prefix; PostgreSQL and MySQL use
      // the bare name, for example "PRC_MUC_ReadMessageHistory".
      string prefix = (daHelperType == DataSourcesEnum.MSSQLServer) ? "dbo." : String.Empty;

      switch (daHelperType)
      {
        case DataSourcesEnum.MSSQLServer:
        case DataSourcesEnum.PostgreSQL:
        case DataSourcesEnum.MySQL:
        {
          switch (methodName)
          {
            case "CreateMessageHistory":            { return prefix + "PRC_MUC_InsertMessageHistory";            }
            case "UpdateMessageHistory":            { return prefix + "PRC_MUC_UpdateMessageHistory";            }
            case "DeleteMessageHistory":            { return prefix + "PRC_MUC_DeleteMessageHistory";            }
            case "DeleteMessageHistoryByRoom":      { return prefix + "PRC_MUC_DeleteMessageHistoryByRoom";      }
            case "ReadMessageHistory":              { return prefix + "PRC_MUC_ReadMessageHistory";              }
            case "CreateMessageLogging":            { return prefix + "PRC_MUC_InsertMessageLogging";            }
            case "UpdateMessageLogging":            { return prefix + "PRC_MUC_UpdateMessageLogging";            }
            case "DeleteMessageLogging":            { return prefix + "PRC_MUC_DeleteMessageLogging";            }
            case "AddMessageHistoryAndLogging":     { return prefix + "PRC_MUC_InsertMessageHistoryAndLogging";  }
          }

          break;
        }
        // Oracle names are package-qualified and shortened, for example "Ins" and "Hist", and
        // "AddMessageHistoryAndLogging" sits in the logging package rather than the history
        // package.
        case DataSourcesEnum.Oracle:
        {
          switch (methodName)
          {
            case "CreateMessageHistory":            { return "PKG_MUC_MESSAGE_HISTORY_PROCS.PRC_MUC_InsMessageHistory";     }
            case "UpdateMessageHistory":            { return "PKG_MUC_MESSAGE_HISTORY_PROCS.PRC_MUC_UpdMessageHistory";     }
            case "DeleteMessageHistory":            { return "PKG_MUC_MESSAGE_HISTORY_PROCS.PRC_MUC_DelMessageHistory";     }
            case "DeleteMessageHistoryByRoom":      { return "PKG_MUC_MESSAGE_HISTORY_PROCS.PRC_MUC_DelMessageHistByRoom";  }
            case "ReadMessageHistory":              { return "PKG_MUC_MESSAGE_HISTORY_PROCS.PRC_MUC_ReadMessageHistory";    }
            case "CreateMessageLogging":            { return "PKG_MUC_MESSAGE_LOGGING_PROCS.PRC_MUC_InsMessageLogging";     }
            case "UpdateMessageLogging":            { return "PKG_MUC_MESSAGE_LOGGING_PROCS.PRC_MUC_UpdMessageLogging";     }
            case "DeleteMessageLogging":            { return "PKG_MUC_MESSAGE_LOGGING_PROCS.PRC_MUC_DelMessageLogging";     }
            case "AddMessageHistoryAndLogging":     { return "PKG_MUC_MESSAGE_LOGGING_PROCS.PRC_MUC_InsMessageHistAndLog";  }
          }

          break;
        }
        // A database type with no mapping throws before any parameters are sent.
        default:
        {
          throw new InvalidDataSourceException(methodName);
        }
      }

      // This point is reached only when a supported database type gets an unknown key; the empty
      // name is then handed on to the command call.
      return String.Empty;
    }
    #endregion //Private Methods

  }
}
