using System;
using System.Drawing;
using System.Windows.Forms;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Administration.Roles;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Creates a role from its name and description; the created role becomes the page's
    /// DataSource.
    /// </summary>
    public class RolePropertyPage : PropertyControl
    {
        private RoleFactory _roleFactory;
        internal TextBox NameTextBox = new TextBox();
        internal TextBox DescriptionTextBox = new TextBox { Multiline = true };

        public RolePropertyPage(Session connection) : this(new RoleFactory(connection)) { }

        public RolePropertyPage(RoleFactory roleFactory) : base(PropertyTypes.Role)
        {
            _roleFactory = roleFactory;
            NameTextBox.SetBounds(105, 12, 270, 22);
            DescriptionTextBox.SetBounds(105, 42, 270, 80);
            Controls.AddRange(new Control[] {
                new Label { Text = "Name:", Bounds = new Rectangle(12, 15, 90, 20) },
                new Label { Text = "Description:", Bounds = new Rectangle(12, 45, 90, 20) },
                NameTextBox, DescriptionTextBox });
        }

        public override bool IsValid
        {
            get
            {
                // A blank or whitespace-only name fails before the base checks run. Every read of
                // IsValid with a blank name shows the message box.
                if (NameTextBox.Text.Trim().Length == 0)
                {
                    MessageBox.Show(this, "Please enter the role's name.", "Role Properties");
                    return false;
                }
                return base.IsValid;
            }
        }

        public override void OnApply()
        {
            // The role is created only once. After that DataSource holds it, so later applies
            // create nothing.
            if (DataSource == null)
                DataSource = _roleFactory.CreateRole(NameTextBox.Text.Trim(), DescriptionTextBox.Text);
        }
    }
}
