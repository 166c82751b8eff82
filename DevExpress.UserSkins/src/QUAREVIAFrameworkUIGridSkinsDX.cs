using DevExpress.Skins;
using DevExpress.UserSkins;
using DevExpress.LookAndFeel;

namespace DevExpress.UserSkins {
    public class QUAREVIAFrameworkUIGridSkinsDX {
        public string[] SkinInfo1 { 
            // Skin name, then resource name prefix; a new array each call.
            get { return new string[2] { "QUAREVIABlack", "cqgblack." }; }
        }
    }
}
