using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ChatApp.Utils;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.Presence;
using Xunit;

namespace ChatApp.Tests
{
    /// <summary>
    /// The server started behind the checks on the port the client's settings are given (26600), the members web
    /// service stand-in on 8090 with alice, bob, carol, dave and erin, each of them registered on the server under their member id
    /// with the password hashed as the client hashes it; the chat client started as its start does (the main window,
    /// whose load shows the login) and signed in as alice through the first-start screens.
    /// </summary>
    public sealed class ChatFixture : IDisposable
    {
        public const int Port = 26600;
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public readonly TestServer Server;
        public readonly string Store = Path.Combine(Path.GetTempPath(), "chat-members-" + Guid.NewGuid().ToString("N") + ".xml");
        public readonly Dictionary<string, string> Ids = new Dictionary<string, string>();
        Process members;
        public readonly Ui.Boxes Boxes = new Ui.Boxes();

        public ChatFixture()
        {
            Ui.Isolate();
            Ui.Settings["ServerPort"] = Port;
            Ui.Settings["DefaultFileReceivePort"] = Port + 1;
            File.Delete(Path.Combine(Dir, "TordaVel.sdf"));
            Server = new TestServer(Port, "draretro_chat");
            foreach (string[] m in new[] { new[] { "alice", "Alice Smith", "Acme", "DE" }, new[] { "bob", "Bob Jones", "Initech", "FR" }, new[] { "carol", "Carol White", "Globex", "IT" }, new[] { "dave", "Dave Brown", "Umbrella", "ES" }, new[] { "erin", "Erin Green", "Hooli", "US" } })
            {
                Ids[m[0]] = Members(Store, "add " + m[0] + " " + m[0] + "-pw \"" + m[1] + "\" " + m[2] + " " + m[3]).StandardOutput.ReadToEnd().Trim();
                Account(Ids[m[0]], XmppPassword(m[0] + "-pw"));
            }
            members = Members(Store, string.Empty);

            Ui.WhenShown<WelcomeScreen>(w => w.AcceptButton.PerformClick());
            Ui.WhenShown<Finish>(f =>
            {
                f.Controls.OfType<TextBox>().First().Text = "alice";
                f.Controls.OfType<TextBox>().Last().Text = "alice-pw";
                f.AcceptButton.PerformClick();
            });
            DateTime giveUp = DateTime.Now.AddSeconds(60);
            using (Ui.WhenShown<LoginWindow>(l => l.Close(), l => DateTime.Now > giveUp))
                AppController.Instance.MainWindow.Show();
            if (AppController.Instance.SessionManager == null)
                throw new InvalidOperationException("The chat client did not sign in: " + string.Join(" | ", Boxes));
        }

        /// <summary>
        /// Makes the member's account on the server as the members' site would: the client's hashed password (32
        /// characters) is longer than the server's in-band registration takes (20), so it goes in as the digest hash
        /// that DIGEST-MD5, the mechanism the client's Session picks, checks.
        /// </summary>
        static void Account(string node, string password)
        {
            Raldatro.DrareTro.Server.ServerCore.Data.GatewayXMPPUsers.RegisterGatewayXMPPUserAccount(node + "@localhost", "localhost", node, node, string.Empty,
                Raldatro.DrareTro.Core.SASL.DigestMD5.DigestMD5AuthMechanism.CreateUserRealmSecretHashAsHexString(node, "localhost", password), string.Empty,
                Raldatro.DrareTro.Server.ServerCore.Constants.NullDateValue, Raldatro.DrareTro.Server.ServerCore.Constants.NullDateValue);
        }

        /// <summary>The password the client logs in to the XMPP server with: the member's password, hashed as LoginWindow.DoLogin does.</summary>
        public static string XmppPassword(string password)
        {
            return Cryptography.MD5(Cryptography.MD5("SALT_PREFIX_PLACEHOLDER" + password).ToLower() + "SALT_SUFFIX_PLACEHOLDER").ToLower();
        }

        public JabberID Jid(string user, string resource = "TordaVel")
        {
            return new JabberID(Ids[user] + "@localhost/" + resource);
        }

        readonly Dictionary<string, User> users = new Dictionary<string, User>();

        /// <summary>Another member signed in with their own session (004's client Session) at the client's resource, and available.</summary>
        public User Online(string name)
        {
            User user;
            if (users.TryGetValue(name, out user) && user.Session.IsAuthenticated)
                return user;
            users[name] = user = new User(Session.Login(Ids[name], XmppPassword(name + "-pw"), "TordaVel", false, TestServer.Options(Port)));
            user.Session.SendAndForget(new AvailableRequest());
            return user;
        }

        /// <summary>
        /// The member online and in alice's contact list, both seeing the other's presence: when not yet, the member
        /// asks to add alice, and alice allows it in the client's box.
        /// </summary>
        public User Contact(string name)
        {
            User user = Online(name);
            if (AppController.Instance.Contacts[Ids[name]] == null)
            {
                user.Session.Send(new RosterAdd(Jid("alice").BareJID, "Alice"));
                user.Session.SendAndForget(new SubscribeRequest(Jid("alice").BareJID, ""));
            }
            Assert.True(Ui.Pump(() => AppController.Instance.Contacts[Ids[name]] != null && AppController.Instance.Contacts[Ids[name]].UserStatus == LoginState.Online), "No " + name + " online in the list: " + string.Join(" | ", Boxes));
            return user;
        }

        /// <summary>Changes the members' store as their site would; the service reads it at its start.</summary>
        public void EditMembers(Action<System.Xml.Linq.XDocument> edit)
        {
            members.Kill();
            members.WaitForExit();
            System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(Store);
            edit(doc);
            doc.Save(Store);
            members = Members(Store, string.Empty);
        }

        /// <summary>Runs the members web service stand-in on its store: a command, or (no arguments) the service, once it listens.</summary>
        public static Process Members(string store, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, "MembersSearch.exe") + "\" --store \"" + store + "\" " + args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process p = Process.Start(info);
            if (args.Length > 0)
                p.WaitForExit();
            for (int i = 0; i < 50 && args.Length == 0 && !p.HasExited && !Accepts(8090); i++)
                Thread.Sleep(200);
            return p;
        }

        static bool Accepts(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        public void Dispose()
        {
            foreach (User u in users.Values)
                try { u.Session.Dispose(); } catch (Exception) { }
            AppController.Instance.MainWindow.Close();
            Boxes.Dispose();
            if (!members.HasExited)
                members.Kill();
            File.Delete(Store);
            Server.Dispose();
        }
    }

    /// <summary>A member's own session: the messages it gets, and subscription requests answered by allowing them.</summary>
    public sealed class User
    {
        public readonly Session Session;
        public readonly System.Collections.Concurrent.BlockingCollection<Raldatro.DrareTro.Core.Message.MessagePacket> Messages = new System.Collections.Concurrent.BlockingCollection<Raldatro.DrareTro.Core.Message.MessagePacket>();

        public readonly System.Collections.Concurrent.ConcurrentBag<JabberID> AskedBy = new System.Collections.Concurrent.ConcurrentBag<JabberID>();

        public User(Session session)
        {
            Session = session;
            session.AddHandler(null, typeof(Raldatro.DrareTro.Core.Message.MessagePacket), p => Messages.Add((Raldatro.DrareTro.Core.Message.MessagePacket)p), true);
            session.AddHandler(typeof(SubscribeRequest), p =>
            {
                AskedBy.Add(p.From.BareJID);
                session.SendAndForget(new SubscribedResponse(p.From.BareJID));
            });
        }

        /// <summary>The next message with a body, within 20 seconds, the client's windows running meanwhile.</summary>
        public Raldatro.DrareTro.Core.Message.MessagePacket Next()
        {
            Raldatro.DrareTro.Core.Message.MessagePacket m = null;
            if (Ui.Pump(() => Messages.TryTake(out m) && !string.IsNullOrEmpty(m.Body)))
                return m;
            throw new System.TimeoutException("No message came.");
        }
    }
}
