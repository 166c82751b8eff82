/*
 * Provides a ListView that paints its own items and subitems with an image-and-text layout, and
 * switches between four image sizes through the Zoom property. The constructor builds one
 * ImageList per ZoomSize value, and AddAvatar puts a thumbnail of each avatar into all four lists
 * under the same key. Zoom makes one of those lists the SmallImageList, and DrawItem reads its
 * images from that list, so the drawn icons follow the zoom level. Owner drawing and double
 * buffering are turned off in a terminal server session, so the custom draw path runs only on a
 * local console. GetPreferredSize adds up item bounds so the control can size itself to its rows.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Raldatro.Drawing;
using System.Drawing;

namespace Raldatro.Windows.Forms
{
    public class ClearListView : ListView
    {
        /// <summary>
        /// Each member's value is the pixel edge of the matching image list, so casting it to int
        /// gives the ImageSize used in the constructor and in AddAvatar.
        /// </summary>
        public enum ZoomSize { small=16, medium=24, large=32, xlarge=48 }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetSystemMetrics(int nIndex);
        private const int SM_REMOTESESSION = 0x1000;

        public bool FocusCuesEnabled { get; set; }

        public ImageList SmallImages { get; set; }
        public ImageList MediumImages { get; set; }
        public ImageList LargeImages { get; set; }
        public ImageList XLargeImages { get; set; }
        
        /// <summary>
        /// True in a terminal server session. It is read only by the constructor, which then leaves
        /// painting to the native control.
        /// </summary>
        private bool runningThin;
        #region "Constructors & Dispose"
        public ClearListView()
        {
            // In a remote session the control keeps native drawing and uses AllPaintingInWmPaint
            // without double buffering. Locally it uses OptimizedDoubleBuffer and OwnerDraw, which
            // routes painting through OnDrawItem and OnDrawSubItem.
            runningThin = System.Windows.Forms.SystemInformation.TerminalServerSession;
            SetStyle(runningThin ? ControlStyles.AllPaintingInWmPaint : ControlStyles.OptimizedDoubleBuffer, true);
            DoubleBuffered = !runningThin;
            OwnerDraw = !runningThin;

            FocusCuesEnabled = false;
            // This goes through the ShowGroups override below, so it also calls UpdateListView.
            ShowGroups = true;
            // All four lists use 32-bit colour depth so avatar thumbnails keep their alpha
            // channel. Their sizes are 16, 24, 32 and 48 pixels.
            SmallImages = new ImageList { ImageSize = new Size((int)ZoomSize.small, (int)ZoomSize.small), ColorDepth = ColorDepth.Depth32Bit };
            MediumImages = new ImageList { ImageSize = new Size((int)ZoomSize.medium, (int)ZoomSize.medium), ColorDepth = ColorDepth.Depth32Bit };
            LargeImages = new ImageList { ImageSize = new Size((int)ZoomSize.large, (int)ZoomSize.large), ColorDepth = ColorDepth.Depth32Bit };
            XLargeImages = new ImageList { ImageSize = new Size((int)ZoomSize.xlarge, (int)ZoomSize.xlarge), ColorDepth = ColorDepth.Depth32Bit };
        }
        protected override void Dispose(bool disposing)
        {
            // The four lists are created by the constructor but are never handed to the base
            // control as owned, so they are disposed here whatever the value of disposing.
            if (SmallImages != null)
                SmallImages.Dispose();

            if (MediumImages != null)
                MediumImages.Dispose();

            if (LargeImages != null)
                LargeImages.Dispose();

            if (XLargeImages != null)
                XLargeImages.Dispose();

            base.Dispose(disposing);
        }
        #endregion "Constructors & Dispose"
        
        #region "Auto Size & AutoSizeMode implementation"

        /// <summary>
        /// While the control is hidden the base size is returned. With no items the result is 0 by
        /// 0. Otherwise width is the widest item and height is the sum of item heights. With
        /// ShowGroups on, each group also adds one row of the first item's height as its header.
        /// Example: ungrouped items 20 px high and 100, 150 and 120 px wide give 150 by 60. Two
        /// groups holding two items and one item of 20 px give 2×20 + 3×20 = 100 px.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            if (!Visible)
                return base.GetPreferredSize(proposedSize);

            int height = 0;
            int width = 0;
            int itemHeight = 0;

            if (Items.Count > 0)
            {
                Rectangle itemBounds = Items[0].Bounds;

                itemHeight = itemBounds.Height;
            }

            if (Items.Count > 0 && ShowGroups == false)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    height += Items[i].Bounds.Height;

                    if (Items[i].Bounds.Width > width)
                        width = Items[i].Bounds.Width;
                }

            }
            else if (Items.Count > 0 && ShowGroups == true)
            {
                // Only items that belong to a group are counted in this branch. Items with no
                // group add nothing to the height.
                for (int i = 0; i < Groups.Count; i++)
                {
                    height += itemHeight; // GroupHeight

                    for (int j = 0; j < Groups[i].Items.Count; j++)
                    {
                        height += Groups[i].Items[j].Bounds.Height;

                        if (Groups[i].Items[j].Bounds.Width > width)
                            width = Groups[i].Items[j].Bounds.Width;
                    }
                }

            }

            return new Size(width, height);
        }

        #endregion "Auto Size & AutoSizeMode implementation"

        #region "On Owner Draw"
        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            base.OnDrawSubItem(e);

            // Subitem 0 is the item's own column. It is drawn as image plus text with no white
            // background behind the image, and the method returns so the text is not also drawn as
            // a plain subitem.
            if (e.Item.SubItems.IndexOf(e.SubItem) == 0)
            {
                DrawItem(e.Graphics, e.Item, true, true, false);
                return;
            }

            DrawSubItem(e.Graphics, e.SubItem);
        }

        /// <summary>
        /// Draws the subitem text right-aligned and vertically centred in its bounds. The rectangle
        /// is first made as wide as the column, then moved right by the spare width and narrowed to
        /// the text width, then moved 2 px left. Example: bounds X=100, width 80, text 30 wide
        /// gives diff 50, X=150, width 30, and finally X=148. Vertically, bounds Y=10, height 20
        /// and text height 14 give Y = 10 + (10 − 7) = 13.
        /// </summary>
        private void DrawSubItem(Graphics g, ListViewItem.ListViewSubItem subitem)
        {
            SizeF size = g.MeasureString(subitem.Text, subitem.Font);
            RectangleF rect = new RectangleF(
                subitem.Bounds.Location.X,
                subitem.Bounds.Location.Y + (subitem.Bounds.Height / 2 - (size.Height / 2)),
                subitem.Bounds.Width,
                size.Height);

            float diff = rect.Width - size.Width;
            rect.X += diff;
            rect.Width -= diff;
            rect.X -= 2;

            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            using (SolidBrush subitemBrush = new SolidBrush(subitem.ForeColor))
            using (var format = StringFormat.GenericDefault)
            {
                g.DrawString(subitem.Text, subitem.Font, subitemBrush, rect, format);
            }
        }

        private void DrawItem(Graphics g, ListViewItem item, bool drawImage, bool drawText)
        {
            DrawItem(g, item, drawImage, drawText, true);
        }

        private void DrawItem(Graphics g, ListViewItem item, bool drawImage, bool drawText, bool drawbackground)
        {
            // Images always come from SmallImageList, which Zoom swaps among the four lists, so
            // the drawn size follows the zoom level. Until Zoom is set, the small list is used.
            ImageList images = SmallImageList ?? SmallImages;
            Size size = images.ImageSize;

            // Uses ImageIndex when it is set and otherwise looks the image up by ImageKey, which
            // is how AddAvatar's hash keys are meant to be used.
            Image img = item.ImageIndex != -1 ? images.Images[item.ImageIndex] : images.Images[item.ImageKey];

            Rectangle rect = item.SubItems[0].Bounds;
            // The image slot sits at the top-left of the first column's bounds and is sized to the
            // active list's ImageSize, for example 32×32 at the large zoom.
            Rectangle imgRect = new Rectangle(rect.Location, size);
            int top, left;
            if (drawImage)
            {
                // Make sure higher quality is used when doing transparent images
                if (g.SmoothingMode != SmoothingMode.HighQuality)
                    g.SmoothingMode = SmoothingMode.HighQuality;
                if (g.CompositingQuality != CompositingQuality.HighQuality)
                    g.CompositingQuality = CompositingQuality.HighQuality;
                if (g.InterpolationMode != InterpolationMode.HighQualityBicubic)
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;

                if (g.CompositingMode != CompositingMode.SourceOver)
                    g.CompositingMode = CompositingMode.SourceOver;


                // OnDrawItem passes true here, so the slot is first filled white. The subitem path
                // passes false and draws over whatever is already there.
                if (drawbackground)
                    g.FillRectangle(Brushes.White, imgRect);


                top = imgRect.Top;
                left = imgRect.Left;
                if (img != null)
                {
                    // Centres the image in the slot. A 24 px image in a 32 px slot is offset by 4
                    // px on each axis.
                    left += Convert.ToInt32((imgRect.Width - img.Width) / 2);
                    top += Convert.ToInt32((imgRect.Height - img.Height) / 2);
                    g.DrawImage(img, new Rectangle(left, top, img.Width, img.Height));
                }
            }

            if (drawText)
            {
                // Make sure higher quality is used when doing transparent images
                if (g.SmoothingMode != SmoothingMode.HighQuality)
                    g.SmoothingMode = SmoothingMode.HighQuality;
                if (g.CompositingQuality != CompositingQuality.HighQuality)
                    g.CompositingQuality = CompositingQuality.HighQuality;

                SizeF textSize = g.MeasureString(item.Text, item.Font);
                // The text starts 2 px right of the image slot and ends 2 px short of the item's
                // right edge. It is centred vertically on the first column's height.
                RectangleF textRect = new RectangleF(
                    imgRect.Right + 2,
                    imgRect.Top + (item.SubItems[0].Bounds.Height / 2 - (textSize.Height / 2)),
                    item.Bounds.Right - 2 - imgRect.Right,
                    textSize.Height);

                g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

                using (SolidBrush itemTextBrush = new SolidBrush(item.ForeColor))
                using (var format = StringFormat.GenericDefault)
                {
                    g.DrawString(item.Text, item.Font, itemTextBrush, textRect, format);
                }
            }
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            base.OnDrawItem(e);
            // Draws only the image here. The label is drawn when OnDrawSubItem handles subitem 0.
            DrawItem(e.Graphics, e.Item, true, false);
        }

        #endregion "on Owner Draw" Implemntations

        #region "Property Implementations"

        public virtual ZoomSize Zoom
        {
            get { return zoom; }
            set
            {
                // The field starts at 0, which is none of the enum values, so the first assignment
                // of any size always counts as a change and sets SmallImageList.
                if (zoom != value)
                {
                    zoom = value;

                    if (zoom == ZoomSize.small)
                        SmallImageList = SmallImages;
                    else if (zoom == ZoomSize.medium)
                        SmallImageList = MediumImages;
                    else if (zoom == ZoomSize.large)
                        SmallImageList = LargeImages;
                    else if (zoom == ZoomSize.xlarge)
                        SmallImageList = XLargeImages;

                    UpdateListView();
                }
            }
        }

        ZoomSize zoom;

        /// <summary>
        /// Hides the base property so that every real change also calls UpdateListView.
        /// </summary>
        public new bool ShowGroups
        {
            get { return base.ShowGroups; }
            set
            {
                if (base.ShowGroups != value)
                {
                    base.ShowGroups = value;
                    UpdateListView();
                }
            }
        }

        #region Images

        /// <summary>
        /// Adds one thumbnail of the avatar, made by ImageManager.GetThumb at each ZoomSize, to
        /// every list under the given key. A key that is already in a list keeps its existing
        /// image, so passing a new picture with a known hash has no effect. The hash is returned
        /// for use as an item's ImageKey.
        /// </summary>
        public virtual string AddAvatar(Image avatar, string hash)
        {
            if (!SmallImages.Images.ContainsKey(hash))
                SmallImages.Images.Add(hash, ImageManager.GetThumb((int)ZoomSize.small, avatar));

            if (!MediumImages.Images.ContainsKey(hash))
                MediumImages.Images.Add(hash, ImageManager.GetThumb((int)ZoomSize.medium, avatar));

            if (!LargeImages.Images.ContainsKey(hash))
                LargeImages.Images.Add(hash, ImageManager.GetThumb((int)ZoomSize.large, avatar));

            if (!XLargeImages.Images.ContainsKey(hash))
                XLargeImages.Images.Add(hash, ImageManager.GetThumb((int)ZoomSize.xlarge, avatar));

            return hash;
        }
        #endregion "Images"

        protected override bool ShowFocusCues
        {
            get
            {
                // FocusCuesEnabled is false by default, so focus rectangles are hidden unless it
                // is turned on.
                return FocusCuesEnabled;
            }
        }

        /// <summary>
        /// This is an empty hook that Zoom and ShowGroups call after a real change. Subclasses
        /// override it to rebuild or refresh their items.
        /// </summary>
        protected virtual void UpdateListView()
        {
        }

        #endregion "Property Implementations"
    }
}
