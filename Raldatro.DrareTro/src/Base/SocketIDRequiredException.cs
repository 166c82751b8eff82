using System;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// This exception is thrown when an operation requires a specific socket assignment in order to
	/// execute.  As a policy, if you don't need to support a response via a socketid, then don't
	/// require it in your API.
	/// </summary>
	[Serializable]
	public class SocketIDRequiredException : XMPPSocketException
	{
		public SocketIDRequiredException()
			: base()
		{ }

		/// <summary>
		/// The debugger steps over this constructor; the message is fixed and only the socket ID
		/// varies.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public SocketIDRequiredException(long socketID)
			: base(socketID, "A SocketID is required to perform this operation.")
		{
		}

		public SocketIDRequiredException(string description)
			: base(description)
		{
		}

		/// <summary>
		/// Needed so this serializable exception can be rebuilt when deserialized.
		/// </summary>
		protected SocketIDRequiredException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
			base(info, context)
		{
		}

		public SocketIDRequiredException(string description, Exception innerExeception) :
			base(description, innerExeception)
		{
		}
	}
}
