using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.SASL.DigestMD5;
using Raldatro.DrareTro.Core.SASL.Plain;
using Raldatro.DrareTro.Core.Stream;
using Xunit;

namespace DrareTro.Tests
{
    public class StreamFeatureTests
    {
        private static StreamFeaturesResponse Offer(params string[] mechanisms)
        {
            var offered = new AuthMechanismsStreamFeature();
            offered.Mechanisms.AddRange(mechanisms);
            var tls = new StartTLSStreamFeature { Required = true };
            var features = new StreamFeatureDictionary();
            features.Add(tls);
            features.Add(offered);
            return new StreamFeaturesResponse(features);
        }

        private static AuthMechanisms ClientMechanisms()
        {
            var jid = new JabberID("juliet@example.com");
            return new AuthMechanisms { new DigestMD5AuthMechanism(jid, "example.com", "pencil", 0), new PlainAuthMechanism(jid, "pencil", 1) };
        }

        [Fact]
        public void ClientPicksItsPreferredMechanismFromTheServersFeatures()
        {
            StreamFeaturesResponse received = Offer("PLAIN", "DIGEST-MD5");
            XmlNamespaceManager ns = new XmlNamespaceManager(received.Features.NameTable);
            ns.AddNamespace("sasl", "urn:ietf:params:xml:ns:xmpp-sasl");
            Assert.Equal(2, received.Features.SelectNodes("//sasl:mechanisms/sasl:mechanism", ns).Count);

            AuthMechanisms client = ClientMechanisms();
            AuthMechanism first = client.GetHighestPriorityMechanismInStreamFeatures(received);
            Assert.Equal("DIGEST-MD5", first.Name);
            Assert.Equal("PLAIN", client.GetHighestPriorityMechanismInStreamFeatures(received, first).Name);

            var tls = new StartTLSStreamFeature();
            Assert.True(tls.ContainedInFeatures(received));
            tls.LoadFromFeatures(received);
            Assert.True(tls.Required);
        }

        [Fact]
        public void NoCommonMechanismIsReported()
        {
            Assert.Throws<NoMatchingMechanismsException>(() => ClientMechanisms().GetHighestPriorityMechanismInStreamFeatures(Offer("EXTERNAL")));
        }
    }
}
