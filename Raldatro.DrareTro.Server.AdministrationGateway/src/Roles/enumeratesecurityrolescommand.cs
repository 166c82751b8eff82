using System;
using System.Data;
using Raldatro.Trace;
using Raldatro.DrareTro.Administration;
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
	/// This command enumerates all roles in the server.
	/// </summary>
	[Traceable(TraceLevel.INFORMATION)]
	public class EnumerateSecurityRolesCommand : RoleCommand
	{
        /// <summary>
        /// This is the constructor for the command.
        /// </summary>
        /// <param name="gw">The gateway that the command belongs to.</param>
        public EnumerateSecurityRolesCommand(InProcessGatewayBase gw)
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
                return "Enumerate Security Roles";
			}
		}

        /// <summary>
        /// The command node name for this command.
        /// </summary>
        public override string NodeName
        {
            get
            {
                return "administration.roles.security.enumerate";
            }
        }


        /// <summary>
        /// Processes the command after identification and authentication.
        /// </summary>
        /// <param name="p">The incoming request packet.</param>
        /// <returns>A dataset enabled command response with the role names.</returns>
		public override DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand(DatasetEnabledCommandRequest p)
		{
            UserManagerConfig config = _sessionManager.GetUserManagerConfig(p.SocketID);

            // Enumeration has its own capability flag, separate from role management, so a user
            // manager may list roles without allowing them to be created or deleted.
            if (!config.SupportsRoleEnumeration)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Roles may not be enumerated on this server.  The current user manager does not allow it.", p));
                return null;
            }

            // The domain is computed but the role list comes from the configuration chosen by
            // socket.
            string domain = _sessionManager.GetRootDomainName(p.To.Server);
            // This call sits outside the try block, so an exception from the user manager here is
            // not turned into a bad request reply.
            string[] roles = config.UserManagerInstance.GetAllRoles();
			try
			{
				DataSet roleset = new DataSet();
				DataTable rros = roleset.Tables.Add("security-roles");
				// The single string column "name" is the layout clients read; an empty role array
				// yields a table with no rows, still sent as completed.
				rros.Columns.Add("name",typeof(string));

				foreach (string s in roles)
				{
					DataRow dr = rros.NewRow();
					dr["name"] = s;
					rros.Rows.Add(dr);
				}

				// The response is addressed back by swapping the request's From and To.
				return new DatasetEnabledCommandResponse(this.NodeName,p.From,p.To, CommandStatusAttributeEnum.completed,roleset);
			}
			catch (Exception error)
			{
                _sessionManager.Server.HandleException(new BadRequestPacketException("Roles were not enumerated: " + error.Message, p));
				return null;
			}			
		}

        /// <summary>
        /// Retrieves the name of the security policy for this command.
        /// </summary>
        /// <returns>The name of a security policy for this command.</returns>
        public override string PolicyName()
        {
            return "roles_enumerate";
        }

	}
}
