namespace Raldatro.DrareTro.Administration 
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	using Raldatro.DrareTro.Core.Extensions.Data.Forms;
	using Raldatro.DrareTro.Core.Extensions.Data.Fields;


	/// <summary>
	/// Text box bound to a TextMultiField.
	/// </summary>
	public class TextMultiFieldTextBox : RichTextBox
	{
		private Raldatro.DrareTro.Core.Extensions.Data.Fields.TextMultiField _fld;
		private bool _binding;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public TextMultiFieldTextBox()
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
		/// binds a 'Control' handeling TextMultiField data field to the control
		/// </summary>
		public TextMultiField DataSource
		{
			get
			{
				return this._fld;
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
			// Setting DataSource to null clears the control.
			if (_fld == null)
			{
				this.Text = string.Empty;
				return;
			}
			this.Width = DraretroUtils.GetControlWidth(_fld);

			// Any failure reading or showing the value is written to debug output and swallowed,
			// so the control may stay empty.
			try
			{
				if (_fld.StringValue!= null)
				{

					// If the assignment throws, _binding stays true and later typing is no longer
					// copied to the field.
					_binding = true;
					Text=_fld.StringValue;
					_binding = false;
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Debug.Write (e.Message);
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
			// TextMultiFieldTextBox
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
			if (_fld != null && !_binding)
			{
				// User edits are written back through ValueString, the same property that binding
				// reads.
				_fld.StringValue = Text;
			}
			base.OnTextChanged(e);
		}

	}
}
