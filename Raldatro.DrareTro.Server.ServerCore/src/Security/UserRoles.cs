/*
 * Caches one user's roles under a key passed to the cache base class. The constructors start with
 * an empty Roles set unless one is supplied.
 */
using Raldatro.Caching;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    public class UserRoles : CacheItemBase
    {
        public Roles Roles { get; protected set; }

        public UserRoles() {
            Roles = new Roles();
        }

        public UserRoles(string userKey)
            : base(userKey)
        {
            Roles = new Roles();
        }

        public UserRoles(string userKey, Roles roles)
            : base(userKey)
        {
            Roles = roles;
        }
    }
}
