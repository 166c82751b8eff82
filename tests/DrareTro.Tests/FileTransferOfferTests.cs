using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Bytestreams;
using Raldatro.DrareTro.Core.IQ.FileTransfer;
using Xunit;

namespace DrareTro.Tests
{
    public class FileTransferOfferTests
    {
        private const string Ibb = "http://jabber.org/protocol/ibb";

        [Fact]
        public void OfferIsReadBackAndAnsweredWithTheChosenMethod()
        {
            var offer = new FileTransferRequest("s1", new[] { Ibb }, new JabberID("bob@example.com/pc"));
            offer.FileName = "notes.txt";
            offer.FileSize = 42;

            var read = new FileTransferRequest();
            Assert.True(read.MatchesXML(offer.GetXMLAsDomDocument()));
            read.LoadXML(offer.GetXML());
            Assert.Equal("s1", read.StreamID);
            Assert.Equal(new[] { Ibb }, read.StreamMethods);
            Assert.Equal("notes.txt", read.FileName);
            Assert.Equal(42, read.FileSize);

            var answer = new FileTransferResponse();
            answer.LoadXML(new FileTransferResponse(read, Ibb).GetXML());
            Assert.Equal(Ibb, answer.ChosenMethod);

            // A range with an offset only asks for the rest of the file.
            answer.LoadXML(new FileTransferResponse(read, Ibb) { Offset = 10 }.GetXML());
            Assert.Equal(10, answer.Offset);
            Assert.Equal(-1, answer.Length);
        }
    }
}
