/*
 * Applies a submitted data form to the managed-roster global settings of the root domain behind
 * the addressed server. Two fields, EnableManagedRosters and EnableUnmanagedRosters, switch flags
 * on the domain's DomainProperties. The whole form is then passed to the UserManager, which
 * signals through a ref flag whether it changed anything. The configuration is written to disk
 * only if one of these steps reported a change. A request with no data form is rejected by
 * throwing a BadRequest, not by the report-and-return-null pattern the other commands use.
 */
using System;

using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.Security;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups
{
    public class SetGlobalSettingsCommand : RosterGroupCommand
    {
        public SetGlobalSettingsCommand(AdminGateway gw)
            : base(gw)
        {
        }

        #region ICommandProcessor Members
        public override string Name
        {
            get { return "Set Managed Group Global Settings"; }
        }

        public override string NodeName
        {
            get
            {
                return "administration.managedrostergroups.setglobalsettings";
            }
        }

        #endregion

        #region AdminCommand Members

        public override string PolicyName()
        {
            return "rostergroup_modify_global";
        }

        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
        {
            // The domain is the root domain of the addressed server, so a subdomain request
            // updates its root domain's settings.
            string domain = _sessionManager.GetRootDomainName(p.To.Server);
            UserManager um = _sessionManager.GetUserManager(domain);
            DomainProperties dp = _sessionManager.GetDomainProperties(domain);

            if (p.Extensions.Contains(typeof(DataForm)))
            {
                DataForm df = (DataForm)p.Extensions[typeof(DataForm)];

                bool update = false;

                // A field's presence alone marks the settings as changed, even if its value equals
                // the current one.
                if (df.Fields.Contains("EnableManagedRosters"))
                {
                    update = true;
                    // Convert.ToString turns a null value into an empty string, which is then
                    // parsed by BooleanField.GetBoolVal.
                    bool val = BooleanField.GetBoolVal(Convert.ToString(df.Fields["EnableManagedRosters"].Value));
                    dp.AllowManagedRosters = val;
                }
                if (df.Fields.Contains("EnableUnmanagedRosters"))
                {
                    update = true;
                    bool val = BooleanField.GetBoolVal(Convert.ToString(df.Fields["EnableUnmanagedRosters"].Value));
                    dp.AllowUnManagedRosters = val;
                }

                // delayed starts false and may only be set by the UserManager call through its ref
                // parameter.
                bool delayed = false;
                um.SetManagedRosterGlobalSettings(df, ref delayed);
                // This works as update = update || delayed: if only the UserManager reports a
                // change the file is still written, and if nothing reports a change no write
                // happens.
                update = delayed ? true : update;

				if( update )
				{
					_sessionManager.WriteConfigurationToDisk();
				}

                // The response is marked completed whether or not anything was written.
                return new ExecuteCommandResponse(p, CommandStatusAttributeEnum.completed);
            }
            // Here the exception is thrown rather than passed to HandleException, and ReturnError
            // asks for an error reply.
            throw new BadRequestPacketException("No form submitted", p, PacketExceptionActionTypeEnum.ReturnError);
        }
        #endregion
    }
}
