using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ChatApp
{
    /// <summary>
    /// Turns the file transfer datagrams into bytes and back.
    /// </summary>
    public class MessageProcessor
    {
        public byte[] Serialize(MessagePacketInfo messagePacketInfo)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, messagePacketInfo);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Deserialize casts the result, so bytes holding any object other than a MessagePacketInfo
        /// throw InvalidCastException.
        /// </summary>
        public MessagePacketInfo Deserialize(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
                return (MessagePacketInfo)new BinaryFormatter().Deserialize(stream);
        }
    }
}
