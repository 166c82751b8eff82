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
		/// This command name ends with a dot and the security one does not; both strings are used
		/// as command names and passed on to the Roles collections.
		/// </summary>
		public const string Command_EnumerateAllDistributionRoles	=	"administration.roles.distribution.enumerate.";
		public const string Command_EnumerateAllSecurityRoles		=	"administration.roles.security.enumerate";
		public const string Command_CreateRole = "administration.roles.create";
		public const string Command_DeleteRole = "administration.roles.delete";
		public const string Command_EnumerateAllRoles = Command_EnumerateAllSecurityRoles;
		private Roles	_securityRoles;
		private Roles	_distributionRoles;
		private JabberID _fullRolesNodeAdminAddress;
		private JabberID _fullDistRolesNodeAdminAddress;

		/// <summary>
		/// The three permission flags are fetched together on first use of any Can property and
		/// then kept for the life of this factory.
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
			// All three permissions are checked against the admin service address, not the role
			// node addresses used for enumeration.
			JabberID fullRoleServiceAddress = AdminServiceJID;

			this._canCreateRole			= CheckPermissionImpl(Command_CreateRole,		fullRoleServiceAddress);
			this._canDeleteRole			= CheckPermissionImpl(Command_DeleteRole,		fullRoleServiceAddress);
			this._canEnumerateRoles		= CheckPermissionImpl(Command_EnumerateAllRoles, fullRoleServiceAddress);
			this._hasCheckedPermissions	= true;
			this._cacheValid			= true;
		}
		#endregion

		#region Delete/Create roles API
		public void DeleteRole(string roleName)
		{
			JabberID fullRoleServiceAddress = AdminServiceJID;
			XmlElement parms=GetDefaultDeleteParameters(roleName);

			//raise error message if deleting builtin role.
			if (roleName == Role.BuiltInAdminRole.Name)
				throw new RoleOperationException(false, RoleOperationException.UniqueErrorCode.RoleOperationException_RoleNotDeleted, null);

			DoOperationImpl(Command_DeleteRole, parms, fullRoleServiceAddress);
		}

		public Role CreateRole(string roleName, string roleDescription)
		{
			DataSet ds=null;
			JabberID fullRoleServiceAddress = AdminServiceJID;
			DataTable dtData;
			XmlElement parms = GetDefaultCreateParameters(roleName, roleDescription);

			// Only the first returned row is used to build the role; an empty result table ends in
			// AdminServiceBadResultException.
			ds = DoOperationImpl(Command_CreateRole, parms, fullRoleServiceAddress);
			
			dtData = ds.Tables[DraretroAdministrationConstants.DataTableName];
			foreach(DataRow dr in dtData.Rows)
			{
				// This value is read but not used.
				string strRoleType				 = (string)	dr[CommonDataColumns.MetaFieldRoleType];
				return new Role(dr);
			}
			
			throw new AdminServiceBadResultException(Command_CreateRole); 
		}
		#endregion 

		private static XmlElement GetDefaultDeleteParameters(string roleName)
		{
			return GetDefaultCreateParameters(roleName, null);
		}

		/// <summary>
		/// The payload of a role command: a name element and, when given, a description element.
		/// </summary>
		private static XmlElement GetDefaultCreateParameters(string roleName, string roleDescription)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement parms = doc.CreateElement("parameters");
			parms.AppendChild(doc.CreateElement("name")).InnerText = roleName;
			if (roleDescription != null)
				parms.AppendChild(doc.CreateElement("description")).InnerText = roleDescription;
			return parms;
		}

		#region Singletons
		private JabberID FullDistributionRolesNodeAddress
		{
			get
			{
				// The node address is built once from the admin service's friendly domain name and
				// then cached.
				if (_fullDistRolesNodeAdminAddress == null)
				{
					string strDistRolesNodeAddress = DraretroAdministrationConstants.fmtNodeSyntaxDistributionDistributionRoles.Replace(DraretroAdministrationConstants.phFriendlyDomainName, AdminServiceJID.Server);
					_fullDistRolesNodeAdminAddress = new JabberID(AdminJID.Server, strDistRolesNodeAddress);
				}
				return _fullDistRolesNodeAdminAddress;
			}
		}

		private JabberID FullRolesNodeAddress
		{
			get
			{
				if (_fullRolesNodeAdminAddress == null)
				{
					string strRolesNodeAddress = DraretroAdministrationConstants.fmtNodeSyntaxAdministrationRoles.Replace(DraretroAdministrationConstants.phFriendlyDomainName, AdminServiceJID.Server);
					_fullRolesNodeAdminAddress = new JabberID(AdminJID.Server, strRolesNodeAddress);
				}
				return _fullRolesNodeAdminAddress;
			}
		}
		#endregion

		#region Security and Distribution Roles API
		public Roles GetDistributionRoles()
		{
			// The role list is fetched once and cached; later calls return the same collection
			// without a permission check.
			if (_distributionRoles == null)
			{
                // The permission check comes before the request, so an administrator without
                // enumerate rights gets DraretroSecurityException instead of a server call.
                if (!CanEnumerateRoles)
                    throw new DraretroSecurityException();

                DataSet ds = DoOperationImpl(Command_EnumerateAllDistributionRoles, null, FullDistributionRolesNodeAddress);
				_distributionRoles = new Roles(this, ds, DraretroAdministrationConstants.DataTableName, Command_EnumerateAllDistributionRoles, CommonDataColumns.MetaFieldRoleName, FullDistributionRolesNodeAddress);
			}
			return _distributionRoles;
		}

		public Roles GetSecurityRoles()
		{
			if (_securityRoles == null)
			{
                if (!CanEnumerateRoles)
                    throw new DraretroSecurityException();

				DataSet ds = DoOperationImpl(Command_EnumerateAllSecurityRoles, null, FullRolesNodeAddress);
				_securityRoles = new Roles(this, ds, DraretroAdministrationConstants.DataTableName, Command_EnumerateAllSecurityRoles, CommonDataColumns.MetaFieldRoleName, FullRolesNodeAddress);
			}
			return _securityRoles;
		}
		#endregion
	}
}
