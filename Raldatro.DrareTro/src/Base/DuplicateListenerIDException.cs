using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for DuplicateListenerIDException.
	/// </summary>
	[Serializable]
	public class DuplicateListenerIDException : XMPPSocketListenerException, ISerializable
	{
		#region constructors
		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		public DuplicateListenerIDException() 
		{
			// No-Op
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="listenerID">The ListenerID that was attempted to be inserted.</param>
		[System.Diagnostics.DebuggerStepThrough]
		public DuplicateListenerIDException(Int64 listenerID) : base(listenerID, String.Format("The ListenerID {0} already exists in this collection.", listenerID))
		{
			// No-Op
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="description">Description.</param>
		public DuplicateListenerIDException( String description ) : base( description )
		{
			// No-Op
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="info">Description.</param>
		/// <param name="context">Description.</param>
		protected DuplicateListenerIDException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			// No-Op
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="description">Description.</param>
		/// <param name="innerExeception">The inner error that initially caused this.</param>
		public DuplicateListenerIDException( String description, Exception innerExeception ) 
			: base( description, innerExeception )
		{
			// No-Op
		}
		#endregion
	}
}
