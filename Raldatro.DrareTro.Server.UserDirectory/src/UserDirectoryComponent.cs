/*
 * An in-process gateway that hosts the user directory. The constructor fixes the service-discovery
 * features and identity it advertises. ReadConfiguration clears the packet handlers and registers
 * them again, building new handler instances that read the current Configuration. Disco info
 * queries get the full feature and identity lists only when they are addressed to the component's
 * server address with no node; other queries get shared empty lists. Item queries also require the
 * List switch and search permission, and then list user JIDs from the root domain's user manager,
 * page by page.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.UserDirectory.Configuration;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Server.UserDirectory
{
    #region UserDirectoryComponent

    /// <summary>
    /// The user directory gateway component.
    /// </summary>
    public sealed class UserDirectoryComponent : DiscoverableInProcessGatewayBase<UserDirectoryConfig>
    {
        #region Component stuff

        #region Constructors

        public UserDirectoryComponent(Gateways gatewaysCollection, SessionManager sm)
            : base(gatewaysCollection, sm)
        {
            // The search feature listed here is served by IQSearchHandlers and
            // IQSearchInfoHandlers, which ReadConfiguration registers.
            _discoFeatures = new DiscoveryInfoFeatures();
            _discoFeatures.Add("http://jabber.org/protocol/disco#items");
            _discoFeatures.Add("http://jabber.org/protocol/disco#info");
            _discoFeatures.Add("jabber:iq:time");
            _discoFeatures.Add("jabber:iq:version");
            _discoFeatures.Add("jabber:iq:search");
            _discoFeatures.Add("draretro:limits");
            _discoIdentities = new DiscoveryInfoIdentities();
            // The identity is given as category "directory", type "user" and a display name.
            _discoIdentities.Add("directory","user","DrareTro User Directory");
        }

        #endregion Constructors

        public override void ReadConfiguration()
        {
            // Clearing first stops handlers from being registered twice when the configuration is
            // read again. IQSearchInfoHandlers reads Configuration in its constructor, so
            // Configuration must already be set when this runs.
            PacketHandlers.Clear();
            PacketHandlers.ScanClassForPacketHandlers(new IQSearchHandlers(this));
            PacketHandlers.ScanClassForPacketHandlers(new IQSearchInfoHandlers(this));
            PacketHandlers.ScanClassForPacketHandlers(new IQDiscoInfoHandlers(this));
            PacketHandlers.ScanClassForPacketHandlers(new IQDiscoItemsHandlers(this));
            PacketHandlers.ScanClassForPacketHandlers(new IQTimeHandlers(this));
            PacketHandlers.ScanClassForPacketHandlers(new IQVersionHandlers(this));
            PacketHandlers.ScanClassForPacketHandlers(new IQPingHandlers(this));
        }

        /// <summary>
        /// Name, FriendlyDescription and FriendlyName all fall back to the same fixed text until a
        /// configuration is loaded, then use the configured title.
        /// </summary>
        public override string Name
        {
            get
            {
                if (Configuration == null)
                {
                    return "User Directory";
                }
                else
                {
                    return Configuration.Title;
                }
            }
        } // Name property

        public override string FriendlyDescription
        {
            get
            {
                if (Configuration == null)
                {
                    return "User Directory";
                }
                else
                {
                    return Configuration.Title;
                }
            }
        } // description property

        public override string FriendlyName
        {
            get
            {
                if (Configuration == null)
                {
                    return "User Directory";
                }
                else
                {
                    return Configuration.Title;
                }
            }
        } // FriendlyName property

        public override bool IsDefaultPacketHandler
        {
            get { return false; }
        }

        public override string NamePrefix
        {
            // Unlike the name properties, this does not check for null, so reading it before a
            // configuration is loaded throws NullReferenceException.
            get { return Configuration.PrefixName; }
        }

        #region Private Fields

        private DiscoveryInfoFeatures _discoFeatures;
        private DiscoveryInfoIdentities _discoIdentities;
        #endregion Private Fields

        #endregion

        #region Service Discovery
        private System.Type _myType = typeof(UserDirectoryComponent); 

        #region IQDiscoInfoHandlers

        /// <summary>
        /// The same empty instance is returned for every query that does not match.
        /// </summary>
        DiscoveryInfoFeatures _emptyFeatures = new DiscoveryInfoFeatures();
        public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
        {
            DiscoveryInfoFeatures di = null;
            // The full list is given only for a query addressed to the server address itself with
            // an empty node.
            if (p.To.IsServerJID() && p.Node.Equals(String.Empty))
                di = _discoFeatures;
            else
                di = _emptyFeatures;
            return di;
        }

        DiscoveryInfoIdentities _emptyIdentities = new DiscoveryInfoIdentities();
        public override DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state)
        {
            DiscoveryInfoIdentities di = null;
            if (p.To.IsServerJID() && p.Node.Equals(String.Empty))
                di = _discoIdentities;
            else
                di = _emptyIdentities;
            return di;
        }

        #endregion

        #region IQDiscoItemsHandlers

        System.Type _pagingType = typeof(RecordLimitAndPagingExtension);
        System.Type _dataSubmitType = typeof(DataSubmit);
        DiscoveryItems _emptyItems = new DiscoveryItems();
        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
        {
            DiscoveryItems di = new DiscoveryItems();
            // CanEntitySearch also requires the Enabled and Search switches, so listing items
            // needs List, Enabled and Search all true, plus the requester's permission.
            if (p.To.IsServerJID() && p.Node.Equals(String.Empty) && Configuration.List && UserSearch.CanEntitySearch(p.From, p.To, this))
            {
                String domain = SessionManager.GetRootDomainName(p.To.Server);
                RecordLimitAndPagingExtension paging = null;
                if (p.Extensions.Contains(_pagingType))
                {
                    paging = (RecordLimitAndPagingExtension)p.Extensions[_pagingType];
                    // PagingValidate replaces only a null reference, so a paging object supplied
                    // by the client passes through unchanged.
                    UserSearch.PagingValidate(ref paging);
                }
                // Without client paging, a paging object built from the value 1000 is used.
                if (paging == null)
                    paging = new RecordLimitAndPagingExtension(1000);

                //Lets see if there is a datasubmit
                DataSubmit searchForm = null;
                if (p.Extensions.Contains(_dataSubmitType))
                    searchForm = (DataSubmit)p.Extensions[_dataSubmitType];
                // GetUsersDataset always receives a form object, even when the query carries no
                // submitted form.
                if (searchForm == null)
                    searchForm = new DataSubmit();

                // The lookup uses the root domain's user manager, passing the requester's socket
                // id and the paging limits.
                System.Data.DataSet ds = SessionManager.GetUserManager(domain).GetUsersDataset(SessionManager, searchForm, SessionManager.GetSocketID(p.From), domain, paging.MaxRecords, paging.PageSize, paging.PageNumber);
                // Items are built against the full server name from the request, while the lookup
                // used the root domain name.
                di = UserSearch.BuildDiscoItemsFromDataSet(p.To.Server, ds);
            }
            else
                di = _emptyItems;
            return di;
        }
        #endregion

        #endregion Service Discovery

    } // UserDirectoryComponent class

    #endregion UserDirectoryComponent

}
