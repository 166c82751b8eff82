/*
 * SASL exception for the MechanismTooWeak error type, which is also exposed as the ERROR_TYPE
 * constant. Most constructors pass MechanismTooWeak to a SASLException overload, together with
 * whatever description, original packet, inner exception or custom XML detail they receive. The
 * parameterless constructor instead sets ErrorType in its own body.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    [Serializable]
    [Traceable(TraceLevel.Config)]
    public class MechanismTooWeakSASLException : SASLException, ISerializable
    {
        #region Constants
        /// <summary>
        /// Compile-time copy of the error type this class reports, so it can be compared without
        /// creating an instance.
        /// </summary>
        public const SASLExceptionTypeEnum ERROR_TYPE = SASLExceptionTypeEnum.MechanismTooWeak;
        #endregion

        #region Constructors
        public MechanismTooWeakSASLException()
        {
            // No description or packet is given, so the implicit base constructor receives no type
            // and the type is assigned here instead.
            this.ErrorType = SASLExceptionTypeEnum.MechanismTooWeak;
        }

        public MechanismTooWeakSASLException(string description) : base(description, SASLExceptionTypeEnum.MechanismTooWeak)
        {
        }

        /// <summary>
        /// Deserialization constructor; it sets no error type itself and leaves restoring state to
        /// the base.
        /// </summary>
        protected MechanismTooWeakSASLException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public MechanismTooWeakSASLException(string description, Packet originalPacket) : base(description, SASLExceptionTypeEnum.MechanismTooWeak, originalPacket)
        {
        }

        public MechanismTooWeakSASLException(string description, Exception innerException) : base(description, SASLExceptionTypeEnum.MechanismTooWeak, innerException)
        {
            this.ErrorType = SASLExceptionTypeEnum.MechanismTooWeak;
        }

        public MechanismTooWeakSASLException(string description, Packet originalPacket, Exception innerException) : base(description, SASLExceptionTypeEnum.MechanismTooWeak, originalPacket, innerException)
        {
        }

        public MechanismTooWeakSASLException(string description, Packet originalPacket, XmlElement customExceptionInfo) : base(description, SASLExceptionTypeEnum.MechanismTooWeak, originalPacket, customExceptionInfo)
        {
        }

        public MechanismTooWeakSASLException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo) : base(description, SASLExceptionTypeEnum.MechanismTooWeak, originalPacket, innerException, customExceptionInfo)
        {
        }

        #endregion
    }
}
