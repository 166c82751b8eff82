using System;

namespace Raldatro.DrareTro.Core.SASL.DigestMD5
{
	/// <summary>
	/// Summary description for InvalidOrIncompleteResponseException.
	/// </summary>
	[Serializable]
	public class InvalidOrIncompleteResponseException : ApplicationException, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the InvalidOrIncompleteResponseException class.
		/// </summary>
		public InvalidOrIncompleteResponseException() 
		{
		}
		/// <summary>
		/// Initializes a new instance of the InvalidOrIncompleteResponseException class.  This sets the <b>description</b> parameter.
		/// </summary>
		/// <param name="message">A description for the exception and how it happened</param>
		public InvalidOrIncompleteResponseException(string message) 
			: base(message)
		{}

		/// <summary>
		/// Initializes a new instance of the InvalidOrIncompleteResponseException
		/// </summary>
		/// <param name="info">Serialization Info</param>
		/// <param name="context">Serialization Context</param>
		protected InvalidOrIncompleteResponseException(	System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context): base(info, context) {}

		/// <summary>
		/// Initializes a new instance of the InvalidOrIncompleteResponseException class with a description and an inner exception
		/// </summary>
		/// <param name="description">A description of what happened</param>
		/// <param name="innerExeception">Inner Exception</param>
		public InvalidOrIncompleteResponseException(string description, Exception innerExeception) 
		:base(description, innerExeception)
		{}

	}
}
