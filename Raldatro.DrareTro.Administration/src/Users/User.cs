using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Administration.Roles;




namespace Raldatro.DrareTro.Administration.Users
{
	/// <summary>
	/// This class represents a user within the administration system for DrareTro
	/// </summary>
	public class User
	{
		/// <summary>
		/// Each constructor fills only the fields it is given; the others keep their defaults
		/// (logging off, no real name).
		/// </summary>
		internal User(UserFactory uf, JabberID jid)
		{
			_userFactory = uf;
			
			_jid = jid;
		}

		internal User(UserFactory uf, JabberID jid, bool logging)
		{
			_userFactory = uf;
			
			_jid = jid;
			_loggingEnabled = logging;
		}

		internal User(UserFactory uf, JabberID jid, bool logging, string realName)
		{
			_userFactory = uf;
			
			_jid = jid;
			_loggingEnabled = logging;
			_realName = realName;
		}

		public bool Logging
		{
			get
			{
				return _loggingEnabled;
			}

			set
			{
				_loggingEnabled = value;
			}
		}

		public string FriendlyName
		{
			get
			{
				return _realName;
			}
		}

		public JabberID JabberID
		{
			get
			{
				return _jid;
			}
		}

		/// <summary>
		/// The user's roles, read from the server on first use; adding or removing a role changes
		/// the user's roles on the server.
		/// </summary>
		public Roles.Roles Roles
		{
			get
			{
				if (_roles == null)
					GetRolesForUser();
				return _roles;
			}
		}

		private void GetRolesForUser()
		{
			_roles = new Roles.Roles(this, _userFactory);
			_roles.RoleAdded += _roles_RoleAdded;
			_roles.RoleRemoved += _roles_RoleRemoved;
		}

		private void _roles_RoleAdded(Role r)
		{
			_userFactory.AddRoleToUser(_jid, r.Name);
		}
		
		private void _roles_RoleRemoved(Role r)
		{
			_userFactory.RemoveRoleFromUser(_jid, r.Name);
		}

		/// <summary>
		/// Shows the Jabber ID, so two users with the same ID look the same in lists.
		/// </summary>
		public override string ToString()
		{
			return _jid.ToString();
		}

		private JabberID _jid;
		private bool _loggingEnabled;
		private string _realName;
		private UserFactory _userFactory;
		private Roles.Roles _roles;
	}
}
