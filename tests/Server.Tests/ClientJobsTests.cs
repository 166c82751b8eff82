using System;
using System.Collections.Concurrent;
using System.Linq;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Register;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.SASL.DigestMD5;
using Raldatro.DrareTro.Core.SASL.Plain;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test in the class shares this one server on a fixed port, and it is disposed once after
/// them all. Test parallelization is turned off for the assembly for the same reason.
/// </summary>
public class ServerFixture : IDisposable
{
    public readonly TestServer Server = new TestServer(25223, "draretro_server");

    public void Dispose() { Server.Dispose(); }
}

/// <summary>The server's client jobs, run with 004's client Session against the server started behind the checks.</summary>
public class ClientJobsTests : IClassFixture<ServerFixture>
{
    readonly TestServer server;

    public ClientJobsTests(ServerFixture fixture) { server = fixture.Server; }

    // Registers and logs in a new user, which reads its roster and sends its initial presence as a client does.
    Session NewUser(string prefix)
    {
        string name = NewName(prefix);
        server.Register(name, "pw");
        Session session = server.Login(name, "pw");
        Ask(session, new RosterRequest());
        session.SendAndForget(new AvailableRequest());
        return session;
    }

    /// <summary>
    /// Eight hex characters of a new Guid keep names from colliding with accounts made by other
    /// tests or runs.
    /// </summary>
    static string NewName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

    // Sends a request and waits for its answer; an error answer throws its exception.
    static Packet Ask(Session session, Packet request) { return session.EndSend(session.BeginSend(request)); }

    ConnectionOptions Options() { return TestServer.Options(server.Port); }

    [Fact]
    public void InBandRegistrationCreatesAccountsAndRefusesATakenOrEmptyName()
    {
        string alice = NewName("alice"), bob = NewName("bob");

        Assert.IsType<IQResultResponse>(server.Register(alice, "pw1"));
        Assert.IsType<IQResultResponse>(server.Register(bob, "pw2"));
        // A taken name throws Conflict, and an empty name throws BadRequest.
        Assert.Throws<ConflictPacketException>(() => server.Register(alice, "other"));
        Assert.Throws<BadRequestPacketException>(() => server.Register("", "pw"));

        using (Session session = server.Login(bob, "pw2"))
            Assert.Equal(bob + "@localhost/test", session.ClientJID.ToString());
    }

    [Fact]
    public void PasswordChangeAndAccountRemovalAsTheConfigurationEnablesThem()
    {
        string carol = NewName("carol");
        server.Register(carol, "old");

        using (Session session = server.Login(carol, "old"))
            Assert.IsType<IQResultResponse>(Ask(session, new RegisterChangePasswordRequest(new JabberID("localhost"), carol, "new")));
        // After the change, the old password no longer logs in.
        Assert.ThrowsAny<Exception>(() => server.Login(carol, "old"));
        using (Session session = server.Login(carol, "new"))
            Assert.IsType<IQResultResponse>(Ask(session, new RegisterRemoveRequest(new JabberID("localhost"), session.ClientJID)));
        // Removal deletes the account, so even the new password fails.
        Assert.ThrowsAny<Exception>(() => server.Login(carol, "new"));
    }

    [Fact]
    public void LoginWithSaslPlainDigestMd5AndNonSaslAuthRefusingAWrongPasswordAndAnUnknownUser()
    {
        string dave = NewName("dave");
        server.Register(dave, "pw");
        var jid = new JabberID(dave, "localhost", "r");

        // The last argument is the resource, which ends up in the JID.
        using (Session plain = Session.Login(new AuthMechanisms { new PlainAuthMechanism(jid, "pw", 0) }, Options(), "plain"))
            Assert.Equal(dave + "@localhost/plain", plain.ClientJID.ToString());
        using (Session digest = Session.Login(new AuthMechanisms { new DigestMD5AuthMechanism(jid, "localhost", "pw", 0) }, Options(), "digest"))
            Assert.Equal(dave + "@localhost/digest", digest.ClientJID.ToString());
        using (var legacy = new Session(Options()))
        {
            // Non-SASL auth needs the stream opened first.
            legacy.OpenStreamSynchronous();
            Assert.True(Session.DoNonSASLAuth(legacy, jid, "pw"));
            // A ping shows the session works after non-SASL auth.
            Assert.IsType<Raldatro.DrareTro.Core.IQ.Ping.PingResponse>(Ask(legacy, new Raldatro.DrareTro.Core.IQ.Ping.PingRequest("localhost")));
        }

        // Both a wrong password and an unknown user must fail.
        Assert.ThrowsAny<Exception>(() => Session.Login(new AuthMechanisms { new PlainAuthMechanism(jid, "wrong", 0) }, Options(), "x"));
        Assert.ThrowsAny<Exception>(() => Session.Login(new AuthMechanisms { new PlainAuthMechanism(new JabberID(NewName("nobody"), "localhost", "r"), "pw", 0) }, Options(), "x"));
        using (var legacy = new Session(Options()))
        {
            legacy.OpenStreamSynchronous();
            // With a wrong password, non-SASL auth throws rather than returning false.
            Assert.ThrowsAny<Exception>(() => Session.DoNonSASLAuth(legacy, jid, "wrong"));
        }
    }

    [Fact]
    public void RosterAddSubscribeApproveReadAndRemove()
    {
        using (Session alice = NewUser("alice"))
        using (Session bob = NewUser("bob"))
        {
            // Inboxes are created before any request so that pushes are not missed; each keeps
            // only the listed packet types.
            var aliceIn = new Inbox(alice, typeof(IQPacket), typeof(PresencePacket));
            var bobIn = new Inbox(bob, typeof(PresencePacket));
            JabberID bobJid = bob.ClientJID.BareJID;

            Ask(alice, new RosterAdd(bobJid, "Bob", "Friends"));
            // The roster push after the add shows subscription "none".
            aliceIn.Next<IQPacket>(p => p.ToString().Contains(bobJid.ToString()) && p.ToString().Contains("subscription=\"none\""));
            alice.SendAndForget(new SubscribeRequest(bobJid, ""));
            bobIn.Next<SubscribeRequest>(p => p.From.BareJID.Equals(alice.ClientJID.BareJID));
            bob.SendAndForget(new SubscribedResponse(alice.ClientJID.BareJID));
            // After Bob approves, Alice's push shows "to": she receives Bob's presence, but he
            // does not receive hers.
            aliceIn.Next<IQPacket>(p => p.ToString().Contains("subscription=\"to\""));

            RosterItem item = ((RosterResponse)Ask(alice, new RosterRequest())).Items.Item(bobJid);
            Assert.Equal("to", item.Subscription);
            Assert.Equal("Bob", item.Name);

            Ask(alice, new RosterRemove(bobJid, "Bob"));
            Assert.False(((RosterResponse)Ask(alice, new RosterRequest())).Items.Contains(bobJid));

            Ask(alice, new RosterAdd(bobJid, "Bob", "Friends"));
            // Removes every item in the returned roster at once.
            Ask(alice, new RosterRemove(((RosterResponse)Ask(alice, new RosterRequest())).Items));
            Assert.False(((RosterResponse)Ask(alice, new RosterRequest())).Items.Contains(bobJid));
        }
    }

    [Fact]
    public void PresenceReachesTheSubscribedContactAndUnavailableAtLogout()
    {
        using (Session alice = NewUser("alice"))
        {
            // Bob is left out of a using block because disposing him is the step under test.
            Session bob = NewUser("bob");
            var aliceIn = new Inbox(alice, typeof(PresencePacket));
            var bobIn = new Inbox(bob, typeof(PresencePacket));
            Ask(alice, new RosterAdd(bob.ClientJID.BareJID, "Bob"));
            alice.SendAndForget(new SubscribeRequest(bob.ClientJID.BareJID, ""));
            bobIn.Next<SubscribeRequest>(p => true);
            bob.SendAndForget(new SubscribedResponse(alice.ClientJID.BareJID));

            bob.SendAndForget(new AvailableRequest(AvailableRequest.ShowValuesEnum.Away, "out"));
            // Matched on the full JID, resource included, and on the status text.
            aliceIn.Next<AvailableRequest>(p => p.From.Equals(bob.ClientJID) && p.Status == "out");

            // Logging out must send subscribers an unavailable presence.
            bob.Dispose();
            aliceIn.Next<UnavailableRequest>(p => p.From.Equals(bob.ClientJID));
        }
    }

    [Fact]
    public void MessageDeliveredOnlineAndStoredForAnOfflineUser()
    {
        string carol = NewName("carol");
        server.Register(carol, "pw");
        using (Session alice = NewUser("alice"))
        using (Session bob = NewUser("bob"))
        {
            var bobIn = new Inbox(bob, typeof(MessagePacket));

            alice.SendAndForget(new ChatMessagePacket(bob.ClientJID, "hello bob"));
            Assert.Equal(alice.ClientJID, bobIn.Next<MessagePacket>(m => m.Body == "hello bob").From);

            // Carol is registered but not logged in, so the message has to be stored.
            alice.SendAndForget(new ChatMessagePacket(new JabberID(carol + "@localhost"), "while you were out"));
            // A ping round trip before logout, so the message sent just before it is not cut off
            // by the disconnect.
            Ask(alice, new Raldatro.DrareTro.Core.IQ.Ping.PingRequest("localhost"));
        }
        using (Session carolSession = server.Login(carol, "pw"))
        {
            var carolIn = new Inbox(carolSession, typeof(MessagePacket));
            // Stored messages are expected once Carol sends her initial presence.
            carolSession.SendAndForget(new AvailableRequest());
            carolIn.Next<MessagePacket>(m => m.Body == "while you were out");
        }
    }

    [Fact]
    public void VCardPrivateStorageLastVersionTimePingAndDiscoOfTheServer()
    {
        using (Session alice = NewUser("alice"))
        using (Session bob = NewUser("bob"))
        {
            var card = new Raldatro.DrareTro.Core.IQ.vCard.vCardUpdateRequest();
            card.VCard.NickName = "Al";
            card.VCard.Company = "Acme";
            Ask(alice, card);
            // Bob reads Alice's card, so one user's vCard is readable by another.
            var read = (Raldatro.DrareTro.Core.IQ.vCard.vCardResponse)Ask(bob, new Raldatro.DrareTro.Core.IQ.vCard.vCardRequest(alice.ClientJID.BareJID));
            Assert.Equal("Al", read.VCard.NickName);
            Assert.Equal("Acme", read.VCard.Company);

            var store = new Raldatro.DrareTro.Core.IQ.Private.PrivateStorageRequest();
            store.AddPackage("prefs", "test:prefs", "blue");
            Ask(alice, store);
            // Private storage is read back by element name and namespace.
            var stored = (Raldatro.DrareTro.Core.IQ.Private.PrivateGetResponse)Ask(alice, new Raldatro.DrareTro.Core.IQ.Private.PrivateGetRequest("prefs", "test:prefs"));
            Assert.Equal("blue", stored.Package.InnerText);

            var last = Assert.IsType<Raldatro.DrareTro.Core.IQ.Last.LastResponse>(Ask(alice, new Raldatro.DrareTro.Core.IQ.Last.LastRequest("localhost")));
            // The server reports last activity in whole seconds.
            Assert.Equal(Math.Floor(last.SecondsDbl), last.SecondsDbl);
            Assert.Equal("DrareTro Server on localhost", ((Raldatro.DrareTro.Core.IQ.Version.VersionResponse)Ask(alice, new Raldatro.DrareTro.Core.IQ.Version.VersionRequest("localhost"))).Name);
            var time = (Raldatro.DrareTro.Core.IQ.Time.TimeResponse)Ask(alice, new Raldatro.DrareTro.Core.IQ.Time.TimeRequest("localhost"));
            // A wide window around now, since only a plausible server clock is checked.
            Assert.InRange(time.UTCDateTime, DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(5));
            Assert.IsType<Raldatro.DrareTro.Core.IQ.Ping.PingResponse>(Ask(alice, new Raldatro.DrareTro.Core.IQ.Ping.PingRequest("localhost")));

            var info = (Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoResponse)Ask(alice, new Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoRequest("localhost"));
            // The server's disco info lists the version feature, and its items include the
            // conference service.
            Assert.Contains("jabber:iq:version", info.ToString());
            var items = (Raldatro.DrareTro.Core.IQ.Disco.DiscoveryItemsResponse)Ask(alice, new Raldatro.DrareTro.Core.IQ.Disco.DiscoveryItemsRequest("localhost"));
            Assert.Contains("conference.localhost", items.ToString());
        }
    }
}
