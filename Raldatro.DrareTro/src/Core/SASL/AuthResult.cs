using System;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	/// Contains the various results of authentication operations.  Every authentication request runs asynchronously,
	/// and the result of the specific request is passed into the callback method of the request.
	/// </summary>
	public sealed class AuthResult
	{
		/// <summary>
		/// The final JID after authentication is complete.  This is the way to determine the JabberID for the account
		/// that authenticated.  Do not base the JID on the user input, but instead, use the JabberID returned
		/// by the authentication result.
		/// </summary>
		public JabberID JID;

		/// <summary>
		/// Defines the last mechanism used during the authentication process.
		/// </summary>
		public AuthMechanism LastMechanism;

		/// <summary>
		/// The asynchronous exceptions that occurred during the authentication process.  If this is null, then no
		/// asynchronous errors are present and the <see cref="CompletionType"/> should be evaluated for a
		/// <see cref="AuthCompletionTypeEnum.Success"/> or <see cref="AuthCompletionTypeEnum.Failure"/> value.
		/// </summary>
		public Exception AsynchronousException;

		/// <summary>
		/// The SASL failure reason for a SASL authentication failure.
		/// </summary>
		public SASLExceptionTypeEnum SASLFailureReason;

		/// <summary>
		/// The overall completion type.
		/// </summary>
		public AuthCompletionTypeEnum CompletionType;

		/// <summary>
		/// Instantiates a new authentication result that indicates success.
		/// </summary>
		/// <param name="t">The <see cref="AuthCompletionTypeEnum"/> indicator.</param>
		/// <param name="loggedInJID">The JID the user ultimately logged in with.</param>
		/// <param name="mech">The mechanism indicator to almost always be <see cref="AuthMechanism.SASL"/>.</param>
		internal AuthResult(AuthCompletionTypeEnum t, JabberID loggedInJID, AuthMechanism mech)
		{
			// Success form: AsynchronousException stays null and SASLFailureReason keeps the
			// default value of its enum.
			CompletionType = t;
			JID = loggedInJID;
			LastMechanism = mech;
		}

		/// <summary>
		/// Instantiates a new authentication result that indicates a SASL failure.
		/// </summary>
		/// <param name="t">The <see cref="AuthCompletionTypeEnum"/> indicator.</param>
		/// <param name="f">The SASLFailure indicator.</param>
		/// <param name="mech">The mechanism indicator to almost always be <see cref="AuthMechanism.SASL"/>.</param>
		internal AuthResult(AuthCompletionTypeEnum t, SASLExceptionTypeEnum f, AuthMechanism mech)
		{
			// JID stays null here, so callers must not take the account JID from a SASL failure
			// result.
			CompletionType = t;
			SASLFailureReason = f;
			LastMechanism = mech;
		}

		/// <summary>
		/// Instantiates a new authentication result that indicates a general failure.
		/// </summary>
		/// <param name="t">The <see cref="AuthCompletionTypeEnum"/> indicator.</param>
		/// <param name="e">The Exception thrown.</param>
		/// <param name="mech">The mechanism indicator to almost always be <see cref="AuthMechanism.SASL"/>.</param>
		internal AuthResult(AuthCompletionTypeEnum t, Exception e, AuthMechanism mech)
		{
			// The exception is kept as given; a non-null value means the asynchronous error, not
			// only CompletionType, describes the outcome.
			CompletionType = t;
			AsynchronousException = e;
			LastMechanism = mech;
		}
	}
}
