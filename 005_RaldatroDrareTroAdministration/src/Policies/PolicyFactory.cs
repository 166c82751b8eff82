using System;
using Raldatro.DrareTro.Administration.Data;
using Raldatro.DrareTro.XMPP;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Extensions.Core;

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
    private void CheckPermissions()
    {
      IQPacket        iq;
      DataSubmit      ds;
      DataForm        df;
      DataResult      dr;

      ds               = new DataSubmit();
      df               = new DataForm();
      df.FormTypeValue = "http://www.raldatro.com/administration_commands";
      ds.Form          = df;
      iq               = GetFilledIQPacket();

      DataField TaskID = new DataField();
      TaskID.Name      = "task_id";
      TaskID.Type      = DataField.FieldType.TEXT_SINGLE;
      TaskID.Value     = "get_perm_set";
      df.Fields.Add(TaskID);

      DataField TargetToJID = new DataField();
      TargetToJID.Name      = "to_jid";
      TargetToJID.Type      = DataField.FieldType.JID_SINGLE;
      TargetToJID.Value     = Cnn.StreamHost;
      df.Fields.Add(TargetToJID);

      dr               = ExecuteIQDataFormsCommand(iq, ds);

      bool tmpbool;

      // A missing reply or anything other than exactly one item leaves the check incomplete, so it
      // is retried on the next read.
      if (dr == null || dr.Items.Count != 1)
        return;

      try
      {
              string data = dr.Items[0].GetStringByName("is_allowed_policy_setting");
              // A missing permission throws and is only logged. Flags read before it keep their
              // values, and the check is retried.
              if(data == null)
                throw new Exception("is_allowed_policy_setting permission is missing.");

                // Only "true" or "1" grants a permission.
                tmpbool = (data=="true"||data=="1");
                this._canEnumeratePolicies = tmpbool;

              data = dr.Items[0].GetStringByName("is_allowed_add_role_to_policy");
              if (data == null)
                throw new Exception("is_allowed_add_role_to_policy permission is missing.");

                tmpbool = (data=="true"||data=="1");
                this._canAddRoleToPolicy = tmpbool;

              data = dr.Items[0].GetStringByName("is_allowed_remove_role_frm_policy");
              if (data == null)
                   throw new Exception("is_allowed_remove_role_frm_policy permission is missing.");

               tmpbool = (data=="true"||data=="1");
               this._canRemoveRoleFromPolicy = tmpbool;
               this._hasCheckedPermissions = true;
      }
      catch (Exception Ex)
      {
        System.Diagnostics.Debug.WriteLine(Ex);
      }
    }

    /// <summary>
    /// This will create a packet with the following form:
    /// <policyfactory jid="jidname" />
    /// </summary>
    internal JabberID FullPoliciesNodeAddress
    {
      get 
      {
        // The serialized policyfactory element becomes the user part of a JID on the stream host's
        // domain, with no resource.
        Node policyFactoryNode = new Node("policyfactory",null,"xxx",new string[]{"jid",Cnn.JID});
        return new JabberID(policyFactoryNode.OuterXml, new JabberIDDomain(Cnn.StreamHost).ToString(),(string)null );
      }
    }

    public Policies GetPolicies()
    {
      // Returns null when listing is not allowed, without sending a request.
      if (CanEnumeratePolicies == false)
              return null;

      if (this._cacheValid)
        return this._policies;

      IQPacket        iq;
      DataSubmit      ds;
      DataForm        df;
      DataResult      dr;

      ds               = new DataSubmit();
      df               = new DataForm();
      df.FormTypeValue = "http://www.raldatro.com/administration_commands";
      ds.Form          = df;
      iq               = GetFilledIQPacket();

      DataField TaskID = new DataField();
      TaskID.Name      = "task_id";
      TaskID.Type      = DataField.FieldType.TEXT_SINGLE;
      TaskID.Value     = "get_policies_list";
      df.Fields.Add(TaskID);

      DataField Actor = new DataField();
      Actor.Name       = "actor";
      Actor.Type       = DataField.FieldType.TEXT_SINGLE;
      // The actor is the bare user@domain of the connection.
      Actor.Value      = ((JID)Cnn.JID).UserAtNodeDomain;
      df.Fields.Add(Actor);

      DataField Recipient = new DataField();
      Recipient.Name       = "recipient";
      Recipient.Type       = DataField.FieldType.TEXT_SINGLE;
      Recipient.Value      = this.FullPoliciesNodeAddress.ToString();
      df.Fields.Add(Recipient);

      DataField StartPos     = new DataField();
      StartPos.Name        = "start_pos";
      StartPos.Type        = DataField.FieldType.TEXT_SINGLE;
      // Starts at 0 with Int32.MaxValue as the limit, so all policies come back in one reply.
      StartPos.Value       = "0";
      df.Fields.Add(StartPos);

      DataField MaxRetVal          = new DataField();
      MaxRetVal.Name       = "max_ret_val";
      MaxRetVal.Type       = DataField.FieldType.TEXT_SINGLE;
      MaxRetVal.Value      = Int32.MaxValue.ToString();
      df.Fields.Add(MaxRetVal);

      DataField TargetToJID        = new DataField();
      TargetToJID.Name       = "to_jid";
      TargetToJID.Type       = DataField.FieldType.JID_SINGLE;
      TargetToJID.Value      = Cnn.StreamHost;
      df.Fields.Add(TargetToJID);


      dr               = ExecuteIQDataFormsCommand(iq, ds);

      // An empty reply returns null and is not cached, so the next call asks again.
      if (dr == null || dr.Items.Count < 1)
        return null;

      Policies        policies;

      policies         = new Policies(this);

      for (int i = 0; i < dr.Items.Count; i ++)
      {
        string      PolicyName = dr.Items[i].GetStringByName("name");

        // Items with no name are skipped.
        if (String.IsNullOrEmpty(PolicyName))
          continue;

        policies.Add(new Policy(this.Cnn, PolicyName));

      }

      // Once set, later calls return the same list without asking the server.
      this._cacheValid = true;

      this._policies      = policies;

      return policies;
    }
  }
}
