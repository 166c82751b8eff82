using System;
using System.Data;
using System.Reflection;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL.DigestMD5;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;

namespace AdminClient.Tests
{
    /// <summary>
    /// The server started behind the checks on this project's port and database, with the administrator that 012's
    /// postinstall creates: DrareTroAdmin@localhost with the role Administrator, the role mapped to every system policy
    /// that is not allowed by default (as PostInstallCommand does it).
    /// </summary>
    public class AdminServer : IDisposable
    {
        // ADMIN_TESTS_PORT and ADMIN_TESTS_DATABASE let two checkouts on one machine run these tests side by side.
        public static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("ADMIN_TESTS_PORT") ?? "26400");
        public static readonly string Database = Environment.GetEnvironmentVariable("ADMIN_TESTS_DATABASE") ?? "draretro_admin";
        public const string Admin = "DrareTroAdmin", Password = "adm-pw", Role = "Administrator";
        public readonly TestServer Server;

        public AdminServer() : this(xml => xml) { }

        /// <summary>The server with a further edit of its configuration.</summary>
        protected AdminServer(Func<string, string> edit)
        {
            Server = new TestServer(Port, Database, "Core", xml => edit(MapPoliciesToTheAdministratorRole(xml)));
            CreateAdministrator();
        }

        static string MapPoliciesToTheAdministratorRole(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml.Replace("enabletrace=\"False\" tracelevel=\"2\"", "enabletrace=\"True\" tracelevel=\"5\""));
            XmlElement domain = (XmlElement)doc.SelectSingleNode("//domain[@name='localhost']");
            var dp = new DomainProperties();
            dp.SetProperties(domain);
            var all = new Policies();
            foreach (string asm in new[] { "Raldatro.DrareTro.Server.ServerCore", "Raldatro.DrareTro.Server.AdministrationGateway",
                "Raldatro.DrareTro.Server.UserDirectory", "Raldatro.DrareTro.Server.Gateways.MultiUserChat", "Raldatro.DrareTro.Server.Gateways.PublishSubscribe" })
                all.AddRange(Policies.ScanAssembly(Assembly.Load(asm)));
            foreach (Policy p in all.ActualPolicies().Values)
                if (!p.ApplyByDefault && p.PolicyType == Raldatro.DrareTro.Administration.Policies.PolicyTypes.System)
                    dp.PolicyToRoleMapping.AddRoleToPolicy(p.Name, Role);
            dp.GetProperties(domain);
            return doc.OuterXml;
        }

        /// <summary>Creates a user account through the data layer call PostInstallCommand makes, unless it exists.</summary>
        public static JabberID CreateUser(string name, string password)
        {
            var jid = new JabberID(name, "localhost", string.Empty);
            if (GatewayXMPPUsers.ReadGatewayXMPPUserByID(jid.ToString()).Tables[0].Rows.Count == 0)
                GatewayXMPPUsers.RegisterGatewayXMPPUserAccount(jid.ToString(), jid.Server, jid.UserName, jid.UserName, password,
                    DigestMD5AuthMechanism.CreateUserRealmSecretHashAsHexString(jid.UserName, jid.Server, password), string.Empty,
                    Constants.NullDateValue, Constants.NullDateValue);
            return jid;
        }

        /// <summary>Creates the administrator and gives it its role, through the data layer calls PostInstallCommand makes.</summary>
        static void CreateAdministrator()
        {
            GiveRole(CreateUser(Admin, Password), Role);
        }

        /// <summary>Gives a user without roles the role (created if missing), through the data layer calls PostInstallCommand makes.</summary>
        public static void GiveRole(JabberID jid, string roleName)
        {
            if (Types.ReadRoleTypeByName(roleName, jid.Server).Tables[0].Rows.Count == 0)
                Types.CreateRoleType(roleName, jid.Server, true);
            DataRow role = Types.ReadRoleTypeByName(roleName, jid.Server).Tables[0].Rows[0];
            if (XMPPUserRoles.ReadXMPPUserRolesByUserJID(jid.ToString()).Tables[0].Rows.Count == 0)
                XMPPUserRoles.CreateXMPPUserRole(jid.ToString(), Convert.ToInt32(role["RoleTypeID"]), DateTime.Now);
        }

        public virtual void Dispose()
        {
            Server.Dispose();
        }
    }
}
