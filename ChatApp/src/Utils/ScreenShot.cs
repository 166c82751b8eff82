/*
 * Captures a screen region into a bitmap, optionally draws the default cursor on it, then either
 * puts it on the clipboard or writes it to a file. The static saveToClipboard flag, set before
 * calling CaptureImage, picks the output.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ChatApp.Utils
{
    /// <summary>
    /// Creates a capture of selected area. 
    /// We can save the image to the disk or in the clipboard
    /// </summary>
    class ScreenShot
    {
        /// <summary>
        /// Shared by all callers; when true, CaptureImage ignores FilePath and extension.
        /// </summary>
        public static bool saveToClipboard = false;

        /// <summary>
        /// The main function to create the capture
        /// </summary>
        public static void CaptureImage(bool showCursor, Size curSize, Point curPos, Point SourcePoint, Point DestinationPoint, Rectangle SelectionRectangle, string FilePath, String extension)
        {
            using (Bitmap result = new Bitmap(SelectionRectangle.Width, SelectionRectangle.Height))
            {
                using (Graphics curGraph = Graphics.FromImage(result))
                {
                    // Copies a selection-sized block from SourcePoint on screen to
                    // DestinationPoint in the bitmap; anything falling outside the bitmap is cut
                    // off.
                    curGraph.CopyFromScreen(SourcePoint, DestinationPoint, SelectionRectangle.Size);

                    // add a cursor to the final capture if required
                    if (showCursor == true)
                    {
                        // curPos is taken in bitmap coordinates, not screen coordinates.
                        Rectangle cursorBounds = new Rectangle(curPos, curSize);
                        Cursors.Default.Draw(curGraph, cursorBounds);
                    }
                }

                // Runs after the Graphics is disposed, so all drawing is done before output.
                if (saveToClipboard == true)
                {
                    Clipboard.SetImage(result);
                }
                else
                {
                    // Matching is case-sensitive, so ".PNG" or ".jpeg" fall to the default and are
                    // saved as JPEG.
                    switch (extension)
                    {
                        case ".bmp":
                            result.Save(FilePath, ImageFormat.Bmp);
                            break;
                        case ".jpg":
                            result.Save(FilePath, ImageFormat.Jpeg);
                            break;
                        case ".gif":
                            result.Save(FilePath, ImageFormat.Gif);
                            break;
                        case ".tiff":
                            result.Save(FilePath, ImageFormat.Tiff);
                            break;
                        case ".png":
                            result.Save(FilePath, ImageFormat.Png);
                            break;
                        default:
                            result.Save(FilePath, ImageFormat.Jpeg);
                            break;
                    }
                }
            }
        }
    }
}
