using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Data;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers {
        /// <summary>
        /// This class provides a dictionary which will allow lookup of resource information by JabberID
        /// </summary>
        public class UserResourceInformationDictionary : JabberIDDictionaryBase {

                /// <summary>
                /// This allows setting and getting of values in the ResourceInformationDictionary
                /// </summary>
                public new UserResourcesCache.UserResourceLoginInformation this[JabberID key] {
                        // The cast throws if a value of another type was stored under the key
                        // through the base class.
                        get {
                                return (UserResourcesCache.UserResourceLoginInformation) GetJabberIDItem(key);
                        }
                        set {
                                // Values are stored through the base class, which keys them by
                                // JabberID.
                                SetJabberIDItem(key, value);
                        }
                }
        }
}
