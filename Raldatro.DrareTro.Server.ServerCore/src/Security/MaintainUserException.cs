/*
 * A serializable ApplicationException subtype with pass-through constructors only, which lets
 * handlers separate these failures from the role exception, whose shape is the same.
 */
using System;using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	[Serializable]
	public class MaintainUserException : ApplicationException,ISerializable
	{
        public MaintainUserException()
        { }

        public MaintainUserException(string desc) : base(desc)
		{}
		
		public MaintainUserException(string description, Exception ex) : base(description, ex)
		{}

        protected MaintainUserException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

    }
}
