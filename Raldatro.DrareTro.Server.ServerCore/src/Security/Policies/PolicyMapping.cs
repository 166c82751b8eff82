using System;
using System.Collections.Generic;

namespace Raldatro.DrareTro.Server.ServerCore.Security.Policies
{
    /// <summary>
    /// Ties one policy name to a list of role names; AddRole keeps the list free of duplicates, but
    /// the public Roles field can be changed directly.
    /// </summary>
    public class PolicyMapping : ICloneable
    {
        /// <summary>
        /// The name of the policy this role is mapped to.
        /// </summary>
        public string PolicyName = string.Empty;

        /// <summary>
        /// Collection of associated role names.
        /// </summary>
        public List<string> Roles = new List<string>();

        /// <summary>
        /// Add a role to the policy by it's role name.
        /// </summary>
        /// <param name="roleName">The named role to add to the policy.</param>
        public void AddRole(string roleName)
        {
            // List.Contains is a linear scan, so adding is O(n) in the number of roles.
            if (this.Contains(roleName))
            { return; }
            Roles.Add(roleName);
        }

        /// <summary>
        /// Checks to see if the policy contains the named role.
        /// </summary>
        /// <param name="roleName">The role name to look for.</param>
        /// <returns>True if policy contains the named role.</returns>
        public bool Contains(string roleName)
        { return Roles.Contains(roleName); }

        /// <summary>
        /// Removes the name reference to a role in the policy by name.
        /// </summary>
        /// <param name="roleName">Name of the role to remove.</param>
        public void RemoveRole(string roleName)
        {
            foreach (string strName in Roles)
            {
                // Returning right after Remove matters: changing the list and then carrying on
                // with the foreach would throw.
                if (strName.Equals(roleName))
                {
                    Roles.Remove(strName);
                    return;
                }
            }
            // Removing a role that is not mapped is an error, not a no-op; callers must check
            // Contains first or catch this.
            throw new ArgumentException("Unknown Role Name");
        }

        /// <summary>
        /// Implements the ICloneable interface to return a <see cref="PolicyMapping" /> instance.
        /// </summary>
        /// <returns>A <see cref="PolicyMapping" /> instance.</returns>
        public object Clone()
        {
            PolicyMapping policy = new PolicyMapping();
            // string.Copy gives the clone its own string instances, so it shares neither the Roles
            // list nor its strings with the source.
            policy.PolicyName = string.Copy(PolicyName);
            foreach (string str in this.Roles)
            { policy.Roles.Add(string.Copy(str)); }
            return policy;
        }
    }
}
