/*
 * Combo box that shows the options of a ListSingleField and copies the selected text back into the
 * field. Assign DataSource, then call DataBind to fill the list; the _binding flag keeps the fill
 * itself from writing back into the field.
 */
namespace Raldatro.DrareTro.Administration
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using Raldatro.DrareTro.Core.Extensions.Data.Fields;

    public class ListSingleFieldListBox : System.Windows.Forms.ComboBox
    {
        private ListSingleField _fld;
        /// <summary>
        /// True only while DataBind runs.
        /// </summary>
        private bool _binding;
        
		public ListSingleFieldListBox()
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

        public ListSingleField DataSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _fld; }

            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                // Does not refill the list; DataBind must be called afterwards.
                _fld = value;
            }
        }

        public void DataBind()
        {
            _binding = true;

            // Cleared first, so a second DataBind replaces the list rather than appending, and a
            // null field leaves it empty.
            this.Items.Clear();

            if (_fld != null)
            {
                foreach (Raldatro.DrareTro.Core.Extensions.Data.ListOption item in _fld.Options)
                    this.Items.Add(item.Value);

                // A null StringValue leaves Text unchanged.
                if (_fld.StringValue != null)
                    this.Text = _fld.StringValue;
            }

            _binding = false;
        }

        protected override void OnSelectedValueChanged(EventArgs e)
        {
            base.OnSelectedValueChanged (e);

            // Skipped during DataBind. Afterwards each selection change copies Text, the shown
            // string of the chosen option's Value, into the field.
            if (_binding == false && _fld != null)
            {
                _fld.StringValue = this.Text;
            }
        }

    }
}
