/*
 * A role is a cache item keyed by its role key, with FriendlyName starting as that key and an
 * optional Domain.
 */
using Raldatro.Caching;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    /// <summary>
    /// Serves as the base class to all roles.
    /// </summary>
    public class Role : CacheItemBase 
    {
        public string FriendlyName { get; set; }
        public string Domain { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Leaves the key empty and FriendlyName null.
        /// </summary>
        public Role()
            : base()
        {
        }

        public Role(string roleKey)
            : base(roleKey)
        {
            FriendlyName = roleKey;
        }

        public Role(string roleKey, string domain)
            : this(roleKey)
        {
            Domain = domain;
        }
    }
}
