/*
 * Works with the admin service's roles node: it asks which role commands the account may run, runs
 * the create and delete commands, and fetches the security and distribution role lists.
 * Permissions are queried on first use of any Can* property and then kept for the rest of the
 * factory's life. Each role list is fetched on its first Get call and held until a create or
 * delete drops both lists. Both kinds of role go to one node address, built on first use from the
 * admin service's server.
 */
namespace Raldatro.DrareTro.Administration.Roles
{
	#region Using directives
	using System.Data;
	using System.Xml;

	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Core;
	using Raldatro.DrareTro.Core.Extensions;
	#endregion

	/// <summary>
	/// Creates, deletes and enumerates security and distribution roles.
	/// </summary>
	public class RoleFactory : ConnectedAdminBase
	{
		/// <summary>
		/// Command names for the roles node: the two enumerate commands go through DoOperationImpl,
		/// and create and delete go through ExecuteCommandImpl.
		/// </summary>
		public const string Command_EnumerateAllDistributionRoles	=	"administration.roles.distribution.enumerate.";
		public const string Command_EnumerateAllSecurityRoles		=	"administration.roles.security.enumerate";
		public const string Command_CreateRole = "administration.roles.create";
		public const string Command_DeleteRole = "administration.roles.delete";
		/// <summary>
		/// This is the same string as the security-role command, so enumerating all roles lists the
		/// security roles only.
		/// </summary>
		public const string Command_EnumerateAllRoles = Command_EnumerateAllSecurityRoles;
		/// <summary>
		/// A null list means it has not been fetched yet or was dropped by a create or delete, and
		/// the matching Get call then fetches it again.
		/// </summary>
		private Roles	_securityRoles;
		private Roles	_distributionRoles;
		private JabberID _fullRolesNodeAdminAddress;
		private JabberID _fullDistRolesNodeAdminAddress;

		/// <summary>
		/// Set by CheckPermissions; nothing in this class clears it, so the server is asked about
		/// permissions once per factory.
		/// </summary>
		private bool	_cacheValid;

		private bool	_canCreateRole;
		private bool	_canDeleteRole;
		private bool	_canEnumerateRoles;
		private	bool	_hasCheckedPermissions;


		#region Constructor & permission determination
		public RoleFactory(Raldatro.DrareTro.Core.Session connection):base(connection)
		{	
		}

		/// <summary>
		/// On first use, each Can* getter runs the check for all three flags and then returns the
		/// stored one.
		/// </summary>
		public bool CanCreateRole
		{
			get
			{
				if (!_cacheValid)
					CheckPermissions();
				return _canCreateRole;
			}
		}

		public bool CanDeleteRole
		{
			get
			{
				if (!_cacheValid)
					CheckPermissions();
				return _canDeleteRole;
			}
		}

		public bool CanEnumerateRoles
		{
			get
			{
				if (!_cacheValid)
					CheckPermissions();
				return _canEnumerateRoles;
			}
		}

		private void CheckPermissions()
		{
			// The roles node lists, as its features, the role commands the account may run.
			JabberID fullRoleServiceAddress = FullRolesNodeAddress;

			// Each flag comes from one feature check against the same roles node address, one
			// check per role command.
			this._canCreateRole			= CheckPermissionImpl(AdministrativeDrareTroNamespaces.CreateRoles,		fullRoleServiceAddress);
			this._canDeleteRole			= CheckPermissionImpl(AdministrativeDrareTroNamespaces.DeleteRoles,		fullRoleServiceAddress);
			this._canEnumerateRoles		= CheckPermissionImpl(AdministrativeDrareTroNamespaces.EnumerateRoles, fullRoleServiceAddress);
			this._hasCheckedPermissions	= true;
			this._cacheValid			= true;
		}
		#endregion

		#region Delete/Create roles API
		public void DeleteRole(string roleName)
		{
			// The built-in admin role is refused by name, with RoleOperationException, before any
			// server call.
			JabberID fullRoleServiceAddress = FullRolesNodeAddress;

			//raise error message if deleting builtin role.
			if (roleName == Role.BuiltInAdminRole.Name)
				throw new RoleOperationException(false, RoleOperationException.UniqueErrorCode.RoleOperationException_RoleNotDeleted, null);

			ExecuteCommandImpl(Command_DeleteRole, fullRoleServiceAddress, "name", roleName);
			// Both cached lists are dropped, so the next GetSecurityRoles or GetDistributionRoles
			// reads the roles from the server again.
			_securityRoles = _distributionRoles = null;
		}

		/// <summary>
		/// The server answers a created role with the command's completion only, so the role is
		/// built from its name.
		/// </summary>
		public Role CreateRole(string roleName, string roleDescription)
		{
			JabberID fullRoleServiceAddress = FullRolesNodeAddress;

			// Name and description go to the server as field and value pairs.
			ExecuteCommandImpl(Command_CreateRole, fullRoleServiceAddress, "name", roleName, "description", roleDescription);
			_securityRoles = _distributionRoles = null;
			// The returned Role holds only the name; the description is sent to the server but not
			// kept on this object.
			return new Role(null, roleName, null);
		}
		#endregion 

		#region Singletons
		private JabberID FullDistributionRolesNodeAddress
		{
			get
			{
				// Both kinds of roles are served by the roles node of the admin service.
				if (_fullDistRolesNodeAdminAddress == null)
					_fullDistRolesNodeAdminAddress = FullRolesNodeAddress;
				return _fullDistRolesNodeAdminAddress;
			}
		}

		private JabberID FullRolesNodeAddress
		{
			get
			{
				// Built once: the user part "roles" at the admin service's server, with an empty
				// resource.
				if (_fullRolesNodeAdminAddress == null)
					_fullRolesNodeAdminAddress = new JabberID("roles", AdminServiceJID.Server, string.Empty);
				return _fullRolesNodeAdminAddress;
			}
		}
		#endregion

		#region Security and Distribution Roles API
		public Roles GetDistributionRoles()
		{
			if (_distributionRoles == null)
			{
                // The permission check comes before the request, so an administrator without
                // enumerate rights gets DraretroSecurityException instead of a server call.
                if (!CanEnumerateRoles)
                    throw new DraretroSecurityException();

                // The server is only called after the permission check, and the resulting dataset
                // is wrapped as Roles under the table name "distribution-roles".
                DataSet ds = DoOperationImpl(Command_EnumerateAllDistributionRoles, null, FullDistributionRolesNodeAddress);
				_distributionRoles = new Roles(this, ds, "distribution-roles", Command_EnumerateAllDistributionRoles, CommonDataColumns.MetaFieldRoleName, FullDistributionRolesNodeAddress);
			}
			return _distributionRoles;
		}

		public Roles GetSecurityRoles()
		{
			if (_securityRoles == null)
			{
                if (!CanEnumerateRoles)
                    throw new DraretroSecurityException();

				// Same path as for distribution roles, with the security command and the table
				// name "security-roles".
				DataSet ds = DoOperationImpl(Command_EnumerateAllSecurityRoles, null, FullRolesNodeAddress);
				_securityRoles = new Roles(this, ds, "security-roles", Command_EnumerateAllSecurityRoles, CommonDataColumns.MetaFieldRoleName, FullRolesNodeAddress);
			}
			return _securityRoles;
		}
		#endregion
	}
}
