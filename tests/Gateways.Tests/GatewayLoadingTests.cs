using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using Raldatro.DrareTro.Server.AdministrationGateway;
using Raldatro.DrareTro.Server.AdministrationGateway.Configuration;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.DrareTro.Server.UserDirectory;
using Raldatro.DrareTro.Server.UserDirectory.Configuration;
using Raldatro.DrareTro.Server.Utilities.Commands;
using Raldatro.DrareTro.Server.Utilities.Install;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;
using Raldatro.Server.Multicast.Configuration;
using Xunit;

namespace Gateways.Tests
{
    public class GatewayLoadingTests
    {
        static ServerCoreConfig Shipped()
        {
            return (ServerCoreConfig)ConfigurationManager.Read("DrareTro_Server");
        }

        [Fact]
        public void ShippedConfigurationEntersEachGatewayWithItsDomainSettings()
        {
            ServerCoreConfig conf = Shipped();

            var muc = Assert.IsType<MultiUserChatGatewayConfig>(conf.GatewaysConfig["conference"]);
            Assert.Equal(conf.ConnectionString, muc.ConnectionString);
            Assert.Equal("MySQL50", Assert.IsType<PublishSubscribeGatewayConfig>(conf.GatewaysConfig["pubsub"]).DataHelperTypeVersion);
            Assert.True(Assert.IsType<MulticastExtensionConfig>(conf.GatewaysConfig["multicast"]).StoreOfflineMessages);
            Assert.IsType<AdminGatewayConfig>(conf.GatewaysConfig["administration"]);
            Assert.Equal("*", Assert.IsType<UserDirectoryConfig>(conf.GatewaysConfig["users"]).WildCard);

            DomainProperties d = conf.Domains[0];
            Assert.True(Assert.IsType<MultiUserChatDomainConfig>(d.ComponentDomainConfigurations["MultiUserChat"]).DefaultConfig.Fields.Contains("muc#roomconfig_persistentroom"));
            Assert.True(Assert.IsType<PublishSubscribeDomainConfig>(d.ComponentDomainConfigurations["PublishSubscribe"]).DefaultNodeConfig.Fields.Contains("pubsub#max_items"));
            Assert.IsType<MulticastExtensionDomainConfig>(d.ComponentDomainConfigurations["Multicast"]);
            Assert.Equal(new[] { "conference.localhost", "users.localhost", "pubsub.localhost" },
                d.GlobalAgents.Cast<Raldatro.DrareTro.Core.IQ.Agent.Agent>().Select(a => a.JabberID.ToString()));
            Assert.True(d.PacketLogging.ContainsDomainExclusion("administration.localhost"));
        }

        [Fact]
        public void EachGatewayTypeLoadsFromItsPathAsTheServerLoadsIt()
        {
            foreach (GatewayConfig g in Shipped().GatewaysConfig.Values)
            {
                Type t = Assembly.LoadFrom(g.GatewayPath).GetType(g.TypeName);
                Assert.True(typeof(InProcessGatewayBase).IsAssignableFrom(t), g.TypeName);
                Assert.NotNull(t.GetConstructor(new[] { typeof(Raldatro.DrareTro.Server.ServerCore.Gateways.Gateways), typeof(SessionManager) }));
            }
        }

        [Fact]
        public void EachGatewayAssemblyDeclaresThePoliciesItsCodeChecks()
        {
            ServerCoreConfig conf = Shipped();
            var table = new PoliciesByDomain();
            foreach (var (prefix, names) in new[] { ("administration", typeof(AdministrativePolicies)), ("conference", typeof(MUCPolicies)),
                                                    ("pubsub", typeof(PubSubPolicies)), ("users", typeof(UserDirectoryPolicies)) })
            {
                Policies found = Policies.ScanAssembly(Assembly.LoadFrom(((GatewayConfig)conf.GatewaysConfig[prefix]).GatewayPath));

                var expected = names.GetFields().Where(f => f.IsLiteral).Select(f => (string)f.GetRawConstantValue())
                    .Where(n => n != ServerCorePolicies.Policies_AdminBroadcastMembers).OrderBy(n => n);
                Assert.Equal(expected, found.ActualPolicies().Keys.Cast<string>().OrderBy(n => n));
                foreach (Policy p in found.ActualPolicies().Values)
                    table.AddPolicyToDomain("localhost", p);
            }
            Policies core = Policies.ScanAssembly(typeof(ServerCorePolicies).Assembly);
            Assert.Equal(typeof(ServerCorePolicies).GetFields().Select(f => (string)f.GetRawConstantValue()).OrderBy(n => n),
                core.ActualPolicies().Keys.Cast<string>().OrderBy(n => n));
            foreach (Policy p in core.ActualPolicies().Values)
                table.AddPolicyToDomain("localhost", p);
            Assert.False(table.GetPolicy("localhost", ServerCorePolicies.Policies_DenyLogin).CanEveryonePerformPolicy());
            Assert.False(table.GetPolicy("localhost", MUCPolicies.GlobalOutcast).CanEveryonePerformPolicy());
            Assert.True(table.GetPolicy("localhost", UserDirectoryPolicies.Directory_Searching).CanEveryonePerformPolicy());
        }

        [Fact]
        public void PostInstallGrantsTheAdminRoleTheGatewaysSystemPolicies()
        {
            string dir = Path.Combine(Path.GetTempPath(), "draretro-postinstall-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                var shipped = new XmlDocument();
                shipped.Load(Path.Combine(Path.GetDirectoryName(typeof(GatewayLoadingTests).Assembly.Location), "Configuration.xml"));
                shipped.Save(Path.Combine(dir, "Configuration.xml"));
                var options = new InstallOptions(UpdateTypeEnum.ReInstall, shipped, dir, false, new Version(24, 0, 0, 0), new Version(24, 0, 0, 0));
                options.Configuration.AdminRole = "Administrators";
                var command = new PostInstallCommand();
                BindingFlags bf = BindingFlags.NonPublic | BindingFlags.Instance;
                typeof(PostInstallCommand).GetField("_options", bf).SetValue(command, options);

                typeof(PostInstallCommand).GetMethod("UpdateConfigurationFileAsync", bf).Invoke(command, null);

                Assert.Null(typeof(PostInstallCommand).GetField("_updateConfigException", bf).GetValue(command));
                var written = new XmlDocument();
                written.Load(Path.Combine(dir, "Configuration.xml"));
                var conf = (ServerCoreConfig)new ServerCoreConfigHandler().Create(null, null, written.SelectSingleNode("/configuration/DrareTro_Server/server"));
                var granted = conf.Domains[0].PolicyToRoleMapping.Cast<PolicyMapping>().Where(pm => pm.Roles.Contains("Administrators")).Select(pm => pm.PolicyName).ToList();
                foreach (string admin in new[] { AdministrativePolicies.Users_Create, MUCPolicies.GlobalOwner, PubSubPolicies.CreatePersistentNodes })
                    Assert.Contains(admin, granted);
                foreach (string open in new[] { MUCPolicies.GlobalOutcast, PubSubPolicies.CreateInstantNodes, UserDirectoryPolicies.Directory_Searching })
                    Assert.DoesNotContain(open, granted);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
