namespace Raldatro.DrareTro.Server.ServerCore.ManagedRosters
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Threading;

	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Server.ServerCore.Data;
	using Raldatro.DrareTro.Server.ServerCore.MessageRouting;
	using Raldatro.DrareTro.Server.ServerCore.Security;
	using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers;
	using Raldatro.DrareTro.Server.ServerCore.Data;
	using Raldatro.DrareTro.Core.IQ.Roster;
	using Raldatro.DrareTro.Core.Message;
	using Raldatro.DrareTro.Core.Presence;


	using Raldatro.Trace;
	using Raldatro.DrareTro.Core;

	/// <summary>
	/// This class provides all external code with visibility into the Managed Roster Cache.  The
	/// Managed Roster Cache contains sets of relationships between JIDs and assigned Managed
	/// Groups that dictate the broadcast and managed rosters that the JIDs have access to.  In
	/// general, there are sets of dictionaries that allow the cache to store JID-to-Managed Roster
	/// mappings.  These dictionaries are loaded with entries and unloaded from entries as a result
	/// of call from the Managed Roster Administration interface.
	/// </summary>
	[Traceable(TraceLevel.Medium)]
	public sealed class ManagedRosterCache 
	{	// constructors
		static ManagedRosterCache()
		{
			// Populate data sets for JIDToRosterIDMapping and ManagedRosterOwnerMapping 
			_JIDToRosterIDMapping		= new JIDToManagedRosterMapping();
			_ManagedRosterOwnerMapping	= new ManagedRosterIDToOwningJIDMapping();
			_managedRosters				= new ManagedRosterCollection();
			_uniqueRosterRoles			= new Dictionary<string, List<string>>();

			PopulateOwnerCache();

			// Setup performance counters
			_rendersPerSecond			= ServerPerformanceMonitors.Instance.GetPerformanceCounter("Managed Roster Renders / Sec");
			_renderingLatency			= ServerPerformanceMonitors.Instance.GetPerformanceCounter("Average Managed Roster Latency");
			_renderingLatencyBase		= ServerPerformanceMonitors.Instance.GetPerformanceCounter("Average Managed Roster Latency Base");
			_presenceRendersPerSecond	= ServerPerformanceMonitors.Instance.GetPerformanceCounter("Managed Presence Subscription Renders / Sec");
			_presenceRenderingLatency	= ServerPerformanceMonitors.Instance.GetPerformanceCounter("Managed Presence Latency");
			_presenceRenderingLatencyBase = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Managed Presence Latency Base");
		}

		// statics
		private static JIDToManagedRosterMapping _JIDToRosterIDMapping;
		private static ManagedRosterIDToOwningJIDMapping _ManagedRosterOwnerMapping;
		private static ManagedRosterCollection _managedRosters;
		private static Dictionary<string, List<string>> _uniqueRosterRoles;

		private static Type _myType = typeof(ManagedRosterCache);

		// performance counters
		private static SafePerformanceCounter _rendersPerSecond;
		private static SafePerformanceCounter _renderingLatency;
		private static SafePerformanceCounter _renderingLatencyBase;
		private static SafePerformanceCounter _presenceRendersPerSecond;
		private static SafePerformanceCounter _presenceRenderingLatency;
		private static SafePerformanceCounter _presenceRenderingLatencyBase;

		/// <summary>
		/// This method attempts to find all users on the server that should
		/// receive a presence update broadcast because the user's personal managed
		/// groups are set up for presence group subscriptions
		/// </summary>
		/// <param name="targetJID">The JID whose presence is updated</param>
		/// <param name="SM">The Session Manager for the Manager Groups</param>
		/// <returns>An array of JID's to deliver the presence broadcast to</returns>
		public static List<JabberID> GetUsersForPresenceBroadcast(JabberID targetJID, SessionManager SM, DataSet cachedInformation)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Roster Cache", _myType, "Getting Users for Presence Broadcast. Target is '{0}'", targetJID);
			}
			long startTime = ServerPerformanceMonitors.QueryPerformanceCounter();
			List<JabberID> results = new List<JabberID>();

			// array of managed groups that this user is either a member of
			// or indirectly a member of by virtue of a role
			int[] affectedManagedGroups = GetRostersOfWhichUserIsAMember(targetJID, SM, cachedInformation);
			List<int> findScope = new List<int>();
			Security.UserManager userMan = SM.GetUserManager(targetJID.Server);
			ManagedRosterIDToOwningJIDMapping.ConcreteRosterOwners rosterOwners;
			foreach (int groupID in affectedManagedGroups)
			{
				rosterOwners = _ManagedRosterOwnerMapping.LookupRosterOwners(groupID, true, findScope);
				foreach (JabberID user in rosterOwners.OwningJID)
				{
					if (!results.Contains(user))
					{
						results.Add(user);
					}
				}
				foreach (string role in rosterOwners.OwningRoles)
				{
					RoleUsers users = userMan.GetRoleUsers(role, targetJID.Server);
					foreach (User user in users.Users.Values)
					{
						if (!results.Contains(user.JID))
						{
							results.Add(user.JID);
						}
					}
				}
			}
			// collect performance counters
			_presenceRendersPerSecond.Increment();

			// calculate rendering time
			long endTime = ServerPerformanceMonitors.QueryPerformanceCounter();
			long renderingTime = endTime - startTime;

			_presenceRenderingLatency.IncrementBy(renderingTime);
			_presenceRenderingLatencyBase.Increment();

			return results;
		}

		/// <summary>
		/// This method will return the list of all Managed Roster ID's that the JabberID
		/// exists as a member, either directly or through a role.
		/// </summary>
		/// <param name="targetJID">The JID used to determine membership</param>
		/// <returns>A collection of resulting Managed Roster IDs</returns>
		private static int[] GetRostersOfWhichUserIsAMember(JabberID targetJID, SessionManager SM, DataSet cachedInformation)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Roster Cache", _myType, "Getting Rosters for user member '{0}'", targetJID);
			}
			ArrayList resultsUnique = new ArrayList();
			JabberID bareJID = targetJID.BareJID;

			// first do a search for all managed groups that have the user as a JID member
			DataTable tblGroups;
			DataSet dsGroups = null;
			if (cachedInformation == null)
			{
				dsGroups = ManagedGroups.ReadManagedGroupsByContainedUserJID(bareJID.ToString());
				tblGroups = dsGroups.Tables[0];
			}
			else
			{
				tblGroups = cachedInformation.Tables["ManagedGroupListJID"];
			}
			int groupID;
			try
			{
				foreach (DataRow drGroup in tblGroups.Rows)
				{
					groupID = Convert.ToInt32(drGroup["ManagedGroupID"]);
					resultsUnique.Add(groupID);
				}
			}
			finally
			{
				if (dsGroups != null)
				{
					dsGroups.Dispose();
				}
			}

			// do a search for all managed groups that have a role that the user is a member of
			if (cachedInformation == null)
			{ // we have to do further lookups
				Security.UserManager userMan = SM.GetUserManager(bareJID.Server);
				UserRoles uRoles = userMan.GetUserRoles(bareJID);
				List<string> roleNames = new List<string>();
				// get the role names
				Dictionary<string, Role> roles = userMan.GetRoles(uRoles.Roles.Keys);
				foreach (Role r in roles.Values)
				{
					roleNames.Add(r.FriendlyName);
				}
				DataSet dsRoleGroups = ManagedGroups.ReadManagedGroupsByContainedRoleNames(roleNames.ToArray());

				try
				{
					foreach (DataRow drGroup in dsRoleGroups.Tables[0].Rows)
					{
						groupID = Convert.ToInt32(drGroup["ManagedGroupID"]);
						resultsUnique.Add(groupID);
					}
				}
				finally
				{
					if (dsRoleGroups != null)
					{
						dsRoleGroups.Dispose();
					}

				}
			}
			else
			{
				DataTable tblGroupRoles; // don't need roles because we only have final managed groups already cached
				tblGroupRoles = cachedInformation.Tables["ManagedGroupListRoles"];
				foreach (DataRow drGroup in tblGroupRoles.Rows)
				{
					groupID = Convert.ToInt32(drGroup["ManagedGroupID"]);
					resultsUnique.Add(groupID);
				}
			}

			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Roster Cache", _myType, "Found {0} Roster(s) for user member '{1}'", resultsUnique.Count, targetJID);
			}
			// convert to a static array
			return (int[])resultsUnique.ToArray(typeof(int));
		}

		/// <summary>
		/// This static method determines if a particular JabberID has access to 
		/// retrieve a particular rendered roster.  Before a call to the RosterCache
		/// is made regarding a rendered roster for a given JID, this method should 
		/// be called to check security on the query
		/// </summary>
		/// <param name="fromJID">The JID that wishes to retrieve the rendered roster</param>
		/// <param name="groupJID">The target (managed group) JID</param>
		/// <param name="sm">A reference to the session manager, used for determing group info</param>
		/// <returns></returns>
		public static bool HasPermissionToRetrieveRenderedRoster(JabberID fromJID, JabberID groupJID, SessionManager sm)
		{
			// we're going to assume that this is a bare JID for a user
			// if it's full, we simply convert it to a bareJID
			bool isAllowed = false;
			try
			{
				ManagedRoster r = _managedRosters.LookupRoster(groupJID, sm);
				// Check to see if the JID is an owner of this particular
				// managed roster.  Explicit ownership grants login to retrieve the roster.
				if (RosterHasOwnerJID(r.ManagedRosterID, fromJID.BareJID, true))
				{
					isAllowed = true;
				}
				else
				{ // check to see if this JID is an admin for the managed group domain
					isAllowed = sm.CanUserPerformPolicy(groupJID.Server, "retrieve_managed_groups", fromJID);
				}
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose("Retrieve Rendered Roster", _myType, "Exception during retrieve roster security check: {0}", e);
				}
				isAllowed = false;
			}
			return isAllowed;
		}

		/// <summary>
		/// This static method determines if a particular JabberID has access to 
		/// broadcast messages to (any user that is a member) of a particular managed group
		/// </summary>
		/// <param name="fromJID">The JID that wishes to broadcast to managed group users</param>
		/// <param name="groupJID">The target (managed group) JID</param>
		/// <param name="allResources">indirect; a broadcast to every member resource also needs the all-resources policy</param>
		/// <param name="sm">A reference to the session manager, used for determing group info</param>
		/// <returns></returns>
		public static bool HasPermissionToBroadcastToGroup(JabberID fromJID, JabberID groupJID, bool allResources, SessionManager sm)
		{
			bool isAllowed = false;
			try
			{
				isAllowed = sm.CanUserPerformPolicy(groupJID.Server, ServerCorePolicies.Policies_CanBroadcastToManagedGroups, fromJID)
					&& (!allResources || sm.CanUserPerformPolicy(groupJID.Server, ServerCorePolicies.Policies_CanBroadcastToAllGroupResources, fromJID));
			}
			catch (Exception)
			{ // a sender without a session here has no principal to check
				isAllowed = false;
			}
			if (isAllowed && WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Security Audit", _myType, "JID {0} was granted rights to broadcast to group {1}", fromJID, groupJID);
			}

			return isAllowed;
		}

		/// <summary>
		/// This method attempts to broadcast a message to a managed group.  If the from JID
		/// does not have access to broadcast to the specified managed group, a Bad Request
		/// exception will be thrown.  This method is responsible for all broadcast type,
		/// including group name selects, role name selects, single message, and broadcast
		/// to all user resources
		/// </summary>
		/// <param name="p"></param>
		/// <param name="groupJID"></param>
		/// <param name="toAllMemberResources"></param>
		/// <param name="enableOfflineStorage"></param>
		/// <param name="sm"></param>
		public static void BroadcastMessageToManagedGroup(AbstractMessagePacket p, JabberID groupJID, bool toAllMemberResources, bool enableOfflineStorage, SessionManager sm)
		{
			if (!HasPermissionToBroadcastToGroup(p.From, groupJID, toAllMemberResources, sm))
			{
				sm.Server.HandleException(new ForbiddenPacketException(String.Format("You do not have permission to broadcast to the managed group {0}", groupJID.ToString()), p));
				return;
			}

			JabberIDDictionary usersSentTo = new JabberIDDictionary();
			JabberIDDictionary groupsTraversed = new JabberIDDictionary();
			ManagedRoster groupRoster = _managedRosters.LookupRoster(groupJID, sm);
			if (!groupRoster.BroadcastEnabled)
			{
				sm.Server.HandleException(new BadRequestPacketException(String.Format("The managed group {0} does not support message broadcasting", groupRoster.JID), p));
				return;
			}

			BroadcastMessageToManagedGroup(p, groupRoster, toAllMemberResources, enableOfflineStorage, groupsTraversed, usersSentTo, sm);
		}

		/// <summary>
		/// This internal method performs the recursive broadcast to a managed group.  It makes
		/// every effort to not send messages to the same user twice
		/// </summary>
		/// <param name="p"></param>
		/// <param name="group"></param>
		/// <param name="toAllMemberResources"></param>
		/// <param name="enableOfflineStorage"></param>
		/// <param name="usersSentTo"></param>
		/// <param name="sm"></param>
		private static void BroadcastMessageToManagedGroup(AbstractMessagePacket p, ManagedRoster group, bool toAllMemberResources, bool enableOfflineStorage, JabberIDDictionary groupsTraversed, JabberIDDictionary usersSentTo, SessionManager sm)
		{
			if (groupsTraversed.Contains(group.JID)) { return; }
			groupsTraversed.Add(group.JID, group);
			if (!group.BroadcastEnabled)
			{
				return;
			}

			ManagedRosterItemCollection users = group.GetShallowManagedRosterItems();

			if (group.PrioritizedGroup)
			{
				BroadcastMessageToPrioritizedGroup(p, group, users, toAllMemberResources, enableOfflineStorage, usersSentTo, sm);
			}
			else
			{ // we need to deliver to all users (if online and resources exist) 
				bool canStoreOffline = enableOfflineStorage && group.BroadcastOffline;
				bool toUsers = MessageRouter.BroadcastToManagedGroup(p, usersSentTo, users, toAllMemberResources, canStoreOffline, sm);

				if (!toUsers && !canStoreOffline)
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceVerbose("Message Broadcast", _myType, "Message to group {0} was not delivered because offline storage is disabled and no users are online: {1}", group.JID, p);
					}
					sm.Server.HandleException(new RecipientUnavailablePacketException(String.Format("No user is available in the broadcast group {0}.  Child groups still be broadcast to.", group.JID), p));
				}
			}

			BroadcastMessageToChildGroups(p, group, toAllMemberResources, enableOfflineStorage, groupsTraversed, usersSentTo, sm);
		}

		/// <summary>
		/// This method traverses the group's child groups (if any), retreives their managed 
		/// roster root objects and begins a broadcast from there.
		/// </summary>
		/// <param name="p">The broadcast message</param>
		/// <param name="group">The parent managed roster</param>
		/// <param name="toAllMemberResources">A boolean flag indicating if all user resources should receive the broadcast</param>
		/// <param name="enableOfflineStorage">A boolean flag indicating if the broadcast should store offline for all recipients.</param>
		/// <param name="usersSentTo">A JabberID Collection of users that already received a broadcast</param>
		/// <param name="sm">The Session Manager object</param>
		private static void BroadcastMessageToChildGroups(AbstractMessagePacket p, ManagedRoster group, bool toAllMemberResources, bool enableOfflineStorage, JabberIDDictionary groupsTraversed, JabberIDDictionary usersSentTo, SessionManager sm)
		{
			JabberIDCollection childGroups = new JabberIDCollection();
			group.Lock.AcquireReaderLock(Timeout.Infinite);
			try
			{
				foreach (JabberID childGroup in group.ChildGroups)
				{
					childGroups.Add(childGroup);
				}
			}
			finally
			{
				group.Lock.ReleaseReaderLock();
			}

			ManagedRoster childRoster;
			foreach (JabberID childGroup in childGroups)
			{
				childRoster = null;

				try
				{
					childRoster = _managedRosters.LookupRoster(childGroup, sm);
				}
				catch
				{ // don't broadcast; nobody can receive
					continue;
				}

				if (childRoster != null)
				{
					try
					{
						BroadcastMessageToManagedGroup(p, childRoster, toAllMemberResources, enableOfflineStorage, groupsTraversed, usersSentTo, sm);
					}
					catch (Exception e)
					{
						if (WTrace.TraceEnabled)
						{
							WTrace.TraceVerbose("Message Broadcast", _myType, "Error while broadcasting message to nested group: {0}", e);
						}
					}
				}
			}
		}

		/// <summary>
		/// This protected method decides if a message should be broadcast to a priority queue.
		/// It retrieves the most recently active available user in the set and delivers
		/// the message.  If no users exist, sm.Server is used to error out to the caller
		/// </summary>
		/// <param name="p">The packet to broadcast</param>
		/// <param name="group">the group to broadcast to</param>
		/// <param name="users">The users that exist in the group</param>
		/// <param name="toAllMemberResources">A boolean flag indicating if all resources should receive the packet</param>
		/// <param name="enableOfflineStorage">A boolean flag idicating if the packet should store offline if there are no online users</param>
		/// <param name="usersSentTo">A JabberIDCollection of users that already received the packet</param>
		/// <param name="sm">A reference to the SessionManager object</param>
		private static void BroadcastMessageToPrioritizedGroup(AbstractMessagePacket p, ManagedRoster group, ManagedRosterItemCollection users, bool toAllMemberResources, bool enableOfflineStorage, JabberIDDictionary usersSentTo, SessionManager sm)
		{
			Dictionary<JabberID, UserResourcesCache.UserResourceLoginInformation> resources = new Dictionary<JabberID, UserResourcesCache.UserResourceLoginInformation>();
			foreach (ManagedRosterItem user in users)
			{
				if (sm.IsJIDLocalToCluster(user.JID))
				{
					UserResourcesCache.UserResources userResources = UserResourcesCache.ReadUserResourcesByUserJID(user.JID.BareJID);
					foreach (UserResourcesCache.UserResourceLoginInformation resource in userResources.UserResourceArray)
					{
						if (resource.IsAvailable && !resources.ContainsKey(resource.fullResourceJID))
						{
							resources.Add(resource.fullResourceJID, resource);
						}
					}
				}
			}

			ArrayList prioritySort = new ArrayList();
			foreach (KeyValuePair<JabberID, UserResourcesCache.UserResourceLoginInformation> kvp in resources)
			{
				prioritySort.Add(kvp.Value);
			}
			prioritySort.Sort(new UserResourcesCache.UserResourceSortByPriorityAndLastActivity());

			JabberID intendedRecipient = null;
			if (prioritySort.Count > 0)
			{
				JabberID resourceJID;
				JabberID bareJID;
				UserResourcesCache.UserResourceLoginInformation rli;
				int max = prioritySort.Count;
				for (int i = 0; i < max; i++)
				{
					rli = (UserResourcesCache.UserResourceLoginInformation)prioritySort[i];
					resourceJID = rli.fullResourceJID;
					bareJID = resourceJID.BareJID;
					if (usersSentTo.Contains(bareJID))
					{ // dupe check before sending
						continue;
					}
					if (!sm.IsJIDOnline(resourceJID))
					{
						continue;
					}

					p.To = resourceJID;
					try
					{
						bool sent = MessageRouter.RouteMessageToEndpoint(p, toAllMemberResources, false, false, sm);
						if (sent)
						{
							intendedRecipient = bareJID;
							break;
						}
					}
					catch (Exception e)
					{
						if (WTrace.TraceEnabled)
						{
							WTrace.TraceVerbose("Message Broadcast", _myType, "Error while broadcasting message to top user in prioritized group {0}: {1}", group.JID, e);
						}
					}
				}
			}

			if (intendedRecipient == null)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose("Message Broadcast", _myType, "Message to group {0} was not delivered because offline storage is disabled and no users are online: {1}", group.JID, p);
				}

				sm.Server.HandleException(new RecipientUnavailablePacketException(String.Format("No user is available in the prioritized group {0}", group.JID), p));
				return;
			}

			usersSentTo.Add(intendedRecipient, null);
		}

		/// <summary>
		/// This method checks our objects to see if the managed group exists.  
		/// If it exists, the method returns true.  If the object does not exist, false.
		/// </summary>
		/// <param name="jid"></param>
		/// <param name="sm"></param>
		/// <returns></returns>
		public static bool IsGroupJID(JabberID jid, SessionManager sm)
		{
			return _managedRosters.Contains(jid, sm);
		}

		/// <summary>
		/// This method checks the ownership table to see if the given roster id has a JID that
		/// matches the one passed in.
		/// </summary>
		/// <param name="managedRosterID">The ID of the managed roster to perform the lookup on</param>
		/// <param name="bareJID">The JID that must match owner in the roster ID</param>
		/// <param name="deepCheck">A boolean flag indicating if only top-level JIDs should be checked.  If false,
		///						  all nested group owners will also be checked</param>
		/// <returns></returns>
		public static bool RosterHasOwnerJID(int managedRosterID, JabberID bareJID, bool deepCheck)
		{
			ManagedRosterIDToOwningJIDMapping.ConcreteRosterOwners cs = _ManagedRosterOwnerMapping.LookupRosterOwners(managedRosterID, deepCheck, new List<int>());
			foreach (JabberID userJID in cs.OwningJID)
			{
				if (userJID.Equals(bareJID, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceVerbose("Managed Roster Cache", _myType, "Roster '{0}' has JID '{1}' as an owner", managedRosterID, bareJID);
					}
					return true;
				}
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Roster Cache", _myType, "Roster '{0}' does not have JID '{1}' as an owner", managedRosterID, bareJID);
			}
			return false;
		}

		/// <summary>
		/// This method checks the ownership table to see if the given roster id has a role
		/// that matches the one passed in.  This does not check user membership in the role, however
		/// and specifically only compares rosterID and roster name.
		/// </summary>
		/// <param name="managedRosterID">The ID of the managed roster to perform the lookup on</param>
		/// <param name="roleName">The jid and domain representation of the role (in admin jid format)</param>
		/// <returns></returns>
		public static bool RosterHasOwnerRole(int managedRosterID, string roleName)
		{
			ManagedRosterIDToOwningJIDMapping.ConcreteRosterOwners cs = _ManagedRosterOwnerMapping.LookupRosterOwners(managedRosterID, true, new List<int>());
			foreach (string role in cs.OwningRoles)
			{
				if (role.Equals(roleName))
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceVerbose("Managed Roster Cache", _myType, "Roster '{0}' has role '{1}' as an owner", managedRosterID, roleName);
					}
					return true;
				}
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Roster Cache", _myType, "Roster '{0}' does not have role '{1}' as an owner", managedRosterID, roleName);
			}
			return false;
		}

		/// <summary>
		/// The method checks the managed roster to see if the given roster ID contains the
		/// bare JabberID as one of the internal or external user items
		/// </summary>
		/// <param name="bareJID">The JID of the item to check</param>
		/// <param name="managedRosterID">The ID of the managed roster to check</param>
		/// <returns></returns>
		public static bool RosterContainsJID(int managedRosterID, JabberID bareJID, SessionManager sm)
		{
			ManagedRoster r = _managedRosters.LookupRoster(managedRosterID, sm);
			if (r == null)
			{
				throw new ArgumentOutOfRangeException("managedRosterID", "Unknown Managed Roster ID");
			}
			bool result = r.RosterContainsJID(bareJID);
			if (result)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose("Managed Roster Cache", _myType, "Roster '{0}' contains JID '{1}' as an item", managedRosterID, bareJID);
				}
			}
			else if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Roster Cache", _myType, "Roster '{0}' does not contain JID '{1}' as an item", managedRosterID, bareJID);
			}
			return result;
		}

		/// <summary>
		/// This method checks the managed roster to see if the given roster ID contains the
		/// JabberID of a process as one of its role items
		/// </summary>
		/// <param name="roleJID">The proccess role JID to check</param>
		/// <param name="managedRosterID">The ID of the roster to check</param>
		/// <returns></returns>
		public static bool RosterContainsRole(int managedRosterID, JabberID roleJID, SessionManager sm)
		{
			ManagedRoster r = _managedRosters.LookupRoster(managedRosterID, sm);
			if (r == null)
			{
				throw new ArgumentOutOfRangeException("managedRosterID", "Unknown Managed Roster ID");
			}
			bool result = r.RosterContainsRole(roleJID);
			if (result)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose("Managed Roster Cache", _myType, "Roster '{0}' contains role '{1}' as an item", managedRosterID, roleJID);
				}
			}
			else if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Roster Cache", _myType, "Roster '{0}' does not contain role '{1}' as an item", managedRosterID, roleJID);
			}
			return result;
		}

		/// <summary>
		/// This method performs a search for rosters with the given JID as a calculated
		/// JID, with allowed nesting of groups of groups to find said JID.
		/// </summary>
		/// <param name="rosterJID">The JID to perform the lookup with</param>
		/// <returns></returns>
		public static ManagedRosterItemCollection LookupManagedRosterBYJID(JabberID rosterJID, SessionManager sm, ArrayList groupsAlreadyResolved)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Looking Up Managed Roster by JID '{0}'", rosterJID);
			}

			ManagedRoster r = _managedRosters.LookupRoster(rosterJID, sm);
			if (r != null)
			{
				return r.GetManagedRosterItems(true, null, groupsAlreadyResolved);
			}
			return new ManagedRosterItemCollection();
		}

		/// <summary>
		/// This method takes a user's jabber ID and performs a reverse crosscheck
		/// in the in-memory cache to combine all rosters for which the user should be visible
		/// </summary>
		/// <param name="jid">The JID to crosscheck</param>
		/// <returns>A combinatorial list of all Managed Roster Items</returns>
		public static ManagedRosterItemCollection LookupManagedRosterForUser(JabberID jid, SessionManager sm)
		{
			return LookupManagedRosterForUser(jid, sm, null);
		}

		/// <summary>
		/// This method takes a user's jabber ID and performs a reverse crosscheck
		/// in the in-memory cache to combine all rosters for which the user should be visible
		/// </summary>
		/// <param name="jid">The JID to crosscheck</param>
		/// <param name="sm">The SessionManager object</param>
		/// <param name="groupToExclude">A JabberID to exclude from the managed group resolution</param>
		/// <returns></returns>
		public static ManagedRosterItemCollection LookupManagedRosterForUser(JabberID jid, SessionManager sm, JabberID groupToExclude)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Roster Cache", _myType, "Looking Up Managed Roster For User '{0}' (JIDs)", jid);
			}
			long startTime = ServerPerformanceMonitors.QueryPerformanceCounter();

			// calculated set collection
			ManagedRosterItemCollection ris = new ManagedRosterItemCollection();
			// do a lookup directly on the user
			ArrayList directRosters = _JIDToRosterIDMapping.LookupRosterIDsByJID(jid);
			foreach (int rosterID in directRosters)
			{
				ManagedRoster r = _managedRosters.LookupRoster(rosterID, sm);
				if (r != null)
				{
					ManagedRosterItemCollection mric = r.GetManagedRosterItems(true, groupToExclude, new ArrayList());
					if (WTrace.TraceEnabled && mric.Count > 0)
					{
						RosterResponse responseDebug = new RosterResponse(mric);
						WTrace.TraceVerbose("Managed Roster", _myType, "Managed roster created for {0} based on roster id {1}: {2}", jid, rosterID, responseDebug);
					}
					ris.Merge(mric);
				}
			}

			// obtain the names of the roles that this user is a member of
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Roster Cache", _myType, "Looking Up Managed Roster For User '{0}' (Roles)", jid);
			}
			Security.UserManager userMan = sm.GetUserManager(jid.Server);
			UserRoles uRoles = userMan.GetUserRoles(jid);
			// get the role names
			Dictionary<string, Role> roles = userMan.GetRoles(uRoles.Roles.Keys);
			foreach (Role r in roles.Values)
			{
				ManagedRosterItemCollection mric = LookupManagedRosterForRole(r, sm, jid.Server, groupToExclude);
				if (WTrace.TraceEnabled && mric.Count > 0)
				{
					RosterResponse responseDebug = new RosterResponse(mric);
					WTrace.TraceVerbose("Managed Roster", _myType, "Managed roster created for {0} based on role {1}: {2}", jid, r.FriendlyName, responseDebug.GetXML());
				}
				ris.Merge(mric);
			}

			// collect statistics
			_rendersPerSecond.Increment();

			// calculate rendering time
			long endTime = ServerPerformanceMonitors.QueryPerformanceCounter();
			long renderingTime = endTime - startTime;
			_renderingLatency.IncrementBy(renderingTime);
			_renderingLatencyBase.Increment();

			if (WTrace.TraceEnabled)
			{
				RosterResponse response = new RosterResponse(ris);
				WTrace.TraceVerbose("Managed Roster", _myType, "Managed roster created for {0}: {1}", jid, response.GetXML());
			}

			return ris;
		}

		/// <summary>
		/// This method performs a lookup on a specified set of rosters for a roster that has
		/// a declared membership rule with the specified role
		/// </summary>
		/// <param name="role">The role to match the defined role declarations in the rosters to</param>
		/// <returns>A ManagedRosterItemCollection containing the entries for all managed groups</returns>
		private static ManagedRosterItemCollection LookupManagedRosterForRole(Role role, SessionManager sm, string domain, JabberID groupToExclude)
		{
			// calculated set collection
			ManagedRosterItemCollection ris = new ManagedRosterItemCollection();

			// do a lookup directly on the user
			ArrayList directRosters = _JIDToRosterIDMapping.LookupRosterIDsByRole(role.FriendlyName);
			foreach (int rosterID in directRosters)
			{
				ManagedRoster r = _managedRosters.LookupRoster(rosterID, sm);
				if (r.JID.Server.Equals(domain))
				{ // the roster applies to all users in that domain; don't bother
					// trying to resolve users that do not apply
					ManagedRosterItemCollection mric = r.GetManagedRosterItems(true, groupToExclude, new ArrayList());
					ris.Merge(mric);
				}
			}

			return ris;
		}

		public static bool RosterExistsForRole(string roleName, SessionManager sm, string domain)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Checking if roster exists for role name '{0}'", roleName);
			}
			ArrayList directRosters = _JIDToRosterIDMapping.LookupRosterIDsByRole(roleName);
			return (directRosters.Count > 0);
		}

		public static List<string> GetDomainRosterRoles(string domain)
		{
			if (!_uniqueRosterRoles.ContainsKey(domain))
			{
				return new List<string>();
			}

			return _uniqueRosterRoles[domain];
		}

		/// <summary>
		/// Loads a new empty roster id into the managed roster cache
		/// </summary>
		/// <param name="rosterID">The Roster ID to create in the cache</param>
		public static void AddNewEmptyRosterIDToCache(int rosterID, JabberID rosterJID, string friendlyName, bool broadcastEnabled, bool broadcastToOffline, 
			bool prioritizedGroup, SessionManager SM)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Adding Roster {0} To Cache", rosterID);
			}

			// loads a new Managed Roster object into the managed roster id cache.
			ManagedRoster r = new ManagedRoster(rosterID, rosterJID, friendlyName, broadcastEnabled, broadcastToOffline, prioritizedGroup, SM);

			_managedRosters.Add(r);
		}

		public static void UpdateRosterInCache(int rosterID, string friendlyName, bool broadcastEnabled, bool broadcastToOffline, bool prioritizedGroup, SessionManager sm)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Updating Roster {0} In Cache", rosterID);
			}

			ManagedRoster group = _managedRosters.LookupRoster(rosterID, sm);
			group.Update(friendlyName, broadcastEnabled, broadcastToOffline, prioritizedGroup, sm);
		}

		public static void DeleteRosterFromCache(int managedGroupId, string domainName, SessionManager SM)
		{
			if (managedGroupId <= 0)
			{
				throw new ArgumentException("managedGroupId");
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Deleting Roster {0} from Cache", managedGroupId);
			}
			try
			{
				ManagedRoster r = _managedRosters.LookupRoster(managedGroupId, SM);
				ManagedRosterIDToOwningJIDMapping.ConcreteRosterOwners cs = _ManagedRosterOwnerMapping.LookupRosterOwners(managedGroupId, true, new List<int>());
				foreach (JabberID ownerJID in cs.OwningJID)
				{
					_ManagedRosterOwnerMapping.RemoveUserOwnerMapping(managedGroupId, ownerJID);
					_JIDToRosterIDMapping.RemoveJIDMapping(ownerJID, managedGroupId);
					// we need to push resultant change to online users
					try
					{
						PushRemovedOwnerChanges(managedGroupId, ownerJID, SM);
					}
					catch (Exception e)
					{
						if (WTrace.TraceEnabled)
						{
							WTrace.TraceError("Managed Roster Delete", _myType, "Exception during owning JID Roster Push: {0}", e);
						}
					}
				}
				Security.UserManager userMan = SM.GetUserManager(domainName);
				foreach (string role in cs.OwningRoles)
				{
					// this removes the role mapping in the per-hash list
					_JIDToRosterIDMapping.RemoveRoleMapping(role, managedGroupId);
					// this removes the role from the owner list within the rosterID dictionary
					_ManagedRosterOwnerMapping.RemoveRoleOwnerMapping(managedGroupId, role, domainName);
					RoleUsers users = userMan.GetRoleUsers(role, domainName);
					foreach (User user in users.Users.Values)
					{
						try
						{
							PushRemovedOwnerChanges(managedGroupId, user.JID, SM);
						}
						catch (Exception e)
						{
							if (WTrace.TraceEnabled)
							{
								WTrace.TraceError("Managed Roster Delete", _myType, "Exception during owning Role Roster Push: {0}", e);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError("Managed Roster Cache", _myType, "Error Deleting Roster {0} from Cache. {1}", managedGroupId, e);
				}
				throw;
			}
			finally
			{
				_managedRosters.Remove(managedGroupId);
			}
		}

		public static void AddOwnerJIDToCache(JabberID ownerBareJID, int managedGroupId, SessionManager SM)
		{
			if (ownerBareJID == null)
			{
				throw new ArgumentNullException("ownerBareJID");
			}
			if (!ownerBareJID.IsBareJID())
			{
				throw new ArgumentException("ownerBareJID");
			}
			if (managedGroupId <= 0)
			{
				throw new ArgumentException("managedGroupId");
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Adding Owner JID {0} for Group {1} to Cache", ownerBareJID, managedGroupId);
			}
			JabberID jid = WConvert.ToJabberID(ownerBareJID.Clone());
			// this adds the jid mapping in the per-hash list
			_JIDToRosterIDMapping.AddJIDMapping(jid, managedGroupId);
			// this adds the jid to the owner list within the rosterID dictionary
			_ManagedRosterOwnerMapping.AddUserOwnerMapping(managedGroupId, jid);

			// this pushes the changes to online users
			UpdateNewOwnerWithRoster(ownerBareJID, managedGroupId, SM);
		}

		public static void AddOwnerRoleToCache(string roleName, string domainName, int managedGroupId, SessionManager SM)
		{
			if (roleName == null)
			{
				throw new ArgumentNullException("roleName");
			}
			if (roleName.Equals(String.Empty))
			{
				throw new ArgumentException("roleName");
			}
			if (managedGroupId <= 0)
			{
				throw new ArgumentException("managedGroupId");
			}

			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Adding Owner Role {0} for Group {1} to Cache", roleName, managedGroupId);
			}

			// this adds the role mapping in the per-hash list
			_JIDToRosterIDMapping.AddRoleMapping(roleName, managedGroupId);
			// this adds the role to the owner list within the rosterID dictionary
			_ManagedRosterOwnerMapping.AddRoleOwnerMapping(managedGroupId, roleName, domainName);
			// this pushes the changes to online users
			UpdateNewOwnerWithRoster(roleName, domainName, managedGroupId, SM, new List<int>(), new Dictionary<JabberID, object>());
		}

		public static void RemoveOwnerJIDFromCache(JabberID ownerBareJID, int managedGroupId, SessionManager SM)
		{
			if (ownerBareJID == null)
			{
				throw new ArgumentNullException("ownerBareJID");
			}
			if (!ownerBareJID.IsBareJID())
			{
				throw new ArgumentException("ownerBareJID");
			}
			if (managedGroupId <= 0)
			{
				throw new ArgumentException("managedGroupId");
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Removing Owner JID {0} for Group {1} to Cache", ownerBareJID, managedGroupId);
			}

			JabberID jid = ownerBareJID.CloneAsJID();
			// this removes the jid mapping in the per-hash list
			_JIDToRosterIDMapping.RemoveJIDMapping(jid, managedGroupId);
			// this removes the jid from the owner list within the rosterID dictionary
			_ManagedRosterOwnerMapping.RemoveUserOwnerMapping(managedGroupId, jid);
			// this pushes the changes to online users
			PushRemovedOwnerChanges(managedGroupId, ownerBareJID, SM);
		}
		public static void AddInteralUsertoCache(JabberID itemBareJID, int managedGroupId, string DisplayName, SessionManager SM, string domainName)
		{
			if (itemBareJID == null)
			{
				throw new ArgumentNullException("itemBareJID");
			}
			if (!itemBareJID.IsBareJID())
			{
				throw new ArgumentException("itemBareJID");
			}
			if (managedGroupId <= 0)
			{
				throw new ArgumentException("managedGroupId");
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Adding Internal JID {0} to Group {1}", itemBareJID, managedGroupId);
			}

			ManagedRoster r = _managedRosters.LookupRoster(managedGroupId, SM);
			r.AddInternalUserToRoster(itemBareJID);
			UpdateRosterOwnersWithNewItem(managedGroupId, domainName, SM, itemBareJID, DisplayName);
		}

		public static void AddNestedGroupToCache(JabberID nestedGroupJID, int managedGroupId, SessionManager SM, string domain)
		{
			if (nestedGroupJID == null)
			{
				throw new ArgumentNullException("itemBareJID");
			}
			if (!nestedGroupJID.IsBareJID())
			{
				throw new ArgumentException("itemBareJID");
			}
			if (managedGroupId <= 0)
			{
				throw new ArgumentException("managedGroupId");
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Adding Child Group JID {0} to Group {1}", nestedGroupJID, managedGroupId);
			}

			ManagedRoster parentManagedRoster = _managedRosters.LookupRoster(managedGroupId, SM);
			parentManagedRoster.AddChildGroupToRoster(nestedGroupJID);
			ManagedRoster childManagedRoster = _managedRosters.LookupRoster(nestedGroupJID, SM);
			_ManagedRosterOwnerMapping.AddRosterOwnerMapping(childManagedRoster.ManagedRosterID, parentManagedRoster.ManagedRosterID);

			UpdateRosterOwnersWithNewChildGroup(SM, domain, parentManagedRoster, childManagedRoster);
		}

		public static void AddRoleItemToCache(string roleName, string domain, int managedGroupId, SessionManager SM)
		{
			if (roleName == null)
			{
				throw new ArgumentNullException("roleName");
			}
			if (roleName.Equals(String.Empty))
			{
				throw new ArgumentException("roleName");
			}
			if (managedGroupId <= 0)
			{
				throw new ArgumentException("managedGroupId");
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Adding Role Item {0} to Group {1}", roleName, managedGroupId);
			}

			ManagedRoster r = _managedRosters.LookupRoster(managedGroupId, SM);
			r.AddRoleToRoster(roleName);
			UpdateRosterOwnersWithNewRoleItem(SM, r, roleName, domain);
		}

		public static void RemoveRoleItemFromCache(string roleName, string domain, int managedGroupId, SessionManager SM)
		{
			if (roleName == null)
			{
				throw new ArgumentNullException("roleName");
			}
			if (roleName.Equals(String.Empty))
			{
				throw new ArgumentException("roleName");
			}
			if (managedGroupId <= 0)
			{
				throw new ArgumentException("managedGroupId");
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Removing Role Item {0} to Group {1}", roleName, managedGroupId);
			}

			ManagedRoster r = _managedRosters.LookupRoster(managedGroupId, SM);
			r.RemoveRoleFromRoster(roleName);
			UpdateRosterOwnersWithRemovedRoleItem(roleName, domain, r, SM);
		}
		/// <summary>
		/// This method adds a user to a managed roster or alters its preferences
		/// </summary>
		/// <param name="itemBareJID">The JID of the contact</param>
		/// <param name="managedGroupId">The ID of the roster to add the user to</param>
		public static void AddInteralUsertoCache(JabberID itemBareJID, int managedGroupId, SessionManager SM, string domainName)
		{
			AddInteralUsertoCache(itemBareJID, managedGroupId, itemBareJID.ToString(), SM, domainName);
		}
		public static void AddExternalUsertoCache(JabberID itemBareJID, int managedGroupId, string DisplayName, SessionManager SM, string domainName)
		{
			if (itemBareJID == null)
			{
				throw new ArgumentNullException("itemBareJID");
			}
			if (!itemBareJID.IsBareJID())
			{
				throw new ArgumentException("itemBareJID");
			}
			if (managedGroupId <= 0)
			{
				throw new ArgumentException("managedGroupId");
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Adding External JID Item {0} to Group {1}", itemBareJID, managedGroupId);
			}

			ManagedRoster r = _managedRosters.LookupRoster(managedGroupId, SM);
			r.AddExternalUserToRoster(itemBareJID);
			UpdateRosterOwnersWithNewItem(managedGroupId, domainName, SM, itemBareJID, DisplayName);
		}
		public static void AddExternalUsertoCache(JabberID itemBareJID, int managedGroupId, SessionManager SM, string domainName)
		{
			AddExternalUsertoCache(itemBareJID, managedGroupId, itemBareJID.ToString(), SM, domainName);
		}

		/// <summary>
		/// This method removes an external user from a managed roster
		/// </summary>
		/// <param name="itemBareJID"></param>
		/// <param name="managedGroupId"></param>
		public static void RemoveExternalUserFromCache(JabberID itemBareJID, int managedGroupId, SessionManager SM, string domain)
		{
			if (itemBareJID == null)
			{
				throw new ArgumentNullException("itemBareJID");
			}
			if (!itemBareJID.IsBareJID())
			{
				throw new ArgumentException("itemBareJID");
			}
			if (managedGroupId <= 0)
			{
				throw new ArgumentException("managedGroupId");
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Removing External JID Item {0} from Group {1}", itemBareJID, managedGroupId);
			}

			ManagedRoster r = _managedRosters.LookupRoster(managedGroupId, SM);
			r.RemoveExternalUserFromRoster(itemBareJID);
			UpdateRosterOwnersWithRemovedItem(managedGroupId, SM, itemBareJID, domain);
		}

		public static void RemoveInternalUserFromCache(JabberID itemBareJID, int managedGroupId, SessionManager SM, string domain)
		{
			if (itemBareJID == null)
			{
				throw new ArgumentNullException("itemBareJID");
			}
			if (!itemBareJID.IsBareJID())
			{
				throw new ArgumentException("itemBareJID");
			}
			if (managedGroupId <= 0)
			{
				throw new ArgumentException("managedGroupId");
			}
			ManagedRoster r = _managedRosters.LookupRoster(managedGroupId, SM);
			if (r != null)
			{
				r.RemoveInternalUserFromRoster(itemBareJID);
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Removing Internal JID Item {0} from Group {1}", itemBareJID, managedGroupId);
			}

			UpdateRosterOwnersWithRemovedItem(managedGroupId, SM, itemBareJID, domain);
		}

		public static void RemoveOwnerRoleFromCache(string roleName, string domainName, int managedGroupId, SessionManager SM)
		{
			if (roleName == null)
			{
				throw new ArgumentNullException("roleName");
			}
			if (roleName.Equals(String.Empty))
			{
				throw new ArgumentException("roleName");
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Removing Role Owner {0} from Managed Group ID {1}", roleName, managedGroupId);
			}
			// this removes the role mapping in the per-hash list
			_JIDToRosterIDMapping.RemoveRoleMapping(roleName, managedGroupId);
			// this removes the role from the owner list within the rosterID dictionary
			_ManagedRosterOwnerMapping.RemoveRoleOwnerMapping(managedGroupId, roleName, domainName);

			ManagedRoster r = _managedRosters.LookupRoster(managedGroupId, SM);

			Security.UserManager userMan = SM.GetUserManager(domainName);
			RoleUsers users = userMan.GetRoleUsers(roleName, domainName);
			foreach (User user in users.Users.Values)
			{
				PushRemovedOwnerChanges(managedGroupId, user.JID, SM);
			}
		}

		public static void RemoveNestedGroupFromCache(JabberID nestedGroupJID, int managedGroupId, SessionManager SM, string domain)
		{
			if (nestedGroupJID == null)
			{
				throw new ArgumentNullException("itemBareJID");
			}
			if (!nestedGroupJID.IsBareJID())
			{
				throw new ArgumentException("itemBareJID");
			}
			if (managedGroupId <= 0)
			{
				throw new ArgumentException("managedGroupId");
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Managed Roster Cache", _myType, "Removing Child Group Owner {0} from Managed Group ID {1}", nestedGroupJID, managedGroupId);
			}

			ManagedRoster parentManagedRoster = _managedRosters.LookupRoster(managedGroupId, SM);
			parentManagedRoster.RemoveChildGroupFromRoster(nestedGroupJID);
			ManagedRoster childManagedRoster = _managedRosters.LookupRoster(nestedGroupJID, SM);
			_ManagedRosterOwnerMapping.RemoveGroupOwnerMapping(childManagedRoster.ManagedRosterID, parentManagedRoster.ManagedRosterID);
			UpdateRosterOwnersWithRemovedGroup(SM, domain, parentManagedRoster, childManagedRoster);
		}

		private static void PopulateOwnerCache()
		{
			DataSet dsGroups = ManagedGroups.ReadAllManagedGroups();
			if (dsGroups.Tables.Count > 0 && dsGroups.Tables.Contains("ManagedGroup"))
			{
				// collect all group JIDS for initial quick cache all of all domain roles
				DataTable dtGroups = dsGroups.Tables["ManagedGroup"];
				Dictionary<int, string> groupLookup = new Dictionary<int, string>();
				foreach (DataRow group in dtGroups.Rows)
				{
					int groupID = Convert.ToInt32(group["ManagedGroupID"]);
					string domain = Convert.ToString(group["DomainName"]);
					if (!groupLookup.ContainsKey(groupID))
					{
						groupLookup.Add(groupID, domain);
					}
				}

				// add the roles of all members in all managed group sets
				DataSet dsMembers = ManagedGroups.ReadAllManagedGroupMembers();
				foreach (DataRow member in dsMembers.Tables["ManagedGroupMember"].Rows)
				{
					int groupID;
					// ensure integer group id in table
					if (!Int32.TryParse(member["ManagedGroupID"].ToString(), out groupID))
					{
						continue;
					}
					// if group ID in table does not exist, go to next record
					if (!groupLookup.ContainsKey(groupID))
					{
						continue;
					}
					string domain = groupLookup[groupID];
					string roleName = Convert.ToString(member["ContainedRoleName"]);
					if (!String.IsNullOrEmpty(roleName))
					{
						if (!_uniqueRosterRoles.ContainsKey(domain))
						{
							_uniqueRosterRoles.Add(domain, new List<string>());
						}
						_uniqueRosterRoles[domain].Add(roleName);
						if (WTrace.TraceEnabled)
						{
							WTrace.TraceVerbose(typeof(ManagedRosterCache), "Adding role {0} to unique set of roster roles for domain {1}", roleName, domain);
						}
					}
				}
			}

			// populate ownership data
			DataSet ds = ManagedGroups.ReadAllManagedGroupOwners();
			foreach (DataRow drOwnership in ds.Tables["ManagedGroupOwner"].Rows)
			{
				int ownerID = Convert.ToInt32(drOwnership["ManagedGroupOwnerID"]);
				int ownerTypeID = Convert.ToInt32(drOwnership["ManagedGroupOwnerTypeID"]);
				int groupID = Convert.ToInt32(drOwnership["ManagedGroupID"]);
				string userJID = Convert.ToString(drOwnership["OwnerUserJID"]);
				string roleName = Convert.ToString(drOwnership["OwnerRoleName"]);

				// collect all roles for the unique roster roles per domain set
				if (!String.IsNullOrEmpty(roleName))
				{
					JabberID domainRole = JabberID.ParseNoStringPrep(userJID);
					if (!_uniqueRosterRoles.ContainsKey(domainRole.Server))
					{
						_uniqueRosterRoles.Add(domainRole.Server, new List<string>());
					}

					_uniqueRosterRoles[domainRole.Server].Add(roleName);
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceVerbose(typeof(ManagedRosterCache), "Adding role {0} to unique set of roster roles for domain {1}", roleName, domainRole.Server);
					}
				}

				// the value we are interested in
				if (ownerTypeID == Constants.ManagedGroupOwnerType_InternalUser)
				{
					// user
					JabberID ownerJID = JabberID.ParseNoStringPrep(userJID);
					// this adds the jid mapping in the per-hash list
					_JIDToRosterIDMapping.AddJIDMapping(ownerJID, groupID);
					// this adds the jid to the owner list within the rosterID dictionary
					_ManagedRosterOwnerMapping.AddUserOwnerMapping(groupID, ownerJID);
				}
				else if (ownerTypeID == Constants.ManagedGroupOwnerType_ActiveDirectoryRole || ownerTypeID == Constants.ManagedGroupOwnerType_LDAPRole || ownerTypeID == Constants.ManagedGroupOwnerType_XMPPRole)
				{
					// role, role-unpack, and nested group are the same type of support operation with nearly if not the exact same processing
					// this adds the role mapping in the per-hash list
					_JIDToRosterIDMapping.AddRoleMapping(roleName, groupID);
					// this adds the role to the owner list within the rosterID dictionary
					ManagedRoster r = _managedRosters.LookupRoster(groupID, SessionManager.Instance);
					_ManagedRosterOwnerMapping.AddRoleOwnerMapping(groupID, roleName, r.JID.Server);
				}
			}
		}

		public static ArrayList GetManagedGroupsForContactOnUserRoster(JabberID userJID, JabberID contactJID, SessionManager sm)
		{
			ManagedRosterItemCollection managedRosterItems = ManagedRosterCache.LookupManagedRosterForUser(userJID, sm);

			ArrayList managedGroups = new ArrayList();
			foreach (RosterItem ri in managedRosterItems)
			{
				if (ri.JID.Equals(contactJID, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
				{
					foreach (string rosterGroup in ri.Groups)
					{
						if (!managedGroups.Contains(rosterGroup))
						{
							managedGroups.Add(rosterGroup);
						}
					}
				}
			}

			if (managedGroups.Count > 0)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceInfo("Managed Roster Cache", _myType, "Contact {0} Is Managed For User {1}", contactJID, userJID);
				}
			}
			else
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceInfo("Managed Roster Cache", _myType, "Contact {0} Is Not Managed For User {1}", contactJID, userJID);
				}
			}

			return managedGroups;
		}

		public static void RoleInvalidated(string roleName, string domainName, SessionManager sm)
		{
			Dictionary<JabberID, object> jidsTraversed = new Dictionary<JabberID, object>();
			List<int> groupsTraversed = new List<int>();
			ReadOnlyCollection<int> itemsToInvalidate = _ManagedRosterOwnerMapping.LookupOwnedRosters(roleName, domainName);
			foreach (int groupID in itemsToInvalidate)
			{
				UpdateNewOwnerWithRoster(roleName, domainName, groupID, sm, groupsTraversed, jidsTraversed);
			}

			// if this is a "constant" role, we need to push updated managed groups that use
			// this role as a member
			List<int> ownerGroups = new List<int>();
			using (DataSet memberGroups = ManagedGroups.ReadManagedGroupsByContainedRoleName(roleName))
			{
				foreach (DataRow drGroup in memberGroups.Tables[0].Rows)
				{
					int groupID = Convert.ToInt32(drGroup["ManagedGroupID"]);
					ownerGroups.Add(groupID);
				}
			}
			foreach (int g in ownerGroups)
			{
				ManagedRosterIDToOwningJIDMapping.ConcreteRosterOwners rosterOwners = _ManagedRosterOwnerMapping.LookupRosterOwners(g, true, groupsTraversed);
				if (!groupsTraversed.Contains(g))
				{
					groupsTraversed.Add(g);
					foreach (JabberID owner in rosterOwners.OwningJID)
					{
						if (!jidsTraversed.ContainsKey(owner))
						{
							jidsTraversed.Add(owner, null);
							UpdateNewOwnerWithRoster(owner, g, sm);
						}
					}
				}
			}
		}

		private static void UpdateNewOwnerWithRoster(JabberID newOwnerJID, int managedGroupID, SessionManager SM)
		{
			if (!SM.IsJIDOnlineAndAvailable(newOwnerJID))
			{
				return;
			}
			ManagedRoster r = _managedRosters.LookupRoster(managedGroupID, SM);
			RosterChange rc = new RosterChange();

			RosterItem ri;
			foreach (RosterItem roster in r.GetManagedRosterItems(true, null, new ArrayList()))
			{
				ri = roster.CloneAsRosterItem();
				rc.Items.Add(ri);
			}

			DataSet existingRoster = RosterUtilities.GetRoster(SM, newOwnerJID);
			Dictionary<JabberID, RosterItem> dict = RosterUtilities.ParseRosterDatasetToHashTable(existingRoster);
			RosterItems existing = new RosterItems();
			foreach (KeyValuePair<JabberID, RosterItem> kvp in dict)
			{
				existing.Add(kvp.Value);
			}
			rc.Items.Merge(existing);
			ArrayList checkRosterIDs = _JIDToRosterIDMapping.LookupRosterIDsByJID(newOwnerJID);
			foreach (int checkRosterID in checkRosterIDs)
			{
				if (checkRosterID != managedGroupID)
				{
					ManagedRoster check = _managedRosters.LookupRoster(checkRosterID, SM);
					foreach (RosterItem existingRi in check.GetManagedRosterItems(true, null, new ArrayList()))
					{
						if (rc.Items.Contains(existingRi.JID))
						{
							RosterItem hasRi = rc.Items.Item(existingRi.JID);
							foreach (string groupName in existingRi.Groups)
							{
								hasRi.Groups.Add(groupName);
							}
						}
					}
				}
			}
			SendRosterChangeToAvailableResources(rc, newOwnerJID.BareJID, SM);
		}

		private static void UpdateNewOwnerWithRoster(string roleName, string domainName, int managedGroupID, SessionManager SM, IList<int> groupsTraversed, IDictionary<JabberID, object> jidsTraversed)
		{
			if (!groupsTraversed.Contains(managedGroupID))
			{
				groupsTraversed.Add(managedGroupID);

				UserManager userMan = SM.GetUserManager(domainName);
				RoleUsers users = userMan.GetRoleUsers(roleName, domainName);
				foreach (User user in users.Users.Values)
				{
					if (!jidsTraversed.ContainsKey(user.JID))
					{
						jidsTraversed.Add(user.JID, null);
						UpdateNewOwnerWithRoster(user.JID, managedGroupID, SM);
					}
				}
			}
		}

		private static void UpdateRosterOwnersWithNewItem(int managedGroupId, string domain, SessionManager SM, JabberID contactJID, string displayName)
		{
			ManagedRosterIDToOwningJIDMapping.ConcreteRosterOwners cs = _ManagedRosterOwnerMapping.LookupRosterOwners(managedGroupId, true, new List<int>());
			foreach (JabberID userJID in cs.OwningJID)
			{
				PushSingleContactToSpecificJIDOwner(userJID, contactJID, displayName, SM, false);
			}

			Security.UserManager userMan = SM.GetUserManager(domain);
			foreach (string role in cs.OwningRoles)
			{
				RoleUsers users = userMan.GetRoleUsers(role, domain);
				foreach (User user in users.Users.Values)
				{
					PushSingleContactToSpecificJIDOwner(user.JID, contactJID, displayName, SM, false);
				}
			}

		}

		/// <summary>
		/// This method takes a set of prequalified managed roster contacts and performs incremental additions
		/// or updates on existing roster sets of the ownerbare JID without displacing any additional personalization
		/// that the owner performs on his/her own roster, such as nicknames
		/// </summary>
		/// <param name="ownerBareJID">The JID of the owner to push the managed roster item to</param>
		/// <param name="contactJID">The JID of the item inside the managed roster object to push</param>
		/// <param name="displayName">A friendly name for the contact</param>
		/// <param name="SM">A SessionManager instance</param>
		/// <param name="isPotentialRemove">A boolean flag indicating whether the update is an addition or removal</param>
		private static void PushSingleContactToSpecificJIDOwner(JabberID ownerBareJID, JabberID contactJID, string displayName, SessionManager SM, bool isPotentialRemove)
		{
			if (SM.IsJIDOnlineAndAvailable(ownerBareJID))
			{
				RosterItem potentialItemAdd = new RosterItem(contactJID, displayName, "both");
				ManagedRosterItemCollection mricUserUnion = ManagedRosterCache.LookupManagedRosterForUser(ownerBareJID, SM);
				DataSet triggeringOwnerRosterCurrent = RosterUtilities.GetRoster(SM, ownerBareJID);
				RosterItem existingRosterItem = RosterUtilities.ExtractRosterItemFromRosterSet(triggeringOwnerRosterCurrent, contactJID);
				triggeringOwnerRosterCurrent.Dispose();
				if (existingRosterItem != null)
				{
					RosterItems toMerge = new RosterItems();
					toMerge.Add(existingRosterItem);
					mricUserUnion.Merge(toMerge);
				}
				PopulatePotentialRosterItem(potentialItemAdd, mricUserUnion);
				if (isPotentialRemove && potentialItemAdd.Groups.Count == 0)
				{
					potentialItemAdd.Subscription = "remove";
				}
				RosterChange rc = new RosterChange(potentialItemAdd);
				SendRosterChangeToAvailableResources(rc, ownerBareJID, SM);
			}
		}
		private static void UpdateRosterOwnersWithNewChildGroup(SessionManager SM, string domain, ManagedRoster parentRoster, ManagedRoster childRoster)
		{
			ManagedRosterIDToOwningJIDMapping.ConcreteRosterOwners cs = _ManagedRosterOwnerMapping.LookupRosterOwners(parentRoster.ManagedRosterID, true, new List<int>());
			foreach (JabberID userJID in cs.OwningJID)
			{
				UpdateOwnerForNewGroup(userJID, childRoster, SM, false);
			}

			Security.UserManager userMan = SM.GetUserManager(domain);
			foreach (string role in cs.OwningRoles)
			{
				RoleUsers users = userMan.GetRoleUsers(role, domain);
				foreach (User user in users.Users.Values)
				{
					UpdateOwnerForNewGroup(user.JID, childRoster, SM, false);
				}
			}

		}

		private static void UpdateOwnerForNewGroup(JabberID ownerBareJID, ManagedRoster childRoster, SessionManager sm, bool isRemove)
		{
			if (sm.IsJIDOnlineAndAvailable(ownerBareJID))
			{
				ManagedRosterItemCollection newGroupItems = childRoster.GetManagedRosterItems(true, null, new ArrayList());
				if (isRemove)
				{
					foreach (ManagedRosterItem newItem in newGroupItems)
					{
						newItem.Groups.Clear();
					}
				}
				ManagedRosterItemCollection existingItems = ManagedRosterCache.LookupManagedRosterForUser(ownerBareJID, sm, childRoster.JID);
				foreach (ManagedRosterItem ri in newGroupItems)
				{

					PopulatePotentialRosterItem(ri, existingItems);
					if (isRemove && ri.Groups.Count == 0)
					{
						ri.Subscription = "remove";
					}
				}
				if (newGroupItems.Count > 0)
				{
					RosterItems items = newGroupItems;
					RosterChange rc = new RosterChange(items);
					SendRosterChangeToAvailableResources(rc, ownerBareJID, sm);
				}
			}

		}

		private static void UpdateRosterOwnersWithNewRoleItem(SessionManager SM, ManagedRoster parentRoster, string roleName, string domain)
		{
			ManagedRosterIDToOwningJIDMapping.ConcreteRosterOwners cs = _ManagedRosterOwnerMapping.LookupRosterOwners(parentRoster.ManagedRosterID, true, new List<int>());
			Security.UserManager userMan = SM.GetUserManager(domain);
			RoleUsers users = userMan.GetRoleUsers(roleName, domain);
			ManagedRosterItemCollection mricForPush = new ManagedRosterItemCollection();
			foreach (User user in users.Users.Values)
			{
				ManagedRosterItem newItem = new ManagedRosterItem(user.JID, user.FriendlyName, RosterItem.SubscriptionTypes.both, parentRoster.DisplayName);
				mricForPush.Add(newItem);
			}

			foreach (JabberID userJID in cs.OwningJID)
			{
				PushRoleItemsToOwner(userJID, SM, mricForPush, parentRoster, false);
			}

			foreach (string role in cs.OwningRoles)
			{
				users = userMan.GetRoleUsers(role, domain);
				foreach (User user in users.Users.Values)
				{
					PushRoleItemsToOwner(user.JID, SM, mricForPush, parentRoster, false);
				}
			}

		}

		private static void PushRoleItemsToOwner(JabberID ownerBareJID, SessionManager SM, ManagedRosterItemCollection itemsToPush, ManagedRoster parentRoster, bool isremove)
		{
			if (SM.IsJIDOnlineAndAvailable(ownerBareJID))
			{
				ManagedRosterItemCollection itemsForPush = (ManagedRosterItemCollection)itemsToPush.Clone();
				ManagedRosterItemCollection existingItems = ManagedRosterCache.LookupManagedRosterForUser(ownerBareJID, SM, parentRoster.JID);
				foreach (ManagedRosterItem ri in itemsForPush)
				{
					PopulatePotentialRosterItem(ri, existingItems);
					if (isremove && ri.Groups.Count == 0)
					{
						ri.Subscription = "remove";
					}
				}

				{
					RosterItems items = itemsForPush;
					RosterChange rc = new RosterChange(items);
					SendRosterChangeToAvailableResources(rc, ownerBareJID, SM);
				}
			}

		}

		private static void UpdateRosterOwnersWithRemovedItem(int managedGroupId, SessionManager SM, JabberID contactJID, string domain)
		{
			ManagedRosterIDToOwningJIDMapping.ConcreteRosterOwners cs = _ManagedRosterOwnerMapping.LookupRosterOwners(managedGroupId, true, new List<int>());
			foreach (JabberID userJID in cs.OwningJID)
			{
				PushSingleContactToSpecificJIDOwner(userJID, contactJID, String.Empty, SM, true);
			}

			Security.UserManager userMan = SM.GetUserManager(domain);
			foreach (string role in cs.OwningRoles)
			{
				RoleUsers users = userMan.GetRoleUsers(role, domain);
				foreach (User user in users.Users.Values)
				{
					PushSingleContactToSpecificJIDOwner(user.JID, contactJID, String.Empty, SM, true);
				}
			}

		}

		private static void UpdateRosterOwnersWithRemovedRoleItem(string roleName, string domain, ManagedRoster parentRoster, SessionManager SM)
		{
			ManagedRosterIDToOwningJIDMapping.ConcreteRosterOwners cs = _ManagedRosterOwnerMapping.LookupRosterOwners(parentRoster.ManagedRosterID, true, new List<int>());
			Security.UserManager userMan = SM.GetUserManager(domain);
			ManagedRosterItemCollection mricForPush = new ManagedRosterItemCollection();
			RoleUsers users = userMan.GetRoleUsers(roleName, domain);
			foreach (User user in users.Users.Values)
			{
				ManagedRosterItem newItem = new ManagedRosterItem(user.JID, user.FriendlyName, RosterItem.SubscriptionTypes.both, String.Empty);
				newItem.Groups.Clear();
				mricForPush.Add(newItem);
			}

			foreach (JabberID userJID in cs.OwningJID)
			{
				PushRoleItemsToOwner(userJID, SM, mricForPush, parentRoster, true);
			}

			foreach (string role in cs.OwningRoles)
			{
				users = userMan.GetRoleUsers(role, domain);
				foreach (User user in users.Users.Values)
				{
					PushRoleItemsToOwner(user.JID, SM, mricForPush, parentRoster, true);
				}
			}

		}

		private static void UpdateRosterOwnersWithRemovedGroup(SessionManager SM, string domain, ManagedRoster parentRoster, ManagedRoster childRoster)
		{
			ManagedRosterIDToOwningJIDMapping.ConcreteRosterOwners cs = _ManagedRosterOwnerMapping.LookupRosterOwners(parentRoster.ManagedRosterID, true, new List<int>());
			foreach (JabberID userJID in cs.OwningJID)
			{
				UpdateOwnerForNewGroup(userJID, childRoster, SM, true);
			}

			Security.UserManager userMan = SM.GetUserManager(domain);
			foreach (string role in cs.OwningRoles)
			{
				RoleUsers users = userMan.GetRoleUsers(role, domain);
				foreach (User user in users.Users.Values)
				{
					UpdateOwnerForNewGroup(user.JID, childRoster, SM, true);
				}
			}

		}

		/// <summary>
		/// This method examines a potential roster item that needs to be updated to an existing contact's roster preferences
		/// and ensures that any changes to the roster item in already existing recepients do not remove or vary 
		/// these per-contact preferences.  Any new groups are added to the end of the potential roster item.
		/// </summary>
		/// <param name="potentialRosterItem">The roster item that was generated from some source that needs
		/// to be checked against the contact's existing roster item</param>
		/// <param name="existingManagedRosterItems">A roster item collection that contains the user's existing roster items
		/// that may have modified preferences base on managed roster inheritance</param>
		/// <returns>A boolean indicating if the roster item has been modified</returns>
		private static bool PopulatePotentialRosterItem(RosterItem potentialRosterItem, ManagedRosterItemCollection existingManagedRosterItems)
		{
			bool isModified = false;
			foreach (RosterItem ri in existingManagedRosterItems)
			{
				if (ri.JID.Equals(potentialRosterItem.JID, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
				{
					foreach (string groupName in ri.Groups)
					{
						if (!potentialRosterItem.Groups.Contains(groupName))
						{
							potentialRosterItem.Groups.Add(groupName);
							isModified = true;
						}
					}
				}
			}

			return isModified;
		}

		/// <summary>
		/// This method takes a particular roster change object and sends the roster change to any online endpoints on behalf of ownerBareJID
		/// </summary>
		/// <param name="rc">The roster change to send</param>
		/// <param name="ownerBareJID">The owner to whom the roster change should be delievered</param>
		private static void SendRosterChangeToAvailableResources(RosterChange rc, JabberID ownerBareJID, SessionManager SM)
		{
			UserResourcesCache.UserResourceLoginInformation[] loginInfo = UserResourcesCache.ReadUserResourcesByUserJID(ownerBareJID).UserResourceArray;
			JabberID resource;
			foreach (UserResourcesCache.UserResourceLoginInformation resourceLoginInformation in loginInfo)
			{
				resource = resourceLoginInformation.fullResourceJID.CloneAsJID();
				rc.To = new JabberID();
				rc.From = new JabberID();
				rc.SocketID = SM.GetSocketID(resource);
				if (SM.IsJIDOnlineAndAvailable(resource))
				{
					SM.SendAndForget(rc);
				}
			}

			// send presence updates to new owner about contacts the owner is supposed to be added to 
			foreach (RosterItem ri in rc.Items)
			{
				if (ri.Subscription.Equals("remove"))
				{
					PresenceUtilities.SendOutboundUnAvailablePresenceToNode(ri.JID.BareJID, ownerBareJID, SM);
				}
				else
				{
					PresenceUtilities.SendOutboundAvailablePresenceToNode(ri.JID.BareJID, ownerBareJID, SM);
				}
			}
		}

		/// <summary>
		/// This method takes a given managed group ID and pushes the roster of the can "unfortunate"
		/// owner that was just removed to all their online resources.  The roster of no activation is not large, but this
		/// method is not optimized at all as additional logic exists that will keep the remove owner's roster overlays
		/// in place.
		/// </summary>
		/// <param name="managedGroupID">The managed group whose owner is being evicted</param>
		/// <param name="ownerBareJID">The JID of the no longer affected owner</param>
		private static void PushRemovedOwnerChanges(int managedGroupID, JabberID ownerBareJID, SessionManager SM)
		{
			ManagedRoster r = _managedRosters.LookupRoster(managedGroupID, SM);
			ManagedRosterItemCollection existingHighPriority = LookupManagedRosterForUser(ownerBareJID, SM);

			// create a roster change containing the roster items for this removed owner
			// if the roster item is in there via another manager roster, add the values from the current managed roster as null
			// if not, the item must have been only on this removed roster and the item should be removed from the owner's roster
			RosterChange rc = new RosterChange();
			foreach (RosterItem roster in r.GetManagedRosterItems(true, null, new ArrayList()))
			{
				if (existingHighPriority.Contains(roster.JID.BareJID))
				{
					RosterItem ri = existingHighPriority.Item(roster.JID.BareJID).CloneAsRosterItem();
					rc.Items.Add(ri);
				}
				else
				{
					RosterItem ri = roster.CloneAsRosterItem();
					ri.Subscription = "remove";
					rc.Items.Add(ri);
				}
			}
			SendRosterChangeToAvailableResources(rc, ownerBareJID, SM);
		}
	}
}
