/*
 * Text box bound to a TextSingleField. DataBind copies the field's StringValue into the box, and
 * each later text change copies the box's text back. The _binding flag stops DataBind's own
 * assignment from being written back.
 */
namespace Raldatro.DrareTro.Administration
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using Raldatro.DrareTro.Core.Extensions.Data.Fields;

    public class TextSingleFieldTextBox : System.Windows.Forms.TextBox
    {
        private TextSingleField _fld;
        private bool _binding;

		public TextSingleFieldTextBox()
		{
			//This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!(components == null))
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
        }
        
        private System.ComponentModel.IContainer components;
        [System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
        }

        public TextSingleField DataSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _fld; }

            [System.Diagnostics.DebuggerStepThrough]
            set 
            {
                _fld = value;
            }
        }

        public void DataBind()
        {
            _binding = true;

            if (_fld != null)
            {
                // A null StringValue shows as an empty box, since TextBox turns a null Text into
                // an empty string.
                this.Text = _fld.StringValue;
            }
            else
                this.Text = "";

            _binding = false;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged (e);

            // Runs on every keystroke, so the field holds the current text. Nothing is copied
            // while _binding is set or when there is no field.
            if (_binding == false && _fld != null)
                _fld.StringValue = this.Text;
        }
    }
}
