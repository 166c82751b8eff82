using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Raldatro.Drawing
{
    public static class ImageManager
    {
        /// <summary>
        /// Scales the image to fit a square of the given edge, keeping its proportions.
        /// </summary>
        public static Image GetThumb(int size, Image image)
        {
            float scale = Math.Min((float)size / image.Width, (float)size / image.Height);
            Bitmap thumb = new Bitmap(Math.Max(1, (int)Math.Round(image.Width * scale)), Math.Max(1, (int)Math.Round(image.Height * scale)));
            using (Graphics g = Graphics.FromImage(thumb))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, thumb.Width, thumb.Height);
            }
            return thumb;
        }
    }
}
