/*
 * Holds a policy's name, display name, description, default flag and type as given by a
 * PolicyFactory, and ties the policy's role list to the server through that factory. The Roles
 * getter loads the list lazily through RefreshRoles, which asks the factory for the roles by
 * policy name and subscribes to the list's add and remove events. Each event then asks the factory
 * to add or remove that role on this policy, keyed by the policy name and role name.
 */
using Raldatro.DrareTro.Administration.Roles;

namespace Raldatro.DrareTro.Administration.Policies
{
	public class Policy
	{
		private string _name;
		private string _friendlyName;
		private string _description;
		private bool _applyByDefault;
		private PolicyTypes _policyType;
		private PolicyFactory _policyFactory;
		private Roles.Roles _roles;
		
		
		internal Policy(PolicyFactory pf,
			string policyName, 
			string policyFriendlyName, 
			string policyDescription, 
			bool policyAppliedByDefault,
			PolicyTypes policyType)
		{
			_policyFactory = pf;
			_name = policyName;
			_friendlyName = policyFriendlyName;
			_description = policyDescription;
			_applyByDefault = policyAppliedByDefault;
			_policyType = policyType;
		}
		
		
		public PolicyFactory PolicyFactory
		{
			get{return _policyFactory;}
		}
		
		/// <summary>
		/// The policy's roles, read from the server on first use; adding or removing a role changes
		/// the policy on the server.
		/// </summary>
		public Roles.Roles Roles
		{
			get
			{
				// A null list means none has been loaded yet, so the first read goes to the server
				// and later reads reuse it.
				if (_roles == null)
					RefreshRoles();
				return _roles;
			}
		}

		public string Name
		{
			get{ return _name; }
		}

		public string Description
		{
			get{ return _description; }
		}

		public string DisplayName
		{
			get{ return _friendlyName; }
		}

		public bool ApplyByDefault
		{
			get{ return _applyByDefault; }
		}

		public PolicyTypes PolicyType
		{
			get{ return _policyType; }
		}

		public void RefreshRoles()
		{
			_roles = _policyFactory.GetRoles(_name);
			// Subscribing only after GetRoles returns means any events raised while the factory
			// built the list are not sent back to the server.
			_roles.RoleAdded += _roles_RoleAdded;
			_roles.RoleRemoved += _roles_RoleRemoved;
		}
		
		private void _roles_RoleAdded(Role r)
		{
			_policyFactory.AddRoleToPolicy(_name, r.Name);
		}
		
		private void _roles_RoleRemoved(Role r)
		{
			_policyFactory.RemoveRoleFromPolicy(_name, r.Name);
		}
	}
}
