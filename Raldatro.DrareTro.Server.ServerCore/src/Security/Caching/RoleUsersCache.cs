/*
 * Declares a cache of RoleUsers items, adding nothing to CacheBase.
 */
using Raldatro.Caching;

namespace Raldatro.DrareTro.Server.ServerCore.Security.Caching
{
    public class RoleUsersCache : CacheBase<RoleUsers>
    {
    }
}
