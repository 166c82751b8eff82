using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for SocketIDCannotBeReassignedException.
	/// </summary>
	[Serializable]
	public class SocketIDCannotBeReassignedException : XMPPSocketException, ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the exception.
		/// </summary>
		public SocketIDCannotBeReassignedException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the exception.
		/// </summary>
		/// <param name="socketID">The ID of the socket which is associated with the exception</param>
		[System.Diagnostics.DebuggerStepThrough]
		public SocketIDCannotBeReassignedException(long socketID) : base(socketID, "The socket is already assigned a SocketID.  It cannot be assigned a new one.")
		{}

		/// <summary>
		/// Initializes a new instance of the exception.  This sets the <b>description</b> parameter.
		/// </summary>
		/// <param name="description">A description for the exception</param>
		public SocketIDCannotBeReassignedException(string description) : base(description)
		{}
		
		/// <summary>
		/// Initializes a new instance of the exception
		/// </summary>
		/// <param name="info">Serialization Info</param>
		/// <param name="context">Serialization Context</param>
		protected SocketIDCannotBeReassignedException(	SerializationInfo info,
			StreamingContext context): base(info, context) {}
		
		
		/// <summary>
		/// Initializes a new instance of the exception copying the values from the specified exception.
		/// </summary>
		/// <param name="description">A description for the exception</param>
		/// <param name="innerExeception">An inner exception to wrap inside of this exception</param>
		public SocketIDCannotBeReassignedException(string description, Exception innerExeception) : base(description, innerExeception)
		{}

	}
}
