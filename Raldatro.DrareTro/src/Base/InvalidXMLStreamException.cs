/*
 * Defines the stream error raised when invalid XML is received, a StreamException carrying the
 * InvalidXML error type. Constructors that take a socket ID hand the type straight to the base,
 * while the others call base overloads without a type and then set ErrorType themselves.
 */
namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Xml;
	using System.Runtime.Serialization;

	using Raldatro.Trace;

	/// <summary>
	/// Invalid XML was received, Connection will be lost
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Medium)]
	public class InvalidXMLStreamException : StreamException, ISerializable
	{
		/// <summary>
		/// Type of error
		/// </summary>
		public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.InvalidXML;

		/// <overload>Creates a new instance of the InvalidXMLStreamException class.</overload>
		public InvalidXMLStreamException() : base()
		{
			ErrorType = StreamExceptionTypeEnum.InvalidXML;
		}

		/// <summary>
		/// With only a socket ID given, an empty string is passed to the base as the description.
		/// </summary>
		public InvalidXMLStreamException(long socketID) : base(socketID, String.Empty, StreamExceptionTypeEnum.InvalidXML)
		{}

		/// <summary>
		/// This base overload takes no error type, so ErrorType is assigned after it runs.
		/// </summary>
		public InvalidXMLStreamException(string description) : base(description)
		{
			ErrorType = StreamExceptionTypeEnum.InvalidXML;
		}

		public InvalidXMLStreamException(long socketID, string description) : base(socketID, description, StreamExceptionTypeEnum.InvalidXML)
		{}

		/// <summary>
		/// Deserialization sets no error type here and leaves all restored state to the base
		/// constructor.
		/// </summary>
		protected InvalidXMLStreamException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}

		public InvalidXMLStreamException(string description, Exception innerException) : base(description, innerException)
		{
			ErrorType = StreamExceptionTypeEnum.InvalidXML;
		}

		public InvalidXMLStreamException(long socketID, string description, Exception innerException) : base(socketID, description, StreamExceptionTypeEnum.InvalidXML, innerException)
		{}

		public InvalidXMLStreamException(long socketID, string description, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.InvalidXML, customExceptionInfo)
		{}

		public InvalidXMLStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.InvalidXML, innerException, customExceptionInfo)
		{}
	}
}
