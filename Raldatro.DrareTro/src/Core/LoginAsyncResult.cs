/*
 * Holds the inputs of an asynchronous login in a LoginAsyncState and exposes that state to
 * stream-opening code through IOpenStreamAsyncResult, whose completion calls forward to the base
 * result's SetComplete.
 */
using System;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.Threading;

namespace Raldatro.DrareTro.Core {
    internal class LoginAsyncResult : AsyncResultBase<LoginAsyncState>, IOpenStreamAsyncResult {
        /// <summary>
        /// Used when the authentication mechanisms are already known; no user name or password is
        /// stored here.
        /// </summary>
        internal LoginAsyncResult(AuthMechanisms mechanisms, string resource, bool enableNonSASLAuth, ConnectionOptions options, Session connection, AsyncCallback callback, object userState) : base(callback, userState) {
            MyAsyncState.Mechanisms = mechanisms;
            MyAsyncState.Resource = resource;
            MyAsyncState.Options = options;
            MyAsyncState.Connection = connection;
        }

        /// <summary>
        /// Used for credential-based login; unlike the other constructor, it also records
        /// enableNonSASLAuth.
        /// </summary>
        internal LoginAsyncResult(string username, string password, string resource, bool enableNonSASLAuth, ConnectionOptions options, Session connection, AsyncCallback callback, object userState) : base(callback, userState) {
            MyAsyncState.UserName = username;
            MyAsyncState.Password = password;
            MyAsyncState.Resource = resource;
            MyAsyncState.EnableNonSASLAuth = enableNonSASLAuth;
            MyAsyncState.Options = options;
            MyAsyncState.Connection = connection;
        }

        #region IOpenStreamAsyncResult Members

        void IOpenStreamAsyncResult.SetComplete() {
            SetComplete();
        }

        void IOpenStreamAsyncResult.SetComplete(Exception ex) {
            SetComplete(ex);
        }

        /// <summary>
        /// Returns the same state object, so stream-opening code sees the login fields set by the
        /// constructors.
        /// </summary>
        OpenStreamAsyncState IOpenStreamAsyncResult.OpenStreamState {
            get { return MyAsyncState; }
        }

        #endregion
    }
}
