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
    /// This command creates a new role in the system.
    /// </summary>
    [Traceable(TraceLevel.INFORMATION)]
    public class CreateRole : RoleCommand
    {

        /// <summary>
        /// This is the constructor for the command.
        /// </summary>
        /// <param name="gw">The gateway that the command belongs to.</param>
        public CreateRole(InProcessGatewayBase gw)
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
                return "Create New Role";
            }
        }

        /// <summary>
        /// The command node name for this command.
        /// </summary>
        public override string NodeName
        {
            get
            {
                return "administration.roles.create";
            }
        }


        /// <summary>
        /// Processes the command after identification and authentication.
        /// </summary>
        /// <param name="p">The incoming request packet.</param>
        /// <returns>An Execute Command response with any results.</returns>
        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
        {
            // The user manager configuration is looked up per socket, so the capability check
            // applies to the domain of the calling connection.
            UserManagerConfig config = _sessionManager.GetUserManagerConfig(p.SocketID);

            // Checked before reading the package so that a server whose user manager cannot manage
            // roles rejects the request without touching its fields.
            if (!config.SupportsRoleManagement)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Roles may not be added to this server.  The current user manager does not allow it.", p));
                return null;
            }

            string name = p.Package.ItemByNameAsText("name", string.Empty);
            string description = p.Package.ItemByNameAsText("description", string.Empty);
            

            // Both fields default to an empty string when absent, so a missing item and an
            // explicitly empty one are rejected alike.
            if ((name.Equals(string.Empty)) || (description.Equals(string.Empty)))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Role Name and Description are required", p));
                return null;
            }

            try
            {
                // The role is scoped to the sender's server, taken from the request's From address
                // rather than its To address.
                Role r = new Role(name, p.From.Server);
                r.Description = description;

                // Any failure from the user manager, including a duplicate role, is reported back
                // as a bad request carrying the exception message; no partial response is sent.
                config.UserManagerInstance.AddRole(r);
            }
            catch (Exception ex)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Role was not added: " + ex.Message, p));
                return null;
            }

            // A completed response with no payload signals success.
            return new ExecuteCommandResponse(p, CommandStatusAttributeEnum.completed);
        }

        /// <summary>
        /// Retrieves the name of the security policy for this command.
        /// </summary>
        /// <returns>The name of a security policy for this command.</returns>
        public override string PolicyName()
        {
            return "roles_create";
        }

    }
}
