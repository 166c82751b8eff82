/*
 * Answers service-discovery queries for the administrative trace node. Every query first runs
 * ValidateSecurity, which checks the "admintrace" policy for the caller's socket in that socket's
 * domain. If the check passes, the feature and identity lists built in the constructor are
 * returned, and the items list has one entry per command in the owning gateway's
 * AdminTraceCommands. If it fails, empty lists are returned. The feature and identity lists are
 * static and are rebuilt by every constructor call, so they are shared by all instances.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;

using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using WConvert = Raldatro.DrareTro.Server.ServerCore.WConvert;
using TraceLevel = Raldatro.Trace.TraceLevel;

namespace Raldatro.DrareTro.Server.AdministrationGateway.AdminTrace
{
	[Traceable(TraceLevel.Medium)]
	public class AdminTraceDisco : IAdminDiscoItem, IDiscoveryEntity
	{
		#region Internals
		#region Member Variables
		/// <summary>
		/// Set once by the constructor: _sm answers the policy and domain lookups, and
		/// _adminGateway supplies the trace commands and the JID prefix.
		/// </summary>
		private SessionManager _sm = null;
		private AdminGateway _adminGateway = null;

		private static DiscoveryInfoFeatures _features=null;
		private static DiscoveryInfoIdentities _identities=null;
		#endregion

		#region Empty GetInfo responses (done this way so if the user has no permissions to the module ;)
		/// <summary>
		/// A caller without permission gets these empty lists instead of an error, so the module
		/// looks empty rather than forbidden.
		/// </summary>
		DiscoveryInfoFeatures _noFeatures = new DiscoveryInfoFeatures();
		DiscoveryInfoIdentities _noIdentities = new DiscoveryInfoIdentities();
		DiscoveryItems _noItems = new DiscoveryItems();
		#endregion
		#endregion

		#region Constructors
		public AdminTraceDisco(SessionManager sm, AdminGateway owningGateway)
		{
			_sm = sm;
			_adminGateway = owningGateway;

			_features = new DiscoveryInfoFeatures();
			_features.Add("http://jabber.org/protocol/disco#info");
			_features.Add("http://jabber.org/protocol/disco#items");
			_features.Add("http://jabber.org/protocol/commands");
			_features.Add("jabber:x:data");
			_features.Add("http://vendor.example/protocol/administration/trace");

			_identities = new DiscoveryInfoIdentities();
			_identities.Add("administration","trace","DrareTro Administrative Trace");
		}
		#endregion

		#region Interface IAdminDiscoveryItem & IDiscoveryEntity
		public bool ValidateSecurity( Packet p )
		{
			// The domain comes from the caller's socket, not from the packet's addresses, so the
			// policy is checked in the domain the caller's session belongs to.
			return _sm.CanUserPerformPolicy( _sm.GetDomain( p.SocketID ),"admintrace",p.SocketID);
		}

		public string JIDName{get{return "trace";}}
		public bool RequiresResource{get{return false;}}

		#region ancillary Disco Info item builders
		public DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
		{
			if(ValidateSecurity(p))
				return _features;

			return _noFeatures;
		}

		public DiscoveryInfoIdentities IdentityList( DiscoveryInfoRequest p, object state)
		{
			if(ValidateSecurity(p))
				return _identities;

			return _noIdentities;
		}

		/// <summary>
		/// Builds a new list on each call, so changes to the gateway's command list show up in the
		/// next query.
		/// </summary>
		public DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
		{
			if(ValidateSecurity(p))
			{
				DiscoveryItems ditems = new DiscoveryItems();
				DiscoveryItem ditem = null;
				foreach(Raldatro.DrareTro.Server.ServerCore.AdHocCommands.AdHocCommand c in _adminGateway.AdminTraceCommands)
				{
					ditem = new DiscoveryItem();
					// Each item is addressed to the JID the request was sent to, cloned and
					// converted, and only the node and name differ per command.
					ditem.JID = WConvert.ToJabberID(p.To.Clone());
					ditem.Node = c.NodeName;
					ditem.Name = c.Name;
					ditems.Add(ditem);
				}
				return ditems;
			}
			return _noItems;
		}

		/// <summary>
		/// The prefix comes from the gateway's configuration, so this entity's address follows that
		/// setting.
		/// </summary>
		public string JIDPrefix {get{return _adminGateway.Configuration.PrefixName;}}

		#endregion
		#endregion

		#region Interface IXMPPCommand
		public string Name{get{return string.Empty;}}
		public string NodeName{get{return string.Empty;}}

		public bool CanHandleNode( string nodeName)
		{
			// NodeName is empty, so this returns true only for an empty node name, which is the
			// entity's root node.
			return NodeName.Equals( nodeName );
		}

		/// <summary>
		/// Returning null here and from the other methods below means no extra extensions and no
		/// per-request state.
		/// </summary>
		public PacketExtensions InfoExtensions( DiscoveryInfoRequest p, object state )
		{
			return null;
		}

		public PacketExtensions ItemsExtensions( DiscoveryItemsRequest p, object state )
		{
			return null;
		}

		#region BuildState methods
		public object BuildDiscoInfoState( DiscoveryInfoRequest p )
		{
			return null;
		}
		public object BuildDiscoItemsState( DiscoveryItemsRequest p )
		{
			return null;
		}
		#endregion
		#endregion
	}
}
