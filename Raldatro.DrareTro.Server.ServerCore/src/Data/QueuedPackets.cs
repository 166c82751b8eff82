using System;
using System.Data;

using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
	/// <summary>
	/// This class handles calling the stored procedures for queued packets
	/// </summary>
	/// <remarks>this class explicitly uses a database only and can not be configured</remarks>
    [Traceable(TraceLevel.Info)]
	public class QueuedPackets : DataAccessLibraryBase
	{
		#region Trace Categories
        private const string TRACE_CATEGORY_QueuedPackets = "Server_Data_QueuedPackets";
		#endregion

        private static Type _myType = typeof(QueuedPackets);
		#region Public Methods

		/// <summary>
		/// Creates the queued packet.
		/// </summary>
		/// <param name="packetTypeID">The packet type ID.</param>
		/// <param name="fromUserJID">From user JID.</param>
		/// <param name="toUserJID">To user JID.</param>
		/// <param name="datePacketQueued">The date packet queued.</param>
		/// <param name="packetSize">Size of the packet.</param>
		/// <param name="packetXML">The packet XML.</param>
		/// <returns></returns>
		public static int CreateQueuedPacket(int packetTypeID, string fromUserJID, 
			string toUserJID, DateTime datePacketQueued, int packetSize, string packetXML)
		{
            if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY_QueuedPackets, _myType, "Creating new Database Queued Packet to UserJID: {0}", toUserJID);

			DataAccessHelper.ValidateParameterSize ("fromUserJIDFull",fromUserJID, Constants.UserJIDFullSize);
			DataAccessHelper.ValidateParameterSize ("toUserJIDFull",toUserJID, Constants.UserJIDFullSize);
			

			IDataParameter returnValueParam = daHelper.GetReturnValueParameter(); 
			IDataParameter packetTypeIDParam = daHelper.GetInputParameter ("@pPacketTypeID", DbType.Int32, packetTypeID);
			IDataParameter fromUserJIDParam = daHelper.GetInputParameter ("@pFromUserJID", DbType.String, fromUserJID);
			IDataParameter toUserJIDParam = daHelper.GetInputParameter ("@pToUserJID", DbType.String, toUserJID);
			IDataParameter datePacketQueuedParam = daHelper.GetInputParameter ("@pDatePacketQueued", DbType.DateTime, datePacketQueued);
			IDataParameter packetSizeParam = daHelper.GetInputParameter ("@pPacketSize", DbType.Int32, packetSize);
			IDataParameter packetXMLParam = daHelper.GetInputParameter ("@pPacketXML", DbType.String, packetXML, true);
			IDataParameter queuedPacketIDParam = daHelper.GetOutputParameter ("@pQueuedPacketID", DbType.Int32);
			
			int returnValue = daHelper.ExecuteNonQuery (QueuedPackets.GetStoredProcName("CreateQueuedPacket"), 
				returnValueParam, packetTypeIDParam, fromUserJIDParam, toUserJIDParam, datePacketQueuedParam, packetSizeParam, packetXMLParam, queuedPacketIDParam);
      if (returnValue == 0) throw new StoredProcedureArgumentException("CreateQueuedPacket");
			return returnValue;
		}


		/// <summary>
		/// Updates the queued packet.
		/// </summary>
		/// <param name="queuedPacketID">The queued packet ID.</param>
		/// <param name="packetTypeID">The packet type ID.</param>
		/// <param name="fromUserJID">From user JID.</param>
		/// <param name="toUserJID">To user JID.</param>
		/// <param name="datePacketQueued">The date packet queued.</param>
		/// <param name="packetSize">Size of the packet.</param>
		/// <param name="packetXML">The packet XML.</param>
		/// <returns></returns>
		public static int UpdateQueuedPacket(int queuedPacketID, int packetTypeID, string fromUserJID, 
			string toUserJID, DateTime datePacketQueued, int packetSize, string packetXML)
		{
            if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY_QueuedPackets, _myType, "Updating Database Queued Packet: {0}", queuedPacketID);

			DataAccessHelper.ValidateParameterSize ("fromUserJIDFull",fromUserJID, Constants.UserJIDFullSize);
			DataAccessHelper.ValidateParameterSize ("toUserJIDFull",toUserJID, Constants.UserJIDFullSize);

			IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
			IDataParameter queuedPacketIDParam = daHelper.GetInputParameter ("@pQueuedPacketID", DbType.Int32, queuedPacketID);
			IDataParameter packetTypeIDParam = daHelper.GetInputParameter ("@pPacketTypeID", DbType.Int32, packetTypeID);
			IDataParameter fromUserJIDParam = daHelper.GetInputParameter ("@pFromUserJID", DbType.String, fromUserJID);
			IDataParameter toUserJIDParam = daHelper.GetInputParameter ("@pToUserJID", DbType.String, toUserJID);
			IDataParameter datePacketQueuedParam = daHelper.GetInputParameter ("@pDatePacketQueued", DbType.DateTime, datePacketQueued);
			IDataParameter packetSizeParam = daHelper.GetInputParameter ("@pPacketSize", DbType.Int32, packetSize);
			IDataParameter packetXMLParam = daHelper.GetInputParameter ("@pPacketXML", DbType.String, packetXML, true);

			int returnValue = daHelper.ExecuteNonQuery (QueuedPackets.GetStoredProcName("UpdateQueuedPacket"), 
				returnValueParam, queuedPacketIDParam, packetTypeIDParam, fromUserJIDParam, toUserJIDParam, datePacketQueuedParam, packetSizeParam, packetXMLParam);
			if (returnValue == 0) throw new StoredProcedureArgumentException("UpdateQueuedPacket");
			return returnValue;
		}


		/// <summary>
		/// Deletes the queued packet.
		/// </summary>
		/// <param name="queuedPacketID">The queued packet ID.</param>
		/// <returns></returns>
		public static int DeleteQueuedPacket(int queuedPacketID)
		{
            if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY_QueuedPackets, _myType, "Deleting Database Queued Packet: {0}", queuedPacketID);

			IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
			IDataParameter queuedPacketIDParam = daHelper.GetInputParameter ("@pQueuedPacketID", DbType.Int32, queuedPacketID); 
			
			int returnValue = daHelper.ExecuteNonQuery (QueuedPackets.GetStoredProcName("DeleteQueuedPacket"), returnValueParam, queuedPacketIDParam);
			if (returnValue == 0) throw new StoredProcedureArgumentException("DeleteQueuedPacket");
			return returnValue;
		}

		/// <summary>
		/// Deletes the queued packets.
		/// </summary>
		/// <param name="queuedPacketIDList">The queued packet ID list.</param>
		/// <returns></returns>
		/// <remarks>the in list will be converted to a delimited string and the stored procedure will handle it</remarks>
		public static int DeleteQueuedPackets(string[] queuedPacketIDList)
		{
            if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY_QueuedPackets, _myType, "Deleting Database Queued Packets for provided list of IDs");

			string idList = String.Join ("|", queuedPacketIDList) + "|";
			DataAccessHelper.ValidateParameterSize("queuedPacketIDList",idList,4000);

			IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
			IDataParameter delimiterParam = daHelper.GetInputParameter ("@pDelimiter", DbType.String, "|" ); 
			IDataParameter queuedPacketIDListParam = daHelper.GetInputParameter ("@pQueuedPacketIDList", DbType.String, idList ); 
			
			int returnValue = daHelper.ExecuteNonQuery (QueuedPackets.GetStoredProcName("DeleteQueuedPackets"), returnValueParam, delimiterParam, queuedPacketIDListParam);
			if (returnValue == 0) throw new StoredProcedureArgumentException ("DeleteQueuedPackets");
			return returnValue;
		}


		/// <summary>
		/// Reads the queued packets.
		/// </summary>
		/// <param name="userJID">The user JID.</param>
		/// <param name="packetSizeLimit">The maximum total size of packets to be returned.</param>
		/// <returns></returns>
		public static DataSet ReadQueuedPacketsByToUserJID (string userJID, int packetSizeLimit)
		{
            if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY_QueuedPackets, _myType, "Reading Database Queued Packets to UserJID: {0}", userJID);

			DataAccessHelper.ValidateParameterSize ("userJID",userJID, 200);

			int returnValue = 0;

			IDataParameter returnValueParam = daHelper.GetReturnValueParameter ();
			IDataParameter userJIDParam = daHelper.GetInputParameter ("@pUserJID", DbType.String, userJID);
			IDataParameter packetSizeLimitParam = daHelper.GetInputParameter ("@pPacketSizeLimit", DbType.Int32, packetSizeLimit);
			IDataParameter datasetCursorParam = daHelper.GetOutputParameterForDataset ("@pDatasetCursor");
			DataSet ds = daHelper.ExecuteDataset(QueuedPackets.GetStoredProcName("ReadQueuedPacketsByToUserJID"), ref returnValue, returnValueParam, userJIDParam, packetSizeLimitParam, datasetCursorParam); 
			ds.DataSetName = "QueuedPackets";
			ds.Tables[0].TableName = "QueuedPacket";
			return ds;
		}

		#endregion

		#region helper methods

		/// <summary>
		/// Gets the name of the stored proc.
		/// </summary>
		/// <param name="methodName">Name of the method.</param>
		/// <returns></returns>
		private static string GetStoredProcName (string methodName)
		{
			// Get the prefix identifier for storedprocs based on db type
			DataAccessLibraryBase.DataSourcesEnum dbType = daHelperType;
			string sPrefix = string.Empty;
			switch (dbType)
			{
				case DataSourcesEnum.MSSQLServer: 
					sPrefix = "dbo.";
					break;
				default : 
					sPrefix = string.Empty;
					break;
			}

			// replace the prefix with the db based one and return
			switch (dbType)
			{
				case DataSourcesEnum.MSSQLServer: 
				case DataSourcesEnum.PostgreSQL: 
				case DataSourcesEnum.MySQL:
					switch (methodName)
					{
						case "CreateQueuedPacket": return sPrefix + "PRC_InsertQueuedPacket";
						case "UpdateQueuedPacket": return sPrefix + "PRC_UpdateQueuedPacket";
						case "DeleteQueuedPacket": return sPrefix + "PRC_DeleteQueuedPacket";
						case "DeleteQueuedPackets": return sPrefix + "PRC_DeleteQueuedPacketsByIDList";
						case "ReadQueuedPacketsByToUserJID": return sPrefix + "PRC_ReadQueuedPacketsByToUserJID";
						default : return string.Empty;
					}
					
				case DataSourcesEnum.Oracle:
					switch (methodName)
					{
						case "CreateQueuedPacket": return "PKG_QUEUED_PACKET_PROCS.PRC_InsQueuedPacket";
						case "UpdateQueuedPacket": return "PKG_QUEUED_PACKET_PROCS.PRC_UpdQueuedPacket";
						case "DeleteQueuedPacket": return "PKG_QUEUED_PACKET_PROCS.PRC_DelQueuedPacket";
						case "DeleteQueuedPackets": return "PKG_QUEUED_PACKET_PROCS.PRC_DelQueuedPacketsByIDList";
						case "ReadQueuedPacketsByToUserJID": return "PKG_QUEUED_PACKET_PROCS.PRC_ReadQueuedPacketsByToJID";
						default : return string.Empty;
					}
				default:								
					throw new InvalidDataSourceException(methodName);
			}

		}

		#endregion
	}
}
