using System.Collections.Generic;
using System.Text;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Version;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Xunit;

namespace DrareTro.Tests
{
    public class PacketStreamTests
    {
        private class RecordingServer : ServerSession
        {
        }

        [Fact]
        public void SessionIsRefusedWhileTheLibrarysBuildHasTimedOut()
        {
            // Every packet factory asserts the library's expiry first; no licence ships, so none is made.
            var e = Assert.Throws<System.ComponentModel.LicenseException>(() => new RecordingServer());
            Assert.Contains("timed out", e.Message);
        }

        [Fact]
        public void BufferRefusesMoreThanItsMaximum()
        {
            var buffer = new XMPPBuffer(4, 8, XMPPBufferType.UTF8String);
            byte[] data = Encoding.UTF8.GetBytes("<presence/>");
            Assert.Throws<XMPPBufferTooMuchDataException>(() => buffer.Append(data, 0, data.Length));
        }

        [Fact]
        public void ForwardedMessageStaysInsideItsMessage()
        {
            string outer = "<message><forwarded xmlns='urn:xmpp:forward:0'><message><body>hi</body></message></forwarded></message>";
            int end = 0;
            string packet = null;
            Assert.True(XMLNodeUtilities.ParseAsNode(outer + "<presence/>", 0, ref end, ref packet));
            Assert.Equal(outer, packet);
        }

        [Fact]
        public void ResponseMatchHandsBackTheMatchingPacket()
        {
            var tree = new PacketPriorityTree();
            var root = new Raldatro.DrareTro.Core.SASL.SASLResponse();
            tree.AddRoot(root);
            var doc = new XmlDocument();
            doc.LoadXml("<success xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>");

            Packet match = null;
            Assert.True(tree.MatchPacketToXMLResponse(doc, ref match));
            Assert.Same(root, match);
        }
    }
}
