using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.AdministrationGateway;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Users
{
	/// <summary>
	/// Handles the Add User To Role protocol.
	/// </summary>
	[Traceable(TraceLevel.APPLICATION_DETAIL)]
	public class AddRoleToUserCommand : UserCommand
	{
		/// <summary>
		/// Standard constructor
		/// </summary>
		/// <param name="gw">Owning gateway</param>
		public AddRoleToUserCommand( InProcessGatewayBase gw ) : base( gw )
		{
		}
		// ********************* Overrides *******************
		/// <summary>
		/// The name of the command
		/// </summary>
		public override string Name
		{
			get { return "Add Role To User"; }
		}
		/// <summary>
		/// The node name of the command
		/// </summary>
		public override string NodeName
		{
			get { return "administration.users.roles.add"; }
		}
		/// <summary>
		/// The command's supported features
		/// </summary>
		/// <param name="p">Original request for disco info</param>
		/// <param name="state">Extra state stored in the command</param>
		/// <returns>List of Features</returns>
		public override DiscoveryInfoFeatures FeatureList( DiscoveryInfoRequest p, object state )
		{
			DiscoveryInfoFeatures f = new DiscoveryInfoFeatures();
			f.Add( "http://mividor.com/protocol/administration/users/AddRoleToUser" );
			return f;
		}
		/// <summary>
		/// Returns items belonging to this cammand
		/// </summary>
		/// <param name="p">Original request for items disco</param>
		/// <param name="state">Extra state stored in the command</param>
		/// <returns></returns>
		public override DiscoveryItems ItemsQuery( DiscoveryItemsRequest p, object state )
		{
			return new DiscoveryItems();
		}
		/// <summary>
		/// Processes this command for an authorized user
		/// </summary>
		/// <param name="p">Original Packet</param>
		/// <returns></returns>
		public override ExecuteCommandResponse SecureProcessCommand( ExecuteCommandRequest p )
		{
			// Every failure below is reported through the server's exception handler and answered
			// with null; only a fully applied role returns an executed response.
			UserManagerConfig mc = _sessionManager.GetUserManagerConfig( p.SocketID );

			// Checked before reading the request so a server whose user manager cannot edit users
			// rejects the command even when the names are missing.
			if( !mc.SupportsUserManagement )
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException( "User roles may not be edited on this server.  The current user manager does not support it.", p ) );
				return null;
			}

			string username = p.Package.ItemByNameAsText( "username", string.Empty );
			string rolename = p.Package.ItemByNameAsText( "rolename", string.Empty );

			// Absent items come back as the empty default, so a missing field and an empty one are
			// rejected alike.
			if( username.Equals( string.Empty ) || rolename.Equals( string.Empty ) )
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException( "User Name and Role Name are required", p ) );
				return null;
			}

			// The user part is joined to the root domain of the addressed server with no resource,
			// so the role is stored against the bare user JID.
			string domain = _sessionManager.GetRootDomainName( p.To.Server );
			JabberID jid = new JabberID( username, domain, string.Empty );

			// Names outside the cluster are answered as a conflict and never reach the user
			// manager.
			if( !_sessionManager.IsJIDLocalToCluster( jid ) )
			{
				_sessionManager.Server.HandleException( new ConflictPacketException( "User Does Not Exist", p ) );
				return null;
			}

			try
			{
				mc.UserManagerInstance.AddUserRole( jid, rolename );
			}
			catch( MaintainUserException m )
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException( m.Message, p ) );
				return null;
			}
			catch( Exception )
			{
				_sessionManager.Server.HandleException( new BadRequestPacketException( "Error removing role from user", p ) );
				return null;
			}

			return new ExecuteCommandResponse( p, CommandStatusAttributeEnum.executed );
		}
		/// <summary>
		/// Name of the security policy to utilize
		/// </summary>
		/// <returns></returns>
		public override string PolicyName()
		{
			// The policy name is compared as written; changing its spelling changes which
			// administrators pass the check.
			return "users_modity";
		}
	}
}
