/*
 * Answers discovery requests for the reports administration entity. The identity and the single
 * enumerate feature are shown only to callers who may enumerate reports in the domain resolved
 * from their socket ID. ItemsQuery lists every report the owning gateway exposes, each as a node
 * on the JID the request was sent to. A client can then address each report by that node.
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
using WConvert = Raldatro.DrareTro.Server.ServerCore.WConvert;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Reports
{
	public class ReportsDisco : IAdminDiscoItem
	{
		private SessionManager _sm;
		private AdminGateway _adminGateway;
		/// <summary>
		/// Static, so all instances share one set. Each constructor call replaces it with a set
		/// holding the administration/reports identity.
		/// </summary>
		private static DiscoveryInfoIdentities _identities;
		private DiscoveryInfoIdentities _noIdentities = new DiscoveryInfoIdentities();

		public ReportsDisco(SessionManager sm, AdminGateway owningGateway)
		{
			_sm = sm;
			_adminGateway = owningGateway;

			_identities = new DiscoveryInfoIdentities();
			_identities.Add("administration", "reports", "DrareTro Server Report Viewer");
		}

		public DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
		{
			DiscoveryInfoFeatures f = new DiscoveryInfoFeatures();

			String domain = _sm.GetDomain(p.SocketID);

			if (_sm.CanUserPerformPolicy(domain, "reports_enumerate", p.SocketID))
			{
				f.Add(new DiscoveryInfoFeature("http://mividor.com/protocol/administration/reports/enumerate"));
			}
			return f;
		}

		/// <summary>
		/// Makes the same check as FeatureList, but reaches the session manager through the owning
		/// gateway.
		/// </summary>
		public bool ValidateSecurity(Packet p)
		{
			return _adminGateway.SessionManager.CanUserPerformPolicy(_adminGateway.SessionManager.GetDomain(p.SocketID), "reports_enumerate", p.SocketID);
		}
		public DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state)
		{
			if (ValidateSecurity(p))
				return _identities;

			return (_noIdentities);
		}

		public DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
		{
			String domain = _sm.GetDomain(p.SocketID);

			// Denied callers get an access-denied exception passed to the server's handler and a
			// null result.
			if (!_sm.CanUserPerformPolicy(domain, "reports_enumerate", p.SocketID))
			{
				_sm.Server.HandleException(new NotAuthorizedPacketException("Access Denied", p));
				return null;
			}

			DiscoveryItems di = new DiscoveryItems();

			// Each report yields an item whose JID is built from p.To.Clone() through WConvert,
			// with node and name taken from the report command. For the users-online report, that
			// gives node report.users.currently.online and name "Users Currently Online".
			foreach (AdHocCommand r in this._adminGateway.AllAvailableReports)
			{
				DiscoveryItem dItem = new DiscoveryItem();
				dItem.JID = WConvert.ToJabberID(p.To.Clone());
				dItem.Node = r.NodeName;
				dItem.Name = r.Name;
				di.Add(dItem);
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
			get { return "reports"; }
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
