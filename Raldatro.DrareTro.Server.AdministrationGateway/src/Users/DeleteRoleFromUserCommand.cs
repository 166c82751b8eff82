/*
 * Implements the administration command that removes a role from a local user. It works only when
 * the user manager configured for the requester's socket supports user management, and that same
 * flag decides whether its discovery feature is advertised. SecureProcessCommand validates the
 * input and builds the user's bare JID on the root domain. It then hands the removal to the user
 * manager instance, turning each failure into a packet exception and a null result.
 */
using System;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Security;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Users
{
	[Traceable(TraceLevel.Warning)]
	public class DeleteRoleFromUserCommand : UserCommand
	{
		public DeleteRoleFromUserCommand(InProcessGatewayBase gw) : base(gw)
		{
		}

		public override string Name
		{
			get { return "Delete Role From User"; }
		}

		public override string NodeName
		{
			get { return "administration.users.roles.remove"; }
		}

		public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
		{
			DiscoveryInfoFeatures f = new DiscoveryInfoFeatures();

			// The feature is advertised only when the socket's user manager supports management,
			// which is the first condition execution checks.
			UserManagerConfig UMConfig = this._sessionManager.GetUserManagerConfig(p.SocketID);
			if (UMConfig.SupportsUserManagement)
				f.Add("http://admin-protocol.example/protocol/administration/users/RemoveRoleFromUser");

			return f;
		}

		/// <summary>
		/// Returns an empty item list for every request.
		/// </summary>
		public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
		{
			return new DiscoveryItems();
		}

		public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
		{
			UserManagerConfig UMConfig = this._sessionManager.GetUserManagerConfig(p.SocketID);
			if (!UMConfig.SupportsUserManagement)
			{
				_sessionManager.Server.HandleException(new BadRequestPacketException("User roles may not be edited on this server.  The current user manager does not support it.", p));
				return null;
			}

			string username = p.Package.ItemByNameAsText("username", String.Empty);
			string roleName = p.Package.ItemByNameAsText("rolename", String.Empty);

			// Both fields default to an empty string when absent, so missing and blank values are
			// rejected the same way.
			if (username.Equals(String.Empty) || roleName.Equals(String.Empty))
			{
				_sessionManager.Server.HandleException(new BadRequestPacketException("User Name and Role Name are required", p));
				return null;
			}

			string rootDomain = this._sessionManager.GetRootDomainName(p.To.Server);
			JabberID target = new JabberID(username, rootDomain, String.Empty);
			// A user not local to the cluster is reported as a conflict, and nothing is removed.
			if (!_sessionManager.IsJIDLocalToCluster(target))
			{
				_sessionManager.Server.HandleException(new ConflictPacketException("User Does Not Exists", p));
				return null;
			}

			try
			{
				UMConfig.UserManagerInstance.RemoveUserRole(target, roleName);
			}
			catch (MaintainUserException mE)
			{
				_sessionManager.Server.HandleException(new BadRequestPacketException("Role was not removed: " + mE.Message, p));
				return null;
			}

			return new ExecuteCommandResponse(p, CommandStatusAttributeEnum.COMPLETED);
		}

		public override string PolicyName()
		{
			return "users_modity";
		}
	}
}
