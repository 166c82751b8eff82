/*
 * Lists every role known to the user manager configured for the requesting socket. It refuses the
 * request when that configuration does not support role enumeration. Otherwise it builds a dataset
 * with one table, "distribution-roles", holding a single string column "name" and one row per role
 * in the order GetAllRoles returns them. The dataset is wrapped in a completed response, and a
 * failure while building it is reported as a BadRequest with null returned. The command is
 * governed by the "roles_enumerate" policy.
 */
using System;
using System.Data;

using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers;
using Raldatro.DrareTro.Server.ServerCore.Security;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Administration;

using Raldatro.Trace;


namespace Raldatro.DrareTro.Server.AdministrationGateway.Roles
{
	[Traceable(TraceLevel.High)]
	public class EnumerateDistributionRolesCommand : RoleCommand
	{
		public EnumerateDistributionRolesCommand( InProcessGatewayBase gw ) : base( gw )
		{
		}

		public override string Name
		{
			get
			{
				return "Enumerate Distribution Roles";
			}
		}

		public override string NodeName
		{
			get
			{
				return "administration.roles.distribution.enumerate.";
			}
		}

        public override DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand(
            DatasetEnabledCommandRequest p)
        {
            //make sure the user manager supports this
            UserManagerConfig umc = _sessionManager.GetUserManagerConfig(p.SocketID);
            // The capability check uses the configuration tied to the request's socket, so the
            // outcome depends on the domain the caller is connected through.
            if (!umc.SupportsRoleEnumeration)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Roles may not be enumerated on this server.  The current user manager does not allow it.", p));
                return null;
            }

            string rootDomain = _sessionManager.GetRootDomainName(p.To.Server);

            // GetAllRoles runs outside the try block, so an exception from it does not become the
            // "Roles were not enumerated" error below.
            string[] roles = umc.UserManagerInstance.GetAllRoles();

            DataSet ds;
            DataTable roleTable;
            DataRow row;
            DatasetEnabledCommandResponse response;

            try
            {
                ds = new DataSet();
                // The table name and the "name" column are what a client reads from the dataset.
                roleTable = ds.Tables.Add("distribution-roles");
                roleTable.Columns.Add( "name", typeof(System.String) );
                
                // An empty roles array gives a table with no rows that is still returned as
                // completed, and any duplicate names are added as separate rows.
                foreach( string role in roles)
                {
                    row = roleTable.NewRow();
                    row["name"] = role;
                    roleTable.Rows.Add(row);
                }

                response = new DatasetEnabledCommandResponse(NodeName, p.From, p.To, CommandStatusAttributeEnum.completed, ds);
                return response;	
            }
            catch (Exception ex)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Roles were not enumerated: " + ex.Message, p));
                return null;
            }
        }
        #region ICommandProcessor Members

        public override string PolicyName()
        {
            return "roles_enumerate";
        }

        #endregion
    }
}
