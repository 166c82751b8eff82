using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Compression;
using Raldatro.DrareTro.Core.IQ.Translation;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Xunit;

/// <summary>A translator as the server's translator setting names one: English "Hello" into German.</summary>
public class WordTranslator : ITranslator
{
    public bool TranslationEnabled { get { return true; } }
    public LanguageQueryItemCollection TranslationPairs() { return new LanguageQueryItemCollection(); }
    public string Translate(string sourceLanguage, string targetLanguage, string text)
    {
        return sourceLanguage == "en" && targetLanguage == "de" && text == "Hello" ? "Hallo" : "";
    }
}

/// <summary>A server of the given edition whose domain allows compression and whose translator is <see cref="WordTranslator"/>.</summary>
public abstract class EditionServer : IDisposable
{
    public readonly TestServer Server;

    protected EditionServer(int port, string edition)
    {
        Server = new TestServer(port, "draretro_net", edition, xml => xml
            .Replace("<domain name=\"localhost\"", "<domain allowcompression=\"True\" name=\"localhost\"")
            .Replace("enabletrace=", "translator=\"" + typeof(WordTranslator).FullName + "," + typeof(WordTranslator).Assembly.Location + "\" enabletrace=")
            .Replace("<packetvalidation ", "<compression><compressor path=\"" + typeof(Raldatro.Compression.CompressionFactory).Assembly.Location
                + "\" type=\"Raldatro.Compression.Zlib.ZlibBinaryCompressor\" /></compression>\n<packetvalidation "));
    }

    public void Dispose() { Server.Dispose(); }
}

public sealed class EnterpriseServer : EditionServer { public EnterpriseServer() : base(26010, "Enterprise") { } }
public sealed class CoreServer : EditionServer { public CoreServer() : base(26011, "Core") { } }

public class CompressionTests : IClassFixture<EnterpriseServer>
{
    readonly TestServer _server;
    public CompressionTests(EnterpriseServer fixture) { _server = fixture.Server; }

    Session NewUser(string name, ConnectionOptions options, CultureInfo culture)
    {
        _server.Register(name, "pw");
        Session session = Session.Login(name, "pw", "net", false, options, culture);
        session.SendAndForget(new AvailableRequest());
        return session;
    }

    [Fact]
    public void CompressedStreamCarriesAMessage()
    {
        var options = TestServer.Options(_server.Port);
        options.EnableStartTLS = false;
        options.EnableCompression = true;
        options.RequireCompression = true;
        string suffix = Guid.NewGuid().ToString("N").Substring(0, 6);
        using (Session alice = NewUser("zalice" + suffix, options, CultureInfo.GetCultureInfo("en-US")))
        using (Session bob = NewUser("zbob" + suffix, options, CultureInfo.GetCultureInfo("en-US")))
        {
            var bobsInbox = new Inbox(bob, typeof(MessagePacket));
            Assert.True(alice.ClientConnection.Compressed);
            Assert.True(bob.ClientConnection.Compressed);

            alice.SendAndForget(new MessagePacket(bob.ClientJID) { Body = "compressed hello" });

            Assert.Equal("compressed hello", bobsInbox.Next<MessagePacket>(m => m.From.Equals(alice.ClientJID)).Body);
        }
    }

    [Fact]
    public void MessageBodyIsTranslatedIntoTheRecipientsStreamLanguage()
    {
        var options = TestServer.Options(_server.Port);
        options.EnableStartTLS = false;
        string suffix = Guid.NewGuid().ToString("N").Substring(0, 6);
        using (Session alice = NewUser("talice" + suffix, options, CultureInfo.GetCultureInfo("en-US")))
        using (Session bob = NewUser("tbob" + suffix, options, CultureInfo.GetCultureInfo("de-DE")))
        {
            var bobsInbox = new Inbox(bob, typeof(MessagePacket));

            alice.SendAndForget(new MessagePacket(bob.ClientJID) { Body = "Hello", Culture = CultureInfo.GetCultureInfo("en-US") });

            MessagePacket got = bobsInbox.Next<MessagePacket>(m => m.From.Equals(alice.ClientJID));
            Assert.Equal("Hallo", got.BodiesByCulture["de-de"]);
        }
    }
}

public class CoreEditionCompressionTests : IClassFixture<CoreServer>
{
    readonly TestServer _server;
    public CoreEditionCompressionTests(CoreServer fixture) { _server = fixture.Server; }

    [Fact]
    public void CoreEditionOffersNoCompressionAndRefusesACompressRequest()
    {
        using (var client = new TcpClient("127.0.0.1", _server.Port))
        {
            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = 10000;
            string features = Exchange(stream, "<?xml version='1.0'?><stream:stream to='localhost' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>", "</stream:features>");
            Assert.DoesNotContain("http://jabber.org/features/compress", features);

            string answer = Exchange(stream, "<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>", "</stream:error>");
            Assert.Contains("<stream:error", answer);
            Assert.DoesNotContain("<compressed", answer);
        }
    }

    static string Exchange(NetworkStream stream, string send, string until)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(send);
        stream.Write(bytes, 0, bytes.Length);
        string read = "";
        var buffer = new byte[4096];
        while (!read.Contains(until))
        {
            int n = stream.Read(buffer, 0, buffer.Length);
            if (n == 0) break;
            read += Encoding.UTF8.GetString(buffer, 0, n);
        }
        return read;
    }
}
