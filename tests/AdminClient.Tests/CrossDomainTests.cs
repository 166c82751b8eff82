using System;
using System.Linq;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Xunit;

namespace AdminClient.Tests
{
    /// <summary>The admin server with the S2S gateway (DNS asked of 127.0.0.1 only) and a deny filter list.</summary>
    public sealed class CrossDomainServer : AdminServer
    {
        public CrossDomainServer() : base(xml => xml
            .Replace("</domain>", "<s2sfilters action=\"Deny\"></s2sfilters></domain>")
            .Replace("<packetvalidation ", "<gateway prefix=\"s2s\" path=\"Raldatro.DrareTro.Server.ServerCore.dll\""
                + " type=\"Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer.S2SGateway\""
                + " configurationtype=\"Raldatro.DrareTro.Server.ServerCore.Configuration.S2SGatewayConfig\""
                + " enabled=\"True\" dnsserver=\"127.0.0.1\" dnsretries=\"1\" connectretries=\"1\" connecttimeoutseconds=\"5\" win32dns=\"False\">"
                + "<dialback enabled=\"True\" secret=\"localhost secret\" /></gateway>\n<packetvalidation "))
        { }
    }

    public class CrossDomainTests : IClassFixture<CrossDomainServer>, IDisposable
    {
        public CrossDomainTests(CrossDomainServer server) { }

        public void Dispose()
        {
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
            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                var page = Ui.Find<S2SFilterPropertyPage>(dialog);
                for (int i = 0; i < boxesAndTexts.Length; i += 2)
                    Ui.Named<TextBox>(page, boxesAndTexts[i]).Text = boxesAndTexts[i + 1];
                dialog.OKButton.PerformClick();
            }, d => Ui.Find<S2SFilterPropertyPage>(d) != null);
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
            Assert.Equal(new[] { "10.1.2.3", "192.168.5.0/255.255.255.0", "blocked.test" }.OrderBy(s => s), read.OrderBy(s => s));
            Ui.Close(form);
        }
    }
}
