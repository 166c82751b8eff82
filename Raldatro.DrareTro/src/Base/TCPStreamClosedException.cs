using System;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// An Exception used to indicate that the TCP stream has been closed.
	/// </summary>
	[Serializable]
	public class TCPStreamClosedException : XMPPSocketException, ISerializable
	{
		/// <summary>
		/// Parameterless Constructor
		/// </summary>
		public TCPStreamClosedException()
		{}

		/// <summary>
		/// Standard constructor to construct an XSOcketException specifying the socket that
		/// has been closed.
		/// </summary>
		/// <param name="socketID">The XMPP socket's ID</param>
		[DebuggerStepThrough()]
		public TCPStreamClosedException(long socketID) : 
			base(socketID, "The end point has dropped the connection.  Asynchronous read of TCP stream was invoked by the XMPPSocket and the stream was empty.")
		{}

		/// <summary>
		/// Standard constructor to construct an XSOcketException specifying the exception description
		/// </summary>
		/// <param name="description">The description of the error</param>
		public TCPStreamClosedException(string description) : base(description)
		{}
		
		/// <summary>
		/// Standard constructor to construct an XSOcketException specifying the exception info and serialization context
		/// </summary>
		/// <param name="info">System.Runtime.Serialization.SerializationInfo</param>
		/// <param name="context">System.Runtime.Serialization.StreamingContext</param>
		protected TCPStreamClosedException(SerializationInfo info, 
			StreamingContext context) : base(info, context)
		{}

		/// <summary>
		/// Standard constructor to construct an XSOcketException specifying the exception description and
		/// an inner exception.
		/// </summary>
		/// <param name="description">The description of the error</param>
		/// <param name="innerExeception">The nested exception</param>
		public TCPStreamClosedException(string description, Exception innerExeception) :
			base(description, innerExeception)
		{}
	}
}
