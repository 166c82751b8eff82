#region Using directives

using System;
using System.Windows.Forms;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

#endregion

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// A data capable NumericUpDown for the Int32SingleField type.
	/// </summary>
	public class Int32FieldNumericUpDown : NumericUpDown
	{
		#region Private member variables

		private Int32SingleField _fld;
		/// <summary>
		/// True only while DataBind copies the field into the control, so the change event that
		/// copy raises is not written back into the field.
		/// </summary>
		private bool _binding;
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Constructor/Destructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public Int32FieldNumericUpDown()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Destructor.
		/// </summary>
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
		}

		#endregion

		#region Protected method overloads

		/// <summary>
		/// Handles windows paint messages.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			// Call the OnPaint method of the base class.
			base.OnPaint(pe);
		}

		/// <summary>
		/// Use this property to bind a data field to this control.
		/// </summary>
		public Int32SingleField DataSource
		{
			get { return this._fld; }
			set { this._fld = value; }
		}

		/// <summary>
		/// Calling this public method explicitly within the class
		///	enables binding to take place after the control has been
		/// instantiated.
		/// </summary>
		public void DataBind() 
		{  
			// With no bound field this does nothing and the control keeps its current value.
			if (_fld == null) return;

			// Setting Value raises OnValueChanged. The flag stops that echo from being stored back
			// into _fld. _fld.Value must lie between Minimum and Maximum, or the Value setter
			// throws.
			_binding = true;
			this.Value = (int)_fld.Value;
			_binding = false;
		}

		/// <summary>
		/// This method is overriden in order to trap the changing of the 
		/// underlying numeric value. Be aware that the event is also triggered
		/// by the binding code in this class.
		/// </summary>
		protected override void OnValueChanged(EventArgs e)
		{
			if ((!_binding) && (this._fld != null))
				this._fld.Value = (int) this.Value;

			base.OnValueChanged(e);
		}

		#endregion
	}
}
