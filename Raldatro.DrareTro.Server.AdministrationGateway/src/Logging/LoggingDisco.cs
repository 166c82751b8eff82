using System;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Logging
{
	/// <summary>
	/// A Packet logging view disco item.
	/// </summary>
	[Traceable(TraceLevel.APPLICATION_DETAIL)]
	public class LoggingDisco : IAdminDiscoItem, IDiscoveryEntity
	{
		#region Variables
		/// <summary>
		/// The Session Manager instance
		/// </summary>
		private SessionManager _sm;
		/// <summary>
		/// The admin gateway instance
		/// </summary>
		private AdminGateway _adminGateway;
		/// <summary>
		/// Our static idenitities.  We create one of these in the instance constructor,
		/// so it should never be null.
		/// </summary>
		private static DiscoveryInfoIdentities _identities;
		/// <summary>
		/// Placeholder for NO identities.
		/// </summary>
		private DiscoveryInfoIdentities _noIdentities = new DiscoveryInfoIdentities();
		#endregion
		/// <summary>
		/// Standard Constructor
		/// </summary>
		/// <param name="sm">Session Manager</param>
		/// <param name="owningGateway">Gateway Instance</param>
		public LoggingDisco( SessionManager sm, AdminGateway owningGateway )
		{
			_sm = sm;
			_adminGateway = owningGateway;
			// The static list is rebuilt by every constructor call, so all instances share the
			// identity set up by the newest one.
			_identities = new DiscoveryInfoIdentities();
			_identities.Add( "administration", "logging", "DrareTro Server Packet Log Viewer" );
		}
		#region IDiscoveryEntity Implementation
		/// <summary>
		/// Returns the list of features supported by this command
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoFeatures FeatureList( DiscoveryInfoRequest p, object state )
		{
			DiscoveryInfoFeatures features =
			   new Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoFeatures();

			// this person is authorized
			string domain = _sm.GetDomain( p.SocketID );
			// The report feature is listed only for users whose domain grants the reports_run
			// policy; others get an empty feature list.
			if( _sm.CanUserPerformPolicy( domain, "reports_run", p.SocketID ) )
			{
				features.Add( "http://www.mividor.com/protocol/administration/packetlogging/report" );
			}

			return features;
		}
		/// <summary>
		/// Security check to determine if the current user can view the packet log
		/// </summary>
		/// <param name="p">The original packet of the request</param>
		/// <returns>True if currently authorized, false otherwise</returns>
		public bool ValidateSecurity( Packet p )
		{
			// Validate the current domain has access
			return _adminGateway.SessionManager.CanUserPerformPolicy( _adminGateway.SessionManager.GetDomain( p.SocketID ), "reports_run", p.SocketID );
		}
		/// <summary>
		/// Returns the identity of this command
		/// </summary>
		/// <param name="p">The request packet</param>
		/// <returns>Identities list</returns>
		public DiscoveryInfoIdentities IdentityList( DiscoveryInfoRequest p, object state )
		{
			// Callers without reports_run get an empty identity list, so the viewer stays hidden
			// from discovery instead of refusing the request.
			if( ValidateSecurity( p ) )
				return _identities;

			// The same empty instance is returned on every denial, so callers must not add to it.
			return this._noIdentities;
		}
		/// <summary>
		/// returns a list of items that belong to this command
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public DiscoveryItems ItemsQuery( DiscoveryItemsRequest p, object state )
		{
			return new DiscoveryItems();
		}
		#endregion
		#region IAdminDiscoItem Implementation
		/// <summary>
		/// The prefix name, such as "announce.myServer.com"
		/// </summary>
		public string JIDPrefix
		{
			// Combined with JIDName to give the item's address, such as
			// logging.announce.myServer.com for a prefix of announce.myServer.com.
			get { return _adminGateway.Configuration.PrefixName; }
		}
		/// <summary>
		/// Does not apply
		/// </summary>
		public string Name
		{
			get { return string.Empty; }
		}
		/// <summary>
		/// Does not apply
		/// </summary>
		public string NodeName
		{
			// An empty node name means this item answers only at its own JID, not at a sub-node.
			get { return string.Empty; }
		}
		/// <summary>
		/// Returns the item name, such as logging.  The JIDName and JIDPrefix combine to
		/// a full JID in the form of {JIDName}.{JIDPrefix}
		/// </summary>
		public string JIDName
		{
			get { return "logging"; }
		}
		/// <summary>
		/// Does not apply
		/// </summary>
		public bool RequiresResource
		{
			get { return false; }
		}
		/// <summary>
		/// Does not apply
		/// </summary>
		/// <param name="p"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public PacketExtensions InfoExtensions( DiscoveryInfoRequest p, object state )
		{
			// Null here means the info reply carries no extension elements.
			return null;
		}
		/// <summary>
		/// Does not apply
		/// </summary>
		/// <param name="p"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public PacketExtensions ItemsExtensions( DiscoveryItemsRequest p, object state )
		{
			return null;
		}
		/// <summary>
		/// Determines if the node name matches
		/// </summary>
		/// <param name="nodeName"></param>
		/// <returns></returns>
		public bool CanHandleNode( string nodeName )
		{
			// Since NodeName is always empty, only a request with an empty node matches; a null
			// argument returns false rather than throwing.
			return this.NodeName.Equals( nodeName );
		}
		/// <summary>
		/// No disco info state needed yet
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public object BuildDiscoInfoState( DiscoveryInfoRequest p )
		{
			return null;
		}
		/// <summary>
		/// No disco items state needed yet
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public object BuildDiscoItemsState( DiscoveryItemsRequest p )
		{
			return null;
		}
		#endregion
	}
}
