namespace ChatApp
{
    partial class ContactDetails
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContactDetails));
            this.lblVCardMembership = new System.Windows.Forms.Label();
            this.lblMembership = new System.Windows.Forms.Label();
            this.lblVCardCountry = new System.Windows.Forms.Label();
            this.lblCountry = new System.Windows.Forms.Label();
            this.lblVCardCompany = new System.Windows.Forms.Label();
            this.lblCompanyName = new System.Windows.Forms.Label();
            this.lblVCardName = new System.Windows.Forms.Label();
            this.lblContactName = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblVCardIndustry = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblVCardMembership
            // 
            this.lblVCardMembership.AutoEllipsis = true;
            this.lblVCardMembership.BackColor = System.Drawing.Color.Transparent;
            this.lblVCardMembership.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.lblVCardMembership.Location = new System.Drawing.Point(110, 142);
            this.lblVCardMembership.Name = "lblVCardMembership";
            this.lblVCardMembership.Size = new System.Drawing.Size(464, 14);
            this.lblVCardMembership.TabIndex = 26;
            // 
            // lblMembership
            // 
            this.lblMembership.BackColor = System.Drawing.Color.Transparent;
            this.lblMembership.Font = new System.Drawing.Font("Verdana", 9F);
            this.lblMembership.Location = new System.Drawing.Point(15, 142);
            this.lblMembership.Name = "lblMembership";
            this.lblMembership.Size = new System.Drawing.Size(89, 14);
            this.lblMembership.TabIndex = 25;
            this.lblMembership.Text = "Membership:";
            // 
            // lblVCardCountry
            // 
            this.lblVCardCountry.AutoEllipsis = true;
            this.lblVCardCountry.BackColor = System.Drawing.Color.Transparent;
            this.lblVCardCountry.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.lblVCardCountry.Location = new System.Drawing.Point(110, 118);
            this.lblVCardCountry.Name = "lblVCardCountry";
            this.lblVCardCountry.Size = new System.Drawing.Size(464, 14);
            this.lblVCardCountry.TabIndex = 24;
            // 
            // lblCountry
            // 
            this.lblCountry.BackColor = System.Drawing.Color.Transparent;
            this.lblCountry.Font = new System.Drawing.Font("Verdana", 9F);
            this.lblCountry.Location = new System.Drawing.Point(15, 118);
            this.lblCountry.Name = "lblCountry";
            this.lblCountry.Size = new System.Drawing.Size(68, 14);
            this.lblCountry.TabIndex = 23;
            this.lblCountry.Text = "Country:";
            // 
            // lblVCardCompany
            // 
            this.lblVCardCompany.AutoEllipsis = true;
            this.lblVCardCompany.BackColor = System.Drawing.Color.Transparent;
            this.lblVCardCompany.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.lblVCardCompany.Location = new System.Drawing.Point(110, 94);
            this.lblVCardCompany.Name = "lblVCardCompany";
            this.lblVCardCompany.Size = new System.Drawing.Size(464, 14);
            this.lblVCardCompany.TabIndex = 22;
            // 
            // lblCompanyName
            // 
            this.lblCompanyName.BackColor = System.Drawing.Color.Transparent;
            this.lblCompanyName.Font = new System.Drawing.Font("Verdana", 9F);
            this.lblCompanyName.Location = new System.Drawing.Point(15, 94);
            this.lblCompanyName.Name = "lblCompanyName";
            this.lblCompanyName.Size = new System.Drawing.Size(78, 14);
            this.lblCompanyName.TabIndex = 21;
            this.lblCompanyName.Text = "Company:";
            // 
            // lblVCardName
            // 
            this.lblVCardName.AutoEllipsis = true;
            this.lblVCardName.BackColor = System.Drawing.Color.Transparent;
            this.lblVCardName.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.lblVCardName.Location = new System.Drawing.Point(110, 70);
            this.lblVCardName.Name = "lblVCardName";
            this.lblVCardName.Size = new System.Drawing.Size(464, 14);
            this.lblVCardName.TabIndex = 20;
            // 
            // lblContactName
            // 
            this.lblContactName.BackColor = System.Drawing.Color.Transparent;
            this.lblContactName.Font = new System.Drawing.Font("Verdana", 9F);
            this.lblContactName.Location = new System.Drawing.Point(15, 70);
            this.lblContactName.Name = "lblContactName";
            this.lblContactName.Size = new System.Drawing.Size(54, 14);
            this.lblContactName.TabIndex = 19;
            this.lblContactName.Text = "Name:";
            // 
            // lblUserName
            // 
            this.lblUserName.BackColor = System.Drawing.Color.Transparent;
            this.lblUserName.Font = new System.Drawing.Font("Verdana", 9F);
            this.lblUserName.Location = new System.Drawing.Point(12, 119);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(81, 14);
            this.lblUserName.TabIndex = 17;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(504, 191);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 24);
            this.btnOk.TabIndex = 18;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = global::ChatApp.Properties.Resources.bg2;
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.lblTitle);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(590, 58);
            this.panel1.TabIndex = 28;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = global::ChatApp.Properties.Resources.contact_details;
            this.pictureBox1.Location = new System.Drawing.Point(12, 16);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(29, 26);
            this.pictureBox1.TabIndex = 18;
            this.pictureBox1.TabStop = false;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(53)))), ((int)(((byte)(90)))), ((int)(((byte)(136)))));
            this.lblTitle.Location = new System.Drawing.Point(45, 21);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(515, 18);
            this.lblTitle.TabIndex = 2;
            this.lblTitle.Text = "Ralvirel contact information of '{0}'";
            // 
            // lblVCardIndustry
            // 
            this.lblVCardIndustry.AutoEllipsis = true;
            this.lblVCardIndustry.BackColor = System.Drawing.Color.Transparent;
            this.lblVCardIndustry.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.lblVCardIndustry.Location = new System.Drawing.Point(110, 166);
            this.lblVCardIndustry.Name = "lblVCardIndustry";
            this.lblVCardIndustry.Size = new System.Drawing.Size(464, 14);
            this.lblVCardIndustry.TabIndex = 34;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Verdana", 9F);
            this.label2.Location = new System.Drawing.Point(15, 166);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(89, 14);
            this.label2.TabIndex = 33;
            this.label2.Text = "Industry:";
            // 
            // ContactDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(590, 225);
            this.Controls.Add(this.lblVCardIndustry);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblVCardMembership);
            this.Controls.Add(this.lblMembership);
            this.Controls.Add(this.lblVCardCountry);
            this.Controls.Add(this.lblCountry);
            this.Controls.Add(this.lblVCardCompany);
            this.Controls.Add(this.lblCompanyName);
            this.Controls.Add(this.lblVCardName);
            this.Controls.Add(this.lblContactName);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ContactDetails";
            this.Text = "Contact Information";
            this.WindowActive = true;
            this.Load += new System.EventHandler(this.ContactDetails_Load);
            this.Resize += new System.EventHandler(this.ContactDetails_Resize);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        internal System.Windows.Forms.Label lblVCardMembership;
        internal System.Windows.Forms.Label lblMembership;
        internal System.Windows.Forms.Label lblVCardCountry;
        internal System.Windows.Forms.Label lblCountry;
        internal System.Windows.Forms.Label lblVCardCompany;
        internal System.Windows.Forms.Label lblCompanyName;
        internal System.Windows.Forms.Label lblVCardName;
        internal System.Windows.Forms.Label lblContactName;
        internal System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.PictureBox pictureBox1;
        internal System.Windows.Forms.Label lblVCardIndustry;
        internal System.Windows.Forms.Label label2;
    }
}
