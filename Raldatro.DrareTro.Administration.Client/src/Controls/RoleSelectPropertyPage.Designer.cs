using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


using Raldatro.DrareTro.Administration.Roles;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
	public partial class RoleSelectPropertyPage : PropertyControl
	{
		private IContainer components;
		private ListBox RolesListBox;
		private Button NewRoleButton;

		private RoleFactory _roleFactory = null;
		private Roles.Roles _roles = null;

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion


		private void InitializeComponent()
		{
			this.RolesListBox = new System.Windows.Forms.ListBox();
			this.NewRoleButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// RolesListBox
			// 
			this.RolesListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.RolesListBox.FormattingEnabled = true;
			this.RolesListBox.Location = new System.Drawing.Point(0, 0);
			this.RolesListBox.Name = "RolesListBox";
			this.RolesListBox.Size = new System.Drawing.Size(280, 108);
			this.RolesListBox.Sorted = true;
			this.RolesListBox.TabIndex = 0;
			// 
			// NewRoleButton
			// 
			this.NewRoleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.NewRoleButton.Location = new System.Drawing.Point(3, 118);
			this.NewRoleButton.Name = "NewRoleButton";
			this.NewRoleButton.Size = new System.Drawing.Size(85, 23);
			this.NewRoleButton.TabIndex = 2;
			this.NewRoleButton.Text = "&New Role...";
			this.NewRoleButton.UseVisualStyleBackColor = true;
			this.NewRoleButton.Click += new System.EventHandler(this.NewRoleButton_Click);
			// 
			// RoleSelectPropertyPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.NewRoleButton);
			this.Controls.Add(this.RolesListBox);
			this.MinimumSize = new System.Drawing.Size(0, 0);
			this.Name = "RoleSelectPropertyPage";
			this.Size = new System.Drawing.Size(280, 144);
			this.ResumeLayout(false);
		}
	}
}
