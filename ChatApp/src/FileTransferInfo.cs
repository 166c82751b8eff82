using System;
using System.Collections.Generic;
using Raldatro.DrareTro.Base;
using System.Net;

namespace ChatApp
{
    /// <summary>
    /// Carries the Current File Transfer Info
    /// </summary>
    public class FileTransferInfo
    {
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string fileName = string.Empty;

        /// <summary>
        /// Chunk counts are doubles, so a progress ratio such as ChunksReceived / TotalChunks
        /// divides without integer truncation: 3 of 4 gives 0.75.
        /// </summary>
        private double totalChunks;

        private double chunksReceived;

        private double fileSize;

        /// <summary>
        /// Starts empty and is never null unless a caller sets null through DataPackets.
        /// </summary>
        private Queue<MessagePacketInfo> dataPackets = new Queue<MessagePacketInfo>();

        private JabberID remoteJID;

        /// <summary>
        /// new Guid() is Guid.Empty, all zeros, not a fresh unique id; a real id must be assigned
        /// through SessionId.
        /// </summary>
        private Guid sessionId = new Guid();

        /// <summary>
        /// -1 means no local port has been set yet.
        /// </summary>
        private int localPort = -1;
        private IPEndPoint receiverIP;

        public int LocalPort
        {
            get { return localPort; }
            set { localPort = value; }
        }

        /// <summary>
        /// Remote user's Jabber Id
        /// </summary>
        public JabberID RemoteJID
        {
            get { return remoteJID; }
            set { remoteJID = value; }
        }

        /// <summary>
        /// Session Id of current sent file
        /// </summary>
        public Guid SessionId
        {
            get { return sessionId; }
            set { sessionId = value; }
        }

        /// <summary>
        /// Transfer File Name
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// Total data chunks in current file transfer
        /// </summary>
        public double TotalChunks
        {
            get { return totalChunks; }
            set { totalChunks = value; }
        }

        /// <summary>
        /// How many chunks sent till now?
        /// </summary>
        public double ChunksReceived
        {
            get { return chunksReceived; }
            set { chunksReceived = value; }
        }

        /// <summary>
        /// Current File Size
        /// </summary>
        public double FileSize
        {
            get { return fileSize; }
            set { fileSize = value; }
        }

        /// <summary>
        /// File's data packets
        /// </summary>
        public Queue<MessagePacketInfo> DataPackets
        {
            get { return dataPackets; }
            set { dataPackets = value; }
        }

        /// <summary>
        /// The IP Address of user.
        /// </summary>
        public IPEndPoint ReceiverIP
        {
            get { return receiverIP; }
            set { receiverIP = value; }
        }
    }

}
