/*
 * Shows the roles of one user and lets an administrator add or remove them, editing the user's
 * Roles collection in memory alongside the list box. The user object passed in becomes the page's
 * DataSource, and the User property reads it back. OnDataBind sets the button states from the
 * UserFactory permission flags and fills the list when roles may be enumerated. The Add and Remove
 * handlers recheck the same flags before acting and keep the list and the collection in step.
 * Failures are reported through MessageHandler.ShowError instead of propagating.
 */
using System;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.Users;
using Raldatro.DrareTro.Administration.Roles;
using Raldatro.DrareTro.Administration.Client.Forms;

using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// This control is for the roles that one belongs to.
    /// </summary>
    public partial class UserRolesPropertyPage : PropertyControl
    {

        private UserFactory _userFactory = null;

        public UserRolesPropertyPage(Session connection, User user) : this(new UserFactory(connection), user)
        {
        }

        public UserRolesPropertyPage(UserFactory userFactory, User user) : base(PropertyTypes.UserRoles)
        {
            _userFactory = userFactory;

            // This is set before InitializeComponent, and the User property depends on DataSource
            // holding a User.
            this.DataSource = user;
            this.Title = "Member Of";
            InitializeComponent();
        }

        public UserFactory UserFactory
		{
			get
			{
				return _userFactory;
			}
			set
			{
				_userFactory = value;
			}
		}

		/// <summary>
		/// gets a <see cref="User">user</see> objects data.
		/// </summary>
		public User User
        {
            get
            {
                return (User)this.DataSource;
            }
        }


        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);

            try
            {
                // A failure here is reported but does not stop the list from being filled below.
                this.AddRoleButton.Enabled = this.UserFactory.CanAddRolesToUser;
                this.RemoveRoleButton.Enabled = this.UserFactory.CanDeleteRolesFromUser;
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to determine security.", ex);
            }

            try
            {
                // Without enumeration rights the list keeps whatever it held, and the button
                // states from the block above stand.
                if (this.UserFactory.CanEnumerateUserRoles)
                {
                    // Add user roles
                    this.UserRolesListBox.Items.Clear();
                    // BeginUpdate, with EndUpdate in the finally block, suspends redrawing while
                    // items are added and restores it even if reading User.Roles throws.
                    this.UserRolesListBox.BeginUpdate();

                    try
                    {
                        foreach (Role role in this.User.Roles)
                            this.UserRolesListBox.Items.Add(role);

                    }
                    finally
                    {
                        this.UserRolesListBox.EndUpdate();
                    }

                    // Remove is available only when at least one role is listed and delete rights
                    // are held. For example, a user with no roles disables the button even for an
                    // administrator who has those rights.
                    this.RemoveRoleButton.Enabled = this.UserRolesListBox.Items.Count > 0 && this.UserFactory.CanDeleteRolesFromUser;
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to update user.", ex);
            }
        }

        #region Event Handlers

        private void AddRoleButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (!this.UserFactory.CanAddRolesToUser)
                {
                    MessageBox.Show("You are not authorized to add roles to a user.", "Security Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);

                    return;
                }

                // Role selection uses a dialog built from the factory's connection, not from this
                // page's factory.
                using (PropertyDialog dlg =
                    PropertyDialog.GetRoleSelectProperties(this.UserFactory.XMPPConnection))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        foreach (Role role in (Roles.Roles)dlg.GetPage(PropertyTypes.UserRoles).DataSource)
                        {
                            // Roles the user already holds are skipped, so choosing an existing
                            // role adds no duplicate to either the collection or the list.
                            if (!this.User.Roles.Contains(role))
                            {
                                this.User.Roles.Add(role);
                                this.UserRolesListBox.Items.Add(role);
                            }
                        }

                        this.RemoveRoleButton.Enabled = this.UserRolesListBox.Items.Count > 0 && this.UserFactory.CanDeleteRolesFromUser;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to add roles.", ex);
            }
        }

        private void RemoveRoleButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (!this.UserFactory.CanDeleteRolesFromUser)
                {
                    MessageBox.Show("You are not authorized to delete roles from a user", "Security Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);

                    return;
                }

                // Only Yes proceeds; No and Cancel both leave the roles unchanged.
                if (MessageBox.Show("Are you sure you want to delete the selected roles?", "Roles Confirm",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The selected items are copied first because removing from Items while
                    // enumerating SelectedItems would change the collection being iterated.
                    System.Collections.Generic.List<Role> rolesToRemove = new System.Collections.Generic.List<Role>();

                    // Remove selected items from role collection and display
                    foreach (Role role in this.UserRolesListBox.SelectedItems)
                    {
                        // The user's collection is changed in memory here; nothing in this handler
                        // saves it.
                        User.Roles.Remove(role);
                        rolesToRemove.Add(role);
                    }

                    // Remove selected items from GUI
                    foreach (Role role in rolesToRemove)
                    {
                        this.UserRolesListBox.Items.Remove(role);
                    }

                    this.RemoveRoleButton.Enabled = this.UserRolesListBox.Items.Count > 0 && this.UserFactory.CanDeleteRolesFromUser;
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to remove roles.", ex);
            }
        }

        #endregion
    }
}
