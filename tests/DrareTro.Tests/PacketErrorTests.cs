using System.Xml;
using Raldatro.DrareTro.Base;
using Xunit;

namespace DrareTro.Tests
{
    public class PacketErrorTests
    {
        [Fact]
        public void IqErrorIsParsedIntoItsPacketException()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<iq type='error' id='7'><error type='cancel'>" +
                "<conflict xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error></iq>");

            PacketException ex = PacketException.GetPacketErrorExceptionFromErrorPacket(doc.DocumentElement);

            Assert.IsType<ConflictPacketException>(ex);
            Assert.Equal(PacketExceptionActionTypeEnum.Cancel, ex.ActionType);
        }

        [Fact]
        public void ServerActionIsWrittenAsAnXmppErrorType()
        {
            var ex = new NotAuthorizedPacketException("denied", null, PacketExceptionActionTypeEnum.SendExStanzaClose);
            ex.CustomExceptionInformation = new ApplicationErrorCondition("no-valid-streams", "http://jabber.org/protocol/si");
            var doc = new XmlDocument();
            doc.LoadXml("<iq/>");

            ex.GetProperties(doc.DocumentElement);

            XmlElement error = doc.DocumentElement["error"];
            Assert.Equal("cancel", error.GetAttribute("type"));
            Assert.NotNull(error["not-authorized"]);
            Assert.NotNull(error["no-valid-streams", "http://jabber.org/protocol/si"]);
        }
    }
}
