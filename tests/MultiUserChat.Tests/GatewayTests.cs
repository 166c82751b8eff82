using System.Linq;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Disco;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GatewayTests
{
    [Fact]
    public void EachGatewayAnswersDiscoInfoAtItsAddressAndTheServerListsThem()
    {
        // A port of its own: the test classes run one after another, not in parallel.
        using (var server = new TestServer(26100, "draretro_muc"))
        using (var user = new Member(server, "gw"))
        {
            var items = (DiscoveryItemsResponse)user.Send(new DiscoveryItemsRequest(new JabberID("localhost")));
            string[] listed = items.Items.Cast<DiscoveryItem>().Select(i => i.JID.ToString()).ToArray();

            // Each name must appear in localhost's items and answer disco info from its own
            // address, with at least one identity.
            foreach (string gateway in new[] { "conference", "pubsub", "multicast", "users", "administration" })
            {
                var address = new JabberID(gateway + ".localhost");
                Assert.Contains(address.ToString(), listed);
                var info = Assert.IsType<DiscoveryInfoResponse>(user.Send(new DiscoveryInfoRequest(address)));
                Assert.Equal(address, info.From);
                Assert.NotEmpty(info.Identities);
            }
        }
    }
}
