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
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Search;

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
			Cnn = connection;
			_pendingAsyncCreateRequests = new Dictionary<IAsyncResult, JabberID>();
		}

		/// <summary>
		/// Reads a permission flag, checking the permissions first if that has not been done.
		/// </summary>
		private bool Permission(ref bool flag)
		{
			if (!_hasCheckedPermissions)
				CheckPermissions();
			return flag;
		}

		/// <summary>
		/// Whether we can enumerate users.
		/// </summary>
		public bool CanEnumerateUsers 
		{ 
			get 
			{ 
				return Permission(ref _canEnumerateUsers); 
			} 
		}

		/// <summary>
		/// Whether we can edit packet logging settings.
		/// </summary>
		public bool CanEditLogging 
		{ 
			get 
			{ 
				return Permission(ref _canEditLogging);
			} 
		}

		/// <summary>
		/// Whether we can enumerate user roles.
		/// </summary>
		public bool CanEnumerateUserRoles { get { return Permission(ref _canEnumerateRoles); } }

		/// <summary>
		/// Whether we can add roles to a user.
		/// </summary>
		public bool CanAddRolesToUser { get { return Permission(ref _canAddRolesToUser); } }

		/// <summary>
		/// Whether we can delete roles from a user.
		/// </summary>
		public bool CanDeleteRolesFromUser { get { return Permission(ref _canDeleteRolesFromUser); } }

		/// <summary>
		/// Whether we can create users.
		/// </summary>
		public bool CanCreateUser { get { return Permission(ref _canCreateUsers); } }

		/// <summary>
		/// Whether we can delete users.
		/// </summary>
		public bool CanDeleteUser { get { return Permission(ref _canDeleteUsers); } }

		/// <summary>
		/// Whether we can change a user's password.
		/// </summary>
		public bool CanChangePassword { get { return Permission(ref _canChangePassword); } }

		#region Directory Addresses

		/// <summary>
		/// The address of the user directory.
		/// </summary>
		private JabberID UserDirectory
		{
			get
			{
				// The directory is the server's item that answers user searches (jabber:iq:search).
				if (_userDirectoryAddress == null)
				{
					DiscoveryItemsResponse items = XMPPConnection.Send(new DiscoveryItemsRequest(new JabberID(XMPPConnection.Domain))) as DiscoveryItemsResponse;
					if (items != null)
						foreach (DiscoveryItem item in items.Items)
						{
							DiscoveryInfoResponse info = XMPPConnection.Send(new DiscoveryInfoRequest(item.JID)) as DiscoveryInfoResponse;
							if (info != null && info.Features.Contains(RegisteredJabberNamespaces.Search))
							{
								_userDirectoryAddress = item.JID;
								break;
							}
						}
				}
				return _userDirectoryAddress;
			}
		}

		/// <summary>
		/// The administrative address of the users node: users@ the admin gateway.
		/// </summary>
		private JabberID FullUsersNodeAdminAddress
		{
			get
			{
				if (_fullUsersNodeAdminAddress == null)
					_fullUsersNodeAdminAddress = new JabberID("users", AdminGatewayAddress.Server, string.Empty);
				return _fullUsersNodeAdminAddress;
			}
		}

		/// <summary>
		/// Total number of records that were in the resultset from the query.
		/// </summary>
		public int TotalDatasetUserCount
		{
			get { return _totalDatasetUserCount; }
			set { _totalDatasetUserCount = value; }
		}

		#endregion

		/// <summary>
		/// Check the permissions of the current connection.
		/// </summary>
		public override void CheckPermissions()
		{
			DiscoveryInfoResponse info = XMPPConnection.Send(new DiscoveryInfoRequest(FullUsersNodeAdminAddress)) as DiscoveryInfoResponse;
			if (info == null)
				throw new NullReferenceException("Unable to read component info for address: " + FullUsersNodeAdminAddress);

			_canEnumerateUsers = info.Features.Contains(AdministrativeDrareTroNamespaces.GetUsers);
			_canEnumerateRoles = info.Features.Contains(AdministrativeDrareTroNamespaces.EnumerateUserRoles);
			_canEditLogging = info.Features.Contains(AdministrativeDrareTroNamespaces.ChangeUserLoggingSettings);
			_canCreateUsers = info.Features.Contains(AdministrativeDrareTroNamespaces.CreateUsers);
			_canDeleteUsers = info.Features.Contains(AdministrativeDrareTroNamespaces.DeleteUsers);
			_canAddRolesToUser = info.Features.Contains(AdministrativeDrareTroNamespaces.AddRoleToUser);
			_canDeleteRolesFromUser = info.Features.Contains(AdministrativeDrareTroNamespaces.RemoveRoleFromUser);
			_canChangePassword = info.Features.Contains(AdministrativeDrareTroNamespaces.ChangeUserPassword);
			_hasCheckedPermissions = true;
		}

		#region Create User

		/// <summary>
		/// Synchronous form of user creation. BeginCreateUser and EndCreateUser offer the same
		/// operation in the .NET Begin/End pattern.
		/// </summary>
		public User CreateUser(string userName, string password)
		{
			ExecuteCommandImpl(CreateUserCommand, FullUsersNodeAdminAddress, "username", userName, "password", password);
			return new User(this, new JabberID(userName, XMPPConnection.Domain, string.Empty));
		}

		/// <summary>
		/// Begin/End pair: pass the IAsyncResult returned here to EndCreateUser once. The same
		/// IAsyncResult type is the key of _pendingAsyncCreateRequests.
		/// </summary>
		public IAsyncResult BeginCreateUser(string userName, string password, AsyncCallback callback, object state)
		{
			ExecuteCommandRequest request = new ExecuteCommandRequest(CreateUserCommand, FullUsersNodeAdminAddress);
			request.Package.Add("username", userName);
			request.Package.Add("password", password);
			IAsyncResult ar = XMPPConnection.BeginSend(request, XMPPConnection.DefaultTimeoutMS, callback, state);
			lock (_pendingAsyncCreateRequests)
				_pendingAsyncCreateRequests.Add(ar, new JabberID(userName, XMPPConnection.Domain, string.Empty));
			return ar;
		}

		public User EndCreateUser(IAsyncResult ar)
		{
			JabberID jid;
			lock (_pendingAsyncCreateRequests)
			{
				jid = _pendingAsyncCreateRequests[ar];
				_pendingAsyncCreateRequests.Remove(ar);
			}
			XMPPConnection.EndSend(ar);
			return new User(this, jid);
		}

		#endregion

		#region Delete User

		public void DeleteUser(JabberID jid)
		{
			ExecuteCommandImpl(DeleteUserCommand, FullUsersNodeAdminAddress, "username", jid.UserName);
		}

		public void DeleteUser(User u)
		{
			DeleteUser(u.JabberID);
		}

		/// <summary>
		/// The roles the user belongs to, by name.
		/// </summary>
		internal DataSet GetUserRoles(JabberID jid)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			System.Xml.XmlElement parms = doc.CreateElement("parameters");
			parms.AppendChild(doc.CreateElement("username")).InnerText = jid.UserName;
			return DoOperationImpl(GetRolesForUser, parms, FullUsersNodeAdminAddress);
		}

		internal void AddRoleToUser(JabberID jid, string roleName)
		{
			ExecuteCommandImpl(AddRoleToUserCommand, FullUsersNodeAdminAddress, "username", jid.UserName, "rolename", roleName);
		}

		internal void RemoveRoleFromUser(JabberID jid, string roleName)
		{
			ExecuteCommandImpl(RemoveRoleFromUserCommand, FullUsersNodeAdminAddress, "username", jid.UserName, "rolename", roleName);
		}

		#endregion

		#region Get User(s)

		public DataForm GetUserSearchForm()
		{
			SearchInfoResponse response = SendAndReceive(new SearchInfoRequest(UserDirectory)) as SearchInfoResponse;
			if (response == null || !response.Extensions.Contains(typeof(DataForm)))
				throw new AdminServiceBadResultException(RegisteredJabberNamespaces.Search);
			return (DataForm)response.Extensions[typeof(DataForm)];
		}

		public User GetUser(JabberID bareJID)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			System.Xml.XmlElement parms = doc.CreateElement("parameters");
			parms.AppendChild(doc.CreateElement("username")).InnerText = bareJID.UserName;
			DataSet ds = DoOperationImpl(GetUserCommand, parms, FullUsersNodeAdminAddress);
			if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
				return null;
			return CreateUserFromDatarow(ds.Tables[0].Rows[0]);
		}
		
		public Users GetUsers(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataSubmit dataSubmit, int maxRecords, int pageSize, int pageNumber)
		{
			SearchRequest request = new SearchRequest(UserDirectory);
			request.AddExtension(dataSubmit);
			request.AddExtension(new RecordLimitAndPagingExtension(maxRecords, pageSize, pageNumber));
			SearchResponse response = SendAndReceive(request) as SearchResponse;
			if (response == null)
				throw new AdminServiceBadResultException(RegisteredJabberNamespaces.Search);

			Users users = new Users();
			_totalDatasetUserCount = 0;
			if (response.Extensions.Contains(typeof(DataResult)))
			{
				DataTable table = Data.DataResultHelper.AsDataSet((DataResult)response.Extensions[typeof(DataResult)]).Tables[0];
				foreach (DataRow row in table.Rows)
					users.Add(CreateUserFromDatarow(row));
				// Each row carries the number of users the search found in all.
				_totalDatasetUserCount = table.Rows.Count > 0 && table.Columns.Contains("ActualMaxRecords")
					? Convert.ToInt32(table.Rows[0]["ActualMaxRecords"]) : table.Rows.Count;
			}
			return users;
		}

		private User CreateUserFromDatarow(DataRow dr)
		{
			string jid = Convert.ToString(dr[dr.Table.Columns.Contains("jid") ? "jid" : "UserJID"]);
			bool logging = dr.Table.Columns.Contains("MessageLogging") && Convert.ToString(dr["MessageLogging"]).ToLower() == "true";
			return new User(this, new JabberID(jid), logging);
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
			return GetUsers(GetUserSearchForm().CreateSubmitForm(), maxRecords, pageSize, pageNumber);
		}
		#endregion


	}
}
