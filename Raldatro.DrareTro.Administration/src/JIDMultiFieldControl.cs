namespace Raldatro.DrareTro.Administration
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Raldatro.DrareTro.Core.Extensions.Data;
	using Raldatro.DrareTro.Core.Extensions.Data.Forms;
	using Raldatro.DrareTro.Core.Extensions.Data.Fields;

	using Raldatro.DrareTro.Base;

	using Raldatro.DrareTro.Core;

	/// <summary>
	/// Control bound to a JIDMultiField.
	/// </summary>
	public class JIDMultiFieldControl : System.Windows.Forms.UserControl
	{
		private Raldatro.DrareTro.Core.Extensions.Data.Fields.JIDMultiField _fld;
		private Raldatro.DrareTro.Core.Session _cnn;

		internal System.Windows.Forms.GroupBox grpRoot;
		internal System.Windows.Forms.PictureBox picImage;
		internal System.Windows.Forms.Label lblDescription;
		internal System.Windows.Forms.Button btnEdit;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public JIDMultiFieldControl(Session cnn)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The session is kept for editing the JID list; the designer cannot create this
			// control because it has no parameterless constructor.
			this._cnn = cnn;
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
			this.grpRoot = new System.Windows.Forms.GroupBox();
			this.picImage = new System.Windows.Forms.PictureBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.btnEdit = new System.Windows.Forms.Button();
			this.grpRoot.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpRoot
			// 
			this.grpRoot.Controls.Add(this.picImage);
			this.grpRoot.Controls.Add(this.lblDescription);
			this.grpRoot.Controls.Add(this.btnEdit);
			// 
			// btnEdit
			// 
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// JIDMultiFieldControl
			// 
			this.Controls.Add(this.grpRoot);
			this.grpRoot.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region reusable UntypedFieldsControls
		/// <summary>
		/// binds a 'Control' handeling simple character data field to the control
		/// </summary>
		public JIDMultiField DataSource
		{
			get
			{
				return _fld;
			}
			set
			{
				_fld=value;
				this.DataBind();
			}
		}
		

		/// <summary>
		/// Binds the Field object to a control - the purpose of this method is fairly simple to answer:
		/// The acutal raw data represented by the field (which in the code is accessed by field.value) will
		/// remain "summarised" by the sub class of Field for the lifetime of the field and it's 
		/// use in an object model.  For Example: suppose we have a DateTimeField - we may want
		/// to be able to do a veriety of time related functions with this connection:
		/// 
		///					DateTimeField.tostring(DateFormat.Full) - returns a fully formatted
		///																date time string
		///	
		/// To maintain this separation, we must later bind the field to a presentation control.  It is trivial to use
		/// this binding method to actually set the value of a field with events from user input, but it is not recommended
		/// that this approach be used as data-submit is well tooled for the job already. 
		/// </summary>
		/// 

		public void DataBind()
		{
		}
		#endregion

		/// <summary>
		/// Derived controls can replace the picture by overriding this property; the base version
		/// reads and writes the picture box directly.
		/// </summary>
		protected virtual Image DisplayImage
		{
			get
			{
				return this.picImage.Image;
			}
			set
			{
				this.picImage.Image=value;
			}
		}



		/// <summary>
		/// Clicking Edit does nothing.
		/// </summary>
		private void btnEdit_Click(object sender, System.EventArgs e)
		{

		}
	}
}
