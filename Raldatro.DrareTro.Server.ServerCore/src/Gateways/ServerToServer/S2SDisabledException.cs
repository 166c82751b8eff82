/*
 * Exception for a packet that cannot be sent because S2S is disabled; the parameterless
 * constructor supplies that message, and others take a custom one.
 */
using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer
{
    [Serializable]
    public class S2SDisabledException : ApplicationException, ISerializable
    {
        public S2SDisabledException() : base("S2S is disabled.  Unable to send packet.") { }
        public S2SDisabledException(string description) : base(description) { }
        public S2SDisabledException(string description, Exception ex) : base(description, ex) { }
        /// <summary>
        /// Serialization constructor, so the [Serializable] exception can be rebuilt from stored
        /// data.
        /// </summary>
        protected S2SDisabledException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
