using Raldatro.DrareTro.Base;
using Xunit;

namespace DrareTro.Tests
{
    public class JabberIDTests
    {
        [Fact]
        public void JidIsParsedWithStringPrep()
        {
            JabberID.EnableStringPrep = true;
            try
            {
                JabberID jid = JabberID.Parse("Juliet@Example.COM/Balcony");
                Assert.Equal("juliet", jid.UserName);
                Assert.Equal("example.com", jid.Server);
                Assert.Equal("Balcony", jid.Resource);
                Assert.Equal("juliet@example.com", jid.BareJID.ToString());

                // An "@" after the "/" belongs to the resource of a server address.
                JabberID server = JabberID.Parse("example.com/a@b");
                Assert.Equal("", server.UserName);
                Assert.Equal("example.com", server.Server);
                Assert.Equal("a@b", server.Resource);

                Assert.Throws<InvalidUserIDException>(() => JabberID.Parse("romeo&juliet@example.com"));
                JabberID bad;
                Assert.False(JabberID.TryParse("romeo&juliet@example.com", out bad));
            }
            finally
            {
                JabberID.EnableStringPrep = false;
            }
        }
    }
}
