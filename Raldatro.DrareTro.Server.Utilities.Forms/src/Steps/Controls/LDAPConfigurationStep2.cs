/*
 * A wizard page that edits three LDAP group settings. PreIntialize copies GroupFilter,
 * GroupNameAttribute and GroupMemberAttribute from options.Configuration.LDAPOptions into three
 * text boxes, and FillContext writes the box text back to the same three properties.
 * GetIsDisplayable limits the page to LDAP user management with a Custom configuration type, and
 * PostIntialize enables Next.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Raldatro.DrareTro.Server.Utilities.Install;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	/// <summary>
	/// Wizard page for the directory group filter and the group name and member attributes.
	/// </summary>
	public class LDAPConfigurationStep2 : InstallStepControl
	{
		#region Windows Form

		#region Controls

		private System.ComponentModel.IContainer components;
		internal System.Windows.Forms.Label Label7;
		internal System.Windows.Forms.Label Label6;
		internal System.Windows.Forms.Label Label5;
		internal System.Windows.Forms.TextBox txtMemberAttribute;
		internal System.Windows.Forms.Label Label4;
		internal System.Windows.Forms.TextBox txtNameAttribute;
		internal System.Windows.Forms.Label Label3;
		internal System.Windows.Forms.TextBox txtGroupFilter;
		internal System.Windows.Forms.Label Label2;

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			// The container is freed only on an explicit Dispose call; on the finalizer path
			// (disposing false) only the base cleanup runs.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
			return;
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Lays out three rows at y 32, 104 and 176. Each row has a caption, a text box at x 148
		/// and an italic help label 24 pixels lower, and tab indexes 9 to 17 follow that
		/// top-to-bottom order.
		/// </summary>
		private void InitializeComponent()
		{
			this.Label7 = new System.Windows.Forms.Label();
			this.Label6 = new System.Windows.Forms.Label();
			this.Label5 = new System.Windows.Forms.Label();
			this.txtMemberAttribute = new System.Windows.Forms.TextBox();
			this.Label4 = new System.Windows.Forms.Label();
			this.txtNameAttribute = new System.Windows.Forms.TextBox();
			this.Label3 = new System.Windows.Forms.Label();
			this.txtGroupFilter = new System.Windows.Forms.TextBox();
			this.Label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			//Label7
			//
			this.Label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
			this.Label7.Location = new System.Drawing.Point(28, 200);
			this.Label7.Name = "Label7";
			this.Label7.Size = new System.Drawing.Size(448, 32);
			this.Label7.TabIndex = 17;
			this.Label7.Text = "The multi-valued attribute which contains the DN of group members.";
			//
			//Label6
			//
			this.Label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
			this.Label6.Location = new System.Drawing.Point(28, 128);
			this.Label6.Name = "Label6";
			this.Label6.Size = new System.Drawing.Size(448, 32);
			this.Label6.TabIndex = 14;
			this.Label6.Text = "The attribute that contains the unique name of the Group.  This name will be dis"
				+ "played to administrators when maintaining policies and other group based system" +
				"s.";
			//
			//Label5
			//
			this.Label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
			this.Label5.Location = new System.Drawing.Point(36, 56);
			this.Label5.Name = "Label5";
			this.Label5.Size = new System.Drawing.Size(448, 32);
			this.Label5.TabIndex = 11;
			this.Label5.Text = "This is the defining characteristic of a Group in your LDAP system.  When the lis" +
				"t of all groups is requested, this is the only filter used.";
			//
			//txtMemberAttribute
			//
			this.txtMemberAttribute.Location = new System.Drawing.Point(148, 176);
			this.txtMemberAttribute.Name = "txtMemberAttribute";
			this.txtMemberAttribute.Size = new System.Drawing.Size(112, 20);
			this.txtMemberAttribute.TabIndex = 16;
			//
			//Label4
			//
			this.Label4.Location = new System.Drawing.Point(20, 176);
			this.Label4.Name = "Label4";
			this.Label4.Size = new System.Drawing.Size(96, 23);
			this.Label4.TabIndex = 15;
			this.Label4.Text = "Member Attribute:";
			//
			//txtNameAttribute
			//
			this.txtNameAttribute.Location = new System.Drawing.Point(148, 104);
			this.txtNameAttribute.Name = "txtNameAttribute";
			this.txtNameAttribute.Size = new System.Drawing.Size(112, 20);
			this.txtNameAttribute.TabIndex = 13;
			//
			//Label3
			//
			this.Label3.Location = new System.Drawing.Point(20, 104);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(96, 23);
			this.Label3.TabIndex = 12;
			this.Label3.Text = "Name Attribute:";
			//
			//txtGroupFilter
			//
			this.txtGroupFilter.Location = new System.Drawing.Point(148, 32);
			this.txtGroupFilter.Name = "txtGroupFilter";
			this.txtGroupFilter.Size = new System.Drawing.Size(328, 20);
			this.txtGroupFilter.TabIndex = 10;
			//
			//Label2
			//
			this.Label2.Location = new System.Drawing.Point(20, 32);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(88, 23);
			this.Label2.TabIndex = 9;
			this.Label2.Text = "Group Filter:";
			//
			//LDAPConfigurationStep2
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Label7);
			this.Controls.Add(this.Label6);
			this.Controls.Add(this.Label5);
			this.Controls.Add(this.txtMemberAttribute);
			this.Controls.Add(this.Label4);
			this.Controls.Add(this.txtNameAttribute);
			this.Controls.Add(this.Label3);
			this.Controls.Add(this.txtGroupFilter);
			this.Controls.Add(this.Label2);
			this.Name = "LDAPConfigurationStep2";
			this.Size = new System.Drawing.Size(504, 264);
			this.ResumeLayout(false);
			this.PerformLayout();

			return;
		}

		#endregion

		#endregion

		#region Construction

		public LDAPConfigurationStep2()
		{
			// This call must come first, because the text box fields stay null until it runs and
			// PreIntialize and FillContext dereference them.
			this.InitializeComponent();

			this.PrimaryHeading = "LDAP Configuration";
			this.SecondaryHeading = "Enter LDAP Group Configuration Parameters";

			return;
		}

		#endregion

		#region Control Logic

		public override void PreIntialize(InstallOptions options)
		{
			// Loads the stored LDAP group settings into the boxes so returning to the page shows
			// the earlier entries.
			this.txtGroupFilter.Text = options.Configuration.LDAPOptions.GroupFilter;
			this.txtMemberAttribute.Text = options.Configuration.LDAPOptions.GroupMemberAttribute;
			this.txtNameAttribute.Text = options.Configuration.LDAPOptions.GroupNameAttribute;

			return;
		}

		public override void PostIntialize()
		{
			// Next is always enabled, so empty fields are accepted as they are.
			this.NextEnabled = true;
		}

		public override void FillContext(InstallOptions options)
		{
			// Text is copied unchecked; an empty box stores an empty string.
			options.Configuration.LDAPOptions.GroupFilter = this.txtGroupFilter.Text;
			options.Configuration.LDAPOptions.GroupMemberAttribute = this.txtMemberAttribute.Text;
			options.Configuration.LDAPOptions.GroupNameAttribute = this.txtNameAttribute.Text;

			return;
		}

		/// <summary>
		/// Shown only when LDAP manages users and the LDAP configuration type is Custom.
		/// </summary>
		public override bool GetIsDisplayable(InstallOptions options)
		{
			// Example: UserManager LDAP with any ConfigurationType other than Custom gives false,
			// as does any other user manager.
			return options.Configuration.UserManager == UserManagerEnum.LDAP && options.Configuration.LDAPOptions.ConfigurationType == LDAPConfigurationType.Custom;
		}

		#endregion
	}

}
