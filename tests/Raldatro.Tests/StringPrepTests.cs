using Raldatro.CoreLib.StringPrep;
using Xunit;

namespace Raldatro.Tests
{
    public class StringPrepTests
    {
        [Fact]
        public void PreparesEachPartOfAJid()
        {
            // Each profile has its own mappings: case folding, expansion to "ss", dropped code
            // points and width mapping.
            Assert.Equal("\u0434\u043C\u0438\u0442\u0440\u0438\u0439", NodePrep.Prepare("\u0414\u043C\u0438\u0442\u0440\u0438\u0439"));
            Assert.Equal("strasse.example", NamePrep.Prepare("Stra\u00DFe.EXAMPLE"));
            Assert.Equal("Home Desk1", ResourcePrep.Prepare("Home \u00ADDesk\uFF11"));
        }

        [Fact]
        public void NodePrepRejectsAnAtSign()
        {
            // An at sign is not allowed in the node part.
            Assert.Throws<StringPrepException>(() => NodePrep.Prepare("user@host"));
        }
    }
}
