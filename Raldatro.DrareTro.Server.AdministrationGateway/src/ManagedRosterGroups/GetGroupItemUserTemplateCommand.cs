/*
 * Hands back the managed-roster item user template as a data form. The domain is taken from the
 * requesting socket's session, and that domain's UserManager supplies the template. The form's
 * title is set to "UserTemplate" before it is attached as an extension to a completed command
 * response. Disco features and items are empty, and the command is governed by the
 * "rostergroup_create" policy instead of a separate read policy.
 */
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.Security;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups
{
	[Traceable(TraceLevel.High)]
	public class GetGroupItemUserTemplateCommand : RosterGroupCommand
	{
		public GetGroupItemUserTemplateCommand( InProcessGatewayBase gw ) : base( gw )		{
		}

		#region ICommandProcessor Members
		public override string Name
		{
			get
			{
				return "Get Managed Group Item Templates";
			}
		}
		
		public override string NodeName
		{
			get
			{
                return "administration.managedrostergroups.getusertemplate";
			}
		}
		
		public override DiscoveryInfoFeatures FeatureList( DiscoveryInfoRequest p, object state)
		{
			return new DiscoveryInfoFeatures();
		}

		public override DiscoveryItems ItemsQuery( DiscoveryItemsRequest p, object state )
		{
			return new DiscoveryItems();
		}

		public override ExecuteCommandResponse SecureProcessCommand( ExecuteCommandRequest p )
		{
   			// The domain comes from the session behind p.SocketID, not from the address in p.To as
   			// some other commands use.
   			string domain = _sessionManager.GetDomain( p.SocketID );
			UserManager um = _sessionManager.GetUserManager( domain );

			// create the typical template reply.
			Raldatro.DrareTro.Core.Extensions.Data.Forms.DataForm df = um.ManagedRosterItemUserTemplate;
			// The title is assigned on the object that the ManagedRosterItemUserTemplate property
			// returns.
			df.Title = "UserTemplate";

			ExecuteCommandResponse response = new ExecuteCommandResponse( p, CommandStatusAttributeEnum.completed );
			response.Extensions.Add( df );
			return response;
		}

		/// <summary>
		/// Fetching the template is governed by the same policy name used for creating roster
		/// groups.
		/// </summary>
		public override string PolicyName()
		{
			return "rostergroup_create";
		}
		#endregion
    }
}
