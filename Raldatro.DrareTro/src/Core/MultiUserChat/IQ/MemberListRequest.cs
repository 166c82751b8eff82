using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	/// <summary>
	/// Requests the list of items with the member affiliation.
	/// </summary>
	public class MemberListRequest : AdminGetRequest
	{
		/// <summary>
		/// Creates a new MemberListRequest
		/// </summary>
		public MemberListRequest()
		{
			// The base request sends whatever is in Items, so this one item with member
			// affiliation is what asks for the member list.
			AdminItem item = new AdminItem();
			item.Affiliation = MUCAffiliationEnum.member;
			this.Items.Add(item);
		}

		/// <summary>
		/// Creates a new MemberListRequest
		/// </summary>
		/// <param name="toJID">The JabberID to send the request to.</param>
		public MemberListRequest(JabberID toJID) : this()
		{
			// The target is set after this() has added the item, and the item list is left
			// unchanged.
			this.To = toJID;
		}
	}
}
