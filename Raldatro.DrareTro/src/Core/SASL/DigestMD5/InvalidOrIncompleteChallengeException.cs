using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Core.SASL.DigestMD5
{
	#region SASLDigestException

	/// <summary>
	/// This exception is thrown by the SASLDigest classes when the challenge presented during a SASL Digest authentication
	/// negotiation with the server lacks a required value, or it cannot be parsed.
	/// </summary>
	[Serializable]
	public class InvalidOrIncompleteChallengeException : ApplicationException
	{
		public InvalidOrIncompleteChallengeException()
			: base()
		{ }

		public InvalidOrIncompleteChallengeException(string message)
			: base(message)
		{ }

		/// <summary>
		/// Needed so this serializable exception can be rebuilt when deserialized; as an
		/// ApplicationException, it is also caught by handlers for that type.
		/// </summary>
		protected InvalidOrIncompleteChallengeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }

		public InvalidOrIncompleteChallengeException(string description, Exception innerExeception)
			: base(description, innerExeception)
		{ }

	} // End Class InvalidOrIncompleteChallengeException
	#endregion
}
