/*
 * Adds a role to a named policy within the caller's domain as an administrative command. The
 * policy and role names come from the request package, and the domain comes from the caller's
 * session. The request is checked in order: both names present, policy exists, role exists, role
 * not already on the policy. Each failure goes to the server's exception handler and returns null.
 * On success the role is appended, and the packet logger's cache is cleared when the policy is
 * DisableLogging or EnableLogging.
 */
using System;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.AdministrationGateway.Roles;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.Trace;


namespace Raldatro.DrareTro.Server.AdministrationGateway.Policies {
	[Traceable(TraceLevel.Std)]
	public class AddRoleToPolicyCommand : PolicyCommand {
		public AddRoleToPolicyCommand(SessionManager SM, AdminGateway ag) : base(SM, ag) { }

		#region AdHocCommand Members

		public override string Name {
			get { return "Add Role To Policy"; }
		}

		public override string NodeName {
			get { return "administration.policies.addrole"; }
		}

		public override string PolicyName() {
			return "policies_addrole";
		}

		public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p) {
			// The domain is looked up from the socket's session, not taken from the request.
			string domain = _sessionManager.GetDomain(p.SocketID);
			string policyToUpdateName = p.Package.ItemByNameAsText("policy", string.Empty);
			string roleToAdd = p.Package.ItemByNameAsText("role", string.Empty);

            // Missing items default to the empty string, so an absent or empty field fails here.
            if (policyToUpdateName.Equals(string.Empty) || roleToAdd.Equals(string.Empty))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException(p, "Role and Policy are both requried"));
                return null;
            }

			// does policy exist?
			Policy policyToUpdate = PolicyUtilities.GetPolicy(_sessionManager, JIDPrefix, domain, policyToUpdateName);

			if (policyToUpdate == null) {
				_sessionManager.Server.HandleException(new BadRequestPacketException("Policy Does Not Exist", p));
				return null;
			}

			if (!RoleUtilities.RoleExists(_sessionManager, domain, roleToAdd)) {
				_sessionManager.Server.HandleException(new BadRequestPacketException("Role Does Not Exist", p));
				return null;
			}

			// check to see if policy already has the role
			foreach (string existingRole in policyToUpdate.GetRoles()) {
				if (existingRole.Equals(roleToAdd)) {
					_sessionManager.Server.HandleException(new BadRequestPacketException("The Policy " + policyToUpdate.Name + " already has the role " + roleToAdd, p));
					return null;
				}
			}

			_sessionManager.AppendRoleToPolicyForDomain(domain, policyToUpdate, roleToAdd);

			// Only these two policy names trigger invalidation of the logger's cached per-JID
			// settings.
			if (policyToUpdate.Name.Equals("DisableLogging") || policyToUpdate.Name.Equals("EnableLogging")) {
				PacketLogger.InvalidateJIDSettingsCache();
			}

			return new ExecuteCommandResponse(p, CommandStatusAttributeEnum.completed);
		}

		#endregion
	}
}
