/*
 * Specialises the expiring cache to hold UserRoles entries, adding nothing else.
 */
using Raldatro.Caching;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore.Security.Caching {
  public class UserRolesCache : CacheBase<UserRoles> {
    
    public UserRolesCache() {
      
    }
  }


}
