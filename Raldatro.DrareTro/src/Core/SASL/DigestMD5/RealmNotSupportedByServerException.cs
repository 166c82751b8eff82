namespace Raldatro.DrareTro.Core.SASL.DigestMD5
{
    using System;
    using System.Collections;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// Exception that is thrown locally when the specified realm is not supported
    /// by the server.
    /// </summary>
    [Serializable()]
    public class RealmNotSupportedByServerException : ApplicationException, ISerializable
    {
        #region Constants
        /// <summary>
        /// Keys for the serialized state; the constructor and GetObjectData must use the same
        /// strings.
        /// </summary>
        private const string _requestedRealmSerialization = "requestRealm";
        private const string _supportRealmsSerialization = "supportedRealms";
        #endregion

        /// <summary>
        /// Public fields that can be null when the constructor that takes only a description is
        /// used.
        /// </summary>
        public string RequestedRealm;
        public ArrayList SupportedRealms;

        #region Public ctor/methods

        /// <summary>
        /// Default constructor
        /// </summary>
        public RealmNotSupportedByServerException()
            : base()
        {
            // all done
        }

        /// <summary>
        /// Used to create an instance of this exception with just a description string
        /// </summary>
        /// <param name="description">Exception info</param>
        public RealmNotSupportedByServerException(string description)
            : base(description)
        {
            // all done
        }

        /// <summary>
        /// This is required for runtime serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected RealmNotSupportedByServerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the same keys that GetObjectData writes, so the list and the realm survive a
            // round trip. If the realm was null, GetString returns null.
            this.SupportedRealms = info.GetValue(_supportRealmsSerialization, typeof(ArrayList)) as ArrayList;
            this.RequestedRealm = info.GetString(_requestedRealmSerialization);
        }

        /// <summary>
        /// Used to create an instance of this exception.
        /// </summary>
        /// <param name="realmRequested">The realm that was requested</param>
        /// <param name="realmsSupported">The realms supported by the server</param>
        public RealmNotSupportedByServerException(string realmRequested, ArrayList realmsSupported)
            : base(
                string.Format(
                    "The specified realm '{0}' was not suported by the server.  See the SupportedRealms property for a list of realms that are supported.",
                    realmRequested))
        {
            // These are not set by the other constructors, so both fields stay null there.
            this.SupportedRealms = realmsSupported;
            this.RequestedRealm = realmRequested;
        }

        /// <summary>
        /// Used to create an instance of this exception.
        /// </summary>
        /// <param name="description">Exception information</param>
        /// <param name="innerExeception">Other exception, usually required because it is a sub-exception</param>
        public RealmNotSupportedByServerException(string description, Exception innerExeception) : base(description, innerExeception) { }

        #endregion ctors
        #region ISerializable

        /// <summary>
        /// This is required for custom runtime serialization, it is used to add
        /// object data to objects so that deserialization can occur if needed.
        /// </summary>
        /// <param name="info">Info instance with object data</param>
        /// <param name="context">Context instance</param>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Adds its own values before calling the base, which writes the standard exception
            // data; each key may be added only once.
            info.AddValue(_supportRealmsSerialization, this.SupportedRealms);
            info.AddValue(_requestedRealmSerialization, this.RequestedRealm);

            // Call the parent class from ISerializable Method
            base.GetObjectData(info, context);
        }

        #endregion ISerializable
    }
}
