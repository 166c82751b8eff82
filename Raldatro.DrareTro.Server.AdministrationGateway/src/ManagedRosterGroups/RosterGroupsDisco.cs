/*
 * Answers service-discovery requests for the managed roster group administration entity. What each
 * requester sees depends on the policies its session holds. FeatureList, IdentityList and
 * ItemsQuery each get the requester's domain from the packet's socket ID through the session
 * manager. They then ask whether that socket may perform a named policy in that domain. The other
 * interface members return fixed values that place the entity under the gateway's configured
 * prefix, with the name managedrosters and an empty node.
 */
using Raldatro.DrareTro;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Security;
using System;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups
{
	[Traceable(TraceLevel.Warning)]
	public class RosterGroupsDisco : IAdminDiscoItem
	{
		private SessionManager _sm;
		private AdminGateway _adminGateway;
		/// <summary>
		/// Static, so all instances share one set. Each constructor call replaces it with a new set
		/// holding the single administration/rosters identity.
		/// </summary>
		private static DiscoveryInfoIdentities _identities;

		public RosterGroupsDisco(SessionManager sm, AdminGateway owningGateway)
		{
			_sm = sm;
			_adminGateway = owningGateway;

			_identities = new DiscoveryInfoIdentities();
			_identities.Add("administration", "rosters", "DrareTro Server Managed Roster Editor");
		}

		/// <summary>
		/// Builds the list one policy at a time. Each of the six rostergroup policies the caller
		/// holds adds its matching feature, so a caller holding none gets an empty list rather than
		/// an error.
		/// </summary>
		public DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
		{
			DiscoveryInfoFeatures f = new DiscoveryInfoFeatures();

			String domain = _sm.GetDomain(p.SocketID);

			if (_sm.CanUserPerformPolicy(domain, "rostergroup_enumerate", p.SocketID))
			{
				f.Add("http://mividor.com/protocol/administration/rostergroups/enumerate");
			}

			if (_sm.CanUserPerformPolicy(domain, "rostergroup_modify", p.SocketID))
			{
				f.Add("http://mividor.com/protocol/administration/rostergroups/modify");
			}

			if (_sm.CanUserPerformPolicy(domain, "rostergroup_delete", p.SocketID))
			{
				f.Add("http://mividor.com/protocol/administration/rostergroups/delete");
			}

			if (_sm.CanUserPerformPolicy(domain, "rostergroup_create", p.SocketID))
			{
				f.Add("http://mividor.com/protocol/administration/rostergroups/create");
			}

			if (_sm.CanUserPerformPolicy(domain, "rostergroup_modify_members", p.SocketID))
			{
				f.Add("http://mividor.com/protocol/administration/rostergroups/modifymembers");
			}

			if (_sm.CanUserPerformPolicy(domain, "rostergroup_modify_owners", p.SocketID))
			{
				f.Add("http://mividor.com/protocol/administration/rostergroups/modifyowners");
			}

			return f;
		}

		/// <summary>
		/// Gives visibility when the caller may enumerate roster groups. It reaches the session
		/// manager through the owning gateway instead of the _sm field.
		/// </summary>
		public bool ValidateSecurity(Packet p)
		{
			return _adminGateway.SessionManager.CanUserPerformPolicy(_adminGateway.SessionManager.GetDomain(p.SocketID), "rostergroup_enumerate", p.SocketID);
		}

		/// <summary>
		/// An empty identity set shared across calls, returned to callers who fail ValidateSecurity
		/// so the entity's identity stays hidden from them.
		/// </summary>
		private DiscoveryInfoIdentities _noIdentities = new DiscoveryInfoIdentities();
		public DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state)
		{
			if (ValidateSecurity(p))
				return _identities;

			return _noIdentities;
		}

		/// <summary>
		/// Every caller gets an empty item list, whatever the policy check returns.
		/// </summary>
		public DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
		{
			DiscoveryItems di = new DiscoveryItems();

			string domain = _sm.GetDomain(p.SocketID);
			if (_sm.CanUserPerformPolicy(domain, "rostergroup_enumerate", p.SocketID))
			{
			}

			return di;
		}

		#region IAdminDiscoItem Members

		public string JIDPrefix
		{
			get { return _adminGateway.Configuration.PrefixName; }
		}

		public string Name
		{
			get { return String.Empty; }
		}

		public string NodeName
		{
			get { return String.Empty; }
		}

		public string JIDName
		{
			get { return "managedrosters"; }
		}

		public bool RequiresResource
		{
			get { return false; }
		}

		public PacketExtensions InfoExtensions(DiscoveryInfoRequest p, object state)
		{
			return null;
		}

		public PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, object state)
		{
			return null;
		}

		/// <summary>
		/// NodeName is empty, so only requests for the empty node match. A null argument gives
		/// false.
		/// </summary>
		public bool CanHandleNode(string nodeName)
		{
			return NodeName.Equals(nodeName);
		}

		public object BuildDiscoInfoState(DiscoveryInfoRequest p)
		{
			return null;
		}

		public object BuildDiscoItemsState(DiscoveryItemsRequest p)
		{
			return null;
		}

		#endregion
	}
}
