/*
 * Shows and edits the value of a JIDSingleField in a text box. Setting DataSource copies the field
 * value into the text, and every text change is written back into the field, with exceptions from
 * the field ignored. While unfocused, the control paints its own text trimmed with a path-style
 * ellipsis; while focused, it leaves painting to the base control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Raldatro.DrareTro.Core.Extensions.Data.Fields;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// Text box bound to a JIDSingleField.
	/// </summary>
	public class JIDSingleTextBox : System.Windows.Forms.TextBox
	{
		private JIDSingleField _fld;
		private System.ComponentModel.IContainer components = null;

		public JIDSingleTextBox()
		{
			InitializeComponent();

			// Wired once here, so the write-back runs for user typing and for DataBind alike.
			this.TextChanged += new EventHandler(JIDSingleTextBox_TextChanged);
		}

		/// <summary> 
		/// Clean up any resources being used.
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
			// 
			// JIDSingleTextBox
			// 
			this.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;

		}
		#endregion

		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;

			if (this.Focused == false)
			{
				if (g.VisibleClipBounds != null)
				{
					StringFormat fmt = new StringFormat();
					// Long text keeps its start and end with the middle replaced by an ellipsis,
					// and NoWrap keeps it on one line.
					fmt.Trimming = StringTrimming.EllipsisPath;
					fmt.FormatFlags = StringFormatFlags.NoWrap;

					// Filling with the back color first erases whatever was drawn in the visible
					// area before.
					g.FillRectangle(new SolidBrush(this.BackColor), g.VisibleClipBounds);
					g.DrawString(
						this.Text, 
						this.Font, 
						new SolidBrush(this.ForeColor), 
						g.VisibleClipBounds,
						fmt);
				}
			}
			else
			{
				base.OnPaint (pe);
			}
		}

		public JIDSingleField DataSource
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _fld;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				// Assigning the same field again neither rebinds nor overwrites the text.
				if (!Object.Equals(value, _fld))
				{
					_fld = value;
					DataBind();
				}
			}
		}

		public void DataBind()
		{
			if (_fld != null)
				base.Text = _fld.Value.ToString();
			else
				base.Text = "";
		}

		private void JIDSingleTextBox_TextChanged(object sender, EventArgs e)
		{
			if (_fld != null)
			{
				try
				{
					// An exception from the field is swallowed, so the typed text stays in the box
					// even when the field refuses it.
					_fld.Value = this.Text;
				}
				catch {}						
			}
		}
	}
}
