/*
 * Keeps a list of policy mappings, each pairing a policy name with its roles, and answers or
 * changes role membership by policy name. Every method locks the list's SyncRoot, so lookups and
 * edits from different threads run one at a time. Each lookup is a linear scan that stops at the
 * first name match. If add inserts two mappings with one name, only the first is seen. Querying or
 * removing a role throws ArgumentException for an unknown policy, while AddRoleToPolicy creates
 * the mapping instead.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Raldatro.DrareTro.Server.ServerCore.Security.Policies
{
    public class PolicyMappingCollection : CollectionBase
    {
        /// <summary>
        /// Appends without checking for an existing mapping with the same policy name.
        /// </summary>
        public void add(PolicyMapping p)
        {
            lock (List.SyncRoot)
            {
                List.Add(p);

             
            }
        }

        public bool PolicyHasRole(string policyName, string roleName)
        {
             lock (List.SyncRoot)
             {
                PolicyMapping pm = null;
                // String.Equals compares ordinally and is case-sensitive, so policy names that
                // differ only in case are distinct.
                foreach (PolicyMapping p in List)
                {
                    if (p.PolicyName.Equals(policyName))
                    {
                        pm = p;
                        break;
                    }

                }

                if(pm == null)
                    throw new ArgumentException("Unknown Policy Name");

                return pm.Contains(roleName);
            }


        }

        public void AddRoleToPolicy(string policyName, string roleName)
        {
            lock(List.SyncRoot)
            {
                PolicyMapping pm = null;
                foreach (PolicyMapping p in List)
                {
                    if (p.PolicyName.Equals(policyName))
                    {
                        pm = p;
                        break;
                    }

                }

                //
                // If Policy Not Found, Add It
                //
                if (pm == null)
                {
                    pm = new PolicyMapping();
                    pm.PolicyName = policyName;

                    List.Add(pm);
                }

                pm.AddRole(roleName);


            }

        }

        public void RemoveRoleFromPolicy(string policyName, string roleName)
        {
             lock (List.SyncRoot)
             {
                PolicyMapping pm = null;
                foreach (PolicyMapping p in List)
                {
                    if (p.PolicyName.Equals(policyName))
                    {
                        pm = p;
                        break;
                    }
                }

                if(pm==null)
                    throw new ArgumentException("Unknown Policy Name");

                pm.RemoveRole(roleName);
            }
        }


    }
}
