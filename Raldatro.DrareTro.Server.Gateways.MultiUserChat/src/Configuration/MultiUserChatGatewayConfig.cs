/*
 * Supplies the multi-user chat gateway's defaults: the "conference" prefix, service name, required
 * database version, assembly file, and the gateway and config type names. All of these are handed
 * to the database-enabled base configuration.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration
{
	/// <summary>
	/// Define Configuration information for the MultiUserChat Gateway
	/// </summary>
	public class MultiUserChatGatewayConfig: DatabaseEnabledGatewayConfig
	{
		public const string DEFAULT_PREFIX="conference";
		public const string DEFAULT_ServiceName="DrareTro Multi User Chat";
		public const string DEFAULT_requiredDatabaseVersion="24.0.0.0";

		#region Constructors

		/// <summary>
		/// The type names come from typeof(...).FullName, so they follow any rename or namespace
		/// change of those classes.
		/// </summary>
		public MultiUserChatGatewayConfig() : base(DEFAULT_PREFIX, "Raldatro.DrareTro.Server.Gateways.MultiUserChat.dll", typeof(MultiUserChatGateway).FullName, 
			typeof(MultiUserChatGatewayConfig).FullName, DEFAULT_ServiceName, DEFAULT_requiredDatabaseVersion)
		{
		}
		#endregion
	}
}
