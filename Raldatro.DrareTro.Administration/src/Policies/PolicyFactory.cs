/*
 * Gives access to server policies over the connected session. It lists policies, reads a policy's
 * roles, and adds or removes roles through commands sent to the policies node of the admin
 * service. The account's rights are found lazily: the first read of any Can* property checks all
 * three commands together and keeps the results. GetPolicies likewise keeps its list after the
 * first successful fetch.
 */
using System;
using Raldatro.DrareTro.Administration.Data;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.Policies
{
  public class PolicyFactory : SecureConnectedAdminBase
  {
    private Policies             _policies;

    private bool                _cacheValid;
    private bool                _canEnumeratePolicies;
    private bool                _canAddRoleToPolicy;
    private bool                _canRemoveRoleFromPolicy;
    private bool                _hasCheckedPermissions;
    
    /// <summary>
    /// The base is built with null arguments, and the session is assigned to Cnn afterwards.
    /// </summary>
    public PolicyFactory(Session connection) : base(null,null,null,null,null)
    {
      Cnn = connection;
    }

    public bool CanEnumeratePolicies
    {
      get 
      {
        if (this._hasCheckedPermissions == false)
          CheckPermissions();

        return _canEnumeratePolicies;
      }
    }

    public bool CanAddRolesToPolicy
    {
      get 
      {
        if( _hasCheckedPermissions == false )
          CheckPermissions();

        return _canAddRoleToPolicy;
      }
    }

    public bool CanRemoveRolesFromPolicy
    {
      get
      {
        if( _hasCheckedPermissions == false )
          CheckPermissions();

        return _canRemoveRoleFromPolicy;
      }
    }

    public const string Command_EnumeratePolicies = "administration.policies.enumerate";
    public const string Command_AddRoleToPolicy = "administration.policies.addrole";
    public const string Command_RemoveRoleFromPolicy = "administration.policies.removerole";

    private void CheckPermissions()
    {
      // The policies node lists, as its features, the policy commands the account may run.
      JabberID policyServiceAddress = this.FullPoliciesNodeAddress;

      // Each right is checked separately against the same address, so an account may be able to
      // list policies but not add roles.
      this._canEnumeratePolicies = CheckPermissionImpl(AdministrativeDrareTroNamespaces.EnumeratePolicies, policyServiceAddress);
      this._canAddRoleToPolicy = CheckPermissionImpl(AdministrativeDrareTroNamespaces.AddRoleToPolicy, policyServiceAddress);
      this._canRemoveRoleFromPolicy = CheckPermissionImpl(AdministrativeDrareTroNamespaces.RemoveRoleFromPolicy, policyServiceAddress);
      this._hasCheckedPermissions = true;
    }

    internal JabberID FullPoliciesNodeAddress
    {
      get 
      {
        // The address has user "policies", the admin service's server and an empty resource.
        return new JabberID("policies", AdminServiceJID.Server, string.Empty);
      }
    }

    /// <summary>
    /// The roles of a policy: the items of the policy's node (the policy's name as the resource of
    /// the policies node), each named after a role.
    /// </summary>
    internal Roles.Roles GetRoles(string policyName)
    {
      Roles.Roles roles = new Roles.Roles();
      JabberID policyAddress = new JabberID("policies", AdminServiceJID.Server, policyName);
      Core.IQ.Disco.DiscoveryItemsResponse items = SendAndReceive(new Core.IQ.Disco.DiscoveryItemsRequest(policyAddress)) as Core.IQ.Disco.DiscoveryItemsResponse;
      if (items != null)
        foreach (Core.IQ.Disco.DiscoveryItem item in items.Items)
          roles.Add(new Roles.Role(null, item.Name, null), true);
      return roles;
    }

    internal void AddRoleToPolicy(string policyName, string roleName)
    {
      // The policy and role names are passed with the labels "policy" and "role".
      ExecuteCommandImpl(Command_AddRoleToPolicy, FullPoliciesNodeAddress, "policy", policyName, "role", roleName);
    }

    internal void RemoveRoleFromPolicy(string policyName, string roleName)
    {
      ExecuteCommandImpl(Command_RemoveRoleFromPolicy, FullPoliciesNodeAddress, "policy", policyName, "role", roleName);
    }

    public Policies GetPolicies()
    {
      // Returns null without sending any query when the account may not list policies.
      if (CanEnumeratePolicies == false)
              return null;

      if (this._cacheValid)
        return this._policies;

      System.Data.DataSet ds = DoOperationImpl(Command_EnumeratePolicies, null, FullPoliciesNodeAddress);

      // A missing or empty result also gives null and is not cached, so the next call queries
      // again.
      if (ds == null || ds.Tables.Count < 1 || ds.Tables[0].Rows.Count < 1)
        return null;

      Policies        policies;

      policies         = new Policies();

      foreach (System.Data.DataRow row in ds.Tables[0].Rows)
      {
        string      PolicyName = row["Name"] as string;

        // Rows without a name are skipped.
        if (String.IsNullOrEmpty(PolicyName))
          continue;

        // The PolicyType text must name a PolicyTypes member or hold its number; otherwise
        // Enum.Parse throws.
        policies.Add(new Policy(this, PolicyName, row["FriendlyName"] as string, row["Description"] as string,
          Convert.ToBoolean(row["DefaultEnabled"]), (PolicyTypes)Enum.Parse(typeof(PolicyTypes), Convert.ToString(row["PolicyType"]))));

      }

      // From here on, calls return this same instance without a new query.
      this._cacheValid = true;

      this._policies      = policies;

      return policies;
    }
  }
}
