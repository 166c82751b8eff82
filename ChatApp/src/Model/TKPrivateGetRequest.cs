using System;
using System.Collections.Generic;
using System.Xml;
using ChatApp.Controllers;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace ChatApp.Model
{
    /// <summary>
    /// The server's answer to a privacy list request: the items of the list.
    /// </summary>
    public class TKPrivateGetRequest : IQResultPacket
    {
        public const string PRIVACY_NS = "jabber:iq:privacy";
        private List<TKPrivacyListItem> items = new List<TKPrivacyListItem>();

        public TKPrivateGetRequest() : base(PRIVACY_NS)
        {
        }

        public List<TKPrivacyListItem> Items
        {
            get { return items; }
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            items.Clear();
            XmlElement query = properties["iq"] == null ? null : properties["iq"]["query", PRIVACY_NS];
            XmlElement list = query == null ? null : query["list", PRIVACY_NS];
            if (list == null)
                return;
            foreach (XmlNode node in list.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null || element.LocalName != "item" || element.GetAttribute("type") != "jid")
                    continue;
                TKPrivacyListItem item = new TKPrivacyListItem();
                item.Type = En_Privacy_List_Type.JID;
                item.Value = new JabberID(element.GetAttribute("value"));
                item.Action = element.GetAttribute("action") == "deny" ? En_Privacy_List_Action.DENY : En_Privacy_List_Action.ALLOW;
                items.Add(item);
            }
        }
    }
}
