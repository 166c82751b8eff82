using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Server.Utilities;
using Raldatro.DrareTro.Server.Utilities.Forms;
using Raldatro.DrareTro.Server.Utilities.Forms.Steps;
using Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls;
using Raldatro.DrareTro.Server.Utilities.Install;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;
using Xunit;

namespace Utilities.Tests
{
    [Collection("Program")]
    public class WizardTests : IDisposable
    {
        private const string Admin = "draretro_wizard_admin", AdminPassword = "Wiz-adm1n", Service = "draretro_wizard_svc", Database = "draretro_wizard";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "draretro-wizard-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> messages = new List<string>();
        private Queue<KeyValuePair<Type, Action<Control>>> script;
        private string hostError;

        public WizardTests()
        {
            Dispose();
            string bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../bin"));
            string[] files = { "Configuration.Skeleton.xml", "makecert.exe", "Raldatro.DrareTro.Administration.Client.exe" };
            foreach (string file in Directory.GetFiles(bin, "*", SearchOption.AllDirectories).Where(f => f.Contains("/Database/") || f.Contains("/Raldatro.") && f.EndsWith(".dll") || files.Contains(Path.GetFileName(f))))
            {
                string target = dir + file.Substring(bin.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        public void Dispose()
        {
            DatabaseInstallTests.RootSql("DROP DATABASE IF EXISTS " + Database + "; DROP USER IF EXISTS " + Admin + "@localhost, " + Service + "@'%';");
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Raldatro\DrareTro Server", false);
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private static T Find<T>(Control step, string name) where T : Control => (T)step.Controls.Find(name, true)[0];

        private static void Page<T>(Queue<KeyValuePair<Type, Action<Control>>> script, Action<Control> fill) => script.Enqueue(new KeyValuePair<Type, Action<Control>>(typeof(T), fill));

        private static void DatabaseAdmin(Control step, string password)
        {
            Find<TextBox>(step, "txtAdminUserName").Text = Admin;
            Find<TextBox>(step, "txtAdminPassword").Text = Find<TextBox>(step, "txtAdminPasswordVerify").Text = password;
            Find<ComboBox>(step, "cmbDatabaseName").Text = Database;
            Find<CheckBox>(step, "chkUseAdminAsService").Checked = false;
        }

        private static void ServiceAccount(Control step)
        {
            TextBox[] boxes = step.Controls[0].Controls.OfType<TextBox>().ToArray();
            boxes[0].Text = Service;
            boxes[1].Text = boxes[2].Text = "svc-pw";
        }

        private static void AdminUser(Control step, string password, string confirm)
        {
            Find<TextBox>(step, "txtDrareTroPassword").Text = password;
            Find<TextBox>(step, "txtDrareTroConfirmPassword").Text = confirm;
        }

        // Runs the program with the UI thread's synchronization context, as its Main would; a timer answers each wizard page of the script in turn and records and closes message boxes.
        private void Run(Action program)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            DateTime deadline = DateTime.Now.AddMinutes(2);
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null) { messages.Add((string)text.GetValue(box)); box.Close(); return; }
                }
                Control next = WizardForm.Instance.Controls.Find("NextButton", false)[0];
                if (DateTime.Now > deadline)
                    ((Button)WizardForm.Instance.Controls.Find("CancelBtn", false)[0]).PerformClick();
                else if (script.Count > 0 && next.Enabled && WizardForm.Instance.CurrentStep?.GetType() == script.Peek().Key)
                {
                    script.Dequeue().Value(WizardForm.Instance.CurrentStep);
                    ((Button)next).PerformClick();
                }
            };
            timer.Start();
            try
            {
                program();
            }
            finally
            {
                timer.Dispose();
                SynchronizationContext.SetSynchronizationContext(context);
            }
            Assert.Empty(script);
        }

        private XmlDocument PostInstall()
        {
            DatabaseInstallTests.RootSql("CREATE USER " + Admin + "@localhost IDENTIFIED BY '" + AdminPassword + "'; GRANT ALL ON *.* TO " + Admin + "@localhost WITH GRANT OPTION;");
            script = new Queue<KeyValuePair<Type, Action<Control>>>();
            Page<DatabaseServerType>(script, step => Find<RadioButton>(step, "radMySQL").Checked = true);
            Page<MySQLAuthInfoAdmin>(script, step => DatabaseAdmin(step, "wrong-password"));
            Page<MySQLAuthInfoAdmin>(script, step => { hostError = ((ErrorProvider)typeof(WizardForm).GetField("InstallStepErrorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WizardForm.Instance)).GetError(Find<TextBox>(step, "txtHostName")); DatabaseAdmin(step, AdminPassword); });
            Page<MySQLAuthInfoStandard>(script, ServiceAccount);
            Page<UserManagerChooser>(script, step => Find<RadioButton>(step, "radDrareTroDatabase").Checked = true);
            Page<AdministratorUserAndRole>(script, step => AdminUser(step, "adm-pw", "adm-pw-typo"));
            Page<AdministratorUserAndRole>(script, step => AdminUser(step, "adm-pw", "adm-pw"));
            Page<OpenRegistration>(script, step => Find<RadioButton>(step, "OpenRegistrationNo").Checked = true);
            Run(() => Program.Main(new[] { "postinstall", dir, "external" }));
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(dir, "Configuration.xml"));
            return config;
        }

        private string Query(XmlDocument config, string sql)
        {
            using (MySqlConnection connection = new MySqlConnection(config.SelectSingleNode("//server/@connectionstring").Value))
            {
                connection.Open();
                return Convert.ToString(new MySqlCommand(sql, connection).ExecuteScalar());
            }
        }

        private const string AdminRow = "SELECT CONCAT(x.UserJID, ' ', x.TextPassword, ' ', rt.RoleTypeName) FROM TBL_XMPP_USERS x JOIN TBL_XMPP_USER_ROLES xr ON xr.UserJID = x.UserJID JOIN TBL_ROLE_TYPES rt ON rt.RoleTypeID = xr.RoleTypeID";

        [Fact]
        public void PostInstallCreatesTheDatabasesConfigurationAndAdministratorThenFailsToRestartTheService()
        {
            XmlDocument config = PostInstall();

            foreach (string connection in new[] { "//server/@connectionstring", "//gateway[@prefix='conference']/@connectionstring" })
                Assert.Equal("Database=" + Database + ";uid=" + Service + ";pwd=svc-pw;Server=localhost", config.SelectSingleNode(connection).Value);
            Assert.Single(config.SelectNodes("//domain/MultiUserChat").Cast<XmlNode>());
            Assert.Equal("24.0.0.0 24.0.0.0 24.0.0.0 24.0.0.0", Query(config, "SELECT CONCAT_WS(' ', (SELECT MAX(DatabaseVersion) FROM TBL_DRARETRO_VERSIONS), (SELECT MAX(DatabaseVersion) FROM TBL_MUC_VERSIONS), (SELECT MAX(DatabaseVersion) FROM TBL_PSB_VERSIONS), (SELECT MAX(DatabaseVersion) FROM TBL_ARC_VERSIONS))"));
            Assert.Equal("DrareTroAdmin@localhost adm-pw Administrator", Query(config, AdminRow));
            Assert.Equal("Administrator", config.SelectSingleNode("//domain/policy[@name='MUCGlobalOwner']/role/@name").Value);
            Assert.Equal("True", config.SelectSingleNode("//jep77/@enabled").Value);
            Assert.True(File.Exists(config.SelectSingleNode("//StartTLS[@domain='localhost']/@certificatefile").Value));
            Assert.StartsWith("The following erorr occurred: System.NotImplementedException", Assert.Single(messages));
        }

        [Fact]
        public void DatabasePageShowsWhyTheWrongPasswordWasRefused()
        {
            PostInstall();
            Assert.Contains("Access denied", hostError);
        }

        [Fact]
        public void ReconfigureRunsTheWizardOnTheSavedConfigurationAndWritesItsChanges()
        {
            PostInstall();
            messages.Clear();
            Page<DatabaseServerType>(script, step => { });
            Page<MySQLAuthInfoAdmin>(script, step => DatabaseAdmin(step, AdminPassword));
            Page<MySQLAuthInfoStandard>(script, ServiceAccount);
            Page<UserManagerChooser>(script, step => { });
            Page<AdministratorUserAndRole>(script, step => AdminUser(step, "new-pw", "new-pw"));
            Page<OpenRegistration>(script, step => Find<RadioButton>(step, "OpenRegistrationNo").Checked = true);

            Run(() => Program.Main(new[] { "reconfigure", dir }));

            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(dir, "Configuration.xml"));
            Assert.Equal("False", config.SelectSingleNode("//jep77/@enabled").Value);
            Assert.Equal("DrareTroAdmin@localhost new-pw Administrator", Query(config, AdminRow));
            Assert.Single(Directory.GetFiles(dir, "Configuration-*.xml"));
            Assert.StartsWith("The following erorr occurred: System.NotImplementedException", Assert.Single(messages));
        }

        [Fact]
        public void CompletionPageWritesTheServerListThatTheAdminClientReads()
        {
            XmlDocument skeleton = new XmlDocument();
            skeleton.Load(Path.Combine(dir, "Configuration.Skeleton.xml"));
            InstallOptions options = new InstallOptions(UpdateTypeEnum.FreshInstall, skeleton, dir, false, CurrentVersion.ConfigVersion, CurrentVersion.DatabaseVersion);
            options.Configuration.AdminUserName = "DrareTroAdmin";
            options.Configuration.AdminPassword = "adm-pw";
            script = new Queue<KeyValuePair<Type, Action<Control>>>();
            Page<InstallationComplete>(script, step => Find<CheckBox>(step, "launchManagementCheckBox").Checked = false);
            bool finished = false;
            string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
            RegisteredServersDataSet servers = new RegisteredServersDataSet();
            try
            {
                Run(() => finished = WinformsInstallPipelineFactory.Instance.CreatePostServiceInstaller(options).Install(options));
                servers.ReadXml(ServersTreeNode.RegisteredServersFileName);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            }
            RegisteredServersDataSet.ServersRow row = (RegisteredServersDataSet.ServersRow)servers.Servers.Rows[0];
            Assert.True(finished);
            Assert.Equal("localhost localhost DrareTroAdmin adm-pw True", string.Join(" ", row.ServerName, row.Domain, row.UserName, row.Password, row.AutoConnect));
        }
    }
}
