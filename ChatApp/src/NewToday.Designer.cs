namespace ChatApp
{
    partial class NewToday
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewToday));
            this.brToday = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // brToday
            // 
            this.brToday.AllowNavigation = false;
            this.brToday.AllowWebBrowserDrop = false;
            this.brToday.Dock = System.Windows.Forms.DockStyle.Fill;
            this.brToday.IsWebBrowserContextMenuEnabled = false;
            this.brToday.Location = new System.Drawing.Point(0, 0);
            this.brToday.MinimumSize = new System.Drawing.Size(20, 20);
            this.brToday.Name = "brToday";
            this.brToday.ScriptErrorsSuppressed = true;
            this.brToday.ScrollBarsEnabled = false;
            this.brToday.Size = new System.Drawing.Size(550, 548);
            this.brToday.TabIndex = 0;
            this.brToday.WebBrowserShortcutsEnabled = false;
            this.brToday.NewWindow += new System.ComponentModel.CancelEventHandler(this.brToday_NewWindow);
            this.brToday.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.brToday_DocumentCompleted);
            // 
            // NewToday
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(550, 548);
            this.Controls.Add(this.brToday);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "NewToday";
            this.Text = "New Today @ RalviRel.example";
            this.Load += new System.EventHandler(this.NewToday_Load);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.WebBrowser brToday;
    }
}
