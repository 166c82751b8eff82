using System.Text;
using System.Security;
using ChatApp.Model;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace ChatApp.Controllers
{
    /// <summary>
    /// Blocks and allows contacts through the user's "default" privacy list (XEP-0016).
    /// </summary>
    public class PrivacyListController
    {
        /// <summary>
        /// Set only by the second constructor; Match reads it.
        /// </summary>
        private readonly TKPrivacyListItem item;

        public PrivacyListController()
        {
        }

        public PrivacyListController(TKPrivacyListItem item)
        {
            this.item = item;
        }

        /// <summary>
        /// Predicate: true for a list entry of the same type, action and bare Jabber ID as the item given.
        /// </summary>
        public bool Match(TKPrivacyListItem other)
        {
            // Bare JIDs are compared, so resources never keep two entries apart.
            return other.Type == item.Type && other.Action == item.Action && other.Value.ToBareString() == item.Value.ToBareString();
        }

        /// <summary>
        /// Reads the default list from the server; an empty list when it has none.
        /// </summary>
        public TKPrivateGetRequest GetPrivacyList()
        {
            GenericIQPacket iq = new GenericIQPacket();
            iq.LoadXML("<iq type='get' id='getlist2'><query xmlns='jabber:iq:privacy'><list name='default'/></query></iq>");
            Packet response = AppController.Instance.SessionManager.Send(iq);
            TKPrivateGetRequest list = new TKPrivateGetRequest();
            // An error reply or no reply gives an empty list, not null.
            if (response != null && !response.IsErrorPacket)
                list.LoadXML(response.GetXML());
            return list;
        }

        public void BlockContact(JabberID jid)
        {
            Update(jid, true);
        }

        public void UnBlockContact(JabberID jid)
        {
            Update(jid, false);
        }

        private void Update(JabberID jid, bool block)
        {
            AppController controller = AppController.Instance;
            if (controller.PrivacyList == null)
                controller.PrivacyList = GetPrivacyList();
            TKPrivacyListItem entry = new TKPrivacyListItem();
            entry.Type = En_Privacy_List_Type.JID;
            entry.Action = En_Privacy_List_Action.DENY;
            entry.Value = jid.BareJID;
            // Every matching DENY entry is dropped first. Blocking twice therefore leaves one
            // entry, and unblocking removes them all.
            controller.PrivacyList.Items.RemoveAll(new PrivacyListController(entry).Match);
            if (block)
                controller.PrivacyList.Items.Add(entry);

            // The whole list is sent again, numbered from 1 in list order and closed by an
            // allow-all rule. Two entries give orders 1, 2 and 3.
            StringBuilder sb = new StringBuilder("<iq type='set' id='setlist1'><query xmlns='jabber:iq:privacy'><list name='default'>");
            int order = 1;
            foreach (TKPrivacyListItem listItem in controller.PrivacyList.Items)
            {
                // Every entry is written as a JID rule, whatever its type. Escape keeps a quote in
                // the JID from breaking the single-quoted attribute.
                sb.AppendFormat("<item type='jid' value='{0}' action='{1}' order='{2}'/>", SecurityElement.Escape(listItem.Value.ToBareString()), listItem.Action == En_Privacy_List_Action.DENY ? "deny" : "allow", order++);
            }
            sb.Append("<item action='allow' order='" + order + "'/></list></query></iq>");
            GenericIQPacket iq = new GenericIQPacket();
            iq.LoadXML(sb.ToString());
            // The reply is not checked; the local list already holds the change.
            controller.SessionManager.Send(iq);
            CustomRequests.SetDefaultPrivacyList();
        }
    }
}
