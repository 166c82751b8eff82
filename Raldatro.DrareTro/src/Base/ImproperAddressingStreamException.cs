using System;
using System.Runtime.Serialization;
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// This exception is to be thrown whenever there is a logical problem with 
	/// how a stream was actually addressed.
	/// 
	/// Essentially, this means that the network stream was addressed correctly, as 
	/// in there is no way toIP trace or MAC trace it, but the logical sender/recipient
	/// addressing (i.e.., from/to) in the actual XML stream was incorrect and cannot be forwarded
	/// under normal XMPP Addressing specifications.
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Low)]
	public class ImproperAddressingStreamException : StreamException
	{
		/// <summary>
		/// The exception type code for inbound invalid XML exceptions.
		/// </summary>
		public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.ImproperAddressing;

		public ImproperAddressingStreamException()
		{
			this.ErrorType = StreamExceptionTypeEnum.ImproperAddressing;
		}
		
		public ImproperAddressingStreamException(long socketID) : base(socketID, string.Empty, StreamExceptionTypeEnum.ImproperAddressing)
		{
		}

		public ImproperAddressingStreamException(string description) : base(description)
		{
			this.ErrorType = StreamExceptionTypeEnum.ImproperAddressing;
		}

		public ImproperAddressingStreamException(long socketID, string description) : base(socketID, description, StreamExceptionTypeEnum.ImproperAddressing)
		{
		}

		/// <summary>
		/// Serialization constructor; it keeps whatever error type was stored in the data.
		/// </summary>
		protected ImproperAddressingStreamException(SerializationInfo info, StreamingContext context) : base(info, context)
		{

		}

		public ImproperAddressingStreamException(string description, Exception innerException) : base(description, innerException)
		{
			this.ErrorType = StreamExceptionTypeEnum.ImproperAddressing;
		}

		public ImproperAddressingStreamException(long socketID, string description, Exception innerException) : base(socketID, description, StreamExceptionTypeEnum.ImproperAddressing, innerException)
		{
		}

		public ImproperAddressingStreamException(long socketID, string description, XmlElement customExceptionInfo) : base(socketID, description, 
			StreamExceptionTypeEnum.ImproperAddressing, customExceptionInfo)
		{}

		public ImproperAddressingStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo) : base(socketID, description, 
			StreamExceptionTypeEnum.ImproperAddressing, innerException, customExceptionInfo)
		{}
	}
}
