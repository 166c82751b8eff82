using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Thrown when a stream to a host could not be opened in time.
	/// </summary>
	[Serializable]
	public class OpenStreamTimeoutException : ApplicationException, ISerializable
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public OpenStreamTimeoutException()
		{
		}

		/// <summary>
		/// Creates the exception for the given host.
		/// </summary>
		/// <param name="hostName">The host the stream could not be opened to.</param>
		public OpenStreamTimeoutException(string hostName) : base("Unable to open stream to: " + hostName)
		{
		}

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected OpenStreamTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Creates the exception with a description and an inner exception.
		/// </summary>
		/// <param name="description">The description of the error.</param>
		/// <param name="innerExeception">The exception that caused this one.</param>
		public OpenStreamTimeoutException(string description, Exception innerExeception) : base(description, innerExeception)
		{
		}
	}
}
