using System;
using System.Collections.Concurrent;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Data.EntityModels;
using Xunit;

/// <summary>The server with message logging on for its domain.</summary>
public sealed class LoggingServer : IDisposable
{
    public readonly TestServer Server = new TestServer(26040, "draretro_net", "Core", xml => xml
        .Replace("<PacketLogging message=\"False\"", "<PacketLogging message=\"True\""));

    public void Dispose() { Server.Dispose(); }
}

public class ArchiveTests : IClassFixture<LoggingServer>
{
    readonly TestServer _server;
    public ArchiveTests(LoggingServer fixture) { _server = fixture.Server; }

    // Logging runs up to the archive's Entity Framework context: no Entity Framework provider for MySQL that runs on
    // .NET's System.Data.Entity is served here, so the context can't open its store (see the README).
    [Fact]
    public void LoggedMessageReachesTheArchiveWhoseStoreProviderIsMissing()
    {
        var logged = new BlockingCollection<string>();
        PacketLogger.OnAfterShouldLogPacketEventHandler seen = (pt, sm, shouldLog) => { if (shouldLog) logged.Add(pt.Packet.GetXML()); };
        PacketLogger.OnAfterShouldLogPacket += seen;
        try
        {
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 6);
            _server.Register("arca" + suffix, "pw");
            _server.Register("arcb" + suffix, "pw");
            using (Session alice = _server.Login("arca" + suffix, "pw"))
            using (Session bob = _server.Login("arcb" + suffix, "pw"))
            {
                var inbox = new Inbox(bob, typeof(MessagePacket));
                bob.SendAndForget(new AvailableRequest());
                alice.SendAndForget(new MessagePacket(bob.ClientJID) { Body = "archived " + suffix });
                inbox.Next<MessagePacket>(m => m.Body == "archived " + suffix);
            }
            string xml;
            while (logged.TryTake(out xml, 10000) && !xml.Contains("archived " + suffix)) { }
            Assert.Contains("archived " + suffix, xml);

            var refused = Assert.Throws<ArgumentException>(() => new ArchiveEntities(PacketArchiveManager.ConnectionString));
            Assert.Contains("store provider", refused.Message);
        }
        finally
        {
            PacketLogger.OnAfterShouldLogPacket -= seen;
        }
    }
}
