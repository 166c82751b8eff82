// Stand-in for Component Factory's Krypton Toolkit KryptonLinkLabel: a WinForms label showing Values.Image and Values.Text that raises LinkClicked when clicked.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    public class KryptonLinkLabel : Label
    {
        public KryptonLinkLabel()
        {
            Values = new LabelValues(this);
            Cursor = Cursors.Hand;
            ForeColor = Color.Blue;
            ImageAlign = ContentAlignment.MiddleLeft;
            TextAlign = ContentAlignment.MiddleRight;
        }

        public LabelValues Values { get; private set; }

        public event EventHandler LinkClicked;

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (LinkClicked != null)
                LinkClicked(this, e);
        }
    }

    public class LabelValues
    {
        private readonly Label owner;

        internal LabelValues(Label owner)
        {
            this.owner = owner;
        }

        public Image Image
        {
            get { return owner.Image; }
            set { owner.Image = value; }
        }

        /// <summary>
        /// Stored only; unlike Krypton, this color is never made transparent in Image.
        /// </summary>
        public Color ImageTransparentColor { get; set; }

        public string Text
        {
            get { return owner.Text; }
            set { owner.Text = value; }
        }
    }
}
