using System;
using System.Linq;
using System.Reflection;
using ChatApp;
using ChatApp.Controllers;
using ChatApp.DLL;
using ChatApp.Model;
using ChatApp.Utils;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.IQ.FileTransfer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChatApp.Tests
{
    /// <summary>
    /// The client's local stores and packet handling, used directly without the server.
    /// </summary>
    public class LocalStoreTests
    {
        [Fact]
        public void MemberIdIsCachedAndReadBack()
        {
            // The Guid suffix gives a name the shared cache has never seen, so the first lookup
            // answers "-1".
            string user = "alice" + Guid.NewGuid().ToString("N");
            UserCredentialsDLL cache = new UserCredentialsDLL();
            Assert.Equal("-1", cache.GetId(user));
            // The id is stored DES-encrypted; GetId gives it back as plain text.
            Assert.True(cache.AddUserCredentials(user, Cryptography.EncryptDES("1001")));
            Assert.Equal("1001", cache.GetId(user));
        }

        [Fact]
        public void PasswordIsHashedAsLowerHexMd5()
        {
            // The MD5 digest of "abc"; ToLower makes the check independent of the hex case the
            // helper returns.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Cryptography.MD5("abc").ToLower());
        }

        [Fact]
        public void RememberedPasswordIsStoredEncrypted()
        {
            string stored = Cryptography.Encrypt3DESString("pa$$ word");
            Assert.NotEqual("pa$$ word", stored);
            Assert.Equal("pa$$ word", Cryptography.Decrypt3DESString(stored));
        }

        [Fact]
        public void ReceivedMessageShowsEmoticonAndIsKeptInHistory()
        {
            JabberID me = new JabberID("1001@localhost/TordaVel");
            // The private current user is set through reflection so the window has a signed-in
            // user without a login.
            typeof(AppController).GetField("currentUser", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AppController.Instance, me);
            // A random suffix gives a fresh remote id, so Single sees only this test's line.
            JabberID remote = new JabberID("2002" + new Random().Next(1000000) + "@localhost/TordaVel");
            MessagingWindow window = AppController.Instance.GetMessageWindow(remote);
            MessagePacket packet = new MessagePacket(me, remote, "hello :)");
            packet.Subject = "Bob";
            window.AddMessageToHistory(packet);

            MessageHistoryInfo line = new MessageHistoryDLL().GetMessageHistory(remote).Single();
            Assert.Contains("smile-face.gif", line.Message);
            Assert.Contains("Bob", line.Message);
        }

        [Fact]
        public void RecentContactIsReadBackWithItsDayUnderADayFirstCulture()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes dates day first; the culture is restored in finally because it stays
            // with the thread for later tests.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                typeof(AppController).GetField("currentUser", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AppController.Instance, new JabberID("1003" + new Random().Next(1000000) + "@localhost/TordaVel"));
                Raldatro.DrareTro.Core.IQ.vCard.VCard card = new Raldatro.DrareTro.Core.IQ.vCard.VCard();
                card.JabberID = new JabberID("2003@localhost/TordaVel");
                card.FirstName = "Bob";
                Assert.True(new RecentContactsDLL().AddRecentContacts(card));
                // StartsWith, as the stored value may hold more after the date.
                Assert.StartsWith(string.Format("{0:dd/MMM/yyyy}", DateTime.Now), new RecentContactsDLL().GetRecentContacts().Single().ContactedOn);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PrivacyListAnswerGivesBlockedContacts()
        {
            TKPrivateGetRequest list = new TKPrivateGetRequest();
            // One deny item for a JID and one allow item with no type; Single checks that only the
            // first is kept.
            list.LoadXML("<iq type='result' id='getlist2'><query xmlns='jabber:iq:privacy'><list name='default'>"
                + "<item type='jid' value='2002@localhost' action='deny' order='1'/><item action='allow' order='2'/></list></query></iq>");
            TKPrivacyListItem blocked = new TKPrivacyListItem();
            blocked.Type = En_Privacy_List_Type.JID;
            blocked.Action = En_Privacy_List_Action.DENY;
            blocked.Value = new JabberID("2002@localhost/TordaVel");

            Assert.Single(list.Items);
            // Match finds the deny item by bare JID although the blocked value carries a resource.
            Assert.NotNull(list.Items.Find(new PrivacyListController(blocked).Match));
        }

        [Fact]
        public void FileChunkSurvivesTheWire()
        {
            Guid session = Guid.NewGuid();
            MessageProcessor processor = new MessageProcessor();
            MessagePacketInfo back = processor.Deserialize(processor.Serialize(new MessagePacketInfo(7, new byte[] { 1, 2, 3 }, session, En_Message_Type.ChunkTransfer)));
            Assert.Equal(7, back.Id);
            Assert.Equal(session, back.SessionId);
            Assert.Equal(new byte[] { 1, 2, 3 }, back.Data);
            Assert.Equal(En_Message_Type.ChunkTransfer, back.EnRequestType);
        }
    }
}
