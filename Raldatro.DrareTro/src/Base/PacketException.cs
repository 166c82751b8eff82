using System;
using System.Runtime.Serialization;
using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Base class for all packet exceptions.
	/// All Exceptions that are put into an ErrorPacket's Iq.Error section
	/// should derive from this class.
	/// This class provides a mechanism for setting the text encoding, which 
	/// by default is UTF8.
	/// </summary>
	[Serializable]
	[Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Warning)]
	public abstract class PacketException : XMPPException, IPersistable, ICloneable, ISerializable
	{
		const string _actionTypeSerialization = "actionType";
		const string _errorCodeSerialization = "errorCode";
		const string _errorTypeSerialization = "errorType";
		const string _typeCDataTextSerialization = "typeCDataText";

		PacketExceptionActionTypeEnum _actionType;
		string _errorCode;
		PacketExceptionTypeEnum _errorType;
		[NonSerialized]
		Packet _originalPacket;
		string _typeCDataText;

		/// <summary>
		/// Default PacketException constructor
		/// </summary>
		public PacketException()
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;
		}

		/// <summary>
		/// PacketException constructor that takes a description to be used by the base Exception class.
		/// </summary>
		/// <param name="description"></param>
		public PacketException(string description) : base( description )
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;
		}

		/// <summary>
		/// Constructs a PacketException using an arbitrary packet, such as one received on the stream.
		/// Generally used by the server rather than the client.
		/// </summary>
		/// <param name="p">
		/// The packet containing the error description.
		/// </param>
		/// <param name="message">
		/// A short description of what happen.
		/// </param>
		public PacketException(Packet p, string message) : base(message)
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;

			// This reads the first child of the packet's document, which is assumed to be the
			// stanza element. A leading comment or processing instruction would make the name
			// check below fail.
			XmlNode packetNode = p.GetXMLAsDomDocument().ChildNodes[ 0 ];
			string nodeName = packetNode.Name;
			switch ( nodeName )
			{
				case "iq":
				case "presence":
				case "message":
					break;
				default:
					throw new ArgumentException( "Unknown Packet Type, must be IQ, Presence, or Message" );
			}

			// If the packet has no error child, errorNode is null and the next line throws a
			// NullReferenceException. ErrorType is not read from the packet here and stays at the
			// enum's default value.
			XmlElement errorNode = packetNode[ "error" ];

			string errorType = errorNode.GetAttribute( "type" );
			// A missing type attribute comes back as the empty string, which the converter maps to
			// Cancel.
			_actionType = ConvertPacketExceptionActionTypeStringToEnum( errorType );
			_errorCode = errorNode.GetAttribute( "code" );

			XmlElement errorMessageNode = errorNode[ "text" ];
			if (errorMessageNode != null)
			{
				SetMessage( errorMessageNode.InnerText );
			}
		}

		/// <summary>
		/// Serialization Constructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected PacketException(SerializationInfo info, StreamingContext context)
			: base( info, context )
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;
			
			// The fields are reset first and then overwritten here, so the defaults only matter if
			// one of these reads is removed.
			_actionType = (PacketExceptionActionTypeEnum)info.GetValue( _actionTypeSerialization, typeof( PacketExceptionActionTypeEnum ) );
			// The keys must match the ones written by GetObjectData, or GetValue and GetString
			// throw a SerializationException when data is read back.
			_errorCode = info.GetString( _errorCodeSerialization );
			_errorType = (PacketExceptionTypeEnum) info.GetValue( _errorTypeSerialization, typeof( PacketExceptionTypeEnum ) );
			_typeCDataText = info.GetString( _typeCDataTextSerialization );
		}

		/// <summary>
		/// PacketException constructor that takes a description to be used by the base Exception class, as well as
		/// an error type, which will eventually be translated to a legacy error code
		/// </summary>
		/// <param name="description"></param>
		/// <param name="errorType"></param>
		public PacketException( string description, PacketExceptionTypeEnum errorType ) : base( description )
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;

			// The legacy code is always derived from the condition, for example NotAllowed becomes
			// "405" and ResourceConstraint gives an empty code. The action stays Cancel unless an
			// overload sets it.
			this.ErrorType = errorType;
			this.ErrorCode = MapPacketExceptionToLegacyErrorCode( errorType );
		}

		/// <summary>
		/// Constructs a new <see cref="PacketException" /> instance with a specified exception description and a reference
		/// to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="description">
		/// The error message that explains the reason for the exception. 
		/// </param>
		/// <param name="innerException">
		/// The exception that is the cause of the current exception, or a null reference if no inner exception is specified.
		/// </param>
		public PacketException(string description, Exception innerException) : base(description, innerException)
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;
		}

				/// <summary>
		/// PacketException constructor that takes a description to be used by the base Exception class, as well as
		/// an error type, which will eventually be translated to a legacy error code
		/// </summary>
		/// <param name="description"></param>
		/// <param name="errorType"></param>
		public PacketException( string description, PacketExceptionTypeEnum errorType, Packet originalPacket ) : base( description )
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;

			this.ErrorType = errorType;
			this.ErrorCode = MapPacketExceptionToLegacyErrorCode( errorType );
			// This field is NonSerialized, so the packet is lost when the exception is serialized
			// or cloned.
			this.OriginalPacket = originalPacket;
		}

		/// <summary>
		/// This function will construct a new PacketException object with attributes matching the input parameters:
		/// </summary>
		/// <param name="description">
		/// The human readable definition of the exception.  This is usually mapped to the Message property.
		/// </param>
		/// <param name="errorType">
		/// The formal error type name corresponding to a node that will be put into the &quot;error&quot; node of the outgoing packet.
		/// This string is checked against a list of formal error defintions in <see cref="PacketException.IsValidPacketExceptionTypeName" />
		/// </param>
		/// <param name="originalPacket">
		/// The orginal Packet object that caused the error in the first place.  The idea is that we want to be able to respond
		/// to the other end with a copy of the packet that caused the error so that the sender knows exactly what
		/// part of the packet was invalid.
		/// </param>
		/// <param name="actionType">
		/// Defines the general action that should be taken by the packet-receiving entity, aka how should they respond to this packect
		/// </param>
		public PacketException( string description, PacketExceptionTypeEnum errorType, Packet originalPacket, PacketExceptionActionTypeEnum actionType) 
			: base( description )
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;

			this.ErrorType = errorType;
			this.ErrorCode = MapPacketExceptionToLegacyErrorCode( errorType );
			this.OriginalPacket = originalPacket;
			this.ActionType = actionType;
		}

		/// <summary>
		/// Constructs a new <see cref="PacketException" /> instance with a specified exception description 
		/// and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="description">
		/// The error message that explains the reason for the exception. 
		/// </param>
		/// <param name="innerException">
		/// The exception that is the cause of the current exception, or a null reference if no inner exception is specified.
		/// </param>
		public PacketException( string description, PacketExceptionTypeEnum errorType, Packet originalPacket, Exception innerException)
			: base(description, innerException)
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;

			this.ErrorType = errorType;
			this.ErrorCode = MapPacketExceptionToLegacyErrorCode( errorType );
			this.OriginalPacket = originalPacket;
		}

		/// <summary>
		/// This function will construct a new PacketException object with attributes matching the input parameters:
		/// </summary>
		/// <param name="description">
		/// The human readable definition of the exception.  This is usually mapped to the Message property.
		/// </param>
		/// <param name="errorType">
		/// The formal error type name corresponding to a node that will be put into the &quot;error&quot; node of the outgoing packet.
		/// This string is checked against a list of formal error defintions in <see cref="PacketException.IsValidPacketExceptionTypeName" />
		/// </param>
		/// <param name="originalPacket">
		/// The orginal Packet object that caused the error in the first place.  The idea is that we want to be able to respond
		/// to the other end with a copy of the packet that caused the error so that the sender knows exactly what
		/// part of the packet was invalid.
		/// </param>
		/// <param name="customExceptionInfo">
		/// Places the given custom XML into the error. This allows for extended error information.
		/// </param>
		public PacketException( string description, PacketExceptionTypeEnum errorType, Packet originalPacket, System.Xml.XmlElement customExceptionInfo) : base( description, customExceptionInfo )
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;

			this.ErrorType = errorType;
			this.ErrorCode = MapPacketExceptionToLegacyErrorCode( errorType );
			this.OriginalPacket = originalPacket;
		}


		/// <summary>
		/// This function will construct a new PacketException object with attributes matching the input parameters:
		/// </summary>
		/// <param name="description">
		/// The human readable definition of the exception.  This is usually mapped to the Message property.
		/// </param>
		/// <param name="errorType">
		/// The formal error type name corresponding to a node that will be put into the &quot;error&quot; node of the outgoing packet.
		/// This string is checked against a list of formal error defintions in <see cref="PacketException.IsValidPacketExceptionTypeName" />
		/// </param>
		/// <param name="originalPacket">
		/// The orginal Packet object that caused the error in the first place.  The idea is that we want to be able to respond
		/// to the other end with a copy of the packet that caused the error so that the sender knows exactly what
		/// part of the packet was invalid.
		/// </param>
		/// <param name="customExceptionInfo">
		/// Places the given custom XML into the error. This allows for extended error information.
		/// </param>
		/// <param name="actionType">
		/// Defines the general action that should be taken by the packet-receiving entity, aka how should they respond to this packect
		/// </param>
		public PacketException( string description, PacketExceptionTypeEnum errorType, Packet originalPacket, System.Xml.XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType) : base( description, customExceptionInfo )
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;

			this.ErrorType = errorType;
			this.ErrorCode = MapPacketExceptionToLegacyErrorCode( errorType );
			this.OriginalPacket = originalPacket;
			this.ActionType = actionType;
		}

		/// <summary>
		/// This function will construct a new PacketException object with attributes matching the input parameters:
		/// </summary>
		/// <param name="description">
		/// The human readable definition of the exception.  This is usually mapped to the Message property.
		/// </param>
		/// <param name="errorType">
		/// The formal error type name corresponding to a node that will be put into the &quot;error&quot; node of the outgoing packet.
		/// This string is checked against a list of formal error defintions in <see cref="PacketException.IsValidPacketExceptionTypeName" />
		/// </param>
		/// <param name="originalPacket">
		/// The orginal Packet object that caused the error in the first place.  The idea is that we want to be able to respond
		/// to the other end with a copy of the packet that caused the error so that the sender knows exactly what
		/// part of the packet was invalid.
		/// </param>
		/// <param name="customExceptionInfo">
		/// Places the given custom XML into the error. This allows for extended error information.
		/// </param>
		/// <param name="innerException">
		/// The exception that is the cause of the current exception, or a null reference if no inner exception is specified.
		/// </param>
		public PacketException( string description, PacketExceptionTypeEnum errorType, Packet originalPacket, System.Exception innerException, System.Xml.XmlElement customExceptionInfo) 
			: base(description, innerException, customExceptionInfo )
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;

			this.ErrorType = errorType;
			this.ErrorCode = MapPacketExceptionToLegacyErrorCode( errorType );
			this.OriginalPacket = originalPacket;
		}


		/// <summary>
		/// This function will construct a new PacketException object with attributes matching the input parameters:
		/// </summary>
		/// <param name="description">
		/// The human readable definition of the exception.  This is usually mapped to the Message property.
		/// </param>
		/// <param name="errorType">
		/// The formal error type name corresponding to a node that will be put into the &quot;error&quot; node of the outgoing packet.
		/// This string is checked against a list of formal error defintions in <see cref="PacketException.IsValidPacketExceptionTypeName" />
		/// </param>
		/// <param name="originalPacket">
		/// The orginal Packet object that caused the error in the first place.  The idea is that we want to be able to respond
		/// to the other end with a copy of the packet that caused the error so that the sender knows exactly what
		/// part of the packet was invalid.
		/// </param>
		/// <param name="actionType">
		/// Defines the general action that should be taken by the packet-receiving entity, aka how should they respond to this packect
		/// </param>
		/// <param name="innerException">
		/// The exception that is the cause of the current exception, or a null reference if no inner exception is specified.
		/// </param>
		public PacketException( string description, PacketExceptionTypeEnum errorType, Packet originalPacket, System.Exception innerException, PacketExceptionActionTypeEnum actionType)
			: base(description, innerException)
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;

			this.ErrorType = errorType;
			this.ErrorCode = MapPacketExceptionToLegacyErrorCode( errorType );
			this.OriginalPacket = originalPacket;
			this.ActionType = actionType;
		}

		/// <summary>
		/// This function will construct a new PacketException object with attributes matching the input parameters:
		/// </summary>
		/// <param name="description">
		/// The human readable definition of the exception.  This is usually mapped to the Message property.
		/// </param>
		/// <param name="errorType">
		/// The formal error type name corresponding to a node that will be put into the &quot;error&quot; node of the outgoing packet.
		/// This string is checked against a list of formal error defintions in <see cref="PacketException.IsValidPacketExceptionTypeName" />
		/// </param>
		/// <param name="originalPacket">
		/// The orginal Packet object that caused the error in the first place.  The idea is that we want to be able to respond
		/// to the other end with a copy of the packet that caused the error so that the sender knows exactly what
		/// part of the packet was invalid.
		/// </param>
		/// <param name="customExceptionInfo">
		/// Places the given custom XML into the error. This allows for extended error information.
		/// </param>
		/// <param name="actionType">
		/// Defines the general action that should be taken by the packet-receiving entity, aka how should they respond to this packect
		/// </param>
		/// <param name="innerException">
		/// The exception that is the cause of the current exception, or a null reference if no inner exception is specified.
		/// </param>
		public PacketException( string description, PacketExceptionTypeEnum errorType, Packet originalPacket, System.Exception innerException, PacketExceptionActionTypeEnum actionType, System.Xml.XmlElement customExceptionInfo)
			: base( description, innerException, customExceptionInfo )
		{
			_errorCode = string.Empty;
			_actionType = PacketExceptionActionTypeEnum.Cancel;
			_typeCDataText = string.Empty;

			this.ErrorType = errorType;
			this.ErrorCode = MapPacketExceptionToLegacyErrorCode( errorType );
			this.OriginalPacket = originalPacket;
			this.ActionType = actionType;
		}

		/// <summary>
		/// This is a convenience function designed to evaluate the error code passed in and return the
		/// corresponding specific PacketException object.  This means that instead of calling the constructor directly,
		/// the caller provides two paramters (description and legacy error code) to this function and they will
		/// receive an instance of the specific PacketException the legacy error code maps to.
		/// </summary>
		/// <param name="errorCode">
		/// A number based on the HTTP error code specification.
		/// This will be used to determine the specific type of PacketException to construct.
		/// </param>
		/// <param name="errorText">
		/// A description assigned to the PacketException as it is built
		/// </param>
		/// <returns>
		/// Returns the specific packet exception object, aka <see cref="RemoteServerTimeoutPacketException" />
		/// </returns>
		static PacketException BuildLegacyException(int errorCode, string errorText)
		{
			// This method is only called from GetPacketErrorExceptionFromErrorPacket after no
			// condition element was found.
			PacketException exception = null;

			// The action type assigned here overrides whatever the subclass constructor chose,
			// because the legacy format carries no "type" attribute of its own.
			switch (errorCode)
			{
				case 400: 
					exception = new BadRequestPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Modify;
					break;
				case 401: 
					exception = new NotAuthorizedPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Authenticate;
					break;
				case 402: 
					exception = new PaymentRequiredPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Authenticate;
					break;
				case 403: 
					exception = new ForbiddenPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Authenticate;
					break;
				case 404: 
					exception = new ItemNotFoundPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Cancel;
					break;
				case 405: 
					exception = new NotAllowedPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Cancel;
					break;
				case 406: 
					exception = new NotAcceptablePacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Modify;
					break;
				case 407: 
					exception = new RegistrationRequiredPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Authenticate;
					break;
				case 408: 
					exception = new RemoteServerTimeoutPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Wait;
					break;
				case 409: 
					exception = new ConflictPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Cancel;
					break;
				case 302: 
					exception = new RedirectPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Modify;
					break;
				case 500: 
					exception = new InternalServerErrorPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Wait;
					break;
				case 501: 
					exception = new FeatureNotImplementedPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Cancel;
					break;
				case 502: 
					exception = new ServiceUnavailablePacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Wait;
					break;
				// 502, 503 and 510 all map to ServiceUnavailable, and 408 and 504 both map to
				// RemoteServerTimeout. Only the action type differs between them, so the original
				// code is preserved in ErrorCode below in order to tell them apart.
				case 503: 
					exception = new ServiceUnavailablePacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Cancel;
					break;
				case 504: 
					exception = new RemoteServerTimeoutPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Wait;
					break;
				case 510: 
					exception = new ServiceUnavailablePacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Cancel;
					break;
				default:
					exception = new UndefinedConditionPacketException(errorText);
					exception.ActionType = PacketExceptionActionTypeEnum.Cancel;
					break;
			}

			// An error code of 0 is not defined in the legacy codes and is often used when the server
			// omits an error code, so leave the code empty rather than writing "0".
			if ( errorCode == 0 )
			{
				exception.ErrorCode = string.Empty;
			}
			else
			{
				exception.ErrorCode = errorCode.ToString();
			}

			return exception;
		}

		/// <summary>
		/// Builds an XMPP specified PacketException of the given type, populated from the error packet
		/// </summary>
		/// <param name="exName"></param>
		/// <param name="errorPacketXML"></param>
		/// <returns>Returns a populated specific packet exception object.</returns>
		static PacketException BuildXMPPException(PacketExceptionTypeEnum exName, XmlNode errorPacketXML )
		{
			PacketException returnException = null;

			switch (exName)
			{
				case PacketExceptionTypeEnum.BadRequest: 
					returnException = new BadRequestPacketException();
					break;
				case PacketExceptionTypeEnum.Conflict: 
					returnException = new ConflictPacketException();
					break;
				case PacketExceptionTypeEnum.FeatureNotImplemented: 
					returnException = new FeatureNotImplementedPacketException();
					break;
				case PacketExceptionTypeEnum.Forbidden: 
					returnException = new ForbiddenPacketException();
					break;
				case PacketExceptionTypeEnum.Gone: 
					returnException = new GonePacketException();
					break;
				case PacketExceptionTypeEnum.InternalServerError: 
					returnException = new InternalServerErrorPacketException();
					break;
				case PacketExceptionTypeEnum.ItemNotFound: 
					returnException = new ItemNotFoundPacketException();
					break;
				case PacketExceptionTypeEnum.JIDMalformed: 
					returnException = new JIDMalformedPacketException();
					break;
				case PacketExceptionTypeEnum.NotAcceptable: 
					returnException = new NotAcceptablePacketException();
					break;
				case PacketExceptionTypeEnum.NotAllowed: 
					returnException = new NotAllowedPacketException();
					break;
				case PacketExceptionTypeEnum.NotAuthorized: 
					returnException = new NotAuthorizedPacketException();
					break;
				case PacketExceptionTypeEnum.PaymentRequired: 
					returnException = new PaymentRequiredPacketException();
					break;
				case PacketExceptionTypeEnum.RecipientUnavailable: 
					returnException = new RecipientUnavailablePacketException();
					break;
				case PacketExceptionTypeEnum.Redirect: 
					returnException = new RedirectPacketException();
					break;
				case PacketExceptionTypeEnum.RegistrationRequired: 
					returnException = new RegistrationRequiredPacketException();
					break;
				case PacketExceptionTypeEnum.RemoteServerNotFound: 
					returnException = new RemoteServerNotFoundPacketException();
					break;
				case PacketExceptionTypeEnum.RemoteServerTimeout: 
					returnException = new RemoteServerTimeoutPacketException();
					break;
				case PacketExceptionTypeEnum.ResourceConstraint: 
					returnException = new ResourceConstraintPacketException();
					break;
				case PacketExceptionTypeEnum.ServiceUnavailable: 
					returnException = new ServiceUnavailablePacketException();
					break;
				case PacketExceptionTypeEnum.SubscriptionRequired: 
					returnException = new SubscriptionRequiredPacketException();
					break;
				case PacketExceptionTypeEnum.UnexpectedRequest: 
					returnException = new UnexpectedRequestPacketException();
					break;
				default: 
					returnException = new UndefinedConditionPacketException();
					break;
			}

			// Properties are read from the whole stanza, not just the error element, because
			// SetProperties itself looks up the "error" child.
			returnException.SetProperties( errorPacketXML );

			return returnException;

		}

		/// <summary>
		/// This function will construct a new PacketException object with attributes matching the input parameters:
		/// </summary>
		/// <param name="description">
		/// The human readable definition of the exception.  This is usually mapped to the Message property.
		/// </param>
		/// <param name="exceptionType">
		/// The formal error type, an element of PacketExceptionTypeEnum, corresponding to a node that will be put into the &quot;error&quot; node of the outgoing packet.
		/// </param>
		/// <param name="action">
		/// Defines the general action that should be taken by the packet-receiving entity, aka how should they respond to this packect
		/// </param>
		/// <param name="errorCausingPacket">
		/// The orginal Packet object that caused the error in the first place.  The idea is that we want to be able to respond
		/// to the other end with a copy of the packet that caused the error so that the sender knows exactly what
		/// part of the packet was invalid.
		/// </param>
		/// <returns>
		/// Returns a new instance of a specific <see cref="PacketException" />
		/// </returns>
		public static PacketException GetPacketException(string description, PacketExceptionTypeEnum exceptionType, PacketExceptionActionTypeEnum action, Packet errorCausingPacket)
		{
			// UndefinedCondition and the default branch produce the same type, so an out-of-range
			// enum value degrades to UndefinedCondition.
			switch ( exceptionType )
			{
				case PacketExceptionTypeEnum.BadRequest: 
					return new BadRequestPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.Conflict: 
					return new ConflictPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.FeatureNotImplemented: 
					return new FeatureNotImplementedPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.Forbidden: 
					return new ForbiddenPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.Gone: 
					return new GonePacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.InternalServerError: 
					return new InternalServerErrorPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.ItemNotFound: 
					return new ItemNotFoundPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.JIDMalformed: 
					return new JIDMalformedPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.NotAcceptable: 
					return new NotAcceptablePacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.NotAllowed: 
					return new NotAllowedPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.NotAuthorized: 
					return new NotAuthorizedPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.PaymentRequired: 
					return new PaymentRequiredPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.RecipientUnavailable: 
					return new RecipientUnavailablePacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.Redirect: 
					return new RedirectPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.RegistrationRequired: 
					return new RegistrationRequiredPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.RemoteServerNotFound: 
					return new RemoteServerNotFoundPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.RemoteServerTimeout: 
					return new RemoteServerTimeoutPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.ResourceConstraint: 
					return new ResourceConstraintPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.ServiceUnavailable: 
					return new ServiceUnavailablePacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.SubscriptionRequired: 
					return new SubscriptionRequiredPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.UndefinedCondition: 
					return new UndefinedConditionPacketException( description, errorCausingPacket, action );

				case PacketExceptionTypeEnum.UnexpectedRequest: 
					return new UnexpectedRequestPacketException( description, errorCausingPacket, action );

				default: 
					return new UndefinedConditionPacketException( description, errorCausingPacket, action );
			}
		}

		/// <summary>
		/// This method will write the internal properties of the class into the passed in node
		/// as an &quot;error&quot; element that fits the RFC definition for an XMPP error packet.
		/// </summary>
		/// <param name="Properties"></param>
		public virtual void GetProperties( System.Xml.XmlNode Properties )
		{
			XmlElement err = Properties[ "error" ];
			if ( err == null )
			{
				err = (XmlElement)Properties.AppendChild( Properties.OwnerDocument.CreateElement( "error" ) );
			}
			// RemoveAll clears existing attributes as well as children, so the "type" and the
			// empty "text" placeholder from XMLSkeleton are discarded and rebuilt below.
			err.RemoveAll();
			// An action value outside the five known ones is written as type="".
			err.SetAttribute( "type", PacketException.ConvertPacketExceptionActionTypeEnumToString( this.ActionType ) );

			if ( ! this.ErrorCode.Equals( string.Empty ) )
			{
				err.SetAttribute( "code", this.ErrorCode );
			}

			// An unknown ErrorType gives an empty name here, and CreateElement throws for an empty
			// name.
			XmlElement elem = err.OwnerDocument.CreateElement( PacketException.ConvertPacketExceptionTypeEnumToString( this.ErrorType ) );
			// xmlns is set as an ordinary attribute on an element created with no namespace, so
			// the element's NamespaceURI stays empty in the DOM even though the serialized text
			// shows the namespace.
			elem.SetAttribute( "xmlns", "urn:ietf:params:xml:ns:xmpp-stanzas" );
			// ErrorTypeCData is compared with Equals, so a null value set through the setter
			// throws here.
			if ( ! this.ErrorTypeCData.Equals( string.Empty ) )
			{
				elem.InnerText = this.ErrorTypeCData;
			}
			err.AppendChild( elem );

			XmlElement msg = err.OwnerDocument.CreateElement( "text" );
			// The text element is always written, even when Message is empty, so a round trip
			// through SetProperties resets the message to that same text.
			msg.InnerText = this.Message;
			msg.SetAttribute( "xmlns", "urn:ietf:params:xml:ns:xmpp-stanzas" );
			err.AppendChild( msg );

			if (this.CustomExceptionInformation != null)
			{
				// The custom element may belong to another document, so it is imported rather than
				// appended directly.
				err.AppendChild( err.OwnerDocument.ImportNode( this.CustomExceptionInformation, true ) );
			}
		}

		/// <summary>
		/// This will return a string of the XML skelton which would be appropriate to
		/// place into an <error/> element.
		/// </summary>
		/// <returns>
		/// Returns a string representation of the XMPP error node. Calls GetXMLAsDomDocument()
		/// eventually.
		/// </returns>
		public string GetXML()
		{
			return GetXMLAsDomDocument().OuterXml;
		}

		/// <summary>
		/// This will return the XmlDocument object of the XML skelton which would be
		/// appropriate to place into an <error/> element.
		/// </summary>
		/// <returns></returns>
		public XmlDocument GetXMLAsDomDocument()
		{
			// XMLSkeleton builds a new document on every read, so each call returns an independent
			// document.
			XmlDocument PacketDoc = XMLSkeleton;
			GetProperties( PacketDoc );
			return PacketDoc;
		}

		/// <summary>
		/// Serialization function.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// These keys must stay in sync with the serialization constructor. The base class data
			// is added after this class's own values.
			info.AddValue( _actionTypeSerialization, ActionType );
			info.AddValue( _errorCodeSerialization, ErrorCode );
			info.AddValue( _errorTypeSerialization, ErrorType );
			info.AddValue( _typeCDataTextSerialization, ErrorTypeCData );

			base.GetObjectData( info, context );
		}

		/// <summary>
		/// This function will return the appropriate PacketException object as taken from looking inside the errorPacketXML argument.
		/// The PacketException can either be an XMPP-defined packet exception, as specified by RFC 3920, or a legacy error packet.
		/// </summary>
		/// <param name="errorPacketXML">
		/// The raw Xml object which represents the IM Packet that contains the error packet defining the error.
		/// </param>
		/// <returns>
		/// Returns an instance of a specific Packet Error, aka the return value might be an instance of RemoteServerTimeoutPacketException
		/// </returns>
		public static PacketException GetPacketErrorExceptionFromErrorPacket(XmlNode errorPacketXML)
		{
			XmlElement errorPacket = errorPacketXML["error"];
			if ( errorPacket == null )
			{
				// A packet with no error element still gets an exception. SetProperties then
				// leaves it at Cancel, with no code and an empty message.
				PacketException exception = new UndefinedConditionPacketException();
				exception.SetProperties( errorPacketXML );

				return exception;
			}

			// The first child element whose name is a known condition decides the exception kind.
			// Text nodes and unknown elements such as "text" are skipped, and anything after the
			// match is ignored. When the caller has a specific exception kind, the caller's own
			// SetProperties override runs with the whole packet.
			foreach ( XmlNode errPacketNode in errorPacket.ChildNodes )
			{
				if ( errPacketNode.NodeType != XmlNodeType.Element || !PacketException.IsValidPacketExceptionTypeName(errPacketNode.Name ) )
				{
					continue;
				}

				return BuildXMPPException(
					ConvertPacketExceptionTypeStringToEnum(errPacketNode.Name), errorPacketXML );
			}

			// if we get here, we have a legacy error code in the error packet and need to build a
			// packet exception of the approriate type
			int errorCode = XMLNodeUtilities.GetIntegerAttribute( errorPacket, "code" );
			string errorText = errorPacket.InnerText;

			return BuildLegacyException( errorCode, errorText );
		}

		/// <summary>
		/// This function will translate from the <see cref="PacketExceptionActionTypeEnum" /> enumeration to the 
		/// corresponding XMPP string.
		/// </summary>
		/// <param name="PacketExceptionActionType">
		/// An element of PacketExceptionActionTypeEnum
		/// </param>
		/// <returns>
		/// A string that can be placed inside an XMPP error packet
		/// </returns>
		public static string ConvertPacketExceptionActionTypeEnumToString(PacketExceptionActionTypeEnum PacketExceptionActionType)
		{
			switch (PacketExceptionActionType)
			{
				case PacketExceptionActionTypeEnum.Authenticate: return "auth";
				case PacketExceptionActionTypeEnum.Cancel: return "cancel";
				case PacketExceptionActionTypeEnum.Continue: return "continue";
				case PacketExceptionActionTypeEnum.Modify: return "modify";
				case PacketExceptionActionTypeEnum.Wait: return "wait";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// This function will translate from the xml-based format of a PacketExceptionActionType 
		/// to the <see cref="PacketExceptionActionTypeEnum" /> enumeration
		/// </summary>
		/// <param name="packetExceptionActionTypeString">
		/// A string representation of a packet exception action type, such as &quot;auth&quot;,
		/// &quot;cancel&quot;, &quot;continue&quot;, &quot;modify&quot;, or &quot;wait&quot;
		/// </param>
		/// <returns>
		/// Returns an element of PacketExceptionActionTypeEnum
		/// </returns>
		public static PacketExceptionActionTypeEnum ConvertPacketExceptionActionTypeStringToEnum(string packetExceptionActionTypeString)
		{
            // An empty string, a missing attribute or an unknown value all yield Cancel.
            PacketExceptionActionTypeEnum returnVal = PacketExceptionActionTypeEnum.Cancel;
            // string.Empty is allowed here, defaults to cancel type, 
            // allows the type to be left off
            switch (packetExceptionActionTypeString)
            {
                case "auth": return PacketExceptionActionTypeEnum.Authenticate;
                case "cancel": return PacketExceptionActionTypeEnum.Cancel;
                case "continue": return PacketExceptionActionTypeEnum.Continue;
                case "modify": return PacketExceptionActionTypeEnum.Modify;
                case "wait": return PacketExceptionActionTypeEnum.Wait;
                default: break;
            }
            return returnVal;
		}

		/// <summary>
		/// This function will translate from the enum to an XMPP exception type string.
		/// </summary>
		/// <param name="PacketExceptionType">
		/// For instance, BadRequest would return &quot;bad-request&quot;
		/// </param>
		public static string ConvertPacketExceptionTypeEnumToString(PacketExceptionTypeEnum PacketExceptionType)
		{
			switch (PacketExceptionType)
			{
				case PacketExceptionTypeEnum.BadRequest: return "bad-request";
				case PacketExceptionTypeEnum.Conflict: return "conflict";
				case PacketExceptionTypeEnum.FeatureNotImplemented: return "feature-not-implemented";
				case PacketExceptionTypeEnum.Forbidden: return "forbidden";
				case PacketExceptionTypeEnum.Gone: return "gone";
				case PacketExceptionTypeEnum.InternalServerError: return "internal-server-error";
				case PacketExceptionTypeEnum.ItemNotFound: return "item-not-found";
				case PacketExceptionTypeEnum.JIDMalformed: return "jid-malformed";
				case PacketExceptionTypeEnum.NotAcceptable: return "not-acceptable";
				case PacketExceptionTypeEnum.NotAllowed: return "not-allowed";
				case PacketExceptionTypeEnum.NotAuthorized: return "not-authorized";
				case PacketExceptionTypeEnum.PaymentRequired: return "payment-required";
				case PacketExceptionTypeEnum.RecipientUnavailable: return "recipient-unavailable";
				case PacketExceptionTypeEnum.Redirect: return "redirect";
				case PacketExceptionTypeEnum.RegistrationRequired: return "registration-required";
				case PacketExceptionTypeEnum.RemoteServerNotFound: return "remote-server-not-found";
				case PacketExceptionTypeEnum.RemoteServerTimeout: return "remote-server-timeout";
				case PacketExceptionTypeEnum.ResourceConstraint: return "resource-constraint";
				case PacketExceptionTypeEnum.ServiceUnavailable: return "service-unavailable";
				case PacketExceptionTypeEnum.SubscriptionRequired: return "subscription-required";
				case PacketExceptionTypeEnum.UndefinedCondition: return "undefined-condition";
				case PacketExceptionTypeEnum.UnexpectedRequest: return "unexpected-request";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// This function will translate from the xml-based format of an exception type
		/// to the PacketException enumeration
		/// </summary>
		/// <param name="exceptionTypeName">
		/// For instance, "bad-request" would return PacketExceptionTypeEnum.BadRequest
		/// </param>
		public static PacketExceptionTypeEnum ConvertPacketExceptionTypeStringToEnum ( string exceptionTypeName )
		{
            // Unknown names fall back to UndefinedCondition. Callers check
            // IsValidPacketExceptionTypeName first when they need to tell unknown names apart.
            PacketExceptionTypeEnum returnVal = PacketExceptionTypeEnum.UndefinedCondition;

			switch (exceptionTypeName)
			{
				case "bad-request": return PacketExceptionTypeEnum.BadRequest;
				case "conflict": return PacketExceptionTypeEnum.Conflict;
				case "feature-not-implemented": return PacketExceptionTypeEnum.FeatureNotImplemented;
				case "forbidden": return PacketExceptionTypeEnum.Forbidden;
				case "gone": return PacketExceptionTypeEnum.Gone;
				case "internal-server-error": return PacketExceptionTypeEnum.InternalServerError;
				case "item-not-found": return PacketExceptionTypeEnum.ItemNotFound;
				case "jid-malformed": return PacketExceptionTypeEnum.JIDMalformed;
				case "not-acceptable": return PacketExceptionTypeEnum.NotAcceptable;
				case "not-allowed": return PacketExceptionTypeEnum.NotAllowed;
				case "not-authorized": return PacketExceptionTypeEnum.NotAuthorized;
				case "payment-required": return PacketExceptionTypeEnum.PaymentRequired;
				case "recipient-unavailable": return PacketExceptionTypeEnum.RecipientUnavailable;
				case "redirect": return PacketExceptionTypeEnum.Redirect;
				case "registration-required": return PacketExceptionTypeEnum.RegistrationRequired;
				case "remote-server-not-found": return PacketExceptionTypeEnum.RemoteServerNotFound;
				case "remote-server-timeout": return PacketExceptionTypeEnum.RemoteServerTimeout;
				case "resource-constraint": return PacketExceptionTypeEnum.ResourceConstraint;
				case "service-unavailable": return PacketExceptionTypeEnum.ServiceUnavailable;
				case "subscription-required": return PacketExceptionTypeEnum.SubscriptionRequired;
				case "undefined-condition": return PacketExceptionTypeEnum.UndefinedCondition;
				case "unexpected-request": return PacketExceptionTypeEnum.UnexpectedRequest;
				default: break;
			}
			return returnVal;
		}

		/// <summary>
		/// This function will check the given name to make sure that it is a valid XMPP packet exception type name.
		/// </summary>
		/// <param name="name">
		/// The string name to be checked.
		/// </param>
		/// <returns>
		/// Returns true or false if the name is valid or not
		/// </returns>
		public static bool IsValidPacketExceptionTypeName(string name)
		{
			// This list must stay identical to the cases in
			// ConvertPacketExceptionTypeStringToEnum, or a valid name would silently become
			// UndefinedCondition.
			switch (name)
			{
				case "bad-request":
				case "conflict":
				case "feature-not-implemented":
				case "forbidden":
				case "gone":
				case "internal-server-error":
				case "item-not-found":
				case "jid-malformed":
				case "not-acceptable":
				case "not-allowed":
				case "not-authorized":
				case "payment-required":
				case "recipient-unavailable":
				case "redirect":
				case "registration-required":
				case "remote-server-not-found":
				case "remote-server-timeout":
				case "resource-constraint":
				case "service-unavailable":
				case "subscription-required":
				case "undefined-condition":
				case "unexpected-request": return true;
				default: return false;
			}
		}

		/// <summary>
		/// This function will set the internal properties of the class based on
		/// the XML passed into the function. The passed in string is expected to be XML
		/// the represents an XMPP error packet, such as, &lt;error type=&quot;auth&quot; code=&quot;404&quot; xmlns=&quot;urn:ietf:params:xml:ns:xmpp-stanzas&quot;&gt;&lt;item-not-found/&gt;&lt;text&gt;Not authorized&lt;/text&gt;&lt;/error&gt;
		/// </summary>
		/// <param name="XML">
		/// The XML representing the xmpp error packet to be used to populate internal members
		/// </param>
		/// <exception cref="System.Xml.XmlException">
		/// Thrown when unable to build an Xml Document object from the gievn string.
		/// </exception>
		public void LoadXML(string XML)
		{
			XmlDocument XMLDoc = new XmlDocument();
			System.IO.StringReader swXML = new System.IO.StringReader(XML);
			System.Xml.XmlTextReader xtrXML = new XmlTextReader(swXML);

			// Loading throws XmlException on malformed input, and in that case the readers below
			// are not closed.
			XMLDoc.Load(xtrXML);

			xtrXML.Close();
			swXML.Close();

			LoadXML(XMLDoc);
		}

		/// <summary>
		/// This function will set the internal properties of the class based on the Xml document passed in.
		/// The document is expected to hold an XMPP &quot;error&quot; element.
		/// </summary>
		/// <param name="XML">
		/// An XmlDocument such as, &lt;error type=&quot;cancel&quot;&gt;&lt;item-not-found/&gt;&lt;/error&gt;
		/// </param>
		public void LoadXML(XmlDocument XML)
		{
			// The document itself is passed as the node, so the error element must be its root for
			// SetProperties to find it with Properties["error"].
			SetProperties(XML);
		}

		/// <summary>
		/// This function will return the legacy error code relating to the given <see cref="PacketExceptionTypeEnum"/>
		/// </summary>
		/// <param name="PacketExceptionType">
		/// </param>
		/// <returns></returns>
		public static string MapPacketExceptionToLegacyErrorCode(PacketExceptionTypeEnum PacketExceptionType)
		{
			switch (PacketExceptionType)
			{
				case PacketExceptionTypeEnum.BadRequest: return "400";
				case PacketExceptionTypeEnum.Conflict: return "409";
				case PacketExceptionTypeEnum.FeatureNotImplemented: return "501";
				case PacketExceptionTypeEnum.Forbidden: return "403";
				// Several conditions share a code, for example 400 for both BadRequest and
				// JIDMalformed, so this mapping cannot be reversed. Conditions with no legacy code
				// return the empty string, and GetProperties then omits the attribute.
				case PacketExceptionTypeEnum.Gone: return "100";
				case PacketExceptionTypeEnum.InternalServerError: return "500";
				case PacketExceptionTypeEnum.ItemNotFound: return "404";
				case PacketExceptionTypeEnum.JIDMalformed: return "400";
				case PacketExceptionTypeEnum.NotAcceptable: return "406";
				case PacketExceptionTypeEnum.NotAllowed: return "405";
				case PacketExceptionTypeEnum.NotAuthorized: return "401";
				case PacketExceptionTypeEnum.PaymentRequired: return "100";
				case PacketExceptionTypeEnum.RecipientUnavailable: return "404";
				case PacketExceptionTypeEnum.Redirect: return "100";
				case PacketExceptionTypeEnum.RegistrationRequired: return "407";
				case PacketExceptionTypeEnum.RemoteServerNotFound: return "404";
				case PacketExceptionTypeEnum.RemoteServerTimeout: return "504";
				case PacketExceptionTypeEnum.ResourceConstraint: return string.Empty;
				case PacketExceptionTypeEnum.ServiceUnavailable: return "503";
				case PacketExceptionTypeEnum.SubscriptionRequired: return string.Empty;
				case PacketExceptionTypeEnum.UndefinedCondition: return string.Empty;
				case PacketExceptionTypeEnum.UnexpectedRequest: return string.Empty;
				default: return string.Empty;
			}
		}

		/// <summary>
		/// This method will set the internal values of the class based on values in an XmlNode
		/// object passed in to the function as a paramter. The object is expected to be formatted
		/// like an XMPP generated error packet, as defined in RFC 3920.
		/// </summary>
		/// <param name="Properties">
		/// An XmlNode formatted like an XMPP error packet, such as
		/// &lt;error type=&quot;auth&quot; code=&quot;404&quot; xmlns=&quot;urn:ietf:params:xml:ns:xmpp-stanzas&quot;&gt;&lt;item-not-found/&gt;&lt;text&gt;Not authorized&lt;/text&gt;&lt;/error&gt;
		/// </param>
		public virtual void SetProperties(XmlNode Properties)
		{
            XmlElement errElem = Properties["error"];
            if (errElem == null)
            {
                // A node with no error child resets action, code and message to their defaults,
                // but ErrorType and ErrorTypeCData keep their current values.
                ActionType = PacketExceptionActionTypeEnum.Cancel;
                ErrorCode = string.Empty;
                this.SetMessage( string.Empty );
                return;
            }

            string errorTypeString = errElem.GetAttribute( "type" );
            ActionType = ConvertPacketExceptionActionTypeStringToEnum( errorTypeString );

            // The code is only overwritten when the attribute is present. Without it, ErrorCode
            // keeps whatever value it already had, which for the Clone path is the empty string
            // set by the constructor.
            if ( errElem.HasAttribute( "code" ) )
            {
                ErrorCode = errElem.GetAttribute( "code" );
            }

            // Text, whitespace and comment nodes directly under the error element are skipped,
            // so only element children are processed here, like the element-type check in
            // GetPacketErrorExceptionFromErrorPacket.
            foreach ( XmlNode errorPacket in errElem.ChildNodes )
            {
                if ( errorPacket.NodeType != XmlNodeType.Element )
                {
                    continue;
                }
                if ( errorPacket.Name.Equals( "text" ) )
                {
                    this.SetMessage( errorPacket.InnerText );
                }
                else if ( PacketException.IsValidPacketExceptionTypeName( errorPacket.Name ) )
                {
                    // This writes the backing field directly rather than the ErrorType property,
                    // so an override of the property is not involved. ErrorCode is left as it was
                    // read from the "code" attribute and is not re-derived from the condition.
                    _errorType = PacketException.ConvertPacketExceptionTypeStringToEnum( errorPacket.Name );
					this.ErrorTypeCData = errorPacket.InnerText;
                }
                else
                {
                    // Each unrecognised child replaces the previous one, so when several custom
                    // elements are present only the last one is kept. It is deep-cloned so that it
                    // stays valid after the source document is discarded.
                    this.CustomExceptionInformation = (XmlElement)errorPacket.CloneNode( true );
                    continue;
                }
            }
		}

		/// <summary>
		/// The clone is rebuilt by writing this instance to XML and reading it back. OriginalPacket
		/// and InnerException are therefore not carried over, and a custom element survives only if
		/// it round-trips through GetProperties and SetProperties. CreateInstance must return the
		/// same concrete subclass.
		/// </summary>
		public object Clone ( )
		{
			// The cast fails if CreateInstance returns something that is not a PacketException.
			PacketException retVal = (PacketException)this.CreateInstance ( );
			retVal.LoadXML ( this.GetXMLAsDomDocument ( ) );

			return retVal;
		}

		/// <summary>
		/// This property represents the AttributeType(s) that appear in a Packet.  In this case, the 
		/// "type" required attribute of the "error" packet.
		/// </summary>
		public PacketExceptionActionTypeEnum ActionType 
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this._actionType; }
			[System.Diagnostics.DebuggerStepThrough]
			set { this._actionType = value; }
		}

		/// <summary>
		/// Represents the "code" attribute of the "error" XML node.
		/// </summary>
		public string ErrorCode 
		{
			[System.Diagnostics.DebuggerStepThrough]
			get 
			{ 
				// The getter never returns null, and GetProperties relies on that when it calls
				// Equals on the value.
				return this._errorCode == null ? string.Empty : this._errorCode; 
			}
			[System.Diagnostics.DebuggerStepThrough]
			set { this._errorCode = value; }
		}

		/// <summary>
		/// Represents a child node of the &lt;error&gt; element in an XMPP error packet.
		/// </summary>
		public PacketExceptionTypeEnum ErrorType 
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this._errorType; }
			[System.Diagnostics.DebuggerStepThrough]
			set { this._errorType = value; }
		}

		/// <summary>
		/// Text to be set inside the error packet defining the error. This will
		/// be CDATA and will be placed inside the tags generated by ErrorType
		/// </summary>
		public virtual string ErrorTypeCData
		{
			get
			{
				return this._typeCDataText;
			}
			set
			{
				_typeCDataText = value;
			}
		}

		/// <summary>
		/// This member represents the packet object that caused the translator to generate the exception
		/// </summary>
		public Packet OriginalPacket 
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this._originalPacket; }
			[System.Diagnostics.DebuggerStepThrough]
			set { this._originalPacket = value; }
		}

		/// <summary>
		/// This property represents the descriptive text that will be placed 
		/// inside the &lt;text&gt; XML node by default.
		/// </summary>
		[Obsolete("The \"Text\" property is obsolete. The \"Message\" property should be used instead.  "
			+ "If you wish to set the message text, used the \"SetMessage()\" method.")]
		public string Text
		{
			get { return Message; }
		}

		/// <summary>
		/// This property represents the XML tags which should be placed into the error packet on subclasses unless
		/// they choose to override the GetProperties() method. This will return a XmlDocument object.
		/// </summary>
		public XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument d = new XmlDocument();
				XmlElement elem = d.CreateElement("error");
				// This placeholder is overwritten, because GetProperties clears the element before
				// it writes anything.
				elem.SetAttribute("type", string.Empty);
				elem.AppendChild( d.CreateElement( "text", "urn:ietf:params:xml:ns:xmpp-stanzas" ) );
				d.AppendChild(elem);
				return d;
			}
		}
	}
}
