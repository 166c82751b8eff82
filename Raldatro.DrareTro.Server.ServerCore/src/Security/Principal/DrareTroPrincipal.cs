using System;
using System.Security.Principal;
using System.Collections;

namespace Raldatro.DrareTro.Server.ServerCore.Security.Principal
{
    
	/// <summary> 
	/// Provides an IPrincipal Implementation for use
	/// with Xmpp Authentication. Works on a set of defined roles 
	/// unrelated to the .NET General Framework security.
	/// </summary>
    public class DrareTroPrincipal : IPrincipal
    {

		#region Members
		DrareTroIdentity _identity;
        /// <summary>
        /// Role names are stored as both key and value, so a lookup is a key test; keys compare
        /// case-sensitively, so "Admin" and "admin" are different roles.
        /// </summary>
        private Hashtable _roles = new Hashtable();
		#endregion

		#region Constructors
		/// <summary> 
		/// Constructor for the DrareTroPrincipal.
		/// </summary>
		/// <param name="id">DrareTroIdentity.</param>
        public DrareTroPrincipal(DrareTroIdentity id)
        {
            _identity = id;
        }

		/// <summary> 
		/// Constructor for the DrareTroPrincipal that also accepts an array of roles.
		/// Any duplicate roles are ignored.
		/// </summary>
		/// <param name="id">DrareTroIdentity.</param>
        /// <param name="roles">String[]</param>
        public DrareTroPrincipal(DrareTroIdentity id, string[] roles)
        {
            _identity = id;

            // A null or empty array leaves the principal with no roles, and IsInRole then returns
            // false for every name.
            if (roles == null || roles.Length == 0)
            { return; }

            foreach (string role in roles)
            {
                // The constructor takes no lock because no other thread can reach the instance
                // yet.
                if (!_roles.ContainsKey(role)) // Duplicates
                { _roles.Add(role, role); }
            }
        }
		#endregion

		
		#region PublicMethods
		/// <summary> 
		/// Method that adds additional roles to the existing DrareTroPrincipal.
		/// </summary>
        /// <param name="role">String.</param>
        public void AddRole(string role)
        {
            // Adds and lookups share the table's SyncRoot, so a check-then-add pair cannot
            // interleave with another thread's add.
            lock (_roles.SyncRoot)
            { if (!_roles.ContainsKey(role)) // Duplicates
            { _roles.Add(role, role); } }
        }

		/// <summary> 
		/// Method that adds additional roles to the existing DrareTroPrincipal.
		/// </summary>
        /// <param name="roles">String[].</param>
        public void AddRoles(string[] roles)
        {
            lock (_roles.SyncRoot)
            {
                // The whole array is added under one lock, so readers see either none or all of
                // it; a null array throws before anything is added.
                int arrLen = roles.Length;
                for (int i = 0; i < arrLen; i++)
                { if (!_roles.ContainsKey(roles[i]))        // Duplicates
                 { _roles.Add(roles[i], roles[i]); } }
            }
        }

		/// <summary> 
		/// Checks wether the DrareTroPrincipal is in a given role.
		/// </summary> 
        /// <returns>
		/// <b> true </b> - If role exists.<br>
		/// <b> false</b> - If the role does not exist.</br>
		/// </returns> 
		/// <param name="role">String with role to check against.</param>
        public bool IsInRole(string role)
        {
            // Reads take the same lock as writes, since a Hashtable is read while another thread
            // may be adding.
            lock (_roles.SyncRoot)
            { return _roles.ContainsKey(role); }
        }
		#endregion

		/// <summary> 
		/// Implementation of the IPrincipal.Identity property.
		/// </summary>
		public IIdentity Identity
		{
			get { return _identity; }
		}
    }
} //end namespace
