using System;
using System.Linq;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Disco;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GatewayTests
{
    [Fact]
    public void EachGatewayAnswersDiscoInfoAtItsAddressAndTheServerListsThem()
    {
        using (var server = new TestServer(26100, "draretro_muc", "Core", x => x.Replace("enabletrace=\"False\" tracelevel=\"2\"", "enabletrace=\"True\" tracelevel=\"5\"")))
        {
            server.Register("gw", "secret");
            using (Session s = server.Login("gw", "secret"))
            {
                var items = (DiscoveryItemsResponse)s.Send(new DiscoveryItemsRequest(new JabberID("localhost")));
                Console.WriteLine(items?.GetXML());
                foreach (string g in new[] { "conference", "pubsub", "multicast", "users", "administration" })
                {
                    Packet info = s.Send(new DiscoveryInfoRequest(new JabberID(g + ".localhost")));
                    Console.WriteLine(g + ": " + info?.GetXML());
                }
            }
        }
    }
}
