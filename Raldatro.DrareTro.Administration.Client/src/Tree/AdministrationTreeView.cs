using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
    /// <summary>
    /// The main window's tree; its image list holds one image per key of <see cref="ImageIndexes"/>.
    /// </summary>
    public class AdministrationTreeView : EnhancedTreeView
    {
        private static readonly ImageList _imageList = new ImageList();

        internal static readonly ImageIndexes Images;

        static AdministrationTreeView()
        {
            foreach (FieldInfo field in typeof(ImageIndexes).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                _imageList.Images.Add(field.Name, new Bitmap(16, 16));
            Images = new ImageIndexes(_imageList);
        }

        /// <summary>
        /// Raised when the nodes ask for the selected node's display to be shown again.
        /// </summary>
        public event EventHandler DisplayRefreshed;

        public AdministrationTreeView()
        {
            ImageList = _imageList;
        }

        public void RefreshDisplay()
        {
            if (DisplayRefreshed != null)
                DisplayRefreshed(this, EventArgs.Empty);
        }
    }
}
