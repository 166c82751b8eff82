/*
 * Holds one packet of a file transfer: a numbered chunk of bytes tagged with its session and
 * message type, with each property marked as an XML element so XmlSerializer can write and read
 * it.
 */
using System;
using Raldatro.DrareTro.Core.IQ.FileTransfer;
using System.Xml.Serialization;

namespace ChatApp
{
    [Serializable]
    public class MessagePacketInfo
    {
        private Byte[] data;

        private int id;

        private Guid sessionId = new Guid();

        private En_Message_Type enRequestType;

        /// <summary>
        /// Parameterless constructor; XmlSerializer needs one to deserialize this type.
        /// </summary>
        public MessagePacketInfo()
        {
        }

        /// <summary>
        /// Creates a packet with the given id, payload, session and message type.
        /// </summary>
        public MessagePacketInfo(int Id, Byte[] data, Guid sessionId, En_Message_Type enMessageType)
        {
            // The array is stored by reference, so later changes to the caller's array show up in
            // this packet.
            this.data = data;
            this.id = Id;
            this.sessionId = sessionId;
            this.enRequestType = enMessageType;
        }

        [XmlElement]
        public Guid SessionId
        {
            get { return sessionId; }
            set { sessionId = value; }
        }

        [XmlElement]
        public En_Message_Type EnRequestType
        {
            get { return enRequestType; }
            set { enRequestType = value; }
        }

        [XmlElement]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// XmlSerializer writes a byte array element as base64 text.
        /// </summary>
        [XmlElement]
        public Byte[] Data
        {
            get { return data; }
            set { data = value; }
        }
    }
}
