using System;
using System.Diagnostics;
using System.IO;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Register;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Xunit;

/// <summary>
/// Two servers on loopback: this one (domain localhost) and a second one (domain peer.test) in a process of its own
/// (tests/S2SPeer), each with its own database and ports; each finds the other through its DNS file.
/// </summary>
public sealed class S2SServers : IDisposable
{
    public const int Port = 26050, S2SPort = 26051, PeerPort = 26052, PeerS2SPort = 26053, BlockedS2SPort = 26054;
    public const string PeerDomain = "peer.test", BlockedDomain = "blocked.test";
    public readonly TestServer Server;
    readonly Process _peer;

    public S2SServers()
    {
        S2SConfig.PointAt(new[] { PeerDomain, BlockedDomain }, new[] { PeerS2SPort, BlockedS2SPort });
        Server = new TestServer(Port, "draretro_net", "Core", xml => S2SConfig.Edit(xml, "localhost", S2SPort,
            "<s2sfilters action=\"Deny\"><add>" + BlockedDomain + "</add></s2sfilters>"));
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "DrareTro.sln"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        string bin = Path.Combine(root, "tests", "S2SPeer", "bin", "Debug");
        _peer = Process.Start(new ProcessStartInfo("mono", "S2SPeer.exe " + PeerPort + " " + PeerS2SPort + " draretro_net2 " + PeerDomain + " localhost " + S2SPort)
        { WorkingDirectory = bin, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
        var started = _peer.StandardOutput.ReadLineAsync();
        if (!started.Wait(120000) || started.Result != "started")
        {
            Dispose();
            throw new InvalidOperationException("The second server did not start.");
        }
    }

    public ConnectionOptions PeerOptions() { return TestServer.Options(PeerPort, PeerDomain); }

    public void Dispose()
    {
        _peer.StandardInput.Close();
        if (!_peer.WaitForExit(30000)) _peer.Kill();
        Server.Dispose();
    }
}

public class S2STests : IClassFixture<S2SServers>
{
    readonly S2SServers _servers;
    public S2STests(S2SServers servers) { _servers = servers; }

    static string NewName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

    Session PeerUser(string name)
    {
        using (var session = new Session(_servers.PeerOptions()))
        {
            session.OpenStreamSynchronous();
            session.EndSend(session.BeginSend(new RegisterRequest(new JabberID(S2SServers.PeerDomain), name, "pw", null)));
        }
        return Session.Login(name, "pw", "test", false, _servers.PeerOptions());
    }

    [Fact]
    public void MessageReachesAUserOfTheOtherServerThroughDialback()
    {
        string alice = NewName("salice");
        _servers.Server.Register(alice, "pw");
        using (Session bob = PeerUser(NewName("sbob")))
        using (Session a = _servers.Server.Login(alice, "pw"))
        {
            var inbox = new Inbox(bob, typeof(MessagePacket));
            bob.SendAndForget(new AvailableRequest());

            a.SendAndForget(new MessagePacket(bob.ClientJID) { Body = "across servers" });

            MessagePacket got = inbox.Next<MessagePacket>(m => m.Body == "across servers");
            Assert.Equal(alice + "@localhost", got.From.ToBareString());
        }
    }

    // The filter refuses the blocked domain before any connection (the sender is told nothing; the refusal is traced),
    // while the same sender still reaches the other server.
    [Fact]
    public void FilteredDomainIsRefusedWithoutAConnection()
    {
        string alice = NewName("falice");
        _servers.Server.Register(alice, "pw");
        var blocked = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, S2SServers.BlockedS2SPort);
        blocked.Start();
        try
        {
            using (Session bob = PeerUser(NewName("fbob")))
            using (Session a = _servers.Server.Login(alice, "pw"))
            {
                var inbox = new Inbox(bob, typeof(MessagePacket));
                bob.SendAndForget(new AvailableRequest());

                a.SendAndForget(new MessagePacket(new JabberID("carol@" + S2SServers.BlockedDomain)) { Body = "filtered" });
                a.SendAndForget(new MessagePacket(bob.ClientJID) { Body = "not filtered" });

                inbox.Next<MessagePacket>(m => m.Body == "not filtered");
                Assert.False(blocked.Pending());
            }
        }
        finally
        {
            blocked.Stop();
        }
    }
}

/// <summary>The second server (tests/S2SPeer) alone, with SASL instead of dialback.</summary>
public class S2SWithoutDialbackTests
{
    // A remote server opens its stream with the dialback namespace, as every outgoing stream of this server does; a
    // server with dialback off (SASL on) ignores the namespace and keeps running.
    [Fact]
    public void DialbackStreamToAServerWithoutDialbackLeavesItRunning()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "DrareTro.sln"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        using (Process peer = Process.Start(new ProcessStartInfo("mono", "S2SPeer.exe " + S2SServers.PeerPort + " " + S2SServers.PeerS2SPort
            + " draretro " + S2SServers.PeerDomain + " localhost " + S2SServers.S2SPort + " nodialback")
            { WorkingDirectory = Path.Combine(root, "tests", "S2SPeer", "bin", "Debug"), UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true }))
        {
            try
            {
                var started = peer.StandardOutput.ReadLineAsync();
                Assert.True(started.Wait(120000) && started.Result == "started");
                using (var server = new System.Net.Sockets.TcpClient("127.0.0.1", S2SServers.PeerS2SPort))
                {
                    byte[] open = System.Text.Encoding.UTF8.GetBytes("<?xml version='1.0'?><stream:stream xmlns='jabber:server'"
                        + " xmlns:stream='http://etherx.jabber.org/streams' xmlns:db='jabber:server:dialback' to='peer.test' from='localhost'>");
                    server.GetStream().Write(open, 0, open.Length);
                    Assert.False(peer.WaitForExit(5000));
                }
                Assert.True(TestServer.Accepts(S2SServers.PeerPort));
            }
            finally
            {
                peer.StandardInput.Close();
                if (!peer.WaitForExit(30000)) peer.Kill();
            }
        }
    }
}
