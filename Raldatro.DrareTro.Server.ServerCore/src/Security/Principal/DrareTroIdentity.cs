/*
 * Implements IIdentity for an XMPP user. The JID is reduced to its bare form and cloned at
 * construction. The identity is unauthenticated until SetAuthenticated is called. Name is the user
 * part of the JID, or the server part when the JID has no node.
 */
using System.Security.Principal;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore.Security.Principal
{
	public class DrareTroIdentity : IIdentity
	{
		#region member variables

		private JabberID _user;
		private bool _isAuthenticated;

		#endregion

		#region construction

		public DrareTroIdentity(JabberID JID)
		{
			_user = JID.BareJID.CloneAsJID();
		}

		#endregion

		#region methods

		/// <summary>
		/// One-way: nothing in this class resets the flag to false.
		/// </summary>
		public void SetAuthenticated()
		{
			_isAuthenticated = true;
		}

		#endregion

		#region IIdentity Members

		public string AuthenticationType
		{
			// A fixed label; it is the same for every identity.
			get { return "Fabrikam XMPP"; }
		}

		public bool IsAuthenticated
		{
			get { return _isAuthenticated; }
		}

		public string Name
		{
			get
			{
				if (_user.HasNode)
					return _user.UserName;
				else
					return _user.Server;
			}
		}


		#endregion
	}
}
