/*
 * Holds one named policy's descriptive fields and the set of roles allowed to perform it, and
 * decides whether a principal may perform it. Every access to the role set goes through one
 * ReaderWriterLock: AddRole and SetRoles take the writer lock, while the checks, GetRoles and
 * Clone take the reader lock. A policy with no roles falls back to ApplyByDefault; once any role
 * is set, only membership in one of those roles grants the policy. Name, friendly name,
 * description, default and type are fixed at construction.
 */
using System;
using System.Threading;
using Raldatro.Trace;
using Raldatro.DrareTro.Administration.Policies;
using System.Security.Principal;

namespace Raldatro.DrareTro.Server.ServerCore.Security.Policies
{
	/// <summary>
	/// Represents an instance of a policy that can be loaded into memory.
	/// The Policy object contains a list of the roles that have granted or
	/// denied access for this policy. A policy is associated by name with a 
	/// policy implementation, which is stored in the server policy enforcer
	/// - used to centralize all server policy checks
	/// 
	/// Note: if you modify this class it should be analogous with the Policy
	/// class in Administration.Policies namespace since there are instances
	/// where it should be directly convertible into a Policy from 
	/// Administration.Policies and vice-versa.
	/// </summary>
    [Traceable(TraceLevel.VERBOSE)]
	public sealed class Policy : System.ICloneable , IComparable
	{        
        
        /// <summary>
        /// Used both as the answer for a policy with no roles and as part of the
        /// CanEveryonePerformPolicy test.
        /// </summary>
        private bool _applyByDefault = false;
        private PolicyTypes _policyType;

        /// <summary>
        /// Policies built without a type default to PolicyTypes.DRARETRO.
        /// </summary>
        public Policy(string policyName, string policyFriendlyName, string policyDescription,
            bool applyByDefault) : this (policyName, policyFriendlyName, policyDescription,
            applyByDefault, PolicyTypes.DRARETRO)
        {
            
        }

		
        public Policy(string policyName, string policyFriendlyName,
            string policyDescription, bool applyByDefault, PolicyTypes typeOfPolicy)
        {
            _name = policyName;
            _friendlyName = policyFriendlyName;
            _description = policyDescription;
            _applyByDefault = applyByDefault;
            _policyType = typeOfPolicy;
        }

        public PolicyTypes PolicyType
        {
            get{ return _policyType;}
        }
        
        public string Name
        {
            get
            {
                return _name;                
            }
        }

        public string FriendlyName
        {
            get
            {
                return _friendlyName;
            }

        }

        public string Description
        {
            get
            {
                return _description;
            }
        }
     

        public bool ApplyByDefault
        {
            get
            {
                return _applyByDefault;
            }
        }


        /// <summary>
        /// The dictionary is used as a set with the role as both key and value, so adding an
        /// existing role does nothing.
        /// </summary>
        public void AddRole(string role)
        {
			_rwLock.AcquireWriterLock(-1);
			try
			{
				if (!(_associatedRoles.ContainsKey(role)))
				{
					_associatedRoles.Add(role, role);
				}
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}


  		}

		/// <summary>
		/// Replaces all roles at once under one writer lock; a duplicate name in the list makes
		/// Dictionary.Add throw, leaving only the roles added before it.
		/// </summary>
		public void SetRoles( System.Collections.Generic.List<string> roles )
		{
			_rwLock.AcquireWriterLock(-1);
			try
			{
				_associatedRoles.Clear();
				foreach (string role in roles)
				{
					_associatedRoles.Add(role, role);
				}
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		
		}

        /// <summary>
        /// True only when the default applies and no roles are set; adding any role makes this
        /// false even if ApplyByDefault is true.
        /// </summary>
        public bool CanEveryonePerformPolicy()
        {
            _rwLock.AcquireReaderLock(-1);

            try
            {
                return this._applyByDefault && this._associatedRoles.Count == 0;
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Builds the array under the reader lock, so callers get a copy that later AddRole or
        /// SetRoles calls do not change.
        /// </summary>
        public string[] GetRoles()
        {
            System.Collections.Generic.List<string> roles 
                = new System.Collections.Generic.List<string>();

            _rwLock.AcquireReaderLock(-1);

            try
            {
                foreach (String role in this._associatedRoles.Keys)
                {
                    roles.Add(String.Copy(role));
                }

            }
            finally
            {
                _rwLock.ReleaseReaderLock();

            }

            return roles.ToArray();

        }

        #region ICloneable Members

        /// <summary>
        /// The copy gets its own lock and role dictionary, so changes to either policy do not reach
        /// the other.
        /// </summary>
        public object Clone()
        {
            _rwLock.AcquireReaderLock(-1);
            Policy policy;
            
            try
            {
                policy = new Policy(
                    String.Copy(this.Name),
                    String.Copy(this.FriendlyName),
                    String.Copy(this.Description),
                    this.ApplyByDefault,
                    this.PolicyType);

                foreach (System.Collections.Generic.KeyValuePair<string, string> keyValuePair in this._associatedRoles)
                {
                    policy._associatedRoles.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
            
            return policy;
        }

        public Policy CloneAsPolicy()
        {
            return (Policy) Clone();
        }
        #endregion


        #region IComparable members
        /// <summary>
        /// Orders by name; equal names with equal ApplyByDefault give 0, and equal names with
        /// different ApplyByDefault give 1 whichever side is set. A non-Policy argument throws
        /// InvalidCastException and null throws NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            Policy policy = (Policy) obj;

            int compareValue = this._name.CompareTo(policy._name);
            if (compareValue == 0)
            {
                if (ApplyByDefault == policy.ApplyByDefault)
                {
                    return 0;
                }
                return 1;
            }

            return compareValue;
        }
        #endregion
        
        /// <summary>
        /// Roles, once present, override the default. Example: ApplyByDefault true with the single
        /// role admin; a principal not in admin gets false, while with no roles at all every
        /// principal gets true.
        /// </summary>
        public bool CanUserPerformPolicy(IPrincipal principal)
        {
            _rwLock.AcquireReaderLock(-1);

            try
            {
                if (WTrace.TraceEnabled) WTrace.TraceVerbose("Policies", typeof(Policy), "Checking if principal {0} can perform policy {1}", principal.Identity.Name, this.Name);

                if (this._associatedRoles.Count == 0)
                {
                    if (WTrace.TraceEnabled) WTrace.TraceVerbose("Policies", typeof(Policy), "Policy {1} has no roles. Using default for principal {0}: {2}" , principal.Identity.Name , this.Name , this.ApplyByDefault );
                    return this.ApplyByDefault;
                }
                else
                {
                    foreach (System.Collections.Generic.KeyValuePair<string, string> keyValuePair in this._associatedRoles)
                    {
                        string role = keyValuePair.Key;
                        if (WTrace.TraceEnabled) WTrace.TraceVerbose("Policies", typeof(Policy), "Checking if principal {0} is in role {1}" , principal.Identity.Name , role);
                        if (principal.IsInRole(role))
                        {
                            if (WTrace.TraceEnabled) WTrace.TraceVerbose("Policies", typeof(Policy), "Principal {0} is in role {2} and is allowed to perform policy {1}" , principal.Identity.Name , this.Name , role);
                            return true;
                        }
                    }
                    if (WTrace.TraceEnabled) WTrace.TraceVerbose("Policies", typeof(Policy), "Principal {0} isn't in role and isn't allowed to perform policy {1}" , principal.Identity.Name , this.Name);
                }
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }

            return false;
        }
        
        private string _name = String.Empty;
        private string _friendlyName = String.Empty;
        private string _description = String.Empty;
        /// <summary>
        /// Keys are compared with the default string comparer, so role names are case-sensitive
        /// here.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> _associatedRoles = new System.Collections.Generic.Dictionary<string, string>();
        private ReaderWriterLock _rwLock = new ReaderWriterLock();

    }

}
