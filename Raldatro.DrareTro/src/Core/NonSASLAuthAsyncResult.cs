using System;
using Raldatro.DrareTro.Base;
using Raldatro.Threading;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Provides an IAsyncResult implementation for the 
	/// AuthenticateNonSASL method.
	/// </summary>
	internal class NonSASLAuthAsyncResult : AsyncResultBase<NonSASLAuthAsyncState>
	{
		/// <summary>
		/// Creates a new instance of the NonSASLAuthAsyncResult class.
		/// </summary>
		/// <param name="connectedSession">The connection to authenticate the
		/// user on.</param>
		/// <param name="userJID">The JID to authenticate.</param>
		/// <param name="password">The password to authenticate for the given
		/// JID.</param>
		/// <param name="callback">The callback to be executed.</param>
		/// <param name="userState">User defined state.</param>
		public NonSASLAuthAsyncResult(
			Session		connectedSession, 
            JabberID	userJID,
			string		password,
			AsyncCallback	callback, 
			object			userState):
			base(callback, userState)
		{
			// Credentials and session are held in the async state for the authentication steps
			// that complete later.
			MyAsyncState.Connection	= connectedSession;
			MyAsyncState.UserJID	= userJID;
			MyAsyncState.Password	= password;
		}
	}
}
