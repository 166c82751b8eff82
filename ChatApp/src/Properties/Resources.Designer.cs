namespace ChatApp.Properties {
    using System.Drawing;
    using System.Resources;

    internal class Resources {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager {
            get { return resourceMan ?? (resourceMan = new ResourceManager("ChatApp.Properties.Resources", typeof(Resources).Assembly)); }
        }

        internal static Bitmap add { get { return (Bitmap)ResourceManager.GetObject("add"); } }
        internal static Bitmap allow { get { return (Bitmap)ResourceManager.GetObject("allow"); } }
        internal static Bitmap background_bottom { get { return (Bitmap)ResourceManager.GetObject("background_bottom"); } }
        internal static Bitmap bg1 { get { return (Bitmap)ResourceManager.GetObject("bg1"); } }
        internal static Bitmap bg2 { get { return (Bitmap)ResourceManager.GetObject("bg2"); } }
        internal static Bitmap block1 { get { return (Bitmap)ResourceManager.GetObject("block1"); } }
        internal static Bitmap btn_sweetInformer { get { return (Bitmap)ResourceManager.GetObject("btn_sweetInformer"); } }
        internal static Bitmap btn_sweetInformer_hover { get { return (Bitmap)ResourceManager.GetObject("btn_sweetInformer_hover"); } }
        internal static Bitmap btn_sweetInformer_pressed { get { return (Bitmap)ResourceManager.GetObject("btn_sweetInformer_pressed"); } }
        internal static Bitmap chat_history { get { return (Bitmap)ResourceManager.GetObject("chat_history"); } }
        internal static Bitmap contact_details { get { return (Bitmap)ResourceManager.GetObject("contact_details"); } }
        internal static Bitmap down_arrow12 { get { return (Bitmap)ResourceManager.GetObject("down_arrow12"); } }
        internal static Bitmap file_transfer { get { return (Bitmap)ResourceManager.GetObject("file_transfer"); } }
        internal static Bitmap help { get { return (Bitmap)ResourceManager.GetObject("help"); } }
        internal static Bitmap profile { get { return (Bitmap)ResourceManager.GetObject("profile"); } }
        internal static Bitmap sweet_counter { get { return (Bitmap)ResourceManager.GetObject("sweet_counter"); } }
        internal static Bitmap user48 { get { return (Bitmap)ResourceManager.GetObject("user48"); } }
    }
}
