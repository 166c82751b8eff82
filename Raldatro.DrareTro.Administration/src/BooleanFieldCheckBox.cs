/*
 * A check box tied to a BooleanField. DataBind copies the field's text into Checked, and a user's
 * change to Checked writes "1" or "0" back into the field. A flag is raised while DataBind sets
 * Checked, so that the change it causes is not written back into the field it was just read from.
 */
using System;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

using System.Drawing.Imaging;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;


namespace Raldatro.DrareTro.Administration
{
	public class BooleanFieldCheckBox : CheckBox
	{
		private System.ComponentModel.IContainer components = null;

		public BooleanFieldCheckBox()
		{
		}
		#region IDisposable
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
		#endregion
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
		
		#region OnPaint requirements
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint (pe);
		}
		#endregion

		#region DataBinding Support
		private BooleanField _fld;

		public BooleanField DataSource
		{
			set 
			{
				_fld = value;
			}
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _fld;
			}
		}
		
		private bool _binding = false;
		public void DataBind()
		{
			// DataSource must be set before calling. A null or empty value leaves Checked as it
			// was.
			if (!string.IsNullOrEmpty(_fld.StringValue))
			{
				_binding = true;
				
				// Convert.ToInt16 throws on text that is not a number. Any number other than 1
				// unchecks the box; for example, "0" and "2" both leave Checked false.
				if (System.Convert.ToInt16(_fld.StringValue) == 1)
				{
					this.Checked = true;
				}
				else
				{
					this.Checked = false;
				}
				
				_binding = false;
			}
		}
		
		protected override void OnCheckedChanged(System.EventArgs e)
		{
			base.OnCheckedChanged (e);
			// Skipped while DataBind is running, so binding does not write back the value it just
			// read. With no DataSource, a user's change to the box only updates the control.
			if (!_binding)
			{
				if(_fld != null)
				{
					if (this.Checked)
					{
						// The field is cleared before the new text is set, so the field holds only
						// "1" or "0" afterwards.
						_fld.ClearValue();
						_fld.StringValue = "1";
					}
					else
					{
						_fld.ClearValue();
						_fld.StringValue = "0";
					}
				}
			}
		}
		#endregion

	}
}
