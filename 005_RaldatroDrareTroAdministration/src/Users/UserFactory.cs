using System;
using System.Collections.Generic;
using System.Data;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

namespace Raldatro.DrareTro.Administration.Users
{
	/// <summary>
	/// Provides the user administration commands.
	/// </summary>
	public class UserFactory : SecureConnectedAdminBase
	{
		/// <summary>
		/// Command to add a role to the set of roles that a user belongs to
		/// </summary>
		public const string AddRoleToUserCommand = "administration.users.roles.add";

		/// <summary>
		/// Command to get the set of roles that a user belongs to
		/// </summary>
		public const string GetRolesForUser = "administration.users.roles.get";

		/// <summary>
		/// Command to remove a role from the set of roles that a user belongs to
		/// </summary>
		public const string RemoveRoleFromUserCommand = "administration.users.roles.remove";

		/// <summary>
		/// Command to change the user's logging settings
		/// </summary>
		public const string ChangeUserLogSettings = "administration.users.logging.change";

		/// <summary>
		/// Command to delete a user
		/// </summary>
		public const string DeleteUserCommand = "administration.users.delete";

		/// <summary>
		/// Command to create a user
		/// </summary>
		public const string CreateUserCommand = "administration.users.create";

		/// <summary>
		/// Command to get the set of user information
		/// </summary>
		public const string GetUserCommand = "administration.users.get";

		/// <summary>
		/// Stores pending asynchronous create requests against their IAsyncResults.
		/// </summary>
		Dictionary<IAsyncResult, JabberID> _pendingAsyncCreateRequests;

		/// <summary>
		/// Whether the <see cref="Chat"/> can create new users.
		/// </summary>
		bool _canCreateUsers;

		/// <summary>
		/// Whether the <see cref="Chat"/> can delete users.
		/// </summary>
		bool _canDeleteUsers;

		/// <summary>
		/// Whether the <see cref="Chat"/> can change a user's password.
		/// </summary>
		bool _canChangePassword;

		/// <summary>
		/// Whether the <see cref="Chat"/> can enumerate a users roles.
		/// </summary>
		bool _canEnumerateRoles;

		/// <summary>
		/// Whether the <see cref="Chat"/> can add a role to a user.
		/// </summary>
		bool _canAddRolesToUser;

		/// <summary>
		/// Whether the <see cref="Chat"/> can remove a role from a user.
		/// </summary>
		bool _canDeleteRolesFromUser;

		/// <summary>
		/// Whether the <see cref="Chat"/> can edit a users logging settings.
		/// </summary>
		bool _canEditLogging;

		/// <summary>
		/// Whether the <see cref="Chat"/> can enumerate users.
		/// </summary>
		bool _canEnumerateUsers;

		/// <summary>
		/// Whether the class has checked the <see cref="Chat"/> permissions.
		/// </summary>
		bool _hasCheckedPermissions;

		/// <summary>
		/// A cache of the user directory node address .
		/// </summary>
		JabberID _userDirectoryAddress;

		/// <summary>
		/// The cached JabberID of the administrative address for the users node.
		/// </summary>
		JabberID _fullUsersNodeAdminAddress;

		/// <summary>
		/// The cached JabberID of the administrative address for the roles node.
		/// </summary>
		JabberID _fullRolesNodeAdminAddress;

		/// <summary>
		/// Total record count (in the dataset).
		/// </summary>
		int _totalDatasetUserCount;

		/// <summary>
		/// Create a UserFactory and set it to use the specified connection.
		/// </summary>
		/// <param name="connection">The <see cref="Session"/> to use.</param>
		public UserFactory(Session connection)
			: base(null, null, null, null, null)
		{
 
		}

		/// <summary>
		/// Whether we can enumerate users.
		/// </summary>
		public bool CanEnumerateUsers 
		{ 
			get 
			{ 
				return false; 
			} 
		}

		/// <summary>
		/// Whether we can edit packet logging settings.
		/// </summary>
		public bool CanEditLogging 
		{ 
			get 
			{ 
				return false;
			} 
		}

		/// <summary>
		/// Whether we can enumerate user roles.
		/// </summary>
		public bool CanEnumerateUserRoles { get { return false; } }

		/// <summary>
		/// Whether we can add roles to a user.
		/// </summary>
		public bool CanAddRolesToUser { get { return false; } }

		/// <summary>
		/// Whether we can delete roles from a user.
		/// </summary>
		public bool CanDeleteRolesFromUser { get { return false; } }

		/// <summary>
		/// Whether we can create users.
		/// </summary>
		public bool CanCreateUser { get { return false; } }

		/// <summary>
		/// Whether we can delete users.
		/// </summary>
		public bool CanDeleteUser { get { return false; } }

		/// <summary>
		/// Whether we can change a user's password.
		/// </summary>
		public bool CanChangePassword { get { return false; } }

		#region Directory Addresses

		/// <summary>
		/// The address of the user directory.
		/// </summary>
		private JabberID UserDirectory
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Total number of records that were in the resultset from the query.
		/// </summary>
		public int TotalDatasetUserCount
		{
			get { return 0; }
			set { }
		}

		#endregion

		/// <summary>
		/// Check the permissions of the current connection.
		/// </summary>
		public override void CheckPermissions()
		{
			
		}

		#region Create User

		/// <summary>
		/// Synchronous form of user creation. BeginCreateUser and EndCreateUser offer the same
		/// operation in the .NET Begin/End pattern.
		/// </summary>
		public User CreateUser(string userName, string password)
		{
			return null;
		}

		/// <summary>
		/// Begin/End pair: pass the IAsyncResult returned here to EndCreateUser once. The same
		/// IAsyncResult type is the key of _pendingAsyncCreateRequests.
		/// </summary>
		public IAsyncResult BeginCreateUser(string userName, string password, AsyncCallback callback, object state)
		{
			return null;
		}

		public User EndCreateUser(IAsyncResult ar)
		{
			return null;
		}

		#endregion

		#region Delete User

		public void DeleteUser(JabberID jid)
		{
			
		}

		public void DeleteUser(User u)
		{
			
		}

		#endregion

		#region Get User(s)

		public DataForm GetUserSearchForm()
		{
			return null;
		}

		public User GetUser(JabberID bareJID)
		{
			return null;
		}
		
		public Users GetUsers(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataSubmit dataSubmit, int maxRecords, int pageSize, int pageNumber)
		{
			return null;
		}

		private User CreateUserFromDatarow(DataRow dr)
		{
			return null;
		}

		public const string Command_EnumerateAllAlerters = GetUserCommand;

		/// <summary>
		/// One page of the users the account may alert, as the dataset of the user command.
		/// </summary>
		public System.Data.DataSet EnumeratePage(int page, int pageSize)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			System.Xml.XmlElement parms = doc.CreateElement("parameters");
			parms.AppendChild(doc.CreateElement("page")).InnerText = page.ToString();
			parms.AppendChild(doc.CreateElement("pagesize")).InnerText = pageSize.ToString();
			return DoOperationImpl(Command_EnumerateAllAlerters, parms, AdminGatewayAddress);
		}

		public Users GetUsers(int maxRecords, int pageSize, int pageNumber)
		{
			return null;
		}
		#endregion


	}
}
