/*
 * Defines the exception for received socket data that could not be queued for parsing, with the
 * standard exception constructors plus one that builds its message from the buffer and socket ID.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Raldatro.DrareTro.Base {
   [Serializable]
   public class UnableToQueueDataException : Exception, ISerializable  {
      public UnableToQueueDataException() {}

      public UnableToQueueDataException(String description) : base(description) {}

      /// <summary>
      /// The message embeds the buffer's string form after a line break, so its length grows with
      /// the data.
      /// </summary>
      public UnableToQueueDataException(XMPPBuffer data, long socketID) :
         base(String.Format("Unable to Queue the following data for parsing from SocketID '{0}'.  The ThreadPool.QueueUserWorkItem method returned False.\r\n{1}", socketID, data)) {}

      /// <summary>
      /// Deserialization constructor that rebuilds the exception from serialized data.
      /// </summary>
      protected UnableToQueueDataException(SerializationInfo info, StreamingContext context) : base(info, context) {}

      public UnableToQueueDataException(String description, Exception innerExeception) : base(description, innerExeception) {}
   }
}
