using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Translation;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Users = Raldatro.DrareTro.Server.ServerCore.Data.Users;
using Xunit;

public class ServerTests
{
    const int Port = 25222;
    const string Database = "draretro_server";

    static ServerCoreConfig ShippedConfig()
    {
        TestServer.CreateDatabase(Database);
        TestServer.WriteConfiguration(Port, Database);
        return (ServerCoreConfig)ConfigurationManager.Read("DrareTro_Server");
    }

    static UserManager DatabaseUserManager()
    {
        ServerCoreConfig conf = ShippedConfig();
        DataAccessLibraryBase.InvalidateCache();
        DataAccessLibraryBase.ConnectionString = conf.ConnectionString;
        DataAccessLibraryBase.DataHelperAssembly = conf.DataHelperAssembly;
        DataAccessLibraryBase.DataHelperTypeName = conf.DataHelperTypeName;
        DataAccessLibraryBase.DataHelperTypeVersion = DataAccessLibraryBase.ConvertToDataSourceVersionEnum(conf.DataHelperTypeVersion);
        return conf.Domains[0].UserManagerConfig.UserManagerInstance;
    }

    [Fact]
    public void ServiceStartIsRefusedByTheExpiryCheck()
    {
        string eventLog = Path.Combine(Path.GetTempPath(), "draretro-eventlog-" + Guid.NewGuid());
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(bin, "DrareTro.sln"))) bin = Path.GetDirectoryName(bin.TrimEnd('/'));
        var start = new ProcessStartInfo("mono-service", "--debug -l:" + eventLog + ".lock DrareTroServer.exe")
        { WorkingDirectory = Path.Combine(bin, "bin"), UseShellExecute = false };
        start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + eventLog;

        Process service = Process.Start(start);

        Assert.True(service.WaitForExit(60000));
        Assert.Equal(1, service.ExitCode);
        string logged = File.ReadAllText(Directory.GetFiles(eventLog, "*.log", SearchOption.AllDirectories).Single());
        Assert.Contains("failed to start due to the following error: System.ComponentModel.LicenseException", logged);
        Directory.Delete(eventLog, true);
    }

    [Fact]
    public void ServerStartedBehindTheChecksAnswersAStreamAndStops()
    {
        using (new TestServer(Port, Database))
        using (var client = new TcpClient("127.0.0.1", Port))
        {
            NetworkStream stream = client.GetStream();
            byte[] open = Encoding.UTF8.GetBytes("<?xml version='1.0'?><stream:stream to='localhost' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>");
            stream.Write(open, 0, open.Length);
            string read = "";
            var buffer = new byte[4096];
            stream.ReadTimeout = 10000;
            while (!read.Contains("</stream:features>"))
                read += Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
            Assert.Contains("<mechanism>PLAIN</mechanism>", read);
            Assert.NotEqual(0, TestServer.PoolThreads());
        }
        Assert.False(TestServer.Accepts(Port));
        for (int i = 0; i < 50 && TestServer.PoolThreads() > 0; i++) System.Threading.Thread.Sleep(100);
        Assert.Equal(0, TestServer.PoolThreads());
    }

    [Fact]
    public void TranslationRequestWithoutATranslatorIsRefusedAsUnexpected()
    {
        using (var server = new TestServer(Port, Database, edit: xml => xml
            .Replace("<jep199 ", "<jep171 enabled=\"True\" description=\"translation\" /><jep199 ")
            .Replace("<packetvalidation ", "<gateway prefix=\"translation\" path=\"Raldatro.DrareTro.Server.ServerCore.dll\" type=\"Raldatro.DrareTro.Server.ServerCore.Gateways.Translation.TranslationGateway\""
                + " configurationtype=\"Raldatro.DrareTro.Server.ServerCore.Gateways.Configuration.TranslationGatewayConfig\" />\n<packetvalidation ")))
        {
            string name = "tr" + DateTime.Now.Ticks;
            server.Register(name, "pw");
            using (Session session = server.Login(name, "pw"))
            {
                var request = new TranslationRequest(new JabberID("translation.localhost"));
                request.Items.Add(new TranslationItem("de", "en", "Hello"));

                Assert.Throws<UnexpectedRequestPacketException>(() => session.EndSend(session.BeginSend(request)));
            }
        }
    }

    // A configuration read while the server runs loads only the gateways it lacks: the default handlers (the
    // prefix-less XMPP gateway, the Jabber gateway) stay one of each, so the server lists its Jabber gateway once.
    [Fact]
    public void ConfigurationReadAgainLoadsNoDefaultGatewayTwice()
    {
        using (var server = new TestServer(Port, Database))
        {
            var running = Raldatro.DrareTro.Server.ServerCore.SessionManager.Instance.Server;
            var xmpp = running.Gateways.XMPPGateway;

            running.ReadConfiguration(running.Configuration);

            Assert.Same(xmpp, running.Gateways.XMPPGateway);
            string name = "rr" + DateTime.Now.Ticks;
            server.Register(name, "pw");
            using (Session session = server.Login(name, "pw"))
            {
                var items = (DiscoveryItemsResponse)session.EndSend(session.BeginSend(new DiscoveryItemsRequest("localhost")));
                Assert.Single(items.Items.Cast<DiscoveryItem>(), i => i.Name == "jabber - Default Jabber Gateway");
            }
        }
    }

    // Opens a client stream to localhost and reads until the text given is read or the server closes the connection.
    static string OpenStream(TcpClient client, string until)
    {
        NetworkStream stream = client.GetStream();
        byte[] open = Encoding.UTF8.GetBytes("<?xml version='1.0'?><stream:stream to='localhost' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>");
        stream.Write(open, 0, open.Length);
        stream.ReadTimeout = 10000;
        string read = "";
        var buffer = new byte[4096];
        int n;
        while (!read.Contains(until) && (n = stream.Read(buffer, 0, buffer.Length)) > 0) read += Encoding.UTF8.GetString(buffer, 0, n);
        return read;
    }

    // As shipped, a server at its client limit rejects (rather than redirects) a new stream.
    [Fact]
    public void StreamPastTheClientLimitIsRejectedForLackOfResources()
    {
        using (new TestServer(Port, Database, edit: xml => xml.Replace("maxconnectedclients=\"1000\"", "maxconnectedclients=\"1\"")))
        using (TcpClient first = new TcpClient("127.0.0.1", Port), second = new TcpClient("127.0.0.1", Port))
        {
            Assert.Contains("</stream:features>", OpenStream(first, "</stream:features>"));
            Assert.Contains("<resource-constraint", OpenStream(second, "</stream:stream>"));
        }
    }

    [Fact]
    public void ExpressEditionStartsWithOneDomainAndRefusesTwo()
    {
        Func<string, string> twoDomains = xml => System.Text.RegularExpressions.Regex.Replace(xml, "<domain name=\"localhost\".*?</domain>",
            m => m.Value + m.Value.Replace("name=\"localhost\"", "name=\"second.localhost\""), System.Text.RegularExpressions.RegexOptions.Singleline);

        var refused = Assert.Throws<InvalidOperationException>(() => new TestServer(Port, Database, edition: "Express", edit: twoDomains));
        Assert.Contains("Your edition of DrareTro server only supports a single domain", refused.Message);
        using (new TestServer(Port, Database, edition: "Enterprise", edit: twoDomains)) { }
        using (new TestServer(Port, Database, edition: "Express")) { }
    }

    [Fact]
    public void ServerStopsCleanlyWithClientsConnected()
    {
        var server = new TestServer(Port, Database);
        string name = "stop" + DateTime.Now.Ticks;
        server.Register(name, "pw");
        Raldatro.DrareTro.Core.Session first = server.Login(name, "pw", "one"), second = server.Login(name, "pw", "two");

        server.Dispose();

        for (int i = 0; i < 50 && (first.IsConnected || second.IsConnected); i++) System.Threading.Thread.Sleep(100);
        Assert.False(first.IsConnected);
        Assert.False(second.IsConnected);
        Assert.False(TestServer.Accepts(Port));
        first.Dispose();
        second.Dispose();
        for (int i = 0; i < 50 && TestServer.PoolThreads() > 0; i++) System.Threading.Thread.Sleep(100);
        Assert.Equal(0, TestServer.PoolThreads());
    }

    [Fact]
    public void ShippedConfigurationIsReadAndWrittenBack()
    {
        var handler = new ServerCoreConfigHandler();
        ServerCoreConfig read = ShippedConfig();

        ((JabberGatewayConfig)read.GatewaysConfig["jabber"]).JEP171Enabled = true;
        var again = (ServerCoreConfig)handler.Create(null, null, handler.Serialize(read));

        foreach (ServerCoreConfig c in new[] { read, again })
        {
            Assert.Equal("localhost", Assert.Single(c.Domains).ServerDomainName);
            Assert.IsType<DrareTroUserManagerConfig>(c.Domains[0].UserManagerConfig);
            Assert.True(c.BaseConfig.SocketListenerConfigs.ContainsKey("127.0.0.1:" + Port));
            Assert.Equal("24.0.0.0", c.RequiredDatabaseVersion);
            Assert.Equal(read.ConnectionString, c.ConnectionString);
            Assert.EndsWith("MySQLDataAccessHelper", c.DataHelperTypeName);
            Assert.True(((JabberGatewayConfig)c.GatewaysConfig["jabber"]).JEP77Enabled);
            Assert.True(((JabberGatewayConfig)c.GatewaysConfig["jabber"]).JEP171Enabled);
            Assert.Equal("localhost", c.ServerJabberID.ToString());
            Assert.Equal(2, ((XMPPGatewayConfig)c.GatewaysConfig[""]).SASLConfig.Negotiators.Count);
        }
    }

    [Fact]
    public void CertificateEntriesAreWrittenBack()
    {
        var handler = new ServerCoreConfigHandler();
        ServerCoreConfig read = ShippedConfig();
        read.Certificates.Add(new CertificateConfig());
        var again = (ServerCoreConfig)handler.Create(null, null, handler.Serialize(read));
        Assert.IsType<CertificateConfig>(Assert.Single(again.Certificates));
    }

    [Fact]
    public void LdapConnectionPoolingSwitchedOffReadsBack()
    {
        var saved = new LDAPUserManagerConfig { ConnectionPooling = false };
        var xml = new System.Xml.XmlDocument().CreateElement("usermanager");
        saved.GetProperties(xml);
        var read = new LDAPUserManagerConfig();
        read.SetProperties(xml);
        Assert.False(read.ConnectionPooling);
    }

    [Fact]
    public void RegisteredUserIsStoredAndATakenNameRefused()
    {
        UserManager users = DatabaseUserManager();
        var jid = new JabberID("reg" + DateTime.Now.Ticks + "@localhost");

        users.AddUser(jid, "secret");

        Assert.True(Users.UserExists(jid.ToString()));
        Assert.Equal(jid.ToString(), Users.ReadUserByID(jid.ToString()).Tables[0].Rows[0]["UserJID"]);
        Assert.Throws<MaintainUserException>(() => users.AddUser(jid, "other"));
    }

    [Fact]
    public void UpdatedUserReplacesTheCachedOne()
    {
        UserManager users = DatabaseUserManager();
        var jid = new JabberID("upd" + DateTime.Now.Ticks + "@localhost");
        users.AddUser(jid, "secret");
        // A fresh CreateTime, as a user read from the manager has, keeps a maintenance pass from expiring it at once.
        var changed = new User(jid) { Password = "changed", CreateTime = DateTime.Now };

        users.UpdateUser(changed);

        Assert.Same(changed, users.GetUser(User.MakeKey(jid)));
    }

    [Fact]
    public void CreatedUsersIdComesBackFromItsProcedure()
    {
        DatabaseUserManager();
        string node = "id" + DateTime.Now.Ticks;
        Users.CreateUser(node + "a@localhost", "localhost", node + "a");

        int id = Users.CreateUser(node + "b@localhost", "localhost", node + "b");

        Assert.Equal(node + "b@localhost", Users.ReadUserByID(id).Tables[0].Rows[0]["UserJID"]);
    }

    [Fact]
    public void UnlicensedEditionRefusesUsersPastItsCap()
    {
        UserManager users = DatabaseUserManager();
        string prefix = "cap" + DateTime.Now.Ticks;
        int added = 0;
        try
        {
            while (Users.ReadUsersCount() < 101)
                Users.CreateUser(prefix + added + "@localhost", "localhost", prefix + added++);

            Assert.Throws<Raldatro.Licensing.LicenseException>(() => users.CreateUserIfRequired(prefix + "x", "localhost", null));
            Assert.False(Users.UserExists(prefix + "x@localhost"));
        }
        finally
        {
            for (int i = 0; i < added; i++)
                Users.DeleteUser(prefix + i + "@localhost");
        }
    }
}
