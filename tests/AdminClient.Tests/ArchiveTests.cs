using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Message;
using Xunit;

namespace AdminClient.Tests
{
    /// <summary>The admin server with message logging on for its domain, and the DisableLogging policy mapped to a role.</summary>
    public sealed class LoggingServer : AdminServer
    {
        public const string Unlogged = "Unlogged";

        public LoggingServer() : base(xml => xml.Replace("<PacketLogging message=\"False\"",
            "<policy name=\"DisableLogging\"><role name=\"" + Unlogged + "\" /></policy><PacketLogging message=\"True\"")) { }
    }

    public class ArchiveTests : IClassFixture<LoggingServer>, IDisposable
    {
        readonly LoggingServer Server;
        public ArchiveTests(LoggingServer server) { Server = server; }

        public void Dispose()
        {
            Ui.CloseAll();
        }

        /// <summary>Sends a chat message from one client to another through the server and waits until it arrives.</summary>
        static void Send(Session from, Session to, string body)
        {
            var inbox = new Inbox(to, typeof(MessagePacket));
            from.SendAndForget(new ChatMessagePacket(to.ClientJID, body));
            inbox.Next<MessagePacket>(m => m.Body == body);
        }

        static string[] Bodies(LoggingControl archive)
        {
            return archive.lvLoggedPackets.Items.Cast<ListViewItem>().Select(i => i.SubItems[i.SubItems.Count - 1].Text).ToArray();
        }

        /// <summary>The values a row of the grid offers in its drop-down, as the grid asks the row's converter for them.</summary>
        static string[] DropDown(PropertyGrid grid, string label)
        {
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            // The grid's rows stand in its categories.
            GridItem row = root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).First(i => i.Label == label);
            return row.PropertyDescriptor.Converter.GetStandardValues((ITypeDescriptorContext)row).Cast<string>().ToArray();
        }

        /// <summary>Sets a search filter's field (none when null) in the filter dialog's grid, clicks OK and waits for the new search.</summary>
        static void Filter(LoggingControl archive, string field, Func<PropertyGrid, object> value)
        {
            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                PropertyGrid grid = Ui.Find<PropertyGrid>(dialog);
                if (field != null)
                    grid.SelectedObject.GetType().GetProperty("_" + field).SetValue(grid.SelectedObject, value(grid));
                dialog.OKButton.PerformClick();
            }, ready: dialog => Ui.Find<PropertyGrid>(dialog) != null && Ui.Find<PropertyGrid>(dialog).SelectedObject != null);
            Ui.Rebound(archive, () => Ui.Click(archive.FindForm(), "&Search Filter"));
        }

        [Fact]
        public void ArchiveIsSearchedByUserAndDateAndPagedWithItsXml()
        {
            string s = Guid.NewGuid().ToString("N").Substring(0, 6), a = "arca" + s, b = "arcb" + s, x = "arcx" + s;
            AdminServer.CreateUser(a, "pw");
            AdminServer.CreateUser(b, "pw");
            AdminServer.GiveRole(AdminServer.CreateUser(x, "pw"), LoggingServer.Unlogged);
            DateTime later;
            using (Session alice = Server.Server.Login(a, "pw"), bob = Server.Server.Login(b, "pw"), xavier = Server.Server.Login(x, "pw"))
            {
                Send(alice, bob, "one " + s);
                Send(bob, alice, "two " + s);
                Send(bob, xavier, "other " + s);
                Send(xavier, alice, "unlogged " + s); // its sender's policy keeps it out of the log
                Thread.Sleep(1100); // the log keeps whole seconds
                later = DateTime.Now;
                Send(alice, bob, "three " + s);
                // To a user of another domain: the server logs it as it arrives.
                alice.SendAndForget(new ChatMessagePacket(new Raldatro.DrareTro.Base.JabberID("carol", "peer.test", string.Empty), "far " + s));
            }

            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            Control display;
            Ui.Select<LoggingTreeNode>(server, out display);
            var archive = (LoggingControl)display;

            // Every field left empty: the search lists the messages to both domains.
            Filter(archive, null, null);
            Assert.Equal(new[] { "far", "one", "other", "three", "two" }.Select(b => b + " " + s), Bodies(archive).OrderBy(b => b));

            Filter(archive, "primaryUserName", grid => a);
            Filter(archive, "pageSize", grid => 2);
            Assert.Equal(new[] { "one " + s, "two " + s }, Bodies(archive));
            Assert.Equal("Page 1 of 2", archive.lblActivePage.Text);
            Assert.Contains("<body>two " + s + "</body>", archive.txtRawXML.Text);

            archive.cmdNextPage.PerformClick();
            Assert.Equal(new[] { "three " + s, "far " + s }, Bodies(archive));
            Assert.Equal("Page 2 of 2", archive.lblActivePage.Text);
            Assert.False(archive.cmdNextPage.Enabled);

            Filter(archive, "startDate", grid => later);
            Assert.Equal(new[] { "three " + s, "far " + s }, Bodies(archive));

            // A domain chosen among the drop-down's values narrows the search.
            string[] offered = null;
            Filter(archive, "secondaryUserDomain", grid => (offered = DropDown(grid, "SecondaryUserDomain")).FirstOrDefault(d => d == "peer.test"));
            Assert.Equal(new[] { "localhost", "peer.test" }, offered.OrderBy(d => d));
            Assert.Equal(new[] { "far " + s }, Bodies(archive));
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
