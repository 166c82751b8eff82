/*
 * Maps each domain name to its Policies set and provides add, remove and lookup operations, each
 * under a lock on the shared Hashtable. A whole set can be attached to a domain once. Individual
 * policies can be added, which creates the domain entry on first use. Roles are added to or
 * removed from a named policy by copying its role list, editing the copy and writing it back with
 * SetRoles. Unknown domains and duplicate or missing policies raise ArgumentException.
 */
using System;
using System.Collections.Generic;

namespace Raldatro.DrareTro.Server.ServerCore.Security.Policies
{
	/// <summary>
	/// Contains the lists of policies on a particular domain
	/// </summary>
	public class PoliciesByDomain
	{
		private System.Collections.Hashtable _domainToPoliciesMapping = new System.Collections.Hashtable();


		#region Management methods
		/// <summary>
		/// Throws if the domain already has an entry, including one created earlier by
		/// AddPolicyToDomain.
		/// </summary>
		public void AddPoliciesToDomain(string domain, Policies policies)
		{
			lock (_domainToPoliciesMapping)
			{
				if(!_domainToPoliciesMapping.ContainsKey(domain))
				{
					_domainToPoliciesMapping.Add(domain, policies);
				}
				else
				{
					throw new ArgumentException(string.Format("Domain '{0}' already has policies associated with it." ,  domain));
				}
			}
		}

		/// <summary>
		/// Removing a domain that has no entry does nothing.
		/// </summary>
		internal void ClearPoliciesFromDomain(string domain)
		{
			lock (_domainToPoliciesMapping)
			{
				if(_domainToPoliciesMapping.ContainsKey(domain))
				{
					_domainToPoliciesMapping.Remove(domain);	
				}
			}
		}

		/// <summary>
		/// An empty Policies is created for a new domain, so this can be the first call for that
		/// domain. Duplicates are detected by policy name only.
		/// </summary>
		public void AddPolicyToDomain(string domain, Policy p)
		{
			lock (_domainToPoliciesMapping)
			{
				if(!_domainToPoliciesMapping.ContainsKey(domain))
					_domainToPoliciesMapping.Add(domain, new Policies());

				Policies domainPolicyList = (Policies)_domainToPoliciesMapping[domain];
				if(domainPolicyList.Contains(p.Name))
					throw new ArgumentException(string.Format("Policy {0} already exists for domain {1}", p.Name, domain));

				domainPolicyList.Add(p);
			}
		}

		/// <summary>
		/// Only p.Name is used: roles change on the policy stored for the domain, which need not be
		/// the same object as p. Matching is case-sensitive. For example, roles {a,b} plus "b"
		/// stays {a,b} with no SetRoles call, and plus "c" becomes {a,b,c}.
		/// </summary>
		public void AddRoleToPolicyForDomain(string domain, Policy p, string role)
		{
			lock (_domainToPoliciesMapping)
			{
				if(!_domainToPoliciesMapping.ContainsKey(domain))
					throw new ArgumentException(string.Format("Unknown Domain '{0}'", domain));
				
				Policies domainPolicyList = (Policies)_domainToPoliciesMapping[domain];

				if(!domainPolicyList.Contains(p.Name))
					throw new ArgumentException(string.Format("Policy '{0}' does not exists for domain {1}", p.Name, domain));

				Policy policy = domainPolicyList.GetPolicy(p.Name);

				List<string> l = new List<string>();
				foreach (string s in policy.GetRoles())
					l.Add(s);

				if (!l.Contains(role))
				{
					l.Add(role);
					policy.SetRoles(l);			
				}
			}
		}

		/// <summary>
		/// Drops every entry equal to role, case-sensitively, and writes the list back even when
		/// nothing matched. For example, {a,b,a} minus "a" becomes {b}.
		/// </summary>
		public void RemoveRoleFromPolicyForDomain(string domain, Policy p, string role)
		{
			lock (_domainToPoliciesMapping)
			{
				if(!_domainToPoliciesMapping.ContainsKey(domain))
					throw new ArgumentException(string.Format("Unknown Domain '{0}'", domain));
				
				Policies domainPolicyList = (Policies)_domainToPoliciesMapping[domain];

				if(!domainPolicyList.Contains(p.Name))
					throw new ArgumentException(string.Format("Policy '{0}' does not exists for domain {1}", p.Name, domain));

				Policy policy = domainPolicyList.GetPolicy(p.Name);

				List<string> l = new List<string>();
				foreach (string s in policy.GetRoles())
				{
					if (!s.Equals(role))
						l.Add(s);
				}
				
				policy.SetRoles(l);
			}
		}

		/// <summary>
		/// Returns the stored set itself rather than a copy; the lock covers only the lookup.
		/// </summary>
		public Policies GetPolicySet(string domain)
		{
			Policies output;
			lock (_domainToPoliciesMapping)
			{
				if(!_domainToPoliciesMapping.ContainsKey(domain))
					throw new ArgumentException(string.Format("Unknown Domain '{0}'", domain));
				
				output = (Policies)_domainToPoliciesMapping[domain];
			}
			return output;
		}

		/// <summary>
		/// Throws both for an unknown domain and when the domain's set returns null for the policy
		/// name.
		/// </summary>
		public Policy GetPolicy(string domain, string policyName)
		{
			Policy output;
			lock (_domainToPoliciesMapping)
			{
				if(!_domainToPoliciesMapping.ContainsKey(domain))
					throw new ArgumentException(string.Format("Unknown Domain '{0}'", domain));
				
				Policies domainPolicyList = (Policies)_domainToPoliciesMapping[domain];

				output = domainPolicyList.GetPolicy(policyName);
				if(output == null)
					throw new ArgumentException(string.Format("Unknown Policy '{0}' on Domain '{1}'", policyName, domain));
			}
			return output;
		}
		#endregion
	}
}
