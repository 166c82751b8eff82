using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Xunit;

namespace DrareTro.Tests
{
    public class MultiUserChatTests
    {
        [Fact]
        public void OwnerAndAdminListsAreAskedInTheAdminNamespace()
        {
            XmlElement query = new OwnerListRequest(new JabberID("coven@chat.shakespeare.lit")).GetXMLAsDomDocument().DocumentElement["query"];
            Assert.Equal("http://jabber.org/protocol/muc#admin", query.NamespaceURI);
            Assert.Equal("owner", ((XmlElement)query.FirstChild).GetAttribute("affiliation"));
            Assert.Equal("http://jabber.org/protocol/muc#admin", new AdminListRequest().GetXMLAsDomDocument().DocumentElement["query"].NamespaceURI);
        }
    }
}
