using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Forms
{
    /// <summary>
    /// Dialog whose background is a vertical gradient from the control colour to a lighter one.
    /// </summary>
    public class GradientForm : Form
    {
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (ClientRectangle.Width == 0 || ClientRectangle.Height == 0)
                return;
            using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle,
                SystemColors.ControlLightLight, SystemColors.Control, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }
    }
}
