/*
 * Builds XMPP privacy-list IQ stanzas as raw XML, loads them into a GenericIQPacket and sends them
 * through the application's session manager. RequestBlockList asks for the list named "default"
 * and casts the reply to TKPrivateGetRequest; SetDefaultPrivacyList marks that list active and
 * discards the reply.
 */
using System;
using System.Linq;
using ChatApp.Model;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace ChatApp.Controllers
{
    public class CustomRequests
    {
        public static TKPrivateGetRequest RequestBlockList(JabberID jid) {

            String Query = "<iq from=\"{0}\" type=\"get\" id=\"getlist2\" xmlns=\"jabber:iq:privacy\"><query xmlns=\"jabber:iq:privacy\"><list name=\"default\"/></query></iq>";
            GenericIQPacket iq = new GenericIQPacket();
            // The {0} placeholder is filled with the bare JID, so the request never carries a
            // resource part.
            iq.LoadXML(String.Format(Query, jid.BareJID.ToBareString()));
            return (TKPrivateGetRequest)SendRequest(iq);
        }

        public static void SetDefaultPrivacyList()
        {

            GenericIQPacket iq = new GenericIQPacket();
            iq.LoadXML("<iq from ='" + AppController.Instance.CurrentUser.FullJabberID + "' type='set'><query xmlns='jabber:iq:privacy'><active name='default'/></query></iq>");
            SendRequest(iq);
        }

        /// <summary>
        /// Shared by both requests; the result is whatever SessionManager.Send returns for the IQ.
        /// </summary>
        private static object SendRequest(GenericIQPacket iq)
        {
            return AppController.Instance.SessionManager.Send(iq);
        }
 
    }
}
