namespace Raldatro.DrareTro.Administration 
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms; 

	using Raldatro.DrareTro.Core.Extensions.Data.Forms;
	using Raldatro.DrareTro.Core.Extensions.Data.Fields;


	/// <summary>
	/// Text box bound to an UntypedDataField.
	/// </summary>
	public class UntypedFieldTextBox : RichTextBox
	{
		private Raldatro.DrareTro.Core.Extensions.Data.Fields.UntypedDataField _fld;
		private bool _binding;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public UntypedFieldTextBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		#region reusable UntypedFieldsControls
		/// <summary>
		/// binds a 'Control' handeling simple character data field to the control
		/// </summary>
		public UntypedDataField DataSource
		{
			get
			{
				return _fld;
			}
			set
			{
				_fld=value;
				DataBind();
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
			// Setting DataSource to null clears the control.
			if (_fld == null)
			{
				this.Text = string.Empty;
				return;
			}
			this.Width = DraretroUtils.GetControlWidth(_fld);

			// A field with a null value leaves the control's previous text in place, unlike the
			// date picker, which puts in a default.
			if (_fld.StringValue != null)
			{

				// The flag keeps OnTextChanged from writing the loaded text straight back into the
				// field.
				_binding = true;
				this.Text=_fld.StringValue;
				_binding = false;
			}
		}
		#endregion


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// UntypedFieldTextBox
			// 
			// 
		}
		#endregion

		protected override void OnPaint( PaintEventArgs pe )
		{
			base.OnPaint (pe);
		}


		protected override void OnTextChanged(EventArgs e)
		{
			// Only text typed by the user is copied into StringValue; changes made while binding
			// or before a field is set are ignored.
			if (_fld != null && !_binding)
			{
				_fld.StringValue = this.Text;
			}
			base.OnTextChanged(e);
		}

	}
}
