/*
 * Returns the roles of one user as a dataset. The username is joined with the root domain of the
 * addressed server to form a bare JID. The requesting socket's user manager then supplies
 * GetUserRolesDataset, which is wrapped in a completed response. Unlike user deletion, this
 * command does not check SupportsUserManagement or cluster locality. Any exception from the lookup
 * is reported as a bad request.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Users {
    [Traceable(TraceLevel.Verbose)]
    public class GetUserRolesCommand : UserCommand {
        public GetUserRolesCommand(InProcessGatewayBase gw) : base(gw) { }

        public override string Name {
            get { return "Get User Roles"; }
        }

        public override string NodeName {
            get { return "administration.users.roles.get"; }
        }

        public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state) {
            return new DiscoveryInfoFeatures();
        }

        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state) {
            return new DiscoveryItems();
        }

        public override Raldatro.DrareTro.Administration.DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand(Raldatro.DrareTro.Administration.DatasetEnabledCommandRequest p) {
            // The config is fetched before the username check, so it is looked up even for
            // requests that are then rejected.
            UserManagerConfig umg = _sessionManager.GetUserManagerConfig(p.SocketID);
            string name = p.Package.ItemByNameAsText("username", string.Empty);
            if (name.Equals(string.Empty)) {
                _sessionManager.Server.HandleException(
                    new BadRequestPacketException("User Name is required", p));
                return null;
            }

            string root_domain = _sessionManager.GetRootDomainName(p.To.Server);
            JabberID JID_User = new JabberID(name, root_domain, string.Empty);

            try {
                // The response carries this command's NodeName and the request's From and To in
                // the same order ReportCommand uses.
                System.Data.DataSet ds = umg.UserManagerInstance.GetUserRolesDataset(JID_User);
                return new DatasetEnabledCommandResponse(NodeName, p.From, p.To, Raldatro.DrareTro.Core.IQ.Commands.CommandStatusAttributeEnum.completed, ds);
            } catch (System.Exception e)
            {
                _sessionManager.Server.HandleException(
                        new BadRequestPacketException("User Roles were not retrieved: " + e.Message, p));
            }
            // Reached only after the catch block has reported an exception.
            return null;
        }

        /// <summary>
        /// Role lookup uses the users_enumerate policy name.
        /// </summary>
        public override string PolicyName() { return "users_enumerate"; }
    }
}
