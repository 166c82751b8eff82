/*
 * Discovery entity for the server configuration area of the admin gateway. The feature list is
 * built per request from the caller's policies, with each granted policy adding one feature. Item
 * queries require domain_edit_general_options and otherwise report Access Denied. The identity is
 * fixed, the name and node are empty, and the JID prefix comes from the owning gateway's
 * configuration.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ServerConfiguration
{
    public class ServerConfigurationDisco : IAdminDiscoItem, IDiscoveryEntity
    {
        private SessionManager _sm;

        private AdminGateway _adminGateway;

        public ServerConfigurationDisco(SessionManager sm, AdminGateway owningGateway)
        {
            _sm = sm;

            _adminGateway = owningGateway;

        }


        /// <summary>
        /// Each of the three policies is checked separately for the caller's socket and domain. A
        /// caller may therefore see any subset of the three features, including none.
        /// </summary>
        public DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, Object state)
        {
            DiscoveryInfoFeatures response = new DiscoveryInfoFeatures();

            String domain = _sm.GetDomain(p.SocketID);

            if (_sm.CanUserPerformPolicy(domain, "packet_logging_enumerate", p.SocketID))
            {
                response.Add(new DiscoveryInfoFeature("http://www.mividor.com/protocol/administration/packetlogging/EnumerateSetting"));
            }

            if (_sm.CanUserPerformPolicy(domain, "packet_edit_enumerate", p.SocketID))
            {
                response.Add(new DiscoveryInfoFeature("http://www.mividor.com/protocol/administration/packetlogging/EditSettings"));
            }

            if (_sm.CanUserPerformPolicy(domain, "domain_edit_general_options", p.SocketID))
            {
                response.Add(new DiscoveryInfoFeature("http://www.mividor.com/protocol/administration/domain"));
            }

            return response;
        }


        public DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, Object state)
        {
            DiscoveryInfoIdentities response = new DiscoveryInfoIdentities();

            // The identity is constant and is returned without any policy check.
            response.Add("administration", "domain", "Domain Configuration");

            return response;
        }


        public DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, Object state)
        {
            String domain = _sm.GetDomain(p.SocketID);

            // Unauthorized callers get null after the error is raised; authorized callers get an
            // empty item list.
            if (!_sm.CanUserPerformPolicy(domain, "domain_edit_general_options", p.SocketID))
            {
                _sm.Server.HandleException(new NotAuthorizedPacketException("Access Denied", p));
                return null;
            }

            return new DiscoveryItems();
        }


        public String JIDPrefix
        {
            get
            {
                // The prefix is read from the gateway configuration on each access, not copied at
                // construction.
                return _adminGateway.Configuration.PrefixName;
            }
        }


        public String Name
        {
            get
            {
                return String.Empty;
            }
        }

        public String NodeName
        {
            get
            {
                return String.Empty;
            }
        }

        public String JIDName
        {
            get
            {
                return "serverconfiguration";
            }
        }


        public Boolean RequiresResource
        {
            get
            {
                return false;
            }
        }

        public PacketExtensions InfoExtensions(DiscoveryInfoRequest p, Object state)
        {
            return null;
        }

        public PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, Object state)
        {
            return null;
        }


        public Boolean CanHandleNode(String nodeName)
        {
            // NodeName is empty, so only an empty node name matches, and a null argument gives
            // false.
            return NodeName.Equals(nodeName);
        }

        


        /// <summary>
        /// No per-request state is built; none of the disco handlers here use their state argument.
        /// </summary>
        public Object BuildDiscoInfoState(DiscoveryInfoRequest p)
        {
            return null;
        }

        public Object BuildDiscoItemsState(DiscoveryItemsRequest p)
        {
            return null;
        }


    }
}
