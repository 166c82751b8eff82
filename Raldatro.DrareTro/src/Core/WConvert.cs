namespace Raldatro.DrareTro.Core
{
    #region Using Directives

    using System;
    using System.Diagnostics;
    using System.Xml;

    using Raldatro.DrareTro.Base;
    using Raldatro.DrareTro.Core.Compression;
    using Raldatro.DrareTro.Core.Dialback;
    using Raldatro.DrareTro.Core.IQ;
    using Raldatro.DrareTro.Core.IQ.Auth;
    using Raldatro.DrareTro.Core.IQ.Bookmarks;
    using Raldatro.DrareTro.Core.IQ.Browse;
    using Raldatro.DrareTro.Core.IQ.Bytestreams;
    using Raldatro.DrareTro.Core.IQ.Commands;
    using Raldatro.DrareTro.Core.IQ.Disco;
    using Raldatro.DrareTro.Core.IQ.FileTransfer;
    using Raldatro.DrareTro.Core.IQ.Last;
    using Raldatro.DrareTro.Core.IQ.Private;
    using Raldatro.DrareTro.Core.IQ.Register;
    using Raldatro.DrareTro.Core.IQ.ResourceBinding;
    using Raldatro.DrareTro.Core.IQ.Roster;
    using Raldatro.DrareTro.Core.IQ.Search;
    using Raldatro.DrareTro.Core.IQ.Session;
    using Raldatro.DrareTro.Core.IQ.Time;
    using Raldatro.DrareTro.Core.IQ.vCard;
    using Raldatro.DrareTro.Core.IQ.Version;
    using Raldatro.DrareTro.Core.Message;
    using Raldatro.DrareTro.Core.MultiUserChat;
    using Raldatro.DrareTro.Core.MultiUserChat.IQ;
    using Raldatro.DrareTro.Core.MultiUserChat.Message;
    using Raldatro.DrareTro.Core.MultiUserChat.Presence;
    using Raldatro.DrareTro.Core.SASL;
    using Raldatro.DrareTro.Core.Stream;
    using Raldatro.DrareTro.Core.TLS;
    using Raldatro.DrareTro.Core.Presence;

    #endregion

    /// <summary>
    /// WConvert Class
    /// </summary>
    public class WConvert
    {
        /// <summary>
        /// Protected Constructor (W Convert Class)
        /// </summary>
        protected WConvert()
        {
        }


        #region Public Methods

        /// <summary>
        /// converts <c>Packet</c> to <see cref="Raldatro.DrareTro.Core.Message.AbstractMessagePacket"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AbstractMessagePacket
            ToAbstractMessagePacket(
            Packet p)
        {
            // The static type of the argument decides which overload runs, so a packet held as
            // Packet comes here and one held as object goes to the object overload below. Both
            // apply the same cast to the same runtime instance.
            return (AbstractMessagePacket) p;
        }

        /// <summary>
        /// converts a <see cref="Raldatro.DrareTro.Base.Packet"/> instance or derived object to <see cref="Raldatro.DrareTro.Core.Message.AbstractMessagePacket"/> object
        /// </summary>
        /// <param name="p">object that should be treated as an <see cref="Raldatro.DrareTro.Core.Message.AbstractMessagePacket"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AbstractMessagePacket
            ToAbstractMessagePacket(
            object p)
        {
            // When this is a plain reference cast, null passes through as null. An instance of any
            // other runtime type throws InvalidCastException, and because of DebuggerStepThrough
            // the debugger shows that throw at the caller.
            return (AbstractMessagePacket)p;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="ActivateBytestreamRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ActivateBytestreamRequest
            ToActivateBytestreamRequest(
            Packet p)
        {
            // No instance is built here. The caller gets back the same packet seen through a
            // narrower type, so any change made through the result is visible through the original
            // reference.
            return (ActivateBytestreamRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="ActivateBytestreamRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="ActivateBytestreamRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ActivateBytestreamRequest
            ToActivateBytestreamRequest(
                object o)
        {
            // Taking object lets callers pass whatever a handler or event payload carries. The
            // price is that a wrong type is caught only at run time, not at compile time.
            return (
                ActivateBytestreamRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="AdminGetRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AdminGetRequest ToAdminGetRequest(Packet p)
        {
            // A Packet that was parsed as some other kind cannot become an AdminGetRequest this
            // way. The runtime type has to be AdminGetRequest or a type derived from it.
            return (AdminGetRequest) p;
        }

        /// <summary>
        /// converts <c>IQPacket</c> to <see cref="AdminGetRequest"/> object
        /// </summary>
        /// <param name="p">IQPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AdminGetRequest
            ToAdminGetRequest(
            IQPacket p)
        {
            // An IQPacket argument narrows the allowed input at compile time, but the runtime
            // check is the same as in the Packet overload.
            return (AdminGetRequest) p;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="AdminSetRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AdminSetRequest ToAdminSetRequest(Packet p)
        {
            // Every overload of ToAdminSetRequest must keep the same target type. A caller's
            // compile-time type silently picks one of them, and they are expected to behave alike.
            return (AdminSetRequest) p;
        }

        /// <summary>
        /// converts <c>IQPacket</c> to <see cref="AdminSetRequest"/> object
        /// </summary>
        /// <param name="p">IQPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AdminSetRequest
            ToAdminSetRequest(
            IQPacket p)
        {
            // An IQPacket argument limits callers to IQ packets at compile time. A get-type IQ
            // still fails here at run time unless its runtime type derives from AdminSetRequest.
            return (AdminSetRequest) p;
        }

        /// <summary>
        /// converts <c>IQPacket</c> to <see cref="AdminSetRequest"/> object
        /// </summary>
        /// <param name="p">IQPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AdminSetRequest
            ToAdminSetRequest(
            IQSetPacket p)
        {
            // IQSetPacket is the narrowest input accepted, and the compiler prefers this overload
            // whenever the argument is statically typed as IQSetPacket.
            return (AdminSetRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="AdminSetRequest"/> object
        /// </summary>
        /// <param name="p">object that should be treated as an <see cref="AdminSetRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AdminSetRequest
            ToAdminSetRequest(
            object p)
        {
            // A literal null argument picks the most specific applicable overload, or fails to
            // compile if the choice is ambiguous, so callers passing null should cast it to a type
            // first.
            return (AdminSetRequest) p;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="AuthDigestPasswordRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AuthDigestPasswordRequest
            ToAuthDigestPasswordRequest(
            Packet p)
        {
            // The same packet instance is returned. Its credential fields are neither copied nor
            // cleared by this conversion.
            return (AuthDigestPasswordRequest) p;
        }

        /// <summary>
        /// converts <c>IQPacket</c> to <see cref="AuthDigestPasswordRequest"/> object
        /// </summary>
        /// <param name="p">IQPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AuthDigestPasswordRequest
            ToAuthDigestPasswordRequest(
            IQPacket p)
        {
            // A get, set or result IQ whose runtime type is not AuthDigestPasswordRequest throws
            // here. Callers that are unsure should test the type with "is" or "as" before calling.
            return (AuthDigestPasswordRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="AuthDigestPasswordRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="AuthDigestPasswordRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AuthDigestPasswordRequest
            ToAuthDigestPasswordRequest(
                object o)
        {
            // The object overload gives no protection at compile time, so callers must already
            // know the runtime type.
            return (
                AuthDigestPasswordRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="AuthDiscoveryRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AuthDiscoveryRequest
            ToAuthDiscoveryRequest(
            Packet p)
        {
            // The runtime type must match exactly or derive from AuthDiscoveryRequest. Sharing the
            // same XML element name is not enough.
            return (AuthDiscoveryRequest) p;
        }

        /// <summary>
        /// converts <c>IQPacket</c> to <see cref="AuthDiscoveryRequest"/> object
        /// </summary>
        /// <param name="p">IQPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AuthDiscoveryRequest
            ToAuthDiscoveryRequest(
            IQPacket p)
        {
            // This does the same as the Packet overload; the narrower parameter only helps
            // overload resolution and compile-time checks.
            return (AuthDiscoveryRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="AuthDiscoveryRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="AuthDiscoveryRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AuthDiscoveryRequest
            ToAuthDiscoveryRequest(
                object o)
        {
            // Null in gives null out for a reference cast, so callers must check the result before
            // dereferencing it.
            return (AuthDiscoveryRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="AuthDiscoveryResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AuthDiscoveryResponse
            ToAuthDiscoveryResponse(
            Packet p)
        {
            // A request packet cannot be cast to the response type even when both carry the same
            // namespace, because they are separate runtime types.
            return (AuthDiscoveryResponse) p;
        }

        /// <summary>
        /// converts <c>IQPacket</c> to <see cref="AuthDiscoveryResponse"/> object
        /// </summary>
        /// <param name="p">IQPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AuthDiscoveryResponse
            ToAuthDiscoveryResponse(
            IQPacket p)
        {
            // The IQPacket overload keeps the runtime behaviour of the Packet overload. Keep the
            // two in step if either is changed.
            return (AuthDiscoveryResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="AuthDiscoveryResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="AuthDiscoveryResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AuthDiscoveryResponse
            ToAuthDiscoveryResponse(
                object o)
        {
            // The object overload suits collections and event arguments typed as object.
            return (AuthDiscoveryResponse) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="AuthPlainTextPasswordRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AuthPlainTextPasswordRequest
            ToAuthPlainTextPasswordRequest(
            Packet p)
        {
            // The same instance comes back, so any plain-text password it holds stays reachable
            // through both references.
            return (AuthPlainTextPasswordRequest) p;
        }

        /// <summary>
        /// converts <c>IQPacket</c> to <see cref="AuthPlainTextPasswordRequest"/> object
        /// </summary>
        /// <param name="p">IQPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AuthPlainTextPasswordRequest
            ToAuthPlainTextPasswordRequest(
            IQPacket p)
        {
            // This cast checks only the runtime type, not the content of the IQ.
            return (AuthPlainTextPasswordRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="AuthPlainTextPasswordRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="AuthPlainTextPasswordRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AuthPlainTextPasswordRequest
            ToAuthPlainTextPasswordRequest(
                object o)
        {
            // Callers holding the packet as object end up here. A mismatch raises
            // InvalidCastException, not ArgumentException.
            return (
                AuthPlainTextPasswordRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="AvailableRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AvailableRequest ToAvailableRequest(Packet p)
        {
            // This cast throws for any Packet that is not presence-based and of the
            // AvailableRequest type.
            return (AvailableRequest) p;
        }

        /// <summary>
        /// converts <c>PresencePacket</c> to <see cref="AvailableRequest"/> object
        /// </summary>
        /// <param name="p">PresencePacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AvailableRequest
            ToAvailableRequest(
                PresencePacket p)
        {
            // A PresencePacket of another presence kind, such as an unavailable or probe packet,
            // fails this cast unless its runtime type derives from AvailableRequest.
            return (AvailableRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="AvailableRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="AvailableRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static AvailableRequest ToAvailableRequest(object o)
        {
            // Overloads for Packet, PresencePacket and object coexist here, so a null literal
            // argument must be cast to pick one.
            return (AvailableRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="BookmarkGetRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static BookmarkGetRequest
            ToBookmarkGetRequest(
            Packet p)
        {
            // Bookmark conversions have no IQ-specific overload, so an IQPacket argument binds to
            // this Packet overload through the implicit upcast.
            return (BookmarkGetRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="BookmarkGetRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="BookmarkGetRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static BookmarkGetRequest
            ToBookmarkGetRequest(
                object o)
        {
            // The object overload only casts; it does not parse the object or build a new one from
            // it.
            return (
                BookmarkGetRequest) o;
        }

        /// <summary>
        /// Converts <c>Packet</c> to <see cref="BookmarkGetResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static BookmarkGetResponse
            ToBookmarkGetResponse(
            Packet p)
        {
            // The response type differs from the request type. Passing the request packet here
            // throws.
            return (BookmarkGetResponse) p;
        }

        /// <summary>
        /// Converts a <see cref="Packet"/> instance or derived object to <see cref="BookmarkGetResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="BookmarkGetResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static BookmarkGetResponse
            ToBookmarkGetResponse(
                object o)
        {
            // The line breaks inside the parentheses do not change the meaning; it is a single
            // cast expression.
            return (
                    BookmarkGetResponse
                        ) o;
        }

        /// <summary>
        /// Converts <c>Packet</c> to <see cref="BookmarkStorageRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static BookmarkStorageRequest
            ToBookmarkStorageRequest(
            Packet p)
        {
            // The storage request is a distinct runtime type from the get request and the get
            // response, so a packet of either of those types fails this cast.
            return (
                BookmarkStorageRequest
                    ) p;
        }

        /// <summary>
        /// Converts a <see cref="Packet"/> instance or derived object to <see cref="BookmarkStorageRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="BookmarkStorageRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static BookmarkStorageRequest
            ToBookmarkStorageRequest(
                object o)
        {
            // Returning the same instance means later changes to the bookmark list go to the
            // packet the caller passed in.
            return (
                BookmarkStorageRequest
                    ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="BrowseRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static BrowseRequest ToBrowseRequest(Packet p)
        {
            // Browse types have only a Packet overload and an object overload, so an IQPacket
            // argument binds to the Packet overload.
            return (BrowseRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="BrowseRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="BrowseRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static BrowseRequest ToBrowseRequest(
                object o)
        {
            // An object argument is cast at run time, with the same null and failure behaviour as
            // the Packet overload.
            return (
                BrowseRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="BrowseResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static BrowseResponse
            ToBrowseResponse(
            Packet p)
        {
            // The request and the response have separate runtime types, and neither converts into
            // the other.
            return (BrowseResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="BrowseResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="BrowseResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static BrowseResponse ToBrowseResponse(
                object o)
        {
            // Only the runtime type is checked here; the packet's direction or addressing is not
            // inspected.
            return (
                BrowseResponse) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="ChangeNickNameRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ChangeNickNameRequest
            ToChangeNickNameRequest(
            Packet p)
        {
            // A nickname change travels as presence, so besides this Packet overload there are
            // overloads below taking presence-typed arguments.
            return (ChangeNickNameRequest) p;
        }
        /// <summary>
        /// converts an <see cref="AvailableRequest"/> object to <see cref="ChangeNickNameRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ChangeNickNameRequest
            ToChangeNickNameRequest(
            AvailableRequest p)
        {
            // AvailableRequest is the widest presence type that can still hold a nickname change,
            // so this overload lets callers skip a step. The cast still fails for a plain
            // available presence.
            return (ChangeNickNameRequest) p;
        }

        /// <summary>
        /// converts a <c>PresencePacket</c> to <see cref="ChangeNickNameRequest"/> object
        /// </summary>
        /// <param name="p"><c>PresencePacket</c></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ChangeNickNameRequest
            ToChangeNickNameRequest(
                PresencePacket p)
        {
            // A PresencePacket argument binds here in preference to the Packet overload, because
            // it is the more specific match.
            return (ChangeNickNameRequest) p;
        }

        /// <summary>
        /// converts a packet to a <see cref="ChangeNickNameRequest"/> object
        /// </summary>
        /// <param name="p">object that should be treated as an <see cref="ChangeNickNameRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ChangeNickNameRequest
            ToChangeNickNameRequest(
            object p)
        {
            // Callers must pass an instance whose runtime type is ChangeNickNameRequest or derives
            // from it.
            return (ChangeNickNameRequest) p;
        }

        /// <summary>
        /// converts a <c>Packet</c> object to <see cref="ChangeSubjectMessage"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ChangeSubjectMessage
            ToChangeSubjectMessage(
            Packet p)
        {
            // The same subject-change instance is returned, and the message body and subject stay
            // shared with the caller's reference.
            return (ChangeSubjectMessage) p;
        }

        /// <summary>
        /// converts a <see cref="AbstractMessagePacket"/> to <see cref="ChangeSubjectMessage"/> object
        /// </summary>
        /// <param name="p">AbstractMessagePacket input</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ChangeSubjectMessage
            ToChangeSubjectMessage(
                AbstractMessagePacket p)
        {
            // An AbstractMessagePacket argument binds here. A chat, normal or error message throws
            // unless it is a ChangeSubjectMessage.
            return (ChangeSubjectMessage) p;
        }

        /// <summary>
        /// converts an object (object is not null) to <see cref="ChangeSubjectMessage"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ChangeSubjectMessage
            ToChangeSubjectMessage(
            object p)
        {
            // The summary above says the object must be non-null, yet a reference cast lets null
            // through as null. Callers should not rely on an exception for null.
            return (ChangeSubjectMessage) p;
        }

        /// <summary>
        /// converts a <c>Packet</c> object to <see cref="CloseStreamRequest"/> object
        /// </summary>
        /// <param name="p">Packet input</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static CloseStreamRequest ToCloseStreamRequest(Packet p)
        {
            // Stream close is a Packet type, with no more specific overload offered here.
            return (CloseStreamRequest) p;
        }

        /// <summary>
        /// convert a non-null object to a <see cref="CloseStreamRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="CloseStreamRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static CloseStreamRequest ToCloseStreamRequest(
                object o)
        {
            // The summary calls for a non-null object, but a reference cast returns null for null
            // input without throwing.
            return (
                CloseStreamRequest) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="ExecuteCommandRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ExecuteCommandRequest
            ToCommandRequest(
            Packet p)
        {
            // The method name says CommandRequest but the return type is ExecuteCommandRequest.
            // Search for the method name, not the type name, when finding callers.
            return (ExecuteCommandRequest) p;
        }

        /// <summary>
        /// converts an object (that should be treated as an <see cref="ExecuteCommandRequest"/> object) to an <see cref="ExecuteCommandRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="ExecuteCommandRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ExecuteCommandRequest
            ToCommandRequest(
                object o)
        {
            // As with the Packet overload, the runtime type must be ExecuteCommandRequest or
            // derive from it.
            return (ExecuteCommandRequest) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="ExecuteCommandResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ExecuteCommandResponse
            ToCommandResponse(
            Packet p)
        {
            // ToCommandResponse returns ExecuteCommandResponse, which is a different type from the
            // request one above, so the two are not interchangeable.
            return (ExecuteCommandResponse) p;
        }

        /// <summary>
        /// converts an object (that should be treated as an <see cref="ExecuteCommandResponse"/> object) to an <see cref="ExecuteCommandResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="ExecuteCommandResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ExecuteCommandResponse
            ToCommandResponse(
                object o)
        {
            // Passing the request instance here throws, because the request and the response do
            // not share a cast path.
            return (ExecuteCommandResponse) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="CompressedResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static CompressedResponse
            ToCompressedResponse(
            Packet p)
        {
            // The compression acknowledgement is a Packet type. Only the Packet overload and the
            // object overload exist for it.
            return (CompressedResponse) p;
        }
        /// <summary>
        /// converts an object (that should be treated as an <see cref="CompressedResponse"/> object) to an <see cref="CompressedResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="CompressedResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static CompressedResponse
            ToCompressedResponse(
                    object o)
        {
            // A reference cast on an object argument returns the same instance or throws.
            return (
                 CompressedResponse) o;
        }

        /// <summary>
        /// converts an object (that should be treated as an <see cref="CompressionStreamFeature"/> object) to an <see cref="CompressionStreamFeature"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="CompressionStreamFeature"/> object</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static CompressionStreamFeature
            ToCompressionStreamFeature(
                object o)
        {
            // This is the only feature conversion with no typed overload; callers holding a
            // StreamFeature use this object overload.
            return (
                   CompressionStreamFeature)o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="CompressRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static CompressRequest
            ToCompressRequest(
            Packet p)
        {
            // The same instance is returned, so the compression method chosen on it stays shared
            // with the caller's reference.
            return (CompressRequest) p;
        }
        /// <summary>
        /// converts an object (that should be treated as an <see cref="CompressRequest"/> object) to an <see cref="CompressRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="CompressRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static CompressRequest
            ToCompressRequest(
                    object o)
        {
            // The runtime type must be CompressRequest; the CompressedResponse reply type fails
            // this cast.
            return (
                CompressRequest
                    ) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="CreateInstantRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static CreateInstantRoomRequest
            ToCreateInstantRoomRequest(
            Packet p)
        {
            // Room creation is an IQ set. Overloads for Packet, IQPacket, IQSetPacket and object
            // exist so that each static type binds without an extra cast.
            return (CreateInstantRoomRequest) p;
        }

        /// <summary>
        /// converts an <see cref="IQPacket"/> to <see cref="CreateInstantRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static CreateInstantRoomRequest
            ToCreateInstantRoomRequest(
            IQPacket p)
        {
            // An IQPacket of the get or result kind throws here unless its runtime type derives
            // from CreateInstantRoomRequest.
            return (CreateInstantRoomRequest) p;
        }

        /// <summary>
        /// converts an <see cref="IQSetPacket"/> to <see cref="CreateInstantRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static CreateInstantRoomRequest
            ToCreateInstantRoomRequest(
            IQSetPacket p)
        {
            // IQSetPacket is the closest typed input, and it is chosen over the IQPacket overload
            // when the argument is statically an IQSetPacket.
            return (CreateInstantRoomRequest) p;
        }

        /// <summary>
        /// converts an object (that should be treated as an <see cref="CreateInstantRoomRequest"/> object) to an <see cref="CreateInstantRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static CreateInstantRoomRequest
            ToCreateInstantRoomRequest(
                Object p)
        {
            // Object and object are the same type, so this is the usual object overload.
            return (CreateInstantRoomRequest) p;
        }

        /// <summary>
        /// returns a DateTime
        /// </summary>
        /// <param name="jabberDateTime"></param>
        /// <param name="convertToUTC"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DateTime
            ToDateTime(
            string jabberDateTime,
            bool convertToUTC)
        {
            // Null is rejected up front, so null input raises ArgumentNullException naming the
            // parameter rather than the parser's exception.
            if (jabberDateTime == null)
            {
                throw new ArgumentNullException("jabberDateTime");
            }

            // XmlConvert.ToDateTime(string) accepts the XML Schema date and time forms, including
            // those with an offset or a trailing Z, and throws FormatException for any other text,
            // including an empty string.
            if (convertToUTC)
            {
                // ToUniversalTime treats an Unspecified kind as local. For example,
                // "2004-03-01T12:00:00Z" read on a machine at +02:00 comes back from the parser as
                // 14:00 local, and this call turns it back into 12:00 UTC.
                return XmlConvert.ToDateTime(jabberDateTime).ToUniversalTime();
            }
            // Without the conversion the caller gets what the parser returns, which is local time
            // for input that carries an offset. The same text can therefore give different clock
            // values on machines in different zones.
            return XmlConvert.ToDateTime(
                jabberDateTime);
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="DeclineInvitationMessage"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DeclineInvitationMessage
            ToDeclineInvitationMessage(
            Packet p)
        {
            // An invitation decline is a message packet. A Packet whose runtime type differs
            // throws here.
            return (DeclineInvitationMessage) p;
        }

        /// <summary>
        /// converts an <see cref="AbstractMessagePacket"/> to <see cref="DeclineInvitationMessage"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DeclineInvitationMessage
            ToDeclineInvitationMessage(
                AbstractMessagePacket
                    p)
        {
            // An AbstractMessagePacket argument binds here. Only a runtime
            // DeclineInvitationMessage, or a derived type, passes.
            return (DeclineInvitationMessage) p;
        }

        /// <summary>
        /// converts an object (that should be treated as an <see cref="DeclineInvitationMessage"/> object) to an <see cref="DeclineInvitationMessage"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DeclineInvitationMessage
            ToDeclineInvitationMessage(
            Object p)
        {
            // The object overload applies the same cast without any compile-time narrowing.
            return (DeclineInvitationMessage) p;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="DestroyRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DestroyRoomRequest
            ToDestroyRoomRequest(
            Packet p)
        {
            // Room destruction is an IQ set. Like room creation, it offers overloads for Packet,
            // IQPacket, IQSetPacket and object.
            return (DestroyRoomRequest) p;
        }

        /// <summary>
        /// converts an <see cref="IQPacket"/> to <see cref="DestroyRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DestroyRoomRequest
            ToDestroyRoomRequest(
                IQPacket p)
        {
            // An IQPacket of any other kind fails here even if it targets the same room.
            return (DestroyRoomRequest) p;
        }

        /// <summary>
        /// converts an <see cref="IQSetPacket"/> to <see cref="DestroyRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DestroyRoomRequest
            ToDestroyRoomRequest(
                IQSetPacket p)
        {
            // This is the most specific typed overload; it is picked whenever the argument is
            // statically an IQSetPacket.
            return (DestroyRoomRequest) p;
        }

        /// <summary>
        /// converts an object (that should be treated as an <see cref="DestroyRoomRequest"/> object) to an <see cref="DestroyRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DestroyRoomRequest
            ToDestroyRoomRequest(
                Object p)
        {
            // Runtime type is the only check; the room address on the packet is not examined.
            return (DestroyRoomRequest) p;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="DialbackOpenStreamRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DialbackOpenStreamRequest
            ToDialbackOpenStreamRequest(
            Packet p)
        {
            // Dialback stream opening has no DialbackPacket overload, unlike the dialback request
            // and response types below, so a DialbackPacket argument binds to this Packet
            // overload.
            return (
                DialbackOpenStreamRequest
                    ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="DialbackOpenStreamRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="DialbackOpenStreamRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DialbackOpenStreamRequest
            ToDialbackOpenStreamRequest(
                object o)
        {
            // The object overload returns null for null input when this is a reference cast.
            return (
                DialbackOpenStreamRequest
                    ) o;
        }

        /// <summary>
        /// Converts <c>Packet</c> to <see cref="DialbackOpenStreamResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DialbackOpenStreamResponse
            ToDialbackOpenStreamResponse(
            Packet p)
        {
            // The opening request and the opening response are distinct runtime types, and the
            // request fails this cast.
            return (
                DialbackOpenStreamResponse
                    ) p;
        }

        /// <summary>
        /// Converts a <see cref="Packet"/> instance or derived object to <see cref="DialbackOpenStreamResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="DialbackOpenStreamResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DialbackOpenStreamResponse
            ToDialbackOpenStreamResponse(
                object o)
        {
            // Only the cast happens here; the stream header attributes are not read.
            return (
                    DialbackOpenStreamResponse
                        ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="DiscoveryInfoRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DiscoveryInfoRequest
            ToDiscoInfoRequest(
            Packet p)
        {
            // The method name says Disco but the type is DiscoveryInfoRequest. Both names refer to
            // the same conversion.
            return (DiscoveryInfoRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="DiscoveryInfoRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="DiscoveryInfoRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DiscoveryInfoRequest
            ToDiscoInfoRequest(
                object o)
        {
            // An items request fails this cast; info and items are separate runtime types.
            return (
                DiscoveryInfoRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="DiscoveryInfoResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DiscoveryInfoResponse
            ToDiscoInfoResponse(
            Packet p)
        {
            // Callers receive the same response instance, including any identities and features
            // already parsed into it.
            return (
                DiscoveryInfoResponse
                    ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="DiscoveryInfoResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="DiscoveryInfoResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DiscoveryInfoResponse
            ToDiscoInfoResponse(
                object o)
        {
            // The object overload behaves like the Packet overload, with no compile-time check.
            return (
                    DiscoveryInfoResponse
                        ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="DiscoveryItemsRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DiscoveryItemsRequest
            ToDiscoItemsRequest(
            Packet p)
        {
            // The items request is separate from the info request. A packet of one kind cannot
            // pass as the other.
            return (
                DiscoveryItemsRequest
                    ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="DiscoveryItemsRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="DiscoveryItemsRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DiscoveryItemsRequest
            ToDiscoItemsRequest(
                object o)
        {
            // A reference cast returns the same instance or throws InvalidCastException.
            return (
                    DiscoveryItemsRequest
                        ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="DiscoveryItemsResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DiscoveryItemsResponse
            ToDiscoItemsResponse(
            Packet p)
        {
            // The items response must be cast from its own runtime type, not from the items
            // request.
            return (
                    DiscoveryItemsResponse
                        ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="DiscoveryItemsResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="DiscoveryItemsResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static DiscoveryItemsResponse
            ToDiscoItemsResponse(
                object o)
        {
            // The object overload exists for callers that hold the response untyped.
            return (
                    DiscoveryItemsResponse
                        ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="ErrorDialbackConnectionResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ErrorDialbackConnectionResponse
            ToErrorDialbackConnectionResponse(
            Packet p)
        {
            // Error, invalid and valid dialback results are separate runtime types. Only the
            // matching one passes each cast.
            return (
                    ErrorDialbackConnectionResponse
                        ) p;
        }

        /// <summary>
        /// converts a <see cref="DialbackPacket"/> instance or derived object to <see cref="ErrorDialbackConnectionResponse"/> object
        /// </summary>
        /// <param name="p">object that should be treated as an <see cref="ErrorDialbackConnectionResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ErrorDialbackConnectionResponse
            ToErrorDialbackConnectionResponse(
                DialbackPacket p)
        {
            // A DialbackPacket argument binds here. Any other dialback kind throws.
            return (
                    ErrorDialbackConnectionResponse
                        ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="ErrorDialbackConnectionResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="ErrorDialbackConnectionResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ErrorDialbackConnectionResponse
            ToErrorDialbackConnectionResponse(
                object o)
        {
            // The object overload performs the same runtime check as the two typed overloads above
            // it.
            return (
                ErrorDialbackConnectionResponse
                    ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="FileTransferRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static FileTransferRequest
            ToFileTransferRequest(
            Packet p)
        {
            // The file transfer offer is a Packet type. A stream host negotiation packet fails
            // this cast.
            return (FileTransferRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="FileTransferRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="FileTransferRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static FileTransferRequest
            ToFileTransferRequest(
                object o)
        {
            // The object overload returns the caller's instance unchanged in content.
            return (
                FileTransferRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="FileTransferResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static FileTransferResponse
            ToFileTransferResponse(
            Packet p)
        {
            // The response type is distinct from the request type.
            return (FileTransferResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="FileTransferResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="FileTransferResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static FileTransferResponse
            ToFileTransferResponse(
                object o)
        {
            // Only the runtime type is checked; it does not matter whether the transfer was
            // accepted.
            return (
                    FileTransferResponse
                        ) o;
        }

        /// <summary>
        /// converts a packet to a GenericIQGetPacket
        /// </summary>
        /// <param name="p">The packet to convert</param>
        /// <returns>returns a GenericIQGetPacket</returns>
        [DebuggerStepThrough]
        public static GenericIQGetPacket
            ToGenericIQGetPacket(
            Packet p)
        {
            // A generic get IQ is a catch-all kind. A specific IQ type converts only if it derives
            // from GenericIQGetPacket.
            return (GenericIQGetPacket) p;
        }

        /// <summary>
        /// converts a packet to a GenericIQGetPacket
        /// </summary>
        /// <param name="p">The IQ packet to convert</param>
        /// <returns>returns a GenericIQGetPacket</returns>
        [DebuggerStepThrough]
        public static GenericIQGetPacket
            ToGenericIQGetPacket(
            IQPacket p)
        {
            // An IQPacket of the set or result kind fails here unless it derives from
            // GenericIQGetPacket.
            return (GenericIQGetPacket) p;
        }

        /// <summary>
        /// converts a packet to a GenericIQGetPacket
        /// </summary>
        /// <param name="o">The packet</param>
        /// <returns>returns a GenericIQGetPacket</returns>
        [DebuggerStepThrough]
        public static GenericIQGetPacket
            ToGenericIQGetPacket(
                object o)
        {
            // The object overload applies the same cast as the typed overloads.
            return (
                GenericIQGetPacket) o;
        }

        /// <summary>
        /// converts a packet to a GenericIQSetPacket
        /// </summary>
        /// <param name="p">the found packet</param>
        /// <returns>returns a GenericIQSetPacket</returns>
        [DebuggerStepThrough]
        public static GenericIQSetPacket
            ToGenericIQSetPacket(
            Packet p)
        {
            // The generic set IQ and the generic get IQ are different runtime types, so a packet
            // that passes one cast fails the other.
            return (GenericIQSetPacket) p;
        }

        /// <summary>
        /// converts a Iqpacket to a generic set packet
        /// </summary>
        /// <param name="p">the found packet</param>
        /// <returns>returns a GenericIQSetPacket</returns>
        [DebuggerStepThrough]
        public static GenericIQSetPacket
            ToGenericIQSetPacket(
            IQPacket p)
        {
            // An IQPacket argument binds here in preference to the Packet overload.
            return (GenericIQSetPacket) p;
        }

        /// <summary>
        /// This converts an object holding a GenericIQSetPacket to that type. Null comes back as
        /// null, and any other runtime type throws InvalidCastException.
        /// </summary>
        [DebuggerStepThrough]
        public static GenericIQSetPacket
            ToGenericIQSetPacket(
                object o)
        {
            return (GenericIQSetPacket) o;
        }

        /// <summary>
        /// converts a packet to a GenericPresenceRequest
        /// </summary>
        /// <param name="p">The packet</param>
        /// <returns>GenericPresenceRequest</returns>
        [DebuggerStepThrough]
        public static GenericPresenceRequest
            ToGenericPresenceRequest(
            Packet p)
        {
            // The generic presence kind converts only when the runtime type is
            // GenericPresenceRequest or derives from it.
            return (GenericPresenceRequest) p;
        }

        /// <summary>
        /// converts a PresencePacket to a GenericPresenceRequest
        /// </summary>
        /// <param name="p">The PresencePacket</param>
        /// <returns>GenericPresenceRequest</returns>
        [DebuggerStepThrough]
        public static GenericPresenceRequest
            ToGenericPresenceRequest(
            PresencePacket p)
        {
            // Other PresencePacket kinds, such as available or probe packets, throw here unless
            // they derive from GenericPresenceRequest.
            return (GenericPresenceRequest) p;
        }

        /// <summary>
        /// converts a generic object to a GenericPresenceRequest
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns>GenericPresenceRequest</returns>
        [DebuggerStepThrough]
        public static GenericPresenceRequest
            ToGenericPresenceRequest(
                Object o)
        {
            // Object here is the same as object, so this is the usual untyped overload.
            return (
                GenericPresenceRequest
                    ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="GroupChatMessage"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static GroupChatMessage
            ToGroupChatMessage(
            Packet p)
        {
            // A groupchat message is a message type; a Packet of any other runtime type throws.
            return (GroupChatMessage) p;
        }

        /// <summary>
        /// converts <c>AbstractMessagePacket</c> to <see cref="GroupChatMessage"/> object
        /// </summary>
        /// <param name="p">AbstractMessagePacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static GroupChatMessage
            ToGroupChatMessage(
                AbstractMessagePacket
                    p)
        {
            // An AbstractMessagePacket argument binds here rather than to the Packet overload.
            return (GroupChatMessage) p;
        }

        /// <summary>
        /// converts <c>MessagePacket</c> to <see cref="GroupChatMessage"/> object
        /// </summary>
        /// <param name="p">MessagePacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static GroupChatMessage
            ToGroupChatMessage(
                MessagePacket p)
        {
            // A MessagePacket argument binds here, since it is the most specific overload
            // available for that type.
            return (GroupChatMessage) p;
        }

        /// <summary>
        /// converts an object to <see cref="GroupChatMessage"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static GroupChatMessage
            ToGroupChatMessage(
            object p)
        {
            // The object overload carries the same runtime rule as the typed overloads.
            return (GroupChatMessage) p;
        }

        /// <summary>
        /// converts an <c>Packet</c> item to an IMUCUserNamespace
        /// </summary>
        /// <param name="p">Packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static IMUCUserNamespace ToIMUCUserNamespace(Packet p)
        {
            // don't default to UnknownMUCUserPacket object because sometimes we will want to return a null from the WConvert function
            return
                (IMUCUserNamespace) p;
        }

        /// <summary>
        /// converts an <see cref="OccupantAvailableResponse"/> item (derived from <c>MUCUserPacket</c>) to an <see cref="IMUCUserNamespace"/> object
        /// </summary>
        /// <param name="p">OccupantAvailableResponse item to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static IMUCUserNamespace ToIMUCUserNamespace(OccupantAvailableResponse p)
        {
            // The parameter type already implements IMUCUserNamespace, so this conversion is
            // implicit and cannot fail. Null in gives null out.
            return p;
        }

        /// <summary>
        /// converts an <see cref="OccupantUnavailableResponse"/> item (derived from <c>MUCUserPacket</c>) to an <see cref="IMUCUserNamespace"/> object
        /// </summary>
        /// <param name="p">OccupantUnavailableResponse item to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static IMUCUserNamespace ToIMUCUserNamespace(OccupantUnavailableResponse p)
        {
            // This is an implicit conversion, like the OccupantAvailableResponse overload; an
            // OccupantUnavailableResponse always satisfies the interface.
            return p;
        }

        /// <summary>
        /// converts a valid object into an IMUCUserNamespace object
        /// </summary>
        /// <param name="p">valid object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static IMUCUserNamespace ToIMUCUserNamespace(
            object p)
        {
            // The cast succeeds for any runtime type implementing IMUCUserNamespace, whatever its
            // class.
            return (IMUCUserNamespace) p;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="InitiateDialbackRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static InitiateDialbackRequest
            ToInitiateDialbackRequest(
            Packet p)
        {
            // Dialback initiation converts only from its own runtime type.
            return (InitiateDialbackRequest) p;
        }

        /// <summary>
        /// converts <c>DialbackPacket</c> to <see cref="InitiateDialbackRequest"/> object
        /// </summary>
        /// <param name="p">DialbackPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static InitiateDialbackRequest
            ToInitiateDialbackRequest(
                DialbackPacket p)
        {
            // A DialbackPacket argument binds here, and other dialback kinds throw.
            return (InitiateDialbackRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to a
        /// <see cref="InitiateDialbackRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="InitiateDialbackRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static InitiateDialbackRequest
            ToInitiateDialbackRequest(
                object o)
        {
            // The object overload gives the same result as the typed overloads for the same
            // instance.
            return (InitiateDialbackRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="InvalidDialbackConnectionResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static InvalidDialbackConnectionResponse
            ToInvalidDialbackConnectionResponse(
            Packet p)
        {
            // An invalid-connection result is not interchangeable with the valid-connection or
            // error results.
            return (
                InvalidDialbackConnectionResponse
                    ) p;
        }

        /// <summary>
        /// converts <c>DialbackPacket</c> to <see cref="InvalidDialbackConnectionResponse"/> object
        /// </summary>
        /// <param name="p">DialbackPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static InvalidDialbackConnectionResponse
            ToInvalidDialbackConnectionResponse(
                DialbackPacket p)
        {
            // The DialbackPacket overload narrows callers at compile time only.
            return (
                    InvalidDialbackConnectionResponse
                        ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="InvalidDialbackConnectionResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="InvalidDialbackConnectionResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static InvalidDialbackConnectionResponse
            ToInvalidDialbackConnectionResponse(
                object o)
        {
            // When this is a reference cast, null input returns null.
            return (
                    InvalidDialbackConnectionResponse
                        ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="InvalidDialbackKeyResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static InvalidDialbackKeyResponse
            ToInvalidDialbackKeyResponse(
            Packet p)
        {
            // The key result types for invalid and valid outcomes are separate, so a packet passes
            // only the cast for its own outcome.
            return (
                InvalidDialbackKeyResponse
                    ) p;
        }

        /// <summary>
        /// converts <c>DialbackPacket</c> to <see cref="InvalidDialbackKeyResponse"/> object
        /// </summary>
        /// <param name="p">DialbackPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static InvalidDialbackKeyResponse
            ToInvalidDialbackKeyResponse(
                DialbackPacket p)
        {
            // A DialbackPacket argument binds here ahead of the Packet overload.
            return (
                    InvalidDialbackKeyResponse
                        ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="InvalidDialbackKeyResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="InvalidDialbackKeyResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static InvalidDialbackKeyResponse
            ToInvalidDialbackKeyResponse(
                object o)
        {
            // The object overload applies the same runtime check.
            return (
                    InvalidDialbackKeyResponse
                        ) o;
        }

        /// <summary>
        /// Converts <c>Packet</c> to <see cref="InvitationMessage"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static InvitationMessage
            ToInvitationMessage(
            Packet p)
        {
            // An invitation and a decline are separate runtime types. Neither converts into the
            // other.
            return (InvitationMessage) p;
        }

        /// <summary>
        /// converts an <see cref="AbstractMessagePacket"/> object to <see cref="InvitationMessage"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static InvitationMessage
            ToInvitationMessage(
                AbstractMessagePacket
                    p)
        {
            // An AbstractMessagePacket argument binds here.
            return (InvitationMessage) p;
        }

        /// <summary>
        /// Converts a <c>Packet</c> object input to an <see cref="InvitationMessage"/> object
        /// </summary>
        /// <param name="p">data to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static InvitationMessage
            ToInvitationMessage(
            object p)
        {
            // The object overload applies the same cast as the typed overloads.
            return (InvitationMessage) p;
        }

        /// <summary>
        /// converts a packet to an <c>IQErrorResponse</c> object
        /// </summary>
        /// <param name="p">the input packet</param>
        /// <returns>An <c>IQErrorResponse</c></returns>
        [DebuggerStepThrough]
        public static IQErrorResponse
            ToIQErrorResponse(
            Packet p)
        {
            // An IQ result packet fails this cast; only error-type IQ instances pass.
            return (
                IQErrorResponse) p;
        }

        /// <summary>
        /// converts a packet to an <c>IQErrorResponse</c> object
        /// </summary>
        /// <param name="p">the input <c>IQPacket</c></param>
        /// <returns>An <c>IQErrorResponse</c></returns>
        [DebuggerStepThrough]
        public static IQErrorResponse
            ToIQErrorResponse(
            IQPacket p)
        {
            // An IQPacket argument binds here; get and set IQs throw.
            return (
                IQErrorResponse) p;
        }

        /// <summary>
        /// converts a object to an <c>IQErrorResponse</c> object
        /// </summary>
        /// <param name="o">the object</param>
        /// <returns>An <c>IQErrorResponse</c></returns>
        [DebuggerStepThrough]
        public static IQErrorResponse
            ToIQErrorResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (
                IQErrorResponse) o;
        }

        /// <summary>
        /// converts a packet to an <c>IQResultResponse</c> object
        /// </summary>
        /// <param name="p">the input packet</param>
        /// <returns>An <c>IQResultResponse</c></returns>
        [DebuggerStepThrough]
        public static IQResultResponse
            ToIQResultResponse(
            Packet p)
        {
            // An error IQ fails here; the result and error types are kept apart.
            return (
                IQResultResponse) p;
        }

        /// <summary>
        /// converts a <c>IQPacket</c> to an <c>IQResultResponse</c> object
        /// </summary>
        /// <param name="p">the input <c>IQPacket</c></param>
        /// <returns>An <c>IQResultResponse</c></returns>
        [DebuggerStepThrough]
        public static IQResultResponse
            ToIQResultResponse(
            IQPacket p)
        {
            // An IQPacket argument binds here ahead of the Packet overload.
            return (
                IQResultResponse) p;
        }

        /// <summary>
        /// converts an object to an <c>IQResultResponse</c> object
        /// </summary>
        /// <param name="o">the object</param>
        /// <returns>An <c>IQResultResponse</c></returns>
        [DebuggerStepThrough]
        public static IQResultResponse
            ToIQResultResponse(
            object o)
        {
            // The object overload applies the same cast.
            return (
                IQResultResponse) o;
        }

        /// <summary>
        /// Converts DateTime data to a string in Jabber date format.
        /// </summary>
        /// <param name="localDate">The local date to convert - only
        /// the date portion will be converted.</param>
        /// <returns>String in yyyy-MM-dd jabber date format.</returns>
        /// <remarks>No UTC conversion actions are applied to this method.  
        /// It is a direct conversion of localDate to a string.</remarks>
        [DebuggerStepThrough]
        public static string
            ToJabberDate(
            DateTime localDate)
        {
            // Like the time methods, this formats through XmlConvert, which uses the invariant
            // culture. The time of day and the Kind are ignored; for example, 2004-03-01 23:30
            // gives "2004-03-01".
            return XmlConvert.ToString(localDate, "yyyy-MM-dd");
        }

        /// <summary>
        /// Takes the DateTime data and places it in the correct XMPP string format.
        /// </summary>
        /// <param name="localDateTime">input DateTime format.</param>
        /// <param name="convertToUTC">A boolean value. if <c>true</c> - Converts the localDateTime to UTC and returns
        /// a string (ending in "Z"), in the format <c>yyyy-MM-ddTHH:mm:ssZ</c>
        /// <c>false</c> - Returns a string (ending with a local timezone value) in the format
        /// <c>yyyy-MM-ddTHH:mm:sszzzzzz</c></param>
        /// <returns>The XMPP spec string format:  "yyyy-MM-ddTHH:mm:ssZ" or "yyyy-MM-ddTHH:mm:sszzzzzz".</returns>
        [DebuggerStepThrough]
        public static string
            ToJabberDateTime(
            DateTime localDateTime,
            bool convertToUTC)
        {
            // Both branches format through XmlConvert, which uses the invariant culture, so the
            // separators and the calendar do not depend on the machine's settings.
            if (convertToUTC)
            {
                // Z is not a custom format specifier, so it is written literally. The time must be
                // converted to UTC first, or the suffix would mislabel local time; for example,
                // 14:00 local at +02:00 becomes "...T12:00:00Z". A Utc Kind is left unchanged, and
                // an Unspecified Kind is treated as local.
                return XmlConvert.ToString(localDateTime.ToUniversalTime(), "yyyy-MM-ddTHH:mm:ssZ");
            }
            else
            {
                // The z specifiers write the local offset, for example "+02:00". For a Utc Kind
                // value the offset written is still that of the local machine.
                return XmlConvert.ToString(localDateTime, "yyyy-MM-ddTHH:mm:sszzzzzz");
            }
        }

        /// <summary>
        /// converts an instance to a <see cref="JabberID"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="JabberID"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static JabberID ToJabberID(object o)
        {
            // The object overload is the only conversion for this type; the same instance is
            // returned.
            return (JabberID) o;
        }

        /// <summary>
        /// Converts an object to a <see cref="JabberIDCollection"/> object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static JabberIDCollection
            ToJabberIDCollection(
            object o)
        {
            // Only the runtime type is checked; the items in the collection are not checked.
            return (JabberIDCollection) o;
        }

        /// <summary>
        /// Takes the Time (DateTime) data and places it in the correct XMPP string format.
        /// </summary>
        /// <param name="localTime">input DateTime format.</param>
        /// <param name="convertToUTC">"true" - Converts the localTime to UTC and returns a string (ending in "Z") in the format HH:mm:ssZ or "false" - Returns a string (ending with a local timezone value) in the format HH:mm:sszzzzzz</param>
        /// <returns>The XMPP spec string format:  "HH:mm:ssZ" or "HH:mm:sszzzzzz".</returns>
        [DebuggerStepThrough]
        public static string
            ToJabberTime(
            DateTime localTime,
            bool convertToUTC)
        {
            // The output has no date part, so a UTC conversion that crosses midnight loses the day
            // change. For example, 01:00 local at +02:00 gives "23:00:00Z" on the previous day.
            if (convertToUTC)
            {
                // The literal Z suffix is only correct because of the ToUniversalTime call just
                // before it.
                return XmlConvert.ToString(localTime.ToUniversalTime(), "HH:mm:ssZ");
            }
            else
            {
                // The offset comes from the local zone, and the date is dropped, as it is in the
                // UTC branch.
                return XmlConvert.ToString(localTime, "HH:mm:sszzzzzz");
            }
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="JoinRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static JoinRoomRequest
            ToJoinRoomRequest(
            Packet p)
        {
            // Joining a room travels as presence. A Packet of any other runtime type throws here.
            return (JoinRoomRequest) p;
        }
        /// <summary>
        /// converts a <c>PresencePacket</c> to <see cref="JoinRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static JoinRoomRequest
            ToJoinRoomRequest(
            PresencePacket p)
        {
            // A PresencePacket argument binds here; other presence kinds throw.
            return (JoinRoomRequest) p;
        }

        /// <summary>
        /// converts an object to <see cref="JoinRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static JoinRoomRequest
            ToJoinRoomRequest(
            object p)
        {
            // The object overload applies the same cast.
            return (JoinRoomRequest) p;
        }

        /// <summary>
        /// converts an Packet to a <see cref="LastRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static LastRequest ToLastRequest(Packet p)
        {
            // A last-activity request converts only from its own runtime type.
            return (
                LastRequest) p;
        }

        /// <summary>
        /// converts a object to a <see cref="LastRequest"/> object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static LastRequest ToLastRequest(
                object o)
        {
            // The object overload behaves the same, apart from compile-time checking.
            return (
                LastRequest) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="LastResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static LastResponse ToLastResponse(Packet p)
        {
            // The response type is distinct from the request type.
            return (
                LastResponse) p;
        }

        /// <summary>
        /// Converts a object to <see cref="LastResponse"/> object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static LastResponse ToLastResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (
                LastResponse) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="LeaveRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static LeaveRoomRequest
            ToLeaveRoomRequest(
            Packet p)
        {
            // Leaving a room travels as unavailable presence; only a LeaveRoomRequest runtime type
            // passes.
            return (LeaveRoomRequest) p;
        }
        /// <summary>
        /// converts a <c>PresencePacket</c> to <see cref="LeaveRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static LeaveRoomRequest
            ToLeaveRoomRequest(
                PresencePacket p)
        {
            // A PresencePacket argument binds here.
            return (LeaveRoomRequest) p;
        }
        /// <summary>
        /// converts a <c>UnavailableRequest</c> to <see cref="LeaveRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static LeaveRoomRequest
            ToLeaveRoomRequest(
            UnavailableRequest p)
        {
            // A plain UnavailableRequest throws here unless its runtime type derives from
            // LeaveRoomRequest.
            return (LeaveRoomRequest) p;
        }

        /// <summary>
        /// converts an object to <see cref="LeaveRoomRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static LeaveRoomRequest
            ToLeaveRoomRequest(
            object p)
        {
            // The object overload applies the same cast.
            return (LeaveRoomRequest) p;
        }

        /// <summary>
        /// converts a <c>Packet</c> to an <see cref="MessageErrorPacket"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static MessageErrorPacket
            ToMessageErrorPacket(
            Packet p)
        {
            // An error message packet converts only from its own runtime type.
            return (MessageErrorPacket) p;
        }

        /// <summary>
        /// converts an object to an <see cref="MessageErrorPacket"/> object
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static MessageErrorPacket
            ToMessageErrorPacket(
                object o)
        {
            // The object overload applies the same cast.
            return (MessageErrorPacket) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="MessagePacket"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static MessagePacket ToMessagePacket(Packet p)
        {
            // Any message type deriving from MessagePacket passes this cast.
            return (MessagePacket) p;
        }

        /// <summary>
        /// converts an object to <see cref="MessagePacket"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static MessagePacket ToMessagePacket(
                object p)
        {
            // The object overload applies the same cast.
            return (MessagePacket) p;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="OccupantAvailableResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OccupantAvailableResponse
            ToOccupantAvailableResponse(
            Packet p)
        {
            // Occupant presence converts only from its own runtime type or a derived one.
            return (OccupantAvailableResponse) p;
        }

        /// <summary>
        /// converts a <c>AvailableRequest</c> to <see cref="OccupantAvailableResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OccupantAvailableResponse
            ToOccupantAvailableResponse(
                AvailableRequest p)
        {
            // An AvailableRequest argument binds here ahead of the PresencePacket overload.
            return (OccupantAvailableResponse) p;
        }

        /// <summary>
        /// converts a <c>PresencePacket</c> to <see cref="OccupantAvailableResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OccupantAvailableResponse
            ToOccupantAvailableResponse(
                PresencePacket p)
        {
            // A PresencePacket argument binds here.
            return (OccupantAvailableResponse) p;
        }

        /// <summary>
        /// converts an object to <see cref="OccupantAvailableResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OccupantAvailableResponse
            ToOccupantAvailableResponse(
                Object p)
        {
            // The object overload applies the same cast.
            return (OccupantAvailableResponse) p;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="OccupantUnavailableResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OccupantUnavailableResponse
            ToOccupantUnavailableResponse(
            Packet p)
        {
            // Occupant available and unavailable responses are separate runtime types.
            return (OccupantUnavailableResponse) p;
        }
        /// <summary>
        /// converts a <c>PresencePacket</c> to <see cref="OccupantUnavailableResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OccupantUnavailableResponse
            ToOccupantUnavailableResponse(
            PresencePacket p)
        {
            // A PresencePacket argument binds here.
            return (OccupantUnavailableResponse) p;
        }
        /// <summary>
        /// converts a <c>UnavailableRequest</c> to <see cref="OccupantUnavailableResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OccupantUnavailableResponse
            ToOccupantUnavailableResponse(
                UnavailableRequest p)
        {
            // An UnavailableRequest argument binds here; the cast fails unless the runtime type
            // derives from OccupantUnavailableResponse.
            return (OccupantUnavailableResponse) p;
        }

        /// <summary>
        /// converts an object to <see cref="OccupantUnavailableResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OccupantUnavailableResponse
            ToOccupantUnavailableResponse(
                Object p)
        {
            // The object overload applies the same cast.
            return (OccupantUnavailableResponse) p;
        }

        /// <summary>
        /// Converts <c>Packet</c> to <see cref="OpenStreamRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OpenStreamRequest
            ToOpenStreamRequest(
            Packet p)
        {
            // The opening request converts only from its own runtime type.
            return (OpenStreamRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="OpenStreamRequest"/> object - <c>null</c> is a valid return object.
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="OpenStreamRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OpenStreamRequest
            ToOpenStreamRequest(
                object o)
        {
            // The summary states null is a valid result: null in gives null out, so callers must
            // check for it.
            return (OpenStreamRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="OpenStreamResponse"/> object - <c>null</c> is a valid return object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OpenStreamResponse
            ToOpenStreamResponse(
            Packet p)
        {
            // Null input returns null here as well, so check the result before using it.
            return (OpenStreamResponse) p;
        }

        /// <summary>
        /// <c>null</c> is a valid return value.
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="OpenStreamResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="OpenStreamResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OpenStreamResponse
            ToOpenStreamResponse(
                object o)
        {
            // The object overload keeps the same null-in, null-out rule.
            return (OpenStreamResponse) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="OwnerGetRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OwnerGetRequest ToOwnerGetRequest(
            Packet p)
        {
            // The owner get request converts only from its own runtime type.
            return (OwnerGetRequest) p;
        }
        /// <summary>
        /// converts a <c>IQPacket</c> to <see cref="OwnerGetRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OwnerGetRequest
            ToOwnerGetRequest(
            IQPacket p)
        {
            // An IQPacket argument binds here.
            return (OwnerGetRequest) p;
        }

        /// <summary>
        /// converts an object to <see cref="OwnerGetRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OwnerGetRequest
            ToOwnerGetRequest(
            object p)
        {
            // The object overload applies the same cast.
            return (OwnerGetRequest) p;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="OwnerSetRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OwnerSetRequest
            ToOwnerSetRequest(
            Packet p)
        {
            // The owner set request and the owner get request are separate runtime types.
            return (OwnerSetRequest) p;
        }

        /// <summary>
        /// converts a <c>IQPacket</c> to <see cref="OwnerSetRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OwnerSetRequest
            ToOwnerSetRequest(
            IQPacket p)
        {
            // An IQPacket argument binds here.
            return (OwnerSetRequest) p;
        }

        /// <summary>
        /// converts a <c>IQSetPacket</c> to <see cref="OwnerSetRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OwnerSetRequest
            ToOwnerSetRequest(
                IQSetPacket p)
        {
            // This is the most specific typed overload, chosen for IQSetPacket arguments.
            return (OwnerSetRequest) p;
        }

        /// <summary>
        /// converts an object to <see cref="OwnerSetRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static OwnerSetRequest
            ToOwnerSetRequest(
                Object p)
        {
            // The object overload applies the same cast.
            return (OwnerSetRequest) p;
        }

        /// <summary>
        /// converts <c>IQPacket</c> to <see cref="Packet"/> object
        /// </summary>
        /// <param name="p">IQPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static Packet ToPacket(IQPacket p)
        {
            // This is an upcast when IQPacket derives from Packet, so it cannot fail, and the same
            // instance is returned.
            return p;
        }

        /// <summary>
        /// converts <c>AbstractMessagePacket</c> to <see cref="Packet"/> object
        /// </summary>
        /// <param name="p">AbstractMessagePacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static Packet ToPacket(
            AbstractMessagePacket p)
        {
            // This is an upcast; no runtime check can fail.
            return p;
        }

        /// <summary>
        /// converts <c>PresencePacket</c> to <see cref="Packet"/> object
        /// </summary>
        /// <param name="p">PresencePacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static Packet ToPacket(
            PresencePacket p)
        {
            // This is an upcast; the same instance is returned.
            return p;
        }

        /// <summary>
        /// converts an object to <c>Packet</c> object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static Packet ToPacket(Object o)
        {
            // Only the object overload can throw, because the caller's static type gives no
            // guarantee.
            return (Packet) o;
        }

        /// <summary>
        /// converts an XMPPException object to <see cref="PacketException"/> object
        /// </summary>
        /// <param name="ex">XMPPException input</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static PacketException ToPacketException(XMPPException ex)
        {
            // A different XMPPException subtype, such as StreamException, throws here.
            return (PacketException) ex;
        }

        /// <summary>
        /// converts an object to <see cref="PacketException"/> object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static PacketException ToPacketException(object o)
        {
            // The object overload applies the same cast.
            return (PacketException) o;
        }

        /// <summary>
        /// converts an object to <see cref="PacketExtension"/> object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static PacketExtension ToPacketExtension(object o)
        {
            // Any subtype of PacketExtension passes this cast.
            return (PacketExtension) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to an <see cref="ErrorResponse"/> packet object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ErrorResponse
            ToPresenceErrorResponsePacket(
            Packet p)
        {
            // The method name says presence error, but the target is ErrorResponse. A Packet of
            // any other runtime type throws.
            return (ErrorResponse) p;
        }

        /// <summary>
        /// converts a <c>PresencePacket</c> to an <see cref="ErrorResponse"/> packet object
        /// </summary>
        /// <param name="p">PresencePacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ErrorResponse
            ToPresenceErrorResponsePacket(
            PresencePacket p)
        {
            // A PresencePacket argument binds here.
            return (ErrorResponse) p;
        }

        /// <summary>
        /// converts an object to an <see cref="ErrorResponse"/> packet object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ErrorResponse
            ToPresenceErrorResponsePacket(
                object o)
        {
            // The object overload applies the same cast.
            return (ErrorResponse) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="PresencePacket"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static PresencePacket ToPresencePacket(Packet p)
        {
            // Any presence kind deriving from PresencePacket passes this cast.
            return (PresencePacket) p;
        }

        /// <summary>
        /// converts a <c>AvailableRequest</c> to <see cref="PresencePacket"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static PresencePacket
            ToPresencePacket(
            AvailableRequest p)
        {
            // This is an implicit widening conversion with no runtime check, so it cannot throw.
            return p;
        }

        /// <summary>
        /// converts a <c>UnavailableRequest</c> to <see cref="PresencePacket"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static PresencePacket
            ToPresencePacket(
            UnavailableRequest p)
        {
            // This is an implicit widening conversion and cannot throw.
            return p;
        }

        /// <summary>
        /// converts an object to <see cref="PresencePacket"/> object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static PresencePacket
            ToPresencePacket(
                object o)
        {
            // The object overload applies the same cast.
            return (PresencePacket) o;
        }

        /// <summary>
        /// Converts packet to a PrivateGetRequest object
        /// </summary>
        /// <param name="p">A packet that will be converted</param>
        /// <returns>A converted packet as an object</returns>
        [DebuggerStepThrough]
        public static PrivateGetRequest
            ToPrivateGetRequest(
            Packet p)
        {
            // Private storage get, get response and storage request are three separate runtime
            // types.
            return (PrivateGetRequest) p;
        }

        /// <summary>
        /// Converts an Object to a PrivateGetRequest object
        /// </summary>
        /// <param name="o">An object that will be converted</param>
        /// <returns>A converted object</returns>
        [DebuggerStepThrough]
        public static PrivateGetRequest
            ToPrivateGetRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (
                PrivateGetRequest) o;
        }

        /// <summary>
        /// Converts packet to a PrivateGetResponse object
        /// </summary>
        /// <param name="p">A packet that will be converted</param>
        /// <returns>A converted packet as an object</returns>
        [DebuggerStepThrough]
        public static PrivateGetResponse
            ToPrivateGetResponse(
            Packet p)
        {
            // The response type differs from the request type.
            return (PrivateGetResponse) p;
        }

        /// <summary>
        /// Converts an Object to a PrivateGetResponse object
        /// </summary>
        /// <param name="o">An object that will be converted</param>
        /// <returns>A converted object</returns>
        [DebuggerStepThrough]
        public static PrivateGetResponse
            ToPrivateGetResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (
                PrivateGetResponse) o;
        }

        /// <summary>
        /// Converts packet to a PrivateStorageRequest object
        /// </summary>
        /// <param name="p">A packet that will be converted</param>
        /// <returns>A converted packet as an object</returns>
        [DebuggerStepThrough]
        public static PrivateStorageRequest
            ToPrivateStorageRequest(
            Packet p)
        {
            // The same instance is returned, so the stored XML stays shared with the caller's
            // reference.
            return (
                PrivateStorageRequest
                    ) p;
        }

        /// <summary>
        /// Converts an Object to a PrivateStorageRequest object
        /// </summary>
        /// <param name="o">An object that will be converted</param>
        /// <returns>A converted object</returns>
        [DebuggerStepThrough]
        public static PrivateStorageRequest
            ToPrivateStorageRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (
                PrivateStorageRequest
                    ) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="ProbeRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ProbeRequest ToProbeRequest(Packet p)
        {
            // A probe converts only from its own runtime type.
            return (ProbeRequest) p;
        }

        /// <summary>
        /// converts a <c>PresencePacket</c> to <see cref="ProbeRequest"/> object
        /// </summary>
        /// <param name="p">PresencePacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ProbeRequest ToProbeRequest(PresencePacket p)
        {
            // A PresencePacket argument binds here.
            return (ProbeRequest) p;
        }

        /// <summary>
        /// converts an object to <see cref="ProbeRequest"/> object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ProbeRequest ToProbeRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (ProbeRequest) o;
        }

        /// <summary>
        /// Converts <c>Packet</c> to <see cref="RegisterInfoRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RegisterInfoRequest
            ToRegisterInfoRequest(
            Packet p)
        {
            // Registration info, remove and register requests are separate runtime types.
            return (RegisterInfoRequest) p;
        }

        /// <summary>
        /// Converts <c>IQPacket</c> to <see cref="RegisterInfoRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RegisterInfoRequest
            ToRegisterInfoRequest(
                IQPacket p)
        {
            // An IQPacket argument binds here.
            return (RegisterInfoRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="RegisterInfoRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="RegisterInfoRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RegisterInfoRequest
            ToRegisterInfoRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (
                RegisterInfoRequest) o;
        }

        /// <summary>
        /// Converts <c>Packet</c> to <see cref="RegisterInfoResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RegisterInfoResponse
            ToRegisterInfoResponse(
            Packet p)
        {
            // The info response differs from the info request.
            return (RegisterInfoResponse) p;
        }

        /// <summary>
        /// Converts <c>IQPacket</c> to <see cref="RegisterInfoResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RegisterInfoResponse
            ToRegisterInfoResponse(
                IQPacket p)
        {
            // An IQPacket argument binds here.
            return (RegisterInfoResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="RegisterInfoResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="RegisterInfoResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RegisterInfoResponse
            ToRegisterInfoResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (RegisterInfoResponse
                        ) o;
        }

        /// <summary>
        /// Converts <c>Packet</c> to <see cref="RegisterRemoveRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RegisterRemoveRequest
            ToRegisterRemoveRequest(
            Packet p)
        {
            // A removal request converts only from its own runtime type.
            return (
                RegisterRemoveRequest
                    ) p;
        }

        /// <summary>
        /// Converts <c>IQPacket</c> to <see cref="RegisterRemoveRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RegisterRemoveRequest
            ToRegisterRemoveRequest(
                IQPacket p)
        {
            // An IQPacket argument binds here.
            return (
                RegisterRemoveRequest
                    ) p;
        }

        /// <summary>
        /// Converts a <see cref="Packet"/> instance or derived object to <see cref="RegisterRemoveRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="RegisterRemoveRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RegisterRemoveRequest
            ToRegisterRemoveRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (
                    RegisterRemoveRequest
                        ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="RegisterRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RegisterRequest
            ToRegisterRequest(
            Packet p)
        {
            // A register request converts only from its own runtime type.
            return (RegisterRequest) p;
        }

        /// <summary>
        /// converts <c>IQPacket</c> to <see cref="RegisterRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RegisterRequest
            ToRegisterRequest(
                IQPacket p)
        {
            // An IQPacket argument binds here.
            return (RegisterRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="RegisterRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="RegisterRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RegisterRequest
            ToRegisterRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (
                RegisterRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="ResourceBindRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ResourceBindRequest
            ToResourceBindRequest(
            Packet p)
        {
            // A resource binding request converts only from its own runtime type.
            return (
                ResourceBindRequest
                    ) p;
        }

        /// <summary>
        /// converts <c>IQPacket</c> to <see cref="ResourceBindRequest"/>object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ResourceBindRequest
            ToResourceBindRequest(
                IQPacket p)
        {
            // An IQPacket argument binds here.
            return (
                ResourceBindRequest
                    ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="ResourceBindRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="ResourceBindRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ResourceBindRequest
            ToResourceBindRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (
                ResourceBindRequest
                    ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="ResourceBindResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ResourceBindResponse
            ToResourceBindResponse(
            Packet p)
        {
            // The binding response differs from the binding request.
            return (
                    ResourceBindResponse
                        ) p;
        }

        /// <summary>
        /// converts <c>IQPacket</c> to <see cref="ResourceBindResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ResourceBindResponse
            ToResourceBindResponse(
                IQPacket p)
        {
            // An IQPacket argument binds here.
            return (
                    ResourceBindResponse
                        ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="ResourceBindResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="ResourceBindResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ResourceBindResponse
            ToResourceBindResponse(
                    object o)
        {
            // The object overload applies the same cast.
            return (
                ResourceBindResponse
                    ) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="RoomCancelConfigurationRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomCancelConfigurationRequest
            ToRoomCancelConfigurationRequest(
            Packet p)
        {
            // Cancelling room configuration is an IQ set. Overloads exist for Packet, IQPacket,
            // IQSetPacket and object.
            return
                (RoomCancelConfigurationRequest) p;
        }

        /// <summary>
        /// converts a <c>IQPacket</c> to <see cref="RoomCancelConfigurationRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomCancelConfigurationRequest
            ToRoomCancelConfigurationRequest(
            IQPacket p)
        {
            // An IQPacket argument binds here.
            return
                (RoomCancelConfigurationRequest) p;
        }

        /// <summary>
        /// converts a <c>IQSetPacket</c> to <see cref="RoomCancelConfigurationRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomCancelConfigurationRequest
            ToRoomCancelConfigurationRequest(
            IQSetPacket p)
        {
            // This is the most specific overload, chosen for IQSetPacket arguments.
            return (RoomCancelConfigurationRequest
                        ) p;
        }

        /// <summary>
        /// converts an object to <see cref="RoomCancelConfigurationRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomCancelConfigurationRequest
            ToRoomCancelConfigurationRequest(
            object p)
        {
            // The object overload applies the same cast.
            return (RoomCancelConfigurationRequest
                        ) p;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="RoomConfigurationOptionsRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomConfigurationOptionsRequest
            ToRoomConfigurationOptionsRequest(
            Packet p)
        {
            // Asking for configuration options is an IQ get, so this type takes an IQGetPacket
            // overload rather than an IQSetPacket one.
            return (
                RoomConfigurationOptionsRequest
                    ) p;
        }

        /// <summary>
        /// converts a <c>IQGetPacket</c> to <see cref="RoomConfigurationOptionsRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomConfigurationOptionsRequest
            ToRoomConfigurationOptionsRequest(
            IQGetPacket p)
        {
            // IQGetPacket is the most specific typed input for this type.
            return (
                RoomConfigurationOptionsRequest
                    ) p;
        }
        /// <summary>
        /// converts a <c>IQPacket</c> to <see cref="RoomConfigurationOptionsRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomConfigurationOptionsRequest
            ToRoomConfigurationOptionsRequest(
            IQPacket p)
        {
            // An IQPacket argument binds here when the static type is no narrower.
            return (
                RoomConfigurationOptionsRequest
                    ) p;
        }

        /// <summary>
        /// converts an object to <see cref="RoomConfigurationOptionsRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomConfigurationOptionsRequest
            ToRoomConfigurationOptionsRequest(
            object p)
        {
            // The object overload applies the same cast.
            return (
                RoomConfigurationOptionsRequest
                    ) p;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="RoomConfigurationOptionsResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomConfigurationOptionsResponse
            ToRoomConfigurationOptionsResponse(
            Packet p)
        {
            // The options response differs from the options request.
            return (
                    RoomConfigurationOptionsResponse
                        ) p;
        }
        /// <summary>
        /// converts a <c>IQPacket</c> to <see cref="RoomConfigurationOptionsResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomConfigurationOptionsResponse
            ToRoomConfigurationOptionsResponse(
            IQPacket p)
        {
            // An IQPacket argument binds here.
            return (
                    RoomConfigurationOptionsResponse
                        ) p;
        }
        /// <summary>
        /// converts a <c>IQResultPacket</c> to <see cref="RoomConfigurationOptionsResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomConfigurationOptionsResponse
            ToRoomConfigurationOptionsResponse(
            IQResultPacket p)
        {
            // IQResultPacket is the most specific typed input, because the response arrives as an
            // IQ result.
            return (
                    RoomConfigurationOptionsResponse
                        ) p;
        }

        /// <summary>
        /// converts an object to <see cref="RoomConfigurationOptionsResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomConfigurationOptionsResponse
            ToRoomConfigurationOptionsResponse(
                object p)
        {
            // The object overload applies the same cast.
            return (
                    RoomConfigurationOptionsResponse
                        ) p;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="RoomConfigurationRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomConfigurationRequest
            ToRoomConfigurationRequest(
            Packet p)
        {
            // Submitting a room configuration is an IQ set.
            return (RoomConfigurationRequest) p;
        }
        /// <summary>
        /// converts a <c>IQPacket</c> to <see cref="RoomConfigurationRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomConfigurationRequest
            ToRoomConfigurationRequest(
            IQPacket p)
        {
            // An IQPacket argument binds here.
            return (RoomConfigurationRequest) p;
        }
        /// <summary>
        /// converts a <c>IQSetPacket</c> to <see cref="RoomConfigurationRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomConfigurationRequest
            ToRoomConfigurationRequest(
                IQSetPacket p)
        {
            // This is the most specific overload, chosen for IQSetPacket arguments.
            return (RoomConfigurationRequest) p;
        }
        /// <summary>
        /// converts an object to <see cref="RoomConfigurationRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RoomConfigurationRequest
            ToRoomConfigurationRequest(
            object p)
        {
            // The object overload applies the same cast.
            return (RoomConfigurationRequest) p;
        }

        /// <summary>
        /// Converts <c>Packet</c> to <see cref="RosterChange"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RosterChange
            ToRosterChange(
            Packet p)
        {
            // A roster push converts only from its own runtime type.
            return (RosterChange) p;
        }

        /// <summary>
        /// Converts object to <see cref="RosterChange"/> object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static RosterChange
            ToRosterChange(
            object o)
        {
            // The object overload applies the same cast.
            return (RosterChange) o;
        }

        /// <summary>
        /// Convert an Object to RosterItem
        /// </summary>
        /// <param name="o">Object that represents a RosterItem</param>
        /// <returns>An instance of RosterItem</returns>
        [DebuggerStepThrough]
        public static RosterItem
            ToRosterItem(
                object o)
        {
            // Only the object overload exists, so every caller gets a runtime check.
            return (RosterItem) o;
        }

        /// <summary>
        /// Convert an Object to a RosterRequest
        /// </summary>
        /// <param name="o">Object that represents a RosterRequest</param>
        /// <returns>An instance of RosterRequest</returns>
        [DebuggerStepThrough]
        public static RosterRequest
            ToRosterRequest(
                object o)
        {
            // Only the object overload exists for this type.
            return (RosterRequest) o;
        }

        /// <summary>
        /// Convert an Object to a RosterResponse
        /// </summary>
        /// <param name="o">Object that represents a RosterResponse</param>
        /// <returns>An instance of RosterResponse</returns>
        [DebuggerStepThrough]
        public static RosterResponse
            ToRosterResponse(
                object o)
        {
            // Only the object overload exists for this type.
            return (RosterResponse) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="SASLAbortRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLAbortRequest
            ToSASLAbortRequest(
            Packet p)
        {
            // Each SASL step is a separate runtime type; only the matching one passes.
            return (SASLAbortRequest) p;
        }

        /// <summary>
        /// converts <c>SASLPacket</c> to <see cref="SASLAbortRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLAbortRequest
            ToSASLAbortRequest(
                SASLPacket p)
        {
            // A SASLPacket argument binds here.
            return (SASLAbortRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="SASLAbortRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="SASLAbortRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLAbortRequest
            ToSASLAbortRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (SASLAbortRequest) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="SASLChallengeResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLChallengeResponse
            ToSASLChallengeResponse(
            Packet p)
        {
            // A challenge converts only from its own runtime type.
            return (SASLChallengeResponse) p;
        }

        /// <summary>
        /// converts a <see cref="SASLPacket"/> to <see cref="SASLChallengeResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLChallengeResponse
            ToSASLChallengeResponse(
                SASLPacket p)
        {
            // A SASLPacket argument binds here.
            return (SASLChallengeResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="SASLChallengeResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="SASLChallengeResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLChallengeResponse
            ToSASLChallengeResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (SASLChallengeResponse) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="SASLFailureResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLFailureResponse
            ToSASLFailureResponse(
            Packet p)
        {
            // A failure converts only from its own runtime type.
            return (SASLFailureResponse) p;
        }

        /// <summary>
        /// converts <c>SASLPacket</c> to <see cref="SASLFailureResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLFailureResponse
            ToSASLFailureResponse(
                SASLPacket p)
        {
            // A SASLPacket argument binds here.
            return (SASLFailureResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="SASLFailureResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="SASLFailureResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLFailureResponse
            ToSASLFailureResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (SASLFailureResponse) o;
        }

        /// <summary>
        /// Converts <c>Packet</c> to <see cref="SASLMechanismRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLMechanismRequest
            ToSASLMechanismRequest(
            Packet p)
        {
            // A mechanism request converts only from its own runtime type.
            return (SASLMechanismRequest) p;
        }

        /// <summary>
        /// Converts <c>SASLPacket</c> to <see cref="SASLMechanismRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLMechanismRequest
            ToSASLMechanismRequest(
                SASLPacket p)
        {
            // A SASLPacket argument binds here.
            return (SASLMechanismRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="SASLMechanismRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="SASLMechanismRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLMechanismRequest
            ToSASLMechanismRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (SASLMechanismRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="SASLResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLResponse
            ToSASLResponse(
            Packet p)
        {
            // A response converts only from its own runtime type.
            return (SASLResponse) p;
        }

        /// <summary>
        /// converts <c>SASLPacket</c> to <see cref="SASLResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLResponse
            ToSASLResponse(
                SASLPacket p)
        {
            // A SASLPacket argument binds here.
            return (SASLResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="SASLResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="SASLResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLResponse
            ToSASLResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (SASLResponse) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to <see cref="SASLSuccessResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLSuccessResponse
            ToSASLSuccessResponse(
            Packet p)
        {
            // A success converts only from its own runtime type.
            return (SASLSuccessResponse) p;
        }

        /// <summary>
        /// converts a <see cref="SASLPacket"/> to <see cref="SASLSuccessResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLSuccessResponse
            ToSASLSuccessResponse(
                SASLPacket p)
        {
            // A SASLPacket argument binds here.
            return (SASLSuccessResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="SASLSuccessResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="SASLSuccessResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SASLSuccessResponse
            ToSASLSuccessResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (SASLSuccessResponse) o;
        }

        /// <summary>
        /// Converts packet to a SearchInfoRequest object
        /// </summary>
        /// <param name="p">A packet that will be converted</param>
        /// <returns>A converted packet as an object</returns>
        [DebuggerStepThrough]
        public static SearchInfoRequest
            ToSearchInfoRequest(
            Packet p)
        {
            // The search info request, search request and their responses are four separate
            // runtime types.
            return (SearchInfoRequest) p;
        }

        /// <summary>
        /// Converts an Object to a SearchInfoRequest object
        /// </summary>
        /// <param name="o">An object that will be converted</param>
        /// <returns>A converted object</returns>
        [DebuggerStepThrough]
        public static SearchInfoRequest
            ToSearchInfoRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (SearchInfoRequest) o;
        }

        /// <summary>
        /// Converts an IQPacket to a SearchInfoRequest object
        /// </summary>
        /// <param name="p">A packet that will be converted</param>
        /// <returns>A converted packet as an object</returns>
        [DebuggerStepThrough]
        public static SearchInfoRequest
            ToSearchInfoRequest(
                IQPacket p)
        {
            // An IQPacket argument binds here rather than to the Packet overload.
            return (SearchInfoRequest) p;
        }

        /// <summary>
        /// Converts packet to a SearchInfoResponse object
        /// </summary>
        /// <param name="p">A packet that will be converted</param>
        /// <returns>A converted packet as an object</returns>
        [DebuggerStepThrough]
        public static SearchInfoResponse
            ToSearchInfoResponse(
            Packet p)
        {
            // The info response differs from the info request.
            return (SearchInfoResponse) p;
        }

        /// <summary>
        /// Converts an Object to a SearchInfoResponse object
        /// </summary>
        /// <param name="o">An object that will be converted</param>
        /// <returns>A converted object</returns>
        [DebuggerStepThrough]
        public static SearchInfoResponse
            ToSearchInfoResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (SearchInfoResponse) o;
        }

        /// <summary>
        /// Converts an IQPacket to a SearchInfoResponse object
        /// </summary>
        /// <param name="p">A packet that will be converted</param>
        /// <returns>A converted packet as an object</returns>
        [DebuggerStepThrough]
        public static SearchInfoResponse
            ToSearchInfoResponse(
                IQPacket p)
        {
            // An IQPacket argument binds here.
            return (SearchInfoResponse) p;
        }

        /// <summary>
        /// Converts packet to a SearchRequest object
        /// </summary>
        /// <param name="p">A packet that will be converted</param>
        /// <returns>A converted packet as an object</returns>
        [DebuggerStepThrough]
        public static SearchRequest
            ToSearchRequest(
            Packet p)
        {
            // A search request converts only from its own runtime type.
            return (SearchRequest) p;
        }

        /// <summary>
        /// Converts an Object to a SearchRequest object
        /// </summary>
        /// <param name="o">An object that will be converted</param>
        /// <returns>A converted object</returns>
        [DebuggerStepThrough]
        public static SearchRequest
            ToSearchRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (SearchRequest) o;
        }

        /// <summary>
        /// Converts an IQPacket to a SearchRequest object
        /// </summary>
        /// <param name="p">A packet that will be converted</param>
        /// <returns>A converted packet as an object</returns>
        [DebuggerStepThrough]
        public static SearchRequest
            ToSearchRequest(
                IQPacket p)
        {
            // An IQPacket argument binds here.
            return (SearchRequest) p;
        }

        /// <summary>
        /// Converts packet to a SearchResponse object
        /// </summary>
        /// <param name="p">A packet that will be converted</param>
        /// <returns>A converted packet as an object</returns>
        [DebuggerStepThrough]
        public static SearchResponse
            ToSearchResponse(
            Packet p)
        {
            // The search response differs from the search request.
            return (SearchResponse) p;
        }

        /// <summary>
        /// Converts an Object to a SearchResponse object
        /// </summary>
        /// <param name="o">An object that will be converted</param>
        /// <returns>A converted object</returns>
        [DebuggerStepThrough]
        public static SearchResponse
            ToSearchResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (SearchResponse) o;
        }

        /// <summary>
        /// Converts an IQPacket to a SearchResponse object
        /// </summary>
        /// <param name="p">A packet that will be converted</param>
        /// <returns>A converted packet as an object</returns>
        [DebuggerStepThrough]
        public static SearchResponse
            ToSearchResponse(
                IQPacket p)
        {
            // An IQPacket argument binds here.
            return (SearchResponse) p;
        }

        /// <summary>
        /// Converts an packet to a SessionRequest object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SessionRequest ToSessionRequest(Packet p)
        {
            // A session request converts only from its own runtime type.
            return (SessionRequest) p;
        }

        /// <summary>
        /// Converts an IQPacket to a SessionRequest object
        /// </summary>
        /// <param name="p">IQPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SessionRequest
            ToSessionRequest(
                IQPacket p)
        {
            // An IQPacket argument binds here.
            return (SessionRequest) p;
        }

        /// <summary>
        /// Converts an object to a SessionRequest object
        /// </summary>
        /// <param name="o">The object to convert</param>
        /// <returns>A SessionRequest object</returns>
        [DebuggerStepThrough]
        public static SessionRequest
            ToSessionRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (SessionRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="StartTLSAbortResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StartTLSAbortResponse
            ToStartTLSAbortResponse(
            Packet p)
        {
            // Each TLS step is a separate runtime type.
            return (StartTLSAbortResponse) p;
        }

        /// <summary>
        /// converts <c>TLSPacket</c> to <see cref="StartTLSAbortResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StartTLSAbortResponse
            ToStartTLSAbortResponse(
                TLSPacket p)
        {
            // A TLSPacket argument binds here.
            return (StartTLSAbortResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="StartTLSAbortResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="StartTLSAbortResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StartTLSAbortResponse
            ToStartTLSAbortResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (StartTLSAbortResponse) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="StartTLSProceedResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StartTLSProceedResponse
            ToStartTLSProceedResponse(
            Packet p)
        {
            // Proceed converts only from its own runtime type.
            return (StartTLSProceedResponse) p;
        }

        /// <summary>
        /// converts <c>TLSPacket</c> to  to <see cref="StartTLSProceedResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StartTLSProceedResponse
            ToStartTLSProceedResponse(
                TLSPacket p)
        {
            // A TLSPacket argument binds here.
            return (StartTLSProceedResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="StartTLSProceedResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="StartTLSProceedResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StartTLSProceedResponse
            ToStartTLSProceedResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (StartTLSProceedResponse) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="StartTLSRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StartTLSRequest
            ToStartTLSRequest(
            Packet p)
        {
            // A TLS start request converts only from its own runtime type.
            return (StartTLSRequest) p;
        }

        /// <summary>
        /// converts <c>TLSPacket</c> to  to <see cref="StartTLSRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StartTLSRequest
            ToStartTLSRequest(
                TLSPacket p)
        {
            // A TLSPacket argument binds here.
            return (StartTLSRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="StartTLSRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="StartTLSRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StartTLSRequest
            ToStartTLSRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (StartTLSRequest) o;
        }

        /// <summary>
        /// converts a <c>StreamFeature</c> to a <see cref="StartTLSStreamFeature"/> <c>StreamFeature</c>
        /// </summary>
        /// <param name="f">StreamFeature to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StartTLSStreamFeature
            ToStartTLSStreamFeature(
            StreamFeature f)
        {
            // A StreamFeature of another kind, such as compression, throws here.
            return (
                StartTLSStreamFeature) f;
        }

        /// <summary>
        /// converts an object to a <see cref="StartTLSStreamFeature"/> object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StartTLSStreamFeature
            ToStartTLSStreamFeature(
                object o)
        {
            // The object overload applies the same cast.
            return (StartTLSStreamFeature
                        ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="StreamErrorResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StreamErrorResponse
            ToStreamErrorResponse(
            Packet p)
        {
            // A stream error converts only from its own runtime type.
            return (StreamErrorResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="StreamErrorResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="StreamErrorResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StreamErrorResponse
            ToStreamErrorResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (StreamErrorResponse) o;
        }

        /// <summary>
        /// converts an <c>XMPPException</c> to a <see cref="StreamException"/> object
        /// </summary>
        /// <param name="ex">XMPPException input</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StreamException ToStreamException(XMPPException ex)
        {
            // A PacketException or other XMPPException subtype throws here.
            return (StreamException) ex;
        }

        /// <summary>
        /// converts an object to a <see cref="StreamException"/> object
        /// </summary>
        /// <param name="o">Object input</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StreamException ToStreamException(object o)
        {
            // The object overload applies the same cast.
            return (StreamException) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="StreamFeaturesResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StreamFeaturesResponse
            ToStreamFeaturesResponse(
            Packet p)
        {
            // A features response converts only from its own runtime type.
            return (
                StreamFeaturesResponse
                    ) p;
        }

        /// <summary>
        /// converts <c>StreamPacket</c> to <see cref="StreamFeaturesResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StreamFeaturesResponse
            ToStreamFeaturesResponse(
                StreamPacket p)
        {
            // A StreamPacket argument binds here.
            return (
                    StreamFeaturesResponse
                        ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="StreamFeaturesResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="StreamFeaturesResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StreamFeaturesResponse
            ToStreamFeaturesResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (
                    StreamFeaturesResponse
                        ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="StreamHostRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StreamHostRequest
            ToStreamHostRequest(
            Packet p)
        {
            // The stream host request is distinct from the file transfer request.
            return (StreamHostRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="StreamHostRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="StreamHostRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StreamHostRequest
            ToStreamHostRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (
                StreamHostRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="StreamHostResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StreamHostResponse
            ToStreamHostResponse(
            Packet p)
        {
            // The response differs from the request.
            return (
                StreamHostResponse
                    ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="StreamHostResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="StreamHostResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static StreamHostResponse
            ToStreamHostResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (
                    StreamHostResponse
                        ) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to a <see cref="SubscribedResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SubscribedResponse
            ToSubscribedResponse(
            Packet p)
        {
            // Subscribed, subscribe, unsubscribed and unsubscribe are four separate runtime types.
            return (SubscribedResponse) p;
        }
        /// <summary>
        /// converts a <c>PresencePacket</c> to a <see cref="SubscribedResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SubscribedResponse
            ToSubscribedResponse(
                PresencePacket p)
        {
            // A PresencePacket argument binds here.
            return (SubscribedResponse) p;
        }
        /// <summary>
        /// converts an object to a <see cref="SubscribedResponse"/> object
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SubscribedResponse
            ToSubscribedResponse(
            object o)
        {
            // The object overload applies the same cast.
            return (SubscribedResponse) o;
        }

        /// <summary>
        /// converts an <c>Packet</c> object to a <see cref="SubscribeRequest"/> object
        /// </summary>
        /// <param name="p">Packet input</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SubscribeRequest ToSubscribeRequest(Packet p)
        {
            // A subscribe request converts only from its own runtime type.
            return (SubscribeRequest) p;
        }
        /// <summary>
        /// converts an <c>PresencePacket</c> object to a <see cref="SubscribeRequest"/> object
        /// </summary>
        /// <param name="p">PresencePacket input</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SubscribeRequest ToSubscribeRequest(PresencePacket p)
        {
            // A PresencePacket argument binds here.
            return (SubscribeRequest) p;
        }
        /// <summary>
        /// converts <c>Object</c> to a <see cref="SubscribeRequest"/> object
        /// </summary>
        /// <param name="o">Object</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static SubscribeRequest ToSubscribeRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (SubscribeRequest) o;
        }

        /// <summary>
        /// Converts <c>Packet</c> to <see cref="TimeRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static TimeRequest ToTimeRequest(Packet p)
        {
            // A time request converts only from its own runtime type.
            return (TimeRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="TimeRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="TimeRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static TimeRequest ToTimeRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (TimeRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="TimeResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static TimeResponse ToTimeResponse(Packet p)
        {
            // The time response differs from the request; it does not parse or convert any time
            // value.
            return (TimeResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="TimeResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="TimeResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static TimeResponse ToTimeResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (TimeResponse) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to an <see cref="UnavailableRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static UnavailableRequest
            ToUnavailableRequest(
            Packet p)
        {
            // Only the UnavailableRequest runtime type, or a derived one, passes.
            return (UnavailableRequest) p;
        }
        /// <summary>
        /// converts a <c>PresencePacket</c> to an <see cref="UnavailableRequest"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static UnavailableRequest
            ToUnavailableRequest(
            PresencePacket p)
        {
            // A PresencePacket argument binds here.
            return (UnavailableRequest) p;
        }

        /// <summary>
        /// converts an object to an <see cref="UnavailableRequest"/> object
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static UnavailableRequest
            ToUnavailableRequest(
            object o)
        {
            // The object overload applies the same cast.
            return (UnavailableRequest) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> to a <see cref="UnsubscribedResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static UnsubscribedResponse
            ToUnSubscribedResponse(
            Packet p)
        {
            // The method name spells UnSubscribed, while the type is UnsubscribedResponse.
            return (UnsubscribedResponse) p;
        }
        /// <summary>
        /// converts a <c>PresencePacket</c> to a <see cref="UnsubscribedResponse"/> object
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static UnsubscribedResponse
            ToUnSubscribedResponse(
                PresencePacket p)
        {
            // A PresencePacket argument binds here.
            return (UnsubscribedResponse) p;
        }
        /// <summary>
        /// converts an object to a <see cref="UnsubscribedResponse"/> object
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static UnsubscribedResponse
            ToUnSubscribedResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (UnsubscribedResponse) o;
        }

        /// <summary>
        /// converts a <c>Packet</c> object to a <see cref="UnsubscribeRequest"/> object
        /// </summary>
        /// <param name="p">Packet input</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static UnsubscribeRequest ToUnSubscribeRequest(Packet p)
        {
            // The method name spells UnSubscribe, while the type is UnsubscribeRequest.
            return (UnsubscribeRequest) p;
        }
        /// <summary>
        /// converts a <c>PresencePacket</c> object to a <see cref="UnsubscribeRequest"/> object
        /// </summary>
        /// <param name="p">PresencePacket input</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static UnsubscribeRequest ToUnSubscribeRequest(PresencePacket p)
        {
            // A PresencePacket argument binds here.
            return (UnsubscribeRequest) p;
        }
        /// <summary>
        /// converts an object to a <see cref="UnsubscribeRequest"/> object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static UnsubscribeRequest ToUnSubscribeRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (UnsubscribeRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="ValidDialbackConnectionResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ValidDialbackConnectionResponse
            ToValidDialbackConnectionResponse(
            Packet p)
        {
            // Valid, invalid and error connection results are separate runtime types.
            return (
                ValidDialbackConnectionResponse
                    ) p;
        }

        /// <summary>
        /// converts <c>DialbackPacket</c> to <see cref="ValidDialbackConnectionResponse"/> object
        /// </summary>
        /// <param name="p">DialbackPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ValidDialbackConnectionResponse
            ToValidDialbackConnectionResponse(
                DialbackPacket p)
        {
            // A DialbackPacket argument binds here.
            return (
                    ValidDialbackConnectionResponse
                        ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="ValidDialbackConnectionResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="ValidDialbackConnectionResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ValidDialbackConnectionResponse
            ToValidDialbackConnectionResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (
                    ValidDialbackConnectionResponse
                        ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="ValidDialbackKeyResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ValidDialbackKeyResponse
            ToValidDialbackKeyResponse(
            Packet p)
        {
            // The valid and invalid key results are separate runtime types.
            return (
                ValidDialbackKeyResponse
                    ) p;
        }

        /// <summary>
        /// converts <c>DialbackPacket</c> to <see cref="ValidDialbackKeyResponse"/> object
        /// </summary>
        /// <param name="p">DialbackPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ValidDialbackKeyResponse
            ToValidDialbackKeyResponse(
                DialbackPacket p)
        {
            // A DialbackPacket argument binds here.
            return (
                    ValidDialbackKeyResponse
                        ) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to The <see cref="ValidDialbackKeyResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="ValidDialbackKeyResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static ValidDialbackKeyResponse
            ToValidDialbackKeyResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (
                    ValidDialbackKeyResponse
                        ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="vCardRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static vCardRequest TovCardRequest(Packet p)
        {
            // The vCard request, response and update request are three separate runtime types.
            return (vCardRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="vCardRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="vCardRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static vCardRequest TovCardRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (vCardRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="vCardResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static vCardResponse
            TovCardResponse(
            Packet p)
        {
            // The response differs from the request.
            return (vCardResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="vCardResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="vCardResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static vCardResponse TovCardResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (vCardResponse) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="vCardUpdateRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static vCardUpdateRequest
            TovCardUpdateRequest(
            Packet p)
        {
            // An update request converts only from its own runtime type.
            return (vCardUpdateRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="vCardUpdateRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="vCardUpdateRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static vCardUpdateRequest TovCardUpdateRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (vCardUpdateRequest
                        ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> an <see cref="VerifyDialbackKeyRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static VerifyDialbackKeyRequest
            ToVerifyDialbackKeyRequest(
            Packet p)
        {
            // A key verification request converts only from its own runtime type.
            return (VerifyDialbackKeyRequest) p;
        }

        /// <summary>
        /// converts <c>DialbackPacket</c> to <see cref="VerifyDialbackKeyRequest"/> object
        /// </summary>
        /// <param name="p">DialbackPacket to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static VerifyDialbackKeyRequest
            ToVerifyDialbackKeyRequest(
                DialbackPacket p)
        {
            // A DialbackPacket argument binds here.
            return (VerifyDialbackKeyRequest) p;
        }

        /// <summary>
        /// converts an object to <see cref="VerifyDialbackKeyRequest"/> object
        /// </summary>
        /// <param name="o">object to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static VerifyDialbackKeyRequest
            ToVerifyDialbackKeyRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (VerifyDialbackKeyRequest
                        ) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="VersionRequest"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static VersionRequest ToVersionRequest(Packet p)
        {
            // A version request converts only from its own runtime type.
            return (VersionRequest) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="VersionRequest"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="VersionRequest"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static VersionRequest ToVersionRequest(
                object o)
        {
            // The object overload applies the same cast.
            return (VersionRequest) o;
        }

        /// <summary>
        /// converts <c>Packet</c> to <see cref="VersionResponse"/> object
        /// </summary>
        /// <param name="p">packet to convert</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static VersionResponse
            ToVersionResponse(
            Packet p)
        {
            // The response differs from the request.
            return (VersionResponse) p;
        }

        /// <summary>
        /// converts a <see cref="Packet"/> instance or derived object to <see cref="VersionResponse"/> object
        /// </summary>
        /// <param name="o">object that should be treated as an <see cref="VersionResponse"/></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static VersionResponse
            ToVersionResponse(
                object o)
        {
            // The object overload applies the same cast.
            return (VersionResponse) o;
        }

        #endregion Public Methods 
    }
}
