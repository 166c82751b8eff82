/*
 * Specializes the generic cache base for Role objects; it adds no members of its own, so all
 * caching behavior comes from the base class.
 */
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.ServerCore.Security;

namespace Raldatro.Server.Caching
{
    /// <summary>
    /// Caching class to hold Roles
    /// </summary>
    public class RoleCache : Raldatro.Caching.CacheBase<Raldatro.DrareTro.Server.ServerCore.Security.Role>
    {
        #region Constructors

        /// <summary>
        /// Only forwards to the base constructor, so any cache setup happens there.
        /// </summary>
        public RoleCache()
            : base()
        {
        }
        #endregion
    }
}
