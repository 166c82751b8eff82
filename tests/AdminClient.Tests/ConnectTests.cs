using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Core.IQ.Version;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Xunit;

namespace AdminClient.Tests
{
    public class ConnectTests : AdminTest
    {
        public ConnectTests(AdminServer server) : base(server) { }

        [Fact]
        public void AdministratorConnectsSeesTheServersNodesAndDisconnects()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.OpenServer(out form, AdminServer.Password);
            var messages = new List<string>();
            Ui.AnswerMessage(messages);
            string[] children = null;
            // The server's node built its child nodes (they then get their own data, and some take themselves away).
            server.GetTreeView<AdministrationTreeView>().DisplayRefreshed += delegate
            {
                // Only the first refresh that shows nodes is kept; later refreshes see the list
                // after some nodes have removed themselves.
                if (children == null && server.Nodes.Count > 0)
                    children = server.Nodes.Cast<EnhancedTreeNode>().Select(n => n.Title).ToArray();
            };

            Ui.Connect(server);

            Assert.Empty(messages);
            // Once connected, the node's state holds the version the server reports.
            Assert.Equal("4.0.0.0", server.EnhancedState);
            Assert.Equal(new[] { "Managed Roster Groups", "Message Archiving and Auditing", "Conference Rooms (conference.localhost)", "Policies",
                "Cross Domain Connections", "Trace", "Users" }, children);

            Ui.MenuItem(server, "&Disconnect").PerformClick();
            // Disconnecting finishes asynchronously, so the window's messages are pumped until the
            // session is gone and the child nodes are removed.
            Assert.True(Ui.Pump(() => server.Session == null && server.Nodes.Count == 0));
            Assert.Equal("Disconnected", server.EnhancedState);
            Assert.Empty(messages);
            Ui.Close(form);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheQuestionToTryAnother()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.OpenServer(out form, "wrong");
            var messages = new List<string>();
            // No declines another try, so the connect attempt ends with the node still
            // disconnected.
            Ui.AnswerMessage(messages, DialogResult.No);

            Ui.Connect(server);

            Assert.Equal(new[] { "Connecting to the server failed.  Would you like to try a different password?" }, messages);
            Assert.Null(server.Session);
            Assert.Empty(server.Nodes);
            Assert.Equal("Disconnected", server.EnhancedState);
            Ui.Close(form);
        }

        [Fact]
        public void ServerBelowTheRequiredVersionIsRefused()
        {
            IQVersionHandlers handler = VersionHandler();
            // The live handler's private version is swapped for one below the client's requirement
            // and restored in finally, so later tests get the built value back.
            FieldInfo version = typeof(IQVersionHandlers).GetField("_version", BindingFlags.NonPublic | BindingFlags.Instance);
            object built = version.GetValue(handler);
            version.SetValue(handler, "2.9.0.0");
            try
            {
                AdministrationForm form;
                ServerTreeNode server = Ui.OpenServer(out form, AdminServer.Password);

                Ui.Connect(server);

                // The refusal comes after the version answer, so messages are pumped until the
                // session is dropped.
                Assert.True(Ui.Pump(() => server.Session == null));
                Assert.Empty(server.Nodes);
                Assert.Equal("Disconnected", server.EnhancedState);
                Ui.Close(form);
            }
            finally
            {
                version.SetValue(handler, built);
            }
        }

        /// <summary>The version handler of the server's default (jabber) gateway, which answers jabber:iq:version for the domain.</summary>
        static IQVersionHandlers VersionHandler()
        {
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            object gateways = SessionManager.Instance.Server.Gateways;
            // Walks private fields: each default gateway keeps a handler table keyed by packet
            // type, and the first handler registered for VersionRequest is returned.
            foreach (object gateway in (IEnumerable)gateways.GetType().GetField("_defaultPacketHandlers", Private).GetValue(gateways))
            {
                object mappings = typeof(Raldatro.DrareTro.Server.ServerCore.Gateways.InProcessGatewayBase).GetField("_packetHandlers", Private).GetValue(gateway);
                var table = (IDictionary)mappings.GetType().GetField("_hashtable", Private).GetValue(mappings);
                if (table.Contains(typeof(VersionRequest)))
                    foreach (object container in (IEnumerable)table[typeof(VersionRequest)])
                        return (IQVersionHandlers)container.GetType().GetField("owningObject").GetValue(container);
            }
            // Null when no default gateway maps VersionRequest.
            return null;
        }
    }
}
