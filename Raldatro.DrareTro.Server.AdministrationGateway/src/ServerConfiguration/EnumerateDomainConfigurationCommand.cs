/*
 * Reports the general settings of the caller's root domain as named values in the command's
 * dataset. Compression and file transfer come from the root domain's properties. Trace and cache
 * settings come from the server-wide configuration, so they are the same for every domain.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Auth;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Administration;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ServerConfiguration
{
    public class EnumerateDomainConfigurationCommand:ServerConfigurationCommand
    {
        public EnumerateDomainConfigurationCommand(InProcessGatewayBase gw):base(gw)
        {
        }
        #region Overrides
        public override string Name
        {
            get {return "Enumerate Domain Configuration";}
        }

        public override string NodeName
        {
            get { return "administration.serversettings.domain.enumerate"; }
        }
        public override string PolicyName()
        {
            return "domain_edit_general_options";
        }

        public override DatasetEnabledCommandResponse ProcessConfigurationCommand(DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket)
        {
            // Enumerates the properties belonging to the root domain of the current user.
            string domain = _sessionManager.GetRootDomainName(_sessionManager.GetDomain(p.SocketID));
            DomainProperties dp = _sessionManager.GetDomainProperties(domain);
            
            responsePacket.Package.Add("compress", dp.AllowCompression);
            responsePacket.Package.Add("trace", _sessionManager.Server.Configuration.EnableTraceLog);
            // The trace level is sent as its integer value, not its name.
            responsePacket.Package.Add("tracelevel", Convert.ToInt32(_sessionManager.Server.Configuration.TraceLogLevel));
            // Both cache expirations are sent as the text their ToString produces, so clients must
            // parse that format.
            responsePacket.Package.Add("usercache", _sessionManager.Server.Configuration.UserCacheExpiration.ToString());
            responsePacket.Package.Add("rolecache", _sessionManager.Server.Configuration.RoleCacheExpiration.ToString());
            responsePacket.Package.Add("filetransfer", dp.FileTransferConfiguration.Enabled);
            // The base class already created the response as completed, and this sets it again.
            responsePacket.Status = CommandStatusAttributeEnum.completed;
            return responsePacket;
        }

        #endregion
    }
}
