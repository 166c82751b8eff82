/*
 * Exception, derived from ApplicationException, signalling that an object is used while it is not
 * in its Started state. The parameterless constructor supplies that message; the others take a
 * custom message, an inner exception, or serialization data.
 */
using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for ObjectNotStartedException.
	/// </summary>
	[Serializable]
	public class ObjectNotStartedException : ApplicationException, ISerializable
	{
		public ObjectNotStartedException() : base(
			"The Object is not in the 'Started' State, and may not be used at this time.")
		{

		}

		public ObjectNotStartedException(string description) : base(description)
		{

		}

		protected ObjectNotStartedException(SerializationInfo info, 
			StreamingContext context) : base(info, context)
		{

		}

		public ObjectNotStartedException(string description, 
			Exception innerExeception) : base(description, innerExeception)
		{
		}
	}
}
