/*
 * Shows an image from the control's resources beside a centered label whose text callers set
 * through WaitMessage.
 */
using System.ComponentModel;
namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	/// <summary>
	/// Summary description for PleaseWaitControl.
	/// </summary>
	public class PleaseWaitControl : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Internal, so code in the same assembly can reach the label directly as well as through
		/// WaitMessage.
		/// </summary>
		internal System.Windows.Forms.Label lblWaitMessage;
		private System.Windows.Forms.PictureBox picPleaseWait;

		public PleaseWaitControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Passes straight through to the label, so new text shows as soon as it is set;
		/// UseMnemonic is off, so an ampersand appears literally.
		/// </summary>
		public string WaitMessage
		{
			get { return lblWaitMessage.Text; }
			set { lblWaitMessage.Text = value; }
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls.PleaseWaitControl));
			this.lblWaitMessage = new System.Windows.Forms.Label();
			this.picPleaseWait = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.picPleaseWait)).BeginInit();
			this.SuspendLayout();
			// 
			// lblWaitMessage
			// 
			this.lblWaitMessage.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblWaitMessage.BackColor = System.Drawing.Color.Transparent;
			this.lblWaitMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblWaitMessage.Location = new System.Drawing.Point(106, 0);
			this.lblWaitMessage.Name = "lblWaitMessage";
			this.lblWaitMessage.Size = new System.Drawing.Size(307, 100);
			this.lblWaitMessage.TabIndex = 5;
			this.lblWaitMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblWaitMessage.UseMnemonic = false;
			// 
			// picPleaseWait
			// 
			this.picPleaseWait.BackColor = System.Drawing.Color.Transparent;
			this.picPleaseWait.Image = ((System.Drawing.Image)(resources.GetObject("picPleaseWait.Image")));
			this.picPleaseWait.Location = new System.Drawing.Point(0, 0);
			this.picPleaseWait.Name = "picPleaseWait";
			this.picPleaseWait.Size = new System.Drawing.Size(100, 100);
			this.picPleaseWait.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picPleaseWait.TabIndex = 6;
			this.picPleaseWait.TabStop = false;
			// 
			// PleaseWaitControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.picPleaseWait);
			this.Controls.Add(this.lblWaitMessage);
			this.Name = "PleaseWaitControl";
			this.Size = new System.Drawing.Size(413, 101);
			((System.ComponentModel.ISupportInitialize)(this.picPleaseWait)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
