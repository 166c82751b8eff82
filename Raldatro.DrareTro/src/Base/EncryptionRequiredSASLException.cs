using System;
using System.Xml;
using System.Runtime.Serialization;

using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// A SASL failure indicating that encryption is required before authenticating.
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Default)]
	public class EncryptionRequiredSASLException : SASLException, ISerializable
	{
		/// <summary>
		/// The constants.
		/// </summary>
		public const SASLExceptionTypeEnum ERROR_TYPE = SASLExceptionTypeEnum.EncryptionRequired;
		/// <summary>
		/// Constructor.
		/// </summary>
		public EncryptionRequiredSASLException() : base()
		{
			// The parameterless base constructor leaves ErrorType at its default, so it is set
			// here to keep ErrorType equal to ERROR_TYPE.
			this.ErrorType = SASLExceptionTypeEnum.EncryptionRequired;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">
		/// The description of the exception.
		/// </param>
		public EncryptionRequiredSASLException(string description) : base(description, SASLExceptionTypeEnum.EncryptionRequired)
		{
			// The type is passed to the base constructor, so nothing more is needed here. Every
			// constructor of this class fixes the type to EncryptionRequired.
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
		protected EncryptionRequiredSASLException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">
		/// The description of the exception.
		/// </param>
		/// <param name="originalPacket">
		/// The packet that caused the error.
		/// </param>
		public EncryptionRequiredSASLException(string description, Packet originalPacket) : base(description, SASLExceptionTypeEnum.EncryptionRequired, originalPacket)
		{
			// The base constructor stores the type first and then the packet, so both are set
			// before this body runs.
			;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">
		/// The description of the execption.
		/// </param>
		/// <param name="innerException">
		/// The source exception.
		/// </param>
		public EncryptionRequiredSASLException(string description, Exception innerException) : base(description, SASLExceptionTypeEnum.EncryptionRequired, innerException)
		{
			this.ErrorType = SASLExceptionTypeEnum.EncryptionRequired;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">
		/// The description of the exception.
		/// </param>
		/// <param name="originalPacket">
		/// The packet that was being processed when the error occured.
		/// </param>
		/// <param name="innerException">
		/// The source exception.
		/// </param>
		public EncryptionRequiredSASLException(string description, Packet originalPacket, Exception innerException) : base(description, SASLExceptionTypeEnum.EncryptionRequired, originalPacket, innerException)
		{
			// The base constructor stores the type, the packet and the inner exception together.
			;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">
		/// The description of the exception.
		/// </param>
		/// <param name="originalPacket">
		/// The packet that was being processed when the error occured.
		/// </param>
		/// <param name="customExceptionInfo">
		/// An xml element that includes additional information about the exception.
		/// This allows this class to be used without explicitly providing support for error-type in
		/// the inherited class.
		/// </param>
		public EncryptionRequiredSASLException(string description, Packet originalPacket, XmlElement customExceptionInfo) : base(description, SASLExceptionTypeEnum.EncryptionRequired, originalPacket, customExceptionInfo)
		{
			// The custom XML element is kept by the base exception. This class adds no state of
			// its own, so its serialization relies only on the keys written by the base classes.
			;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">
		/// The description of the exception.
		/// </param>
		/// <param name="originalPacket">
		/// The packet that was being processed when the error occured.
		/// </param>
		/// <param name="innerException">
		/// The source exception.
		/// </param>
		/// <param name="customExceptionInfo">
		/// An xml element that includes additional information about the exception.
		/// This allows this class to be used without explicitly providing support for error-type in
		/// the inherited class.
		/// </param>
		public EncryptionRequiredSASLException(string description, Packet originalPacket, Exception innerException ,XmlElement customExceptionInfo) : base(description, SASLExceptionTypeEnum.EncryptionRequired, originalPacket, innerException, customExceptionInfo)
		{
			// The type, the packet, the inner exception and the custom element are all set by the
			// base constructor.
			;
		}
	}
}
