/*
 * Builds a response describing a domain's managed-roster global settings. The root domain comes
 * from the request's target server, and that domain's user manager and properties are looked up.
 * The two roster flags from the domain properties become boolean fields in a data form. The user
 * manager then adds its own settings to the same form. The form is returned together with the
 * assembly and type names of the user manager's settings control type.
 */
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Security;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups
{
    public class GetGlobalSettingsInfoCommand : RosterGroupCommand
    {
       /// <summary>
        /// This is the constructor for the command.
        /// </summary>
        /// <param name="gw">The gateway that the command belongs to.</param>
        public GetGlobalSettingsInfoCommand(AdminGateway gw)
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
                return "Get Managed Group Global Settings";
            }
        }

        /// <summary>
        /// The command node name for this command.
        /// </summary>
        public override string NodeName
        {
            get
            {
                return "administration.managedrostergroups.getglobalsettingsinfo";
            }
        }

        public override string PolicyName()
        {
            return "rostergroup_modify_global";
        }

        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
        {
            // The domain is resolved from the server the request was addressed to, so every lookup
            // below uses that root domain.
            string domain = _sessionManager.GetRootDomainName(p.To.Server);

            UserManager um = _sessionManager.GetUserManager(domain);
            DomainProperties dp = _sessionManager.GetDomainProperties(domain);

            
            DataForm rostersettings = new DataForm();

            // Each field's value is the domain's current flag, so the form reports the settings as
            // they stand now.
            BooleanField enablemanaged = new BooleanField("EnableManagedRosters","EnableManagedRosters",true,dp.AllowManagedRosters,"Enable managed rosters.  This will allow administrator managed roster groups.");
            BooleanField enableunmanaged = new BooleanField("EnableUnmanagedRosters", "EnableUnmanagedRosters", true, dp.AllowUnManagedRosters, "Enable unmanaged rosters.  This will allow users to manage their own roster groups.");
            rostersettings.Fields.Add(enablemanaged);
            rostersettings.Fields.Add(enableunmanaged);
            // This runs after both boolean fields are added, so the user manager works on a form
            // that already holds them.
            um.AppendManagedRosterGlobalSettingsTemplate(rostersettings);


            ExecuteCommandResponse ecr = new ExecuteCommandResponse(p, CommandStatusAttributeEnum.completed);
            ecr.AddExtension(rostersettings);

            // The control type is sent as its full assembly name plus full type name, which
            // together identify the type by name alone.
            ecr.Package.Add("AssemblyName", um.ManagedRosterGlobalSettingsControlType.Assembly.FullName);
            ecr.Package.Add("TypeName", um.ManagedRosterGlobalSettingsControlType.FullName);

            return ecr;
        }
    }
}
