using System;
using System.ComponentModel;
using System.Windows.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

namespace Raldatro.DrareTro.Administration
{
    /// <summary>
    /// A list box that shows and selects the options of a ListMultiField. DataBind must be called
    /// after DataSource is set.
    /// </summary>
    public class ListMultiFieldListBox : ListBox
    {
        public ListMultiFieldListBox()
        {
        }

        private ListMultiField _fld;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        private bool _binding = false;

        public ListMultiField DataSource
        {
            get
            {
                return this._fld;
            }

            set
            {
                this._fld = value;
            }
        }

        public void DataBind(){
            _binding = true;
            int j;
            // _fld must be set, or this throws.
            this.Items.Clear();

            if(_fld.Options != null )
            {
                // Sorted is set before the options are added, so each lands in its alphabetical
                // place and a selected entry stays selected as later ones are added.
                this.Sorted = true;
                for(int i = _fld.Options.Count-1; i >= 0; i--)
                {
                    j = this.Items.Add(_fld.Options[i].ToString());
                    // An option whose value is among the field's values becomes the selection.
                    if (_fld.Values.Contains(_fld.Options[i].Value))
                    {
                        this.SelectedIndex = j;
                    }
                }
                // If nothing matched, an empty entry is added and selected.
                if (this.SelectedIndex < 0)
                {
                    this.SelectedIndex = this.Items.Add("");
                }
            }

            _binding = false;
        }

        protected override void OnSelectedValueChanged(EventArgs e)
        {
            base.OnSelectedValueChanged(e);
        }

    }
}
