// System
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Threading;

// Project Imports
using Raldatro.Trace;
using Raldatro.Caching;
using Raldatro.Licensing;
using Raldatro.Server.Caching;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.vCard;
using Raldatro.DrareTro.Core.IQ.Auth;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Security.Principal;
using Raldatro.DrareTro.Server.ServerCore.Security.Caching;
using manageableState = Raldatro.DrareTro.Base.ManageableState;

// External Project Imports
using Raldatro.DrareTro.Server.ServerCore.Data;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	using Extensions = Raldatro.DrareTro.Core.Extensions;

	/// <summary>
	/// Definition of UserManager
	/// </summary>
	public abstract class UserManager :
		IManageable
	{
        #region Constructors

		/// <summary>
		/// Initializes a new user manager
		/// </summary>
		/// <param name="friendlyName">The user managers friendly name</param>
        protected UserManager(string friendlyName, UserManagerConfig configuration)
		{
			this._config = configuration;
			this.friendlyName = friendlyName;
			this.myType = this.GetType();
			
			this.userCache = new UserCache();
			// When a user expires or is evicted from the user cache, his role list and his entries
			// in every role's user list are dropped as well. Otherwise the membership caches would
			// keep pointing at a user object that is no longer cached.
			this.userCache.OnRemovedCallback = delegate(string userKey, User user)
			                                   	{
			                                   		if (this.userRolesCache.Contains(userKey))
			                                   		{
			                                   			foreach (string roleKey in this.userRolesCache[userKey].Roles.Keys)
			                                   			{
			                                   				if (this.roleUsersCache.Contains(roleKey))
			                                   				{
			                                   					if (this.roleUsersCache[roleKey].Users.ContainsKey(userKey))
			                                   					{
			                                   						this.roleUsersCache[roleKey].Users.Remove(userKey);
			                                   					}
			                                   				}
			                                   			}
			                                   			
			                                   			this.userRolesCache.Remove(userKey);
			                                   		}
			                                   	};

			// The user cache's eviction callback reads userRolesCache and roleUsersCache, so both
			// must be assigned before any user can be evicted.
			this.userRolesCache = new UserRolesCache();

			this.roleCache = new RoleCache();

			this.roleUsersCache = new RoleUsersCache();
			
			// Only the user cache is handed to CacheManager for upkeep; the role and membership
			// caches are not registered here.
			CacheManager.MaintainCache(this.userCache);
		}
		
		#endregion
		
		#region Constants
        
		/// <summary>
		/// Constants used in the UserManager
		/// </summary>
		public const string vCardStorageTypeName = "storage:client:vCard";
		
		#endregion
		
		#region Static members
		private static int maxUsers;
		private static bool skipMaxUserCheck;
		
		/// <summary>
		/// The user cap is fixed once per process from the licence edition. The Core edition allows
		/// at most 100 stored users, because the check throws once the count reaches 101; other
		/// editions skip the check.
		/// </summary>
		static UserManager()
		{
			switch (LicenseInfo.Edition)
			{
				case ProductEdition.Core:
					maxUsers = 101;
					skipMaxUserCheck = false;
					break;
				default:
					maxUsers = -1;
					skipMaxUserCheck = true;
					break;
			}
		}
		
		/// <summary>
		/// Defaults of one millisecond mean cached users and roles expire almost at once until
		/// SetExpirations supplies real values, and read-ahead caching stays off.
		/// </summary>
		private static TimeSpan userCacheExpiration = new TimeSpan(0, 0, 0, 0, 1);
		private static TimeSpan roleCacheExpiration = new TimeSpan(0, 0, 0, 0, 1);
		private static string configFilePath = null;

		private static object configLock = new object();

        /// <summary>
        /// Sets the cache expiration times
        /// </summary>
        /// <param name="userCacheExpiration">A <see cref="TimeSpan"/> representing the length of time a user should stay in the cache after having been added or accessed</param>
        /// <param name="roleCacheExpiration">A <see cref="TimeSpan"/> representing the length of time a group should stay in the cache after having been added or accessed</param>
        /// <param name="configFilePath">The configuration file settings were read from, or null if none were saved</param>
        public static void SetExpirations(TimeSpan userCacheExpiration, TimeSpan roleCacheExpiration, string configFilePath)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo(typeof (UserManager), "Setting cache timeouts to: role {0}, user {1}, from config file: '{2}'", roleCacheExpiration, userCacheExpiration, configFilePath);
			}
			
			// The three settings are written under one lock so GetExpirations reads a consistent
			// pair.
			lock (configLock)
			{
				UserManager.userCacheExpiration = userCacheExpiration;
				UserManager.roleCacheExpiration = roleCacheExpiration;
				UserManager.configFilePath = configFilePath;
			}
		}
		
		/// <summary>
		/// Gets the cache expiration times
		/// </summary>
		/// <param name="userCacheExpiration">A parameter used to store the user cache expiration in</param>
		/// <param name="roleCacheExpiration">A parameter used to store the role cache expiration in</param>
		public static void GetExpirations(ref TimeSpan userCacheExpiration, ref TimeSpan roleCacheExpiration)
		{
			lock (configLock)
			{
				// Both values are copied under configLock, so a reader never sees a user
				// expiration from one SetExpirations call paired with a role expiration from
				// another.
				userCacheExpiration = TimeSpan.Parse(UserManager.userCacheExpiration.ToString());
				roleCacheExpiration = TimeSpan.Parse(UserManager.roleCacheExpiration.ToString());
			}
		}
		#endregion

		#region Private Members

		private UserManagerConfig _config;
		/// <summary>
		/// The user manager friendly name
		/// </summary>
		private string friendlyName;
				
		private Type myType;

		private UserCache userCache;

		private UserRolesCache userRolesCache;

		private RoleCache roleCache;

		private RoleUsersCache roleUsersCache;
		
		private bool shouldCache = false;
		private bool readCacheSettings = false;
		
		/// <summary>
		/// Gets a value representing the state of this auth provider
		/// </summary>
		private manageableState state = manageableState.Stopped;
		
		#endregion
		
		#region Abstract methods


		#region User
		
		protected abstract User LoadUser(string userKey);
		
		protected abstract User LoadUser(JabberID jid);
		
		protected abstract void SaveUser(User user);
		
		protected abstract void CreateUser(User user);
		
		protected abstract void DeleteUser(string userKey);
		
		#endregion


		#region Role

		protected abstract void SaveRole(Role role);
		
		protected abstract void CreateRole(Role role);
		
		protected abstract void DeleteRole(string roleKey, string domain);

		#endregion


		#region UserRoles

		protected abstract UserRoles LoadUserRoles(string userKey, string domain);

		protected abstract void SaveUserRole(string userKey, string roleKey);

		protected abstract void DeleteUserRole(string userKey, string roleKey, string domain);

		protected abstract void CreateUserRole(string userKey, string roleKey, string domain);

		#endregion
		

		#region RoleUsers

		protected abstract RoleUsers LoadRoleUsers(string roleKey, string domain);
		
		protected abstract string[] ReadAllRoles();

		#endregion
		
		#endregion
		
		#region Events
        
		/// <summary>
		/// Event raised when the users in this user manager have changed
		/// </summary>
		public event EventHandler<EventArgs<UserManager>> AllUsersChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				allUsersChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				allUsersChanged -= value;
			}
		}
		
		/// <summary>
		/// Event raised when the users in any user manager have changed
		/// </summary>
		public static event EventHandler<EventArgs<UserManager>> GlobalAllUsersChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				globalAllUsersChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				globalAllUsersChanged -= value;
			}
		}
		#endregion
		
		#region Interface Implementations - IManageable

		/// <summary>
		/// Gets the friendly name of this manager
		/// </summary>
		public string FriendlyName
		{
			get {
				return (friendlyName);
			}
		}


		/// <summary>
		/// Gets the type of this manager
		/// </summary>
		public Type MyType
		{
			get {
				return (myType);
			}
		}


		/// <summary>
		/// Gets the current state of this manageable object.
		/// </summary>
		public ManageableState ManageableState
		{
			get {
				return (this.state);
			}
		}


		/// <summary>
		/// Signals this Manageable to Pause in preperation for a Stop
		/// </summary>
		public void Pause()
		{
			readCacheSettings = false;
			OnPause();
			
			state = ManageableState.Paused;
		}

		/// <summary>
		/// Signals this Manageable to Resume after a Pause or Stop
		/// </summary>
		/// <remarks>
		/// Resumes from a pause happen rather quickly. Resumes from a stop
		/// will be the same as starting.
		/// </remarks>
		public void Resume()
		{
			state = ManageableState.Starting;
			readCacheSettings = false;
			OnResume();
			state = ManageableState.Started;
		}

		/// <summary>
		/// Signals this Manageable to Start the component
		/// </summary>
		public void Start()
		{
			state = ManageableState.Starting;
			
			AssertUserLicensing();
			
			readCacheSettings = false;
			OnStart();
			LoadCache();
			
			state = ManageableState.Started;
		}


		/// <summary>
		/// Signals this Manageable to Stop the component after a successful Pause
		/// </summary>
		public void Stop()
		{
			readCacheSettings = false;
			OnStop();
			
			state = ManageableState.Stopped;
		}
		
		#region Impelmentable methods
		/// <summary>
		/// See <see cref="IManageable"/>
		/// </summary>
		protected virtual void OnPause()
		{
		}

		/// <summary>
		/// See <see cref="IManageable"/>
		/// </summary>
		protected virtual void OnResume()
		{
		}

		/// <summary>
		/// See <see cref="IManageable"/>
		/// </summary>
		protected virtual void OnStart()
		{
		}

		/// <summary>
		/// See <see cref="IManageable"/>
		/// </summary>
		protected virtual void OnStop()
		{
		}
		#endregion
		#endregion
		
		#region Interface Implementations - Users

		/// <summary>
		/// Returns false only when LoadUser yields null; a null result is never cached, so the next
		/// call loads again.
		/// </summary>
		public bool TryGetUser(string userKey, out User user)
		{
			if (userCache.Contains(userKey))
			{
				user = userCache[userKey];
				return true;
			}
			else
			{
				user = LoadUser(userKey);
				// Another thread may have cached the user while LoadUser ran; the first cached
				// instance is kept rather than replaced.
				if ((!userCache.Contains(userKey)) && (user != null))
				{
					userCache.Add(userKey, user);
				}

				return (user != null);
			}
		}

		/// <summary>
		/// Gets the user entity that represents the passed in user
		/// </summary>
		/// <param name="jid">A <see cref="JabberID"/> representing the key to the user to retrieve</param>
		/// <returns>A <see cref="User"/> representing a user in this domain</returns>
		public User GetUser(JabberID jid)
		{
			return GetUser(User.MakeKey(jid));
		}

		/// <summary>
		/// Gets the user entity that represents a given key
		/// </summary>
		/// <param name="userKey">A <see cref="string"/> representing the key to the user to retrieve</param>
		/// <returns>A <see cref="User"/> representing a user in this domain</returns>
		public User GetUser(string userKey)
		{
			if (userCache.Contains(userKey))
				return userCache[userKey];
			else
			{
				User user = LoadUser(userKey);

				// The Contains test is repeated after loading because another caller may have
				// cached this key meanwhile. UpdateUserCache reads user.Key, so a null result from
				// LoadUser fails here rather than being returned.
				if (!userCache.Contains(userKey))
				{
					UpdateUserCache(user);
				}

				return user;
			}
		}
		#endregion

		#region Protected Interface
		/// <summary>
		/// Adds a user to the cache
		/// </summary>
		/// <param name="user"></param>
		/// <returns>The user that was added</returns>
		protected virtual User UpdateUserCache(User user)
		{
			// Replaces an existing entry rather than adding, so calling this twice with the same
			// key does not throw on a duplicate.
			if (userCache.Contains(user.Key))
				userCache[user.Key] = user;
			else
				userCache.Add(user.Key, user);

			return (user);
		}
		#endregion

		#region Interface Implementations - User

		/// <summary>
		/// Creates a new user in this domain
		/// </summary>
		/// <param name="jid">The username of the user to create</param>
		/// <param name="password">The password of the user to create</param>
		public void AddUser(JabberID jid, string password)
		{
			User user = new User(jid);
			user.Password = password;

			AddUser(user);
		}

		/// <summary>
		/// Creates a new user in this domain
		/// </summary>
		/// <param name="user">The user to create</param>
		public void AddUser(User user)
		{
			//If the user is currently in the cache, update him in the cache, otherwise add him to the cache
			if (userCache.Contains(user.Key))
				userCache[user.Key] = user;
			else
				userCache.Add(user.Key, user);

			// The user is cached before the All Users role is added so that the role bookkeeping
			// can find him. The persistent CreateUser call comes last.
			DomainProperties props = this.GetDomainProperties();
			//Add the "All Users" role
			if (props != null && props.EnableAllUsersRole)
			{
				this.AddUserRole(user.Key, props.AllUsersRole);
			}

			CreateUser(user);
		}
		
		/// <summary>
		/// Updates the user's persisted state
		/// </summary>
		/// <param name="user"></param>
		public void UpdateUser(User user)
		{
			// The given instance replaces any cached one, so later reads see what is saved.
			this.userCache[user.Key] = user;
			SaveUser(user);
		}
		
		/// <summary>
		/// Removes the specified user from cache
		/// </summary>
		/// <param name="jid">The username of the user to remove</param>
		public void RemoveUser(JabberID jid)
		{
			RemoveUser(User.MakeKey(jid));
		}
		
		/// <summary>
		/// Removes the specified user from cache
		/// </summary>
		/// <param name="userKey">The username of the user to remove</param>
		public void RemoveUser(string userKey)
		{
			//If we have the user in the cache, remove him
			if (this.userCache.Contains(userKey))
				this.userCache.Remove(userKey);

			//If we have this users' roles in the cache, remove them and the reverse roleusers caches
			if (this.userRolesCache.Contains(userKey))
			{
				foreach (string roleKey in this.userRolesCache[userKey].Roles.Keys)
				{
					//Remove the reverse role caches
					if (this.roleUsersCache.Contains(roleKey))
					{
						if (this.roleUsersCache[roleKey].Users.ContainsKey(userKey))
							this.roleUsersCache[roleKey].Users.Remove(userKey);
					}
				}

				this.userRolesCache.Remove(userKey);
			}
			
			// The stored user is deleted only after all cache entries are cleared.
			DeleteUser(userKey);
		}
		#endregion


		#region Interface Implementations - Roles
		public bool RoleExists(string roleKey)
		{
			// Answers from the cache only; a role that exists in the store but has not been cached
			// yet reports false.
			return this.roleCache.Contains(roleKey);
		}

		public Role GetRole(string roleKey)
		{
			// Locked so that two logins loading the same role do not both add it.
			lock (this.roleCache)
			{
				if (this.roleCache.Contains(roleKey))
				{
					return this.roleCache[roleKey];
				}
				else
				{
					Role group = LoadRole(roleKey);

					// Whatever LoadRole returns is cached, so the default override caches a bare Role
					// for any key, even one with no backing group.
					return this.roleCache.Add(roleKey, group);
				}
			}
		}

		public Roles GetRoles(IEnumerable<string> roleKeys)
		{
			List<string> missingRoles = new List<string>();
			Roles retVal = new Roles();
			foreach (string roleKey in roleKeys)
			{
				if (this.roleCache.Contains(roleKey))
				{
					retVal.Add(roleKey, this.roleCache[roleKey]);
				}
				else
				{
					missingRoles.Add(roleKey);
				}
			}
			
			// Roles missing from the cache are loaded after the scan, one by one through GetRole,
			// so each is cached as it is fetched.
			if (missingRoles.Count != 0)
				foreach (string missingRole in missingRoles)
					retVal.Add(missingRole, this.GetRole(missingRole));

			return retVal;
		}

		public void AddRole(Role role)
		{
			if (!this.roleCache.Contains(role.Key))
			{
				this.roleCache.Add(role.Key, role);
			}

			// CreateRole is called even when the role was already cached, so repeat calls reach
			// the store each time.
			CreateRole(role);
		}
		
		public void RemoveRole(string roleKey, string domain)
		{
			if (this.roleCache.Contains(roleKey))
				this.roleCache.Remove(roleKey);

			if (this.roleUsersCache.Contains(roleKey))
				this.roleUsersCache.Remove(roleKey);

			// Strips the role from every cached user's role list so no cached user keeps a deleted
			// role.
			foreach (string userKey in this.userRolesCache.Keys)
			{
				if (this.userRolesCache.Contains(userKey) && this.userRolesCache[userKey].Roles.ContainsKey(roleKey))
					this.userRolesCache[userKey].Roles.Remove(roleKey);
			}
			
			DeleteRole(roleKey, domain);
		}
		
		protected virtual Role LoadRole(string roleKey)
		{
			return new Role(roleKey);
		}
		#endregion


		#region Interface Implementations - User Roles
		public void AddUserRole(JabberID jid, string roleKey)
		{
			AddUserRole(User.MakeKey(jid), roleKey);
		}

		public void AddUserRole(string userKey, string roleKey)
		{
			//If the key doesn't exist, we don't need to check for uniqueness
			if ((this.userRolesCache.Contains(userKey)) && (this.userRolesCache[userKey].Roles.ContainsKey(roleKey)))
				return;

			// The forward list is updated only when that user's roles are already cached; an
			// uncached list picks the role up when it is next loaded.
			if (this.userRolesCache.Contains(userKey))
				this.userRolesCache[userKey].Roles.Add(roleKey, this.GetRole(roleKey));

			if (this.roleUsersCache.Contains(roleKey))
				if (!this.roleUsersCache[roleKey].Users.ContainsKey(userKey))
					this.roleUsersCache[roleKey].Users.Add(userKey, this.GetUser(userKey));

			DomainProperties domainProperties = this.GetDomainProperties();
			// The All Users role is kept only in memory and is never written with CreateUserRole.
			// The Add call expects no cached role list for the user. domainProperties is used
			// without a null test, unlike the other callers.
			if (roleKey.Equals(domainProperties.AllUsersRole))
			{
				this.userRolesCache.Add(userKey, new UserRoles(userKey));
				this.userRolesCache[userKey].Roles.Add(roleKey, this.GetRole(roleKey));
			}
			else
			{
				CreateUserRole(userKey, roleKey, this.Configuration.XMPPDomain);
			}

			//Let the AssignmentCaches know that this role changed
			ManagedRosters.ManagedRosterCache.RoleInvalidated(roleKey, this.Configuration.XMPPDomain, SessionManager.Instance);
		}

		public UserRoles GetUserRoles(JabberID jid)
		{
			return GetUserRoles(User.MakeKey(jid));
		}

		public UserRoles GetUserRoles(string userKey)
		{
			// Locked so that two logins of one user do not both add its roles.
			lock (this.userRolesCache)
			{
				if (this.userRolesCache.Contains(userKey))
					return this.userRolesCache[userKey];
				else
				{
					UserRoles userRoles = this.LoadUserRoles(userKey, this.Configuration.XMPPDomain);

					// A list loaded from the store is cached, whether or not it holds any roles.
					return this.userRolesCache.Add(userKey, userRoles);
				}
			}
		}

		public void RemoveUserRole(JabberID userJID, string roleKey)
		{
			RemoveUserRole(User.MakeKey(userJID), roleKey);
		}

		public void RemoveUserRole(string userKey, string roleKey)
		{
			//Remove the role from the cache
			if (this.userRolesCache.Contains(userKey) && this.userRolesCache[userKey].Roles.ContainsKey(roleKey))
				this.userRolesCache[userKey].Roles.Remove(roleKey);

			//Remove the user from the reverse cache
			if (this.roleUsersCache.Contains(roleKey) && this.roleUsersCache[roleKey].Users.ContainsKey(userKey))
				this.roleUsersCache[roleKey].Users.Remove(userKey);

			//Let the ManagedRosterCache know that this role changed
			ManagedRosters.ManagedRosterCache.RoleInvalidated(roleKey, this.Configuration.XMPPDomain, SessionManager.Instance);
			
			DeleteUserRole(userKey, roleKey, this.Configuration.XMPPDomain);
		}
		#endregion


		#region Interface Implementations - Role Users
		public void AddRoleUser(string roleKey, string userKey)
		{
			//If the key doesn't exist, we don't need to check for uniqueness
			if ((this.roleUsersCache.Contains(roleKey)) && (this.roleUsersCache[roleKey].Users.ContainsKey(userKey)))
				return;

			// The role's user list is created empty when missing, so the first member added makes
			// that role look cached with only the members added this way.
			if (!this.roleUsersCache.Contains(roleKey))
				this.roleUsersCache.Add(roleKey, new RoleUsers(roleKey));
			this.roleUsersCache[roleKey].Users.Add(userKey, this.GetUser(userKey));

			if ((this.userRolesCache.Contains(userKey)) && (this.userRolesCache[userKey].Roles.ContainsKey(roleKey)))
				return;

			if (this.userRolesCache.Contains(userKey))
				this.userRolesCache[userKey].Roles.Add(roleKey, this.GetRole(roleKey));
		}

		/// <summary>
		/// xmppDomain is not passed on; the configured domain is used instead.
		/// </summary>
		public RoleUsers GetRoleUsers(string roleKey, string xmppDomain)
		{
			return GetRoleUsers(roleKey);
		}

		/// <summary>
		/// Gets the users assigned to the specified role
		/// </summary>
		/// <returns>A <see cref="Users"/> representing the assigned users</returns>
		public RoleUsers GetRoleUsers(string roleKey)
		{
			if (this.roleUsersCache.Contains(roleKey))
				return this.roleUsersCache[roleKey];
			else
			{
				DomainProperties domainProperties = this.GetDomainProperties();
				RoleUsers organizationUsers;
				// When the All Users role is enabled, it is built from every user in the domain
				// instead of from LoadRoleUsers. Its name match here ignores case, while
				// AddUserRole matches it exactly.
				if (domainProperties != null && domainProperties.EnableAllUsersRole && roleKey.Equals(domainProperties.AllUsersRole, StringComparison.OrdinalIgnoreCase))
				{
					organizationUsers = new RoleUsers(roleKey, this.GetAllUsers());
				}
				else
				{
					organizationUsers = LoadRoleUsers(roleKey, this.Configuration.XMPPDomain);
				}

				return this.roleUsersCache.Add(roleKey, organizationUsers);
			}
		}
		#endregion

		#region Public API

		#region Licensing Methods

		private static void AssertUserLicensing()
		{
			if (!skipMaxUserCheck)
			{
				// Counts users across the data store, not just this manager's cache.
				int userCount = Data.Users.ReadUsersCount();
				// The comparison is >= against 101, so a store already holding 101 users or more
				// fails. Start throws here before OnStart runs, which leaves the state at
				// Starting.
				if (userCount >= maxUsers)
					throw new Licensing.LicenseException("You have exceeded the user limit for your Edition of DrareTro Server. Please delete some users or visit www.vendor.example to purchase an upgrade.");
			}
		}

		#endregion

		/// <summary>
		/// Creates a user with the specified user name and domain name in DrareTro Server if that
		/// user does not already exist on the server
		/// </summary>
		/// <param name="UserName">The username of the user to create</param>
		/// <param name="domainName">The domain of the user to create</param>
		/// <param name="SM">The session manager instance to check for domain properties</param>
		public void CreateUserIfRequired(string UserName, string domainName, SessionManager SM)
		{
			string userKey = string.Format("{0}@{1}", UserName, domainName);

			//return if the user exists
			if (Data.Users.UserExists(userKey))
				return ;

			// The licence check comes after the existence test, so an existing user is never
			// refused. It also comes before creation, so a new user cannot take the count past the
			// cap.
			AssertUserLicensing();

			//otherwise, create the user
			Data.Users.CreateUser(userKey, domainName, UserName, System.DateTime.Now, Constants.NullDateValue);
		}

		/// <summary>
		/// Ensures that all users in the <paramref name="roleKey"/> object exists on DrareTro Serve.
		/// </summary>
		/// <param name="roleKey">The name of the system role being updated</param>
		/// <param name="xmppDomain">The domain this role exists in</param>
		/// <param name="sm">The session manager to reference for role information</param>
		public void CreateAllRoleUsersIfRequired(string roleKey, string xmppDomain, SessionManager sm)
		{
			RoleUsers roleUsers = GetRoleUsers(roleKey);
			foreach (User user in roleUsers.Users.Values)
			{
				CreateUserIfRequired(user.JID.UserName, user.JID.Server, sm);
			}
		}
		
		/// <summary>
		/// Appends the <paramref name="bareJid"/> user to the AllUsers role cache
		/// </summary>
		/// <param name="bareJid">The fully qualified JID of the user to add</param>
		public void AppendUserToAllUsersRoleCache(JabberID bareJid)
		{
		}
		
		/// <summary>
		/// Updates the user's password in this user manager
		/// </summary>
		/// <param name="userID"></param>
		/// <param name="password"></param>
		public virtual void UpdateUserPassword(JabberID userID, string password)
		{
			throw new NotImplementedException("User management is not supported by the " + this.friendlyName);
		}
		
		/// <summary>
		/// Removes the specified role from the specified user in this user manager
		/// </summary>
		/// <param name="userID">The user to remove the role from</param>
		public virtual void RemoveRoleFromUser(JabberID userID, string roleName)
		{
			throw new NotImplementedException("User management is not supported by the " + this.friendlyName);
		}
		
		/// <summary>
		/// Gets all the roles specified user is in this user manager
		/// </summary>
		/// <param name="userID"></param>
		/// <returns></returns>
		public virtual DataSet GetUserRolesDataset(JabberID userID)
		{
			DataSet retVal = new DataSet("UserRoles");
			retVal.Tables.Add("XMPPUserRole");
			retVal.Tables[0].Columns.Add(new DataColumn("RoleTypeName", typeof(string)));
			
			UserRoles userRoles = this.GetUserRoles(userID);
			foreach (string roleName in userRoles.Roles.FriendlyNames)
			{
				retVal.Tables[0].Rows.Add(new object[] {roleName});
			}
			
			return retVal;
		}
		
		/// <summary>
		/// Gets the specified user's raw information from this user manager
		/// </summary>
		/// <param name="userID"></param>
		/// <returns></returns>
		public virtual DataSet GetUserDataset(JabberID userID)
		{
			throw new NotImplementedException("User management is not supported by the " + this.friendlyName);
		}
		
		/// <summary>
		/// Gets a set of users from this manager, valid only if the user manager can manage its' users
		/// </summary>
		/// <param name="sm">The session manager to use to get user information</param>
		/// <param name="submitForm">The form submission sent by the client to be used in the search</param>
		/// <param name="requestingSocketID">The socket ID of the connected socket requesting the users</param>
		/// <param name="searchDomain">A simple string representing the XMPP domain the user is requesting records from</param>
		/// <param name="maxRecords">The maximum number of records the search can return (0 for unlimited)</param>
		/// <param name="pageSize">The number of records per page to be used (0 for no paging)</param>
		/// <param name="pageNumber">The page number of records to return in the client</param>
		/// <returns>A <see cref="Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult"/> representing the result set</returns>
		public virtual Extensions.Data.Forms.DataResult GetUsers(SessionManager sm, Extensions.Data.Forms.DataSubmit submitForm, long requestingSocketID, string searchDomain, int maxRecords, int pageSize, int pageNumber)
		{
			throw new NotImplementedException("User management is not supported by the " + this.friendlyName);
		}

		/// <summary>
		/// Gets a set of users from this manager, valid only if the user manager can manage its' users
		/// </summary>
		/// <param name="sm">The session manager to use to get user information</param>
		/// <param name="submitForm">The form submission sent by the client to be used in the search</param>
		/// <param name="requestingSocketID">The socket ID of the connected socket requesting the users</param>
		/// <param name="searchDomain">A simple string representing the XMPP domain the user is requesting records from</param>
		/// <param name="maxRecords">The maximum number of records the search can return (0 for unlimited)</param>
		/// <param name="pageSize">The number of records per page to be used (0 for no paging)</param>
		/// <param name="pageNumber">The page number of records to return in the client</param>
		/// <returns>A <see cref="DataSet"/> representing the result set</returns>
		public virtual DataSet GetUsersDataset(SessionManager sm, Extensions.Data.Forms.DataSubmit submitForm, long requestingSocketID, string searchDomain, int maxRecords, int pageSize, int pageNumber)
		{
			throw new NotImplementedException("User management is not supported by the " + this.friendlyName);
		}
		
		public virtual Extensions.Data.Forms.DataForm GetUserSearchForm(SessionManager sm, Extensions.Data.Forms.DataForm dataForm, long requestingSocketID, string searchDomain)
		{
			throw new NotImplementedException("User management is not supported by the " + this.friendlyName);
		}
		
		public virtual Extensions.Data.DataFields GetUserFieldDefinitions()
		{
			throw new NotImplementedException("User management is not supported by the " + this.friendlyName);
		}
		
		/// <summary>
		/// Returns all of the 'role' type of user manageable connections
		/// that can be discovered by DrareTro Server.
		/// </summary>
		/// <returns>A <see cref="string[]"/> represetning the roles</returns>
		public string[] GetAllRoles()
		{
			string[] returnGroups = ReadAllRoles();
			
			// The All Users role is appended before the roles are cached, so it is cached together
			// with the store's roles.
			AppendAllUsersRole(ref returnGroups);

			List<Role> allRoles = new List<Role>();
			foreach (string roleKey in returnGroups)
			{
				allRoles.Add(new Role(roleKey, this.Configuration.XMPPDomain));
			}
			this.roleCache.AddOrUpdate(allRoles);
			
			return returnGroups;
		}
		
		/// <summary>
		/// Adds the configured All Users role at the end when it is enabled and not already listed,
		/// ignoring case. For example, a list of 3 roles becomes 4.
		/// </summary>
		protected virtual void AppendAllUsersRole(ref string[] roles)
		{
			//Append the All Users Role if it is enabled, and don't already exist
			string allUsersRole = null;
			if (SessionManager.Instance != null)
			{
				DomainProperties domainProperties = SessionManager.Instance.GetDomainProperties(this.Configuration.XMPPDomain);
				if (domainProperties != null && domainProperties.EnableAllUsersRole)
				{
					allUsersRole = domainProperties.AllUsersRole; 
				}
			}

			if (allUsersRole != null)
			{
				foreach (string roleName in roles)
				{
					if (roleName.Equals(allUsersRole, StringComparison.InvariantCultureIgnoreCase))
					{
						return;
					}
				}
				Array.Resize(ref roles, roles.Length + 1);
				roles[roles.Length - 1] = allUsersRole;
			}
		}
		/// <summary>
		/// Performs plain authentication for the specified user in this user manager
		/// </summary>
		/// <param name="userID"></param>
		/// <param name="password"></param>
		/// <returns>A <see cref="DrareTroPrincipal"/> representing the identity</returns>
		public virtual System.Security.Principal.IPrincipal AuthUserPlain(JabberID userID, string password)
		{
			throw new NotImplementedException(string.Format("The {0} does not support plain authentication.",this.friendlyName));
		}
		
		/// <summary>
		/// Performs Non SASL Digest Authentication for the specified user in this user manager
		/// </summary>
		/// <param name="userID"></param>
		/// <param name="sessionID"></param>
		/// <param name="userDigest"></param>
		/// <returns>A <see cref="Security.IPrincipal.IPrincipal"/> representing the identity</returns>
		public virtual System.Security.Principal.IPrincipal AuthUserNonSASLDigest(JabberID userID, string sessionID, Digest userDigest)
		{
			throw new NotImplementedException(string.Format("The {0} does not support Non SASL Digest authentication.",this.friendlyName));
		}
		
		/// <summary>
		/// Allows the custom AuthProviders to authenticate a user. The AuthProvider need only provide the
		/// AuthNegotiator, and if required, String, string, string data if the AuthNegotiator requires it.
		/// </summary>
		/// <param name="userID">The user this authentication is meant for</param>
		/// <param name="negotiator">The <see cref="AuthNegotiator"/> to use for the mechanism</param>
		/// <param name="state"></param>
		/// <returns>A <see cref="DrareTroPrincipal"/> representing the identity</returns>
		public virtual System.Security.Principal.IPrincipal AuthUserCustom(JabberID userID, ServerCore.SASL.AuthNegotiator negotiator, Object state)
		{
			throw new NotImplementedException(string.Format("The {0} does not support any form of custom authentication.",this.friendlyName));
		}
		
		/// <summary>
		/// Gets a principal for the user denoted by <paramref name="userID"/>
		/// </summary>
		/// <param name="userID">The <see cref="JabberID"/> of the user this principal relates to.</param>
		/// <returns>A <see cref="IPrincipal"/> relating to the user in the user manager.</returns>
		public virtual System.Security.Principal.IPrincipal GetPrincipal(JabberID userID, bool authenticated)
		{
			throw new NotImplementedException(string.Format("The {0} does not support retrieving a user's principal outside of authentication.",friendlyName));
		}
		
		/// <summary>
		/// Gets the user's Hashed password for the specified realm, returns the
		/// stored value as an Ascii encoded hex string, lower case.
		/// </summary>
		/// <param name="user">The user name for the user being authenticated</param>
		/// <param name="realm">The realm of authentication, typically a domain</param>
		/// <returns></returns>
		public virtual string GetDigestMD5AuthHashAsHexString(string user, string realm)
		{
			throw new NotImplementedException(string.Format("The {0} does not support SASL DIGEST-MD5 authentication.", friendlyName));
		}
		
		///  <summary>
		/// Gets a principal for the user denoted by <paramref name="userID"/>
		/// </summary>
		/// <param name="jid">The <see cref="JabberID"/> of the user to get the principal for.</param>
		/// <returns>A <see cref="IPrincipal"/> representing the user identity in the user manager.</returns>
		public System.Security.Principal.IPrincipal GetAuthenticatedPrincipal(JabberID jid)
		{
			DrareTroIdentity id = new DrareTroIdentity(jid);
			id.SetAuthenticated();
			
			UserRoles userRoles = this.GetUserRoles(jid);
			return new DrareTroPrincipal(id, userRoles.Roles.FriendlyNames);
		}
		
		/// <summary>
		/// Gets a value representing if this user manager supports updating a user vcard
		/// </summary>
		public virtual bool AllowVCardUpdates
		{
			get {
				return false;
			}
		}
		/// <summary>
		/// Gets a vCard for the user matching the specified user id.
		/// 
		/// </summary>
		/// <param name="user">The user id of the user this vCard corresponds to</param>
		/// <returns>A <see cref="VCard"/> representing the vCard for the specified user</returns>
		public virtual VCard GetVCard(JabberID user)
		{
			VCard retVal = new VCard();
			
			User cachedUser;
			// The cache or the store supplies the friendly name when the user can be found;
			// otherwise the JID node name is used.
			if (TryGetUser(User.MakeKey(user), out cachedUser))
				retVal.FormattedName = cachedUser.FriendlyName;
			else
				retVal.FormattedName = user.UserName;
			retVal.NickName = user.UserName;

			return retVal;
		}
		
		/// <summary>
		/// Sets the vCard for the specified user.
		/// 
		/// </summary>
		/// <param name="user">The user to set the vCard for</param>
		/// <param name="vCard">The actual vCard to be stored</param>
		public virtual void SetVCard(JabberID user, VCard vCard)
		{
			// Both branches throw. A store that supports updates must override this method as well
			// as AllowVCardUpdates.
			if (!AllowVCardUpdates)
			{
				throw new NotSupportedException("vCard Updates are not supported for this domain");
			}
			else
			{
				throw new NotImplementedException("vCard Updates are not implemented for this domain");
			}
		}
		
		protected Raldatro.DrareTro.Server.ServerCore.Configuration.DomainProperties GetDomainProperties()
		{
			Raldatro.DrareTro.Server.ServerCore.Configuration.DomainProperties domainProperties = null;
			if (SessionManager.Instance != null)
			{
				domainProperties = SessionManager.Instance.GetDomainProperties(this.Configuration.XMPPDomain);
			}
			return domainProperties;
		}
		
		protected virtual Users GetAllUsers()
		{
			Users retVal = new Users();
			// The domain's users are read with arguments 0, 0, 1. Each row becomes a User built by
			// BuildUserData, keyed by its bare JID.
			using (DataSet ds = Data.Users.ReadUsersByDomain(this.Configuration.XMPPDomain, 0, 0, 1))
			{
				if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
				{
					foreach (DataRow row in ds.Tables[0].Rows)
					{
						string node = Convert.ToString(row["UserJIDNode"]);
						string domain = Convert.ToString(row["UserJIDDomain"]);
						JabberID userId = new JabberID(node, domain, string.Empty, false);
						User user = BuildUserData(userId);
						retVal.Add(user.Key, user);
					}
				}
			}
			return retVal;
		}
		#endregion
		
		protected virtual User BuildUserData(JabberID userID)
		{
			return new User(userID);
		}
		
		/// <summary>
		/// Override to implement accurate role retrieval of the specified user.
		/// </summary>
		/// <param name="userID">The user to get the roles for</param>
		/// <returns>A <see cref="RoleInformationDictionary"/> representing the user's roles</returns>
		protected virtual RoleInformationDictionary LookupUserRoles(JabberID userID)
		{
			return new RoleInformationDictionary();
		}
		
		/// <summary>
		/// Override to implement accurate user retrieval of the users in the specified role.
		/// </summary>
		/// <param name="roleName">The name of the role being looked up</param>
		/// <returns>A <see cref="UserInformationDictionary"/> representing the users in the passed in
		/// role</returns>
		/// <remarks>In our hierarchical role design, roleName is really the role DN</remarks>
		protected virtual UserInformationDictionary LookupRoleUsers(string roleName, string xmppDomain)
		{
			return new UserInformationDictionary();
		}

		public virtual Extensions.Data.Forms.DataForm AppendManagedRosterGlobalSettingsTemplate(Extensions.Data.Forms.DataForm originalForm)
		{
			return originalForm;
		}

		/// <summary>
		/// Applies the ManagedRoster global settings that were defined in
		/// the admin console to its instance of the auth provider.
		/// </summary>
		/// <param name="newSettings">the new settings to persist to the managedroster global settings area</param>
		/// <param name="dirtyConfig">Gets whether or not the local config should be saved</param>
		public virtual void SetManagedRosterGlobalSettings(Extensions.Data.Forms.DataForm newSettings, ref bool dirtyConfig)
		{
			dirtyConfig = false;
		}
		
		/// <summary>
		/// Gets the type of the control used to edit the managed roster global settings
		/// </summary>
		public virtual Type ManagedRosterGlobalSettingsControlType
		{
			get {
				return typeof(Administration.ManagedRosters.ManagedRosterGlobalSettingsControlBase);
			}
		}
		
		/// <summary>
		/// Gets a template from the user manager as to how to render a data form used to add a new
		/// user to a managed roster.
		/// </summary>
		public virtual Extensions.Data.Forms.DataForm ManagedRosterItemUserTemplate
		{
			get {
				return Administration.StandardForms.ManagedRosterAddUserForm;
			}
		}
		
		/// <summary>
		/// Gets a template from the user manager as to how to render a data form used to add a new
		/// group to a managed roster.
		/// </summary>
		public virtual Extensions.Data.Forms.DataForm ManagedRosterItemRoleTemplate
		{
			get {
				return new Extensions.Data.Forms.DataForm();
			}
		}
		
		/// <summary>
		/// Gets the roleType ID associated with a managed roster group member
		/// </summary>
		public virtual int ManagedGroupItemRoleTypeId
		{
			get {
				return -1;
			}
		}
		
		/// <summary>
		/// Gets the roleType ID associated with a managed roster group owner.
		/// </summary>
		public virtual int ManagedGroupOwnerRoleTypeId
		{
			get {
				return -1;
			}
		}
		
		/// <summary>
		/// Gets whether or not the specified role name is a valid group name in the directory
		/// </summary>
		/// <param name="roleName">The distinguished name of the group to check</param>
		/// <returns>A <see cref="bool"/> representing whether or not the provided group name is valid in the specified user store</returns>
		public virtual bool IsValidRoleName(string roleName)
		{
			return true;
		}
		
		/// <summary>
		/// Gets whether or not the specified role exists
		/// </summary>
		/// <param name="roleName">The group name to check</param>
		/// <returns>A <see cref="bool"/> representing whether or not the specified role exists</returns>
		public virtual bool IsValidRole(string roleName)
		{
			// Each check rereads every role from the store and recaches them. The name match is
			// exact and case sensitive.
			string[] existingRoles = this.GetAllRoles();
			foreach (string curRole in existingRoles)
			{
				if (curRole.Equals(roleName))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Extracts the user information required by this user manager
		/// from the submitted form.
		/// </summary>
		/// <param name="submitForm">The submit form the encapsulates the new user information.</param>
		/// <returns>A <see cref="UserInformation"/> representing the user to add to the usermanager</returns>
		/// <exception cref="ArgumentException">Thrown when the submit form contains invalid information</exception>
		public virtual UserInformation ExtractUserInformation(Extensions.Data.Forms.DataSubmit submitForm)
		{
			UserInformation userInfoToAdd = new UserInformation();
			if (submitForm == null)
			{
				throw new ArgumentNullException("submitform");
			}
			else if (submitForm.Fields.Count < 1)
			{
				throw new ArgumentException("Invalid field count on Submit Form");
			}
			else
			{
				foreach (Extensions.Data.DataField field in submitForm.Fields)
				{
					// Only the "jid" and "displayname" fields are read, and a later duplicate
					// overwrites an earlier one. Any other field is ignored.
					if (field.Var.Equals("jid"))
					{
						JabberID jid = null;
						try
						{
							jid = new JabberID(Convert.ToString(field.Value));
						}
						catch (Exception)
						{
							throw new ArgumentException("Invalid JID in submit form");
						}
						// Only bare JIDs are accepted; a JID with a resource is refused.
						if (!jid.IsBareJID())
						{
							throw new ArgumentException("Invalid format for JID in submit form");
						}

						userInfoToAdd.JID = jid;
					}
					if (field.Var.Equals("displayname"))
					{
						string displayName = Convert.ToString(field.Value);
						// Display names are capped at 100 characters. An empty or missing name
						// falls back to the JID's user name below.
						if (displayName.Length > 100)
						{
							throw new ArgumentException("Inavlid Display Name Length");
						}
						else
						{
							userInfoToAdd.FriendlyName = displayName;
						}
					}
				}
				if (userInfoToAdd.JID == null)
				{
					throw new ArgumentException("The required jid field is missing.");
				}
				if (string.IsNullOrEmpty(userInfoToAdd.FriendlyName))
				{
					userInfoToAdd.FriendlyName = userInfoToAdd.JID.UserName;
				}

				userInfoToAdd.LongKeyValues.Clear();
				userInfoToAdd.ShortKeyValues.Clear();
			}
			
			return userInfoToAdd;
		}
		
		#region LoadCache
		protected virtual void LoadCache()
		{
			// Role preloading runs on a pool thread so that Start does not wait for it. Only a
			// failure to queue the work makes Start throw.
			if (!ThreadPool.QueueUserWorkItem(new WaitCallback(LoadCacheThread)))
			{
				throw new ApplicationException("Error starting background thread to pre load groups cache");
			}
		}

		protected virtual void LoadCacheThread(object state)
		{
			DateTime timeA = System.DateTime.Now;
			// Every exception is traced and swallowed, so a failed preload never takes the server
			// down.
			try
			{
				if (ShouldCacheAhead())
					CacheAllGroups();
				else if (WTrace.TraceEnabled)
					WTrace.TraceInfo("Role Caching", myType, "Skipping role read ahead caching. The cache timeout is so low that read ahead caching would have no positive effect on performance.");
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceError("Role Caching", myType, "Error caching all roles ahead of time: {0}", e);
			}
			finally
			{
				DateTime timeB = System.DateTime.Now;
				TimeSpan ts = timeB.Subtract(timeA);
				if (WTrace.TraceEnabled)
					WTrace.TraceInfo("Role Caching", myType, "Caching roles ahead of time took: {0}", ts.Duration());
			}
		}

		protected void CacheAllGroups()
		{
			CacheSetOfGroups(this.GetAllRoles());
		}

		protected void CacheSetOfGroups(string[] groups)
		{
			if (groups != null && groups.Length > 0)
				foreach (String group in groups)
				{
					CacheGroup(group);
					// The short pause between roles gives other threads a turn while a long role
					// list is being preloaded.
					Thread.Sleep(1);
				}
		}

		/// <summary>
		/// An error on one group is traced and the preload moves on to the next group.
		/// </summary>
		protected void CacheGroup(string groupName)
		{
			try
			{
				if (!roleCache.Contains(groupName))
					AddRole(new Role(groupName));
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceError("LDAP Group Caching", myType, "Error caching group {0} ahead of time: {1}", groupName, e);
			}
		}

		protected bool ShouldCacheAhead()
		{
			// The decision is computed once and reused until Start, Resume, Pause or Stop clears
			// readCacheSettings, so a later SetExpirations call takes effect only after one of
			// those.
			if (!readCacheSettings)
			{
				TimeSpan groupCacheExpiration = new TimeSpan(), userCacheExpiration = new TimeSpan();
				// GetExpirations takes the user expiration first and the role expiration second;
				// the local names here are in the opposite order from the call's parameters.
				GetExpirations(ref userCacheExpiration, ref groupCacheExpiration);
				// Read-ahead runs only when both the user and the role expirations are at least
				// one minute; with the default one-millisecond expirations it is skipped. For
				// example, user 5 minutes and role 30 seconds gives false.
				shouldCache = userCacheExpiration.TotalMinutes >= 1 && groupCacheExpiration.TotalMinutes >= 1;
				readCacheSettings = true;
			}

			return shouldCache;
		}
		#endregion

        /// <summary>
        /// Gets the field representing the event for this user manager
        /// </summary>
        private EventHandler<EventArgs<UserManager>> allUsersChanged;
				
		/// <summary>
		/// Gets the field representing the event for all user managers
		/// </summary>
		private static EventHandler<EventArgs<UserManager>> globalAllUsersChanged;


        /// <summary>
        /// Gets the config.
        /// </summary>
        /// <value>The config.</value>
        protected virtual UserManagerConfig Configuration
		{
			get {
				return this._config;
			}
		}
    }
}
