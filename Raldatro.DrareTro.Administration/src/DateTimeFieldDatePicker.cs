namespace Raldatro.DrareTro.Administration 
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	using Raldatro.DrareTro.Core.Extensions.Data.Fields;

	using Raldatro.DrareTro.Core.Extensions.Data.Forms;

	/// <summary>
	/// Date picker bound to a DateTimeField.
	/// </summary>
	public class DateTimeFieldDatePicker : System.Windows.Forms.DateTimePicker
	{
		private Raldatro.DrareTro.Core.Extensions.Data.Fields.DateTimeField _fld;
		private bool _binding;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public DateTimeFieldDatePicker()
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// DateTimeFieldDatePicker
			// 
			// 
		}
		#endregion

		protected override void OnPaint( PaintEventArgs pe )
		{
			base.OnPaint (pe);
		}

		#region reusable code for all UntypedFieldControls :
		public DateTimeField DataSource
		{
			get
			{
				return _fld;
			}
			set
			{
				_fld = value;
				this.DataBind();
			}
		}
		public void DataBind()
		{
			// Setting DataSource to null leaves the control as it is; a date picker has no empty value.
			if (_fld == null)
			{
				return;
			}
			this.Width = DraretroUtils.GetControlWidth(_fld);

			//This always Binds the fld having the initial value
			if (_fld.Value != null)
			{
				// The flag stops OnValueChanged from writing the field's own value back into it
				// while the control is being loaded from the field.
				_binding = true;
				this.Value = _fld.DateTimeValue;
				_binding = false;
			}

			//after binding the value to the source the default value 
			//instance is initialised, in case if it is null
			if (_fld.Value == null)
			{
				// A field with no value shows the current time, and since _binding is false here,
				// that time is also written into the field.
				this.Value = DateTime.Now;
			}
		}

		#endregion
		protected override void OnValueChanged(EventArgs eventargs)
		{
			// Only user edits reach the field; changes made during binding, or before any field is
			// set, are not written back.
			if (_fld != null && !_binding)
			{
				_fld.Value = this.Value;
			}
			base.OnValueChanged(eventargs);
		}


	}
}
