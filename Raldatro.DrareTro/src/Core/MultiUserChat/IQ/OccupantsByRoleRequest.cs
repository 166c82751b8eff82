using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ	
{
	/// <summary>
	/// Class to request information about MUC participants in
	/// a given role.
	/// </summary>
	public class OccupantsByRoleRequest : AdminGetRequest
	{
		/// <summary>
		/// Creates a new instance of the OccupantsByRoleRequest class.
		/// </summary>
		public OccupantsByRoleRequest()
		{
		}

		/// <summary>
		/// Creates a new instance of the OccupantsByRoleRequest class.
		/// </summary>
		/// <param name="toJID">The MUC JabberID to ask.</param>
		public OccupantsByRoleRequest(
			JabberID toJID):
			base(toJID)
		{
		}

		/// <summary>
		/// Creates a new instance of the OccupantsByRoleRequest class.
		/// </summary>
		/// <param name="toJID">The MUC JabberID to ask.</param>
		/// <param name="roleToGet">The role to retrieve information
		/// about.</param>
		public OccupantsByRoleRequest(
			JabberID toJID, 
			MUCRoleEnum roleToGet):
			base(toJID)
		{
			// The role becomes one admin item; further roles can be added with AddRoleToGet.
			AddRoleToGet(roleToGet);
		}

		/// <summary>
		/// Adds the type of occupant to request.
		/// </summary>
		/// <param name="roleToGet">The type of role to ask about.</param>
		public void AddRoleToGet(MUCRoleEnum roleToGet)
		{
			// Each call appends a new item, so calling twice with the same role sends it twice.
			AdminItem item = new AdminItem();
			item.Role = roleToGet;
			Items.Add(item);
		}
	}
}
