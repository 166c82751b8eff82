using System.Collections;
namespace Raldatro.DrareTro.Server.ServerCore.Configuration {
    /// <summary>
    /// Collection of Gateways called upon dynamically as packets arrive.
    /// </summary>
    public class GatewaysConfig : Hashtable {
        /// <summary>
        /// Adds a Gateway to the collection of Gateways
        /// </summary>
        /// <param name="config">the gateway</param>
        public void Add(GatewayConfig config) {
            // Keying on the prefix provides a cheap lookup on prefix.
            Add(config.PrefixName, config);
        }
    }
}
