/*
 * A list of policies that only the assembly itself can add to. Item finds a policy by exact name
 * in a linear scan, returns the first match, and throws ApplicationException when no name matches.
 */
using System;
using System.Collections;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;

#pragma warning disable 1591

namespace Raldatro.DrareTro.Administration.Policies
{
	public class Policies : CollectionBase
    {
        internal void Add(Policy p)
        {
            this.List.Add(p);
        }

        public Policy Item(string policyName)
        {
            foreach (Policy p in (this))
            {
                if (p.Name == policyName)
                {
                    return p;
                }
            }
            throw new ApplicationException("Policy is not in the collection");
        }
   }

}
