/*
 * Declares the shared enumerations for lifecycle state, packet, SASL and stream error conditions,
 * socket classification and stream typing, plus a delegate for raw XML handlers. The enums are
 * unrelated integer sets, so a value cast from one enum to another keeps its number but not its
 * meaning. Only StreamTypesEnum is meant to be combined as bit flags.
 */
using System;

namespace Raldatro.DrareTro.Base
{
    public enum ManageableState
    {
        /// <summary>
        /// Started is 0, so an uninitialised ManageableState field or default(ManageableState)
        /// reads as Started, not Stopped.
        /// </summary>
        Started = 0,
        Stopped = 1,
        Paused = 2,
        Resuming = 3,
        Starting = 4,
        Stopping = 5,
        PausePending = 6,
    }

    /// <summary>
    /// Only the first five members have their own values, and every later member is an alias of one
    /// of them. Enum.ToString on an alias such as Error may return any name that shares its value,
    /// for example Cancel. A switch cannot hold separate cases for two aliases of the same value.
    /// </summary>
    public enum PacketExceptionActionTypeEnum
    {
        Authenticate = 0,
        Cancel = 1,
        Continue = 2,
        Modify = 3,
        Wait = 4,
        Auth = Authenticate,
        ContinueStream = Continue,
        NonFatalError = Continue,
        Recoverable = Continue,
        Warning = Continue,
        /// <summary>
        /// These three are the same value as Wait (4), so code cannot tell them apart.
        /// </summary>
        AllowRetry = Wait,
        Locked = Wait,
        RetryDelayed = Wait,
        /// <summary>
        /// Every member from here on equals Cancel (1), including None and NoAction, so a test
        /// against None also matches Cancel.
        /// </summary>
        CancelPacket = Cancel,
        CancelPacketAndLog = Cancel,
        CancelUnbindSession = Cancel,
        Cancelled = Cancel,
        Close = Cancel,
        CloseSession = Cancel,
        CloseStream = Cancel,
        CloseStreamAndTCP = Cancel,
        Disconnect = Cancel,
        DoNotRetry = Cancel,
        Error = Cancel,
        ErrorReply = Cancel,
        FilterPacket = Cancel,
        ForwardingError = Cancel,
        Log = Cancel,
        MUC = Cancel,
        NoAction = Cancel,
        None = Cancel,
        NonRecoverableError = Cancel,
        Reprimand = Cancel,
        ReturnAnErrorResponse = Cancel,
        ReturnError = Cancel,
        ReturnException = Cancel,
        ReturnToSender = Cancel,
        RoomNotFound = Cancel,
        ScrewClient = Cancel,
        SendBackToSender = Cancel,
        SendEndStreamAndKillConnection = Cancel,
        SendError = Cancel,
        SendErrorAndCloseStream = Cancel,
        SendErrorAndKillConnection = Cancel,
        SendErrorAndLog = Cancel,
        SendErrorResult = Cancel,
        SendExStanzaClose = Cancel,
        SendExStanzaOpen = Cancel,
        SendXmlError = Cancel,
        StreamError = Cancel,
        Terminate = Cancel,
        ThrowExceptionWithoutStanzaResult = Cancel,
        Unrecoverable = Cancel,
        Unspecified = Cancel,
        error = Cancel,
        persist = Cancel,
    }

    public enum PacketExceptionTypeEnum
    {
        BadRequest = 0,
        Conflict = 1,
        FeatureNotImplemented = 2,
        Forbidden = 3,
        Gone = 4,
        InternalServerError = 5,
        ItemNotFound = 6,
        JIDMalformed = 7,
        NotAcceptable = 8,
        NotAllowed = 9,
        NotAuthorized = 10,
        PaymentRequired = 11,
        RecipientUnavailable = 12,
        Redirect = 13,
        RegistrationRequired = 14,
        RemoteServerNotFound = 15,
        RemoteServerTimeout = 16,
        ResourceConstraint = 17,
        ServiceUnavailable = 18,
        SubscriptionRequired = 19,
        UndefinedCondition = 20,
        UnexpectedRequest = 21,
    }

    public enum PersistableModeEnum
    {
        Packet = 0,
        Clone = 1,
    }

    public enum SASLExceptionTypeEnum
    {
        Aborted = 0,
        BadProtocol = 1,
        EncryptionRequired = 2,
        InvalidAuthorizationID = 3,
        InvalidMechanism = 4,
        InvalidRealm = 5,
        MechanismTooWeak = 6,
        NotAuthorized = 7,
        TemporaryAuthenticationFailure = 8,
        /// <summary>
        /// None is 9, not 0, so an unset SASLExceptionTypeEnum value reads as Aborted.
        /// </summary>
        None = 9,
    }

    public enum SocketCategoryEnum
    {
        Undefined = 0,
        Client = 1,
        Server = 2,
        PeerToPeer = 3,
        Proxy = 4,
    }

    public enum SocketDirectionEnum
    {
        Unknown = 0,
        Inbound = 1,
        Outbound = 2,
        BiDirectional = 3,
    }

    public enum SocketStreamTypeEnum
    {
        /// <summary>
        /// XMPP is 0 here, but Jabber is 0 in StreamTypeEnum. Casting SocketStreamTypeEnum.XMPP to
        /// StreamTypeEnum by its integer therefore gives Jabber.
        /// </summary>
        XMPP = 0,
        Jabber = 1,
        RawBytes = 2,
        None = 3,
    }

    /// <summary>
    /// Receives raw XML text together with the id of the socket it came from.
    /// </summary>
    public delegate void SocketXmlDataEventHandler(string xml, long socketid);

    public enum StreamExceptionTypeEnum
    {
        BadFormat = 0,
        BadNamespacePrefix = 1,
        Conflict = 2,
        ConnectionTimeout = 3,
        HostGone = 4,
        HostUnknown = 5,
        ImproperAddressing = 6,
        InternalServerError = 7,
        InvalidFrom = 8,
        InvalidID = 9,
        InvalidNamespace = 10,
        InvalidXML = 11,
        NonMatchingHosts = 12,
        NotAuthorized = 13,
        PolicyViolation = 14,
        RemoteConnectionFailed = 15,
        ResourceConstraint = 16,
        SeeOtherHost = 17,
        SystemShutdown = 18,
        UndefinedCondition = 19,
        UnsupportedEncoding = 20,
        UnsupportedStanzaType = 21,
        UnsupportedVersion = 22,
        XMLNotWellFormed = 23,
    }

    public enum StreamNamespaceEnum
    {
        Client = 0,
        Server = 1,
        ComponentConnect = 2,
        ComponentAccept = 3,
        /// <summary>
        /// Unknown is 4, so a default StreamNamespaceEnum value is Client, not Unknown.
        /// </summary>
        Unknown = 4,
    }

    public enum StreamTypeEnum
    {
        Jabber = 0,
        XMPP = 1,
    }

    /// <summary>
    /// This is a flags enum, so the values are powers of two and can be combined. For example, XMPP
    /// | Jabber is 3.
    /// </summary>
    [Flags]
    public enum StreamTypesEnum
    {
        /// <summary>
        /// None is 0, so (value &amp; None) != 0 is always false and HasFlag(None) is always true.
        /// An empty set has to be tested with value == None.
        /// </summary>
        None = 0,
        XMPP = 1,
        Jabber = 2,
        RawBytes = 4,
        HTTPBinding = 8,
        AdobePolicy = 16,
    }

    public enum XMPPBufferType
    {
        UTF8String = 0,
        RawBytes = 1,
    }
}
