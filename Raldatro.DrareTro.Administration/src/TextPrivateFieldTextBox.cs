#region Using directives
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
#endregion

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// A data capable TextBox for the TextPrivateField type.
	/// </summary>
	public class TextPrivateFieldTextBox : System.Windows.Forms.TextBox
	{
		#region Private member variables

		private TextPrivateField _fld;
		/// <summary>
		/// True only while DataBind copies the field into the box, so the TextChanged that copy
		/// raises is not written back.
		/// </summary>
		private bool _binding;
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Constructor/Destructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public TextPrivateFieldTextBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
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
		public TextPrivateField DataSource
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
			// With no bound field this does nothing and the box keeps its current text.
			if (_fld == null) return;

			// Setting Text raises OnTextChanged. The flag stops that echo from being stored back
			// into _fld.
			_binding = true;
			// A null field value shows as an empty box, because the Text setter turns null into an
			// empty string.
			this.Text = (string)_fld.Value;
			_binding = false;
		}

		/// <summary>
		/// This method is overriden in order to trap the changes to the 
		/// underlying text. Be aware that the event is also triggered
		/// by the binding code in this class.
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			// TextChanged fires on every edit, so the field is updated once per keystroke, not
			// when focus leaves.
			if ((!_binding) && (this._fld != null))
			{
				this._fld.Value = this.Text;
			}

			base.OnTextChanged(e);
		}

		#endregion
	}
}
