using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.Client;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AdminClient.Tests
{
    public class ServerListTests
    {
        static ServerListTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "adminclient-tests-" + Guid.NewGuid()));
        }

        static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = c as T ?? Find<T>(c);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Acts once on the first open form of type T, as a user answering a modal window.</summary>
        static void WhenShown<T>(Action<T> act, Func<T, bool> which = null) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => !(f is AdministrationForm) && (which == null || which(f)));
                if (form == null) return;
                timer.Stop();
                act(form);
            };
            timer.Start();
        }

        static ServerTreeNode[] StartAndListServers(out AdministrationForm form)
        {
            form = new AdministrationForm();
            form.Show();
            ServersTreeNode servers = (ServersTreeNode)Find<AdministrationTreeView>(form).Nodes[0];
            Pump(() => servers.IsDataInitialized && !servers.IsDataBinding);
            return servers.Nodes.OfType<ServerTreeNode>().ToArray();
        }

        static RegisteredServersDataSet ReadFile()
        {
            var data = new RegisteredServersDataSet();
            data.ReadXml(ServersTreeNode.RegisteredServersFileName);
            return data;
        }

        [Fact]
        public void AddedServerIsSavedAndListedAtTheNextStart()
        {
            File.Delete(ServersTreeNode.RegisteredServersFileName);
            AdministrationForm form;
            Assert.Empty(StartAndListServers(out form));

            WhenShown<PropertyDialog>(dialog =>
            {
                ServerPropertyPage page = Find<ServerPropertyPage>(dialog);
                page.DomainTextBox.Text = "example.test";
                page.UseDomainCheckBox.Checked = false;
                page.ServerNameTextBox.Text = "localhost";
                page.UserNameTextBox.Text = "admin";
                page.AutoConnectCheckBox.Checked = false;
                dialog.OKButton.PerformClick();
            });
            ((ServersTreeNode)Find<AdministrationTreeView>(form).Nodes[0]).RegisterNewServer();
            form.Close();

            RegisteredServersDataSet.ServersRow saved = ReadFile().Servers.Rows.Cast<RegisteredServersDataSet.ServersRow>().Single();
            Assert.Equal("localhost", saved.ServerName);
            Assert.Equal("admin", saved.UserName);
            Assert.False(saved.AutoConnect);

            ServerTreeNode listed = StartAndListServers(out form).Single();
            Assert.Equal("example.test (localhost)", listed.Title);
            form.Close();
        }

        [Fact]
        public void ServerWithoutDomainIsRefusedAndNotSaved()
        {
            File.Delete(ServersTreeNode.RegisteredServersFileName);
            AdministrationForm form;
            StartAndListServers(out form);
            bool refused = false;

            WhenShown<PropertyDialog>(dialog =>
            {
                Find<ServerPropertyPage>(dialog).AutoConnectCheckBox.Checked = false;
                WhenShown<Form>(box => { refused = true; box.DialogResult = DialogResult.OK; }, f => !(f is PropertyDialog));
                dialog.OKButton.PerformClick();
                Assert.True(dialog.Visible);
                dialog.CancelDialogButton.PerformClick();
            });
            ServersTreeNode servers = (ServersTreeNode)Find<AdministrationTreeView>(form).Nodes[0];
            servers.RegisterNewServer();

            Assert.True(refused);
            Assert.False(File.Exists(ServersTreeNode.RegisteredServersFileName));
            Assert.Empty(servers.Nodes);
            form.Close();
        }

        [Fact]
        public void RemovedServerIsDeletedFromTheSavedList()
        {
            var data = new RegisteredServersDataSet();
            foreach (string domain in new[] { "one.test", "two.test" })
            {
                var row = data.Servers.NewServersRow();
                row.Domain = domain;
                row.UseDomainAsServerName = true;
                row.AutoConnect = false;
                data.Servers.AddServersRow(row);
            }
            data.WriteXml(ServersTreeNode.RegisteredServersFileName);

            AdministrationForm form;
            ServerTreeNode one = StartAndListServers(out form).First(n => n.Title == "one.test");
            WhenShown<Form>(box => box.DialogResult = DialogResult.Yes);
            one.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "&Remove").PerformClick();

            Assert.Equal(new[] { "two.test" }, ReadFile().Servers.Rows.Cast<RegisteredServersDataSet.ServersRow>().Select(r => r.Domain));
            Assert.Equal(new[] { "two.test" }, ((ServersTreeNode)Find<AdministrationTreeView>(form).Nodes[0]).Nodes.OfType<ServerTreeNode>().Select(n => n.Title));
            form.Close();
        }

        [Fact]
        public void ATreeNodesFailurePassedToTheExceptionProcessorIsShown()
        {
            AdministrationForm form;
            StartAndListServers(out form);
            ServersTreeNode servers = (ServersTreeNode)Find<AdministrationTreeView>(form).Nodes[0];

            var shown = MessageBoxes.During(() => ExceptionProcessor.ProcessException(new IOException("The list of servers could not be read."), servers));

            Assert.Equal(new[] { "DrareTro Servers: The list of servers could not be read." }, shown);
            form.Close();
        }
    }
}
