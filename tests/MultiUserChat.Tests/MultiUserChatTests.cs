using System;
using System.Linq;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Core.MultiUserChat.Message;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;
using Raldatro.DrareTro.Core.Presence;
using Xunit;

public sealed class ServerFixture : IDisposable
{
    public readonly TestServer Server = new TestServer(26101, "draretro_muc", "Core",
        x => x.Replace("enabletrace=\"False\" tracelevel=\"2\"", "enabletrace=\"True\" tracelevel=\"7\""));
    public void Dispose() { Server.Dispose(); }
}

public class MultiUserChatTests : IClassFixture<ServerFixture>
{
    readonly TestServer _server;
    public MultiUserChatTests(ServerFixture f) { _server = f.Server; }

    static int _rooms;
    static JabberID NewRoom() { return new JabberID("room" + DateTime.Now.Ticks % 100000000 + _rooms++ + "@conference.localhost"); }
    static JabberID Nick(JabberID room, string nick) { return new JabberID(room.UserName, room.Server, nick); }

    // Joins as the given nickname and returns the room's presence for that occupant as its user gets it.
    static OccupantAvailableResponse Join(Member m, JabberID room, string nick)
    {
        m.SendAndForget(new JoinRoomRequest(Nick(room, nick)));
        return m.Next<OccupantAvailableResponse>(p => p.From.Equals(Nick(room, nick)));
    }

    // The exception the client's EndSend throws for the error the server answers with.
    static Exception Refusal(Member m, Packet request) { return Record.Exception(() => m.Session.EndSend(m.Session.BeginSend(request))); }

    static JabberID InstantRoom(Member owner)
    {
        JabberID room = NewRoom();
        Join(owner, room, "boss");
        Assert.IsType<IQResultResponse>(owner.Send(new CreateInstantRoomRequest(room)));
        return room;
    }

    [Fact]
    public void OwnerCreatesAnInstantRoomThatOthersCanJoinOnlyOnceConfirmed()
    {
        using (var owner = new Member(_server, "own"))
        using (var guest = new Member(_server, "gst"))
        {
            JabberID room = NewRoom();
            OccupantAvailableResponse created = Join(owner, room, "boss");
            Assert.Equal(MUCAffiliationEnum.Owner, created.Affiliation);
            Assert.Equal(MUCRoleEnum.Moderator, created.Role);

            guest.SendAndForget(new JoinRoomRequest(Nick(room, "early")));
            Assert.IsType<ItemNotFoundPacketException>(guest.Next<ErrorResponse>().UnderlyingException);

            Assert.IsType<IQResultResponse>(owner.Send(new CreateInstantRoomRequest(room)));
            OccupantAvailableResponse joined = Join(guest, room, "late");
            Assert.Equal(MUCRoleEnum.Participant, joined.Role);
        }
    }

    [Fact]
    public void OwnerCreatesAReservedRoomFromTheConfigurationForm()
    {
        using (var owner = new Member(_server, "own"))
        {
            JabberID room = NewRoom();
            Join(owner, room, "boss");
            var form = (RoomConfigurationOptionsResponse)owner.Send(new RoomConfigurationOptionsRequest(room));
            DataForm df = form.DataElements;
            df.Fields[RoomConfigurationFields.RoomName].Value = "Planning";
            df.Fields[RoomConfigurationFields.Persistent].Value = true;
            df.Fields[RoomConfigurationFields.MembersOnly].Value = true;

            Assert.IsType<IQResultResponse>(owner.Send(new RoomConfigurationRequest(room, df.CreateSubmitForm())));

            var again = (RoomConfigurationOptionsResponse)owner.Send(new RoomConfigurationOptionsRequest(room));
            Assert.Equal("Planning", again.DataElements.Fields[RoomConfigurationFields.RoomName].Value);
            var info = (DiscoveryInfoResponse)owner.Send(new DiscoveryInfoRequest(room));
            Console.WriteLine(info.GetXML());
        }
    }

    [Fact]
    public void OccupantsJoinWithANicknameAndATakenOneIsRefused()
    {
        using (var owner = new Member(_server, "own"))
        using (var a = new Member(_server, "a"))
        using (var b = new Member(_server, "b"))
        {
            JabberID room = InstantRoom(owner);
            Join(a, room, "alice");
            Assert.NotNull(owner.Next<OccupantAvailableResponse>(p => p.From.Equals(Nick(room, "alice"))));

            b.SendAndForget(new JoinRoomRequest(Nick(room, "alice")));
            Assert.IsType<ConflictPacketException>(b.Next<ErrorResponse>().UnderlyingException);
        }
    }

    [Fact]
    public void GroupChatMessageReachesEveryOccupantAndANewcomerGetsTheHistory()
    {
        using (var owner = new Member(_server, "own"))
        using (var a = new Member(_server, "a"))
        using (var late = new Member(_server, "late"))
        {
            JabberID room = InstantRoom(owner);
            Join(a, room, "alice");

            a.SendAndForget(new GroupChatMessage(room, "hello all"));

            foreach (Member m in new[] { owner, a })
                Assert.Equal(Nick(room, "alice"), m.Next<GroupChatMessage>(g => g.Body == "hello all").From);
            Join(late, room, "latecomer");
            Assert.Equal(Nick(room, "alice"), late.Next<GroupChatMessage>(g => g.Body == "hello all").From);
        }
    }

    [Fact]
    public void OccupantChangesTheSubjectAndANewcomerGetsIt()
    {
        using (var owner = new Member(_server, "own"))
        using (var late = new Member(_server, "late"))
        {
            JabberID room = InstantRoom(owner);

            owner.SendAndForget(new ChangeSubjectMessage(room, "Budget"));

            Assert.Equal("Budget", owner.Next<ChangeSubjectMessage>().Subject);
            Join(late, room, "latecomer");
            ChangeSubjectMessage told = late.Next<ChangeSubjectMessage>();
            Assert.Equal("Budget", told.Subject);
            Assert.Equal(Nick(room, "boss"), told.From);
        }
    }

    [Fact]
    public void InvitationReachesTheInviteeAndTheDeclineTheInviter()
    {
        using (var owner = new Member(_server, "own"))
        using (var friend = new Member(_server, "frd"))
        {
            JabberID room = InstantRoom(owner);

            owner.SendAndForget(new InvitationMessage(room, friend.Jid, "join us"));
            InvitationMessage invite = friend.Next<InvitationMessage>();
            Console.WriteLine(invite?.GetXML());
            Assert.Equal(room, invite.From);

            friend.SendAndForget(new DeclineInvitationMessage(invite, "busy"));
            DeclineInvitationMessage decline = owner.Next<DeclineInvitationMessage>();
            Console.WriteLine(decline?.GetXML());
            Assert.Equal(room, decline.From);
        }
    }

    [Fact]
    public void OwnerGrantsAndRevokesAffiliationsAndRoles()
    {
        using (var owner = new Member(_server, "own"))
        using (var a = new Member(_server, "a"))
        using (var b = new Member(_server, "b"))
        {
            JabberID room = InstantRoom(owner);
            Join(a, room, "alice");
            Join(b, room, "bob");

            Assert.IsType<IQResultResponse>(owner.Send(new ChangeAffiliationRequest(a.Jid.BareJID, MUCAffiliationEnum.Member, "welcome", room)));
            var members = (AdminResultResponse)owner.Send(new MemberListRequest(room));
            Console.WriteLine(members?.GetXML());

            Assert.IsType<IQResultResponse>(owner.Send(new ChangeOccupantRoleRequest("alice", MUCRoleEnum.Moderator, "helps", room)));
            Assert.Equal(MUCRoleEnum.Moderator, b.Next<OccupantAvailableResponse>(p => p.From.Equals(Nick(room, "alice")) && p.Role == MUCRoleEnum.Moderator).Role);

            Assert.IsType<ForbiddenPacketException>(Refusal(b, new ChangeOccupantRoleRequest("alice", MUCRoleEnum.Participant, "no", room)));

            Assert.IsType<IQResultResponse>(owner.Send(new KickOccupantRequest("bob", "out", room)));
            Assert.NotNull(b.Next<OccupantUnavailableResponse>(p => p.From.Equals(Nick(room, "bob"))));

            Assert.IsType<IQResultResponse>(owner.Send(new BanAffiliateRequest(b.Jid.BareJID, "gone", room)));
            b.SendAndForget(new JoinRoomRequest(Nick(room, "bob")));
            Assert.IsType<ForbiddenPacketException>(b.Next<ErrorResponse>().UnderlyingException);
        }
    }

    [Fact]
    public void UserRegistersANicknameAndReadsItBack()
    {
        using (var owner = new Member(_server, "own"))
        using (var a = new Member(_server, "a"))
        {
            JabberID room = InstantRoom(owner);
            DataForm form = RoomRegistrationFields.BuildRegistrationForm();
            form.Fields[RoomRegistrationFields.RoomNick].Value = "ally";
            var register = new RoomRegisterRequest(form.CreateSubmitForm()) { To = room };

            Assert.IsType<IQResultResponse>(a.Send(register));

            var nick = (ReservedNickNameResponse)a.Send(new ReservedNickNameRequest(room));
            Assert.Equal("ally", nick.NickName);
        }
    }

    [Fact]
    public void PublicRoomsAreListedOverDisco()
    {
        using (var owner = new Member(_server, "own"))
        {
            JabberID room = InstantRoom(owner);
            var items = (DiscoveryItemsResponse)owner.Send(new DiscoveryItemsRequest(new JabberID("conference.localhost")));
            Console.WriteLine(items.GetXML());
            Assert.Contains(items.Items.Cast<DiscoveryItem>(), i => i.JID.Equals(room));
        }
    }

    [Fact]
    public void OwnerDestroysARoomAndItsOccupantsAreTold()
    {
        using (var owner = new Member(_server, "own"))
        using (var a = new Member(_server, "a"))
        {
            JabberID room = InstantRoom(owner);
            Join(a, room, "alice");

            Assert.IsType<IQResultResponse>(owner.Send(new DestroyRoomRequest("done", room)));

            Assert.NotNull(a.Next<OccupantUnavailableResponse>(p => p.From.Equals(Nick(room, "alice"))));
            var items = (DiscoveryItemsResponse)owner.Send(new DiscoveryItemsRequest(new JabberID("conference.localhost")));
            Assert.DoesNotContain(items.Items.Cast<DiscoveryItem>(), i => i.JID.Equals(room));
        }
    }
}
