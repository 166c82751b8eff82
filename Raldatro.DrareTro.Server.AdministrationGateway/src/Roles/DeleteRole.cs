using System;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Roles
{
    /// <summary>
    /// This command deletes a role from the system.
    /// </summary>
    [Traceable(TraceLevel.INFORMATION)]
    public class DeleteRole : RoleCommand
    {

        /// <summary>
        /// This is the constructor for the command.
        /// </summary>
        /// <param name="gw">The gateway that the command belongs to.</param>
        public DeleteRole(InProcessGatewayBase gw)
            :
            base(gw)
        {
        }

        /// <summary>
        /// The current name for the command.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Delete Role";
            }
        }

        /// <summary>
        /// The command node name for this command.
        /// </summary>
        public override string NodeName
        {
            get
            {
                return "administration.roles.delete";
            }
        }


        /// <summary>
        /// Processes the command after identification and authentication.
        /// </summary>
        /// <param name="p">The incoming request packet.</param>
        /// <returns>An Execute Command response with any results.</returns>
        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
        {
            UserManagerConfig config = _sessionManager.GetUserManagerConfig(p.SocketID);

            // Deletion uses the same capability flag as creation.
            if (!config.SupportsRoleManagement)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Roles may not be deleted from this server.  The current user manager does not allow it.", p));
                return null;
            }

            string name = p.Package.ItemByNameAsText("name", string.Empty);
            
            // An absent name defaults to empty and is rejected here.
            if (name.Equals(string.Empty))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Role Name is required", p));
                return null;
            }

            try
            {
                // The role is identified by name together with the sender's server, matching how
                // CreateRole scopes it.
                config.UserManagerInstance.RemoveRole(name, p.From.Server);
            }
            catch (MaintainRoleException trex)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException(trex.Message, p));
                return null;
            }
            catch (Exception)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Error deleting role. It may not exist.", p));
                return null;
            }

            return new ExecuteCommandResponse(p, CommandStatusAttributeEnum.completed);
        }

        /// <summary>
        /// Retrieves the name of the security policy for this command.
        /// </summary>
        /// <returns>The name of a security policy for this command.</returns>
        public override string PolicyName()
        {
            return "roles_delete";
        }
    }
}
