using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Translation;
using Xunit;

namespace DrareTro.Tests
{
    public class TranslationTests
    {
        [Fact]
        public void RequestItemsAreReadBackFromTheirXml()
        {
            var request = new TranslationRequest(new JabberID("translation.localhost"));
            request.Items.Add(new TranslationItem("en", "de", "Hallo", "1"));

            var read = new TranslationRequest();
            read.LoadXML(request.GetXML());

            Assert.Equal("Hallo", Assert.Single(read.Items).OriginalText);
        }
    }
}
