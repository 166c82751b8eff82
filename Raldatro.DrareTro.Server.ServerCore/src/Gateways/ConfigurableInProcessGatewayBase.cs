/*
 * Gives in-process gateways typed access to their per-domain component settings. The element name
 * fixed at construction is used as the key into the domain's ComponentDomainConfigurations, and
 * the stored entry is cast to DCT.
 */
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways
{
	public abstract class ConfigurableInProcessGatewayBase<T, DCT> : DiscoverableInProcessGatewayBase<T>
		where T : GatewayConfig
        where DCT : ComponentDomainConfigBase
	{
		private readonly string _domainElementName;

		public ConfigurableInProcessGatewayBase(Gateways gatewaysCollection, SessionManager sm, string domainElementName)
			: base(gatewaysCollection, sm)
		{
			_domainElementName = domainElementName;
        }

		/// <summary>
		/// Resolves the service JID to its root domain name before fetching the domain properties.
		/// The cast throws InvalidCastException if the stored entry is not a DCT.
		/// </summary>
		public DCT GetDomainConfiguration(Base.JabberID serviceJID)
		{
            string rootName = SessionManager.GetRootDomainName(serviceJID.ToString());
            DomainProperties domainprops = SessionManager.GetDomainProperties(rootName);
            return (DCT)domainprops.ComponentDomainConfigurations[_domainElementName];
		}
	}
}
