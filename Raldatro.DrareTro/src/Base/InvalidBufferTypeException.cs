/*
 * Exception, derived from XMPPException, for a buffer type that does not suit an operation. It
 * offers the usual four constructors: a fixed default message, a custom message, a message with an
 * inner exception, and serialization data.
 */
using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for invalidBufferTypeException.
	/// </summary>
	[Serializable]
	public class InvalidBufferTypeException : XMPPException, ISerializable
	{
		public InvalidBufferTypeException() : base(
			"The buffer type specified is invalid for this operation.")
		{
		}

		public InvalidBufferTypeException(String description) : base(description)
		{
		}

		protected InvalidBufferTypeException(SerializationInfo info, 
			StreamingContext context) : base(info, context)
		{
		}

		public InvalidBufferTypeException(String description, 
			Exception innerException) : base(description, innerException)
		{
		}
	}
}
