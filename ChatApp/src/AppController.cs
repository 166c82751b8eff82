using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ChatApp.Controllers;
using ChatApp.Handlers;
using ChatApp.Model;
using ChatApp.Properties;
using log4net;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.FileTransfer;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.IQ.vCard;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;

namespace ChatApp
{
    /// <summary>
    /// The client's one XMPP session and the state around it: the signed-in user, the contacts,
    /// the open conversation windows (keyed by the remote full JID or by the thread of a group
    /// conversation) and the main window.
    /// </summary>
    public class AppController
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AppController));
        /// <summary>
        /// Made on first read of Instance and kept for the life of the process; the controllers
        /// reach the session and the signed-in user through it.
        /// </summary>
        private static AppController instance;

        public delegate void AutoReconnect();
        public event AutoReconnect OnAutoReconnect;

        private Session session;
        private JabberID currentUser;
        private MainWindow mainWindow;
        /// <summary>
        /// True from ResetSession until the next successful Login. While it is set,
        /// Session_StreamCloseEvent ignores stream closes, so only an unplanned drop starts the
        /// reconnect.
        /// </summary>
        private bool closing;
        /// <summary>
        /// Keys are the remote full JID for one-to-one windows and the thread id for group windows.
        /// A window filed under two keys stays until both are removed.
        /// </summary>
        private readonly Hashtable activeChatUsers = Hashtable.Synchronized(new Hashtable());
        private readonly ContactList contacts = new ContactList();
        private readonly List<AccountCcInfo> accountCC = new List<AccountCcInfo>();

        public static AppController Instance
        {
            get { return instance ?? (instance = new AppController()); }
        }

        public static string Resource
        {
            get { return Settings.Default.Resource; }
        }

        public Session SessionManager { get { return session; } }
        public JabberID CurrentUser { get { return currentUser; } }
        public Hashtable ActiveChatUsers { get { return activeChatUsers; } }
        public ContactList Contacts { get { return contacts; } }
        public List<AccountCcInfo> AccountCC { get { return accountCC; } }
        public string Username { get; set; }
        public string Password { get; set; }
        public string LocalIP { get; set; }
        public LoginState DefaultLoginStatus { get; set; }
        public VCard Vcard { get; set; }
        public TKPrivateGetRequest PrivacyList { get; set; }

        public MainWindow MainWindow
        {
            // Made on first read. Session_StreamCloseEvent reads the field instead, so a drop
            // before this ever ran is ignored rather than creating a window.
            get { return mainWindow ?? (mainWindow = new MainWindow()); }
        }

        /// <summary>
        /// Shows the login window until the user signs in or gives up; true once signed in.
        /// </summary>
        public bool ShowLogin(bool reconnect)
        {
            OnAutoReconnect = null;
            using (LoginWindow login = new LoginWindow())
            {
                login.AutoLogin = true;
                if (reconnect && OnAutoReconnect != null)
                    OnAutoReconnect();
                login.ShowDialog();
                if (!login.LoginSuccessful)
                    return false;
            }
            // Needs the session and currentUser that a successful Login sets.
            LoadUserData();
            return true;
        }

        /// <summary>
        /// Signs in with a full Jabber ID; the session's packets go to the handlers from then on.
        /// </summary>
        public bool Login(string jid, string password, string server)
        {
            // Disposing the earlier session first sets closing, so its close event cannot start a
            // reconnect. Closing is cleared only once the new session is authenticated.
            ResetSession();
            currentUser = new JabberID(jid);
            ConnectionOptions options = new ConnectionOptions(server, currentUser.Server);
            options.Port = Settings.Default.ServerPort;
            Session newSession = Session.Login(currentUser.UserName, password, currentUser.Resource, true, options);
            if (newSession == null || !newSession.IsAuthenticated)
                return false;
            session = newSession;
            closing = false;
            MessageHandler messageHandler = new MessageHandler();
            PresenceHandler presenceHandler = new PresenceHandler();
            FileTransferRequestHandler fileHandler = new FileTransferRequestHandler();
            session.AddHandler(null, typeof(MessagePacket), messageHandler.OnMessage, true);
            session.AddHandler(typeof(AvailableRequest), presenceHandler.OnAvailable);
            session.AddHandler(typeof(UnavailableRequest), presenceHandler.OnUnavailable);
            session.AddHandler(typeof(SubscribeRequest), presenceHandler.OnSubscribe);
            session.AddHandler(typeof(FileTransferRequest), fileHandler.OnRequest);
            session.AddHandler(typeof(FileTransferResponse), fileHandler.OnResponse);
            session.StreamCloseEvent += Session_StreamCloseEvent;
            return true;
        }

        /// <summary>
        /// After sign-in: own vCard, roster, privacy list, account CCs, then the chosen presence.
        /// </summary>
        private void LoadUserData()
        {
            vCardResponse own = VCardHandler.GetVCard(currentUser);
            Vcard = own != null ? own.VCard : new VCard();
            if (string.IsNullOrEmpty(Vcard.FirstName))
                Vcard.FirstName = Username;
            // Must be read before the roster, since each contact's IsBlocked comes from it.
            PrivacyList = new PrivacyListController().GetPrivacyList();
            contacts.Clear();
            // Any reply that is not a RosterResponse, including no reply, leaves the contact list
            // empty.
            RosterResponse roster = session.Send(new RosterRequest()) as RosterResponse;
            if (roster != null)
            {
                foreach (RosterItem item in roster.Items)
                {
                    Contact contact = new Contact(item.JID);
                    if (!string.IsNullOrEmpty(item.Name))
                        contact.FullName = item.Name;
                    // Blocked means a DENY entry with the same bare JID, whatever the entry's
                    // type.
                    contact.IsBlocked = PrivacyList.Items.Exists(delegate(TKPrivacyListItem i) { return i.Action == En_Privacy_List_Action.DENY && i.Value.ToBareString() == item.JID.ToBareString(); });
                    contacts.Add(contact);
                }
            }
            // GetCCAccounts only appends to AccountCC, so clearing first keeps a second sign-in
            // from doubling the entries.
            accountCC.Clear();
            new WebServiceController().GetCCAccounts();
            SendCurrentPresence(DefaultLoginStatus);
            Settings.Default.FirstRun = false;
            Settings.Default.Save();
            MainWindow.LoadContacts();
        }

        /// <summary>
        /// Does nothing without a session. Away maps to Away and Busy to DND. Every other state
        /// except Offline sends a plain available presence.
        /// </summary>
        public void SendCurrentPresence(LoginState state)
        {
            if (session == null)
                return;
            if (state == LoginState.Offline)
            {
                session.SendAndForget(new UnavailableRequest());
                return;
            }
            AvailableRequest presence = new AvailableRequest();
            presence.Show = state == LoginState.Away ? AvailableRequest.ShowValuesEnum.Away : state == LoginState.Busy ? AvailableRequest.ShowValuesEnum.DND : AvailableRequest.ShowValuesEnum.Normal;
            session.SendAndForget(presence);
        }

        /// <summary>
        /// Needs a live session; session is null after ResetSession and after a failed Login.
        /// </summary>
        public IAsyncResult BeginSend(Packet packet)
        {
            return session.BeginSend(packet);
        }

        /// <summary>
        /// The conversation window for a remote user, made (not shown) when there is none yet.
        /// </summary>
        public MessagingWindow GetMessageWindow(JabberID remoteUser)
        {
            // Keyed by full JID, so the same user on another resource gets a separate window. A
            // missing key reads as null.
            MessagingWindow window = (MessagingWindow)activeChatUsers[remoteUser.FullJabberID];
            if (window == null)
            {
                window = new MessagingWindow(remoteUser);
                window.MessageThreadID = Guid.NewGuid().ToString();
                // Matched on user name only; without a contact the user name is shown.
                Contact contact = contacts[remoteUser.UserName];
                window.RemoteUserVCard = new VCard();
                window.RemoteUserVCard.FirstName = contact != null ? contact.FullName : remoteUser.UserName;
                activeChatUsers[remoteUser.FullJabberID] = window;
                window.SetWindowStyle();
            }
            return window;
        }

        /// <summary>
        /// Files a window under a group conversation's thread, making one when none is given.
        /// </summary>
        public MessagingWindow CreateGroupMessageWindow(string threadId, JabberID remoteUser, bool show, bool activate, MessagingWindow window)
        {
            if (window == null)
            {
                window = new MessagingWindow(remoteUser);
                window.RemoteUserVCard = new VCard();
                window.RemoteUserVCard.FirstName = remoteUser.UserName;
                window.SetWindowStyle();
            }
            // A window passed in is filed again under the thread id, and any key it had before
            // stays in the table.
            window.MessageThreadID = threadId;
            activeChatUsers[threadId] = window;
            if (show)
                window.Show();
            if (activate)
                window.Activate();
            return window;
        }

        public void RemoveWindowForUser(string key)
        {
            activeChatUsers.Remove(key);
        }

        public void Activate()
        {
            MainWindow.Show();
            MainWindow.WindowState = FormWindowState.Normal;
            MainWindow.Activate();
        }

        public void CancelLogin()
        {
            ResetSession();
        }

        /// <summary>
        /// Drops the session and everything that belonged to it.
        /// </summary>
        public void ResetSession()
        {
            // Set before Dispose so a close event raised during disposal is ignored.
            closing = true;
            if (session != null)
            {
                try
                {
                    session.Dispose();
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                }
            }
            session = null;
            PrivacyList = null;
            contacts.Clear();
            activeChatUsers.Clear();
        }

        public void Logout()
        {
            SendCurrentPresence(LoginState.Offline);
            ResetSession();
        }

        public void ExitApplication()
        {
            Logout();
            Application.Exit();
        }

        private void Session_StreamCloseEvent(ConnectionCloseReason reason)
        {
            if (closing || mainWindow == null)
                return;
            log.Info("Connection closed: " + reason);
            // BeginInvoke queues the reset and the login dialog onto the main window's thread and
            // returns at once.
            mainWindow.BeginInvoke(new MethodInvoker(delegate
            {
                ResetSession();
                mainWindow.Hide();
                // Giving up at the login dialog after a drop exits the application.
                if (ShowLogin(true))
                    mainWindow.Show();
                else
                    Application.Exit();
            }));
        }
    }
}
