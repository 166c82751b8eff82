using System;
using System.Windows.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Administration.MultiUserChat;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Lists a room's occupants and changes the role or affiliation of the selected ones.
    /// </summary>
    public class MUCOccupantEditor : AdminUserControlBase
    {
        private MultiUserChatRoom _room;
        private AdminItemCollection _occupants;
        internal ListView OccupantsListView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public MUCOccupantEditor()
        {
            OccupantsListView.Columns.Add("Jabber ID", 180);
            OccupantsListView.Columns.Add("Nickname", 100);
            OccupantsListView.Columns.Add("Role", 90);
            Controls.Add(OccupantsListView);
        }

        public void Bind(MultiUserChatRoom room)
        {
            _room = room;
            // OnGetData fetches the occupants and OnDataBind then fills the list.
            DataBindAsync(true);
        }

        protected override void OnGetData(EventArgs e)
        {
            base.OnGetData(e);
            // Bind must set _room before any data is fetched, because _room is dereferenced here.
            _occupants = _room.GetOccupants();
        }

        protected override void OnDataBind(EventArgs e)
        {
            // The list view may only be changed on the UI thread, so an off-thread call is re-run
            // there.
            if (InvokeRequired)
            {
                Invoke(new EmptyDelegate(delegate { OnDataBind(e); }));
                return;
            }
            base.OnDataBind(e);
            OccupantsListView.Items.Clear();
            foreach (AdminItem item in _occupants)
                OccupantsListView.Items.Add(new ListViewItem(new string[] {
                    Convert.ToString(item.ItemJID), item.NickName, item.Role.ToString() }) { Tag = item });
        }

        /// <summary>
        /// Returns the JIDs of the selected rows, or an empty collection when nothing is selected.
        /// </summary>
        private JabberIDCollection selectedJabberIDs()
        {
            JabberIDCollection jids = new JabberIDCollection();
            foreach (ListViewItem item in OccupantsListView.SelectedItems)
                jids.Add(((AdminItem)item.Tag).ItemJID);
            return jids;
        }

        public void ChangeRole(MUCRoleEnum newRole)
        {
            try
            {
                // A role is changed by nickname, which the room takes from each JID's resource.
                JabberIDCollection occupants = new JabberIDCollection();
                foreach (ListViewItem item in OccupantsListView.SelectedItems)
                    occupants.Add(new JabberID(_room.RoomJID.UserName, _room.RoomJID.Server, ((AdminItem)item.Tag).NickName));
                _room.ChangeRole(newRole, occupants);
            }
            catch (Exception x)
            {
                MessageHandler.ShowError("Unable to change the role of the selected occupant(s) to " + newRole, x);
            }
            // The list is reloaded whether the change succeeded or failed, so it shows what the
            // room now reports.
            DataBindAsync(true);
        }

        public void ChangeAffiliation(MUCAffiliationEnum newAffiliation)
        {
            try
            {
                _room.ChangeAffiliation(newAffiliation, selectedJabberIDs());
            }
            catch (Exception x)
            {
                MessageHandler.ShowError("Unable to change the affiliation of the selected occupant(s) to " + newAffiliation, x);
            }
            DataBindAsync(true);
        }
    }
}
