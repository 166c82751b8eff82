/*
 * Finds a policy by exact, case-sensitive name in a domain's policy set by scanning
 * ActualPolicies. It returns the first match, or null when no name matches.
 */
using System;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Policies
{
    public class PolicyUtilities
    {
        public static Policy GetPolicy(Raldatro.DrareTro.Server.ServerCore.SessionManager sm, string JIDPrefix, 
            string domain, string policyName)
        {
            Raldatro.DrareTro.Server.ServerCore.Security.Policies.Policies pc = sm.PoliciySet(domain);

            foreach (Policy p in pc.ActualPolicies().Values)
            {
                // Calling Equals on policyName throws if policyName is null, so callers must
                // supply a name.
                if (policyName.Equals(p.Name))
                {
                    return p;
                }
            }

            return null;
        }
    }
}
