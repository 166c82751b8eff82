using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.Utilities.Install;
using Raldatro.Trace;
using ServerTestHarness;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HarnessTests : IClassFixture<HarnessTests.Setup>
{
    const int Port = 26500, FilePort = 26510;
    static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>
    /// The harness's own database (its app.config, as the test project's, names draretro_harness), and the certificate
    /// the typical configuration names (socketpong.pfx, password "mividor", in the working folder), made for this
    /// machine the way the utilities' gencert makes one.
    /// </summary>
    public class Setup
    {
        public Setup()
        {
            TestServer.CreateDatabase("draretro_harness");
            string made = PostDatabaseInstallPipeline.CreateCertificate(Environment.MachineName.ToLower(), "mividor", Dir, true);
            File.Copy(made, Path.Combine(Environment.CurrentDirectory, "socketpong.pfx"), true);
        }
    }

    static T Find<T>(Form f, string name) where T : Control => (T)f.Controls.Find(name, true)[0];

    // Clicks a button of the form; types input into any input box it opens and closes its message boxes, returning their text.
    static List<string> Click(Form f, string button, string input = null)
    {
        var shown = new List<string>();
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
            {
                FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null) { shown.Add((string)text.GetValue(open)); open.Close(); }
                else if (open.Modal && open.AcceptButton != null)
                {
                    if (open.ActiveControl is ComboBox) open.ActiveControl.Text = input; // the file dialog's file name
                    foreach (Control c in open.Controls) if (c is TextBox) c.Text = input;
                    open.AcceptButton.PerformClick();
                }
            }
        };
        timer.Start();
        Find<Button>(f, button).PerformClick();
        timer.Stop();
        return shown;
    }

    static TestHarnessForm OpenTypical()
    {
        var form = new TestHarnessForm();
        form.Show();
        Find<RadioButton>(form, "radDrareTro").Checked = true;
        var addresses = Find<ComboBox>(form, "IPAddresses");
        addresses.SelectedIndex = addresses.Items.Count - 1;
        Find<TextBox>(form, "ClientPort").Text = Port.ToString();
        Find<TextBox>(form, "SSLPort").Text = (Port + 1).ToString();
        Find<TextBox>(form, "ServerPort").Text = (Port + 2).ToString();
        Find<TextBox>(form, "ProxyPort").Text = (Port + 3).ToString();
        return form;
    }

    static string Status(TestHarnessForm form) => Find<GroupBox>(form, "GroupBox1").Text;

    static Session Login(string resource = "test")
    {
        return Session.Login("administrator", "password", resource, false, TestServer.Options(Port));
    }

    // Behind the checks: reads the typical configuration, starts the server, runs the test and closes the harness.
    static void WithStartedServer(Action<TestHarnessForm> test, string domain = null)
    {
        using (BehindTheChecks.Pass())
        using (TestHarnessForm form = OpenTypical())
        {
            try
            {
                if (domain != null) Click(form, "AddDomain", domain);
                Assert.Empty(Click(form, "cmdStart"));
                Assert.Empty(Click(form, "ButtonStart"));
                Assert.Equal("Started", Status(form));
                test(form);
            }
            finally
            {
                form.Close();
            }
        }
    }

    [Fact]
    public void ReadTypicalConfigurationBehindTheChecksCreatesTheServerAndEnablesItsControls()
    {
        using (BehindTheChecks.Pass())
        using (TestHarnessForm form = OpenTypical())
        {
            Assert.Empty(Click(form, "cmdStart"));

            Assert.All(new[] { "ButtonStart", "ButtonStop", "ButtonPause", "ButtonResume" }, b => Assert.True(Find<Button>(form, b).Enabled));
            Assert.False(TestServer.Accepts(Port));
            form.Close();
        }
    }

    [Fact]
    public void ReadChosenConfigurationFileCreatesTheServerItDescribes()
    {
        string chosen = Path.Combine(Dir, "Chosen", "Configuration.xml"), beside = Path.Combine(Dir, "Configuration.xml");
        TestServer.WriteConfiguration(FilePort, "draretro_harness");
        Directory.CreateDirectory(Path.GetDirectoryName(chosen));
        File.Copy(beside, chosen, true);
        File.Delete(beside);
        using (BehindTheChecks.Pass())
        using (var form = new TestHarnessForm())
        {
            form.Show();
            Find<RadioButton>(form, "rbUseConfigFile").Checked = true;

            Assert.Empty(Click(form, "cmdStart", chosen));
            Assert.Empty(Click(form, "ButtonStart"));

            Assert.Equal(File.ReadAllText(chosen), File.ReadAllText(beside));
            Assert.True(TestServer.Accepts(FilePort));
            form.Close();
            Assert.False(TestServer.Accepts(FilePort));
        }
    }

    [Fact]
    public void StartWithTheDrareTroUserManagerCreatesTheAdministratorOfTheDomain()
    {
        string domain = "harness" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".test";
        WithStartedServer(form =>
        {
            string admin = "administrator@" + domain;
            Assert.Equal(1, GatewayXMPPUsers.ReadGatewayXMPPUserByID(admin).Tables[0].Rows.Count);
            object role = Types.ReadRoleTypeByName("Administrator", domain).Tables[0].Rows[0]["RoleTypeID"];
            Assert.Contains(XMPPUserRoles.ReadXMPPUserRolesByUserJID(admin).Tables[0].Rows.Cast<System.Data.DataRow>(), r => r["RoleTypeID"].Equals(role));
        }, domain);
    }

    [Fact]
    public void ClientLogsInToTheStartedServerAsTheAdministrator()
    {
        WithStartedServer(form =>
        {
            using (Session session = Login())
            {
                Assert.True(session.IsAuthenticated);
                Assert.Equal("administrator@localhost/test", session.ClientJID.ToString());
            }
        });
    }

    [Fact]
    public void PauseRefusesClientsUntilResume()
    {
        WithStartedServer(form =>
        {
            Assert.Empty(Click(form, "ButtonPause"));
            Assert.Equal("Paused", Status(form));
            using (var refused = new Session(TestServer.Options(Port)) { DefaultTimeoutMS = 3000 })
                Assert.Throws<OpenStreamTimeoutException>(() => refused.Login(new JabberID("administrator", "localhost", "paused"), "password"));

            Assert.Empty(Click(form, "ButtonResume"));
            Assert.Equal("Resumed", Status(form));
            using (Session session = Login()) Assert.True(session.IsAuthenticated);
        });
    }

    [Fact]
    public void StopClosesTheClientPort()
    {
        WithStartedServer(form =>
        {
            Assert.True(TestServer.Accepts(Port));

            Assert.Empty(Click(form, "ButtonStop"));

            Assert.Equal("Stopped", Status(form));
            Assert.False(TestServer.Accepts(Port));
        });
    }

    [Fact]
    public void ReadTypicalConfigurationIsRefusedByTheExpiryCheckSoTheServerCannotStart()
    {
        using (TestHarnessForm form = OpenTypical())
        {
            Assert.Contains("localhost", Find<ListBox>(form, "ActiveDomains").SelectedItems.Cast<string>());

            List<string> shown = Click(form, "cmdStart");

            Assert.True(shown.Count == 1 && shown[0].StartsWith("System.ComponentModel.LicenseException"), string.Join("\n", shown));
            Assert.Equal(1, Servers.ReadServerByName("ServerTestHarness").Tables[0].Rows.Count);
            Assert.False(Find<Button>(form, "ButtonStart").Enabled);
            Assert.Empty(Click(form, "ButtonStart"));
            Assert.Equal("Server Control", Find<GroupBox>(form, "GroupBox1").Text);
        }
    }

    [Fact]
    public void AddDomainListsTheEnteredDomainAsTheOnlySelectedOne()
    {
        using (TestHarnessForm form = OpenTypical())
        {
            Click(form, "AddDomain", "example.test");

            Assert.Equal(new[] { "example.test" }, Find<ListBox>(form, "ActiveDomains").SelectedItems.Cast<string>());
            Assert.Contains("localhost", Find<ListBox>(form, "ActiveDomains").Items.Cast<string>());
        }
    }

    [Fact]
    public void ShowTraceOpensTheTraceWindowWithLiveMessages()
    {
        using (TestHarnessForm form = OpenTypical())
        {
            Click(form, "btnShowTrace");
            WTraceDisplay display = Application.OpenForms.OfType<WTraceDisplay>().Single();

            Click(form, "cmdStart");
            DateTime end = DateTime.Now.AddSeconds(5);
            while (display.Controls[0].Text.Length == 0 && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }

            Assert.True(display.Visible);
            Assert.Contains("Reading Database Server: ServerTestHarness", display.Controls[0].Text);

            form.Close();
            Assert.True(display.IsDisposed);
        }
    }
}
