using System;
using System.IO;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.Net.Security;
using Raldatro.DrareTro.Server.Utilities.Install;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The server with STARTTLS for its domain and a legacy SSL listener, from a certificate made as gencert makes one.</summary>
public sealed class TlsServer : IDisposable
{
    public const int Port = 26000, SslPort = 26001;
    public readonly TestServer Server;

    public TlsServer()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory, password = Guid.NewGuid().ToString();
        string pfx = PostDatabaseInstallPipeline.CreateCertificate("localhost", password, dir, true);
        Server = new TestServer(Port, "draretro_net", "Core", xml => xml
            .Replace("<domain name=", "<StartTLS domain=\"localhost\" enabledforc2s=\"True\" requiredforc2s=\"False\" enabledfors2s=\"False\" requiredfors2s=\"False\""
                + " certificatefile=\"" + pfx + "\" certificatepassword=\"" + password + "\" />\n<domain name=")
            .Replace("<listener ", "<listener ip=\"127.0.0.1\" port=\"" + SslPort + "\" minbuffer=\"1024\" maxbuffer=\"65536\" securitytype=\"tls1\""
                + " certificatefile=\"" + pfx + "\" certificatepassword=\"" + password + "\""
                + " newsocketcategory=\"client\" newsocketdirection=\"inbound\" newsocketstreamtype=\"xmpp\" streamtypes=\"xmpp;\" />\n<listener "));
        Server.Register("tls", "secret");
    }

    public void Dispose() { Server.Dispose(); }
}

public class TlsTests : IClassFixture<TlsServer>
{
    public TlsTests(TlsServer fixture) { }

    [Fact]
    public void StartTlsOnTheClientPortThenLogin()
    {
        var options = TestServer.Options(TlsServer.Port);
        options.EnableStartTLS = true;
        options.RequireStartTLS = true;
        using (Session session = Session.Login("tls", "secret", "starttls", false, options))
        {
            Assert.True(session.IsAuthenticated);
            Assert.True(session.IsSecureConnection);
        }
    }

    [Fact]
    public void SslOnTheLegacyPortThenLogin()
    {
        var options = new ConnectionOptions(System.Net.IPAddress.Loopback, TlsServer.SslPort, SupportedSecureProtocol.Tls1) { XMPPDomain = "localhost" };
        using (Session session = Session.Login("tls", "secret", "ssl", false, options))
        {
            Assert.True(session.IsAuthenticated);
            Assert.True(session.IsSecureConnection);
        }
    }
}
