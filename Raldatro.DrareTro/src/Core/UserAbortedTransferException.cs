/*
 * Exception for a file transfer the user aborted. It offers a default message, a custom message,
 * or a message with an inner exception, plus the protected constructor that deserialization of a
 * serializable exception needs.
 */
using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Summary description for UserAbortedTransferException.
	/// </summary>
	[Serializable()]
	public class UserAbortedTransferException : ApplicationException , ISerializable
	{
		public UserAbortedTransferException() : base("User aborted file transfer.")
		{
		}

		public UserAbortedTransferException(string description) : base(description)
		{
		}
	  
		///<summary>
		///Constructor.</summary>  
		protected UserAbortedTransferException(SerializationInfo info, StreamingContext context) : base(info,context)
		{
		}

		public UserAbortedTransferException(string description, Exception innerExeception) : base (description, innerExeception)
		{
		}
	}
}
