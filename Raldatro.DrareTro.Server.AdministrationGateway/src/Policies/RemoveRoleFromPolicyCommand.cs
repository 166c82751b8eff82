/*
 * Handles an administration command that removes a role from a named policy within the requesting
 * session's domain. It reads the policy and role names from the request package. It rejects the
 * request when either name is blank, the policy or role is unknown, or the policy lacks the role.
 * Otherwise it removes the role through the session manager, clears the packet logger's cached
 * settings if a logging policy changed, and reports completion.
 */
using System;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.AdministrationGateway.Roles;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Policies
{
    [TraceableAttribute(TraceLevel.Debug)]
    public class RemoveRoleFromPolicyCommand : PolicyCommand
    {

        public RemoveRoleFromPolicyCommand(SessionManager sm, AdminGateway ag): base(sm, ag)
        {
        }

        public override string Name
        {
            get { return "Remove Role From Policy"; }
        }

        public override string NodeName
        {
            get { return "administration.policies.removerole"; }
        }

        public override string  PolicyName()
        {
 	        return "policies_removerole";
        }

        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
        {
            // get domain
            string d = _sessionManager.GetDomain(p.SocketID);
            // get required fields
            string policyString =  p.Package.ItemByNameAsText("policy", String.Empty);
            // A missing field defaults to String.Empty, so an absent field and an empty one are
            // rejected the same way below.
            string roleString = p.Package.ItemByNameAsText("role", String.Empty);


            // check for missing fields
            if (policyString.Equals(String.Empty) ||
                roleString.Equals(String.Empty))
            {
                // Each rejection hands a BadRequestPacketException to the server's handler and
                // returns null instead of a response.
                _sessionManager.Server.HandleException(new BadRequestPacketException("Role and Policy are both requried", p));
                return null;
            }

            // check that policy exists
            Policy policy = PolicyUtilities.GetPolicy(_sessionManager, JIDPrefix, d, policyString);
            if (policy == null)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Policy Does Not Exist", p));
                return null;
            }

            // check that role exists
            if (!RoleUtilities.RoleExists(_sessionManager, d, roleString))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Role Does Not Exist", p));
                return null;
            }

            bool foundRole = false;
            // Matching is an exact, case-sensitive comparison, so a stored role "Admins" does not
            // match a requested "admins" and the request is rejected.
            foreach (string r in policy.GetRoles())
            {
                if (r.Equals(roleString))
                {
                    foundRole = true;
                    break;
                }
            }

            if (!foundRole)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("The Policy " + policy.Name + " does not have the role " + roleString, p));
                return null;
            }

            // This point is reached only after all four checks pass, so removal always targets an
            // existing policy that holds an existing role.
            _sessionManager.RemoveRoleFromPolicyForDomain(d, policy, roleString);

            // Only changes to the DisableLogging or EnableLogging policies clear the cached
            // per-JID logging settings.
            if (policy.Name.Equals("DisableLogging") || policy.Name.Equals("EnableLogging"))
            {
                PacketLogger.InvalidateJIDSettingsCache();
            }

            return new ExecuteCommandResponse(p, CommandStatusAttributeEnum.Completed);
           

        }
    }
}
