/*
 * Shows a DataForm for editing in a dialog. The constructor builds a DynamicXDataEmitter from the
 * form and hands its generated object to the property grid, which shows one row per supported
 * field, grouped under the form's title. The OK and Cancel buttons set the dialog result.
 * XDataForm returns the form that was passed in; the grid edits the generated object, not the form
 * itself.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// DataForm dialog
	/// </summary>
	public class XDataDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		internal System.Windows.Forms.Button btnOK;
		internal System.Windows.Forms.Button btnCancel;
		internal XDataBoundPropertyGrid XDataBoundPropertyGrid1;
		internal System.Windows.Forms.Label lblDescription;

		private DataForm _dForm;
		public DataForm XDataForm
		{
			get { return _dForm; }
		}

		///<summary>
		///Gets or sets the label below the title bar explaining the task of the dialog
		///</summary>
		public string Description
		{
			get{ return this.lblDescription.Text; }
			set{ this.lblDescription.Text=value;}
		}

		/// <summary>
		/// Creates an XDataDialog using the DataForm object passed in with the supplied header information
		/// displayed.
		/// </summary>
		/// <param name="dForm">DataForm that will be displayed in the dialog</param>
		/// <param name="title">Titel for the dialog</param>
		/// <param name="desc">Description of the DataForm</param>
		public XDataDialog(DataForm dForm, string title, string desc)
		{
			InitializeComponent();
			// The emitter copies the form's current values into its object, so the grid opens
			// showing them. InitializeComponent must run first so that the grid exists.
			XDataBoundPropertyGrid1.SelectedObject=new DynamicXDataEmitter(dForm).Instance;
			this.Text = title;
			this.Description = desc;
			_dForm = dForm;

			// Hiding the toolbar and showing the help pane lets each field's description, emitted
			// as a Description attribute, appear under the grid.
			XDataBoundPropertyGrid1.ToolbarVisible = false;
			XDataBoundPropertyGrid1.HelpVisible = true;
			XDataBoundPropertyGrid1.Refresh();
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.XDataBoundPropertyGrid1 = new XDataBoundPropertyGrid();
			this.lblDescription = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblDescription
			// 
			this.lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.lblDescription.Location = new System.Drawing.Point(8, 8);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(384, 32);
			this.lblDescription.TabIndex = 0;
			// 
			// XDataBoundPropertyGrid1
			// 
			this.XDataBoundPropertyGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.XDataBoundPropertyGrid1.Location = new System.Drawing.Point(8, 48);
			this.XDataBoundPropertyGrid1.Name = "XDataBoundPropertyGrid1";
			this.XDataBoundPropertyGrid1.Size = new System.Drawing.Size(384, 354);
			this.XDataBoundPropertyGrid1.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(236, 414);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(317, 414);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// XDataDialog
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(400, 450);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.XDataBoundPropertyGrid1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Name = "XDataDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
