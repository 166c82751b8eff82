using System;
using System.Runtime.Serialization;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// This exception is thrown whenever a listener is created which contains a client
	/// socket reference which is already active.
	/// </summary>
	[Serializable]
	public class SocketAlreadyInstantiatedException : XMPPSocketListenerException, ISerializable
	{
		/// <summary>
		/// 
		/// </summary>
		public SocketAlreadyInstantiatedException()
		{}

		/// <summary>
		/// 
		/// </summary>
		public SocketAlreadyInstantiatedException(long listenerID)
			: base(listenerID, "Cannot create a new socket.  There is already one set up for this listener.")
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="description"></param>
		public SocketAlreadyInstantiatedException(string description)
			: base(description)
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected SocketAlreadyInstantiatedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{ }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="description"></param>
		/// <param name="innerExeception"></param>
		public SocketAlreadyInstantiatedException(string description, Exception innerExeception)
			: base(description, innerExeception)
		{ }
	}
}
