/*
 * Modal dialog that asks for one Jabber ID. OK tries to parse the text into a JabberID and closes
 * the dialog with DialogResult.OK only when parsing succeeds; Cancel closes it through its own
 * DialogResult. EnteredJabberID returns the last value parsed.
 */
namespace Raldatro.DrareTro.Administration
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Raldatro.DrareTro.Base;

    public class JIDEntryDialog : System.Windows.Forms.Form
	{
		JabberID _jid;
		public JIDEntryDialog()
		{
			//This call is required by the Windows.Forms Designer.
			InitializeComponent();
			//Add any initialization after the InitializeComponent() call
		}
		//Form overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!(components == null))
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		internal System.Windows.Forms.Label Label1;
		internal System.Windows.Forms.TextBox txtJabberID;
		internal System.Windows.Forms.Button btnOK;
		internal System.Windows.Forms.Button btnCancel;

		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
			this.Label1 = new System.Windows.Forms.Label();
			this.txtJabberID = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			//Label1
			//
			this.Label1.Location = new System.Drawing.Point(8, 12);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(64, 16);
			this.Label1.TabIndex = 0;
			this.Label1.Text = "Jabber ID:";
			//
			//txtJabberID
			//
			this.txtJabberID.Location = new System.Drawing.Point(76, 10);
			this.txtJabberID.Name = "txtJabberID";
			this.txtJabberID.Size = new System.Drawing.Size(208, 20);
			this.txtJabberID.TabIndex = 1;
			//
			//btnOK
			//
			this.btnOK.Location = new System.Drawing.Point(128, 40);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			//
			//btnCancel
			//
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(209, 40);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			//
			//JIDEntryDialog
			//
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(292, 72);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtJabberID);
			this.Controls.Add(this.Label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "JIDEntryDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Enter Jabber ID";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// If the JabberID constructor throws, the empty catch below swallows it.
				// DialogResult is not set, the dialog stays open, and _jid keeps its earlier
				// value.
				_jid = new JabberID(txtJabberID.Text);
				if (((Button)sender).Parent == null)
					return;
				((Form)((Button)sender).Parent).DialogResult = DialogResult.OK;
			} 
			catch (Exception) { }
		}

		/// <summary>
		/// Null until OK has parsed a value.
		/// </summary>
		public JabberID EnteredJabberID
		{
			get
			{
				return _jid;
			}
		}
	}
}
