namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	using Raldatro.DrareTro.Base;

	/// <summary>
	/// This class will handle requests for a room Admin list.
	/// </summary>
	/// <example>
	/// Example code:
	/// <code>
	/// AdminListRequest request = new AdminListRequest(roomJID);
	/// AdminResultResponse response = (AdminResultResponse)iqFactory.Send(request, 20000);
	/// </code>
	/// </example>
	public class AdminListRequest : AdminGetRequest
	{
		/// <overload>Constructors for the AdminListRequest class</overload>
		/// <summary>
		/// Constructor that initializes needed values
		/// </summary>
		public AdminListRequest()
		{
			// The one admin-affiliation item makes this an admin query that asks for the room's
			// admin list.
			AdminItem item = new AdminItem();
			item.Affiliation = MUCAffiliationEnum.admin;

			this.Items.Add(item);
		}

		/// <summary>
		/// Constructor that initializes needed values
		/// </summary>
		public AdminListRequest(JabberID toJID)
			: this()
		{

			// Set after this() runs, so the admin item is already in place.
			To = toJID;
		}
	}
}
