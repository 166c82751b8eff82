/*
 * An install-wizard page for two server-to-server settings, each shown as a Yes/No radio-button
 * pair. PreIntialize loads S2SEnabled and S2SCertificateValidation from options.Configuration into
 * the buttons, and FillContext writes the user's choices back. The certificate pair is enabled
 * only while S2S is Yes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Raldatro.DrareTro.Server.Utilities.Install;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	public class S2S : InstallStepControl
	{
		#region Controls

		/// <summary>
		/// The handler is attached after InitializeComponent, so the designer default of S2SYes
		/// being checked raises no event and the certificate buttons start enabled.
		/// </summary>
		public S2S()
		{
			InitializeComponent();

			PrimaryHeading = "Server to Server";
			SecondaryHeading = "Configure Inter-Domain Communication";

			S2SYes.CheckedChanged += new EventHandler(S2SYes_CheckedChanged);
			return;
		}


		/// <summary>
		/// S2SNo shares Panel3 with S2SYes, so choosing No unchecks Yes and this handler covers
		/// that case too.
		/// </summary>
		private void S2SYes_CheckedChanged(object sender, EventArgs e)
		{
			this.CertificateYes.Enabled = this.S2SYes.Checked;
			this.CertificateNo.Enabled = this.S2SYes.Checked;
		}

		/// <summary>
		/// Setting S2SYes to false raises CheckedChanged and disables the certificate pair. When
		/// the setting is true the button stays checked and no event fires.
		/// </summary>
		public override void PreIntialize(InstallOptions options)
		{
			this.S2SYes.Checked = options.Configuration.S2SEnabled;
			this.S2SNo.Checked = !options.Configuration.S2SEnabled;
			this.CertificateYes.Checked = options.Configuration.S2SCertificateValidation;
			this.CertificateNo.Checked = !options.Configuration.S2SCertificateValidation;

			return;
		}

		/// <summary>
		/// Each No button is the complement of its Yes partner within its panel, so only the Yes
		/// states are read.
		/// </summary>
		public override void FillContext(InstallOptions options)
		{
			options.Configuration.S2SCertificateValidation = this.CertificateYes.Checked;
			options.Configuration.S2SEnabled = this.S2SYes.Checked;

			return;
		}
		/// <summary>
		/// Returns false for any options, and the argument is not read.
		/// </summary>
		public override bool GetIsDisplayable(InstallOptions options)
		{
			return false;
		}

		#endregion

		#region Dispose/Init Support

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
			return;
		}
		private void InitializeComponent()
		{
			this.Panel2 = new System.Windows.Forms.Panel();
			this.CertificateNo = new System.Windows.Forms.RadioButton();
			this.CertificateYes = new System.Windows.Forms.RadioButton();
			this.Panel3 = new System.Windows.Forms.Panel();
			this.S2SNo = new System.Windows.Forms.RadioButton();
			this.S2SYes = new System.Windows.Forms.RadioButton();
			this.Label1 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.Panel2.SuspendLayout();
			this.Panel3.SuspendLayout();
			this.SuspendLayout();
			//
			//Panel2
			//
			this.Panel2.Controls.Add(this.CertificateNo);
			this.Panel2.Controls.Add(this.CertificateYes);
			this.Panel2.Location = new System.Drawing.Point(58, 164);
			this.Panel2.Name = "Panel2";
			this.Panel2.Size = new System.Drawing.Size(312, 40);
			this.Panel2.TabIndex = 26;
			//
			//CertificateNo
			//
			this.CertificateNo.Checked = true;
			this.CertificateNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CertificateNo.Location = new System.Drawing.Point(136, 8);
			this.CertificateNo.Name = "CertificateNo";
			this.CertificateNo.Size = new System.Drawing.Size(160, 24);
			this.CertificateNo.TabIndex = 12;
			this.CertificateNo.TabStop = true;
			this.CertificateNo.Text = "No";
			//
			//CertificateYes
			//
			this.CertificateYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CertificateYes.Location = new System.Drawing.Point(24, 8);
			this.CertificateYes.Name = "CertificateYes";
			this.CertificateYes.Size = new System.Drawing.Size(104, 24);
			this.CertificateYes.TabIndex = 11;
			this.CertificateYes.Text = "Yes";
			//
			//Panel3
			//
			this.Panel3.Controls.Add(this.S2SNo);
			this.Panel3.Controls.Add(this.S2SYes);
			this.Panel3.Location = new System.Drawing.Point(58, 92);
			this.Panel3.Name = "Panel3";
			this.Panel3.Size = new System.Drawing.Size(312, 40);
			this.Panel3.TabIndex = 25;
			//
			//S2SNo
			//
			this.S2SNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.S2SNo.Location = new System.Drawing.Point(136, 8);
			this.S2SNo.Name = "S2SNo";
			this.S2SNo.Size = new System.Drawing.Size(160, 24);
			this.S2SNo.TabIndex = 10;
			this.S2SNo.Text = "No";
			//
			//S2SYes
			//
			this.S2SYes.Checked = true;
			this.S2SYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.S2SYes.Location = new System.Drawing.Point(24, 8);
			this.S2SYes.Name = "S2SYes";
			this.S2SYes.Size = new System.Drawing.Size(104, 24);
			this.S2SYes.TabIndex = 9;
			this.S2SYes.TabStop = true;
			this.S2SYes.Text = "Yes";
			//
			//Label1
			//
			this.Label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Label1.Location = new System.Drawing.Point(56, 60);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(392, 32);
			this.Label1.TabIndex = 23;
			this.Label1.Text = "Should DrareTro Server allow communication with other XMPP servers (S2S Communicat" +
				"ion)?";
			//
			//Label2
			//
			this.Label2.AutoSize = true;
			this.Label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Label2.Location = new System.Drawing.Point(58, 140);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(373, 13);
			this.Label2.TabIndex = 24;
			this.Label2.Text = "Should DrareTro Server perform certificate validation for other XMPP servers?";
			//
			//S2S
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Panel2);
			this.Controls.Add(this.Panel3);
			this.Controls.Add(this.Label1);
			this.Controls.Add(this.Label2);
			this.Name = "S2S";
			this.Size = new System.Drawing.Size(504, 264);
			this.Panel2.ResumeLayout(false);
			this.Panel3.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

			return;
		}
		#endregion

		private System.ComponentModel.IContainer components;
		internal System.Windows.Forms.Panel Panel2;
		public System.Windows.Forms.RadioButton CertificateNo;
		public System.Windows.Forms.RadioButton CertificateYes;
		internal System.Windows.Forms.Panel Panel3;
		public System.Windows.Forms.RadioButton S2SNo;
		public System.Windows.Forms.RadioButton S2SYes;
		internal System.Windows.Forms.Label Label1;
		internal System.Windows.Forms.Label Label2;
	}
}
