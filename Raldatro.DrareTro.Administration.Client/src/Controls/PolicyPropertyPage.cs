using System;
using System.Windows.Forms;

using Raldatro.DrareTro.Administration.Policies;
using Raldatro.DrareTro.Administration.Roles;

using Raldatro.DrareTro.Administration.Client.Forms;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
	/// <summary>
	///  PolicyPropertyPage.
	/// </summary>
	public class PolicyPropertyPage : PropertyControl
	{
		#region Controls
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListBox GroupListBox;
		private System.Windows.Forms.Button AddGroupButton;
		private System.Windows.Forms.Button RemoveGroupButton;
		private System.Windows.Forms.Label DescriptionLabel;
		private System.Windows.Forms.PictureBox PolicyPictureBox;
		#endregion

		#region Private Fields

		private RoleFactory _roleFactory;

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolicyPropertyPage));
			this.GroupListBox = new System.Windows.Forms.ListBox();
			this.AddGroupButton = new System.Windows.Forms.Button();
			this.RemoveGroupButton = new System.Windows.Forms.Button();
			this.DescriptionLabel = new System.Windows.Forms.Label();
			this.PolicyPictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.PolicyPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// GroupListBox
			// 
			this.GroupListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupListBox.FormattingEnabled = true;
			this.GroupListBox.Location = new System.Drawing.Point(3, 68);
			this.GroupListBox.Name = "GroupListBox";
			this.GroupListBox.Size = new System.Drawing.Size(354, 277);
			this.GroupListBox.TabIndex = 0;
			// 
			// AddGroupButton
			// 
			this.AddGroupButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.AddGroupButton.Location = new System.Drawing.Point(3, 351);
			this.AddGroupButton.Name = "AddGroupButton";
			this.AddGroupButton.Size = new System.Drawing.Size(75, 23);
			this.AddGroupButton.TabIndex = 1;
			this.AddGroupButton.Text = "&Add";
			this.AddGroupButton.UseVisualStyleBackColor = true;
			this.AddGroupButton.Click += new System.EventHandler(this.AddGroupButton_Click);
			// 
			// RemoveGroupButton
			// 
			this.RemoveGroupButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.RemoveGroupButton.Location = new System.Drawing.Point(84, 351);
			this.RemoveGroupButton.Name = "RemoveGroupButton";
			this.RemoveGroupButton.Size = new System.Drawing.Size(75, 23);
			this.RemoveGroupButton.TabIndex = 2;
			this.RemoveGroupButton.Text = "&Remove";
			this.RemoveGroupButton.UseVisualStyleBackColor = true;
			this.RemoveGroupButton.Click += new System.EventHandler(this.RemoveGroupButton_Click);
			// 
			// DescriptionLabel
			// 
			this.DescriptionLabel.AutoSize = true;
			this.DescriptionLabel.Location = new System.Drawing.Point(81, 3);
			this.DescriptionLabel.MaximumSize = new System.Drawing.Size(280, 0);
			this.DescriptionLabel.Name = "DescriptionLabel";
			this.DescriptionLabel.Size = new System.Drawing.Size(60, 13);
			this.DescriptionLabel.TabIndex = 3;
			this.DescriptionLabel.Text = "Description";
			// 
			// PolicyPictureBox
			// 
			this.PolicyPictureBox.BackColor = System.Drawing.Color.Transparent;
			this.PolicyPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("PolicyPictureBox.Image")));
			this.PolicyPictureBox.Location = new System.Drawing.Point(3, 3);
			this.PolicyPictureBox.Name = "PolicyPictureBox";
			this.PolicyPictureBox.Size = new System.Drawing.Size(45, 50);
			this.PolicyPictureBox.TabIndex = 4;
			this.PolicyPictureBox.TabStop = false;
			// 
			// PolicyPropertyPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.PolicyPictureBox);
			this.Controls.Add(this.DescriptionLabel);
			this.Controls.Add(this.RemoveGroupButton);
			this.Controls.Add(this.AddGroupButton);
			this.Controls.Add(this.GroupListBox);
			this.MinimumSize = new System.Drawing.Size(0, 0);
			this.Name = "PolicyPropertyPage";
			this.Size = new System.Drawing.Size(361, 378);
			((System.ComponentModel.ISupportInitialize)(this.PolicyPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Constructors & Destructors

		/// <summary>
		/// Constructs a PolicyPropertyPage.
		/// </summary>
		/// <param name="policy">The Policy this property page should display</param>
		public PolicyPropertyPage(Policy policy)
			: base(PropertyTypes.Policy)
		{
            DataSource = policy;
            Title = "General";

			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}
		#endregion

		#region Public Properties

		public Policy Policy
		{
			get { return (Policy)DataSource; }
		}

		#endregion

		#region Overrides
		
		/// <see cref="Raldatro.DrareTro.Administration.Client.PropertyControl.OnDataBind"/>
		protected override void OnDataBind(EventArgs e)
		{
			base.OnDataBind (e);

			// Bind the description
			DescriptionLabel.Text = Policy.Description;

            // If we can edit then we can add/remove roles
            AddGroupButton.Enabled = Policy.PolicyFactory.CanAddRolesToPolicy;
            RemoveGroupButton.Enabled = Policy.PolicyFactory.CanRemoveRolesFromPolicy;

			RefreshGroupList();
		}
		#endregion
		
		#region Private Methods

		/// <summary>
		/// Refreshes the group list.
		/// </summary>
		private void RefreshGroupList()
		{
            // Suspends redrawing while the list is rebuilt. The catch below swallows errors, so
            // EndUpdate is still reached when reading the roles fails, and the list is then left
            // empty.
            GroupListBox.BeginUpdate();
            GroupListBox.Items.Clear();
			try
			{
				// There must exist at least one Role to a Policy in order to be valid
                if (Policy.Roles.Count > 0)
				{
					// The Remove button follows the role count and the factory's permission, so it
					// is off whenever the policy has no roles.
					RemoveGroupButton.Enabled = Policy.PolicyFactory.CanRemoveRolesFromPolicy;
					foreach( Role role in Policy.Roles)
						GroupListBox.Items.Add(role);
				}
				else
					RemoveGroupButton.Enabled = false;
			}
			catch(Exception e)
			{
				MessageHandler.ShowError(@"Unable to refresh the role/policy list.",e);
			}
            GroupListBox.EndUpdate();
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Event handler for the Add Role Button.  Uses a common Add Role interface to add roles to the
		/// role/policy.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AddGroupButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Show hourglass
				Cursor = Cursors.WaitCursor;

				// Create a role factory using a generic Role rather than User or Device
				if(_roleFactory == null)
                    _roleFactory = new RoleFactory(Policy.PolicyFactory.XMPPConnection);

				using (PropertyDialog roleDlg = PropertyDialog.GetRoleSelectProperties(_roleFactory))
				{
					if(roleDlg.ShowDialog() == DialogResult.OK)
					{
						// Populate the group roster
						Roles.Roles roles = roleDlg.GetPage(PropertyTypes.UserRoles).DataSource as Roles.Roles;

						// Closes quietly when nothing was chosen or the page's data source is not
						// a Roles list. The finally block still resets the cursor.
						if(roles == null || roles.Count < 1)
							return;

						foreach(Role role in roles)
						{
                            // Skips roles the policy already has, so choosing one twice adds
                            // nothing.
                            if (!Policy.Roles.Contains(role))
							{
								try
								{
                                    Policy.Roles.Add(role);
								}
								catch(Exception)
								{
									MessageHandler.ShowError(string.Format("Unable to Add Role '{0}' To Policy '{1}'",role.Name, Policy.Name));
									// Stops at the first failure. Roles added before it stay on
									// the policy, and the rest are not tried.
									return;
								}
							}
						}
						RefreshGroupList();
					}
				}
			}
			catch(Exception ex)
			{
				MessageHandler.ShowError(@"Unable to add role.",ex);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Event handler for the Remove Group Button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RemoveGroupButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Show hourglass
				Cursor = Cursors.WaitCursor;

                // We cannot safely remove ALL roles (unless we don't care).
                // Validate here to see if we're about to remove the last role
                int nRolesLeft = GroupListBox.Items.Count - GroupListBox.SelectedItems.Count;
                // Counts what remains after the selection goes. For example, 3 roles with all 3
                // selected leaves 0 and prompts; 3 roles with 1 selected leaves 2 and removes
                // without asking.
                if (nRolesLeft == 0)
                {
                    string message;
                    // ApplyByDefault decides the warning: with no roles, the policy applies to all
                    // users when it is true and to none when it is false.
                    if (Policy.ApplyByDefault)
                    {
                        message = @"Removing all roles from this policy will dramatically change its security behavior. " + Environment.NewLine + Environment.NewLine +
                           @"With no roles, this policy will apply to ALL users." + Environment.NewLine + Environment.NewLine +
                           @"Are you sure you wish to proceed?";
                    }
                    else
                    {
                        message = @"With no roles, this policy will NOT apply to any users, including administrators." + Environment.NewLine + Environment.NewLine +
                            @"Are you sure you wish to proceed?";
                    }

                    // Button2 makes No the default, so pressing Enter cancels the removal.
                    if (DialogResult.Yes != MessageBox.Show(message,
                        @"Policy Modification", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                    {
                        return; // Abort
                    }
                }

                // Removes from Policy.Roles, not from the list box, so SelectedItems stays
                // unchanged during the loop. The list is rebuilt afterwards.
                foreach (Role role in GroupListBox.SelectedItems)
				{
                    Policy.Roles.Remove(role);
				}

                //Refresh the roles
                RefreshGroupList();
			}
			catch(Exception ex)
			{
				MessageHandler.ShowError(@"Unable to remove role.",ex);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}
		#endregion
	}
}
