/*
 * Reports a domain's packet-logging flags. The domain is the root of the domain tied to the
 * requesting socket. Each flag is added to the response package as text under the same keys that
 * EditLoggingSettingCommand reads, so a client can send back the values it received. The command
 * is governed by the "packet_logging_enumerate" policy.
 */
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
	public class EnumerateLoggingSettingCommand : ServerConfigurationCommand
	{
		public EnumerateLoggingSettingCommand(InProcessGatewayBase gw) : base(gw)
		{
		}

        #region ICommandProcessor Members
        public override string Name
		{
            get{ return "Enumerate Logging Settings"; }
		}
		
		public override string NodeName
		{
			get
			{
                return "administration.serversettings.logging.enumerate";
			}
		}
		
		public override string PolicyName()
		{
			return "packet_logging_enumerate";
		}

        public override DatasetEnabledCommandResponse ProcessConfigurationCommand(
			DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket)
		{
		    string domain = _sessionManager.GetRootDomainName(_sessionManager.GetDomain(p.SocketID));
		    DomainProperties dp = _sessionManager.GetDomainProperties(domain);

            // bool.ToString yields "True" or "False", and the response packet the caller supplied
            // is filled and returned.
            responsePacket.Package.Add("ComponentLogging", dp.PacketLogging.Components.ToString());
            responsePacket.Package.Add("IQLoggingLogging", dp.PacketLogging.IQ.ToString());
            responsePacket.Package.Add("PresenceLogging", dp.PacketLogging.Presence.ToString());
            responsePacket.Package.Add("MessageLogging", dp.PacketLogging.Message.ToString());

			return responsePacket;
		}
		#endregion
    }
}
