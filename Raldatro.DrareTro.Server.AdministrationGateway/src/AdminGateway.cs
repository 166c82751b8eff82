/*
 * Builds and exposes the administration gateway's ad hoc commands, packet handlers and discovery
 * entities, and answers service discovery queries for the gateway and its sub-entities.
 * ReadConfiguration fills per-category command lists and registers each command with the
 * AdHocCommandProcessor under a category string. It also scans handler classes into PacketHandlers
 * and rebuilds the discovery entity collection. The discovery methods then pick between a
 * gateway-level answer, a matching entity from that collection, or the command processor,
 * depending on whether the target JID has a node part and whether the request carries a disco
 * node. Until ReadConfiguration has run, the entity collection is empty, so entity lookups fall
 * through to their empty or null defaults.
 */
using System;
using System.Collections.Generic;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.AdministrationGateway.Configuration;
using Raldatro.DrareTro.Server.AdministrationGateway.Roles;
using Raldatro.DrareTro.Server.AdministrationGateway.Policies;
using Raldatro.DrareTro.Server.AdministrationGateway.AdminTrace;
using Raldatro.DrareTro.Server.AdministrationGateway.Users;
using Raldatro.DrareTro.Server.AdministrationGateway.Reports;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.AdministrationGateway.ServerConfiguration;
using Raldatro.DrareTro.Server.AdministrationGateway.Logging;
using Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Raldatro.DrareTro.Server.AdministrationGateway.ServerToServer;

namespace Raldatro.DrareTro.Server.AdministrationGateway
{
	public class AdminGateway : DiscoverableInProcessGatewayBase<AdminGatewayConfig>
	{
		/// <summary>
		/// Starts empty and is replaced by a fresh collection in every ReadConfiguration call, so
		/// the discovery methods only see entities from the latest configuration read.
		/// </summary>
		DiscoveryEntityCollection _discoEntities = new DiscoveryEntityCollection();
		/// <summary>
		/// These lists are filled in ReadConfiguration and cleared at its start; only the reports
		/// and admin trace lists are exposed through properties.
		/// </summary>
		List<Reports.ReportCommand> _allReports = new List<Reports.ReportCommand>();
		List<AdminTrace.AdminTraceAdHocCommand> _adminTraceCommands = new List<AdminTraceAdHocCommand>();
		List<Policies.PolicyCommand> _policyCommands = new List<PolicyCommand>();
		List<Roles.RoleCommand> _roleCommands = new List<RoleCommand>();
		List<Users.UserCommand> _userCommands = new List<UserCommand>();
		List<ServerConfigurationCommand> _serverCommands = new List<ServerConfigurationCommand>();
		List<LoggingCommand> _loggingCommands = new List<LoggingCommand>();
		List<RosterGroupCommand> _managedRosterCommands = new List<RosterGroupCommand>();

		public AdminGateway(ServerCore.Gateways.Gateways gatewaysCollection, SessionManager sm)
			: base(gatewaysCollection, sm)
		{
		}

		/// <summary>
		/// Returns the live list rather than a copy, so callers see the contents rebuilt by each
		/// ReadConfiguration call.
		/// </summary>
		public List<AdminTraceAdHocCommand> AdminTraceCommands
		{
			get { return this._adminTraceCommands; }
		}

		public List<Reports.ReportCommand> AllAvailableReports
		{
			get { return this._allReports; }
		}

		public override void ReadConfiguration()
		{
			// Clearing first means that calling ReadConfiguration again rebuilds these lists
			// instead of appending a second set of command instances to them.
			this._roleCommands.Clear();
			this._userCommands.Clear();
			this._policyCommands.Clear();
			this._allReports.Clear();
			this._adminTraceCommands.Clear();
			this._loggingCommands.Clear();
			this._serverCommands.Clear();
			this._managedRosterCommands.Clear();


			#region roles commands

			this._roleCommands.Add(new Roles.CreateRole(this));
			this._roleCommands.Add(new Roles.DeleteRole(this));
			this._roleCommands.Add(new Roles.EnumerateDistributionRolesCommand(this));
			this._roleCommands.Add(new Roles.EnumerateSecurityRolesCommand(this));

			// The first argument to AddCommand is the category under which the processor files the
			// command; each block below uses its own category string.
			foreach (RoleCommand cmd in this._roleCommands)
				this.AdHocCommandProcessor.AddCommand("roles", cmd);
			#endregion


			#region users commands
			this._userCommands.Add(new Users.CreateUserCommand(this));
			this._userCommands.Add(new Users.DeleteUserCommand(this));
			this._userCommands.Add(new Users.AddRoleToUserCommand(this));
			this._userCommands.Add(new Users.DeleteRoleFromUserCommand(this));
			this._userCommands.Add(new Users.GetUserRolesCommand(this));
			this._userCommands.Add(new Users.GetUserCommand(this));

			foreach (UserCommand cmd in this._userCommands)
				this.AdHocCommandProcessor.AddCommand("users", cmd);
			#endregion


			#region policies commands
			// Policy commands, like the admin trace commands below, are built with the
			// SessionManager as well as the gateway.
			this._policyCommands.Add(new AddRoleToPolicyCommand(this.SessionManager, this));
			this._policyCommands.Add(new RemoveRoleFromPolicyCommand(this.SessionManager, this));
			this._policyCommands.Add(new EnumeratePoliciesCommand(this.SessionManager, this));
			this._policyCommands.Add(new CheckPermissionCommand(this.SessionManager, this));

			foreach (PolicyCommand cmd in this._policyCommands)
				this.AdHocCommandProcessor.AddCommand("policies", cmd);
			#endregion


			#region reports commands
			this._allReports.Add(new ReportTopActiveUsers(this));
			this._allReports.Add(new ReportTopInactiveUsers(this));
			this._allReports.Add(new ReportTopStorageUsers(this));
			this._allReports.Add(new ReportUsersCurrentlyOnline(this));

			foreach (ReportCommand cmd in this._allReports)
				this.AdHocCommandProcessor.AddCommand("reports", cmd);
			#endregion


			#region admin trace commands
			this._adminTraceCommands.Add(new BeginAdminTraceSessionCommand(this.SessionManager, this));
			this._adminTraceCommands.Add(new ChangeClassTraceLevelCommand(this.SessionManager, this));
			this._adminTraceCommands.Add(new EndAdminTraceSessionCommand(this.SessionManager, this));
			this._adminTraceCommands.Add(new GetClassTraceLevelsCommand(this.SessionManager, this));

			foreach (AdminTraceAdHocCommand cmd in this._adminTraceCommands)
				this.AdHocCommandProcessor.AddCommand("trace", cmd);
			#endregion


			#region server configuration commands
			this._serverCommands.Add(new EditLoggingSettingCommand(this));
			this._serverCommands.Add(new EnumerateLoggingSettingCommand(this));
			this._serverCommands.Add(new EditDomainConfigurationCommand(this));
			this._serverCommands.Add(new EnumerateDomainConfigurationCommand(this));

			foreach (ServerConfigurationCommand cmd in this._serverCommands)
				this.AdHocCommandProcessor.AddCommand("serverconfiguration", cmd);
			#endregion


			#region logigng commands
			this._loggingCommands.Add(new GetPacketXML(this));
			this._loggingCommands.Add(new PacketHistoryLoggingCommand(this));
			this._loggingCommands.Add(new PacketHistoryLoggingCommandEx(this));
			this._loggingCommands.Add(new BroadcastRecipientCommand(this));
			this._loggingCommands.Add(new GetPacketLoggingCommand(this));

			foreach (LoggingCommand cmd in this._loggingCommands)
				this.AdHocCommandProcessor.AddCommand("logging", cmd);
			#endregion


			#region managed roster commands
			this._managedRosterCommands.Add(new CreateRosterGroupCommand(this));
			this._managedRosterCommands.Add(new DeleteRosterGroupCommand(this));
			this._managedRosterCommands.Add(new EnumerateRosterGroupCommand(this));
			this._managedRosterCommands.Add(new EnumerateAllRosterGroupsCommand(this));
			this._managedRosterCommands.Add(new ModifyRosterGroupCommand(this));
			this._managedRosterCommands.Add(new GetGroupItemRoleTemplateCommand(this));
			this._managedRosterCommands.Add(new GetGroupItemUserTemplateCommand(this));
			this._managedRosterCommands.Add(new CreateRosterGroupItemMemberCommand(this));
			this._managedRosterCommands.Add(new DeleteRosterGroupItemMemberCommand(this));
			this._managedRosterCommands.Add(new CreateRosterGroupOwnerCommand(this));
			this._managedRosterCommands.Add(new DeleteRosterGroupOwnerCommand(this));
			this._managedRosterCommands.Add(new GetGlobalSettingsInfoCommand(this));
			this._managedRosterCommands.Add(new SetGlobalSettingsCommand(this));

			foreach (RosterGroupCommand cmd in this._managedRosterCommands)
				this.AdHocCommandProcessor.AddCommand("managedrosters", cmd);
			#endregion


			#region s2s commands
			// The s2s commands are registered straight with the processor and are kept in no list,
			// so no property exposes them.
			this.AdHocCommandProcessor.AddCommand("s2s", new GetListsCommand(this));
			this.AdHocCommandProcessor.AddCommand("s2s", new ModifyListsCommand(this));
			this.AdHocCommandProcessor.AddCommand("s2s", new ResetConnectionCommand(this));
			#endregion

			
			// Each handler object gets this gateway and is scanned for its handler methods;
			// together they cover disco info, disco items, commands, dataset-enabled commands,
			// version and ping.
			this.PacketHandlers.ScanClassForPacketHandlers(new IQDiscoInfoHandlers(this));
			this.PacketHandlers.ScanClassForPacketHandlers(new IQDiscoItemsHandlers(this));
			this.PacketHandlers.ScanClassForPacketHandlers(new IQCommandHandlers(this));
			this.PacketHandlers.ScanClassForPacketHandlers(new IQDatasetEnabledCommandHandlers(this));
			this.PacketHandlers.ScanClassForPacketHandlers(new IQVersionHandlers(this));
			this.PacketHandlers.ScanClassForPacketHandlers(new IQPingHandlers(this));


			// Entity order matters: the lookup loops in the discovery methods stop at the first
			// entity whose JIDName and resource requirement match.
			this._discoEntities = new DiscoveryEntityCollection();
			this._discoEntities.Add(new PoliciesDisco(this.SessionManager, this));
			this._discoEntities.Add(new PolicyDisco(this.SessionManager, this));
			this._discoEntities.Add(new UsersDisco(this.SessionManager, this));
			this._discoEntities.Add(new ReportsDisco(this.SessionManager, this));
			this._discoEntities.Add(new RolesDisco(this.SessionManager, this));
			this._discoEntities.Add(new AdminTraceDisco(this.SessionManager, this));
			this._discoEntities.Add(new ServerConfigurationDisco(this.SessionManager, this));
			this._discoEntities.Add(new LoggingDisco(this.SessionManager, this));
			this._discoEntities.Add(new RosterGroupsDisco(this.SessionManager, this));
			this._discoEntities.Add(new S2SDisco(this.SessionManager, this));
			// The command processor is itself listed as a discovery entity, so an unfiltered items
			// query also reports it.
			this._discoEntities.Add(this.AdHocCommandProcessor);


			// Hooks a static handler to the server's socket-closed event so the admin trace code
			// is notified when a connection closes.
			this.SessionManager.Server.SocketClosed += new Raldatro.DrareTro.Server.ServerCore.Server.SocketClosedEventHandler(AdminTrace.CloseStreamRequestHandler.CloseStreamRequestHandlerMethod);
		}

		public override void Stop()
		{
			// The base gateway is stopped before all admin trace sessions are shut down.
			base.Stop();
			AdminTraceSessions.Instance.ShutDownAll();
		}

		public override string NamePrefix
		{
			get { return this.Configuration.PrefixName; }
		}

		public override string FriendlyDescription
		{
			get { return "Provides administration functions to the DrareTro Server"; }
		}

		public override string FriendlyName
		{
			get { return "DrareTro Server Administration Gateway"; }
		}

		public override bool IsDefaultPacketHandler
		{
			get { return false; }
		}

		/// <summary>
		/// Returning true tells the server core that full JIDs addressed straight to this gateway
		/// are handled here without routing.
		/// </summary>
		public override bool HandlesDirectlyAddressedFullyQualifiedJIDSWithoutRouting
		{
			get
			{
				return true;
			}
		}

		public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object o)
		{ // We need to check a few things: 1) to see if someone is seeking the list
		  // of features for this service or one of it's subservices.  
			if (!p.To.HasNode)
			{ // This is the easy case, the person is simply asking what 
			  // features we have on the service level.  Just send back 
			  // the default list and be done with it.
				return this.DiscoveryFeatures;
			}
			// The target JID has a node part here; an empty disco node means the question is about
			// the entity named by that JID node rather than about a command node.
			if (p.Node.Equals(string.Empty))
			{
				// If no entity matches, this empty feature set is what is returned.
				DiscoveryInfoFeatures to_return = new DiscoveryInfoFeatures();

				foreach (IDiscoveryEntity disco_entity in this._discoEntities)
				{
					if (disco_entity is IAdminDiscoItem)
					{
						// An entity matches only when its JIDName equals the JID's user name and
						// its RequiresResource equals whether the JID carries a resource; for
						// example, a JID with user name n and a resource matches only an entity
						// with JIDName n and RequiresResource true.
						if ((p.To.UserName.Equals((disco_entity as IAdminDiscoItem).JIDName))
							&& (p.To.HasResource == (disco_entity as IAdminDiscoItem).RequiresResource))
						{

							to_return = disco_entity.FeatureList(p, o);
							break;
						}
					}
				}
				return to_return;
			}
			else
			{
				// A non-empty disco node is answered by the command processor if it claims the
				// node; otherwise the reply is an empty feature set.
				if (this.AdHocCommandProcessor.CanHandleNode(p.Node))
					return this.AdHocCommandProcessor.FeatureList(p, o);

				return new DiscoveryInfoFeatures();
			}
		}

		/// <summary>
		/// Uses the same three-way split as FeatureList, except that a JID without a node part gets
		/// one identity in the Gateway_Administration category, named with this gateway's Name.
		/// </summary>
		public override DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state)
		{
			if (!p.To.HasNode)
			{
				DiscoveryInfoIdentities to_return = new DiscoveryInfoIdentities();
				DiscoveryInfoIdentity ident = new DiscoveryInfoIdentity(AdministrativeDiscoCategories.Gateway_Administration, this.Name);

				to_return.Add(ident);

				return to_return;
			}
			else
			{
				if (p.Node.Equals(string.Empty))
				{
					DiscoveryInfoIdentities to_return = new DiscoveryInfoIdentities();

					foreach (IDiscoveryEntity disco_entity in this._discoEntities)
					{
						if (disco_entity is IAdminDiscoItem)
						{
							if ((p.To.UserName.Equals((disco_entity as IAdminDiscoItem).JIDName))
								&& (p.To.HasResource == (disco_entity as IAdminDiscoItem).RequiresResource))
							{
								// The matching entity's identity list replaces the empty one; with
								// no match the empty list is returned.
								to_return = disco_entity.IdentityList(p, state);
								break;
							}
						}
					}
					return to_return;
				}
				else
				{
					if (this.AdHocCommandProcessor.CanHandleNode(p.Node))
						return this.AdHocCommandProcessor.IdentityList(p, state);

					return new DiscoveryInfoIdentities();
				}
			}
		}

		/// <summary>
		/// The branches here test the JID node the opposite way from the info methods: a JID with a
		/// node part is sent to the matching entity, while a JID without one and with an empty
		/// disco node lists every entity.
		/// </summary>
		public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
		{
			DiscoveryItems to_return = new DiscoveryItems();

			// The domain tied to the requesting socket is the base for every JID built in the
			// listing below.
			string domain = this.SessionManager.GetDomain(p.SocketID);

			if (p.To.HasNode)
			{
				foreach (IDiscoveryEntity disco_entity in this._discoEntities)
				{
					if (disco_entity is IAdminDiscoItem)
					{
						if ((p.To.UserName.Equals((disco_entity as IAdminDiscoItem).JIDName))
							&& (p.To.HasResource == (disco_entity as IAdminDiscoItem).RequiresResource))
						{
							to_return = disco_entity.ItemsQuery(p, state);
							break;
						}
					}
				}
				return to_return;
			}
			else
			{

				if (p.Node.Equals(string.Empty))
				{
					foreach (IDiscoveryEntity disco_entity in this._discoEntities)
					{
						string jid_domain = disco_entity.JIDPrefix.Equals(string.Empty) ? domain : disco_entity.JIDPrefix + "." + domain;
						DiscoveryItem item = null;
						if (disco_entity is IAdminDiscoItem)
						{
							string full_jid = (disco_entity as IAdminDiscoItem).JIDName + "@" + jid_domain;

							item = new DiscoveryItem(new JabberID(full_jid), disco_entity.Name, disco_entity.NodeName);
						}
						else
						{
							item = new DiscoveryItem(new JabberID(jid_domain), disco_entity.Name, disco_entity.NodeName);
						}

						to_return.Add(item);
					}
					return to_return;
				}
				else
				{
					// A JID without a node part and with a non-empty disco node goes to the
					// command processor if it claims the node, else an empty item list is
					// returned.
					if (this.AdHocCommandProcessor.CanHandleNode(p.Node))
						return this.AdHocCommandProcessor.ItemsQuery(p, state);

					return new DiscoveryItems();
				}
			}
		}

		/// <summary>
		/// This string is also the name given to the gateway-level identity returned by
		/// IdentityList.
		/// </summary>
		public override string Name
		{
			get { return "Raldatro XMPP Administractive Gateway"; }
		}

		public override PacketExtensions InfoExtensions(DiscoveryInfoRequest p, object state)
		{
			// A JID without a node part gets no extensions at all, not even an empty set.
			if (!p.To.HasNode)
			{
				return null;
			}
			else
			{
				if (p.Node.Equals(string.Empty))
				{
					PacketExtensions to_return = null;

					foreach (IDiscoveryEntity disco_entity in this._discoEntities)
					{
						if (disco_entity is IAdminDiscoItem)
						{
							if ((p.To.UserName.Equals((disco_entity as IAdminDiscoItem).JIDName))
								&& (p.To.HasResource == (disco_entity as IAdminDiscoItem).RequiresResource))
							{
								// With no matching entity the loop leaves to_return null, so null
								// is returned for an unregistered entity as well.
								to_return = disco_entity.InfoExtensions(p, state);
								break;
							}
						}
					}


					return to_return;
				}
				else
				{
					// For a non-empty disco node the command processor supplies the extensions
					// when it claims the node; otherwise null is returned.
					if (this.AdHocCommandProcessor.CanHandleNode(p.Node))
						return this.AdHocCommandProcessor.InfoExtensions(p, state);

					return null;
				}
			}
		}

		/// <summary>
		/// Same PacketExtensions as Info, same handling of unregistered entity.
		/// </summary>
		public PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, object state)
		{
			// Unlike ItemsQuery, this follows the same JID-node orientation as InfoExtensions: no
			// JID node gives null, an empty disco node looks up a matching entity, and any other
			// node goes to the command processor.
			if (!p.To.HasNode)
			{
				return null;
			}
			else
			{
				if (p.Node.Equals(string.Empty))
				{
					PacketExtensions to_return = null;

					foreach (IDiscoveryEntity disco_entity in this._discoEntities)
					{
						if (disco_entity is IAdminDiscoItem)
						{
							if ((p.To.UserName.Equals((disco_entity as IAdminDiscoItem).JIDName))
								&& (p.To.HasResource == (disco_entity as IAdminDiscoItem).RequiresResource))
							{
								to_return = disco_entity.ItemsExtensions(p, state);
								break;
							}
						}
					}


					return to_return;
				}
				else
				{
					if (this.AdHocCommandProcessor.CanHandleNode(p.Node))
						return this.AdHocCommandProcessor.ItemsExtensions(p, state);

					return null;
				}
			}
		}

		/// <summary>
		/// Claims every node, so node filtering happens inside the discovery methods above, which
		/// return empty or null results for nodes that neither an entity nor the command processor
		/// handles.
		/// </summary>
		public override bool CanHandleNode(string nodeName)
		{
			return true;
		}
	}
}
