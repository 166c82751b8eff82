using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Summary description for AuthenticationException.
	/// </summary>
	[Serializable]
	public class AuthenticationException : ApplicationException, ISerializable
	{
		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		public AuthenticationException() 
		{
			// No-Op
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="message">Description.</param>
		public AuthenticationException( string message ) : base( message )
		{
			// No-Op
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="info">Description.</param>
		/// <param name="context">Description.</param>
		protected AuthenticationException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			// No-Op
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="description">Description.</param>
		/// <param name="innerExeception">The inner error that initially caused this.</param>
		public AuthenticationException( string description, Exception innerExeception ) 
			: base( description, innerExeception )
		{
			// No-Op
		}
	}
}
