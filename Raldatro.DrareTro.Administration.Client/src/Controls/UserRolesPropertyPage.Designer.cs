using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
	public partial class UserRolesPropertyPage : PropertyControl
	{
		private IContainer components;
		private Button AddRoleButton;
		private Button RemoveRoleButton;
		private ListBox UserRolesListBox;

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
			this.AddRoleButton = new System.Windows.Forms.Button();
			this.RemoveRoleButton = new System.Windows.Forms.Button();
			this.UserRolesListBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// AddRoleButton
			// 
			this.AddRoleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.AddRoleButton.Location = new System.Drawing.Point(3, 304);
			this.AddRoleButton.Name = "AddRoleButton";
			this.AddRoleButton.Size = new System.Drawing.Size(75, 23);
			this.AddRoleButton.TabIndex = 2;
			this.AddRoleButton.Text = "A&dd...";
			this.AddRoleButton.UseVisualStyleBackColor = true;
			this.AddRoleButton.Click += new System.EventHandler(this.AddRoleButton_Click);
			// 
			// RemoveRoleButton
			// 
			this.RemoveRoleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.RemoveRoleButton.Location = new System.Drawing.Point(84, 304);
			this.RemoveRoleButton.Name = "RemoveRoleButton";
			this.RemoveRoleButton.Size = new System.Drawing.Size(75, 23);
			this.RemoveRoleButton.TabIndex = 3;
			this.RemoveRoleButton.Text = "&Remove";
			this.RemoveRoleButton.UseVisualStyleBackColor = true;
			this.RemoveRoleButton.Click += new System.EventHandler(this.RemoveRoleButton_Click);
			// 
			// UserRolesListBox
			// 
			this.UserRolesListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.UserRolesListBox.FormattingEnabled = true;
			this.UserRolesListBox.Location = new System.Drawing.Point(0, 0);
			this.UserRolesListBox.Name = "UserRolesListBox";
			this.UserRolesListBox.Size = new System.Drawing.Size(320, 290);
			this.UserRolesListBox.Sorted = true;
			this.UserRolesListBox.TabIndex = 4;
			// 
			// UserRolesPropertyPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.UserRolesListBox);
			this.Controls.Add(this.RemoveRoleButton);
			this.Controls.Add(this.AddRoleButton);
			this.MinimumSize = new System.Drawing.Size(0, 0);
			this.Name = "UserRolesPropertyPage";
			this.Size = new System.Drawing.Size(320, 330);
			this.ResumeLayout(false);
		}
	}
}
