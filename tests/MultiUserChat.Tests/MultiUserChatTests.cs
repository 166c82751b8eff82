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

/// <summary>
/// One server for all tests in the class. Each test makes rooms with fresh names so the tests don't
/// meet.
/// </summary>
public sealed class ServerFixture : IDisposable
{
    public readonly TestServer Server = new TestServer(26101, "draretro_muc");
    public void Dispose() { Server.Dispose(); }
}

public class MultiUserChatTests : IClassFixture<ServerFixture>
{
    readonly TestServer _server;
    public MultiUserChatTests(ServerFixture f) { _server = f.Server; }

    static int _rooms;
    internal static JabberID NewRoom() { return new JabberID("room" + DateTime.Now.Ticks % 100000000 + _rooms++ + "@conference.localhost"); }
    /// <summary>
    /// The occupant address room@service/nick.
    /// </summary>
    static JabberID Nick(JabberID room, string nick) { return new JabberID(room.UserName, room.Server, nick); }

    // Joins as the given nickname and returns the room's presence for that occupant as its user gets it.
    internal static OccupantAvailableResponse Join(Member m, JabberID room, string nick)
    {
        // A join is answered with presence rather than an IQ result, so it is sent without
        // waiting. The wait is for the presence from the joiner's own nickname.
        m.SendAndForget(new JoinRoomRequest(Nick(room, nick)));
        return m.Next<OccupantAvailableResponse>(p => p.From.Equals(Nick(room, nick)));
    }

    // The exception the client's EndSend throws for the error the server answers with.
    static Exception Refusal(Member m, Packet request) { return Record.Exception(() => m.Session.EndSend(m.Session.BeginSend(request))); }

    /// <summary>
    /// The owner stays in the room as "boss". The room stays locked until CreateInstantRoomRequest
    /// is answered.
    /// </summary>
    internal static JabberID InstantRoom(Member owner)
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
            Assert.Equal(MUCStatusEnum.RoomCreated, created.StatusCode);
            Assert.Equal(MUCRoleEnum.Moderator, created.Role);

            // The room is still locked, so a join before confirmation is refused with
            // item-not-found.
            guest.SendAndForget(new JoinRoomRequest(Nick(room, "early")));
            Assert.IsType<ItemNotFoundPacketException>(guest.Next<ErrorResponse>().UnderlyingException);

            Assert.IsType<IQResultResponse>(owner.Send(new CreateInstantRoomRequest(room)));
            // Once confirmed, a plain joiner gets the participant role while the creator is
            // moderator.
            OccupantAvailableResponse joined = Join(guest, room, "late");
            Assert.Equal(MUCRoleEnum.Participant, joined.Role);
        }
    }

    [Fact]
    public void OwnerCreatesAReservedRoomFromTheConfigurationForm()
    {
        using (var owner = new Member(_server, "own"))
        using (var guest = new Member(_server, "gst"))
        {
            JabberID room = NewRoom();
            Join(owner, room, "boss");
            DataForm form = ((RoomConfigurationOptionsResponse)owner.Send(new RoomConfigurationOptionsRequest(room))).DataElements;
            form.Fields[RoomConfigurationFields.RoomName].Value = "Planning";
            form.Fields[RoomConfigurationFields.Persistent].Value = true;
            // Members-only is what makes the guest's join forbidden below. Persistent and the name
            // show up in disco info.
            form.Fields[RoomConfigurationFields.MembersOnly].Value = true;

            Assert.IsType<IQResultResponse>(owner.Send(new RoomConfigurationRequest(room, form.CreateSubmitForm())));

            var info = (DiscoveryInfoResponse)guest.Send(new DiscoveryInfoRequest(room));
            Assert.True(info.Identities.Contains("conference", "text", "Planning"));
            Assert.True(info.Features.Contains("muc_persistent") && info.Features.Contains("muc_membersonly"));
            guest.SendAndForget(new JoinRoomRequest(Nick(room, "guest")));
            Assert.IsType<ForbiddenPacketException>(guest.Next<ErrorResponse>().UnderlyingException);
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
            // Occupants already inside, here the owner, also get the newcomer's presence.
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

            // The sender gets its own message back as well.
            foreach (Member m in new[] { owner, a })
                Assert.Equal(Nick(room, "alice"), m.Next<GroupChatMessage>(g => g.Body == "hello all").From);
            Join(late, room, "latecomer");
            Assert.Equal(Nick(room, "alice"), late.Next<GroupChatMessage>(g => g.Body == "hello all").From);

            // A newcomer who asks for no history gets none.
            using (var quiet = new Member(_server, "quiet"))
            {
                var join = new JoinRoomRequest(Nick(room, "quiet"));
                // A limit of zero characters asks for no history.
                join.MessageHistory.MaxChars = 0;
                quiet.SendAndForget(join);
                Assert.NotNull(quiet.Next<OccupantAvailableResponse>(p => p.From.Equals(Nick(room, "quiet"))));
                // Waits 2000 ms for a message that must not come.
                Assert.Null(quiet.Next<GroupChatMessage>(g => g.Body == "hello all", 2000));
            }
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

            // The owner gets the subject change back. A later joiner gets it with the setter's
            // nickname as sender.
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

            owner.SendAndForget(new InvitationMessage(room, friend.Jid.BareJID, "join us"));
            InvitationMessage invite = friend.Next<InvitationMessage>();
            Assert.Equal(room, invite.From);
            Assert.Equal(owner.Jid, invite.InvitationFrom);

            friend.SendAndForget(new DeclineInvitationMessage(invite, "busy"));
            DeclineInvitationMessage decline = owner.Next<DeclineInvitationMessage>();
            Assert.Equal(room, decline.From);
            Assert.Equal(friend.Jid, decline.DeclineFrom);
        }
    }

    [Fact]
    public void OwnerGrantsAndRevokesAffiliationsAndRolesAndOthersAreRefused()
    {
        using (var owner = new Member(_server, "own"))
        using (var a = new Member(_server, "a"))
        using (var b = new Member(_server, "b"))
        {
            JabberID room = InstantRoom(owner);
            Join(a, room, "alice");
            Join(b, room, "bob");
            // Role changes reach the other occupants as presence, so alice's new role is read from
            // bob's stream.
            Func<MUCRoleEnum, OccupantAvailableResponse> aliceAs = role => b.Next<OccupantAvailableResponse>(p => p.From.Equals(Nick(room, "alice")) && p.Role == role);

            Assert.IsType<IQResultResponse>(owner.Send(new ChangeAffiliationRequest(a.Jid.BareJID, MUCAffiliationEnum.Member, "welcome", room)));
            // Alice is the only member at this point, so the list holds exactly her.
            Assert.Equal(a.Jid.BareJID, ((AdminResultResponse)owner.Send(new MemberListRequest(room))).Items[0].ItemJID);
            Assert.IsType<IQResultResponse>(owner.Send(new ChangeOccupantRoleRequest("alice", MUCRoleEnum.Moderator, "helps", room)));
            Assert.NotNull(aliceAs(MUCRoleEnum.Moderator));
            // Bob is a participant and may not change roles.
            Assert.IsType<ForbiddenPacketException>(Refusal(b, new ChangeOccupantRoleRequest("alice", MUCRoleEnum.Participant, "no", room)));
            Assert.IsType<IQResultResponse>(owner.Send(new ChangeOccupantRoleRequest("alice", MUCRoleEnum.Participant, "enough", room)));
            Assert.NotNull(aliceAs(MUCRoleEnum.Participant));
            Assert.IsType<IQResultResponse>(owner.Send(new ChangeAffiliationRequest(a.Jid.BareJID, MUCAffiliationEnum.None, "bye", room)));
            Assert.Empty(((AdminResultResponse)owner.Send(new MemberListRequest(room))).Items);

            Assert.IsType<IQResultResponse>(owner.Send(new KickOccupantRequest("bob", "out", room)));
            OccupantUnavailableResponse kicked = b.Next<OccupantUnavailableResponse>(p => p.From.Equals(Nick(room, "bob")));
            Assert.Equal(MUCStatusEnum.OccupantKickedFromRoom, kicked.StatusCode);
            Assert.Equal("out", kicked.Reason);
            // The ban is on the bare address, so bob is refused under any nickname.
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
            // The constructor takes only the form, so the room is set as the recipient here.
            var register = new RoomRegisterRequest(form.CreateSubmitForm()) { To = room };

            Assert.IsType<IQResultResponse>(a.Send(register));
            // Registering again with the same nickname updates the user's own reservation.
            Assert.IsType<IQResultResponse>(a.Send(new RoomRegisterRequest(form.CreateSubmitForm()) { To = room }));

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

            // Destroying the room sends each occupant unavailable presence.
            Assert.NotNull(a.Next<OccupantUnavailableResponse>(p => p.From.Equals(Nick(room, "alice"))));
            var items = (DiscoveryItemsResponse)owner.Send(new DiscoveryItemsRequest(new JabberID("conference.localhost")));
            Assert.DoesNotContain(items.Items.Cast<DiscoveryItem>(), i => i.JID.Equals(room));
        }
    }
}
