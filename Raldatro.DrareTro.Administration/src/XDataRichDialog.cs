/*
 * A dialog that shows a DataForm in an XDataBoundTabControl bound to a Session. OK and Cancel
 * close the dialog through their DialogResult values, while Apply raises ApplyXDataForm with the
 * control's current form and leaves the dialog open. After OK, callers read the form through
 * XDataForm.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using System.Diagnostics;

namespace Raldatro.DrareTro.Administration
{
	public partial class XDataRichDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.Button btnCancel;
        internal System.Windows.Forms.Button btnOK;
		internal Raldatro.DrareTro.Administration.XDataBoundTabControl XDataBoundTabControl1;
		internal System.Windows.Forms.Button btnApply;

		public delegate void ApplyXDataFormEventHandler(object sender, DataForm form);

		public event ApplyXDataFormEventHandler ApplyXDataForm;

		public XDataRichDialog(DataForm dForm, string title, Session cnn)
		{
			// InitializeComponent creates the tab control, so it must run before Bind.
			InitializeComponent();
			this.Text = title;
			XDataBoundTabControl1.Bind(dForm, cnn);
		}

		protected override void Dispose( bool disposing )
		{
			// components is null-checked before disposal, and the base form is disposed either
			// way.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// <exclude/>
		/// </summary>
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.XDataBoundTabControl1 = new Raldatro.DrareTro.Administration.XDataBoundTabControl();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// XDataBoundTabControl1
			// 
			this.XDataBoundTabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.XDataBoundTabControl1.Location = new System.Drawing.Point(8, 8);
			this.XDataBoundTabControl1.Name = "XDataBoundTabControl1";
			this.XDataBoundTabControl1.Size = new System.Drawing.Size(456, 384);
			this.XDataBoundTabControl1.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(224, 400);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "&OK";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(306, 400);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "&Cancel";
			// 
			// btnApply
			// 
			this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnApply.Location = new System.Drawing.Point(388, 400);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(75, 23);
			this.btnApply.TabIndex = 3;
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// XDataRichDialog
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(472, 431);
			this.Controls.Add(this.XDataBoundTabControl1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnApply);
			this.MinimizeBox = false;
			this.Name = "XDataRichDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		
		public DataForm XDataForm 
		{ 
			get { return XDataBoundTabControl1.XDataForm; } 
		}

		/// <summary>
		/// Hands the form, as edited so far, to the ApplyXDataForm handlers; the dialog stays open.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e)
		{
			// With no subscribers the event is null, and Apply does nothing.
			if (ApplyXDataForm != null)
				ApplyXDataForm(this, XDataForm);
		}
	}
}
