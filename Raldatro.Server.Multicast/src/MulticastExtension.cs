/*
 * Runs the multicast service as an in-process gateway, typed by its component configuration and
 * its per-domain configuration. Start first checks that the database schema version equals the
 * configured required version. Only then does it hand over to the base start. ReadConfiguration
 * rebuilds the set of packet handlers from six handler objects. FeatureList and IdentityList
 * answer service-discovery info requests with a fixed feature and a fixed identity.
 */
using System;
using System.Data;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Raldatro.Server.Multicast.Configuration;
using Raldatro.Server.Multicast.Data;
using Raldatro.Server.Multicast.PacketHandlers;
using Raldatro.Trace;

namespace Raldatro.Server.Multicast
{
	[Traceable( TraceLevel.Verbose )]
	public sealed class MulticastExtension : ConfigurableInProcessGatewayBase<MulticastExtensionConfig, MulticastExtensionDomainConfig>
	{
		/// <summary>
		/// Type passed to the trace calls as the source of each message.
		/// </summary>
		private System.Type _myType = typeof( MulticastExtension );

		public MulticastExtension( Gateways gatewaysCollection, SessionManager sm )
		: base( gatewaysCollection, sm, "Multicast" )
		{
		}


		/// <summary>
		/// FriendlyDescription.
		/// </summary>
		public override string FriendlyDescription
		{
			get
			{
				return "DrareTro Server Multicast Extension based on XEP-0033";
			}
		}


		/// <summary>
		/// FriendlyName.
		/// </summary>
		public override string FriendlyName
		{
			get
			{
				return "DrareTro Server Multicast Extension";
			}
		}


		/// <summary>
		/// IsDefaultPacketHandler.
		/// </summary>
		public override bool IsDefaultPacketHandler
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		/// NamePrefix.
		/// </summary>
		public override string NamePrefix
		{
			get
			{
				// Before a configuration is loaded, the prefix falls back to the literal
				// "multicast".
				if ( Configuration != null )
				{
					return Configuration.PrefixName;
				}
				return "multicast";
			}
		}


		/// <summary>
		/// Start.
		/// </summary>
		public override void Start()
		{
			// check to see that we have the correct version of the DrareTro database
			// schema, we need this in order to continue (rather than throwing an
			// exception later.

			string requiredDBVersion = null;
			// Any failure reading the required version becomes an ApplicationException, with the
			// original exception as the inner exception, so startup stops here.
			try
			{
				requiredDBVersion = Configuration.RequiredDatabaseVersion;
			}
			catch ( Exception ex )
			{
				if ( WTrace.TraceEnabled )
					WTrace.TraceError( "Server", _myType, "Unable to read DrareTro Database Version, aborting Server startup." );
				throw new ApplicationException( "Unable to read DrareTro Database Version, aborting Server startup.", ex );
			}

			using ( DataSet ds = MulticastDBVersions.ReadLatestDraretroDatabaseVersion() )
			{
				// An empty result set also aborts startup, because there is no version to compare.
				if ( ds.Tables[0].Rows.Count==0 )
				{
					if ( WTrace.TraceEnabled )
						WTrace.TraceError( "Server", _myType, "No Multicast database version was returned from the database, aborting Server startup." );
					throw new ApplicationException( "No Multicast database version was returned from the database, aborting Server startup." );			
				}
				// Only the first row's MaxDatabaseVersion is used; Convert.ToString turns a DBNull
				// value into an empty string.
				string currentVersion = Convert.ToString( ds.Tables[0].Rows[0]["MaxDatabaseVersion"] );
				// String.Equals compares ordinally and case-sensitively, so "1.2" against "1.20"
				// aborts. A null required version also aborts against any returned value.
				if ( !String.Equals( requiredDBVersion, currentVersion ) )
				{
					string errorMsg = String.Format( "Incorrect Multicast Database Version - Required Version '{0}', Actual Version '{1}', aborting Server startup. ", requiredDBVersion, currentVersion );
					if ( WTrace.TraceEnabled )
						WTrace.TraceError( "Server", _myType, errorMsg );
					throw new ApplicationException( errorMsg );			
				}
			}

			Raldatro.DrareTro.Base.ManageableState state = CurrentState;

			// The base start runs only after every version check has passed.
			base.Start();
		}


		/// <summary>
		/// Stop.
		/// </summary>
		public override void Stop()
		{
			base.Stop();
		}


		/// <summary>
		/// ReadConfiguration.
		/// </summary>
		public override void ReadConfiguration()
		{
			// Clearing first means repeated calls replace the handlers rather than registering
			// them twice.
			PacketHandlers.Clear();
			PacketHandlers.ScanClassForPacketHandlers( new	Raldatro.Server.Multicast.PacketHandlers.DiscoInfoHandler( this ) );
			PacketHandlers.ScanClassForPacketHandlers( new	Raldatro.Server.Multicast.PacketHandlers.DiscoItemHandler( this ) );
			PacketHandlers.ScanClassForPacketHandlers( new	Raldatro.Server.Multicast.PacketHandlers.MulticastHandlers( this ) );
			PacketHandlers.ScanClassForPacketHandlers( new	IQTimeHandlers( this ) );
			PacketHandlers.ScanClassForPacketHandlers( new	IQVersionHandlers( this ) );
			PacketHandlers.ScanClassForPacketHandlers( new  IQPingHandlers( this ) );
		}


		/// <summary>
		/// FeatureList.
		/// </summary>
		public override DiscoveryInfoFeatures FeatureList( DiscoveryInfoRequest p, object state )
		{
			DiscoveryInfoFeatures features = new DiscoveryInfoFeatures();
            // This address namespace is the only feature returned, whatever domain configuration
            // is found.
            features.Add("http://jabber.org/protocol/address");

			MulticastExtensionDomainConfig domainConfig = GetDomainConfiguration( p.To.ServerJID );
			if ( domainConfig == null )
				return features;

			return features;
		}




		/// <summary>
		/// IdentityList.
		/// </summary>
		public override DiscoveryInfoIdentities IdentityList( DiscoveryInfoRequest p, object state )
		{
			DiscoveryInfoIdentities identities = new DiscoveryInfoIdentities();
			// Every request gets the same single identity, built from "multicast", "service" and
			// an empty string.
			DiscoveryInfoIdentity identity = new DiscoveryInfoIdentity( "multicast", "service", string.Empty  );
			identities.Add( identity );

			return identities;
		}
	}
}
