using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
  /// <summary>
  /// This packet exception is thrown when through the processing of a packet, it is determined that
  /// the original packet cannot be processed because the client or component desires registration information
  /// with the associated server.
  /// </summary>
  [Traceable(TraceLevel.Debug)]
  [Serializable]
  public class RegistrationRequiredPacketException : PacketException, ISerializable
  {
    // The packet ErrorTypeEnumerator for this class.
    public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.RegistrationRequired;

    /// <summary>
    /// ERROR_TYPE is set here by hand because the parameterless base constructor is not given a
    /// type.
    /// </summary>
    public RegistrationRequiredPacketException()
      : base()
    {
      ErrorType = ERROR_TYPE;

      // Default to an Authenticate
      ActionType = DEFAULT_ACTION;
    }

    /// <summary>
    /// Constructors that do not pass an action type set ActionType to DEFAULT_ACTION
    /// (Authenticate).
    /// </summary>
    public RegistrationRequiredPacketException(string description) : base(description, PacketExceptionTypeEnum.RegistrationRequired)
    {
      // Default to an Authenticate
      ActionType = DEFAULT_ACTION;
    }

    /// <summary>
    /// This overload sets ErrorType; ActionType is left to the base (Packet, string) constructor.
    /// </summary>
    public RegistrationRequiredPacketException(Packet p, string message) : base(p, message) { ErrorType = PacketExceptionTypeEnum.RegistrationRequired; }

    /// <summary>
    /// Initializes a new instance of the Raldatro.DrareTro.Base.RegistrationRequiredPacketException class.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected RegistrationRequiredPacketException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {}


    public RegistrationRequiredPacketException(string description, Packet originalPacket)
      : base(description, PacketExceptionTypeEnum.RegistrationRequired, originalPacket)
    {
      // Default to an Authenticate
      ActionType = DEFAULT_ACTION;
    }

    /// <summary>
    /// The (description, inner) base overload takes no error type, so ErrorType is assigned in the
    /// body.
    /// </summary>
    public RegistrationRequiredPacketException(string description, Exception innerException)
      : base(description, innerException)
    {
      ErrorType = PacketExceptionTypeEnum.RegistrationRequired;

      // Default to an Authenticate
      ActionType = DEFAULT_ACTION;
    }

    /// <summary>
    /// Overloads that take an actionType pass it to the base and do not replace it with
    /// DEFAULT_ACTION.
    /// </summary>
    public RegistrationRequiredPacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType)
      : base(description, PacketExceptionTypeEnum.RegistrationRequired, originalPacket, actionType) { }

    public RegistrationRequiredPacketException(string description, Packet originalPacket, Exception innerException)
      : base(description, PacketExceptionTypeEnum.RegistrationRequired, originalPacket, innerException)
    {
      // Default to an Authenticate
      ActionType = DEFAULT_ACTION;
    }

    public RegistrationRequiredPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo)
      : base(description, PacketExceptionTypeEnum.RegistrationRequired, originalPacket, customExceptionInfo)
    {
      // Default to an Authenticate
      ActionType = DEFAULT_ACTION;
    }

    public RegistrationRequiredPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType)
      : base(description, PacketExceptionTypeEnum.RegistrationRequired, originalPacket, innerException, actionType) { }

    public RegistrationRequiredPacketException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo)
      : base(description, PacketExceptionTypeEnum.RegistrationRequired, originalPacket, innerException, customExceptionInfo)
    {
      // Default to an Authenticate
      ActionType = DEFAULT_ACTION;
    }

    public RegistrationRequiredPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType)
      : base(description, PacketExceptionTypeEnum.RegistrationRequired, originalPacket, customExceptionInfo, actionType) { }

    public RegistrationRequiredPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo)
      : base(description, PacketExceptionTypeEnum.RegistrationRequired, originalPacket, innerException, actionType, customExceptionInfo) { }

    // The default PacketExceptionActionTypeEnum for this exception is Authenticate
    public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Authenticate;
  }
}
