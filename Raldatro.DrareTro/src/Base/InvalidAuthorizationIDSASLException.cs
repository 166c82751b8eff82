using System;
using System.Security;
using System.Xml;
using System.Runtime.Serialization;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Use this exception whenever the authorization identity (zid)
	/// of a client does not match the authentication identity (cid)
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Error)]
	public class InvalidAuthorizationIDSASLException : SASLException, ISerializable
	{
		/// <summary>
		/// Use this value for the SASLError enumeration during construction.
		/// </summary>
		public const SASLExceptionTypeEnum ERROR_TYPE = SASLExceptionTypeEnum.InvalidAuthorizationID;

		/// <summary>
		/// 
		/// </summary>
		public InvalidAuthorizationIDSASLException()
		{
			// This constructor passes no error type to the base, so it sets ErrorType here.
			this.ErrorType = SASLExceptionTypeEnum.InvalidAuthorizationID;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="description"></param>
		public InvalidAuthorizationIDSASLException(string description) : base (description, SASLExceptionTypeEnum.InvalidAuthorizationID)
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected InvalidAuthorizationIDSASLException(SerializationInfo info, StreamingContext context) : base (info, context)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		public InvalidAuthorizationIDSASLException(string description, Packet originalPacket)
			: base(description, SASLExceptionTypeEnum.InvalidAuthorizationID, originalPacket)
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="description"></param>
		/// <param name="innerException"></param>
		public InvalidAuthorizationIDSASLException(string description, Exception innerException)
			: base(description, SASLExceptionTypeEnum.InvalidAuthorizationID, innerException)
		{
			// The base call already passes InvalidAuthorizationID; this line sets it once more.
			this.ErrorType = SASLExceptionTypeEnum.InvalidAuthorizationID;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="description"></param>
		/// <param name="originalPacket"></param>
		/// <param name="innerException"></param>
		public InvalidAuthorizationIDSASLException(string description, Packet originalPacket, Exception innerException)
			: base(description, SASLExceptionTypeEnum.InvalidAuthorizationID, originalPacket, innerException)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		public InvalidAuthorizationIDSASLException(string description, Packet originalPacket, XmlElement customExceptionInfo)
			: base(description, SASLExceptionTypeEnum.InvalidAuthorizationID, originalPacket, customExceptionInfo)
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="description"></param>
		/// <param name="originalPacket"></param>
		/// <param name="innerException"></param>
		/// <param name="customExceptionInfo"></param>
		public InvalidAuthorizationIDSASLException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo)
			: base(description, SASLExceptionTypeEnum.InvalidAuthorizationID, originalPacket, innerException, customExceptionInfo)
		{
		}
	}
}
