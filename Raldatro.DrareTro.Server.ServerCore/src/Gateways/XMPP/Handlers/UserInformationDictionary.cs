using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers {
        /// <summary>
        /// This class provides a dictionary which will allow lookup of the resource dictionary of a user by JabberID
        /// </summary>
        public class UserInformationDictionary : JabberIDDictionaryBase {

                /// <summary>
                /// This allows setting and getting of values in the UserInformationDictionary
                /// </summary>
                public new UserResourceInformationDictionary this[JabberID key] {
                        // Returns the per-user dictionary of resources; the cast throws if another
                        // type was stored under the key.
                        get {
                                return (UserResourceInformationDictionary) GetJabberIDItem(key);
                        }
                        set {
                                // Replaces the whole resource dictionary for the user under this
                                // key.
                                SetJabberIDItem(key, value);
                        }
                }
        }
}
