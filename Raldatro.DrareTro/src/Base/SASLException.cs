using System;
using System.Xml;
using System.Runtime.Serialization;

using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// An SASLException is created by convention when such a stream handling
	/// error occurs.
	/// </summary>
	[Serializable()]
	[Traceable(TraceLevel.Default)]
	public abstract class SASLException : XMPPException, ISerializable
	{
		#region Private Constants

		/// <summary>
		/// The serialization value for the "error" attribute.
		/// </summary>
		private const string _errorTypeSerialization = "errorType";

		/// <summary>
		/// The serialization value for the original packet.
		/// </summary>
		private const string _originalPacketSerialization = "originalPacket";

		#endregion Private Constants

		#region Private Instance Variables

		/// <summary>
		/// A type of error that was created.
		/// </summary>
		private SASLExceptionTypeEnum _errorType;

		/// <summary>
		/// The packet that was being processed while the exception occured.
		/// </summary>
		private Packet _originalPacket;

		#endregion Private Instance Variables

		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public SASLException() : base()
		{
			;
		}		

		/// <summary>
		/// Defines an XMPPException indicating a problem in the XMPP
		/// stream handling.
		/// </summary>
		/// <param name="description">
		/// A description indicating the Exception.
		/// </param>
		public SASLException(string description) : base(description)
		{
			;
		}

		/// <summary>
		/// For .NET serialization purposes.
		/// </summary>
		/// <param name="info">
		/// The serialization info.
		/// </param>
		/// <param name="context">
		/// The streaming context.
		/// </param>
		protected SASLException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// The keys must match those written in GetObjectData, or a serialized exception cannot
			// be read back. The packet is read with "as Packet", so a null OriginalPacket comes
			// back as null.
			this._errorType = (SASLExceptionTypeEnum)info.GetValue(_errorTypeSerialization, typeof(SASLExceptionTypeEnum));
			this._originalPacket = info.GetValue(_originalPacketSerialization, typeof(Packet)) as Packet;
		}
		
		/// <summary>
		/// Defines an XMPPException indicating a problem in the XMPP
		/// stream handling.
		/// </summary>
		/// <param name="description">
		/// A description indicating the Exception.
		/// </param>
		/// <param name="errorType">
		/// The type of error that was created.
		/// </param>
		public SASLException(string description, SASLExceptionTypeEnum errorType) : base(description)
		{
			// The base constructor never sets ErrorType, so every constructor that takes an
			// errorType assigns it itself.
			this.ErrorType = errorType;
		}

		/// <summary>
		/// Defines an XMPPException indicating a problem in the XMPP
		/// stream handling.
		/// </summary>
		/// <param name="description">
		/// A description indicating the Exception.
		/// </param>
		/// <param name="innerException">
		/// The exception that cause this exception to be created.
		/// </param>
		public SASLException(string description, Exception innerException) : base(description, innerException)
		{
			;
		}

		/// <summary>
		/// Defines an XMPPException indicating a problem in the XMPP
		/// stream handling.
		/// </summary>
		/// <param name="description">
		/// A description indicating the Exception.
		/// </param>
		/// <param name="errorType">
		/// The type of error that was created.
		/// </param>
		/// <param name="originalPacket">
		/// The packet that was being processed while the exception occurred.
		/// </param>
		public SASLException(string description, SASLExceptionTypeEnum errorType, Packet originalPacket) : this(description, errorType)
		{
			// Chaining to the (description, errorType) constructor sets ErrorType first, then the
			// packet is stored.
			this.OriginalPacket = originalPacket;
		}

		/// <summary>
		/// Defines an XMPPException indicating a problem in the XMPP
		/// stream handling.
		/// </summary>
		/// <param name="description">
		/// A description indicating the Exception.
		/// </param>
		/// <param name="errorType">
		/// The type of error that was created.
		/// </param>
		/// <param name="innerException">
		/// The exception that cause this exception to be created.
		/// </param>
		public SASLException(string description, SASLExceptionTypeEnum errorType, Exception innerException) : base(description, innerException)
		{
			this.ErrorType = errorType;
		}

		/// <summary>
		/// Defines an XMPPException indicating a problem in the XMPP
		/// stream handling.
		/// </summary>
		/// <param name="description">
		/// A description indicating the Exception.
		/// </param>
		/// <param name="errorType">
		/// The type of error that was created.
		/// </param>
		/// <param name="originalPacket">
		/// The packet that was being processed while the exception occurred.
		/// </param>
		/// <param name="innerException">
		/// The exception that cause this exception to be created.
		/// </param>
		public SASLException(string description, SASLExceptionTypeEnum errorType, Packet originalPacket, Exception innerException) : base(description, innerException)
		{
			this.ErrorType = errorType;
			this.OriginalPacket = originalPacket;
		}

		/// <summary>
		/// Defines an XMPPException indicating a problem in the XMPP
		/// stream handling.
		/// </summary>
		/// <param name="description">
		/// A description indicating the Exception.
		/// </param>
		/// <param name="errorType">
		/// The type of error that was created.
		/// </param>
		/// <param name="originalPacket">
		/// The packet that was being processed while the exception occurred.
		/// </param>
		/// <param name="customExceptionInfo">
		/// An xml element that includes additional information about the exception.
		/// This allows this class to be used without explicitly providing support for error-type in
		/// the inherited class.
		/// </param>
		public SASLException(string description, SASLExceptionTypeEnum errorType, Packet originalPacket, XmlElement customExceptionInfo) : base(description, customExceptionInfo)
		{
			this.ErrorType = errorType;
			this.OriginalPacket = originalPacket;
		}

		/// <summary>
		/// Defines an XMPPException indicating a problem in the XMPP
		/// stream handling.
		/// </summary>
		/// <param name="description">
		/// A description indicating the Exception.
		/// </param>
		/// <param name="errorType">
		/// The type of error that was created.
		/// </param>
		/// <param name="originalPacket">
		/// The packet that was being processed while the exception occurred.
		/// </param>
		/// <param name="innerException">
		/// The exception that cause this exception to be created.
		/// </param>
		/// <param name="customExceptionInfo">
		/// An xml element that includes additional information about the exception.
		/// This allows this class to be used without explicitly providing support for error-type in
		/// the inherited class.
		/// </param>
		public SASLException(string description, SASLExceptionTypeEnum errorType, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo) : base(description, innerException, customExceptionInfo)
		{
			this.ErrorType = errorType;
			this.OriginalPacket = originalPacket;
		}

		#endregion Constructors

		#region Base Override

		/// <summary>
		/// After handling a SASL Error, DrareTro will close the connection in
		/// order to comply with RFC 3920
		/// </summary>
		/// <returns>
		/// True.
		/// </returns>
		public override bool CloseStreamPostHandling()
		{
			// Returning true asks the stream handler to close the stream once any SASL failure has
			// been handled. Subclasses inherit this unless they override it.
			return true;
		}

		#endregion

		/// <summary>
		/// Converts a SASLExceptionTypeEnum to the corresponding xml element name.
		/// </summary>
		/// <param name="SASLErrorResponse">
		/// The SASLExceptionTypeEnum to be converted to a string.
		/// </param>
		/// <returns>
		/// The element name, or an empty string if the type is unknown.
		/// </returns>
		public static String ConvertErrorResponseEnumToString(SASLExceptionTypeEnum SASLErrorResponse)
		{
			// The returned strings are the protocol element names and must stay in step with
			// ConvertErrorResponseStringToEnum. An enum value not listed here gives String.Empty,
			// not an exception.
			switch (SASLErrorResponse)
			{
				case SASLExceptionTypeEnum.Aborted: return "aborted";
				case SASLExceptionTypeEnum.BadProtocol: return "bad-protocol";
				case SASLExceptionTypeEnum.EncryptionRequired: return "encryption-required";
				case SASLExceptionTypeEnum.InvalidAuthorizationID: return "invalid-authzid";
				case SASLExceptionTypeEnum.InvalidMechanism: return "invalid-mechanism";
				case SASLExceptionTypeEnum.InvalidRealm: return "invalid-realm";
				case SASLExceptionTypeEnum.MechanismTooWeak: return "mechanism-too-weak";
				case SASLExceptionTypeEnum.NotAuthorized: return "not-authorized";
				case SASLExceptionTypeEnum.TemporaryAuthenticationFailure: return "temporary-authentication-failure";
			}

			return String.Empty;
		}

		/// <summary>
		/// Converts a string of a sasl error to a sasl exceptio type.
		/// </summary>
		/// <param name="SASLErrorResponseString">
		/// The string to convert
		/// </param>
		/// <returns>
		/// A sasl error.
		/// </returns>
		public static SASLExceptionTypeEnum ConvertErrorResponseStringToEnum(String SASLErrorResponseString)
		{
			// Matching is exact and case-sensitive. Any other name, including null, falls through
			// to the NotSupportedException below, so callers that parse server input must be ready
			// to catch it.
			switch (SASLErrorResponseString)
			{
				case "aborted": return SASLExceptionTypeEnum.Aborted;
				case "bad-protocol": return SASLExceptionTypeEnum.BadProtocol;
				case "encryption-required": return SASLExceptionTypeEnum.EncryptionRequired;
				case "invalid-authzid": return SASLExceptionTypeEnum.InvalidAuthorizationID;
				case "invalid-mechanism": return SASLExceptionTypeEnum.InvalidMechanism;
				case "invalid-realm": return SASLExceptionTypeEnum.InvalidRealm;
				case "mechanism-too-weak": return SASLExceptionTypeEnum.MechanismTooWeak;
				case "not-authorized": return SASLExceptionTypeEnum.NotAuthorized;
				case "temporary-authentication-failure": return SASLExceptionTypeEnum.TemporaryAuthenticationFailure;
			}

			throw new NotSupportedException(String.Format(
				"The received error response is not supported: {0}", SASLErrorResponseString));
		}

		/// <summary>
		/// Overriden GetObjectData function.
		/// </summary>
		/// <param name="info">
		/// The serialization info.
		/// </param>
		/// <param name="context">
		/// The streaming context.
		/// </param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// These keys must match the serialization constructor. The extra values are added
			// before the base data is written.
			info.AddValue(_errorTypeSerialization, ErrorType);
			info.AddValue(_originalPacketSerialization, OriginalPacket);
			
			// Call Base Serialization Data
			base.GetObjectData (info, context);
		}

		/// <summary>
		/// Generates a SASLException from a SASLExceptionTypeEnum.
		/// </summary>
		/// <param name="err">
		/// The sasl error enum.
		/// </param>
		/// <returns>
		/// A SASLException of the corresponding type.
		/// </returns>
		public static SASLException GetSASLErrorExceptionFromErrorEnum(SASLExceptionTypeEnum err)
		{
			// The description is the protocol name of the error, so NotAuthorized gives the
			// message "not-authorized".
			string description = ConvertErrorResponseEnumToString(err);
			switch (err)
			{
				case SASLExceptionTypeEnum.Aborted: return new AbortedSASLException(description);
				case SASLExceptionTypeEnum.BadProtocol: return new BadProtocolSASLException(description);
				case SASLExceptionTypeEnum.EncryptionRequired: return new EncryptionRequiredSASLException(description);
				case SASLExceptionTypeEnum.InvalidAuthorizationID: return new InvalidAuthorizationIDSASLException(description);
				case SASLExceptionTypeEnum.InvalidMechanism: return new InvalidMechanismSASLException(description);
				case SASLExceptionTypeEnum.InvalidRealm: return new InvalidRealmSASLException(description);
				case SASLExceptionTypeEnum.MechanismTooWeak: return new MechanismTooWeakSASLException(description);
				case SASLExceptionTypeEnum.NotAuthorized: return new NotAuthorizedSASLException(description);
				case SASLExceptionTypeEnum.TemporaryAuthenticationFailure: return new TemporaryAuthorizationFailureSASLException(description);
			}

			// An enum value with no matching subclass gives null, so callers must check the result
			// before throwing it.
			return null;
		}

		#region Public Properties

		/// <summary>
		/// Sets/Gets the error type value.
		/// </summary>
		public SASLExceptionTypeEnum ErrorType
		{
			get { return this._errorType; }
			set { this._errorType = value; }
		}

		/// <summary>
		/// Sets/Gets the original packet that was being processed when the error
		/// occurred.
		/// </summary>
		public Packet OriginalPacket
		{
			get { return this._originalPacket; }
			set { this._originalPacket = value; }
		}

		#endregion Public Properties
	}
}
