/*
 * Answers service-discovery requests for the policies administration entity and lists the domain's
 * policies as child items. Each request is gated by session-manager policy checks keyed on the
 * requester's socket ID and its domain. ItemsQuery turns each policy into a JID under the
 * "policies" name, with the policy name as the resource. PolicyDisco uses the same "policies" name
 * and requires a resource.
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
	public class PoliciesDisco : IAdminDiscoItem
	{
		private SessionManager _sm;
		private AdminGateway _adminGateway;
		/// <summary>
		/// Static, so all instances share one set. Each constructor call replaces it with a new set
		/// holding the administration/policies identity.
		/// </summary>
		private static DiscoveryInfoIdentities _identities;
		private DiscoveryInfoIdentities _noIdentities = new DiscoveryInfoIdentities();
		public const string PoliciesNodeName = "http://admin-protocol.example/protocol/administration/policies";

		public PoliciesDisco(SessionManager sm, AdminGateway owningGateway)
		{
			_sm = sm;
			_adminGateway = owningGateway;

			_identities = new DiscoveryInfoIdentities();
			_identities.Add("administration", "policies", "DrareTro Server Policy Editor");
		}

		/// <summary>
		/// Three independent checks, each adding one explicitly built feature. A caller holding
		/// none of the three policies gets an empty list.
		/// </summary>
		public DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
		{
			DiscoveryInfoFeatures f = new DiscoveryInfoFeatures();

			String domain = _sm.GetDomain(p.SocketID);

			if (_sm.CanUserPerformPolicy(domain, "policies_enumerate", p.SocketID))
			{
				f.Add(new DiscoveryInfoFeature("http://mividor.com/protocol/administration/policies/Enumerate"));
			}

			if (_sm.CanUserPerformPolicy(domain, "policies_addrole", p.SocketID))
			{
				f.Add(new DiscoveryInfoFeature("http://mividor.com/protocol/administration/policies/AddRole"));
				
			}

			if (_sm.CanUserPerformPolicy(domain, "policies_removerole", p.SocketID))
			{
				f.Add(new DiscoveryInfoFeature("http://mividor.com/protocol/administration/policies/RemoveRole"));
			}
			
			return f;
		}

		public bool ValidateSecurity(Packet p)
		{
			return _adminGateway.SessionManager.CanUserPerformPolicy(_adminGateway.SessionManager.GetDomain(p.SocketID), "policies_enumerate", p.SocketID);
		}

		public DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state)
		{
			if (ValidateSecurity(p))
				return _identities;

			return (_noIdentities);
		}


		/// <summary>
		/// The item query should show the list of currently registered policies that can be handled.
		/// Each item will point to the Policy node.
		/// </summary>
		public DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
		{
			string domain = _sm.GetDomain(p.SocketID);

			// An unauthorised caller gets an access-denied exception passed to the server's
			// handler and a null result, not an empty list.
			if (!_sm.CanUserPerformPolicy(domain, "policies_enumerate", p.SocketID))
			{
				_sm.Server.HandleException(new NotAuthorizedPacketException("Access Denied", p));
				return null;
			}

			DiscoveryItems di = new DiscoveryItems();

			// The server part joins the gateway prefix and the caller's domain. For example,
			// prefix "admin" and domain "example.org" give "admin.example.org".
			string prefixedDomain = this.JIDPrefix + "." + domain;

			Raldatro.DrareTro.Server.ServerCore.Security.Policies.Policies policyList = _sm.PoliciySet(domain);
			// Makes one item per value in the domain's actual-policy dictionary, in the order its
			// value collection yields them. An empty dictionary gives an empty list.
			foreach (Raldatro.DrareTro.Server.ServerCore.Security.Policies.Policy policy in policyList.ActualPolicies().Values)
			{
				// The policy name goes into the resource of the JID, where the per-policy entity
				// reads it back.
				JabberID sn = new JabberID(this.JIDName, prefixedDomain, policy.Name);
				DiscoveryItem discoItem = new DiscoveryItem(sn);
				di.Add(discoItem);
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
			get { return "policies"; }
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
