/*
 * Updates a domain's packet-logging flags for components, IQ, presence and message traffic from
 * the request package. The domain is the root domain of the domain tied to the requesting socket.
 * Only keys that are present change, and the configuration is then always written to disk. Both of
 * PacketLogger's settings caches are cleared afterwards. The keys match those produced by
 * EnumerateLoggingSettingCommand, including "IQLoggingLogging".
 */
using System;

using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Administration;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ServerConfiguration
{
	public class EditLoggingSettingCommand : ServerConfigurationCommand
	{
		public EditLoggingSettingCommand(InProcessGatewayBase gw) : base(gw)
		{
		}

		#region ICommandProcessor Members
		public override string Name
		{
            get{ return "Edit Logging Settings"; }
		}
		
		public override string NodeName
		{
			get
			{
                return "administration.serversettings.logging.edit";
			}
		}
		
		public override string PolicyName()
		{
			// The edit command is governed by the policy name "packet_edit_enumerate".
			return "packet_edit_enumerate";
		}

        public override DatasetEnabledCommandResponse ProcessConfigurationCommand(
			DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket)
		{
		    // The socket's domain is first looked up and then reduced to its root domain, so the
		    // settings of the root domain are edited.
		    string domain = _sessionManager.GetRootDomainName(_sessionManager.GetDomain(p.SocketID));
		    DomainProperties dp = _sessionManager.GetDomainProperties(domain);

            // A key that is absent leaves its flag as it was; for example, a package holding only
            // "MessageLogging" changes only the message flag.
            if (p.Package.Contains("ComponentLogging")) 
            {
                dp.PacketLogging.Components = p.Package.ItemByNameAsBoolean("ComponentLogging", true);
            }
            if (p.Package.Contains("IQLoggingLogging"))
            {
                dp.PacketLogging.IQ = p.Package.ItemByNameAsBoolean("IQLoggingLogging", true);
            }
            if (p.Package.Contains("PresenceLogging"))
            {
                dp.PacketLogging.Presence = p.Package.ItemByNameAsBoolean("PresenceLogging", true);
            }
            if (p.Package.Contains("MessageLogging"))
            {
                dp.PacketLogging.Message = p.Package.ItemByNameAsBoolean("MessageLogging", true);
            }

            // The configuration is written even when no logging key was present in the package.
            _sessionManager.WriteConfigurationToDisk();

            // The caches are cleared after the write, so values read after this point come from
            // the updated DomainProperties.
            ServerCore.PacketLogger.InvalidateDomainSettingsCache();
            ServerCore.PacketLogger.InvalidateJIDSettingsCache();

			// The response passed in is returned unchanged.
			return responsePacket;
		}
        #endregion
    }
}
