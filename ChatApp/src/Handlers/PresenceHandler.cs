using System.Windows.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.Presence;

namespace ChatApp.Handlers
{
    /// <summary>
    /// Keeps the contacts' states from their presence and answers subscription requests.
    /// </summary>
    public class PresenceHandler
    {
        public void OnAvailable(Packet p)
        {
            AvailableRequest presence = (AvailableRequest)p;
            // Away and XA both map to Away and DND maps to Busy. Any other Show value, including
            // none, counts as Online.
            LoginState state = presence.Show == AvailableRequest.ShowValuesEnum.Away || presence.Show == AvailableRequest.ShowValuesEnum.XA ? LoginState.Away
                : presence.Show == AvailableRequest.ShowValuesEnum.DND ? LoginState.Busy : LoginState.Online;
            Update(presence.From, state, presence.Status);
        }

        public void OnUnavailable(Packet p)
        {
            Update(p.From, LoginState.Offline, null);
        }

        public void OnSubscribe(Packet p)
        {
            JabberID from = p.From;
            AppController controller = AppController.Instance;
            // The dialog and the contact list belong to the main window's thread, so the work is
            // posted there. This handler returns before the user answers.
            controller.MainWindow.BeginInvoke(new MethodInvoker(delegate
            {
                TKMessageBox box = new TKMessageBox();
                if (box.TKShowDialog(from.UserName + " wants to add you to the contact list. Allow?", "Contact request", MessageBoxButtons.YesNo) != DialogResult.Yes)
                    return;
                controller.BeginSend(new SubscribedResponse(from.BareJID));
                // Only a sender not yet in Contacts is added to the roster and asked to subscribe
                // back. A known contact just gets the approval.
                if (controller.Contacts[from.UserName] == null)
                {
                    controller.SessionManager.Send(new RosterAdd(from.BareJID, from.UserName));
                    controller.BeginSend(new SubscribeRequest(from.BareJID, controller.CurrentUser));
                    controller.Contacts.Add(new Contact(from.BareJID));
                    controller.MainWindow.LoadContacts();
                }
            }));
        }

        private void Update(JabberID from, LoginState state, string status)
        {
            AppController controller = AppController.Instance;
            // Presence without a sender, or from our own account, is ignored. So is presence from
            // anyone not in Contacts.
            if (from == null || from.UserName == controller.CurrentUser.UserName)
                return;
            Contact contact = controller.Contacts[from.UserName];
            if (contact == null)
                return;
            // The state is written on the calling thread before the refresh is posted, so the tree
            // view reads the new values.
            contact.UserStatus = state;
            contact.StatusMessage = status;
            controller.MainWindow.BeginInvoke(new MethodInvoker(delegate
            {
                controller.MainWindow.UpdateContactTreeView(from);
                // Chat windows are keyed by the full JID including resource, so presence from
                // another resource finds no window.
                MessagingWindow window = (MessagingWindow)controller.ActiveChatUsers[from.FullJabberID];
                if (window != null)
                    window.SetMessage(state);
            }));
        }
    }
}
