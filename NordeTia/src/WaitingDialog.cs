/*
 * A small marquee progress dialog that stays on top. When it closes, it writes the active cell
 * value held by the Ribbon back into that cell.
 */
using System.Windows.Forms;

namespace NordeTia
{
    public partial class WaitingDialog : Form
    {
        Ribbon m_connect;

        public WaitingDialog()
        {
            InitializeComponent();            
        }

        public WaitingDialog(Ribbon i_connect)
        {
            InitializeComponent();  
            m_connect = i_connect;            
        }

        private void WaitingDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Built without a Ribbon, the dialog does nothing on close. Otherwise a true flag
            // writes the Key as a formula, and a false flag writes it as a raw value.
            if (m_connect == null)
                return;
            if (m_connect.ActiveCellValue.Value)
                m_connect.ActiveCell.Formula = m_connect.ActiveCellValue.Key;
            else
                m_connect.ActiveCell.Value2 = m_connect.ActiveCellValue.Key;         
        }
    }
}
