/*
 * Draws a one-line note on a ClearShape background: left text after an optional image, and a
 * status text aligned to the right. publicLayout computes the image, text and right-text
 * rectangles from the client area. It runs on resize, on text changes and in Show, and OnPaint and
 * GetImageRectangle use those rectangles. Show and Hide animate the note through Tweener objects
 * that change opacity and height. Each show tween is chained to a hide tween with a 5000 delay, so
 * an opened note hides itself again, and a new Show stops the previous chain first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

using Raldatro.Drawing;

namespace Raldatro.Windows.Forms
{
    /// <summary>
    /// Represents a Note control.
    /// </summary>
    public class NoteControl : ClearShape
    {
        #region "Private Variables"

        private string rightText = "";
        private Font rightTextFont;
        private Rectangle rightTextRect;
        private Rectangle textRect;
        private Rectangle imageRect;
        
        #endregion "Private Variables"

        #region "Auto Hide Methods"

        /// <summary>
        /// Controls how Show and Hide animate: whether animation runs at all, whether opacities
        /// fade, whether the height grows and shrinks, the duration and the easing. IsAnimating
        /// only reports whether AnimationCount is above zero.
        /// </summary>
        public class NoteAnimationSettings
        {
            public bool Enabled { get; set; }
            public bool Fading { get; set; }
            public bool Resize { get; set; }
            public int Duration { get; set; }
            public Tweener.ease EasingFunction { get; set; }
            public bool IsAnimating { get { return AnimationCount > 0; } }
            public int AnimationCount { get; set; } 
        }

        public NoteAnimationSettings AnimationSettings { get; set; }

        /// <summary>
        /// Holds the delayed hide tween that the latest show tween chains to.
        /// </summary>
        protected Tweener AutoHideTweener { get; set; }
        private Tweener LastOpenTweener { get; set; }

        /// <summary>
        /// Gets the is expanded.
        /// </summary>
        public bool IsExpanded { get { return Height > 5 && Visible; } }
        /// <summary>
        /// Gets the is faded.
        /// </summary>
        public bool IsFaded { get { return FillOpacity < 2 || Visible == false; } }
        /// <summary>
        /// Creates the tweener.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="isShowing">if set to <c>true</c> [is showing].</param>
        /// <returns></returns>
        protected Tweener CreateTweener(NoteAnimationSettings settings, bool isShowing) { return CreateTweener(settings, isShowing, 0); }

        /// <summary>
        /// Builds a tween toward the shown state (opacities 255, height 22) or the hidden state
        /// (both 0). It only includes the properties the settings enable. A show tween always gets
        /// a hide tween as its successor, created with this control's AnimationSettings and a 5000
        /// delay and stored in AutoHideTweener, which is how an opened note closes without a Hide
        /// call.
        /// </summary>
        protected virtual Tweener CreateTweener(NoteAnimationSettings settings, bool isShowing, int delay)
        {
            TweenPairs pairs = new TweenPairs();
            
            if (settings.Fading)
            {
                // Opacities run from 0 to 255 here; the hide tween targets 0 for both border and
                // fill.
                float value = (isShowing) ? 255 : 0;
                pairs.Add("BorderOpacity", value);
                pairs.Add("FillOpacity", value);
            }

            if (settings.Resize)
            {
                float value = (isShowing) ? 22 : 0;
                pairs.Add("Height", value);
            }

            Tweener next = null;

            if (isShowing)
                next = AutoHideTweener = CreateTweener(AnimationSettings, false, 5000);

            return new Tweener(this, pairs, settings.EasingFunction, settings.Duration, delay, next);
        }

        public string RightText
        {
            get { return rightText; }
            set
            {
                if (!rightText.Equals(value))
                {
                    rightText = value;
                    publicLayout();
                }
            }
        }
        
        public Font RightTextFont
        {
            get { return rightTextFont; }
            set
            {
                if (!rightTextFont.Equals(value))
                {
                    rightTextFont = value;
                    publicLayout();
                }
            }
        }

        public Color RightTextForeColor { get; set; }

        public NoteControl()
        {
            Initialize();
        }

        public NoteControl(string text, string rightAlignedText, bool performInitialLayout)
        {
            Initialize();
            
            Text = text;
            // Assigning the field directly skips the RightText setter's layout, so the rectangles
            // are only computed here when performInitialLayout is true, or later on resize or
            // Show.
            rightText = rightAlignedText;

            if (performInitialLayout)
                publicLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.TryDispose(rightTextFont);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out three rectangles inside a 1 px margin. The right text is measured and pinned to
        /// the right edge. The image slot starts 2 px from the left and is as wide as Image, or 0
        /// wide without one. The main text starts 1 px after the slot and stops at the right text
        /// if it would reach it. Example: a 200×22 client with right text 50×13 gives a right-text
        /// rectangle of (150, 5, 49, 13). With no image the main text starts at x=3, and text 100
        /// px wide ends at 103.
        /// </summary>
        private void publicLayout()
        {
            Rectangle client = ClientRectangle;

            int right = client.Right-1;
            int top = client.Top+1;
            int bottom = client.Bottom-1;

            Size s = TextRenderer.MeasureText(rightText, rightTextFont, new Size(client.Width, bottom - top),
                TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);

            int rightTextRect_Left = right - s.Width + 1;
            int height = bottom - top;

            top += (height / 2) - (s.Height / 2);
            height = s.Height;

            rightTextRect = new Rectangle(rightTextRect_Left, top, right - rightTextRect_Left, height);


            int left = client.Left+2;
            top = client.Top+1;
            bottom = client.Bottom-1;

            int width = 0;
            if (Image != null) width = Image.Width;

            int right2 = left + width;

            imageRect = new Rectangle(left, top, right2 - left, bottom - top);


            left = client.Left + imageRect.Right+1;
            top = client.Top+1;
            bottom = client.Bottom-1;

            s = TextRenderer.MeasureText(Text, Font, new Size(client.Width, bottom - top),
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis);

            // Keeps the main text clear of the right text. If its measured end would fall within 1
            // px of the right text's left edge, it is clipped to that edge.
            right = ((left + s.Width) < rightTextRect.Left-1) ? (left + s.Width) : (rightTextRect.Left);

            height = bottom - top;

            top += (height / 2) - (s.Height / 2);
            height = s.Height;

            textRect = new Rectangle(left, top, right - left, height);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            publicLayout();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // The base class paints the shape and image first, so both strings are drawn on top of
            // it inside the rectangles from publicLayout.
            base.OnPaint(pe);

            pe.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            using (SolidBrush brush = new SolidBrush(base.ForeColor))
                pe.Graphics.DrawString(Text, Font, brush, textRect);

            using ( SolidBrush brush = new SolidBrush(RightTextForeColor) )
                pe.Graphics.DrawString(rightText, rightTextFont, brush, rightTextRect);
        }

        protected override Rectangle GetImageRectangle()
        {
            return imageRect;
        }

        private void Initialize()
        {
            // By default animation fades and resizes over 250 with easeOutQuad.
            AnimationSettings = new NoteAnimationSettings
                                    {
                                        Enabled = true,
                                        Fading = true,
                                        Resize = true,
                                        Duration = 250,
                                        EasingFunction = Tweener.easeOutQuad
                                    };

            Text = "John Doe has paused typing";
            rightText = "Available";

            Font = new Font("Segoe UI", 8.25f, FontStyle.Regular);
            rightTextFont = new Font("Segoe UI", 8.25f, FontStyle.Regular);
            RightTextForeColor = Color.ForestGreen;

            Image = null;

            SizeMode = PictureBoxSizeMode.Normal;
            BackColor = Color.Transparent;
            BackColorGradientAngle = 0;
            BackColorOpacity = 255;
            BackGradientColor = Color.Empty;

            BorderColor = Color.FromArgb(187, 187, 187);
            BorderOpacity = 255;
            BorderThickness = 1;
            BottomLeft = false;
            BottomRight = false;
            CornerRadius = 2;
            FillColor = Color.LightGoldenrodYellow;
            FillColorGradientAngle = 90;
            FillGradientColor = Color.Empty;
            FillOpacity = 255;
            ForceClearOnRepaint = false;
            RectanglePadding = new Padding(0, 0, 1, 1);
            Smoothing = SmoothingMode.HighQuality;
            TabStop = false;
            TopLeft = false;
            TopRight = false;
            UseGDI32ForBackground = false;
        }

        /// <summary>
        /// Shows the specified text value.
        /// </summary>
        /// <param name="textValue">The text value.</param>
        /// <param name="rightTextValue">The right.</param>
        public new void Show(string textValue, string rightTextValue)
        {
            Text = textValue;
            RightText = rightTextValue;
            publicLayout();

            // Invalidate followed by Update repaints the new text right away, before any animation
            // starts.
            Invalidate();
            Update();

            if (AnimationSettings.Enabled)
            {
                // A hidden note is set to zero opacity and zero height before it is made visible,
                // so the show tween grows it from nothing instead of flashing at full size.
                if (Visible == false)
                {
                    if (AnimationSettings.Fading)
                        BorderOpacity = FillOpacity = 0;

                    if (AnimationSettings.Resize)
                        Height = 0;

                    Visible = true;
                }

                // Clearing the previous show tween's chained tween and setting its stop flag keeps
                // its pending auto-hide from firing. The new tween then brings its own hide tween,
                // so the 5000 delay starts again from this call.
                if (LastOpenTweener != null)
                {
                    LastOpenTweener.chainedTweener = null;
                    LastOpenTweener.stop = true;
                }

                LastOpenTweener = CreateTweener(AnimationSettings, true);
                Tweener.add(LastOpenTweener);
            }
        }

        public new void Hide()
        {
            if (AnimationSettings.Enabled)
            {
                // With animation on, the hide tween only changes the enabled opacities and height.
                // Visible is set to false only on the non-animated path.
                Tweener.add(CreateTweener(AnimationSettings, false));
            }
            else
                Visible = false;
        }

        #endregion "Auto Hide Methods"
    }
}
