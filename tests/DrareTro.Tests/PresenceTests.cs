using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Presence;
using Xunit;

namespace DrareTro.Tests
{
    public class PresenceTests
    {
        [Fact]
        public void StatusIsEscapedOnceAndReadBackAsPlainText()
        {
            string xml = new SubscribeRequest(new JabberID("juliet@example.com"), "a<b & c").GetXML();
            Assert.Contains("<status>a&lt;b &amp; c</status>", xml);

            var read = new SubscribeRequest();
            read.LoadXML(xml);
            Assert.Equal("a<b & c", read.Status);

            read.LoadXML("<presence type='subscribe'><status>&amp;lt;</status></presence>");
            Assert.Equal("&lt;", read.Status);
        }
    }
}
