/*
 * Returns the managed roster item role template form for the caller's domain as an ad-hoc command
 * result. The domain comes from the caller's socket, and the form comes from that domain's user
 * manager. Discovery reports no features and no items, and the command is gated by the roster
 * group creation policy.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Auth;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups
{
    [Traceable]
    public class GetGroupItemRoleTemplateCommand : RosterGroupCommand
    {
        #region Constructors/Destructors
        public GetGroupItemRoleTemplateCommand(InProcessGatewayBase gw): base(gw) {}
        #endregion

        #region Overrides
        public override string Name
        {
            get { return "Get Managed Group Item Templates"; }
        }

        public override string NodeName
        {
            get { return "administration.managedrostergroups.getroletemplate"; }
        }

        public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
        {
            return new DiscoveryInfoFeatures();
        }

        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
        {
            return new DiscoveryItems();
        }
        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
        {
            // The domain comes from the session bound to the requesting socket, so an
            // administrator only ever gets their own domain's template.
            string domain = _sessionManager.GetDomain(p.SocketID);
            UserManager um = _sessionManager.GetUserManager(domain);
            DataForm df = um.ManagedRosterItemRoleTemplate;
            // This sets the title on the form object the user manager returns, and only then is
            // the form added to the response.
            df.Title = "RoleTemplate";
            
            ExecuteCommandResponse response = new ExecuteCommandResponse(p,CommandStatusAttributeEnum.completed);
            response.Extensions.Add(df);
            return response;
        }
        #endregion


        /// <summary>
        /// The template is only useful for creating a group, so it shares that policy instead of
        /// having one of its own.
        /// </summary>
        public override string PolicyName()
        {
            return "rostergroup_create";
        }
    }
}
