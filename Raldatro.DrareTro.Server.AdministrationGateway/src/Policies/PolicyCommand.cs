/*
 * Base for policy admin commands. It passes the admin gateway to SecureCommand as the gateway and
 * keeps its own typed reference so subclasses can reach admin-only members. The SessionManager
 * argument is not stored here.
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
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Policies
{
    [Traceable]
    public abstract class PolicyCommand:SecureCommand
    {
        #region Member Variables
        /// <summary>
        /// This is the same object passed to the base constructor, kept under its concrete
        /// AdminGateway type.
        /// </summary>
        protected AdminGateway _adminGateway;
        #endregion
        public PolicyCommand(SessionManager SM, AdminGateway ag) : base(ag)
        {
            _adminGateway = ag;
        }
    }
}
