/*
 * Packet exception for the NotAcceptable error type, which is also published as ERROR_TYPE. Its
 * constructors cover combinations of description, original packet, inner exception, custom XML
 * detail and a PacketExceptionActionTypeEnum action. Most of them hand NotAcceptable to the
 * matching PacketException overload. The parameterless constructor and the
 * description-plus-inner-exception constructor call base overloads that take no type argument, so
 * they assign ErrorType in their bodies.
 */
#region Using Directives
using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;
#endregion
namespace Raldatro.DrareTro.Base
{
    [Serializable]
    [Traceable(TraceLevel.Config)]
    public class NotAcceptablePacketException : PacketException, ISerializable
    {
        #region Constants
        /// <summary>
        /// Compile-time copy of the error type, usable without constructing the exception.
        /// </summary>
        public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.NotAcceptable;
        #endregion

        #region Constructors
        public NotAcceptablePacketException()
        {
            // The implicit base constructor receives no type, so it is set here.
            this.ErrorType = PacketExceptionTypeEnum.NotAcceptable;
        }

        public NotAcceptablePacketException( string description ) : base( description, PacketExceptionTypeEnum.NotAcceptable )
        {}

        /// <summary>
        /// Takes the packet first and the message second, which is the reverse of the
        /// description-first order used by the other overloads, and passes both to the base in that
        /// order.
        /// </summary>
        public NotAcceptablePacketException( Packet p, string message ) : base( p, message )
        {
        }

        /// <summary>
        /// Deserialization constructor; all state handling is left to the base.
        /// </summary>
        protected NotAcceptablePacketException( SerializationInfo info, StreamingContext context ) : base( info, context )
        {
        }

        public NotAcceptablePacketException( string description, Packet originalPacket ) : base( description, PacketExceptionTypeEnum.NotAcceptable, originalPacket )
        {
        }

        /// <summary>
        /// The base overload used here takes only the description and the inner exception, so the
        /// type is assigned afterwards in the body.
        /// </summary>
        public NotAcceptablePacketException( string description, Exception innerException ) : base( description, innerException )
        {
            this.ErrorType = PacketExceptionTypeEnum.NotAcceptable;
        }

        public NotAcceptablePacketException( string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType ) : base( description, PacketExceptionTypeEnum.NotAcceptable, originalPacket, actionType )
        {
        }

        public NotAcceptablePacketException( string description, Packet originalPacket, Exception innerException ) : base( description, PacketExceptionTypeEnum.NotAcceptable, originalPacket, innerException )
        {
        }

        public NotAcceptablePacketException( string description, Packet originalPacket, XmlElement customExceptionInfo ) : base( description, PacketExceptionTypeEnum.NotAcceptable, originalPacket, customExceptionInfo )
        {
        }

        public NotAcceptablePacketException( string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType ) : base( description, PacketExceptionTypeEnum.NotAcceptable, originalPacket, innerException, actionType )
        {
        }

        public NotAcceptablePacketException( string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo ) : base( description, PacketExceptionTypeEnum.NotAcceptable, originalPacket, innerException, customExceptionInfo )
        {
        }

        public NotAcceptablePacketException( string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType ) : base( description, PacketExceptionTypeEnum.NotAcceptable, originalPacket, customExceptionInfo, actionType )
        {
        }

        /// <summary>
        /// Note the argument order: here the action type comes before the custom XML element, while
        /// the overload above takes the XML element before the action type.
        /// </summary>
        public NotAcceptablePacketException( string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo ) : base( description, PacketExceptionTypeEnum.NotAcceptable, originalPacket, innerException, actionType, customExceptionInfo )
        {
        }

        #endregion
    }
}
