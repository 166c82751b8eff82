using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	/// <summary>
	/// This serves as the base class for all classes that derive from managed roster item.
	/// </summary>
    public abstract class ManagedRosterItem
    {
		/// <summary>
		/// Item represents a group. Together with UserItem and RoleItem, these are the three item
		/// type values.
		/// </summary>
		public const string GroupItem = "group";

		/// <summary>
		/// Item represents a user.
		/// </summary>
		public const string UserItem = "user";

		/// <summary>
		/// Item represents a role.
		/// </summary>
		public const string RoleItem = "role";

		/// <summary>
		/// Name of the GroupType parameter
		/// </summary>
		public const string GroupTypePackage = "grouptype";

		/// <summary>
		/// Name of the parameter carrying the managed roster item's ID.
		/// </summary>
		public const string ManagedRosterItemIDPackage = "groupitemid";

		/// <summary>
		/// Name of the parameter carrying a child group's JabberID.
		/// </summary>
		public const string ChildGroupJIDPackage = "childgroupjid";

		/// <summary>
		/// Name of the parameter carrying a child group's role.
		/// </summary>
		public const string ChildGroupRolePackage = "childgrouprole";

        /// <summary>
        /// Jabber identification for the item.
        /// </summary>
        private JabberID _jid;
        private int _id;

        public int ID
        {
            get { return _id; }
        }

        public void SetID(int id)
        {
            _id = id;
        }
	    
        /// <summary>
		/// Create a ManagedRosterItem with the specified JabberID.
		/// </summary>
		/// <param name="aJID">A Jabber identification.</param>
		public ManagedRosterItem(JabberID aJID)
        {
			// A new item, which the server does not have yet.
			_jid = aJID;
			_id = NewOrUpdatedPackets.NEW_ITEM;
		}

		/// <summary>
        /// JabberID for the item
		/// </summary>
		public JabberID JID 
		{
		    get 
			{ 
				return _jid;
			}
		}
	}
}
