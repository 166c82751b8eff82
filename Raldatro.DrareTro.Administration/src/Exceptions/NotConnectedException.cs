using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Administration.Exceptions
{
	/// <summary>
	/// An exception indicating a method call which required the user /
	/// administrator to be connected yet the user is not logged in.
	/// </summary>
	[Serializable]	
	public class NotConnectedException : System.ApplicationException
	{
		/// <summary> 
		/// Initializes a new instance of the <see cref="NotConnectedException"/> class.
		/// </summary>
		public NotConnectedException() : base()
		{}
		
		/// <summary> 
		/// Initializes a new instance of the <see cref="NotConnectedException"/> class.
		/// </summary>
		public NotConnectedException(string message) : base(message)
		{}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NotConnectedException"/> class.
		/// </summary>
		public NotConnectedException(string message, Exception innerException) : base(message, innerException)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="NotConnectedException"/> class.
		/// </summary>
		protected NotConnectedException(SerializationInfo info, StreamingContext context) : base (info, context)
		{}
	}
}
