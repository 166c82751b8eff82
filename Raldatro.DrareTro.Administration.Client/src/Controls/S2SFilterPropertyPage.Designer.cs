namespace Raldatro.DrareTro.Administration.Client.Controls
{
    partial class S2SFilterPropertyPage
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
            this.components = new System.ComponentModel.Container();
            this.DomainRadioButton = new System.Windows.Forms.RadioButton();
            this.SubnetRadioButton = new System.Windows.Forms.RadioButton();
            this.IPAddressRadioButton = new System.Windows.Forms.RadioButton();
            this.SubnetPanel = new System.Windows.Forms.Panel();
            this.SubnetMaskLabel = new System.Windows.Forms.Label();
            this.NetworkIdLabel = new System.Windows.Forms.Label();
            this.SubnetMaskTextBox = new System.Windows.Forms.TextBox();
            this.NetworkIdTextBox = new System.Windows.Forms.TextBox();
            this.DomainPanel = new System.Windows.Forms.Panel();
            this.DomainLabel = new System.Windows.Forms.Label();
            this.DomainTextBox = new System.Windows.Forms.TextBox();
            this.FilterErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.IPAddressPanel = new System.Windows.Forms.Panel();
            this.IPAddressLabel = new System.Windows.Forms.Label();
            this.IPAddressTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SubnetPanel.SuspendLayout();
            this.DomainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FilterErrorProvider)).BeginInit();
            this.IPAddressPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // DomainRadioButton
            // 
            this.DomainRadioButton.AutoSize = true;
            this.DomainRadioButton.Location = new System.Drawing.Point(159, 29);
            this.DomainRadioButton.Name = "DomainRadioButton";
            this.DomainRadioButton.Size = new System.Drawing.Size(92, 17);
            this.DomainRadioButton.TabIndex = 2;
            this.DomainRadioButton.Text = "&Domain Name";
            this.DomainRadioButton.UseVisualStyleBackColor = true;
            this.DomainRadioButton.CheckedChanged += new System.EventHandler(this.DomainRadioButton_CheckedChanged);
            // 
            // SubnetRadioButton
            // 
            this.SubnetRadioButton.AutoSize = true;
            this.SubnetRadioButton.Location = new System.Drawing.Point(94, 29);
            this.SubnetRadioButton.Name = "SubnetRadioButton";
            this.SubnetRadioButton.Size = new System.Drawing.Size(59, 17);
            this.SubnetRadioButton.TabIndex = 1;
            this.SubnetRadioButton.Text = "&Subnet";
            this.SubnetRadioButton.UseVisualStyleBackColor = true;
            this.SubnetRadioButton.CheckedChanged += new System.EventHandler(this.SubnetRadioButton_CheckedChanged);
            // 
            // IPAddressRadioButton
            // 
            this.IPAddressRadioButton.AutoSize = true;
            this.IPAddressRadioButton.Checked = true;
            this.IPAddressRadioButton.Location = new System.Drawing.Point(12, 29);
            this.IPAddressRadioButton.Name = "IPAddressRadioButton";
            this.IPAddressRadioButton.Size = new System.Drawing.Size(76, 17);
            this.IPAddressRadioButton.TabIndex = 0;
            this.IPAddressRadioButton.TabStop = true;
            this.IPAddressRadioButton.Text = "&IP Address";
            this.IPAddressRadioButton.UseVisualStyleBackColor = true;
            this.IPAddressRadioButton.CheckedChanged += new System.EventHandler(this.IPAddressRadioButton_CheckedChanged);
            // 
            // SubnetPanel
            // 
            this.SubnetPanel.Controls.Add(this.SubnetMaskLabel);
            this.SubnetPanel.Controls.Add(this.NetworkIdLabel);
            this.SubnetPanel.Controls.Add(this.SubnetMaskTextBox);
            this.SubnetPanel.Controls.Add(this.NetworkIdTextBox);
            this.SubnetPanel.Location = new System.Drawing.Point(12, 52);
            this.SubnetPanel.Name = "SubnetPanel";
            this.SubnetPanel.Size = new System.Drawing.Size(294, 49);
            this.SubnetPanel.TabIndex = 2;
            this.SubnetPanel.Visible = false;
            // 
            // SubnetMaskLabel
            // 
            this.SubnetMaskLabel.AutoSize = true;
            this.SubnetMaskLabel.Location = new System.Drawing.Point(132, 5);
            this.SubnetMaskLabel.Name = "SubnetMaskLabel";
            this.SubnetMaskLabel.Size = new System.Drawing.Size(73, 13);
            this.SubnetMaskLabel.TabIndex = 3;
            this.SubnetMaskLabel.Text = "Subnet &Mask:";
            // 
            // NetworkIdLabel
            // 
            this.NetworkIdLabel.AutoSize = true;
            this.NetworkIdLabel.Location = new System.Drawing.Point(-1, 5);
            this.NetworkIdLabel.Name = "NetworkIdLabel";
            this.NetworkIdLabel.Size = new System.Drawing.Size(62, 13);
            this.NetworkIdLabel.TabIndex = 2;
            this.NetworkIdLabel.Text = "&Network Id:";
            // 
            // SubnetMaskTextBox
            // 
            this.SubnetMaskTextBox.Location = new System.Drawing.Point(135, 21);
            this.SubnetMaskTextBox.Name = "SubnetMaskTextBox";
            this.SubnetMaskTextBox.Size = new System.Drawing.Size(129, 20);
            this.SubnetMaskTextBox.TabIndex = 1;
            // 
            // NetworkIdTextBox
            // 
            this.NetworkIdTextBox.Location = new System.Drawing.Point(0, 21);
            this.NetworkIdTextBox.Name = "NetworkIdTextBox";
            this.NetworkIdTextBox.Size = new System.Drawing.Size(116, 20);
            this.NetworkIdTextBox.TabIndex = 0;
            // 
            // DomainPanel
            // 
            this.DomainPanel.Controls.Add(this.DomainLabel);
            this.DomainPanel.Controls.Add(this.DomainTextBox);
            this.DomainPanel.Location = new System.Drawing.Point(12, 52);
            this.DomainPanel.Name = "DomainPanel";
            this.DomainPanel.Size = new System.Drawing.Size(294, 49);
            this.DomainPanel.TabIndex = 3;
            this.DomainPanel.Visible = false;
            // 
            // DomainLabel
            // 
            this.DomainLabel.AutoSize = true;
            this.DomainLabel.Location = new System.Drawing.Point(-1, 5);
            this.DomainLabel.Name = "DomainLabel";
            this.DomainLabel.Size = new System.Drawing.Size(77, 13);
            this.DomainLabel.TabIndex = 4;
            this.DomainLabel.Text = "D&omain Name:";
            // 
            // DomainTextBox
            // 
            this.DomainTextBox.Location = new System.Drawing.Point(0, 21);
            this.DomainTextBox.Name = "DomainTextBox";
            this.DomainTextBox.Size = new System.Drawing.Size(176, 20);
            this.DomainTextBox.TabIndex = 0;
            // 
            // FilterErrorProvider
            // 
            this.FilterErrorProvider.ContainerControl = this;
            // 
            // IPAddressPanel
            // 
            this.IPAddressPanel.Controls.Add(this.IPAddressLabel);
            this.IPAddressPanel.Controls.Add(this.IPAddressTextBox);
            this.IPAddressPanel.Location = new System.Drawing.Point(12, 52);
            this.IPAddressPanel.Name = "IPAddressPanel";
            this.IPAddressPanel.Size = new System.Drawing.Size(294, 49);
            this.IPAddressPanel.TabIndex = 3;
            // 
            // IPAddressLabel
            // 
            this.IPAddressLabel.AutoSize = true;
            this.IPAddressLabel.Location = new System.Drawing.Point(-1, 5);
            this.IPAddressLabel.Name = "IPAddressLabel";
            this.IPAddressLabel.Size = new System.Drawing.Size(61, 13);
            this.IPAddressLabel.TabIndex = 1;
            this.IPAddressLabel.Text = "IP &Address:";
            // 
            // IPAddressTextBox
            // 
            this.IPAddressTextBox.Location = new System.Drawing.Point(0, 21);
            this.IPAddressTextBox.Name = "IPAddressTextBox";
            this.IPAddressTextBox.Size = new System.Drawing.Size(116, 20);
            this.IPAddressTextBox.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Filter &Type:";
            // 
            // S2SFilterPropertyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.DomainRadioButton);
            this.Controls.Add(this.SubnetRadioButton);
            this.Controls.Add(this.IPAddressRadioButton);
            this.Controls.Add(this.IPAddressPanel);
            this.Controls.Add(this.DomainPanel);
            this.Controls.Add(this.SubnetPanel);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "S2SFilterPropertyPage";
            this.Size = new System.Drawing.Size(393, 431);
            this.SubnetPanel.ResumeLayout(false);
            this.SubnetPanel.PerformLayout();
            this.DomainPanel.ResumeLayout(false);
            this.DomainPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FilterErrorProvider)).EndInit();
            this.IPAddressPanel.ResumeLayout(false);
            this.IPAddressPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.RadioButton DomainRadioButton;
        private System.Windows.Forms.RadioButton SubnetRadioButton;
        private System.Windows.Forms.RadioButton IPAddressRadioButton;
        private System.Windows.Forms.Panel SubnetPanel;
        private System.Windows.Forms.TextBox SubnetMaskTextBox;
        private System.Windows.Forms.TextBox NetworkIdTextBox;
        private System.Windows.Forms.Panel DomainPanel;
        private System.Windows.Forms.TextBox DomainTextBox;
        private System.Windows.Forms.Label SubnetMaskLabel;
        private System.Windows.Forms.Label NetworkIdLabel;
        private System.Windows.Forms.Label DomainLabel;
        private System.Windows.Forms.ErrorProvider FilterErrorProvider;
        private System.Windows.Forms.Panel IPAddressPanel;
        private System.Windows.Forms.TextBox IPAddressTextBox;
        private System.Windows.Forms.Label IPAddressLabel;
        private System.Windows.Forms.Label label1;
    }
}
