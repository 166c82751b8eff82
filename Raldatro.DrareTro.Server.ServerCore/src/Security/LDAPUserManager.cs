/*
 * Backs the server's user manager with an LDAP directory: it authenticates users, resolves their
 * group roles, and answers user searches and lookups. To authenticate, it finds the user's DN with
 * a filtered search, then binds to the directory as that DN with the given password; roles are
 * attached afterwards. Role membership comes from directory groups, which may be nested, and from
 * configured dynamic groups defined by a member filter. All directory reads go through a
 * connection pool that OnStart creates and OnStop disposes, so OnStart must run before any lookup.
 * Each method checks a connection out and returns it in a finally block. Two synchronized
 * hashtables keyed by lower-cased DN are shared across calls and threads: one maps user DNs to
 * JIDs, the other marks DNs found to be neither a user nor a group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Reflection;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Threading;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Server.ServerCore.Security.Principal;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	/// <summary>
	/// Role-editing and user-editing overrides throw NotImplementedException, so the directory is
	/// read here but not written.
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class LDAPUserManager : UserManager
	{
		#region Private Constants

		private const string DEFAULT_FRIENDLY_NAME = "LDAP User Manager";

		#endregion

		#region Private Fields

		/// <summary>
		/// Type passed to the static trace calls as the source of the message.
		/// </summary>
		private static Type _sharedType = typeof(LDAPUserManager);
		/// <summary>
		/// Created in OnStart and disposed in OnStop; it stays null before start, and any lookup
		/// made then fails on it.
		/// </summary>
		private DirectoryServices.DirectoryEntryPool _connectionPool;
		/// <summary>
		/// Count of dynamic-group caching work items queued but not yet finished; LoadItemThread
		/// decrements it and CacheDynamicGroups polls it.
		/// </summary>
		private volatile int _reloadCounter;
		private object _dynamicGroupLock = new object();

		#endregion

		#region Protected Fields

		/// <summary>
		/// Maps a lower-cased full member DN to the JabberID of the user found there, so
		/// GetGroupUsers can skip the directory for users it has already resolved. Nothing in this
		/// class removes entries.
		/// </summary>
		protected Hashtable _userDNs = Hashtable.Synchronized(new Hashtable());
		/// <summary>
		/// Lower-cased DNs that matched neither the user filter nor a group search; the value is
		/// always null and only the key matters.
		/// </summary>
		protected Hashtable _notUserOrGroupDNs = Hashtable.Synchronized(new Hashtable());

		#endregion

		#region Constructors

		public LDAPUserManager(LDAPUserManagerConfig config)
			: base(DEFAULT_FRIENDLY_NAME, config)
		{
		}

		#endregion

		#region UserManager Methods

		protected override void CreateUserRole(string userKey, string roleKey, string domain)
		{
			throw new NotImplementedException();
		}

		protected override void DeleteUserRole(string userKey, string roleKey, string domain)
		{
			throw new NotImplementedException();
		}

		protected override void SaveUserRole(string userKey, string roleKey)
		{
			throw new NotImplementedException();
		}

		protected override void DeleteRole(string roleKey, string domain)
		{
			throw new NotImplementedException();
		}

		protected override void CreateRole(Role role)
		{
			throw new NotImplementedException();
		}

		protected override void SaveRole(Role role)
		{
			throw new NotImplementedException();
		}

		protected override void DeleteUser(string userKey)
		{
			throw new NotImplementedException();
		}

		protected override void CreateUser(User user)
		{
			throw new NotImplementedException();
		}

		protected override void SaveUser(User user)
		{
			throw new NotImplementedException();
		}

		protected override User LoadUser(JabberID jid)
		{
			throw new NotImplementedException();
		}

		protected override User LoadUser(string userKey)
		{
			throw new NotImplementedException();
		}

		protected override Role LoadRole(string roleKey)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Plain-text authentication goes straight to GetPrincipal, so its SecurityException
		/// behaviour applies here too.
		/// </summary>
		public override IPrincipal AuthUserPlain(JabberID userID, string password)
		{
			return GetPrincipal(userID, password);
		}

		public IPrincipal GetPrincipal(JabberID userID, string password)
		{
			// Rejecting an empty password here keeps it from reaching the bind below, since the
			// LDAP standard treats a simple bind with a name and an empty password as
			// unauthenticated.
			if (password.Equals(string.Empty))
			{
				throw new SecurityException("Invalid user name or password");
			}

			// The catch at the end wraps every failure in this block, including the
			// SecurityExceptions thrown inside it, in a new SecurityException whose message is
			// "Unable to Login User due to error" plus the inner message.
			try
			{
				/* Have to first lookup DN so we can bind */
				string dn = GetUserDN(userID);

				// GetUserDN returns an empty string when no entry matches the user filter and
				// username, so an unknown user is rejected before any bind is tried.
				if (dn.Equals(string.Empty))
				{
					throw new SecurityException("Invalid user name or password");
				}

				// Host, port and SSL setting come from the pool's active options, so the bind
				// follows the pool onto its failover server when that server is the active one.
				// The user's own DN serves both as the entry path and as the bind name.
				var bindOptions = new DirectoryServices.DirectoryConnectionOptions(dn,
											_connectionPool.ActiveConnectionOptions.Host,
											_connectionPool.ActiveConnectionOptions.Port,
											_connectionPool.ActiveConnectionOptions.UseSsl,
											false, dn, password);

				var userDirEntry = new DirectoryServices.DirectoryEntry(bindOptions);

				try
				{

					if (WTrace.TraceEnabled)
					{
						WTrace.TraceVerbose("LDAP Auth", _sharedType, "Attempting to bind to LDAP directory at '{0}' for userID '{1}'",
								bindOptions.LdapUrlWithDn, userID);
					}

					// Searching from the entry makes the bind actually happen; a wrong password
					// surfaces as an exception from FindAll that the outer catch turns into a
					// login rejection.
					var searchEngine = new DirectoryServices.DirectorySearcher(userDirEntry);

					var result = searchEngine.FindAll();

					if (result == null || result.Count == 0)
						throw new SecurityException("Invalid user name or password");
				}
				finally
				{
					// The bound entry carries the user's own credentials, so it is disposed here
					// rather than returned to the shared pool.
					userDirEntry.Dispose();
				}

				//If we got here, bind successful

				var identity = new DrareTroIdentity(userID);
				identity.SetAuthenticated();

				string[] roles = null;


				// Role lookup runs only after a successful bind; any failure here is logged and
				// leaves roles null, so login still succeeds but with no roles.
				try
				{
					UserRoles ur = GetUserRoles(userID);

					roles = ur.Roles.FriendlyNames;
				}
				catch (Exception ex)
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceError("LDAP Auth", _sharedType, "Error looking up roles for user {0}.  " +
								"Authentication has succeeded, but the user may not have the appropriate priveleges on the " +
								"system: {1}", userID.UserName, ex);
					}
					/* If we have an error while trying to find the role, do not fail out, simply don't set any roles on the
                     * user. If you want to force role based access to a site section you need more error management on your own*/
				}

				return new DrareTroPrincipal(identity, roles);
			}
			catch (Exception ex)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceWarning("LDAP Auth", _sharedType, "Reject Login for user {0}: {1}", userID.UserName, ex);
				}
				throw new SecurityException(string.Format("Unable to Login User due to error {0}", ex.Message));
			}

		}

		/// <summary>
		/// Turns each byte into a backslash and two hex digits, then lower-cases the whole string;
		/// for example bytes 0x0A and 0xFF give "\0a\ff". An empty array gives an empty string.
		/// </summary>
		public static string CreateFilterHexStringFromBytes(byte[] bytes)
		{
			StringBuilder sb = new StringBuilder();
			int byteCount = bytes.Length;
			for (int idx = 0; idx < byteCount; idx++)
			{
				sb.AppendFormat(System.Globalization.CultureInfo.CurrentCulture, @"\{0:X2}", bytes[idx]);
			}
			return sb.ToString().ToLower();
		}

		/// <summary>
		/// Replaces the four filter metacharacters with their backslash hex escapes; for example
		/// "a*(b)" becomes "a\2a\28b\29". The backslash is replaced first so the backslashes added
		/// by the later replacements are not escaped a second time.
		/// </summary>
		public static string EscapeLDAPFilterValue(string value)
		{
			value = value.Replace(@"\", @"\5c"); //must be first
			value = value.Replace(@"*", @"\2a");
			value = value.Replace(@"(", @"\28");
			value = value.Replace(@")", @"\29");

			return value;
		}

		/// <summary>
		/// Unlike the other filters in this class, this one puts its own parentheses around
		/// GroupFilter, so the result is "(&amp;(GroupFilter)(nameAttr=*))".
		/// </summary>
		private string BuildGroupFilter()
		{
			return string.Format(@"(&({0})({1}=*))", Configuration.GroupFilter, Configuration.GroupNameAttribute);
		}

		/// <summary>
		/// Makes the same four replacements as EscapeLDAPFilterValue; since the backslash still
		/// comes first, the order gives the same result, e.g. "a\b*" becomes "a\5cb\2a".
		/// </summary>
		public static string EscapeFilterValue(string value)
		{
			string escapedValue = value;
			escapedValue = escapedValue.Replace(@"\", @"\5c");
			escapedValue = escapedValue.Replace(@"(", @"\28");
			escapedValue = escapedValue.Replace(@")", @"\29");
			escapedValue = escapedValue.Replace(@"*", @"\2a");
			return escapedValue;
		}

		/// <summary>
		/// Returns every group name the directory holds that has both a member and a name, followed
		/// by each dynamic group's display name. Directory order is kept and duplicates are
		/// dropped.
		/// </summary>
		protected override string[] ReadAllRoles()
		{
			/* Retrieving all roles at a global level is actually pretty difficult, because in the way we normally look them up
             * groups will have "members" that are DNs pointing to users. But if we try to reverse this process, and just grab all
             * groups and then assign each user to a group... we end up iterating back through the same users over and over,
             * especially if a user is a member of many groups. (We do no caching on user lookups, or DN lookups by design).
             * 
             * Instead, we do a special search for all groups that have both a member attribute and a name attribute
             * and only pull back the group names.
             * */

			var ldap = _connectionPool.CheckOut();


			try
			{
				/*We need to build our group query to perform throughout all of LDAP.  Since we do not know if
                 * our DN will be from different trees, or different branches, we should hit everything from the root
                 */

				string filter = string.Format(@"(&{0}({1}=*)({2}=*))", 
                    Configuration.GroupFilter,
                    EscapeFilterValue(Configuration.GroupMemberAttribute),
                    EscapeFilterValue(Configuration.GroupNameAttribute));
				

				// GroupFilter is inserted as it stands, so the configured value must already carry
				// its own parentheses. The two attribute names are escaped as filter text.
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose("LDAP Groups", MyType, "Reading all security groups by filter \"{0}\" from DN \"{1}\"", filter, ldap.Path);
				}
				// Only the name attribute is requested, which keeps the result small, since member
				// lists can be large.
				DirectoryServices.DirectorySearcher searchEngine = new DirectoryServices.DirectorySearcher(ldap, filter,
										new string[] { Configuration.GroupNameAttribute });

				List<DirectoryServices.DirectorySearchResult> results = searchEngine.FindAll();

				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose("LDAP Groups", MyType, "{0} security groups returned by filter \"{1}\" from DN \"{2}\"", results.Count, filter, ldap.Path);
				}

				/* Build a unique name of all the groups */
				StringCollection groups = new StringCollection();

				foreach (DirectoryServices.DirectorySearchResult result in results)
				{
					if (result.Properties[Configuration.GroupNameAttribute] != null
							&& result.Properties[Configuration.GroupNameAttribute].Count > 0)
					{
						string groupName = GetPropertyValue(Configuration.GroupNameAttribute, result, false);

						// Groups whose name attribute is present but empty are skipped.
						if (groupName.Equals(string.Empty)) continue;

						// A directory group whose name equals a dynamic group's key is skipped
						// here and added back once by the dynamic-group loop below, so no name
						// appears twice.
						if (Configuration.DynamicGroups.Contains(groupName)) continue;

						if (!groups.Contains(groupName))
						{
							groups.Add(groupName);
						}
					}
				}

				/* By design, we manually add the user groups after the fact.  This is mainly because RoleUsers will look for 
                 * the existance of these groups when doing lookups on users, so if we don't include them in the global role
                 * list, none of the users will ever be found in them (due to the earlier skip case)
                 * 
                 * The other expectation of a user manager is that the roles around are used to apply ACL.  We should of course
                 * return roles that are applied to users, but we wish to make sure that user admins can assign based on the
                 * dynamic groups as well */

				foreach (DynamicGroup group in Configuration.DynamicGroups)
				{
					if (!groups.Contains(group.DisplayName))
					{
						groups.Add(group.DisplayName);
					}
				}

				// The copy loop below would also give an empty array; this only returns early.
				if (groups.Count == 0) return new string[0];

				string[] ret = new string[groups.Count];
				for (int i = 0; i < ret.Length; i++)
				{
					string groupName = groups[i];
					ret[i] = groupName;
				}

				return ret;
			}
			finally
			{
				_connectionPool.CheckIn(ldap);
			}

		}

		/// <summary>
		/// The two type ids tag managed-group entries as LDAP roles, both for member entries and
		/// for owner entries.
		/// </summary>
		public override int ManagedGroupItemRoleTypeId { get { return Constants.ManagedGroupMemberType_LDAPRole; } }
		public override int ManagedGroupOwnerRoleTypeId { get { return Constants.ManagedGroupOwnerType_LDAPRole; } }

		#endregion

		#region Managable Overrides

		protected override void OnStart()
		{
			// The pool is built from the primary and failover options before base start runs, so
			// it exists by the time the base class starts using the manager.
			_connectionPool = new DirectoryServices.DirectoryEntryPool(Configuration.BuildPrimaryConnectionOptions(),
																		Configuration.BuildFailoverConnectionOptions(),
																		Configuration.ConnectionPooling);

			base.OnStart();
		}

		protected override void OnStop()
		{
			// The null check lets Stop run even when Start never created the pool.
			if (_connectionPool != null)
			{
				_connectionPool.Dispose();
			}

			base.OnStop();
		}

		#endregion

		/// <summary>
		/// Pre-caching of dynamic groups is best effort: ShouldCacheAhead can skip it, any
		/// exception is only logged, and base.LoadCache runs in every case.
		/// </summary>
		protected override void LoadCache()
		{
			DateTime start = DateTime.Now;

			try
			{
				if (!ShouldCacheAhead())
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceInfo("LDAP Group Caching", MyType, "Skipping dynamic group pre caching. The cache timeout is so low " +
								"that pre caching would have no positive effect on performance.");
					}
				}
				else
				{
					CacheDynamicGroups();

					if (WTrace.TraceEnabled)
					{
						DateTime end = DateTime.Now;
						TimeSpan diff = end.Subtract(start);
						WTrace.TraceInfo("LDAP Group Caching", MyType, "Caching dynamic groups ahead of time took: {0}", diff.Duration());
					}
				}
			}
			catch (Exception ex)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError("LDAP Group Caching", MyType, "Error caching dynamic groups ahead of time: {0}", ex);
				}
			}

			base.LoadCache();
		}

		/// <summary>
		/// Each dynamic group is queued to the thread pool, and then this method polls every 100 ms
		/// until the counter falls back to zero. The groups are therefore cached one after another,
		/// and the wait ends early once the manager enters the Stopping state.
		/// </summary>
		private void CacheDynamicGroups()
		{
			foreach (DynamicGroup group in this.Configuration.DynamicGroups)
			{
				string groupDisplayName = group.DisplayName;

				try
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceInfo("LDAP Group Caching", MyType, "Queueing caching of dynamic group {0} for domain {1} ahead of time", groupDisplayName, Configuration.XMPPDomain);
					}

					// The counter is raised only when the work item was queued. If queueing fails,
					// the counter stays at zero and the wait loop below exits at once.
					bool added = ThreadPool.QueueUserWorkItem(LoadItemThread, new object[] { groupDisplayName });

					if (added)
					{
						lock (this)
						{
							_reloadCounter++;
						}
					}
				}
				catch (Exception ex)
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceError("LDAP Group Caching", MyType, "Error caching group {0} ahead of time: {1}", groupDisplayName, ex);
					}
				}

				while (true)
				{
					// The counter is read without the lock; the volatile field makes each poll see
					// the latest value.
					if (_reloadCounter == 0 || ManageableState.Stopping == ManageableState)
					{
						break;
					}

					Thread.Sleep(100);
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. The state is a one-element object array holding the
		/// group's display name, as built in CacheDynamicGroups.
		/// </summary>
		private void LoadItemThread(object state)
		{
			try
			{
				object[] tuple = (object[])state;
				string groupDisplayName = (string)tuple[0];
				CacheGroup(groupDisplayName);
			}
			catch (Exception ex)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError("LDAP Group Caching", MyType, "Error caching group ahead of time: {0}", ex);
				}
			}
			finally
			{
				// The decrement is in finally so that a failed cast or a failed CacheGroup still
				// releases the waiting loop in CacheDynamicGroups.
				lock (this)
				{
					_reloadCounter--;
				}
			}
		}

		/// <summary>
		/// Both configured pieces are inserted as they stand and must be parenthesized; the result
		/// matches entries that are users and also meet the dynamic group's member filter.
		/// </summary>
		private string GetUserAndMemberFilter(DynamicGroup group)
		{
			return string.Format(@"(&{0}{1})", Configuration.UserFilter, group.MemberFilter);
		}

		#region Ldap Utilities

		/// <summary>
		/// Reads one attribute from a search result as text, returning an empty string when the
		/// attribute is absent or its first value is null. With allowMultiples, non-null values are
		/// joined with "; ", e.g. "a","b" gives "a; b"; a null last value leaves a trailing "; ".
		/// </summary>
		public static string GetPropertyValue(string propertyName, DirectoryServices.DirectorySearchResult result, bool allowMultiples)
		{
			if (result.Properties.Contains(propertyName))
			{
				DirectoryServices.Property prop = result.Properties[propertyName];

				// This tests the count of the whole property collection, not the number of values
				// in the attribute; the single-value branch checks prop.Count itself.
				if (result.Properties.Count > 0)
				{
					if (allowMultiples)
					{
						StringBuilder ret = new StringBuilder();

						int count = prop.Count;
						for (int i = 0; i < count; i++)
						{
							if (prop[i] != null)
							{
								if (i == (prop.Count - 1))
								{
									ret.Append(prop[i].ToString());

								}
								else
								{
									ret.AppendFormat("{0}; ", prop[i].ToString());
								}
							}
						}

						return ret.ToString();
					}
					else
					{
						if (prop.Count > 0)
						{
							object firstValue = prop[0];
							if (firstValue != null)
							{
								return firstValue.ToString();
							}
						}
					}
				}
			}

			return string.Empty;
		}
		/// <summary>
		/// Same logic as the search-result overload, but reads the attribute from a directory
		/// entry.
		/// </summary>
		public static string GetPropertyValue(string propertyName, DirectoryServices.DirectoryEntry entry, bool allowMultiples)
		{
			if (entry.Properties.Contains(propertyName))
			{
				DirectoryServices.Property prop = entry.Properties[propertyName];

				if (entry.Properties.Count > 0)
				{
					if (allowMultiples)
					{
						StringBuilder ret = new StringBuilder();

						int count = prop.Count;
						for (int i = 0; i < count; i++)
						{
							if (prop[i] != null)
							{
								if (i == (prop.Count - 1))
								{
									ret.Append(prop[i].ToString());

								}
								else
								{
									ret.AppendFormat("{0}; ", prop[i].ToString());
								}
							}
						}

						return ret.ToString();
					}
					else
					{
						if (prop.Count > 0)
						{
							object firstValue = prop[0];
							if (firstValue != null)
							{
								return firstValue.ToString();
							}
						}
					}
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns the value at the given position in a multi-valued attribute. Any exception, such
		/// as an index past the end, yields an empty string, as do an absent attribute and a null
		/// value.
		/// </summary>
		public static string GetPropertyValue(string propertyName, DirectoryServices.DirectoryEntry entry, int index)
		{
			try
			{
				if (entry.Properties.Contains(propertyName))
				{
					DirectoryServices.Property prop = entry.Properties[propertyName];
					object value = prop[index];
					if (value != null)
					{
						return value.ToString();
					}
				}
			}
			catch (Exception)
			{
				return string.Empty;
			}

			return string.Empty;
		}


		#endregion

		/// <summary>
		/// Dynamic groups are resolved by a single user search with the group's member filter.
		/// Directory groups are resolved by finding the group by name and walking its member DNs.
		/// An unknown role name gives an empty RoleUsers.
		/// </summary>
		protected override RoleUsers LoadRoleUsers(string roleKey, string domain)
		{
			bool isDynamic = Configuration.DynamicGroups.Contains(roleKey);

			RoleUsers members = new RoleUsers(roleKey);
			var ldap = _connectionPool.CheckOut();

			try
			{
				if (isDynamic)
				{
					DynamicGroup group = Configuration.DynamicGroups[roleKey];

					DirectoryServices.DirectorySearcher searchEngine = new DirectoryServices.DirectorySearcher(
														ldap,
														GetUserAndMemberFilter(group), GetUserProperties());
													

					List<DirectoryServices.DirectorySearchResult> results = searchEngine.FindAll();

					foreach (DirectoryServices.DirectorySearchResult result in results)
					{
						User user = BuildUserFromResult(result, domain);
						// Users are added by key without a prior check; the directory-group path
						// below checks ContainsKey first.
						members.Users.Add(user.Key, user);
					}
				}
				else
				{

					// The group must have at least one member value to match. Only the first
					// matching group is walked if several share the name.
					string filter = string.Format(@"(&{0}({1}={2})({3}=*))", Configuration.GroupFilter, EscapeLDAPFilterValue(Configuration.GroupNameAttribute), EscapeLDAPFilterValue(roleKey), EscapeLDAPFilterValue(Configuration.GroupMemberAttribute));


					string[] attributes = new string[] { Configuration.GroupMemberAttribute };

					DirectoryServices.DirectorySearcher searchEngine = new DirectoryServices.DirectorySearcher(
														ldap,
														filter, attributes);

					List<DirectoryServices.DirectorySearchResult> results = searchEngine.FindAll();

					if (results.Count > 0)
					{
						DirectoryServices.DirectorySearchResult result = results[0];

						DirectoryServices.DirectoryEntry entry = result.DirectoryEntry;

						// A fresh traversal set per call keeps nested groups from being walked
						// twice and breaks membership cycles.
						var tree = new System.Collections.Specialized.StringDictionary();
						GetGroupUsers(ldap, entry, members, domain, tree);
					}
				}
			}
			finally
			{
				_connectionPool.CheckIn(ldap);
			}

			return members;
		}

		/// <summary>
		/// Walks one group's member values, adding users to members and, when GroupRecurse is on,
		/// descending into nested groups. groupsTraversed is keyed by entry path and shared across
		/// the whole recursion.
		/// </summary>
		private void GetGroupUsers(DirectoryServices.DirectoryEntry rootEntry,
									DirectoryServices.DirectoryEntry groupEntry,
									RoleUsers members, string xmppDomain, System.Collections.Specialized.StringDictionary groupsTraversed)
		{
			if (groupEntry == null) return;

			if (groupsTraversed.ContainsKey(groupEntry.Path))
			{
				return;
			}
			else
			{
				groupsTraversed.Add(groupEntry.Path, null);
			}

			// An entry with no member attribute has nothing to add.
			if (groupEntry.Properties[Configuration.GroupMemberAttribute] == null)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose("ldap", _sharedType, "Group {0} does not have any members. Ignoring.", groupEntry.Dn);
				}
				return;
			}

			int memberCount = groupEntry.Properties[Configuration.GroupMemberAttribute].Count;

			for (int i = 0; i < memberCount; i++)
			{
				// Member values may be stored in relative form; the configuration expands each one
				// to a full DN before it is used as a cache key or an entry path.
				string memberDN = Configuration.GetGroupMemberFullDN(
						GetPropertyValue(Configuration.GroupMemberAttribute, groupEntry, i));

				// A cache hit skips the directory entirely and loads the user by the key built
				// from the remembered JID.
				if (_userDNs.Contains(memberDN.ToLower()))
				{

					JabberID jid = (JabberID)_userDNs[memberDN.ToLower()];

					User user = GetUser(User.MakeKey(jid));

					if (!members.Users.ContainsKey(user.Key))
					{
						members.Users.Add(user.Key, user);
					}
				}
				else if (!_notUserOrGroupDNs.Contains(memberDN.ToLower()))
				{
					/* Since the DNs don't contain the type, have to guess that groupmembers are either users or groups */
					DirectoryServices.DirectoryEntry memberEntry = new DirectoryServices.DirectoryEntry(rootEntry, memberDN);

					DirectoryServices.DirectorySearcher searchEngine =
						   new DirectoryServices.DirectorySearcher(memberEntry, Configuration.UserFilter, GetUserProperties(),
											DirectoryServices.SearchScope.Base);

					List<DirectoryServices.DirectorySearchResult> results = searchEngine.FindAll();

					if (results.Count > 0)
					{
						User user = BuildUserFromResult(results[0], xmppDomain);

						// The user is registered with the base manager and its DN is cached, so
						// later group walks resolve it without a search.
						AddUser(user);
						_userDNs[memberDN.ToLower()] = user.JID;

						if (!members.Users.ContainsKey(user.Key))
						{
							members.Users.Add(user.Key, user);
						}
					}
					/* otherwise, they are probably more groups. Recurse into group members. */
					else if (Configuration.GroupRecurse)
					{
						// Searches one level below the member entry with the group filter, and
						// recurses into the first match only.
						DirectoryServices.DirectorySearcher siteSearchEngine =
								new DirectoryServices.DirectorySearcher(memberEntry, Configuration.GroupFilter,
													new string[] { Configuration.GroupMemberAttribute }, DirectoryServices.SearchScope.OneLevel);

						List<DirectoryServices.DirectorySearchResult> siteConnResults =
								siteSearchEngine.FindAll();

						if (siteConnResults.Count > 0)
						{
							DirectoryServices.DirectoryEntry entry = siteConnResults[0].DirectoryEntry;

							if (WTrace.TraceEnabled)
							{
								WTrace.TraceVerbose("ldap", _sharedType, "Recursing to group at Dn '{0}'. Root Dn: '{1}'. Members so far: '{2}', XmppDomain: {3}, groupsTraversed: {4}",
										entry.Dn, rootEntry.Dn, members.Users.Count, xmppDomain, groupsTraversed.Count);
							}

							GetGroupUsers(rootEntry, entry, members, xmppDomain, groupsTraversed);
						}
						else
						{
							// The DN is remembered as neither a user nor a group only on this
							// path; with GroupRecurse off, such DNs are searched again on every
							// walk.
							_notUserOrGroupDNs[memberDN.ToLower()] = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks upward from a group: it finds the groups that list groupDN as a member, adds each
		/// new name to memberOf, and repeats from that group's DN. groupsTraversed stops cycles
		/// between groups.
		/// </summary>
		private void GetGroupReverseMembership(DirectoryServices.DirectoryEntry rootEntry,
				string groupDN,
				UserRoles memberOf, string xmppDomain, System.Collections.Specialized.StringDictionary groupsTraversed)
		{
			/* groups are recursive, so we make sure we don't put an endless loop in*/
			if (groupsTraversed.ContainsKey(groupDN))
			{
				return;
			}
			else
			{
				groupsTraversed.Add(groupDN, null);
			}

			// The member attribute holds DNs in the configured relative form, so groupDN is
			// converted before being escaped into the filter.
			string filter = string.Format(@"(&{0}({1}={2}))", Configuration.GroupFilter, EscapeLDAPFilterValue(Configuration.GroupMemberAttribute), EscapeLDAPFilterValue(Configuration.GetGroupMemberRelativeDN(groupDN)));

			DirectoryServices.DirectorySearcher siteSearchEngine =
					new DirectoryServices.DirectorySearcher(rootEntry, filter,
										new[] { Configuration.GroupNameAttribute });

			List<DirectoryServices.DirectorySearchResult> results = siteSearchEngine.FindAll();

			foreach (DirectoryServices.DirectorySearchResult result in results)
			{
				string groupName = GetPropertyValue(Configuration.GroupNameAttribute, result, false);

				// A group whose name is already present is not walked again, which also ends the
				// recursion along that branch.
				if (!memberOf.Roles.ContainsKey(groupName))
				{
					memberOf.Roles.Add(groupName, new Role(groupName, xmppDomain));

					if (!groupsTraversed.ContainsKey(result.Dn))
					{
						GetGroupReverseMembership(rootEntry, result.Dn, memberOf, xmppDomain, groupsTraversed);
					}
				}
			}
		}

		/// <summary>
		/// Builds the list of attributes requested for users: the five standard attributes, then
		/// the configured extra fields. BuildUserFromResult and BuildUserFromDirectoryEntry read
		/// the standard five.
		/// </summary>
		private string[] GetUserProperties()
		{
			ArrayList lookups = new ArrayList();
			lookups.AddRange(new[] { Configuration.UserLastNameAttribute, 
									Configuration.UserFirstNameAttribute, 
									Configuration.UsernameAttribute,
									Configuration.UserTelephoneAttribute, 
									Configuration.UserEmailAttribute});

			lookups.AddRange(Configuration.UserDirectoryConfig.Fields.ToArray());
			/* If we add extra fields here we should add support in the two BuildUserFromResults appropriately. */

			return (string[])lookups.ToArray(typeof(string));
		}

		/// <summary>
		/// An empty DN gives a role set with no roles. Otherwise dynamic groups are tested by
		/// loading each one's member list and checking for the key. Direct groups then come from
		/// one member search, and their parent groups come from the reverse walk.
		/// </summary>
		private UserRoles LoadUserRoles(string userKey, string userDN, string domain)
		{
			UserRoles roles = new UserRoles(userKey);

			if (!string.IsNullOrEmpty(userDN))
			{
				foreach (DynamicGroup g in Configuration.DynamicGroups)
				{
					// This loads each dynamic group's full member list through GetRoleUsers, so
					// its cost grows with the size of the groups.
					RoleUsers users = GetRoleUsers(g.DisplayName, domain);

					if (users.Users.ContainsKey(userKey))
					{
						if (WTrace.TraceEnabled)
						{
							WTrace.TraceVerbose("User Roles", MyType, "User {0} is in dynamic group {1}", userKey, g.DisplayName);
						}
						var role = new Role(g.DisplayName, domain);
						roles.Roles.Add(role.Key, role);
					}
					else
					{
						if (WTrace.TraceEnabled)
						{
							WTrace.TraceVerbose("User Roles", MyType, "User {0} is NOT in dynamic group {1}", userKey, g.DisplayName);
						}
					}
				}

				DirectoryServices.DirectoryEntry ldap = _connectionPool.CheckOut();

				try
				{
					/* You have to escape the delimiters, please don't delete this, I think a comment makes
                     * it more obvious */

					string filter = string.Format(@"(&{0}({1}={2}))", Configuration.GroupFilter, EscapeLDAPFilterValue(Configuration.GroupMemberAttribute), EscapeLDAPFilterValue(Configuration.GetGroupMemberRelativeDN(userDN)));

					DirectoryServices.DirectorySearcher searchEngine = new DirectoryServices.DirectorySearcher(ldap,
											filter, new[] { Configuration.GroupNameAttribute });

					List<DirectoryServices.DirectorySearchResult> results = searchEngine.FindAll();

					// One traversal set is shared by all direct groups, so a parent group
					// reachable from several of them is walked only once.
					StringDictionary groupsTraversed = new StringDictionary();

					foreach (DirectoryServices.DirectorySearchResult result in results)
					{
						string groupName = GetPropertyValue(Configuration.GroupNameAttribute, result, false);

						if (!(groupName.Equals(string.Empty)) && !roles.Roles.ContainsKey(groupName))
						{
							var role = new Role(groupName, domain);
							roles.Roles.Add(role.Key, role);

							if (Configuration.GroupRecurse)
							{
								GetGroupReverseMembership(ldap, result.Dn, roles, domain, groupsTraversed);
							}
						}

					}
				}
				finally
				{
					_connectionPool.CheckIn(ldap);
				}
			}
			return roles;
		}

		/* Special Case, same as UserManager version. We use the non adapter old approach */
		protected UserRoles LoadUserRoles(JabberID userID)
		{
			// The user's key, DN and server form the arguments, so the JID's server becomes the
			// domain for every role created.
			return LoadUserRoles(User.MakeKey(userID), GetUserDN(userID), userID.Server);
		}

		/* Special Case, same as UserManager version. We use the non adapter old approach */
		protected override UserRoles LoadUserRoles(string userKey, string domain)
		{
			// The domain argument is not used; the JID rebuilt from the key supplies the domain
			// through its server part.
			var jid = new JabberID(userKey);
			return LoadUserRoles(jid);
		}

		/// <summary>
		/// Returns the DN of the first entry that matches the user filter and username, or an empty
		/// string. For user1 with username attribute uid and user filter "(objectClass=person)",
		/// the filter is "(&amp;(objectClass=person)(uid=user1))".
		/// </summary>
		protected virtual string GetUserDN(JabberID userID)
		{
			var ldap = _connectionPool.CheckOut();

			try
			{
				/* You have to escape the delimiters, please don't delete this, I think a comment makes
                 * it more obvious */

				string filter = string.Format(@"(&{0}({1}={2}))", Configuration.UserFilter, 
					EscapeLDAPFilterValue(Configuration.UsernameAttribute), EscapeLDAPFilterValue(JabberID.UnescapeNode(userID.UserName)));


				DirectoryServices.DirectorySearcher searchEngine = new DirectoryServices.DirectorySearcher(ldap,
										filter, new[] { Configuration.UsernameAttribute });

				List<DirectoryServices.DirectorySearchResult> results = searchEngine.FindAll();

				foreach (DirectoryServices.DirectorySearchResult result in results)
				{
					return result.Dn;
				}

			}
			finally
			{
				_connectionPool.CheckIn(ldap);
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns null when no directory entry matches. Otherwise it checks out a pooled entry
		/// bound at the user's DN, loads only the user attributes, and builds the User from them.
		/// </summary>
		protected override User BuildUserData(JabberID userID)
		{
			string userDN = GetUserDN(userID);

			if (userDN.Equals(string.Empty)) return null;

			DirectoryServices.DirectoryEntry user = _connectionPool.CheckOut(userDN);

			try
			{
				user.RefreshCache(GetUserProperties());
				return BuildUserFromDirectoryEntry(user, userID.Server);
			}
			finally
			{
				_connectionPool.CheckIn(user);
			}
		}

		/// <summary>
		/// UserDisplayMask takes the first name as {0} and the last name as {1}; a mask of "{1},
		/// {0}" with First and Last gives "Last, First". A missing attribute becomes an empty
		/// string in the output.
		/// </summary>
		private string BuildUserDisplayName(DirectoryServices.DirectoryEntry entry)
		{
			string firstName =
					GetPropertyValue(Configuration.UserFirstNameAttribute, entry, false);

			string lastName =
					GetPropertyValue(Configuration.UserLastNameAttribute, entry, false);

			return string.Format(Configuration.UserDisplayMask, firstName, lastName);
		}

		private string BuildUserDisplayName(DirectoryServices.DirectorySearchResult result)
		{
			string firstName =
					GetPropertyValue(Configuration.UserFirstNameAttribute, result, false);

			string lastName =
					GetPropertyValue(Configuration.UserLastNameAttribute, result, false);

			return string.Format(Configuration.UserDisplayMask, firstName, lastName);
		}

		/// <summary>
		/// The directory username is escaped into a JID node on the given XMPP domain with an empty
		/// resource. Phone and email keep every value, joined with "; ".
		/// </summary>
		private User BuildUserFromResult(DirectoryServices.DirectorySearchResult result, string xmppDomain)
		{
			string displayName = BuildUserDisplayName(result);
			string username = JabberID.EscapeNode(GetPropertyValue(Configuration.UsernameAttribute, result, false));
			var userjid = new JabberID(username, xmppDomain, string.Empty);
			string telephone =
					GetPropertyValue(Configuration.UserTelephoneAttribute, result, true);
			string email = GetPropertyValue(Configuration.UserEmailAttribute, result, true);
			return new User(userjid, displayName, telephone, email);
		}

		private User BuildUserFromDirectoryEntry(DirectoryServices.DirectoryEntry entry, string xmppDomain)
		{
			string displayName = BuildUserDisplayName(entry);
			string username = JabberID.EscapeNode(GetPropertyValue(Configuration.UsernameAttribute, entry, false));
			var userjid = new JabberID(username, xmppDomain, string.Empty);
			string telephone =
					GetPropertyValue(Configuration.UserTelephoneAttribute, entry, true);
			string email = GetPropertyValue(Configuration.UserEmailAttribute, entry, true);
			return new User(userjid, displayName, telephone, email);
		}

		/// <summary>
		/// Returns a one-row table of jid and display name when the user is known and has a
		/// non-empty friendly name, and an empty table otherwise.
		/// </summary>
		public override DataSet GetUserDataset(JabberID userID)
		{
			DataSet ds = new DataSet("User Search");
			ds.Tables.Add(new DataTable("Users"));
			ds.Tables[0].Columns.Add("jid");
			ds.Tables[0].Columns.Add("DisplayName");

			string displayName = string.Empty;
			User user;
			if (TryGetUser(User.MakeKey(userID), out user))
			{
				displayName = user.FriendlyName;
			}

			if (!String.IsNullOrEmpty(displayName))
			{
				ds.Tables[0].Rows.Add(userID.ToString(), displayName);
			}

			return ds;
		}

		/// <summary>
		/// The four fixed fields come first, in the same order as the fixed columns of
		/// GetUsersDataset, followed by one text field for each configured directory attribute.
		/// </summary>
		public override DataFields GetUserFieldDefinitions()
		{
			DataFields ret = new DataFields();
			ret.Add(DataFieldTypeEnum.JidSingle, "jid", false, "User ID");
			ret.Add(DataFieldTypeEnum.Text, "DisplayName", false, "Full Name");
			ret.Add(DataFieldTypeEnum.Text, "Phone", false, "Phone Number");
			ret.Add(DataFieldTypeEnum.Text, "Email", false, "Email");

			int count = Configuration.UserDirectoryConfig.Fields.Count;

			for (int i = 0; i < count; i++)
			{
				var field = Configuration.UserDirectoryConfig.Fields[i];

				ret.Add(DataFieldTypeEnum.Text, field.AttributeName, false, field.DisplayName, field.Description);
			}

			return ret;
		}


		public override DataResult GetUsers(SessionManager sm, DataSubmit submitForm,
								long requestingSocketID, string searchDomain, int maxRecords, int pageSize, int pageNumber)
		{
			var ds = GetUsersDataset(sm, submitForm, requestingSocketID, searchDomain, maxRecords, pageSize, pageNumber);
			try
			{
				// The dataset is disposed in finally, once it has been parsed into a DataResult,
				// whether or not parsing succeeds.
				return Administration.Data.DataResultHelper.Parse(ds, GetUserFieldDefinitions());
			}
			finally
			{
				ds.Dispose();
			}
		}

		public override DataSet GetUsersDataset(SessionManager sm, DataSubmit submitForm,
				long requestingSocketID, string searchDomain, int maxRecords, int pageSize, int pageNumber)
		{
			// A negative limit becomes 0, and 0 means no cap in the role branch below.
			if (maxRecords < 0) maxRecords = 0;

			DataSet ret = new DataSet();
			ret.Tables.Add(new DataTable("Users"));
			ret.Tables[0].Columns.Add("jid");
			ret.Tables[0].Columns.Add("DisplayName");
			ret.Tables[0].Columns.Add("Phone");
			ret.Tables[0].Columns.Add("Email");


			int count = Configuration.UserDirectoryConfig.Fields.Count;

			for (int i = 0; i < count; i++)
			{
				var field = Configuration.UserDirectoryConfig.Fields[i];
				ret.Tables[0].Columns.Add(field.AttributeName);
			}



			string firstName = string.Empty;
			string lastName = string.Empty;
			string username = string.Empty;

			// A non-empty role field takes precedence: the name and attribute fields are then
			// ignored and the role's members are listed.
			if (submitForm.Fields.Contains("role") && !Convert.ToString(submitForm.Fields["role"].Value).Equals(string.Empty))
			{
				RoleUsers users =
				  GetRoleUsers(Convert.ToString(submitForm.Fields["role"].Value), searchDomain);

				int i = 0;
				foreach (User user in users.Users.Values)
				{
					i++;
					// The counter rises before the test, so a limit of 2 stops on the third user
					// and leaves two rows.
					if (maxRecords > 0 && i > maxRecords) break;

					var row = new ArrayList();
					row.AddRange(new object[] {user.JID.ToString(), user.FriendlyName, user.Phone,
									user.Email});

					ret.Tables[0].Rows.Add(row.ToArray());
				}
			}
			else
			{
				if (submitForm.Fields.Contains("firstName") && !Convert.ToString(submitForm.Fields["firstName"].Value).Equals(string.Empty))
				{
					// Each search term becomes an escaped substring match; with first-name
					// attribute givenName, "an*" becomes "(givenName=*an\2a*)".
					firstName = string.Format(@"({0}=*{1}*)", EscapeLDAPFilterValue(Configuration.UserFirstNameAttribute),
						EscapeLDAPFilterValue(Convert.ToString(submitForm.Fields["firstName"].Value)));
				}

				if (submitForm.Fields.Contains("lastName") && !Convert.ToString(submitForm.Fields["lastName"].Value).Equals(string.Empty))
				{
					lastName = string.Format(@"({0}=*{1}*)", EscapeLDAPFilterValue(Configuration.UserLastNameAttribute),
						EscapeLDAPFilterValue(Convert.ToString(submitForm.Fields["lastName"].Value)));
				}

				if (submitForm.Fields.Contains("userName") && !Convert.ToString(submitForm.Fields["userName"].Value).Equals(string.Empty))
				{
					username = string.Format(@"({0}=*{1}*)", EscapeLDAPFilterValue(Configuration.UsernameAttribute),
						EscapeLDAPFilterValue(JabberID.UnescapeNode(Convert.ToString(submitForm.Fields["userName"].Value))));
				}

				var searchFieldFilters = new StringBuilder();

				count = Configuration.UserDirectoryConfig.Fields.Count;

				for (int i = 0; i < count; i++)
				{
					var field = Configuration.UserDirectoryConfig.Fields[i];

					// Configured fields take part in the filter only when marked searchable and
					// given a non-empty value. The form field is found by the attribute name,
					// matching GetUserSearchForm.
					if (field.Searchable && submitForm.Fields.Contains(field.AttributeName)
						&& !Convert.ToString(submitForm.Fields[field.AttributeName].Value).Equals(string.Empty))
					{
						searchFieldFilters.AppendFormat(@"({0}=*{1}*)", EscapeLDAPFilterValue(field.AttributeName),
								EscapeLDAPFilterValue(Convert.ToString(submitForm.Fields[field.AttributeName].Value)));
					}
				}


				string filter = null;
				// Empty terms contribute nothing, so a blank form gives "(&UserFilter)", which
				// matches every entry the user filter matches.
				filter = string.Format(@"(&{0}{1}{2}{3}{4})", Configuration.UserFilter, firstName, lastName,
									username, searchFieldFilters.ToString());

				var ldap = _connectionPool.CheckOut();

				try
				{
					DirectoryServices.DirectorySearcher searchEngine = new DirectoryServices.DirectorySearcher(ldap, filter, GetUserProperties());

					List<DirectoryServices.DirectorySearchResult> results = null;

					// The limit left by the check at the top of the method is passed to the
					// searcher as its size limit.
					searchEngine.SizeLimit = maxRecords;

					results = searchEngine.FindAll();


					foreach (DirectoryServices.DirectorySearchResult result in results)
					{
						var user = BuildUserFromResult(result, searchDomain);
						var row = new ArrayList();
						row.AddRange(new object[] {user.JID.ToString(), user.FriendlyName, user.Phone,
									user.Email});

						ret.Tables[0].Rows.Add(row.ToArray());
					}
				}
				finally
				{
					_connectionPool.CheckIn(ldap);
				}
			}

			return ret;
		}

		public override DataForm GetUserSearchForm(SessionManager sm, DataForm dataForm,
				long requestingSocketID, string searchDomain)
		{
			// The first option is "All" with an empty value, which GetUsersDataset treats as no
			// role; the remaining roles are sorted before being listed.
			ListOptions roles = new ListOptions();

			string[] allRoles = GetAllRoles();

			roles.Add("All", string.Empty);

			if (allRoles != null)
			{
				Array.Sort(allRoles);

				int length = allRoles.Length;
				for (int i = 0; i < length; i++)
				{
					roles.Add(allRoles[i], allRoles[i]);
				}
			}

			ListSingleField groupFilter = new ListSingleField("Group", "role", false, string.Empty, roles,
									"Search for Users in a group.");
			TextSingleField userName = new TextSingleField("User Name", "userName", false, string.Empty,
									"User Name to Search for.");
			TextSingleField firstName = new TextSingleField("First Name", "firstName", false, string.Empty,
									"First Name to Search for.");
			TextSingleField lastName = new TextSingleField("Last Name", "lastName", false, string.Empty,
									"Last Name to Search for.");
			// Fields are added to a clone, not to the form passed in. The variable names "role",
			// "userName", "firstName" and "lastName" are the keys GetUsersDataset reads.
			DataForm ret = (DataForm)dataForm.Clone();
			ret.Fields.Add(new FixedField("Group Search", "groupSearch", false, "Group Search", "Search for users by their group membership. If a group is chosen the other search fields are ignored."));
			ret.Fields.Add(groupFilter);
			ret.Fields.Add(new FixedField("User Information Search", "userInfoSearch", false, "User Information Search", "Search for users by their information. If a group is chosen above these fields are ignored."));
			ret.Fields.Add(userName);
			ret.Fields.Add(firstName);
			ret.Fields.Add(lastName);

			int count = Configuration.UserDirectoryConfig.Fields.Count;

			for (int i = 0; i < count; i++)
			{
				var field = Configuration.UserDirectoryConfig.Fields[i];

				// Only searchable configured fields get an input, named by attribute name so
				// GetUsersDataset can find them.
				if (field.Searchable)
				{
					var xtnField = new TextSingleField(
							field.DisplayName, field.AttributeName, false, string.Empty, field.Description);
					ret.Fields.Add(xtnField);
				}

			}

			return ret;
		}



		/// <summary>
		/// Null until OnStart has run.
		/// </summary>
		public DirectoryServices.DirectoryEntryPool ConnectionPool
		{
			get { return _connectionPool; }
		}

		/// <summary>
		/// The base configuration is cast with "as", so this is null if the manager was given a
		/// different configuration type.
		/// </summary>
		protected LDAPUserManagerConfig Configuration
		{
			get { return base.Configuration as LDAPUserManagerConfig; }
		}
	}
}
