using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace QUAREVIARefEdit
{
    /// <summary>
    /// Text box for a cell reference or a literal; its button takes the address of Excel's current selection.
    /// </summary>
    public class QUAREVIARefEdit : UserControl
    {
        /// <summary>
        /// Fills the control; the button below is docked right, so the text box takes the remaining
        /// width.
        /// </summary>
        private readonly TextBox m_edit = new TextBox { Dock = DockStyle.Fill };
        private readonly Button m_pickButton = new Button { Dock = DockStyle.Right, Width = 22, Text = "..." };
        private Excel.Application m_app;

        public QUAREVIARefEdit()
        {
            Controls.Add(m_edit);
            Controls.Add(m_pickButton);
            m_pickButton.Click += (s, e) => ApplySelection();
            // Re-raises the inner text box's change as this control's TextChanged, so handlers on
            // the control see edits.
            m_edit.TextChanged += (s, e) => OnTextChanged(e);
        }

        public bool UseAbsoluteRange { get; set; }

        protected override System.Drawing.Size DefaultSize => new System.Drawing.Size(150, 20);

        [Browsable(true)]
        public override string Text
        {
            get { return m_edit.Text; }
            set { m_edit.Text = value; }
        }

        public void SetApplication(Excel.Application i_app)
        {
            m_app = i_app;
        }

        public void ApplySelection()
        {
            // A selection that is not a Range (a shape or chart), or no application, gives null
            // and leaves the text unchanged.
            var selection = m_app?.Selection as Excel.Range;
            if (selection != null)
                Text = selection.get_Address(UseAbsoluteRange, UseAbsoluteRange, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing);
        }

        public bool GetIsRange()
        {
            // With no application or empty text there is nothing to resolve, so a literal counts
            // as not a range.
            if (m_app == null || Text.Length == 0)
                return false;
            try
            {
                // Excel throws COMException for text that is not a valid reference; that case
                // reports false.
                return m_app.Range[Text] != null;
            }
            catch (COMException)
            {
                return false;
            }
        }
    }
}
