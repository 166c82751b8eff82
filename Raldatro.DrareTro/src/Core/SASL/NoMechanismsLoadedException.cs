namespace Raldatro.DrareTro.Core.SASL
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Exception thrown when either the server doesn't pass in any mechanisms to the packet,
    /// or the client didn't inject mechanisms into the client packet.
    /// </summary>
    /// <seealso cref="SaslAuthenticationManager.ClientOnlyMechanisms"/>
    [Serializable()]
    public class NoMechanismsLoadedException : ApplicationException, ISerializable
    {
        /// <summary>
        /// Uses a fixed message that tells the caller authentication cannot go on.
        /// </summary>
        public NoMechanismsLoadedException()
            : base("No mechanisms are loaded.  Cannot proceed with authentication.")
        {
            // all done
        }

        public NoMechanismsLoadedException(string description) : base(description) { }

        /// <summary>
        /// This is required for runtime serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected NoMechanismsLoadedException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public NoMechanismsLoadedException(string description, Exception innerExeception) : base(description, innerExeception) { }
    }
}
