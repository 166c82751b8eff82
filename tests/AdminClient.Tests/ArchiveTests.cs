using System;
using System.Linq;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Xunit;

namespace AdminClient.Tests
{
    public class ArchiveTests : AdminTest
    {
        public ArchiveTests(AdminServer server) : base(server) { }

        // The server's own archiving stops at the archive's Entity Framework context (see the README), and nothing else
        // writes the packet log table the history command searches; so the packets are logged through the data layer's call.
        static void Log(string from, string to, DateTime sent, string body)
        {
            string xml = string.Format("<message from='{0}@localhost/r' to='{1}@localhost/r' type='chat'><body>{2}</body></message>", from, to, body);
            PacketLogging.CreatePacketLogging(101, from + "@localhost/r", "localhost", from, "r", to + "@localhost/r", "localhost", to, "r", sent, xml.Length, xml);
        }

        static string[] Bodies(LoggingControl archive)
        {
            return archive.lvLoggedPackets.Items.Cast<ListViewItem>().Select(i => i.SubItems[i.SubItems.Count - 1].Text).ToArray();
        }

        /// <summary>Sets the search filter's fields in the filter dialog's grid, clicks OK and waits for the new search.</summary>
        static void Filter(LoggingControl archive, string field, object value)
        {
            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                object filter = Ui.Find<PropertyGrid>(dialog).SelectedObject;
                filter.GetType().GetProperty("_" + field).SetValue(filter, value);
                dialog.OKButton.PerformClick();
            }, ready: dialog => Ui.Find<PropertyGrid>(dialog) != null && Ui.Find<PropertyGrid>(dialog).SelectedObject != null);
            Ui.Rebound(archive, () => Ui.Click(archive.FindForm(), "&Search Filter"));
        }

        [Fact]
        public void ArchiveIsSearchedByUserAndDateAndPagedWithItsXml()
        {
            string s = Guid.NewGuid().ToString("N").Substring(0, 6), a = "arca" + s, b = "arcb" + s;
            DateTime now = DateTime.Now;
            Log(a, b, now.AddMinutes(-3), "one " + s);
            Log(b, a, now.AddMinutes(-2), "two " + s);
            Log(a, b, now.AddMinutes(-1), "three " + s);
            Log("arcc" + s, "arcd" + s, now.AddMinutes(-1), "other " + s);
            Log(a, b, now.AddDays(-3), "old " + s);

            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            Control display;
            Ui.Select<LoggingTreeNode>(server, out display);
            var archive = (LoggingControl)display;

            Filter(archive, "primaryUserName", a);
            Filter(archive, "pageSize", 2);
            Assert.Equal(new[] { "one " + s, "two " + s }, Bodies(archive));
            Assert.Equal("Page 1 of 2", archive.lblActivePage.Text);
            Assert.Contains("<body>two " + s + "</body>", archive.txtRawXML.Text);

            archive.cmdNextPage.PerformClick();
            Assert.Equal(new[] { "three " + s }, Bodies(archive));
            Assert.Equal("Page 2 of 2", archive.lblActivePage.Text);
            Assert.False(archive.cmdNextPage.Enabled);

            Filter(archive, "startDate", now.AddDays(-4));
            Assert.Equal(new[] { "old " + s, "one " + s }, Bodies(archive));
            Ui.Close(form);
        }

        [Fact]
        public void UserWithoutTheReportsPolicySeesNoArchive()
        {
            AdminServer.CreateUser("plainarchive", "plain-pw");
            AdministrationForm form;
            ServerTreeNode server = Ui.OpenServer(out form, "plain-pw");
            ((RegisteredServersDataSet.ServersRow)((ServersTreeNode)server.Parent).RegisteredServers.Servers.Rows[0]).UserName = "plainarchive";
            Ui.Connect(server);

            // The archive node removes itself when the server refuses its search form.
            Assert.True(Ui.Pump(() => server.Nodes.OfType<UsersTreeNode>().Any() && !server.Nodes.OfType<LoggingTreeNode>().Any(), 30));
            Ui.Close(form);
        }
    }
}
