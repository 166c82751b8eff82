using System;
using System.Runtime.Serialization;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Listeners are all identified by some sort of unique ID; <see cref="XMPPSocketListener.ListenerID" />.
	/// 
	/// The identifier is important because it is used to identify socket agents which are no longer active.
	/// A failure to generate the correct unique identifier in a <see cref="XMPPSocketListener" /> implementation
	/// will result in a ListenerIDRequiredException
	/// </summary>
	[Serializable]
	public class ListenerIDRequiredException : XMPPSocketListenerException, ISerializable
	{
		/// <summary>
		/// 
		/// </summary>
		public ListenerIDRequiredException()
		{}

		/// <summary>
		/// 
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public ListenerIDRequiredException(long listenerID)
			: base(listenerID, "All XMPPSocketListeners in this collection are required to have a ListenerID.")
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="description"></param>
		public ListenerIDRequiredException(string description)
			: base(description)
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ListenerIDRequiredException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="description"></param>
		/// <param name="innerExeception"></param>
		public ListenerIDRequiredException(string description, Exception innerExeception)
			: base(description, innerExeception)
		{}
	}
}
