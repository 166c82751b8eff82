using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ {
	//// <summary>
	//// XEP-0045: Multi-user Chat protocol (http://www.xmpp.org/extensions/xep-0045.html)
	//// The packet represents a request to ban an affiliate from a multi user chat
	//// </summary>	
	public class BanAffiliateRequest : ChangeAffiliationRequest {
		/// <summary>
		/// A ban is a change of affiliation to outcast. Every constructor and AddItemToBan pass
		/// MUCAffiliationEnum.outcast to the base.
		/// </summary>
		public BanAffiliateRequest() {
		}

		public BanAffiliateRequest(JabberID jidToBan, string reason, JabberID toJID) :
			base(jidToBan, MUCAffiliationEnum.outcast, reason, toJID) {
		}

		public BanAffiliateRequest(JabberIDCollection jidsToBan, string reason, JabberID toJID) :
			base(jidsToBan, MUCAffiliationEnum.outcast, reason, toJID) {
		}

		public void AddItemToBan(JabberID jidToBan, string reason) {
			AddItemToChange(jidToBan, MUCAffiliationEnum.outcast, reason);
		}
	}
}
