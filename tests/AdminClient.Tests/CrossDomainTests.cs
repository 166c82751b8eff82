using System;
using System.IO;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Base.Dns;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Message;
using System.Linq;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Xunit;

namespace AdminClient.Tests
{
    /// <summary>
    /// The admin server with a server listener, the S2S gateway (DNS asked of 127.0.0.1 only) and a deny filter list, and a
    /// second server for domain peer.test in an application domain of its own (the server core keeps one server a domain);
    /// one DNS file (DrareTroDns.xml) points each domain at the other's S2S port on 127.0.0.1.
    /// </summary>
    public sealed class CrossDomainServer : AdminServer
    {
        public const string PeerDomain = "peer.test";
        /// <summary>
        /// Each listener gets its own port off the base one; with Port 5000 the S2S listener takes
        /// 5001, the peer 5002 and the peer's S2S listener 5003.
        /// </summary>
        static readonly int S2SPort = Port + 1, PeerPort = Port + 2, PeerS2SPort = Port + 3;
        readonly AppDomain _domain;
        readonly Peer _peer;

        public CrossDomainServer() : base(xml =>
        {
            // The two arrays pair by position: peer.test resolves to PeerS2SPort and localhost to
            // S2SPort.
            S2SConfig.PointAt(new[] { PeerDomain, "localhost" }, new[] { PeerS2SPort, S2SPort });
            // The deny list starts empty, so the filter test reads back only the filters it adds.
            return S2SConfig.Edit(xml, "localhost", S2SPort, "<s2sfilters action=\"Deny\"></s2sfilters>");
        })
        {
            AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
            // The peer domain loads the same assemblies and configuration file but gets its own
            // statics, so its server core is apart from this one's.
            _domain = AppDomain.CreateDomain("peer server", null,
                new AppDomainSetup { ApplicationBase = setup.ApplicationBase, ConfigurationFile = setup.ConfigurationFile });
            // Peer is built inside the new domain, and what comes back is a proxy to it.
            _peer = (Peer)_domain.CreateInstanceAndUnwrap(typeof(Peer).Assembly.FullName, typeof(Peer).FullName);
        }

        public override void Dispose()
        {
            // The peer is disposed through its proxy before its domain is unloaded, as calls can
            // no longer reach it afterwards.
            _peer.Dispose();
            AppDomain.Unload(_domain);
            base.Dispose();
        }

        public sealed class Peer : MarshalByRefObject, IDisposable
        {
            readonly TestServer _server;

            public Peer()
            {
                // FileDns is static, so the peer's domain has to be pointed at the DNS file on its
                // own.
                FileDns.DnsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DrareTroDns.xml");
                // A database of its own keeps the peer's data apart from the admin server's.
                _server = new TestServer(PeerPort, Database + "_peer", "Core", xml => S2SConfig.Edit(xml, PeerDomain, PeerS2SPort));
            }

            public void Dispose()
            {
                _server.Dispose();
            }

            /// <summary>
            /// A null lease keeps the proxy alive for as long as the fixture holds it.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }

    public class CrossDomainTests : IClassFixture<CrossDomainServer>, IDisposable
    {
        readonly CrossDomainServer _server;
        public CrossDomainTests(CrossDomainServer server) { _server = server; }

        public void Dispose()
        {
            // Closing every window after each test keeps a failed test's dialogs from being taken
            // by the next one.
            Ui.CloseAll();
        }

        /// <summary>Opens the filters of the cross-domain connections node and acts on its list.</summary>
        static void Filters(ServerTreeNode server, Action<PropertyDialog, S2SConnectionFilterList> act)
        {
            Control display;
            S2SActiveConnectionsTreeNode node = Ui.Select<S2SActiveConnectionsTreeNode>(server, out display);
            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                var list = Ui.Find<S2SConnectionFilterList>(dialog);
                Ui.WaitBound(list);
                act(dialog, list);
                // The outer dialog is cancelled, yet the second Filters call reads the added
                // filters back, so each one is kept when its own page is confirmed.
                dialog.DialogResult = DialogResult.Cancel;
            });
            Ui.MenuItem(node, "&Filters").PerformClick();
        }

        static string[] Listed(S2SConnectionFilterList list)
        {
            return Ui.Named<ListView>(list, "ExceptionsListView").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        /// <summary>Adds a filter through the menu item and the filter page, as a user fills it in.</summary>
        static void Add(S2SConnectionFilterList list, string menu, params string[] boxesAndTexts)
        {
            // Only a dialog holding the filter page is taken, so the outer filters dialog does not
            // trigger this.
            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                var page = Ui.Find<S2SFilterPropertyPage>(dialog);
                for (int i = 0; i < boxesAndTexts.Length; i += 2)
                    Ui.Named<TextBox>(page, boxesAndTexts[i]).Text = boxesAndTexts[i + 1];
                dialog.OKButton.PerformClick();
            }, d => Ui.Find<S2SFilterPropertyPage>(d) != null);
            Ui.OpenMenu(Ui.Named<Button>(list, "_addButton"));
            Ui.Rebound(list, () => Ui.Click(list, menu));
        }

        [Fact]
        public void FiltersByIPSubnetAndDomainAreSavedAndReadBack()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            Filters(server, (dialog, list) =>
            {
                Add(list, "&IP Address", "IPAddressTextBox", "10.1.2.3");
                Add(list, "IP Address &Subnet", "NetworkIdTextBox", "192.168.5.0", "SubnetMaskTextBox", "255.255.255.0");
                Add(list, "&Domain", "DomainTextBox", "blocked.test");
            });
            string[] read = null;
            Filters(server, (dialog, list) => read = Listed(list));
            // Both sides are sorted, as the list's order is not part of what is checked.
            Assert.Equal(new[] { "10.1.2.3", "192.168.5.0/255.255.255.0", "blocked.test" }.OrderBy(s => s), read.OrderBy(s => s));
            Ui.Close(form);
        }
    

        /// <summary>The rows of the connection list, refreshed through its menu until they are as awaited (or 20 times).</summary>
        static string[] Rows(S2SActiveConnectionList list, Func<string[], bool> until)
        {
            ListView view = Ui.Named<ListView>(list, "ConnectionListView");
            for (int i = 0; ; i++)
            {
                string[] rows = view.Items.Cast<ListViewItem>()
                    .Select(r => string.Join(" ", r.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
                // After 20 refreshes the rows are returned as they are, so the caller's assertion
                // shows what was listed.
                if (until(rows) || i == 20) return rows;
                Ui.Pump(() => false, 1);
                Ui.OpenMenu(Ui.Named<ListView>(list, "ConnectionListView"));
                Ui.Rebound(list, () => Ui.Click(list, "R&efresh"));
            }
        }

        [Fact]
        public void AConnectionToTheOtherServerIsListedAndReset()
        {
            AdminServer.CreateUser("crossuser", "pw");
            using (Session user = _server.Server.Login("crossuser", "pw"))
            {
                // A message to a peer.test address makes localhost open an S2S connection to the
                // peer; the recipient need not exist.
                user.SendAndForget(new MessagePacket(new JabberID("nobody@" + CrossDomainServer.PeerDomain)) { Body = "across" });
                AdministrationForm form;
                ServerTreeNode server = Ui.Connected(out form);
                Control display;
                Ui.Select<S2SActiveConnectionsTreeNode>(server, out display);
                var list = (S2SActiveConnectionList)display;
                string[] rows = Rows(list, r => r.Any(x => x.Contains(CrossDomainServer.PeerDomain)));
                Assert.Contains("localhost " + CrossDomainServer.PeerDomain + " In Use", rows);

                // The peer's connection is taken to be the only row.
                Ui.Named<ListView>(list, "ConnectionListView").Items[0].Selected = true;
                // Yes confirms the reset when asked.
                Ui.AnswerMessage(new System.Collections.Generic.List<string>(), DialogResult.Yes);
                Ui.OpenMenu(Ui.Named<ListView>(list, "ConnectionListView"));
                Ui.Rebound(list, () => Ui.Click(list, "Reset &Connection"));
                rows = Rows(list, r => !r.Any(x => x.Contains(CrossDomainServer.PeerDomain)));
                Assert.DoesNotContain(rows, x => x.Contains(CrossDomainServer.PeerDomain));
                Ui.Close(form);
            }
        }
    }
}
