/*
 * Runs one chat conversation window. Messages are drawn as HTML fragments in an embedded browser,
 * and typed text is sent either as a one-to-one chat packet or, when other accounts are copied in,
 * as a multicast packet. SetWindowStyle builds the page skeleton and resolves the remote display
 * name. Each fragment replaces the single span with id placeholder and normally ends with a fresh
 * one, so ShowMessage keeps appending after the last message. Typed text flows from
 * tbMessages_KeyPress through DoSendMessage into AddMessageToHistory and then
 * AppController.Instance.BeginSend; AddMessageToHistory is public and also draws packets from
 * other senders. accountCCList is shared by sending, drawing, inviting and leaving, and
 * translation runs on worker threads that hand results back through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.FileTransfer;
using Raldatro.DrareTro.Core.IQ.vCard;
using Raldatro.DrareTro.Core.Message;
using ComponentFactory.Krypton.Toolkit;
using ChatApp.Controllers;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
using ChatApp.Model;
using System.Threading;
using ChatApp.Properties;
using ChatApp.DLL;
using ChatApp.Utils;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using log4net;

namespace ChatApp
{
    /// <summary>
    /// Messaging window.
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class MessagingWindow : KryptonForm
    {
        #region Class Properties

        /// <summary>
        /// Last HTML fragment built by AddMessageToHistory; it is what gets written to the stored
        /// message history at the end of that method.
        /// </summary>
        private string message;
        private JabberID m_remoteUserJabberId;
        /// <summary>
        /// Set by SetWindowStyle when the remote user is not a known contact, or connects through a
        /// web resource.
        /// </summary>
        private bool isAnonymousContact;
        /// <summary>
        /// Replaced in SetWindowStyle by a new VCard that holds only FirstName. GetUserFormatting
        /// overwrites FirstName from the subject of each incoming message, so the name shown in
        /// notifications follows the sender's latest subject.
        /// </summary>
        private VCard remoteUserVCard;
        private TKMessageBox tkMessageBox = new TKMessageBox();
        /// <summary>
        /// Key under which a multi-party window is registered in ActiveChatUsers, and the Thread
        /// value stamped on every outgoing packet.
        /// </summary>
        private string _messageThreadID = String.Empty;
        /// <summary>
        /// Starts at DateTime.MinValue, so the throttle check in DoSendMessage never blocks the
        /// first send.
        /// </summary>
        private DateTime lastMessageSentTime;
        /// <summary>
        /// Text shown by timerStatus_Tick; set on every message to say when the last one was sent
        /// or received.
        /// </summary>
        private string statusMessage = String.Empty;
        /// <summary>
        /// When true, an incoming message whose subject starts with "invite-" is drawn as a rejoin
        /// line instead of its body.
        /// </summary>
        private bool showInviteText = false;
        public bool IsNameUpdated = false;
        /// <summary>
        /// Other accounts copied into this conversation. Entries are matched by Userid everywhere
        /// in this class, and the current user is kept out of the list when packets are parsed.
        /// </summary>
        public List<AccountCcInfo> accountCCList = new List<AccountCcInfo>();
        /// <summary>
        /// Two-letter target language for translation; an empty string means translation is off.
        /// </summary>
        private string langType = String.Empty;
        /// <summary>
        /// Running message id for this window. AddMessageToHistory increments it, and it becomes
        /// the suffix of the DOM ids tDiv-tIdN, tMessage-tIdN and tIdN that the page scripts and
        /// TranslatedMessage look up.
        /// </summary>
        private int lineCount = 0;
        private static readonly ILog log = LogManager.GetLogger(typeof(MessagingWindow));
        #endregion

        #region Constructor

        public MessagingWindow(JabberID remoteUserId)
        {
            // Controls must exist before the browser is configured below.
            InitializeComponent();
            m_remoteUserJabberId = remoteUserId;
            // Exposes this form's public methods to page script as window.external; the translate
            // icon calls Translate through it, which needs the ComVisible attribute on the class.
            msgHistoryWindow.ObjectForScripting = this;
            msgHistoryWindow.IsWebBrowserContextMenuEnabled = false;
        }

        #endregion

        #region properties

        /// <summary>
        /// Read by AddMessageToHistory to decide whether invite subjects are drawn as rejoin
        /// notices.
        /// </summary>
        public bool ShowInviteText
        {
            get { return showInviteText; }
            set { showInviteText = value; }
        }

        /// <summary>
        /// Gets or sets the remote user Vcard.
        /// </summary>
        /// <value>The remote user Vcard.</value>
        public VCard RemoteUserVCard
        {
            get { return remoteUserVCard; }
            set { remoteUserVCard = value; }
        }

        /// <summary>
        /// Gets or sets the remote user Jabber Id.
        /// This is the user with whom the this
        /// user is trying to chat.
        /// </summary>
        /// <value>The remote user Jabber Id.</value>
        public JabberID RemoteUserJabberId
        {
            get { return m_remoteUserJabberId; }
            set { m_remoteUserJabberId = value; }
        }

        /// <summary>
        /// Callers set this before CC handling runs, because UpdateAccountCCLabel and
        /// OnMessagingWindowFormClosed use it as a registry key.
        /// </summary>
        public string MessageThreadID
        {
            get { return _messageThreadID; }
            set { _messageThreadID = value; }
        }

        #endregion

        #region Private and public methods

        #region CC Methods

        /// <summary>
        /// Brings the UI in line with accountCCList. A non-empty list turns the window into a group
        /// chat: the one-to-one toolbar actions are disabled and the names are shown in the
        /// notification bar. An empty list re-enables those actions.
        /// </summary>
        private void UpdateAccountCCLabel()
        {
            StringBuilder sb = new StringBuilder();

            // With a CC list present, block, profile, file transfer, products, sell offers, add
            // and info apply to one remote user only, so they are disabled.
            if (accountCCList.Count > 0)
            {
                tsBtnBlock.Enabled = false;
                tsBtnCompanyProfile.Enabled = false;
                tsBtnFileTransfer.Enabled = false;
                tsBtnProducts.Enabled = false;
                tsBtnSellOffers.Enabled = false;
                tsBtnAdd.Enabled = false;
                tsBtnViewInfo.Enabled = false;

                // Builds a comma-separated name list; for usernames Ann and Bo this gives "Ann,
                // Bo".
                foreach (AccountCcInfo accInfo in accountCCList)
                {
                    if (!String.IsNullOrEmpty(sb.ToString()))
                    {
                        sb.Append(", ");
                    }

                    sb.Append(accInfo.Username);
                }

                if (!String.IsNullOrEmpty(sb.ToString()))
                {
                    string CCnotif = "Also in Conversation " + sb.ToString();
                    ShowNotification(true, CCnotif);
                    // The tooltip carries the full text in case the label cuts it off.
                    toolTipLblCC.SetToolTip(lblMessage, CCnotif);
                }

                // Moves the window's registry entry from its one-to-one key to MessageThreadID, so
                // later lookups by thread find this window. The full JID is tried first, then the
                // bare JID with a trailing slash.
                if (!AppController.Instance.ActiveChatUsers.Contains(MessageThreadID))
                {
                    if (AppController.Instance.ActiveChatUsers.Contains(RemoteUserJabberId.FullJabberID.ToString()))//migrate to MUC
                    {
                        MessagingWindow mw = (MessagingWindow)AppController.Instance.ActiveChatUsers[RemoteUserJabberId.FullJabberID.ToString()];
                        // The new key is added before the old one is removed, so the window is
                        // never missing from the registry.
                        AppController.Instance.ActiveChatUsers.Add(MessageThreadID, mw);
                        AppController.Instance.ActiveChatUsers.Remove(RemoteUserJabberId.FullJabberID.ToString());
                    }
                    else if (AppController.Instance.ActiveChatUsers.Contains(RemoteUserJabberId.ToBareString() + "/"))
                    {
                        MessagingWindow mw = (MessagingWindow)AppController.Instance.ActiveChatUsers[RemoteUserJabberId.ToBareString() + "/"];
                        AppController.Instance.ActiveChatUsers.Add(MessageThreadID, mw);
                        AppController.Instance.ActiveChatUsers.Remove(RemoteUserJabberId.ToBareString() + "/");
                    }
                }
            }
            else
            {
                tsBtnBlock.Enabled = true;
                tsBtnCompanyProfile.Enabled = true;
                tsBtnFileTransfer.Enabled = true;
                tsBtnProducts.Enabled = true;
                tsBtnSellOffers.Enabled = true;
                tsBtnAdd.Enabled = true;
                tsBtnViewInfo.Enabled = true;

                // Only lblCCList is cleared here; the notification panel keeps whatever
                // ShowNotification last put in it.
                lblCCList.Text = String.Empty;
            }
        }

        /// <summary>
        /// Handles a menu item whose Tag holds an AccountCcInfo. The account is dropped locally
        /// first, then a leave packet is sent to the remaining participants.
        /// </summary>
        private void tsi_Click(object sender, EventArgs e)
        {
            AccountCcInfo accInfo = (AccountCcInfo)((ToolStripItem)sender).Tag;

            RemoveCC(accInfo);

            // The JID is built from the Userid plus the server suffix. LeaveRoomNotification uses
            // only its UserName, to tell receivers which account left.
            LeaveRoomNotification(new JabberID(accInfo.Userid + Constants.SERVER_NAME), accInfo.Username);
        }

        /// <summary>
        /// Removes by Userid rather than by reference, so an AccountCcInfo built from a packet
        /// still matches the stored entry. If nothing matches, Find returns null and
        /// List.Remove(null) removes nothing, but the label is still refreshed.
        /// </summary>
        private void RemoveCC(AccountCcInfo accInfo)
        {
            AccountCcInfo selectedAccInfo = accountCCList.Find(delegate(AccountCcInfo acc)
                                            { return acc.Userid == accInfo.Userid; });
            
            accountCCList.Remove(selectedAccInfo);

            UpdateAccountCCLabel();
        }

        /// <summary>
        /// Add account CC to list
        /// </summary>
        public void AddAccountCCList()
        {
            // Adds the entries held by AppController.Instance.AccountCC. IsRuntimeCC is set to
            // false on those same objects, so leave notifications handled in AddMessageToHistory
            // never remove them.
            foreach (AccountCcInfo accInfo in AppController.Instance.AccountCC)
            {
                accInfo.IsRuntimeCC = false;
                accountCCList.Add(accInfo);
            }

            UpdateAccountCCLabel();
        }

        #endregion

        /// <summary>
        /// Sets the window style.
        /// </summary>
        public void SetWindowStyle()
        {
            try
            {
                // Gives the browser a document so OpenNew can replace it; Document is not usable
                // before DocumentText has been loaded once.
                msgHistoryWindow.DocumentText = "<html></html>";
                HtmlDocument doc = msgHistoryWindow.Document.OpenNew(true);
                // The stylesheet is loaded from the Resources folder under the application's
                // startup path.
                doc.Write("<html><head><link href='" + Application.StartupPath + "\\Resources\\main.css' type='text/css' rel='stylesheet'/>");

                // Script used by translatable messages. mouseIn and mouseOut show or hide the
                // translate icon tIdN only while tDiv-tIdN is marked isTranslated false. getPos
                // moves the icon to 20 pixels left of the mouse once the pointer is at least 20
                // pixels in. TranslatedMessage swaps the text in tMessage-tIdN, marks the div
                // translated and hides the icon.
                doc.Write("<script type='text/javascript'>" +
                @"

                function mouseIn(objId)
                {
                    if (document.getElementById('tDiv-' + objId).getAttribute('isTranslated') == 'false')
                    {
                       document.getElementById(objId).style.display='inline';
                    }
                }

                function mouseOut(objId)
                {
	                if (document.getElementById('tDiv-' + objId).getAttribute('isTranslated') == 'false')
	                {
		                document.getElementById(objId).style.display='none';
	                }
                }

                function getPos(e, objId)
                {
	                x=e.clientX;
                	
	                if (x >= 20)
	                {
		                document.getElementById(objId).style.left = x - 20;
	                }
                }

                function TranslatedMessage(message, id)
                {
	                document.getElementById('tMessage-tId' + id).innerHTML = message;
	                document.getElementById('tDiv-tId' + id).setAttribute('isTranslated','true');
	                document.getElementById('tId' + id).style.display='none';
                }
                </script>");

                doc.Write(@"</head><body></body></html>");

                // The body gets a fixed-height divMain with overflow:auto. The browser's own
                // scrollbars are turned off in the designer, so this div does the scrolling, and
                // MessagingWindow_Resize keeps its height equal to the browser's.
                msgHistoryWindow.Document.Body.Style = "margin:0 2 0 2;";
                var divStyle = string.Format("Height: {0}px; overflow:auto;", msgHistoryWindow.Height);
                // The first placeholder span inside divMain is where ShowMessage inserts the first
                // message.
                msgHistoryWindow.Document.Body.InnerHtml = "<div id = 'divMain' name = 'divMain' style='" + divStyle + @"'><span id='placeholder'/></div>";

                //If username is Anonymous then it will not show the right name
                String remoteUserFullName = "Anonymous";
                Contact contact = AppController.Instance.Contacts[m_remoteUserJabberId.UserName];
                VCard vcard = new VCard();
                // Assigned before any ShowNotification call below, because ShowNotification reads
                // RemoteUserVCard.FirstName.
                remoteUserVCard = vcard;

                // A known contact on a non-web resource gets the normal layout. Anything else is
                // flagged anonymous, file transfer is disabled, and the remote user's name comes
                // from the contact if one exists, otherwise stays "Anonymous".
                if (contact != null && (!Utility.IsWebUser(m_remoteUserJabberId.Resource.ToLower())))
                {
                    remoteUserFullName = contact.FullName;
                    vcard.FirstName = contact.FullName;
                }
                else
                {
                    isAnonymousContact = true;
                    if (contact != null)
                    {
                        remoteUserFullName = contact.FullName;
                        vcard.FirstName = contact.FullName;
                    }
                    else
                    {
                        vcard.FirstName = remoteUserFullName;
                    }

                    // Web-resource users also lose Add; other non-contacts keep Add so they can be
                    // added to the contact list.
                    if (Utility.IsWebUser(m_remoteUserJabberId.Resource.ToLower()))
                    {
                        tsBtnFileTransfer.Enabled = false;
                        tsBtnAdd.Enabled = false;
                        ShowNotification(true, "Add contact and File Transfer features are not allowed for this member because he/she is using Tordavel webchat.");
                    }
                    else
                    {
                        tsBtnFileTransfer.Enabled = false;
                        ShowNotification(true, "This member is not currently in your contact list. Click \"Add\" button to add this member in your contact list.");
                    }

                    // Only this non-contact branch seeds the CC list from
                    // AppController.Instance.AccountCC, which may switch the window into group
                    // mode through UpdateAccountCCLabel.
                    AddAccountCCList();
                }

                UpdateName(remoteUserFullName);

                AppController.Instance.MainWindow.MainWindow_OnVisitorLeft();
            }
            catch (Exception ex)
            {
                log.Error("Exception: " + ex.Message);
                log.Error("Exception: " + ex.StackTrace);
                log.Error("Exception: " + ex.InnerException);
            }
        }

        /// <summary>
        /// Sets the window caption and title label. Subjects such as "Invite-42" are shown as
        /// "Anonymous", while "Ann-Lee" is kept unchanged.
        /// </summary>
        public void UpdateName(string RemoteUserFullName)
        {
            string[] textArray = RemoteUserFullName.Split(new string[] { "-" }, StringSplitOptions.None);
            // At least two parts are required, so a bare "invite" with no dash is shown as is.
            if (textArray.Length >= 2 && textArray[0].ToLower() == "invite")
                RemoteUserFullName = "Anonymous";

            this.Text = RemoteUserFullName + " - Tordavel";
            // The title label also carries the marker returned by Utility.GetWebUserMarker for the
            // remote resource.
            lblTitle.Text = RemoteUserFullName + Utility.GetWebUserMarker(m_remoteUserJabberId.Resource);
        }
        /// <summary>
        /// Adds the message to history.
        /// </summary>
        /// <param name="messagePacket">The message packet.</param>
        public void AddMessageToHistory(MessagePacket messagePacket)
        {
            try
            {
                // A CC notification carries the list as "id;name,id;name". For
                // "u1;Ann,u2;Bo,me;Me" received by account me, u1 and u2 are added if they are not
                // already present, and me is skipped. An entry without ';' throws when userInfo[1]
                // is read, and the outer catch logs it, which skips the rest of this method.
                if (!String.IsNullOrEmpty(messagePacket.AccountCCList) && messagePacket.IsCCNotification)
                {
                    foreach (string ccList in messagePacket.AccountCCList.Split(','))
                    {
                        string[] userInfo = ccList.Split(';');

                        AccountCcInfo accInfo = new AccountCcInfo();
                        accInfo.Userid = userInfo[0];
                        accInfo.Username = userInfo[1];

                        AccountCcInfo existingCC = accountCCList.Find(delegate(AccountCcInfo aci)
                                        { return aci.Userid == accInfo.Userid; });

                        if (null == existingCC && (accInfo.Userid != AppController.Instance.CurrentUser.UserName))
                        {
                            accountCCList.Add(accInfo);
                        }
                    }

                    UpdateAccountCCLabel();                    
                }
                else if(!messagePacket.IsCCNotification && accountCCList.Count > 0 && !string.IsNullOrEmpty(messagePacket.AccountCCList))
                    {
                        AccountCcInfo existingCC = accountCCList.Find(delegate(AccountCcInfo acc)
                                { return acc.Userid == messagePacket.AccountCCList; });

                        if (null != existingCC && existingCC.IsRuntimeCC)
                        {
                            RemoveCC(existingCC);

                            UpdateAccountCCLabel();
                        }
                    }
                

                // The subject is treated as an empty string when null, so the Split below cannot
                // throw.
                try
                {
                    if (String.IsNullOrEmpty(messagePacket.Subject))
                        messagePacket.Subject = "";
                }
                catch (Exception)
                {
                    messagePacket.Subject = "";
                }

                string[] subjectParts = messagePacket.Subject.Split(new string[] { "-" }, StringSplitOptions.None);
                // An invite subject with showInviteText on is drawn as a rejoin line using the
                // stored name. RemoteUserJabberId then switches to the sender's JID, so later
                // replies go to the sender's current resource.
                if (showInviteText && subjectParts.Length >= 2 && subjectParts[0].ToLower() == "invite")
                {
                    #region inserting invitation
                    messagePacket.Body = "";
                    StringBuilder inviteText = new StringBuilder();
                    inviteText.Append("<b>{0} has joined back.</b>").Append("<br/><span id='placeholder'/>");
                    ShowMessage(String.Format(inviteText.ToString(), HttpUtility.HtmlEncode(remoteUserVCard.FirstName)));
                    RemoteUserJabberId = messagePacket.From;
                    #endregion

                }
                else
                {
                    // The body is HTML-encoded before emoticon codes are turned into markup, so
                    // user text cannot add tags while the emoticon images still render.
                    String body = HttpUtility.HtmlEncode(messagePacket.Body);
                    Emoticons emoticon = Emoticons.getInstance();
                    body = emoticon.ParseString(body);

                    StringBuilder sb = new StringBuilder();
                    bool isAutomaticTranslate = false;
                    // Incremented before any ids are built, so this message and its translation
                    // use the same number N.
                    lineCount++;

                    // Automatic translation starts only for messages accepted by the remote side,
                    // when a target language is chosen, differs from the packet's language, and
                    // the AutomaticTranslation setting is on. It runs on its own thread because
                    // TranslateMessage makes a blocking web request.
                    if ((int)messagePacket.ChatReceipt == (int)ChatReceipt.AcceptedByRemote && !String.IsNullOrEmpty(langType) && langType != messagePacket.Language && Settings.Default.AutomaticTranslation)
                    {
                        Thread thread = new Thread(new ParameterizedThreadStart(AutomaticTranslation));
                        TranslateMessageInfo translateInfo = new TranslateMessageInfo();
                        translateInfo.Message = body;
                        translateInfo.MessageId = lineCount.ToString();
                        thread.Start(translateInfo);
                        isAutomaticTranslate = true;
                    }

                    string translatingHtml = string.Empty;
                    // The translatable layout adds mouse handlers and a clickable icon. It is used
                    // only while the language button is visible, which MessagingWindow_Load turns
                    // off when no languages are loaded.
                    if ((int)messagePacket.ChatReceipt == (int)ChatReceipt.AcceptedByRemote && (tsBtnLanguage.Visible))
                    {
                        if (isAutomaticTranslate)
                        {
                            translatingHtml = "&nbsp;<img style=\"margin-top:3px;\" src=\"" + Application.StartupPath + "\\Resources\\translating.gif\" />";
                        }

                        string div = "<div id = \"tDiv-tId" + lineCount + "\" isTranslated=\"false\" onmouseover=\"mouseIn('tId" + lineCount + "')\" onmousemove=\"getPos(event, 'tId" + lineCount + "')\" onmouseout=\"mouseOut('tId" + lineCount + "')\">";

                        //New version, hide until mouseover
                        String scriptBody = HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(body));
                        String hyperLink = "&nbsp;&nbsp;&nbsp;<img onclick=\"window.external.Translate('" + scriptBody + "', '" + lineCount + "');\" id=\"tId" + lineCount + "\" style=\"display:none;position:absolute;cursor:pointer;\" src = \"" + Application.StartupPath + "/Images/transIcon.png\" border=\"0\"/>";

                        sb.Append("").Append(div + GetUserFormatting(messagePacket)).Append(GetMessageFormatting(body + translatingHtml, lineCount)).Append(hyperLink + "</div>" + @"<span id='placeholder'/>");

                    }
                    else
                    {
                        // The plain layout keeps the same div and icon ids, but the icon has no
                        // click handler and stays hidden.
                        string div = "<div id = \"tDiv-tId" + lineCount + "\">";
                        string hyperLink = "&nbsp;&nbsp;&nbsp;<img id=\"tId" + lineCount + "\" style=\"display:none;position:absolute;cursor:pointer;\" src = \"" + Application.StartupPath + "/Images/transIcon.png\" border=\"0\"/>";

                        sb.Append("").Append(div + GetUserFormatting(messagePacket)).Append(GetMessageFormatting(body, lineCount)).Append(hyperLink + "</div>" + @"<span id='placeholder'/>");
                    }
                    message = sb.ToString();

                    ShowMessage(message);
                }

                // Starts timerStatus, whose interval is 60000 ms in the designer. timerStatus_Tick
                // stops it after writing statusMessage once.
                timerStatus.Start();

                // DoSendMessage stamps the current user as sender, so this branch marks outgoing
                // messages. Only received messages flash the window and can trigger an auto-reply.
                if (messagePacket.From == AppController.Instance.CurrentUser)
                {
                    statusMessage = "Last message was sent at " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                }
                else
                {
                    FlashWindow flash = new FlashWindow();
                    flash.Flash(this.Handle);

                    // An auto-reply goes through DoSendMessage, which calls back into this method
                    // with the current user as sender. That call takes the branch above, so
                    // replies do not chain.
                    if (Settings.Default.AutoReply && (int)AppController.Instance.DefaultLoginStatus ==
                        Settings.Default.AutoReplyStatus)
                    {
                        DoSendMessage(Settings.Default.AutoReplyMessage);
                    }

                    statusMessage = "Last message was received at " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                }

                MessageHistoryDLL msgHistory = new MessageHistoryDLL();
                // The stored copy has single quotes replaced by double quotes and is then
                // HTML-encoded. Note that message is updated only in the normal branch, not in the
                // invite branch.
                msgHistory.AddMessageHistory(RemoteUserJabberId, HttpUtility.HtmlEncode(Regex.Replace(message, @"'", @"""")));
            }
            catch (Exception ex)
            {
                log.Error("Exception: " + ex.Message);
                log.Error("Exception: " + ex.StackTrace);
                log.Error("Exception: " + ex.InnerException);
            }
        }

        /// <summary>
        /// Entry point for the translation threads. It swallows every exception, because an
        /// unhandled exception on a worker thread would end the process.
        /// </summary>
        public void AutomaticTranslation(object translateMessageInfo)
        {
            try
            {
                TranslateMessageInfo translateInfo = (TranslateMessageInfo)translateMessageInfo;
                TranslateMessage(translateInfo.Message, translateInfo.MessageId.ToString());
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Called from page script through window.external when the translate icon of message N is
        /// clicked. TranslatedMessage first shows the text with a spinner, which also marks the
        /// message translated and hides the icon; the actual lookup then runs on a background
        /// thread.
        /// </summary>
        public void Translate(string message, string lineCount)
        {
            try
            {
                if (!String.IsNullOrEmpty(langType))
                {
                    string translatingHtml = "&nbsp;<img style=\"margin-top:3px;\" src=\"" + Application.StartupPath + "\\Resources\\translating.gif\" />";
                    msgHistoryWindow.Document.InvokeScript("TranslatedMessage", new String[] { message + translatingHtml, lineCount });

                    //Translating...
                    Thread thread = new Thread(new ParameterizedThreadStart(AutomaticTranslation));
                    TranslateMessageInfo translateInfo = new TranslateMessageInfo();
                    translateInfo.Message = message;
                    translateInfo.MessageId = lineCount;
                    thread.Start(translateInfo);
                }
                else
                {
                    MessageBox.Show("Please select the language to translate from menu below.");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on a worker thread. It sends the text and langType to the translation web service,
        /// reads the first translated text from the JSON reply, and hands the page update to the UI
        /// thread through Invoke, because the browser control may only be touched there. Any
        /// failure, including network or JSON errors, is swallowed and nothing is written.
        /// </summary>
        public void TranslateMessage(string message, string lineCount)
        {
            String translateMessage = String.Empty;
            try
            {
                // The text is URL-encoded twice before it is put in the query string.
                TranslationInfo translationInfo = JsonConvert.DeserializeObject<TranslationInfo>(Utility.GetUrlResponse(@"http://www.ralvirel.com/index.html?action=im_tordavellivevoice_translate&lang=" + langType + "&message=" + HttpUtility.UrlEncode(HttpUtility.UrlEncode(message)) + "&device=desktop"));
                translateMessage = translationInfo.data.translations[0].translatedText;

                MethodInvoker method = new MethodInvoker(delegate
                {
                    //If translation available
                    if (translateMessage != message)
                    {
                        msgHistoryWindow.Document.InvokeScript("TranslatedMessage", new String[] { HttpUtility.HtmlEncode(translateMessage) + " (" + message + ")", lineCount });
                    }
                    else
                    {
                        msgHistoryWindow.Document.InvokeScript("TranslatedMessage", new String[] { message, lineCount });
                    }
                });

                Invoke(method);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Appends a fragment by replacing every span whose id is placeholder with the given HTML.
        /// The fragment's own trailing placeholder becomes the next insertion point. The method
        /// does nothing until the document has a body or while no span exists.
        /// </summary>
        private void ShowMessage(String message)
        {
            try
            {
                if (msgHistoryWindow.Document.Body != null)
                {
                    HtmlElementCollection tables = msgHistoryWindow.Document.Body.GetElementsByTagName(@"span");

                    if (tables.Count == 0 || tables == null)
                    {
                        // Document has no tables or it is not valid.
                        return;
                    }

                    foreach (HtmlElement table in tables)
                    {
                        if (table.Id == "placeholder")
                        {
                            table.OuterHtml = (message);
                        }
                    }

                    
                    
                    // A second pass scrolls the new placeholder into view, which keeps the latest
                    // message visible at the bottom of divMain.
                    foreach (HtmlElement table in tables)
                    {
                        if (table.Id == "placeholder")
                        {
                            table.ScrollIntoView(false);
                        }
                    }
                    
                    

                }
            }
            catch (Exception ex)
            {
                log.Error("Exception: " + ex.Message);
                log.Error("Exception: " + ex.StackTrace);
                log.Error("Exception: " + ex.InnerException);
            }
        }
        /// <summary>
        /// Matches both Windows and Unix line breaks, so multi-line input shows its line breaks in
        /// HTML.
        /// </summary>
        static Regex regx = new Regex("\r\n|\n", RegexOptions.Multiline | RegexOptions.Compiled);
        /// <summary>
        /// Wraps a message body in the tMessage-tIdN span that TranslatedMessage replaces later.
        /// For example, "a\r\nb" becomes "a&lt;br /&gt;b" inside that span. The body is passed as a
        /// format argument, so braces in it are not read as format items.
        /// </summary>
        private string GetMessageFormatting(String Message, int lineCount)
        {
            Message = regx.Replace(Message, "<br />");
            return string.Format(@"<font face='arial'><span id = 'tMessage-tId" + lineCount + @"'>{0}</span></font></br>", Message);
        }

        /// <summary>
        /// Builds the sender label. The current user is shown as "Me", an invite subject is shown
        /// as "Anonymous", and any other sender is shown by the HTML-encoded subject, which
        /// DoSendMessage fills with the sender's first name.
        /// </summary>
        private string GetUserFormatting(MessagePacket messagePacket)
        {
            String userFormatting = "";

            try
            {
                if (messagePacket.From.UserName == AppController.Instance.CurrentUser.UserName)
                {
                    userFormatting = ("<font class='salutation-o'>Me:&nbsp;</font>");
                }
                else
                {
                    try
                    {
                        if (String.IsNullOrEmpty(messagePacket.Subject))
                            messagePacket.Subject = "";
                    }
                    catch (Exception)
                    {
                        messagePacket.Subject = "";
                    }


                    string[] subjectParts = messagePacket.Subject.Split(new string[] { "-" }, StringSplitOptions.None);
                    if (subjectParts.Length >= 2 && subjectParts[0].ToLower() == "invite")
                    {
                        userFormatting = string.Format("<font class='salutation-i'>{0}:&nbsp;</font>", "Anonymous");
                    }
                    else
                    {
                        userFormatting = String.Format("<font class='salutation-i'>{0}:&nbsp;</font>", HttpUtility.HtmlEncode(messagePacket.Subject));
                        // The remote name is taken from the subject of each incoming message, so
                        // notifications and dialogs use the latest name the sender supplied.
                        remoteUserVCard.FirstName = messagePacket.Subject;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception: " + ex.Message);
                log.Error("Exception: " + ex.StackTrace);
                log.Error("Exception: " + ex.InnerException);
            }

            return userFormatting;
        }

        private void DoSendMessage(String text)
        {
            // Throttle: a tick is 100 ns, so dividing by 1000 gives units of 0.1 ms, and 3000 of
            // those is 0.3 s. A second send within 0.3 s shows a dialog and is dropped.
            if ((DateTime.Now.Ticks - lastMessageSentTime.Ticks) / 1000 < 3000)
            {
                tkMessageBox.TKShowDialog("You cannot send messages that quickly.", "Information", false);
            }
            else
            {
                lastMessageSentTime = DateTime.Now;

                MessagePacket messagePacket = null;

                // With CC accounts present, the packet goes to the multicast address. The remote
                // user is addressed as To, unless that user is the current user, and each CC
                // account not already addressed and not the sender is addressed as Cc.
                if (accountCCList.Count > 0)
                {
                    messagePacket = new MessagePacket(new JabberID(Constants.MULTICAST_SERVER), AppController.Instance.CurrentUser, text);
                    messagePacket.RecipientId = m_remoteUserJabberId;

                    if(m_remoteUserJabberId.UserName != AppController.Instance.CurrentUser.UserName)
                    {
                        AddressInfo addInfo = new AddressInfo();

                        addInfo.Jid = m_remoteUserJabberId;
                        addInfo.Type = AddressType.To;

                        messagePacket.AddressInfoList.Add(addInfo);
                    }

                    foreach (AccountCcInfo acc in accountCCList)
                    {
                        if (null == messagePacket.AddressInfoList.Find(delegate(AddressInfo aci)
                                                { return aci.Jid.UserName == acc.Userid; }) && acc.Userid != AppController.Instance.CurrentUser.UserName)
                        {

                            AddressInfo addInfo = new AddressInfo();
                            // CC JIDs are built as Userid + server suffix + "/" + the configured
                            // resource.
                            addInfo.Jid = new JabberID(acc.Userid + Constants.SERVER_NAME + "/" + Settings.Default.Resource);
                            addInfo.Type = AddressType.Cc;

                            messagePacket.AddressInfoList.Add(addInfo);
                        }
                    }

                    // Serialised participant list, sender last. For CC u1/Ann and sender me/Me
                    // this gives "u1;Ann,me;Me". Receivers parse it in AddMessageToHistory and
                    // skip their own id.
                    String ccList = String.Empty;

                    foreach (AccountCcInfo acc in accountCCList)
                    {
                        if (!String.IsNullOrEmpty(ccList))
                        {
                            ccList += ",";
                        }

                        ccList = ccList + acc.Userid + ";" + acc.Username;
                    }

                    if (!String.IsNullOrEmpty(ccList))
                    {
                        ccList += ",";
                    }

                    ccList = ccList + AppController.Instance.CurrentUser.UserName + ";" + AppController.Instance.Vcard.FirstName;

                    messagePacket.AccountCCList = ccList;
                    messagePacket.IsCCNotification = true;

                    messagePacket.Type = "multicast";
                }
                else
                {
                    messagePacket = new MessagePacket(m_remoteUserJabberId, AppController.Instance.CurrentUser, text);
                    messagePacket.Type = "chat";
                }

                // The sender's input language travels with the packet; receivers compare it with
                // their langType to decide on automatic translation.
                messagePacket.Language = InputLanguage.CurrentInputLanguage.Culture.TwoLetterISOLanguageName;
                messagePacket.Thread = MessageThreadID;
                // The sender's first name goes in the subject; receivers use it as the display
                // name through GetUserFormatting.
                messagePacket.Subject = AppController.Instance.Vcard.FirstName;
                  
                // The message is drawn locally before BeginSend, so it appears even if sending
                // throws; that exception is only logged.
                AddMessageToHistory(messagePacket);

                tbMessages.Text = String.Empty;

                try
                {
                    AppController.Instance.BeginSend(messagePacket);                 
                }
                catch (Exception ex)
                {
                    log.Error("Exception: " + ex.Message);
                    log.Error("Exception: " + ex.StackTrace);
                    log.Error("Exception: " + ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Sets User online status
        /// </summary>
        /// <param name="state">LoginState</param>
        public void SetMessage(LoginState state)
        {
            // A non-online state shows a notice with the lower-cased state name, for example "Ann
            // is currently away.". Only Offline disables file transfer; Online hides the notice
            // and re-enables it.
            if (state != LoginState.Online)
            {
                ShowNotification(true, String.Format(RemoteUserVCard.FirstName + " is currently {0}.", state.ToString().ToLower()));
                if (state == LoginState.Offline)
                { 
                    tsBtnFileTransfer.Enabled = false;
                }
                else
                {
                    tsBtnFileTransfer.Enabled = true;
                }
            }
            else
            {
                ShowNotification(false, string.Empty);
               tsBtnFileTransfer.Enabled = true;
            }
        }

        /// <summary>
        /// Shows the notification
        /// </summary>
        /// <param name="IsVisible">Notification is visible</param>
        /// <param name="Message">Message to be displayed</param>
        private void ShowNotification(bool IsVisible, String Message)
        {
            pnlNotification.Visible = IsVisible;
            lblMessage.Text = String.Format(Message, RemoteUserVCard.FirstName);
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="message">The message to set.</param>
        /// <param name="messageType"></param>
        public void SetMessage(String message, En_Message_Type messageType)
        {
            StringBuilder sb = new StringBuilder();
            switch (messageType)
            { 
                case En_Message_Type.FILE_TRANSFER_ACCEPTED:
                    sb.Append("<b>{0} has accepted the file.</b>").Append("<br/><span id='placeholder'/>");
                    break;
                case En_Message_Type.FILE_TRANSFER_REQUEST:
                    sb.Append("<b>{0} has requested to transfer the file.</b>").Append("<br/><span id='placeholder'/>");
                    break;
                case En_Message_Type.FILE_TRANSFER_CANCEL:
                    sb.Append("<b>{0} has cancelled the file transfer.</b>").Append("<br/><span id='placeholder'/>");
                    break;
                case En_Message_Type.FILE_TRANSFER_COMPLETED:
                    sb.Append("<b>{0} file transfer completed.</b>").Append("<br/><span id='placeholder'/>");
                    break;
                case En_Message_Type.FILE_TRANSFER_REJECT:
                    sb.Append("<b>{0} is not accepting any file at this moment. Please try again later.</b>").Append("<br/><span id='placeholder'/>");
                    break;
                case En_Message_Type.FILE_TRANSFER_STARTED:
                    break;
                case En_Message_Type.FILE_TRANSFER_ERROR:
                    break;
            }

            ShowMessage(String.Format(sb.ToString(), HttpUtility.HtmlEncode(remoteUserVCard.FirstName)));
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Messaging Window Closed event handler.
        /// Remove the AppController's reference to the instance.
        /// </summary>
        private void OnMessagingWindowFormClosed(object sender, FormClosedEventArgs e)
        {
            // A group window is registered under MessageThreadID and a one-to-one window under the
            // full JID, so the key that is present decides which entry is removed.
            if (m_remoteUserJabberId != null)
            {
                if (AppController.Instance.ActiveChatUsers.Contains(MessageThreadID))
                {
                    AppController.Instance.RemoveWindowForUser(MessageThreadID);
                }
                else
                {
                    AppController.Instance.RemoveWindowForUser(m_remoteUserJabberId.FullJabberID);
                }
            }
        }

        #endregion

        private void tbMessages_TextChanged(object sender, EventArgs e)
        {
        }

        private void tbMessages_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 13 is Enter. On a multiline box the newline is inserted after this handler
            // returns, so the queued backspace removes it.
            if (e.KeyChar == (char)13)
            {
                // Empty input, or input that is only a line break, is not sent; the box is cleared
                // and the pending newline is removed.
                if (string.IsNullOrEmpty(tbMessages.Text) || tbMessages.Text == "\r\n")
                {
                    tbMessages.Clear();
                    tbMessages.Focus();
                    SendKeys.Send("\b");
                    return;
                }

                tbMessages.Focus();
                DoSendMessage(tbMessages.Text);
                tbMessages.Clear();
                //Remove Enter after Sending Message
                SendKeys.Send("\b");
            }
        }

        /// <summary>
        /// Opens the add-contact dialog unless it disposed itself while being constructed. On OK
        /// the Add button and the notification are hidden.
        /// </summary>
        private void tsBtnAdd_Click(object sender, EventArgs e)
        {
            AddContact contact = new AddContact(RemoteUserJabberId, false, string.Empty);
            if (!contact.IsDisposed)
            {
                if (contact.ShowDialog() == DialogResult.OK)
                {
                    this.tsBtnAdd.Visible = false;
                    ShowNotification(false, "");
                }
            }
        }

        private void MessagingWindow_Load(object sender, EventArgs e)
        {
            try
            {
                //Enable/disable translation button
                if (AppController.Instance.MainWindow.languages != null && AppController.Instance.MainWindow.languages.data != null && AppController.Instance.MainWindow.languages.data.languages != null && AppController.Instance.MainWindow.languages.data.languages.Count > 0)
                {
                    // The current input language is the initial target. If no language in the list
                    // matches it, the button keeps its "Translate" text and langType is cleared
                    // below, leaving translation off.
                    langType = InputLanguage.CurrentInputLanguage.Culture.TwoLetterISOLanguageName;

                    // The "None" item, with Tag set to the empty string, lets the user turn
                    // translation off again.
                    ToolStripItem itemNone = new ToolStripMenuItem("None");
                    itemNone.Tag = "";
                    itemNone.Click += new EventHandler(tsItem_Click);
                    tsBtnLanguage.DropDown.Items.Add(itemNone);

                    ToolStripItem separator = new ToolStripSeparator();
                    tsBtnLanguage.DropDown.Items.Add(separator);

                    foreach (LangData lang in AppController.Instance.MainWindow.languages.data.languages)
                    {
                        ToolStripItem item = new ToolStripMenuItem(lang.name);
                        item.Tag = lang.language;
                        item.Click += new EventHandler(tsItem_Click);
                        tsBtnLanguage.DropDown.Items.Add(item);

                        if (lang.language == langType)
                            tsBtnLanguage.Text = lang.name;
                    }

                    if (tsBtnLanguage.Text.ToLower() == "translate")
                        langType = String.Empty;
                }
                else
                {
                    tsBtnLanguage.Visible = false;
                }

                // Shows the grey placeholder text in the empty message box.
                tbMessages_Leave(sender, EventArgs.Empty);
                
                lblTitle.Width = msgHistoryWindow.Width;
                Contact contact = new Contact(RemoteUserJabberId);
                Contact mContact = AppController.Instance.Contacts[contact.UserName];

                // For a non-contact, a matching DENY rule for this JID in the privacy list shows
                // Allow instead of Block and disables file transfer. For a contact, the IsBlocked
                // flag decides this, and blocking also disables typing and emoticons.
                if (mContact == null)
                {
                    TKPrivacyListItem item = new TKPrivacyListItem();
                    item.Action = En_Privacy_List_Action.DENY;
                    item.Type = En_Privacy_List_Type.JID;
                    item.Value = RemoteUserJabberId;

                    if (AppController.Instance.PrivacyList != null && AppController.Instance.PrivacyList.Items.Find(new PrivacyListController(item).Match) != null)
                    {
                        tsBtnAllow.Visible = true;
                        tsBtnBlock.Visible = false;
                        tsBtnFileTransfer.Enabled = false;
                    }
                    else
                    {
                        tsBtnAllow.Visible = false;
                        tsBtnBlock.Visible = true;
                    }
                }
                else
                {
                    if (mContact.IsBlocked)
                    {
                        tsBtnAllow.Visible = true;
                        tsBtnBlock.Visible = false;
                        tbMessages.Enabled = false;
                        tsBtnEmoticon.Enabled = false;
                        tsBtnFileTransfer.Enabled = false;
                    }
                    else
                    {
                        tsBtnAllow.Visible = false;
                        tsBtnBlock.Visible = true;
                    }
                    // Known contacts cannot be added again, so the Add button is hidden.
                    tsBtnAdd.Visible = false;

                    if (mContact.UserStatus == LoginState.Offline)
                    {
                        tsBtnFileTransfer.Enabled = false;
                        // Reads RemoteUserVCard.FirstName, which SetWindowStyle assigns.
                        ShowNotification(true, RemoteUserVCard.FirstName + " is offline.");
                    }

                    if (mContact.UserStatus != LoginState.Offline &&
                        mContact.UserStatus != LoginState.Online)
                    {
                        ShowNotification(true, String.Format(RemoteUserVCard.FirstName + " is currently {0}.", mContact.UserStatus.ToString().ToLower()));
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception: " + ex.Message);
                log.Error("Exception: " + ex.StackTrace);
                log.Error("Exception: " + ex.InnerException);
            }
        }

        /// <summary>
        /// Handles the language menu items. "None", compared case-insensitively, resets the button
        /// text and clears langType; any other item stores its language code from Tag.
        /// </summary>
        private void tsItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;

            if (menuItem.Text.ToLower() != "none")
            {
                tsBtnLanguage.Text = menuItem.Text;
                langType = menuItem.Tag.ToString();
            }
            else
            {
                tsBtnLanguage.Text = "Translate";
                langType = String.Empty;
            }
        }

        private void tsBtnChatHistory_Click(object sender, EventArgs e)
        {
            frmMessageHistory frmChatHistory = new frmMessageHistory();
            frmChatHistory.RemoteUser = RemoteUserJabberId;
            frmChatHistory.FullName = remoteUserVCard.FirstName;

            frmChatHistory.Show();
        }

        /// <summary>
        /// The chosen file is queued in the shared file-transfer window, which is then shown.
        /// </summary>
        private void tsBtnFileTransfer_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    FileTransferWindow frmFileTransfer = FileTransferWindow.getInstance();
                    frmFileTransfer.AddTransferRequest(RemoteUserJabberId, ofd, remoteUserVCard.FirstName);
                    frmFileTransfer.Show();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds a block rule for the remote JID, marks the cached contact blocked if one exists,
        /// disables typing, file transfer and emoticons, and refreshes the contact tree in the main
        /// window.
        /// </summary>
        private void tsBtnBlock_Click(object sender, EventArgs e)
        {
            try
            {
                PrivacyListController prvLstController = new PrivacyListController();
                prvLstController.BlockContact(RemoteUserJabberId);

                Contact mContact = AppController.Instance.Contacts[RemoteUserJabberId.UserName];
                if (mContact != null)
                    mContact.IsBlocked = true;

                tsBtnBlock.Visible = false;
                tsBtnAllow.Visible = true;
                tbMessages.Enabled = false;
                tsBtnFileTransfer.Enabled = false;
                tsBtnEmoticon.Enabled = false;

                AppController.Instance.MainWindow.UpdateContactTreeView(RemoteUserJabberId);
            }
            catch (Exception ex)
            {
                log.Error("Exception: " + ex.Message);
                log.Error("Exception: " + ex.StackTrace);
                log.Error("Exception: " + ex.InnerException);
            }
        }

        /// <summary>
        /// Removes the block. File transfer is re-enabled only for a known contact who is not
        /// offline, while typing and emoticons are always restored.
        /// </summary>
        private void tsBtnAllow_Click(object sender, EventArgs e)
        {
            try
            {
                PrivacyListController prvLstController = new PrivacyListController();
                prvLstController.UnBlockContact(RemoteUserJabberId);

                Contact mContact = AppController.Instance.Contacts[RemoteUserJabberId.UserName];
                if (mContact != null)
                {
                    mContact.IsBlocked = false;

                    if (mContact.UserStatus != LoginState.Offline)
                    { 
                        tsBtnFileTransfer.Enabled = true;
                    }
                }

                tsBtnBlock.Visible = true;
                tsBtnAllow.Visible = false;
                tbMessages.Enabled = true;
                tsBtnEmoticon.Enabled = true;

                AppController.Instance.MainWindow.UpdateContactTreeView(RemoteUserJabberId);
            }
            catch (Exception ex)
            {
                log.Error("Exception: " + ex.Message);
                log.Error("Exception: " + ex.StackTrace);
                log.Error("Exception: " + ex.InnerException);
            }
        }

        private void btnEmoticon_Click(object sender, EventArgs e)
        {
            pnlEmoticon.Visible = !pnlEmoticon.Visible;
        }

        /// <summary>
        /// Inserts the emoticon code held in the button's Tag at the caret. The new caret position
        /// is computed first, because setting Text resets it. For example, "hi" with the caret at 2
        /// and Tag ":)" becomes "hi:)" with the caret at 4.
        /// </summary>
        private void btnSmily_Click(object sender, EventArgs e)
        {
            tbMessages.Focus();

            int caretPosition = tbMessages.SelectionStart + ((Button)sender).Tag.ToString().Length;

            tbMessages.Text = tbMessages.Text.Insert(tbMessages.SelectionStart, ((Button)sender).Tag.ToString());

            tbMessages.SelectionStart = caretPosition;
        }
      
        #region DragDrop + Token Adapter

        /// <summary>
        /// Only the first dropped file is sent, and only to a known contact who is not offline. The
        /// path is wrapped in an OpenFileDialog because AddTransferRequest takes a dialog.
        /// </summary>
        private void tbMessages_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                Contact mContact = AppController.Instance.Contacts[RemoteUserJabberId.UserName];

                if (mContact != null && mContact.UserStatus != LoginState.Offline)
                {
                    string fileName = ((string[])e.Data.GetData(DataFormats.FileDrop))[0];

                    if (!String.IsNullOrEmpty(fileName))
                    {
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.FileName = fileName;

                        FileTransferWindow frmFileTransfer = FileTransferWindow.getInstance();
                        frmFileTransfer.AddTransferRequest(RemoteUserJabberId, openFileDialog, remoteUserVCard.FirstName);
                        frmFileTransfer.Show();
                    }
                }
                else
                {
                    tkMessageBox.TKShowDialog("Cannot send file while the user is offline", "Information");
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception: " + ex.Message);
                log.Error("Exception: " + ex.StackTrace);
                log.Error("Exception: " + ex.InnerException);
            }
        }

        private void tbMessages_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Only file drops get the Link effect; any other data keeps the default effect, so
                // the drop is refused.
                if (e.Data.GetData(DataFormats.FileDrop) != null)
                    e.Effect = DragDropEffects.Link;
            }
            catch (Exception ex)
            {
                log.Error("Exception: " + ex.Message);
                log.Error("Exception: " + ex.StackTrace);
                log.Error("Exception: " + ex.InnerException);
            }
        }

        #endregion

        /// <summary>
        /// Also attached to the toolbar strip and the top panel in the designer, so focus entering
        /// them hides the emoticon panel too.
        /// </summary>
        private void tbMessages_Enter(object sender, EventArgs e)
        {
            pnlEmoticon.Visible = false;

            // Clears the placeholder text that tbMessages_Leave sets. Tag is then set to the empty
            // string so that later focus changes keep what the user typed.
            if (tbMessages.Tag != ("") )
            {
                tbMessages.Text = "";
            }

            tbMessages.Font = new Font("Arial", 9, FontStyle.Regular);
            tbMessages.ForeColor = Color.Black;
            tbMessages.Tag = "";
        }

        private void MessagingWindow_Click(object sender, EventArgs e)
        {
            pnlEmoticon.Visible = false;
        }

        /// <summary>
        /// An empty box gets grey italic hint text, with Tag set to "Empty" to mark it as a
        /// placeholder rather than typed text.
        /// </summary>
        private void tbMessages_Leave(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(tbMessages.Text))
            {
                tbMessages.Font = new Font("Arial", 9, FontStyle.Italic);
                tbMessages.ForeColor = Color.Gray;
                tbMessages.Tag = "Empty";
                tbMessages.Text = "Type messages here...";
            }
        }

        /// <summary>
        /// The body div has a fixed pixel height, so it is resized to the browser's new height to
        /// keep scrolling inside the visible area.
        /// </summary>
        private void MessagingWindow_Resize(object sender, EventArgs e)
        {
            if (msgHistoryWindow.Document != null)
            {
                HtmlElementCollection divs = msgHistoryWindow.Document.Body.GetElementsByTagName("div");

                HtmlElementCollection mainDivs = divs.GetElementsByName("divMain");

                if (mainDivs != null)
                {
                    var mainDiv = mainDivs[0];

                    mainDiv.Style = string.Format("Height: {0}px; overflow:auto;", msgHistoryWindow.Height);
                }

                lblTitle.Width = msgHistoryWindow.Width;
            }
        }

        /// <summary>
        /// One-shot status line: the timer is stopped first, so statusMessage is written once per
        /// AddMessageToHistory call that restarted it.
        /// </summary>
        private void timerStatus_Tick(object sender, EventArgs e)
        {
            timerStatus.Stop();

            StringBuilder sb = new StringBuilder();
            sb.Append("<b>{0}</b>").Append("<br/><span id='placeholder'/>");

            ShowMessage(String.Format(sb.ToString(), statusMessage));
        }

        /// <summary>
        /// Fetches the remote vCard to build a company part for the profile address. The company
        /// name is URL-encoded, then every character other than a word character, @ or - becomes
        /// "-". For example, "Acme Ltd." becomes "Acme+Ltd." and then "Acme-Ltd-". Nothing happens
        /// if no vCard is returned.
        /// </summary>
        private void tsBtnCompanyProfile_Click(object sender, EventArgs e)
        {
            vCardResponse rp = VCardHandler.GetVCard(this.m_remoteUserJabberId);
            if (rp != null && rp.VCard != null)
            {
                JabberID remoteUserId = m_remoteUserJabberId;
                if (remoteUserId != null)
                {
                    String companyName = new Regex("[^\\w\\@-]", RegexOptions.IgnoreCase).Replace(HttpUtility.UrlEncode(rp.VCard.Company), "-");
                    Utility.OpenBrowser("http://www.ralvirel.com/profile_view/uid/" + remoteUserId.UserName + "/" + companyName + ".htm?referrer=tordavel");
                }
                else
                {
                    this.tkMessageBox.TKShowDialog("This is not a valid contact.", "Information", MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// Same address building as tsBtnCompanyProfile_Click, but opens the contact's sell-offer
        /// listing.
        /// </summary>
        private void tsBtnSellOffers_Click(object sender, EventArgs e)
        {
            vCardResponse rp = VCardHandler.GetVCard(this.m_remoteUserJabberId);
            if (rp != null && rp.VCard != null)
            {
                JabberID remoteUserId = m_remoteUserJabberId;
                if (remoteUserId != null)
                {
                    String companyName = new Regex("[^\\w\\@-]", RegexOptions.IgnoreCase).Replace(HttpUtility.UrlEncode(rp.VCard.Company), "-");
                    Utility.OpenBrowser("http://www.ralvirel.com/selloffer_listall/uid/" + remoteUserId.UserName + "/" + companyName + ".htm?referrer=tordavel");
                }
                else
                {
                    this.tkMessageBox.TKShowDialog("This is not a valid contact.", "Information", MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// Same address building as tsBtnCompanyProfile_Click, but opens the contact's product
        /// listing.
        /// </summary>
        private void tsBtnProducts_Click(object sender, EventArgs e)
        {
            vCardResponse rp = VCardHandler.GetVCard(this.m_remoteUserJabberId);
            if (rp != null && rp.VCard != null)
            {
                JabberID remoteUserId = m_remoteUserJabberId;
                if (remoteUserId != null)
                {
                    String companyName = new Regex("[^\\w\\@-]", RegexOptions.IgnoreCase).Replace(HttpUtility.UrlEncode(rp.VCard.Company), "-");
                    Utility.OpenBrowser("http://www.ralvirel.com/product_listall/uid/" + remoteUserId.UserName + "/" + companyName + ".htm?referrer=tordavel");
                }
                else
                {
                    this.tkMessageBox.TKShowDialog("This is not a valid contact.", "Information", MessageBoxButtons.OK);
                }
            }
        }

        private void tsBtnViewInfo_Click(object sender, EventArgs e)
        {
            ContactDetails contactDetails = new ContactDetails(RemoteUserJabberId);
            contactDetails.ShowDialog();
        }

        private void msgHistoryWindow_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Browser shortcuts are turned off in the designer, so Ctrl+C is handled here by
            // running the document's Copy command.
            if (e.KeyCode == Keys.C && e.Modifiers == Keys.Control)
            {
                msgHistoryWindow.Document.ExecCommand("Copy", false, null);
            }
        }

        /// <summary>
        /// The invite dialog receives the current CC list and remote JID; on OK the accounts it
        /// returns are announced through JoinRoomNotification.
        /// </summary>
        private void tsInviteContacts_Click(object sender, EventArgs e)
        {
            Invite inviteForm = new Invite(this.accountCCList, this.m_remoteUserJabberId);
            if (inviteForm.ShowDialog() == DialogResult.OK)
            {
                JoinRoomNotification(inviteForm.NewAccountCCList);
            }
        }

        /// <summary>
        /// Turns the conversation into a group chat. Invited accounts are merged into accountCCList
        /// without duplicate Userids, and a multicast CC notification addressed to everyone is
        /// sent. Receivers add the listed accounts in AddMessageToHistory.
        /// </summary>
        private void JoinRoomNotification(List<AccountCcInfo> newCCList)
        {
            string jid = string.Empty;

            try
            {
                // Cuts the full JID before "^web^". When the marker is absent, IndexOf returns -1
                // and Substring throws, so the catch falls back to the full JID. For example,
                // "bob@host/res^web^x" gives "bob@host/res".
                jid = m_remoteUserJabberId.FullJabberID.Substring(0, m_remoteUserJabberId.FullJabberID.IndexOf("^web^"));
            }
            catch (Exception)
            {
                jid = m_remoteUserJabberId.FullJabberID;
            }

            // If a one-to-one window is registered under that key, the entry is removed and a
            // group window is created under MessageThreadID with that window passed in.
            if (AppController.Instance.ActiveChatUsers[jid] != null)
            {
                MessagingWindow mainmw = (MessagingWindow)AppController.Instance.ActiveChatUsers[jid];
                AppController.Instance.ActiveChatUsers.Remove(jid);
                AppController.Instance.CreateGroupMessageWindow(MessageThreadID, m_remoteUserJabberId, true, true, mainmw);                
            }

            MessagePacket messagePacket = null;


            messagePacket = new MessagePacket(new JabberID(Constants.MULTICAST_SERVER), AppController.Instance.CurrentUser);
            messagePacket.RecipientId = m_remoteUserJabberId;

            messagePacket.Type = "multicast";
            messagePacket.Thread = MessageThreadID;

            AddressInfo addInfo1 = new AddressInfo();
            addInfo1.Jid = m_remoteUserJabberId;
            addInfo1.Type = AddressType.To;
            messagePacket.AddressInfoList.Add(addInfo1);

            foreach (AccountCcInfo invited in newCCList)
            {
                AccountCcInfo existingCC = accountCCList.Find(delegate (AccountCcInfo aci) { return aci.Userid == invited.Userid; });//find if user already in CC list
                if (null == existingCC)
                {
                    AccountCcInfo accInfo = new AccountCcInfo();
                    accInfo.Userid = invited.Userid;
                    accInfo.Username = invited.Username;
                    accountCCList.Add(accInfo);
                }
            }

            // Every CC account gets a Cc address here; unlike DoSendMessage, addresses already in
            // the list are not skipped.
            foreach (AccountCcInfo acc in accountCCList)
            {

                AddressInfo addInfo = new AddressInfo();
                addInfo.Jid = new JabberID(acc.Userid + Constants.SERVER_NAME + "/" + Settings.Default.Resource);
                addInfo.Type = AddressType.Cc;

                messagePacket.AddressInfoList.Add(addInfo);
            }

            String ccList = String.Empty;
            string invitedlist = string.Empty;
            // invitedlist names every account in the CC list, not only the newly invited ones, for
            // example "Ann, Bo".
            foreach (AccountCcInfo acc in accountCCList)
            {
                if (!String.IsNullOrEmpty(ccList))
                {
                    ccList += ",";
                }

                ccList = ccList + acc.Userid + ";" + acc.Username;


                if (!string.IsNullOrEmpty(invitedlist))
                {
                    invitedlist += ", ";
                }
                invitedlist += acc.Username;



            }

            if (!String.IsNullOrEmpty(ccList))
            {
                ccList += ",";
            }

            // The sender is appended last so that receivers learn the sender's id and name as a
            // participant.
            ccList = ccList + AppController.Instance.CurrentUser.UserName + ";" + AppController.Instance.Vcard.FirstName;

            // Refreshes the UI, and may rekey the registry, before the packet is sent.
            UpdateAccountCCLabel();
            
            messagePacket.AccountCCList = ccList;
            messagePacket.Subject = AppController.Instance.Vcard.FirstName;
            messagePacket.IsCCNotification = true;

            messagePacket.Body = invitedlist + " have been added in to this conversation by " + AppController.Instance.Vcard.FirstName;
            
            try
            {
                AppController.Instance.BeginSend(messagePacket);
                messagePacket.Body = "You have invited " + invitedlist + " in to this conversation.";

            }
            catch (Exception ex)
            {
                log.Error("Exception: " + ex.Message);
                log.Error("Exception: " + ex.StackTrace);
                log.Error("Exception: " + ex.InnerException);
            }
        }

        /// <summary>
        /// Tells the others that an account left. AccountCCList holds only the leaving Userid and
        /// IsCCNotification is false, which receivers handle in the leave branch of
        /// AddMessageToHistory. The leaving account gets no Cc address.
        /// </summary>
        private void LeaveRoomNotification(JabberID jid, string username)
        {
            MessagePacket messagePacket = null;

            messagePacket = new MessagePacket(new JabberID(Constants.MULTICAST_SERVER), AppController.Instance.CurrentUser
            ,username + " has left the converstation");
            messagePacket.RecipientId = m_remoteUserJabberId;

            messagePacket.Type = "multicast";
            messagePacket.Thread = MessageThreadID;
            messagePacket.AccountCCList = jid.UserName;
            messagePacket.Subject = AppController.Instance.Vcard.FirstName;
            messagePacket.IsCCNotification = false;

            AddressInfo addInfo1 = new AddressInfo();
            addInfo1.Jid = m_remoteUserJabberId;
            addInfo1.Type = AddressType.To;
            messagePacket.AddressInfoList.Add(addInfo1);

            foreach (AccountCcInfo acc in accountCCList)
            {
                AddressInfo addInfo = new AddressInfo();
                addInfo.Jid = new JabberID(acc.Userid + Constants.SERVER_NAME + "/" + Settings.Default.Resource);
                addInfo.Type = AddressType.Cc;
                if (acc.Userid != jid.UserName)
                {
                    messagePacket.AddressInfoList.Add(addInfo);
                }
            }

            try
            {
                AppController.Instance.BeginSend(messagePacket);
                // The notice is drawn locally only after BeginSend returns; if sending throws, it
                // is not shown.
                AddMessageToHistory(messagePacket);
            }
            catch (Exception ex)
            {
                log.Error("Exception: " + ex.Message);
                log.Error("Exception: " + ex.StackTrace);
                log.Error("Exception: " + ex.InnerException);
            }
        }

        private void MessagingWindow_FormClosing(object sender, FormClosingEventArgs e)
        {

        }

        /// <summary>
        /// Shows or hides the emoticon panel; tbMessages_Enter and MessagingWindow_Click hide it
        /// again.
        /// </summary>
        private void tsBtnEmoticon_Click(object sender, EventArgs e)
        {
            pnlEmoticon.Visible = !pnlEmoticon.Visible;
        }
    }
}
