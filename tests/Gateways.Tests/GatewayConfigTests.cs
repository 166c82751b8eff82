using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Server.UserDirectory.Configuration;
using Xunit;

namespace Gateways.Tests
{
    public class GatewayConfigTests
    {
        [Fact]
        public void NewRoomTakesTheShippedDefaultForm()
        {
            Room rm = Room.GetDefaultRoom(null, null, new MultiUserChatDomainConfig(), true,
                JabberID.Parse("lounge@conference.localhost"), JabberID.Parse("alice@localhost/home"), null);
            Assert.True(rm.Locked);
            Assert.True(rm.SemiAnonymous);
            Assert.False(rm.Anonymous);
            Assert.True(rm.Public);
            Assert.Equal(20, rm.MessageHistorySize);
            Assert.Equal("moderator,participant,visitor", rm.BroadcastRoles);
        }

        [Fact]
        public void OwnerFormChangesRoomAndUnlocksIt()
        {
            MultiUserChatDomainConfig dc = new MultiUserChatDomainConfig();
            Room rm = Room.GetDefaultRoom(null, null, dc, true,
                JabberID.Parse("lounge@conference.localhost"), JabberID.Parse("alice@localhost/home"), null);
            var df = dc.DefaultConfig.CloneAsDataForm();
            df.Fields["muc#roomconfig_whois"].Value = "none";
            df.Fields["muc#roomconfig_persistentroom"].Value = true;
            df.Fields["muc#roomconfig_maxusers"].Value = 30;
            rm.SetConfiguration(null, JabberID.Parse("alice@localhost/home"), null, dc, null, df, null, false);
            Assert.True(rm.Anonymous);
            Assert.False(rm.SemiAnonymous);
            Assert.True(rm.Persistent);
            Assert.Equal(30, rm.MaxUsers);
            Assert.False(rm.Locked);
        }

        [Fact]
        public void NewNodeTakesTheDomainDefaultForm()
        {
            PublishSubscribeDomainConfig dc = new PublishSubscribeDomainConfig();
            dc.DefaultNodeConfig.Fields["pubsub#max_items"].Value = 5;
            LeafNode n = new LeafNode("localhost");
            NodeFactory.SetDefaults(null, n, null, dc, null, false);
            Assert.Equal(5, n.MaxItems);
            Assert.Equal(65535, n.MaxPayloadSizeInBytes);
            Assert.True(n.PersistItems);
        }

        [Fact]
        public void UserDirectorySectionReadsBackFromSkeleton()
        {
            UserDirectoryConfigHandler h = new UserDirectoryConfigHandler();
            UserDirectoryConfig c = (UserDirectoryConfig)h.Create(null, null, h.XMLSkeleton.DocumentElement);
            Assert.Equal("*", c.WildCard);
            Assert.Equal(200, c.PageSize);
            Assert.False(c.S2SSecurity.Search);
            c.PageSize = 50;
            UserDirectoryConfig back = (UserDirectoryConfig)h.Create(null, null, h.Serialize(c));
            Assert.Equal(50, back.PageSize);
        }

        [Fact]
        public void UserDirectoryRoleSearchSwitchedOffReadsBack()
        {
            UserDirectoryConfigHandler h = new UserDirectoryConfigHandler();
            UserDirectoryConfig c = (UserDirectoryConfig)h.Create(null, null, h.XMLSkeleton.DocumentElement);
            c.RoleSearch = false;
            UserDirectoryConfig back = (UserDirectoryConfig)h.Create(null, null, h.Serialize(c));
            Assert.False(back.RoleSearch);
        }
    }
}
