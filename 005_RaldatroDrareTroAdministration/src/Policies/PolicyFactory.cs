using System;
using Raldatro.DrareTro.Administration.Data;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.Policies
{
  /// <summary>
  /// Lists server policies. The caller's permissions are fetched once and the policy list is
  /// cached.
  /// </summary>
  public class PolicyFactory : SecureConnectedAdminBase
  {
    private Policies             _policies;

    private bool                _cacheValid;
    private bool                _canEnumeratePolicies;
    private bool                _canAddRoleToPolicy;
    private bool                _canRemoveRoleFromPolicy;
    private bool                _hasCheckedPermissions;
    
    public PolicyFactory(Session connection) : base(null,null,null,null,null)
    {
      Cnn = connection;
    }

    public bool CanEnumeratePolicies
    {
      get 
      {
        // Each getter checks again until a permission check completes.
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

    /// <summary>
    /// Asks the stream host for the caller's permission set.
    /// </summary>
    public const string Command_EnumeratePolicies = "administration.policies.enumerate";
    public const string Command_AddRoleToPolicy = "administration.policies.addrole";
    public const string Command_RemoveRoleFromPolicy = "administration.policies.removerole";

    private void CheckPermissions()
    {
      JabberID policyServiceAddress = this.FullPoliciesNodeAddress;

      this._canEnumeratePolicies = CheckPermissionImpl(Command_EnumeratePolicies, policyServiceAddress);
      this._canAddRoleToPolicy = CheckPermissionImpl(Command_AddRoleToPolicy, policyServiceAddress);
      this._canRemoveRoleFromPolicy = CheckPermissionImpl(Command_RemoveRoleFromPolicy, policyServiceAddress);
      this._hasCheckedPermissions = true;
    }

    internal JabberID FullPoliciesNodeAddress
    {
      get 
      {
        return AdminServiceJID;
      }
    }

    public Policies GetPolicies()
    {
      // Returns null when listing is not allowed, without sending a request.
      if (CanEnumeratePolicies == false)
              return null;

      if (this._cacheValid)
        return this._policies;

      System.Data.DataSet ds = DoOperationImpl(Command_EnumeratePolicies, null, FullPoliciesNodeAddress);

      // An empty reply returns null and is not cached, so the next call asks again.
      if (ds == null || ds.Tables.Count < 1 || ds.Tables[0].Rows.Count < 1)
        return null;

      Policies        policies;

      policies         = new Policies();

      foreach (System.Data.DataRow row in ds.Tables[0].Rows)
      {
        string      PolicyName = row["Name"] as string;

        // Items with no name are skipped.
        if (String.IsNullOrEmpty(PolicyName))
          continue;

        policies.Add(new Policy(this, PolicyName, row["FriendlyName"] as string, row["Description"] as string,
          Convert.ToBoolean(row["DefaultEnabled"]), (PolicyTypes)Enum.Parse(typeof(PolicyTypes), Convert.ToString(row["PolicyType"]))));

      }

      // Once set, later calls return the same list without asking the server.
      this._cacheValid = true;

      this._policies      = policies;

      return policies;
    }
  }
}
