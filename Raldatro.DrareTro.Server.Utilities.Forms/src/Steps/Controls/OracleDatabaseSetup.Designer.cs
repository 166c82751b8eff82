namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	public partial class OracleDatabaseSetup
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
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
			this.LinkLabel3 = new System.Windows.Forms.LinkLabel();
			this.LinkLabel2 = new System.Windows.Forms.LinkLabel();
			this.lnkOracleReadme = new System.Windows.Forms.LinkLabel();
			this.lnkOracleSetupReadme = new System.Windows.Forms.LinkLabel();
			this.LinkLabel4 = new System.Windows.Forms.LinkLabel();
			this.LinkLabel1 = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// LinkLabel3
			// 
			this.LinkLabel3.LinkArea = new System.Windows.Forms.LinkArea(103, 13);
			this.LinkLabel3.Location = new System.Drawing.Point(20, 145);
			this.LinkLabel3.Name = "LinkLabel3";
			this.LinkLabel3.Size = new System.Drawing.Size(456, 22);
			this.LinkLabel3.TabIndex = 9;
			this.LinkLabel3.Text = "3. Configure TNS.";
			this.LinkLabel3.UseCompatibleTextRendering = true;
			// 
			// LinkLabel2
			// 
			this.LinkLabel2.LinkArea = new System.Windows.Forms.LinkArea(103, 13);
			this.LinkLabel2.Location = new System.Drawing.Point(20, 113);
			this.LinkLabel2.Name = "LinkLabel2";
			this.LinkLabel2.Size = new System.Drawing.Size(456, 22);
			this.LinkLabel2.TabIndex = 8;
			this.LinkLabel2.Text = "2. Ensure Oracle client tools are installed.";
			this.LinkLabel2.UseCompatibleTextRendering = true;
			// 
			// lnkOracleReadme
			// 
			this.lnkOracleReadme.LinkArea = new System.Windows.Forms.LinkArea(103, 13);
			this.lnkOracleReadme.Location = new System.Drawing.Point(20, 81);
			this.lnkOracleReadme.Name = "lnkOracleReadme";
			this.lnkOracleReadme.Size = new System.Drawing.Size(456, 22);
			this.lnkOracleReadme.TabIndex = 7;
			this.lnkOracleReadme.Text = "1. Create DrareTro Server database.";
			this.lnkOracleReadme.UseCompatibleTextRendering = true;
			// 
			// lnkOracleSetupReadme
			// 
			this.lnkOracleSetupReadme.LinkArea = new System.Windows.Forms.LinkArea(112, 19);
			this.lnkOracleSetupReadme.Location = new System.Drawing.Point(5, 33);
			this.lnkOracleSetupReadme.Name = "lnkOracleSetupReadme";
			this.lnkOracleSetupReadme.Size = new System.Drawing.Size(496, 48);
			this.lnkOracleSetupReadme.TabIndex = 6;
			this.lnkOracleSetupReadme.TabStop = true;
			this.lnkOracleSetupReadme.Text = "Follow the instructions below to setup your DrareTro Oracle database and modify yo" +
				"ur TNS configuration.  See the Oracle Setup Readme in your installation director" +
				"y for more detailed instructions.";
			this.lnkOracleSetupReadme.UseCompatibleTextRendering = true;
			// 
			// LinkLabel4
			// 
			this.LinkLabel4.LinkArea = new System.Windows.Forms.LinkArea(103, 13);
			this.LinkLabel4.Location = new System.Drawing.Point(20, 177);
			this.LinkLabel4.Name = "LinkLabel4";
			this.LinkLabel4.Size = new System.Drawing.Size(456, 22);
			this.LinkLabel4.TabIndex = 10;
			this.LinkLabel4.Text = "4. Validate TNS.";
			this.LinkLabel4.UseCompatibleTextRendering = true;
			// 
			// LinkLabel1
			// 
			this.LinkLabel1.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			this.LinkLabel1.Location = new System.Drawing.Point(20, 209);
			this.LinkLabel1.Name = "LinkLabel1";
			this.LinkLabel1.Size = new System.Drawing.Size(456, 23);
			this.LinkLabel1.TabIndex = 11;
			this.LinkLabel1.Text = "5. After all the steps have been successfully completed, click \"Next\" to continue" +
				".";
			// 
			// OracleDatabaseSetup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.LinkLabel3);
			this.Controls.Add(this.LinkLabel2);
			this.Controls.Add(this.lnkOracleReadme);
			this.Controls.Add(this.lnkOracleSetupReadme);
			this.Controls.Add(this.LinkLabel4);
			this.Controls.Add(this.LinkLabel1);
			this.Name = "OracleDatabaseSetup";
			this.Size = new System.Drawing.Size(504, 264);
			this.ResumeLayout(false);

		}
		internal System.Windows.Forms.LinkLabel LinkLabel3;
		internal System.Windows.Forms.LinkLabel LinkLabel2;
		internal System.Windows.Forms.LinkLabel lnkOracleReadme;
		internal System.Windows.Forms.LinkLabel lnkOracleSetupReadme;
		internal System.Windows.Forms.LinkLabel LinkLabel4;
		internal System.Windows.Forms.LinkLabel LinkLabel1;
		#endregion
	}
}
