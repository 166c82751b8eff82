// Stand-in for Component Factory's Krypton Toolkit KryptonForm and PaletteMode: a plain WinForms form that keeps its palette choice.
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    public enum PaletteMode
    {
        Global,
        Office2007Black
    }

    public class KryptonForm : Form
    {
        public PaletteMode PaletteMode { get; set; }

        public bool WindowActive { get; set; }
    }
}
