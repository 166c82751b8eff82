namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	public partial class PostgreDatabaseManualInstall : InstallStepControl 
	{
		private System.ComponentModel.IContainer components;

		internal System.Windows.Forms.Label Label2;
		internal System.Windows.Forms.LinkLabel LinkLabel1;
		internal System.Windows.Forms.LinkLabel lnkCmd;
		internal System.Windows.Forms.LinkLabel lnkDBObjectsReadme;

		protected override void Dispose( bool disposing ) 
		{
			if (disposing) 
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PostgreDatabaseManualInstall));
			this.Label2 = new System.Windows.Forms.Label();
			this.LinkLabel1 = new System.Windows.Forms.LinkLabel();
			this.lnkCmd = new System.Windows.Forms.LinkLabel();
			this.lnkDBObjectsReadme = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// Label2
			// 
			this.Label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Label2.Location = new System.Drawing.Point(8, 45);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(488, 32);
			this.Label2.TabIndex = 8;
			this.Label2.Text = "Follow the instructions below to manually install the DrareTro Server database in" +
    "to your PostgreSQL 8 database server.";
			// 
			// LinkLabel1
			// 
			this.LinkLabel1.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			this.LinkLabel1.Location = new System.Drawing.Point(24, 197);
			this.LinkLabel1.Name = "LinkLabel1";
			this.LinkLabel1.Size = new System.Drawing.Size(456, 23);
			this.LinkLabel1.TabIndex = 11;
			this.LinkLabel1.Text = "3. After the database is ready, click \"Next\" to continue.";
			// 
			// lnkCmd
			// 
			this.lnkCmd.LinkArea = new System.Windows.Forms.LinkArea(3, 10);
			this.lnkCmd.Location = new System.Drawing.Point(24, 149);
			this.lnkCmd.Name = "lnkCmd";
			this.lnkCmd.Size = new System.Drawing.Size(456, 32);
			this.lnkCmd.TabIndex = 10;
			this.lnkCmd.TabStop = true;
			this.lnkCmd.Text = "2. Click Here to launch a command shell in the directory containing the scripts yo" +
    "u need to run.";
			this.lnkCmd.UseCompatibleTextRendering = true;
			// 
			// lnkDBObjectsReadme
			// 
			this.lnkDBObjectsReadme.LinkArea = new System.Windows.Forms.LinkArea(127, 23);
			this.lnkDBObjectsReadme.Location = new System.Drawing.Point(24, 93);
			this.lnkDBObjectsReadme.Name = "lnkDBObjectsReadme";
			this.lnkDBObjectsReadme.Size = new System.Drawing.Size(456, 48);
			this.lnkDBObjectsReadme.TabIndex = 9;
			this.lnkDBObjectsReadme.TabStop = true;
			this.lnkDBObjectsReadme.Text = resources.GetString("lnkDBObjectsReadme.Text");
			this.lnkDBObjectsReadme.UseCompatibleTextRendering = true;
			// 
			// PostgreDatabaseManualInstall
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.LinkLabel1);
			this.Controls.Add(this.lnkCmd);
			this.Controls.Add(this.lnkDBObjectsReadme);
			this.Name = "PostgreDatabaseManualInstall";
			this.ResumeLayout(false);

		}
		#endregion


	}
}
