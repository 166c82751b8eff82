/*
 * A sealed exception type derived from QUAREVIAException, whose constructors just pass the
 * message, inner exception or serialization data to the base class.
 */
#region Using directives

using System;
using System.Runtime.Serialization;
using QUAREVIA.Framework.Domain.DataContract.Exceptions;

#endregion

namespace QUAREVIA.Market.Service.OrdPosTrkAdapterContract
{
	[Serializable]
	public sealed class OrdPosTrkException : QUAREVIAException
	{
		public OrdPosTrkException(string message) :
			base(message)
		{
		}

		public OrdPosTrkException(string message, Exception innerException) :
			base(message, innerException)
		{
		}

		/// <summary>
		/// Rebuilds the exception from serialized data during deserialization.
		/// </summary>
		public OrdPosTrkException(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{
		}
	}
}
