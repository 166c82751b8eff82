/*
 * Defines two serializable socket exceptions built on XMPPSocketException: one for a socket ID
 * that cannot send and one for an unknown socket ID. Each has the same five constructors: empty,
 * socket ID with a formatted message, description, description with inner exception, and the
 * protected one that deserialization calls.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace Raldatro.DrareTro.Base
{
    /// <summary>
    /// SocketIsNotValidForSendingException
    /// </summary>
    [Serializable]
    public class SocketIsNotValidForSendingException : XMPPSocketException, System.Runtime.Serialization.ISerializable
    {
        public SocketIsNotValidForSendingException() : base()
        {
        }

        /// <summary>
        /// DebuggerStepThrough keeps the debugger from stepping into this constructor. The ID goes
        /// to the base both as a value and inside the message, so ID 42 gives "The socket ID 42 is
        /// not valid for sending data."
        /// </summary>
        [DebuggerStepThrough()]
        public SocketIsNotValidForSendingException(long socketID) : 
            base(socketID, string.Format("The socket ID {0} is not valid for sending data.", socketID))
        {
        }

        public SocketIsNotValidForSendingException(string description) : base(description)
        {

        }

        protected SocketIsNotValidForSendingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        public SocketIsNotValidForSendingException(string description, Exception innerExeception) : 
            base(description, innerExeception)
        {

        }
    }

    /// <summary>
    /// Exception thrown when a socket ID is unknown.
    /// </summary>
    [Serializable]
    public class InvalidSocketIDException : XMPPSocketException, System.Runtime.Serialization.ISerializable
    {
        public InvalidSocketIDException() : base()
        {
        }

        [DebuggerStepThrough()]
        public InvalidSocketIDException(long socketID) : 
            base(socketID, string.Format("The socket ID {0} is unknown.", socketID))
        {
        }

        public InvalidSocketIDException(string description) : base(description)
        {

        }

        protected InvalidSocketIDException(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        public InvalidSocketIDException(string description, Exception innerExeception) : 
            base(description, innerExeception)
        {

        }
    }
}
