using System;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Register
{

	/// <summary>
	/// A RegisterChangePasswordRequest is a request to change a password of a username on a Jabber root level machine. Typically, any unqiue Jabber ID
	/// string can be used as the <i>to</i> field to represent the location of the request 
	/// ( not considering the root Jabber machine ), but this feature does not manage these types of request, and it should only be sent to a root Jabber 
	/// machine that has registration capabilities.
	/// </summary>
	public class RegisterChangePasswordRequest : RegisterRequest
	{

		/// <summary>
		/// Create a new instance of the RegisterChangePasswordRequest class. Populate the values in the object 
		/// manually.
		/// </summary>
		public RegisterChangePasswordRequest() : base()
		{
		}

		/// <summary>
		/// Create a new instance of the RegisterChangePasswordRequest class.
		/// </summary>
		/// <param name="to">The id of the root Jabber machine to where to send this request.</param>
		/// <param name="username">The username of the user to change the password of.</param>
		/// <param name="password">The new password of the user.</param>
		public RegisterChangePasswordRequest( JabberID to, string username, string password ) : base( to, username, password, System.String.Empty )
		{
		}
	}
}
