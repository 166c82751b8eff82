using System.Collections.Generic;

namespace Raldatro.DrareTro.Server.ServerCore
{
    /// <summary>
    /// A list of discovery entries.
    /// </summary>
    public class DiscoveryEntityCollection : List<IDiscoveryEntity>
    {
        public DiscoveryEntityCollection()
        {
        }

        /// <summary>
        /// List&lt;T&gt; does not lock itself. Callers lock this object around reads and writes
        /// shared across threads.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return _syncroot;
            }
        }
        /// <summary>
        /// The SyncRoot backing field
        /// </summary>
        private object _syncroot = new object();
    }
}
