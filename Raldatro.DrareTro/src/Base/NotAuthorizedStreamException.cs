/*
 * Represents the not-authorized stream condition as its own exception type: every constructor
 * either passes NotAuthorized to StreamException or assigns it afterwards, and forwards the
 * description, socket ID, inner exception and custom XML. StreamException's factory builds this
 * class when an error packet's first recognised condition element is not-authorized.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// NotAuthorizedStreamException is a class that represents an error where the stream
	/// is immediately terminated because the client sent a stanza that was not preceeded by
	/// the required authentication.
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Resource)]
	public class NotAuthorizedStreamException : StreamException
	{
		/// <summary>
		/// Lets callers test for this condition without an instance, and matches the type that the
		/// non-serialization constructors assign.
		/// </summary>
		public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.NotAuthorized;

		public NotAuthorizedStreamException()
		{
			// The base overloads that take no type argument leave ErrorType unset, so it is
			// assigned here; the socket ID stays at -1.
			this.ErrorType = StreamExceptionTypeEnum.NotAuthorized;
		}
		
		public NotAuthorizedStreamException(long socketID)
			:base(socketID, String.Empty, StreamExceptionTypeEnum.NotAuthorized)
		{
		}
		
		public NotAuthorizedStreamException(string description)
			:base(description)
		{
			this.ErrorType = StreamExceptionTypeEnum.NotAuthorized;
		}
		
		public NotAuthorizedStreamException(long socketID, string description)
			:base(socketID, description, StreamExceptionTypeEnum.NotAuthorized)
		{
		}
		
		/// <summary>
		/// ErrorType and SocketID are restored from the serialized data by the base constructor,
		/// not set here.
		/// </summary>
		protected NotAuthorizedStreamException(SerializationInfo info, StreamingContext context) 
			: base(info, context)
		{
		}

		public NotAuthorizedStreamException(string description, Exception innerException) 
			: base(description, innerException)
		{
			this.ErrorType = StreamExceptionTypeEnum.NotAuthorized;
		}

		public NotAuthorizedStreamException(long socketID, string description, Exception innerException) 
			: base(socketID, description, StreamExceptionTypeEnum.NotAuthorized, innerException)
		{
		}

		public NotAuthorizedStreamException(long socketID, string description, XmlElement customExceptionInfo)
			: base(socketID, description, StreamExceptionTypeEnum.NotAuthorized, customExceptionInfo)
        {
		}

		public NotAuthorizedStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo)
			: base(socketID, description, StreamExceptionTypeEnum.NotAuthorized, innerException, customExceptionInfo)
		{
		}
	}
}
