/*
 * Provides the base dialog for collecting formula parameters and an output cell in Excel. The
 * Excel application is pushed into the output ref-edit control. Add runs the overridable
 * validateControls and raises m_FillCell only if nothing cancelled. Closing only hides the form so
 * it can be shown again. Each hide raises m_ChangeEnabled.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using QUAREVIARefEdit;
using Excel = Microsoft.Office.Interop.Excel;

namespace NordeTia
{
    public partial class FormulaParamDialog : Form
	{
        private Excel.Application m_app;
		public FormulaParamDialog()
		{
			InitializeComponent();
		}

        public FormulaParamDialog(Excel.Application i_app) : this()
        {
            // Goes through the setter so the ref-edit control gets the same application.
            Application = i_app;
        }

        public Excel.Application Application
        {
            protected get
            {
                return m_app;
            }
            set
            {
                m_app = value;
                m_outRefEdit.SetApplication(m_app);
            }
        }

        public Excel.Range OutputRange
        {
            get
            {
                // Without an application there is no range; otherwise the ref-edit text is
                // resolved by ValidatingUtils.
                return Application == null ? null : ValidatingUtils.GetOutputRange(Application, m_outRefEdit.Text);
            }
            set
            {
                // Writes a relative A1 address, e.g. "B2" rather than "$B$2".
                m_outRefEdit.Text = value.get_Address(false, false, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing);
            }
        }

	    protected void outputRange_Validating(QUAREVIARefEdit.QUAREVIARefEdit i_sender, CancelEventArgs e)
        {
            ValidatingUtils.ValidateRange(i_sender, e, m_errorProvider, Application);
        }

	    public delegate void FillCellHandler(object sender, EventArgs e);
		public event FillCellHandler m_FillCell;
        public delegate void ChangeEnabled(object sender, EventArgs e);
		public event ChangeEnabled m_ChangeEnabled;

		protected void fillFormula()
		{
			try
			{
				// Handler exceptions derived from SystemException are shown in a message box
				// instead of leaving the dialog; other exceptions pass through.
				m_FillCell(this, new EventArgs());
			}
			catch(System.SystemException e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void FormulaParamDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancelling the close and hiding keeps this instance and its entered values for the
			// next show.
			Hide();
			e.Cancel = true;
		}

		private void FormulaParamDialog_VisibleChanged(object sender, EventArgs e)
		{
			if (!Visible)
				m_ChangeEnabled(this, new EventArgs());
			// Runs on both show and hide, so stale error icons never carry over and the ref-edit
			// selection is reapplied.
			m_errorProvider.Clear();
            m_outRefEdit.ApplySelection();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Visible = false;
		}

        protected virtual void validateControls(CancelEventArgs i_arg)
        {
            // no validation is done by default
        }

        /// <summary>
        /// Errors are cleared before subclass validation so only current problems are marked; the
        /// formula is filled only when no check set Cancel.
        /// </summary>
        protected virtual void btnOK_Click(object sender, EventArgs e)
        {
            CancelEventArgs arg = new CancelEventArgs();
            m_errorProvider.Clear();
            validateControls(arg);
            if (!arg.Cancel)
            {
                fillFormula();
            }
        }

        protected virtual void refEditEmpty_Validating(Control i_sender, CancelEventArgs i_e)
        {
            ValidatingUtils.ValidateEmptyTextControl(i_sender, i_e, m_errorProvider, "Please enter a commodity name");
        }

        protected void refEditSingleQuote_Validating(Control i_sender, CancelEventArgs i_e)
        {
            ValidatingUtils.ValidateSingleQuote(i_sender, i_e, m_errorProvider, "Please delete quote");
        }

        protected void listViewChecked_Validating(ListView i_sender, CancelEventArgs e)
        {
            ValidatingUtils.ValidateCheckedElements(i_sender, e, m_errorProvider, "Please select field(s)");   
        }

        protected void rangesIntersection_Validating(QUAREVIARefEdit.QUAREVIARefEdit i_sender1, QUAREVIARefEdit.QUAREVIARefEdit i_sender2, CancelEventArgs e)
        {
            ValidatingUtils.ValidateRangesIntersection(i_sender1, i_sender2, e, m_errorProvider, m_app
                , "Please, select different output fields (input and output fields are equal)");
        }
	}
}
