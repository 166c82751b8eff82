/*
 * Declares no members beyond constructors, which forward a message, an inner exception or
 * serialization data to ApplicationException; its value is a distinct type that callers can catch.
 */
using System;using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	[Serializable]
	public class MaintainRoleException : ApplicationException,ISerializable
	{
		public MaintainRoleException()
		{}
		
		public MaintainRoleException(string desc) : base (desc)
		{}

		public MaintainRoleException(string description, Exception ex) : base(description, ex)
		{}

        protected MaintainRoleException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

	}
}
