namespace Raldatro.DrareTro.Server.ServerCore.Security.Policies
{
	using System.Collections;
	using System.Reflection;
	using System;
	using Raldatro.DrareTro.Server.ServerCore;

	/// <summary>
	/// Policies is a collection class for Policy instances dervived from common policy names
	/// to their actual policy objects.  This class also supports enumartion of policies
	/// defined in an assembly class file that support the PolicyAttribute definitions on 
	/// exported classes.
	/// </summary>
	public sealed class Policies : ICloneable
	{
		#region Policy Mangement 
		//
		// Add a new policy to this namespace, re-use is not allowed
		// Thus its important for policy enumeration and un-known object re-use
		// that we know exactly how many policies are coming into our name space
		// and that they are all defined uniquely otherwise a mismatch
		// between considered version and intended use could result
		// in policy stomping or an improper permission roll-up
		//
		public void Add(Policy policy)
		{
			// Hashtable.SyncRoot is used as the lock for every operation on this collection.
			lock (_ht.SyncRoot) {
				// A name that is already present is accepted only when the new policy compares
				// equal to the stored one; in that case the stored instance is kept.
				if (_ht.ContainsKey(policy.Name))
				{
					Policy tmp = (Policy)_ht[policy.Name];
					if (tmp.CompareTo(policy) != 0)
						throw new ArgumentException("Duplicate Policy Name, with unequal defaults");
				}
				else
				{	
					_ht.Add (policy.Name, policy);
				}
			}
		}

		/// <summary>
		/// Locking SyncRoot here too makes the whole range atomic; the nested lock taken by Add is
		/// reentrant on the same thread.
		/// </summary>
		public void AddRange (Policies policiesToAdd)
		{
			lock (_ht.SyncRoot) {
				IDictionary d = policiesToAdd.ActualPolicies();
				foreach (Policy tmp in d.Values) {
					Add(tmp);
				}
			}
		}

		/// <summary>
		/// This returns the live inner table, not a copy, so callers bypass the lock and the
		/// duplicate check.
		/// </summary>
		public Hashtable ActualPolicies()
		{
			return _ht;
		}

		public bool Contains (string policyName)
		{
			bool ret;

			lock (_ht.SyncRoot) {
				ret = _ht.ContainsKey (policyName);
			}

			return ret;
		}

		//
		// Return a policy with a given name
		//
		public Policy GetPolicy (string policyName)
		{
			Policy ret;

			lock (_ht.SyncRoot) {
				// Hashtable returns null for an unknown name, so GetPolicy returns null rather
				// than throwing.
				ret = (Policy)_ht[policyName];
			}

			return ret;
		}

		internal void RemovePolicy (string policyName)
		{
			lock (_ht.SyncRoot) {
                _ht.Remove(policyName);
			}
		}

        /// <summary>
        /// Gets the count of policies defined for this collection.
        /// </summary>
		public int Count
		{
			get
			{
				int count;

				lock (_ht.SyncRoot)
					count = _ht.Count;

				return count;
			}
		}
		#endregion
   
		#region Static Scan Assembly Initializer
		//
		// Scans an assembly for exported policy definitions and then adds
		// them into this collection.  This call throws exceptions based on
		// the fact that duplicates cannot be handled at this point.
		//
		// Note that assembly versions are NOT considered.
		//
		public static Policies ScanAssembly(Assembly asm)
		{
			Policies p = new Policies();
			object[] list = asm.GetCustomAttributes(false);

			// Only attributes on the assembly itself are scanned; attributes on types are not.
			foreach(Attribute a in list)
			{
				if (a is PolicyAttribute)
				{
					PolicyAttribute pa = (PolicyAttribute)a;
                    Policy final = new Policy(pa.Name, pa.DisplayName, pa.Description,pa.AllowByDefault,pa.PolicyType);

                    // Two PolicyAttributes with the same name but unequal definitions make the
                    // scan throw ArgumentException.
                    p.Add(final);
				}
			}
			return p;
		}
		#endregion

		#region ICloneable Members

		public object Clone()
		{
			Policies p = new Policies();

			// Each policy is cloned, so the copy shares no Policy instances with this collection.
			foreach (string policyName in _ht.Keys)
			{
				p.Add ((Policy)((Policy)_ht[policyName]).Clone());
			}

			return p;
		}

		#endregion

		//
		// Our hashtable of policies is simple and naive, and should pull our load well
		// for the majority of the system, but as policies grow we'll need to replace
		// this with a more efficient implementation.
		//
		// However, since the list of policies is ultimately a constant-contant
		// value, basic iteration will still be the preferred way of 
		// generating the UI elements needed and interpreting the 
		// policy rules. Important of course is that the list always
		// be enumerated in the same order every single time. 
		//
		// Just because we dictate it, doesn't necessarily mean that
		// it has to be alphabetical based on policy name, but it does
		// have to be alphabetical on policy-unique-id if that's next
		// in this implementation. So long as multiple sessions return
		// the similar enum'ed lists and the UI can actually present
		// that information, everything is fine.
		//
		// Using this strategy, we'll use the hashtable for/while
		// interation through the entire pool of generated policies.
		//
		private Hashtable _ht = new Hashtable();
	}
}
