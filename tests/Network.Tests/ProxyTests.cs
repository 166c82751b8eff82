using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Bytestreams;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Auth;
using Raldatro.DrareTro.Core.IQ.Bytestreams;
using Raldatro.DrareTro.Core.IQ.FileTransfer;
using Raldatro.DrareTro.Core.IQ.Ping;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Xunit;

/// <summary>The server with the file-transfer proxy gateway (XEP-0065) and its SOCKS5 listener, as its stream host.</summary>
public sealed class ProxyServer : IDisposable
{
    public const int Port = 26030, SocksPort = 26031;
    public readonly TestServer Server;

    public ProxyServer()
    {
        Server = new TestServer(Port, "draretro_net", "Core", xml => xml
            .Replace("</domain>", "<FileTransfer assemblypath=\"Raldatro.DrareTro.Server.ServerCore.dll\" configurationtype=\"Raldatro.DrareTro.Server.ServerCore.Configuration.FileTransferDomainConfig\""
                + " enabled=\"True\" proxyenabled=\"True\"><ProxyStreamHosts xmlns=\"http://jabber.org/protocol/bytestreams\">"
                + "<streamhost jid=\"proxy.localhost\" host=\"127.0.0.1\" port=\"" + SocksPort + "\" /></ProxyStreamHosts></FileTransfer>\n</domain>")
            .Replace("<packetvalidation ", "<gateway prefix=\"proxy\" path=\"Raldatro.DrareTro.Server.ServerCore.dll\""
                + " type=\"Raldatro.DrareTro.Server.ServerCore.Gateways.FileTransferProxy.FileTransferProxyComponent\""
                + " configurationtype=\"Raldatro.DrareTro.Server.ServerCore.Configuration.FileTransferProxyConfig\">"
                + "<title>Proxy</title><description>File transfer proxy</description><listeners><listener ip=\"127.0.0.1\" port=\"" + SocksPort + "\" /></listeners></gateway>\n<packetvalidation "));
    }

    public void Dispose() { Server.Dispose(); }
}

public class ProxyTests : IClassFixture<ProxyServer>
{
    readonly TestServer _server;
    public ProxyTests(ProxyServer fixture) { _server = fixture.Server; }

    Session NewUser(string prefix)
    {
        string name = prefix + Guid.NewGuid().ToString("N").Substring(0, 6);
        _server.Register(name, "pw");
        return _server.Login(name, "pw");
    }

    // A user whom others' requests reach: the server routes them only after the initial presence, handled before the ping's answer.
    Session NewPeer(string prefix)
    {
        Session session = NewUser(prefix);
        session.SendAndForget(new AvailableRequest());
        session.EndSend(session.BeginSend(new PingRequest("localhost")));
        return session;
    }

    static StreamHost AskStreamHost(Session session)
    {
        var response = (StreamHostResponse)session.EndSend(session.BeginSend(new StreamHostRequest { To = new JabberID("proxy.localhost") }));
        return Assert.Single(response.StreamHosts.Cast<StreamHost>());
    }

    // A SOCKS5 connect (no authentication) to the stream host, naming the stream's hash as the host, port 0 (XEP-0065).
    static TcpClient Connect(StreamHost host, string hash)
    {
        var client = new TcpClient(host.Host, host.Port);
        NetworkStream s = client.GetStream();
        s.ReadTimeout = 10000;
        s.Write(new byte[] { 5, 1, 0 }, 0, 3);
        Assert.Equal(new byte[] { 5, 0 }, Read(s, 2));
        byte[] name = Encoding.ASCII.GetBytes(hash);
        var request = new MemoryStream();
        request.Write(new byte[] { 5, 1, 0, 3, (byte)name.Length }, 0, 5);
        request.Write(name, 0, name.Length);
        request.Write(new byte[] { 0, 0 }, 0, 2);
        s.Write(request.ToArray(), 0, (int)request.Length);
        byte[] reply = Read(s, 7 + name.Length);
        Assert.Equal(0, reply[1]);
        return client;
    }

    static byte[] Read(Stream s, int count)
    {
        var buffer = new byte[count];
        for (int read = 0, n; read < count; read += n)
            if ((n = s.Read(buffer, read, count - read)) == 0) throw new EndOfStreamException();
        return buffer;
    }

    [Fact]
    public void TwoClientsExchangeBytesThroughTheActivatedProxy()
    {
        using (Session alice = NewUser("falice"))
        using (Session bob = NewUser("fbob"))
        {
            StreamHost host = AskStreamHost(alice);
            Assert.Equal(ProxyServer.SocksPort, host.Port);
            Assert.Equal(host.Port, AskStreamHost(bob).Port);
            string sid = "s" + Guid.NewGuid().ToString("N");
            string hash = Digest.CreateDigest(sid + alice.ClientJID + bob.ClientJID);

            using (TcpClient target = Connect(host, hash))
            using (TcpClient initiator = Connect(host, hash))
            {
                alice.EndSend(alice.BeginSend(new ActivateBytestreamRequest(sid, bob.ClientJID) { To = host.JID }));

                byte[] data = Encoding.UTF8.GetBytes("file bytes through the proxy");
                initiator.GetStream().Write(data, 0, data.Length);
                Assert.Equal(data, Read(target.GetStream(), data.Length));
            }
        }
    }

    [Fact]
    public void LegacyFileOfferIsAnsweredWithTheListenersDynamicPort()
    {
        using (Session alice = NewUser("lalice"))
        using (Session bob = NewPeer("lbob"))
        using (var transfer = new LegacyFileTransfer(bob, Path.Combine(Path.GetTempPath(), "legacy" + Guid.NewGuid().ToString("N"))))
        {
            var offer = new LegacyFileTransferRequest(bob.ClientJID, alice.ClientJID) { FileName = "notes.txt", FileSize = 5 };
            IAsyncResult answered = alice.BeginSend(offer);
            // Bob takes the offer and publishes his listener, on a port of the dynamic range (49152-65535).
            InboundFileTransfer inbound = transfer.ReceiveFile(offer, new IPEndPoint(IPAddress.Loopback, 49152));
            inbound.FileStream.Close();
            var answer = (LegacyFileTransferResponse)alice.EndSend(answered);
            Assert.Equal("127.0.0.1", answer.IPAddress);
            Assert.Equal("49152", answer.IPPort);
        }
    }

    class DirectConnectOptions : StreamInitiationOptions
    {
        public DirectConnectOptions() : base("http://raldatro.net/protocol/directconnect") { AddMethod(1, "http://jabber.org/protocol/ibb"); }
    }

    [Fact]
    public void StreamInitiationAnsweredWithAnErrorCompletesWithIt()
    {
        using (Session alice = NewUser("salice"))
        {
            var manager = new StreamInitiationManager(alice);
            manager.AddProfile("http://raldatro.net/protocol/directconnect", new DirectConnectBytestreamProfile());
            var done = new System.Threading.ManualResetEvent(false);
            OpenBytestreamAsyncResult result = null;
            manager.BeginInitiateAndOpenStream(new DirectConnectOptions(), new JabberID("nobody" + Guid.NewGuid().ToString("N").Substring(0, 6) + "@localhost/pc"),
                r => { result = (OpenBytestreamAsyncResult)r; done.Set(); }, null);
            Assert.True(done.WaitOne(30000));
            Assert.NotNull(result.Error);
            Assert.Null(manager.EndInitiateAndOpenStream(result));
        }
    }

    // Bob takes a direct-connect stream offer as its receiving side does, over an in-band bytestream (XEP-0047).
    static Task<Bytestream> AcceptDirectConnect(Session bob)
    {
        var opened = new TaskCompletionSource<Bytestream>();
        bob.AddHandler(typeof(DirectConnectStreamInitiationRequest), p => BytestreamFactory.Instance.BeginOpenBytestream((DirectConnectStreamInitiationRequest)p, 60000, bob,
            r => opened.TrySetResult(BytestreamFactory.Instance.EndOpenBytestream(r)), null));
        return opened.Task;
    }

    [Fact]
    public void DirectConnectPacketThePeerRefusesIsReportedNotSentAndTheNextOneGoesOut()
    {
        using (Session alice = NewUser("ralice"))
        using (Session bob = NewPeer("rbob"))
        {
            Task<Bytestream> opened = AcceptDirectConnect(bob);
            bool refuse = true;
            // Bob is not ready for the first packet and answers its announcement with an error; he takes the next one.
            bob.AddHandler(typeof(DirectConnectIncomingRequest), p => bob.SendAndForget(refuse
                ? p.CreateErrorResponsePacket(new NotAcceptablePacketException()) : new IQResultResponse((IQSetPacket)p)));
            var sent = new BlockingCollection<BytestreamPacketEventArgs>();
            EventHandler<BytestreamPacketEventArgs> afterSend = (s, e) => { if (alice.ClientJID.Equals(e.Sender)) sent.Add(e); };
            DirectConnectBytestreamManager.Instance.AfterPacketSend += afterSend;
            try
            {
                var first = new ChatMessagePacket(bob.ClientJID, alice.ClientJID) { Body = "first" };
                DirectConnectBytestreamManager.Instance.StreamPacketAsync(first, alice);
                BytestreamPacketEventArgs outcome;
                Assert.True(sent.TryTake(out outcome, 30000));
                Assert.Same(first, outcome.Packet);
                Assert.Equal(BytestreamPacketStatus.Cancelled, outcome.PacketStatus);
                Assert.NotNull(outcome.Error);

                refuse = false;
                var second = new ChatMessagePacket(bob.ClientJID, alice.ClientJID) { Body = "second" };
                DirectConnectBytestreamManager.Instance.StreamPacketAsync(second, alice);
                Assert.True(sent.TryTake(out outcome, 30000));
                Assert.Same(second, outcome.Packet);
                Assert.Equal(BytestreamPacketStatus.Completed, outcome.PacketStatus);
                byte[] data = second.GetXmlAsUTF8();
                Task<byte[]> received = Task.Run(() => Read(opened.Result, data.Length));
                Assert.True(received.Wait(10000));
                Assert.Equal(data, received.Result);
            }
            finally
            {
                DirectConnectBytestreamManager.Instance.AfterPacketSend -= afterSend;
                DirectConnectBytestreamManager.Instance.CloseAllStreams(bob.ClientJID);
            }
        }
    }
}
