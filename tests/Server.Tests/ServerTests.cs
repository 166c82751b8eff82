using System;
using System.IO;
using System.Linq;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Users = Raldatro.DrareTro.Server.ServerCore.Data.Users;
using Xunit;

public class ServerTests
{
    class Service : DrareTroServer.DrareTro_Service
    {
        public void Start() { OnStart(new string[0]); }
    }

    static ServerCoreConfig ShippedConfig()
    {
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
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);

        Assert.Throws<ApplicationException>(() => new Service().Start());

        string logged = File.ReadAllText(Directory.GetFiles(eventLog, "*.log", SearchOption.AllDirectories).Single());
        Assert.Contains("failed to start due to the following error: System.ComponentModel.LicenseException", logged);
        Directory.Delete(eventLog, true);
    }

    [Fact]
    public void ShippedConfigurationIsReadAndWrittenBack()
    {
        var handler = new ServerCoreConfigHandler();
        ServerCoreConfig read = ShippedConfig();

        var again = (ServerCoreConfig)handler.Create(null, null, handler.Serialize(read));

        foreach (ServerCoreConfig c in new[] { read, again })
        {
            Assert.Equal("localhost", Assert.Single(c.Domains).ServerDomainName);
            Assert.IsType<DrareTroUserManagerConfig>(c.Domains[0].UserManagerConfig);
            Assert.True(c.BaseConfig.SocketListenerConfigs.ContainsKey("127.0.0.1:5222"));
            Assert.Equal("24.0.0.0", c.RequiredDatabaseVersion);
            Assert.Equal(read.ConnectionString, c.ConnectionString);
            Assert.EndsWith("MySQLDataAccessHelper", c.DataHelperTypeName);
            Assert.True(((JabberGatewayConfig)c.GatewaysConfig["jabber"]).JEP77Enabled);
            Assert.Equal(2, ((XMPPGatewayConfig)c.GatewaysConfig[""]).SASLConfig.Negotiators.Count);
        }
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
