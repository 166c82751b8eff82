/*
 * Creates a user account in the root domain of the addressed server, using the user manager
 * configured for the requesting socket. It refuses when that configuration does not support user
 * management or when the username or password is empty. The user's JID is built with no resource,
 * and the request is refused with a Conflict when IsJIDLocalToCluster reports that JID as already
 * local to the cluster. Only after these checks does UserManagerInstance.AddUser run. Each failure
 * is traced where tracing is on, reported through the server's exception handling, and ends with
 * null. Success is traced with the acting user and answered with status executed instead of
 * completed.
 */
using System;

using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers;
using Raldatro.DrareTro.Server.ServerCore.Security;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Roster;


using Raldatro.DrareTro;
using Raldatro.DrareTro.Administration;

using Raldatro.DrareTro.Core.IQ.Register;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.Configuration;



namespace Raldatro.DrareTro.Server.AdministrationGateway.Users
{
	[Traceable(TraceLevel.High)]
	public class CreateUserCommand : UserCommand
	{
        /// <summary>
        /// This holds the runtime type, set once in the constructor, and is used as the trace
        /// source by every trace call in this class.
        /// </summary>
        Type _mytype;

		public CreateUserCommand( InProcessGatewayBase gw ) : base( gw )
		{
            _mytype = GetType();
		}


		#region ICommandProcessor Members
		public override string Name
		{
            get { return "Create New User"; }
		}
		
		public override string NodeName
		{
			get
			{
                return "administration.users.create";
			}
		}
		
		public override DiscoveryInfoFeatures FeatureList( DiscoveryInfoRequest p, object state)
		{
			return new DiscoveryInfoFeatures();
		}

		public override DiscoveryItems ItemsQuery( DiscoveryItemsRequest p, object state)
		{
			return new DiscoveryItems();
		}

		public override ExecuteCommandResponse SecureProcessCommand( ExecuteCommandRequest p )
		{
			string username;
			string password;

			string rootDomain;
			JabberID user;

            //make sure the user manager supports this
            UserManagerConfig umc = _sessionManager.GetUserManagerConfig( p.SocketID );
            if( !umc.SupportsUserManagement )
			{
                _sessionManager.Server.HandleException(new BadRequestPacketException("User may not be added on this server.  The current user manager does not support it.", p));
                return null;
			}
			
			username = p.Package.ItemByNameAsText("username", string.Empty);
			password = p.Package.ItemByNameAsText("password", string.Empty);

            // Only emptiness is checked here, and any other rule on names or passwords is left to
            // AddUser.
            if (username.Equals(string.Empty) || password.Equals(string.Empty))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("User Name and Password are required", p));
                return null;
            }

			// The domain comes from the addressed server, not from the sender, and is reduced to
			// its root domain.
			rootDomain = _sessionManager.GetRootDomainName(p.To.Server);

            // With an empty resource, username "u" and root domain "d" produce the bare JID u@d.
            user = new JabberID(username, rootDomain, string.Empty);

            // An existing account yields a Conflict, which lets a client tell a duplicate apart
            // from a bad request.
            if (this._sessionManager.IsJIDLocalToCluster( user ))
            {
                if (Raldatro.Trace.WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning("Users", _mytype, "Unable to Create user '{0}' for reason 'User Already Exists'", user);
                }
                _sessionManager.Server.HandleException(new ConflictPacketException("User Already Exists", p));
                return null;
            }

            try
            {
                // The password is passed to AddUser exactly as it was received.
                umc.UserManagerInstance.AddUser(user, password);
            }
            catch (Exception ex)
            {
                if (Raldatro.Trace.WTrace.TraceEnabled)
                {
                    WTrace.TraceError("Users", _mytype, "Unable to Create user '{0}' for reason: {1}", user, ex);
                }
                // The exception message is included in the error text that the client sees.
                _sessionManager.Server.HandleException(new BadRequestPacketException("User was not created: " + ex.Message, p));
                return null;
            }
           
			if (Raldatro.Trace.WTrace.TraceEnabled)
			{
                WTrace.TraceInfo("Users", _mytype, "Created User '{0}'. User Performing Action '{1}'", user, p.From);
			}			
			// This command reports success as executed, whereas the other commands here answer
			// with completed.
			return new ExecuteCommandResponse( p, CommandStatusAttributeEnum.executed );
		}

		public override string PolicyName()
		{
			return "users_create";
		}
		#endregion
    }
}
