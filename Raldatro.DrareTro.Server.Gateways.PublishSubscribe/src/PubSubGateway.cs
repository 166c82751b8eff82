/*
 * Plugs a publish-subscribe service into the server as an in-process gateway. The constructor
 * fetches three performance counters by name and zeroes them. Start refuses to run unless the
 * database reports the version that the configuration requires, and only then hands off to the
 * base start. ReadConfiguration rebuilds the packet handler table from a set of handler classes.
 * The discovery overrides answer service queries with a pubsub identity and a feature list shaped
 * by the configuration of the addressed domain.
 */
#region Imports

using System;
using System.Data;
using System.Data.OleDb;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PacketHandlers;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.IQ.Disco;

using DiscoveryInfoRequest	= Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoRequest;

#endregion

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe
{
	[Traceable(TraceLevel.Advanced)]
	public sealed class PubSubGateway :
		ConfigurableInProcessGatewayBase<
			PublishSubscribeGatewayConfig,
			PublishSubscribeDomainConfig>
	{
		/// <summary>
		/// Type information used for tracing internal information
		/// </summary>
		private Type _myType = typeof(PubSubGateway);

		/// <summary>
		/// Each counter handle is looked up once by name in the constructor and kept for the life
		/// of the gateway.
		/// </summary>
		private SafePerformanceCounter	_totalNotificationsSent;
		private SafePerformanceCounter	_notificationWithPayload;
		private SafePerformanceCounter	_notificationEvents;

		public PubSubGateway(ServerCore.Gateways.Gateways gatewaysCollection, SessionManager sm) : 
			base(gatewaysCollection, sm, "PublishSubscribe")
		{
			_totalNotificationsSent = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Total Notifications Sent");
			_notificationWithPayload = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Notifications with Payload Sent");
			_notificationEvents = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Notifications without Payload Sent");

			// Setting RawValue to zero makes each new gateway instance count from zero rather than
			// carrying on a value left in the shared counter.
			_totalNotificationsSent.RawValue = 0;
			_notificationWithPayload.RawValue = 0;
			_notificationEvents.RawValue = 0;
		}

		public override void Start()
		{
			#region Check Database Version is correct

			// If reading the configured version throws, startup stops in the catch below, so the
			// comparison never sees this null.
			string dbVersion = null;

			// Get the required database version
			try
			{
				dbVersion = Configuration.RequiredDatabaseVersion;
			}
			catch (Exception ex)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceError("Server", _myType, "Unable to read DrareTro Database Version, aborting Server startup.");
				// Any failure to read the configured version aborts startup, and the original
				// exception is kept as the inner exception.
				throw new ApplicationException("Unable to read DrareTro Database Version, aborting Server startup.", ex);
			}

			// check if the database version is correct
			using (DataSet ds = PubSubDBVersions.ReadLatestDraretroDatabaseVersion())
			{
				// Reading Tables[0] assumes the query returns at least one table, and an empty
				// table is fatal rather than a reason to skip the check.
				if (ds.Tables[0].Rows.Count == 0)
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceError("Server", _myType, "No PubSub database version was returned from the database, aborting Server startup.");

					throw new ApplicationException("No PubSub database version was returned from the database, aborting Server startup.");
				}

				// Only the first row's MaxDatabaseVersion column is read. The String.Equals below
				// is an exact, case-sensitive match, so a required "1.2" against a stored "1.2.0"
				// aborts startup.
				string latestVersion = Convert.ToString(ds.Tables[0].Rows[0]["MaxDatabaseVersion"]);

				// compare it to the required version
				if (!String.Equals(dbVersion, latestVersion))
				{
					string msg = String.Format("Incorrect Publish Subscribe Database Version - Required Version '{0}', Actual Version '{1}', aborting Server startup. ", dbVersion, latestVersion);

					if (WTrace.TraceEnabled)
						WTrace.TraceError("Server", _myType, msg);

					throw new ApplicationException(msg);
				}
			}

			#endregion 

			// The base start runs only after the version check passes, so the gateway never begins
			// work against a database version it does not expect.
			base.Start();
		}

		public override void Stop()
		{
			base.Stop();
		}

		public override void ReadConfiguration()
		{
			#region Handlers

			// Clearing first makes a repeated ReadConfiguration rebuild the handler table instead
			// of adding to the handlers already there.
			PacketHandlers.Clear();

			// hook up incoming packet handlers

			// CREATE NODE
			PacketHandlers.ScanClassForPacketHandlers(new CreateNodeHandlers(this));

			// DELETE NODE
			PacketHandlers.ScanClassForPacketHandlers(new DeleteNodeHandlers(this));

			// NODE SUBSCRIPTIONS
			PacketHandlers.ScanClassForPacketHandlers(new NodeSubscriptionHandlers(this));

			// NODE CONFIG
			PacketHandlers.ScanClassForPacketHandlers(new NodeConfigurationHandlers(this));

			// NODE AFFILIATIONS
			PacketHandlers.ScanClassForPacketHandlers(new NodeAffiliationHandlers(this));

			// ITEM PUBLISH
			PacketHandlers.ScanClassForPacketHandlers(new ItemPublishHandlers(this));

			// DELETE NODE ITEMS
			PacketHandlers.ScanClassForPacketHandlers(new DeleteNodeItemHandlers(this));

			// DISCO INFO
			PacketHandlers.ScanClassForPacketHandlers(new DiscoInfoHandler(this));

			// DISCO ITEM
			PacketHandlers.ScanClassForPacketHandlers(new DiscoItemHandler(this));

			// -- Jabber/Iq

			// IQ Handlers
			PacketHandlers.ScanClassForPacketHandlers(new IQTimeHandlers(this));
			// Each handler object is built with this gateway, so the handlers can reach its
			// configuration and session services.
			PacketHandlers.ScanClassForPacketHandlers(new IQVersionHandlers(this));

			// IQ ping support
			PacketHandlers.ScanClassForPacketHandlers(new IQPingHandlers(this));
			#endregion
		}

		/// <summary>
		/// The core pubsub feature is always listed. The optional features depend on the domain
		/// configuration found for the request's target server JID.
		/// </summary>
		public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
		{
			DiscoveryInfoFeatures result = new DiscoveryInfoFeatures();

			// All the gateway/plugin needs to support is the core
			result.Add("http://jabber.org/protocol/pubsub");

			// Determine config
			
			PublishSubscribeDomainConfig dc = GetDomainConfiguration(p.To.ServerJID);

			// When no configuration exists for that domain, the reply lists only the core feature,
			// even item-ids.
			if (dc == null)
				return result;

			if (dc.InstantNodesEnabled)
				result.Add("http://jabber.org/protocol/pubsub#instant-nodes");

			// Optional

			if (dc.NodeCreationEnabled)
				result.Add("http://jabber.org/protocol/pubsub#create-nodes");

			// item-ids is listed whenever a domain configuration exists, with no flag controlling
			// it.
			result.Add("http://jabber.org/protocol/pubsub#item-ids");

			// Optional
			if (dc.NodeMetaDataEnabled)
				result.Add("http://jabber.org/protocol/pubsub#meta-data");

			// Optional
			if (dc.EnableConfiguration)
				result.Add("http://jabber.org/protocol/pubsub#config-node");

			// Optional
			if (dc.NodeDeletionEnabled)
				result.Add("http://jabber.org/protocol/pubsub#delete-nodes");

			// Optional
			if (dc.EnableItemRetraction)
				result.Add("http://jabber.org/protocol/pubsub#delete-any");
			
			// Optional
			if (dc.EnableAffiliationRetrieval)
				result.Add("http://jabber.org/protocol/pubsub#retrieve-affiliations");

			// Optional
			if (dc.EnablePersistantNodeItems)
				result.Add("http://jabber.org/protocol/pubsub#persistent-items");
			
			return result;
		}

		public override DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state)
		{
			DiscoveryInfoIdentities result = new DiscoveryInfoIdentities();

			// Category "pubsub" with type "service" and an empty display name.
			DiscoveryInfoIdentity identity = new DiscoveryInfoIdentity("pubsub", "service", string.Empty);
			result.Add(identity);

			return result;
		}

		public override string NamePrefix
		{
			get 
			{
				// Falls back to "pubsub" while no configuration is loaded, so the prefix is never
				// null before configuration is read.
				if (Configuration != null)
					return Configuration.PrefixName;	
				else
					return "pubsub";
			}
		}

		public override bool IsDefaultPacketHandler
		{
			get
			{
				// Returning false means this gateway does not declare itself the default packet
				// handler.
				return false;
			}
		}

		public override string FriendlyDescription
		{
			get
			{
				// Fixed descriptive text that does not depend on configuration.
				return "A Publish Subscribe implementation based on JEP-0060 for use with the DrareTro Server";
			}
		}

		public override string FriendlyName
		{
			get
			{
				return "Publish Subscribe Gateway";
			}
		}
	}
}
