/*
 * A serializable Exception subclass with no members of its own; its four constructors pass a
 * message, an inner exception or serialization data to the base Exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Core.IQ
{
	[Serializable()]
	public class UnknownReponsePacketException : Exception
	{
		public UnknownReponsePacketException() : base()
		{
		}

		public UnknownReponsePacketException(string Description) : base (Description)
		{
		}

		protected UnknownReponsePacketException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		
		}

		public UnknownReponsePacketException(string description, Exception innerExeception) : base (description, innerExeception)
		{
		}

	}
}
