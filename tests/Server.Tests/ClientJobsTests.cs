using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Register;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.SASL.DigestMD5;
using Raldatro.DrareTro.Core.SASL.Plain;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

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

    static string NewName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

    // Sends a request and waits for its answer; an error answer throws its exception.
    static Packet Ask(Session session, Packet request) { return session.EndSend(session.BeginSend(request)); }

    ConnectionOptions Options() { return new ConnectionOptions("localhost", server.Port); }

    [Fact]
    public void InBandRegistrationCreatesAccountsAndRefusesATakenOrEmptyName()
    {
        string alice = NewName("alice"), bob = NewName("bob");

        Assert.IsType<IQResultResponse>(server.Register(alice, "pw1"));
        Assert.IsType<IQResultResponse>(server.Register(bob, "pw2"));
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
        Assert.ThrowsAny<Exception>(() => server.Login(carol, "old"));
        using (Session session = server.Login(carol, "new"))
            Assert.IsType<IQResultResponse>(Ask(session, new RegisterRemoveRequest(new JabberID("localhost"), session.ClientJID)));
        Assert.ThrowsAny<Exception>(() => server.Login(carol, "new"));
    }

    [Fact]
    public void LoginWithSaslPlainDigestMd5AndNonSaslAuthRefusingAWrongPasswordAndAnUnknownUser()
    {
        string dave = NewName("dave");
        server.Register(dave, "pw");
        var jid = new JabberID(dave, "localhost", "r");

        using (Session plain = Session.Login(new AuthMechanisms { new PlainAuthMechanism(jid, "pw", 0) }, Options(), "plain"))
            Assert.Equal(dave + "@localhost/plain", plain.ClientJID.ToString());
        using (Session digest = Session.Login(new AuthMechanisms { new DigestMD5AuthMechanism(jid, "localhost", "pw", 0) }, Options(), "digest"))
            Assert.Equal(dave + "@localhost/digest", digest.ClientJID.ToString());
        using (var legacy = new Session(Options()))
        {
            legacy.OpenStreamSynchronous();
            Assert.True(Session.DoNonSASLAuth(legacy, jid, "pw"));
            Assert.IsType<Raldatro.DrareTro.Core.IQ.Ping.PingResponse>(Ask(legacy, new Raldatro.DrareTro.Core.IQ.Ping.PingRequest("localhost")));
        }

        Assert.ThrowsAny<Exception>(() => Session.Login(new AuthMechanisms { new PlainAuthMechanism(jid, "wrong", 0) }, Options(), "x"));
        Assert.ThrowsAny<Exception>(() => Session.Login(new AuthMechanisms { new PlainAuthMechanism(new JabberID(NewName("nobody"), "localhost", "r"), "pw", 0) }, Options(), "x"));
        using (var legacy = new Session(Options()))
        {
            legacy.OpenStreamSynchronous();
            Assert.ThrowsAny<Exception>(() => Session.DoNonSASLAuth(legacy, jid, "wrong"));
        }
    }
}
