/*
 * Answers discovery requests for a single policy, addressed by a "policies" JID whose resource
 * names the policy. The constructor registers the instance with the session manager for discovery,
 * so constructing it is enough to make it reachable. Features depend on the caller's policy
 * rights. No identity is reported, and ItemsQuery lists the roles bound to the named policy.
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

namespace Raldatro.DrareTro.Server.AdministrationGateway.Policies
{
	[Traceable(TraceLevel.Warning)]
	public class PolicyDisco : IAdminDiscoItem
	{
		private SessionManager _sm;
		private AdminGateway _adminGateway;
		public const string PolicyNodeName = "http://admin-protocol.example/protocol/administration/policy";

		public PolicyDisco(SessionManager sm, AdminGateway owningGateway)
		{
			_sm = sm;
			_adminGateway = owningGateway;
			// Registration happens inside the constructor, so each new instance registers itself
			// and is handed out before construction finishes.
			_sm.RegisterDiscoveryEntity(this);
		}

		public DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
		{
			DiscoveryInfoFeatures f = new DiscoveryInfoFeatures();
			String domain = _sm.GetDomain(p.SocketID);

			// Offers the same three features as the policies entity, checked in a different order,
			// so they appear in the list in that order.
			if (_sm.CanUserPerformPolicy(domain, "policies_addrole", p.SocketID))
			{
				f.Add(new DiscoveryInfoFeature("http://mividor.com/protocol/administration/policies/AddRole"));
				
			}

			if (_sm.CanUserPerformPolicy(domain, "policies_enumerate", p.SocketID))
			{
				f.Add(new DiscoveryInfoFeature("http://mividor.com/protocol/administration/policies/Enumerate"));
			}

			if (_sm.CanUserPerformPolicy(domain, "policies_removerole", p.SocketID))
			{
				f.Add(new DiscoveryInfoFeature("http://mividor.com/protocol/administration/policies/RemoveRole"));
			}

			return f ;
		}

		/// <summary>
		/// Returns a new empty identity set on every call, whatever the caller's rights.
		/// </summary>
		public DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state)
		{
			return new DiscoveryInfoIdentities();
		}

		public DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
		{
			String domain = _sm.GetDomain(p.SocketID);

			// Denied callers get an access-denied exception sent to the server's handler and a
			// null result.
			if (!_sm.CanUserPerformPolicy(domain, "policies_enumerate", p.SocketID))
			{
				_sm.Server.HandleException(new NotAuthorizedPacketException("Access Denied", p));
				return null;
			}

			DiscoveryItems di = new DiscoveryItems();

			// The policy name is the resource of the addressed JID, which matches RequiresResource
			// being true.
			string policyName = p.To.Resource;
			String[] roles = _sm.RolesForPolicy(domain, policyName);
			// Makes one item per role, each built from the requested JID and the role name. A
			// policy with no roles yields an empty list.
			foreach (string s in roles)
			{
				di.Add(new DiscoveryItem(p.To, s));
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
			get { return PolicyNodeName; }
		}

		public string JIDName
		{
			get { return "policies"; }
		}

		public bool RequiresResource
		{
			get { return true; }
		}

		public PacketExtensions InfoExtensions(DiscoveryInfoRequest p, object state)
		{
			return null;
		}

		public PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, object state)
		{
			return null;
		}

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
