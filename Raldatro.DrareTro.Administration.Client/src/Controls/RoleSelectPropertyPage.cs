/*
 * Lists the security roles returned by RoleFactory.GetSecurityRoles and lets the user pick several
 * of them. Reading DataSource turns the current list selection into a Roles collection. The page
 * framework's OnGetData fills _roles, and OnDataBind then copies it into the list box, so data
 * must be fetched before binding. The New Role button opens a role dialog and appends the role
 * that dialog produces.
 */
using System;
using System.Windows.Forms;

using Raldatro.DrareTro.Administration.Roles;
using Raldatro.DrareTro.Administration.Client;
using Raldatro.DrareTro.Administration.Client.Forms;

using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// This control is for selecting role(s).
    /// </summary>
    public partial class RoleSelectPropertyPage : PropertyControl
    {
        public RoleSelectPropertyPage(Session connection) : this(new RoleFactory(connection))
        {
        }

        public RoleSelectPropertyPage(RoleFactory roleFactory)
            : base(PropertyTypes.UserRoles)
        {
            _roleFactory = roleFactory;

            this.Title = "General";

            InitializeComponent();
        }


        protected override void OnLoad(EventArgs e)
        {
            // The button is enabled only when the factory reports that the caller may create
            // roles.
            this.NewRoleButton.Enabled = this._roleFactory.CanCreateRole;

            base.OnLoad(e);
        }

		public RoleFactory RoleFactory
		{
			get
			{
				return _roleFactory;
			}
			set
			{
				_roleFactory = value;
			}
		}

        #region PropertyControl Members

        public override object DataSource
        {
            get
            {
                // One Roles instance is reused and rebuilt on every read, so each read matches the
                // selection at that moment; with nothing selected it comes back empty.
                if (base.DataSource == null)
                    base.DataSource = new Roles.Roles();

                ((Roles.Roles)base.DataSource).Clear();

                foreach (Role role in this.RolesListBox.SelectedItems)
                    ((Roles.Roles)base.DataSource).Add(role);

                return base.DataSource;
            }
        }

        #endregion

        /// <summary>
        /// gets a <see cref="Roles">list of roles</see> selected by the user.
        /// </summary>
        public Roles.Roles SelectedRoles
        {
            get { return (Roles.Roles)this.DataSource; }
        }

        #region PropertyControl Data Methods

        protected override void OnGetData(EventArgs e)
        {
            base.OnGetData(e);

            _roles = this.RoleFactory.GetSecurityRoles();
        }

        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);

            this.RolesListBox.Items.Clear();

            // Depends on OnGetData having set _roles. The list box is sorted, so display order
            // follows each item's text, not the factory's order.
            foreach (Role role in _roles)
                this.RolesListBox.Items.Add(role);
        }

        #endregion

        #region Event Handlers

        private void NewRoleButton_Click(object sender, EventArgs e)
        {
            using (PropertyDialog dlg = PropertyDialog.GetRoleProperties(this.RoleFactory))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The new role is added to the list but not selected, so it is not part of
                    // DataSource until the user selects it.
                    this.RolesListBox.Items.Add((Role)dlg.GetPage(PropertyTypes.Role).DataSource);
                }
            }
        }

        #endregion

    }
}
