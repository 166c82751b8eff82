using System;
using System.Linq;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;
using Xunit;

public class CleanUpAtStartTests
{
    /// <summary>
    /// Its own port, apart from 26100 and the shared fixture's 26101, because this test stops its
    /// server and starts a new one on the same port and database.
    /// </summary>
    const int Port = 26102;

    [Fact]
    public void StartEmptiesTheRoomsAndDropsTheTemporaryOnes()
    {
        JabberID kept, dropped;
        var server = new TestServer(Port, "draretro_muc");
        using (var owner = new Member(server, "own"))
        {
            // This instant room is never made persistent, so it should be gone after the restart.
            // The kept room is made persistent below.
            dropped = MultiUserChatTests.InstantRoom(owner);
            kept = MultiUserChatTests.NewRoom();
            MultiUserChatTests.Join(owner, kept, "boss");
            var form = (RoomConfigurationOptionsResponse)owner.Send(new RoomConfigurationOptionsRequest(kept));
            form.DataElements.Fields[RoomConfigurationFields.Persistent].Value = true;
            Assert.IsType<IQResultResponse>(owner.Send(new RoomConfigurationRequest(kept, form.DataElements.CreateSubmitForm())));
            server.Dispose(); // the server stops with the owner still in both rooms
        }

        using (server = new TestServer(Port, "draretro_muc"))
        using (var other = new Member(server, "oth"))
        {
            var items = (DiscoveryItemsResponse)other.Send(new DiscoveryItemsRequest(new JabberID("conference.localhost")));
            Assert.Contains(items.Items.Cast<DiscoveryItem>(), i => i.JID.Equals(kept));
            Assert.DoesNotContain(items.Items.Cast<DiscoveryItem>(), i => i.JID.Equals(dropped));
            // Joining again as "boss" works only if the start removed the occupant left behind by
            // the first server.
            Assert.NotNull(MultiUserChatTests.Join(other, kept, "boss"));
        }
    }
}
