/*
 * Reports whether a role name appears in the domain's security role list. The comparison is exact
 * and case-sensitive, and the scan stops at the first match; an empty list gives false.
 */
using System;
using Raldatro.DrareTro.Server.ServerCore;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Roles
{
    public class RoleUtilities
    {
        public static Boolean RoleExists(SessionManager sm, String domain, String roleName)
        {
            String[] domainRoles = RoleList.SecurityRoles(sm, domain);

            foreach (String r in domainRoles)
            {
                if (r.Equals(roleName))
                {
                    return true;
                }
            }

            return false;

        }
    }
}
