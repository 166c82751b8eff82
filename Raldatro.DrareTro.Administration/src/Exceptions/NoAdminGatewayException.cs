using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Administration.Exceptions
{
	/// <summary>
	/// Thrown when a method requiring an administration gateway is attempted but
	/// no gateway is currently known.  This usually means that the signal protocol
	/// has not been negotiated.
	/// </summary>
	[Serializable]	
	public class NoAdminGatewayException : System.ApplicationException
	{
		/// <summary> 
		/// Initializes a new instance of the <see cref="NoAdminGatewayException"/> class.
		/// </summary>
		public NoAdminGatewayException() : base()
		{}
		
		/// <summary> 
		/// Initializes a new instance of the <see cref="NoAdminGatewayException"/> class.
		/// </summary>
		public NoAdminGatewayException(string message) : base(message)
		{}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NoAdminGatewayException"/> class.
		/// </summary>
		public NoAdminGatewayException(string message, Exception innerException) : base(message, innerException)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="NoAdminGatewayException"/> class.
		/// </summary>
		protected NoAdminGatewayException(SerializationInfo info, StreamingContext context) : base (info, context)
		{}
	}
}
