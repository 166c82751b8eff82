/*
 * Models one managed roster group kept on the server: its address, display name, description and
 * three broadcast flags, together with its members (items), owners and nested child groups.
 * Members and owners are fetched lazily by a form-data query sent on the factory's connection.
 * _itemCacheValid records whether the local lists are current, and reading ManagedRosterItems or
 * ManagedRosterOwners reloads them when it is false. Save, the delete methods and the child-group
 * helpers each build a DataSubmit whose hidden FORM_TYPE field names the server operation, then
 * send it through a new DrareTroRosterMgmt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Administration.Users;
using Raldatro.DrareTro.Administration.Roles;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
  public class ManagedRoster : IComparable
  {

    /// <summary>
    /// These names are used as DataField Var values and as result column names. Several of them
    /// share the value "jid".
    /// </summary>
    public const string RosterGroupPackageName = "jid";
    public const string RosterGroupPackageDisplayName = "displayname";
    public const string RosterGroupPackageDescription = "description";
    public const string RosterGroupPackageBroadcastEnabled = "broadcast";
    public const string RosterGroupPackageBroadcastOffline = "broadcast-offline";
    public const string RosterGroupPackagePrioritizedGroup = "broadcast-prioritized";
    public const string RosterGroupPackageGroupID = "groupid";
    public const string RosterGroupPackageGroupJID = "groupjid";
    public const string RosterGroupPackageRoleName = "rolename";

    public const string RosterGroupItemPackageGroupItemName = "jid";
    public const string RosterGroupItemPackageGroupItemJID = "groupitemjid";
    public const string RosterGroupItemPackageInternalUser = "isinternal";
    public const string RosterGroupItemPackageDisplayName = "displayname";
    public const string RosterGroupItemPackageNestedGroupJID = "nestedgroupjid";

    public const string RosterGroupOwnerPackageGroupOwnerName = "jid";
    public const string RosterGroupOwnerPackageGroupOwnerID = "groupownerid";
    public const string RosterGroupOwnerPackageGroupDisplayName = "displayname";

    public const int ManagedGroupMemberType_InternalUser = 101;
    public const int ManagedGroupMemberType_ExternalUser = 102;
    public const int ManagedGroupMemberType_ManagedGroup = 103;
    public const int ManagedGroupMemberType_XMPPRole = 104;
    public const int ManagedGroupMemberType_ActiveDirectoryRole = 105;
    public const int ManagedGroupMemberType_LDAPRole = 106;

    /// <summary>
    /// DeleteRosterOwner sends these owner type codes as decimal text: 101 for a user owner and 102
    /// for a role owner. The values overlap the member type codes, so only context tells the two
    /// sets apart.
    /// </summary>
    public const int ManagedGroupOwnerType_InternalUser = 101;
    public const int ManagedGroupOwnerType_XMPPRole = 102;
    public const int ManagedGroupOwnerType_ActiveDirectoryRole = 103;
    public const int ManagedGroupOwnerType_LDAPRole = 104;

    /// <summary>
    /// Holds the server's database ID, or NewOrUpdatedPackets.NEW_ITEM while the group is unsaved.
    /// Save uses it to decide whether to send a groupid.
    /// </summary>
    private int _id;
    private JabberID _name;
    private string _displayName;
    private string _description; 
    private bool _broadcastEnabled;
    private bool _broadcastOffline;
    private bool _prioritizedGroup;
    private int LONG_WAIT_TIMEOUT;

    private ManagedRosterItems _rosterGroupItems;
    private ManagedRosterOwners _rosterGroupOwners;
    private ManagedRosters _childGroups;
    private ManagedRosterFactory _managedRosterFactory;
    /// <summary>
    /// When false, the next read of ManagedRosterItems or ManagedRosterOwners queries the server
    /// first.
    /// </summary>
    private bool _itemCacheValid;

    /// <summary>
    /// Constructs an empty managed roster without a name.
    /// </summary>
    /// <param name="mrf">The ManagedRosterFactory to which this roster belongs.</param>
    public ManagedRoster(ManagedRosterFactory mrf)
    {
        _broadcastEnabled = true;
        _broadcastOffline = false;
        _prioritizedGroup = false;
        // Marked valid, so reading members or owners of this new group returns the empty lists
        // created below without any server query.
        _itemCacheValid = true;
        LONG_WAIT_TIMEOUT = 30000;
        _id = NewOrUpdatedPackets.NEW_ITEM;

        _rosterGroupItems = new ManagedRosterItems(this);
        _rosterGroupOwners = new ManagedRosterOwners(this);
        _childGroups = new ManagedRosters(mrf.SBConnection);

        this._managedRosterFactory = mrf;
    }

    /// <summary>
    /// Constructs a managed roster where the name member variable will equal the value passed in for the groupJID parameter.
    /// </summary>
    /// <param name="mrf">The ManagedRosterFactory to which this roster belongs.</param>
    /// <param name="groupJID">The name or address for this managed group. This is different from the address that will be assigend by the server for this group when saving.</param>
    public ManagedRoster(ManagedRosterFactory mrf, JabberID groupJID)
    {
        // This constructor leaves _itemCacheValid false and creates no item or owner lists. The
        // first read of ManagedRosterItems or ManagedRosterOwners therefore loads them from the
        // server for groupJID.
        _name = groupJID;
        _broadcastEnabled = true;
        _broadcastOffline = false;
        _prioritizedGroup = false;
        LONG_WAIT_TIMEOUT = 30000;
        _id = NewOrUpdatedPackets.NEW_ITEM;

        _childGroups = new ManagedRosters(mrf.SBConnection);

        this._managedRosterFactory = mrf;
    }

    /// <summary>
    /// Constructs a managed roster where the name member variable will equal the value passed in for the GroupName parameter.
    /// </summary>
    /// <param name="GroupId">The database id that will be associated with this managed roster.</param>
    /// <param name="mrf">The ManagedRosterFactory to which this roster belongs.</param>
    /// <param name="GroupName">The Xmpp entity of the ManagedRoster</param>
    /// <param name="friendlyName">The name of the ManagedRoster</param>
    /// <param name="GroupDescription">The description of the ManagedRoster</param>
    /// <param name="broadcast">Determines if the ManagedRosterItems can see each other</param>
    /// <param name="offlineBroadcast">Determines if the ManagedRosterItems can see each other when offline</param>
    /// <param name="prioritized">Determines if the ManagedRosterItems can see each other based on rank</param>
    public ManagedRoster(ManagedRosterFactory mrf, int GroupId, JabberID GroupName, string friendlyName, string GroupDescription, bool broadcast, bool offlineBroadcast, bool prioritized)
    {
        _name = GroupName;
        _displayName = friendlyName;
        _description = GroupDescription;
        _broadcastEnabled = broadcast;
        _broadcastOffline = offlineBroadcast;
        _prioritizedGroup = prioritized;
        LONG_WAIT_TIMEOUT = 30000;
        _id = GroupId;

        // These start empty while _itemCacheValid stays false, so the first read replaces them
        // with the server's lists.
        _rosterGroupItems = new ManagedRosterItems(this);
        _rosterGroupOwners = new ManagedRosterOwners(this);
        _childGroups = new ManagedRosters(mrf.SBConnection);

        this._managedRosterFactory = mrf;
    }

    /// <summary>
    /// Determines if one ManagedRoster is equal to another.
    /// </summary>
    /// <param name="roster">The ManagedRoster of which equality is to be determined.</param>
    /// <returns>True if the values of the ManagedRoster are the same as this one.</returns>
    public bool Equals(ManagedRoster roster)
    {
        // Compares the address, display name, description and the three flags. The ID, members,
        // owners and child groups take no part, so a saved copy and an unsaved copy with the same
        // settings are equal. _displayName is compared as stored, not through the DisplayName
        // fallback.
        return (roster != null) &&
            this._name.Equals(roster._name) &&
            String.Equals(this._displayName, roster._displayName) &&
            String.Equals(this._description, roster.Description) &&
            this._broadcastEnabled.Equals(roster._broadcastEnabled) &&
            this._broadcastOffline.Equals(roster._broadcastOffline) &&
            this._prioritizedGroup.Equals(roster._prioritizedGroup);
    }

    public override bool Equals(object obj)
    {
        // Any other object falls back to reference equality.
        if (obj is ManagedRoster)
            return this.Equals((ManagedRoster)obj);
        else
            return base.Equals(obj);
    }

    public override string ToString()
    {
        // Example: address g@x, display name Team, ID 5, description D and flags true/false/false
        // give "g@x; Team(5); D; True; False; False; ", followed by the owners' and items' text,
        // each ending in "; ". The fields are read directly, so no server load is triggered.
        return String.Format("{0}; {1}({2}); {3}; {4}; {5}; {6}; {7}; {8}; ",
           this._name,
           this._displayName,
           this._id,
           this._description,
           this._broadcastEnabled,
           this._broadcastOffline,
           this._prioritizedGroup,
           this._rosterGroupOwners,
           this._rosterGroupItems);

    }

    /// <summary>
    /// Reloads the items and owners of this group from the server.
    /// </summary>
    public void Refresh()
    {
        // Clearing the flag first is what makes the load run, because
        // GetManagedRosterItemsAndOwners returns at once while the cache is valid.
        this._itemCacheValid = false;
        this.GetManagedRosterItemsAndOwners();
    }
   
    public int ID
    {
        get
        {
            return _id;
        }
    }

    /// <summary>
    /// This function forces a group not to be invalid because it does not have a valid ID.
    /// </summary>
    /// <param name="newID">The ID of the group</param>
    internal void SetID(int newID)
    {
        // A server-assigned ID set here makes later Save calls include groupid.
        _id = newID;
    }

    /// <summary>
    /// This will ensure that you are always working with the same ManagedRosterFactory assigned to this group and not create a 
    /// new one when queries are sent.
    /// </summary>
    public ManagedRosterFactory ManagedRosterFactory
    {
        get
        {
            return this._managedRosterFactory;
        }
    }

    /// <summary>
    /// Gets or sets the JID stored as the GID.
    /// </summary>
    public JabberID Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    /// <summary>
    /// Gets/Sets the display name. Will return the name of the group is the displayname is not set.
    /// </summary>
    public string DisplayName
    {
        get
        {
            // Falls back to the address text when no display name is set, so a group named g@x
            // with no display name shows as "g@x". CompareTo and ManagedRosterDisplayNameSorter
            // order groups by this value.
            if (_displayName != null)
                return _displayName;
            else
                return _name.ToString();
        }
        set
        {
            _displayName = value;
        }
    }

    /// <summary>
    /// Gets or Sets the description of the Group
    /// </summary>
    public string Description
    {
        get
        {
            return _description;
        }
        set
        {
            _description = value;
        }
    }

    /// <summary>
    /// Gets the group children of the current group.
    /// </summary>
    public ManagedRosters ChildGroups
    {
        get
        {
            return _childGroups;
        }
    }

    public ManagedRosterItems ManagedRosterItems
    {
        get
        {
            // This may send a query and replace _rosterGroupItems with a new object. A reference
            // taken before a reload therefore does not see the reloaded members.
            if (!this._itemCacheValid)
                this.GetManagedRosterItemsAndOwners();

            return _rosterGroupItems;
        }
    }

    public ManagedRosterOwners ManagedRosterOwners
    {
        get
        {
            // Same lazy load as ManagedRosterItems; one query fills both lists.
            if (!this._itemCacheValid)
                this.GetManagedRosterItemsAndOwners();

            return _rosterGroupOwners;
        }
    }

    /// <summary>
    /// Determines if other members of the managed group can see each other's roster.
    /// </summary>
    public bool BroadcastEnabled
    {
        get
        {
            return _broadcastEnabled;
        }
        set
        {
            _broadcastEnabled = value;
        }
    }

    public bool BroadcastOffline
    {
        get
        {
            return _broadcastOffline;
        }
        set
        {
            _broadcastOffline = value;
        }
    }


    /// <summary>
    /// Determines if a users rank within a managed group determines 
    /// if one user can see another's roster.
    /// </summary>
    public bool PrioritizedGroup
    {
        get
        {
            return _prioritizedGroup;
        }
        set
        {
            _prioritizedGroup = value;
        }
    }

    private void GetManagedRosterItemsAndOwners()
    {
        // Do I have anything to do?
        if (this._itemCacheValid)
            return;

        DataSubmit ds = new DataSubmit();
        // The query carries only the form type and the group's address.
        ds.Fields.Add(new HiddenField(string.Empty, StandardForms.FormTypeField, false, "http://www.raldatro.com/rostermgmt_basic_getitems_and_owners_query"));

        DataField groupJIDField = new JIDSingleField();
        groupJIDField.Var = "jid";
        groupJIDField.Value = this._name;
        ds.Fields.Add(groupJIDField);

        DrareTroRosterMgmt rosterMgmt = new DrareTroRosterMgmt(this._managedRosterFactory.SBConnection);

        DataResult dr = rosterMgmt.getItemsAndOwners(ds);
        // The helper flattens the reply into tables using the owner and item field names. This
        // method expects exactly two tables, owners first and items second.
        DataSet ResultsReturned = rosterMgmt.getManagedGroupResultsReturned(
            dr,
            ManagedRoster.RosterGroupOwnerPackageGroupOwnerID,
            ManagedRoster.RosterGroupOwnerPackageGroupOwnerName,
            ManagedRoster.RosterGroupOwnerPackageGroupDisplayName,
            ManagedRoster.RosterGroupItemPackageGroupItemJID,
            ManagedRoster.RosterGroupItemPackageGroupItemName,
            ManagedRoster.RosterGroupItemPackageDisplayName,
            ManagedRoster.RosterGroupItemPackageNestedGroupJID,
            ManagedRoster.RosterGroupItemPackageInternalUser);

        if (ResultsReturned != null && ResultsReturned.Tables.Count == 2)
        {
            // Each table is copied into its own DataSet because a DataTable that already belongs
            // to a DataSet cannot be added to another.
            DataSet dsOwners = new DataSet();
            DataSet dsItems = new DataSet();
            dsOwners.Tables.Add(ResultsReturned.Tables[0].Copy());
            dsItems.Tables.Add(ResultsReturned.Tables[1].Copy());

            ParseManagedGroupOwners(dsOwners);
            ParseManagedGroupItems(dsItems);
            this._itemCacheValid = true;
        }
        else
        {
            // Any other shape, including null, resets members, owners and child groups to empty
            // and still marks the cache valid. A failed or empty load is therefore not retried on
            // every read; Refresh forces another attempt.
            this._rosterGroupOwners = new ManagedRosterOwners(this);
            this._rosterGroupItems = new ManagedRosterItems(this);
            this._childGroups = new ManagedRosters(this.ManagedRosterFactory.SBConnection);
            this._itemCacheValid = true;
        }
    }

    private void ParseManagedGroupOwners(DataSet ds)
    {
        // The owner list is rebuilt from scratch, so local owners added since the last load are
        // dropped.
        _rosterGroupOwners = new ManagedRosterOwners(this);

        foreach (DataRow row in ds.Tables[0].Rows)
        {
            if (row["groupownerid"] != System.DBNull.Value)
            {
                ManagedRosterOwner mro;
                // Columns are read by position: column 0 must hold a boxed int ID and column 3 a
                // bool. A row with a role name gives a role owner named from column 1; any other
                // row gives a user owner named from column 2.
                if (row["rolename"] == System.DBNull.Value)
                {
                    mro = new ManagedRosterUserOwner(row.ItemArray[2].ToString(), (bool)row.ItemArray[3], true);
                }
                else
                {
                    mro = new ManagedRosterRoleOwner(row.ItemArray[1].ToString(), (bool)row.ItemArray[3]);
                }

                mro.SetID((int)row.ItemArray[0]);
                _rosterGroupOwners.Add(mro);
            }
        }
    }

    /// <summary>
    /// Takes a dataset filled from the database and uses it to populate the _rosterGroupItems
    /// and _childGroups with ManagedRosterItem and ManagedRoster respectfully
    /// </summary>
    /// <param name="ds">A DataSet containing Managed Roster information</param>
    private void ParseManagedGroupItems(DataSet ds)
    {
        // Child groups are cleared and rebuilt only from nested-group rows, so after each load
        // they follow the server's membership.
        _childGroups.Clear();
        _rosterGroupItems = new ManagedRosterItems(this);



        foreach (DataRow row in ds.Tables[0].Rows)
        {
            // Rows without a jid are skipped. Column 0 is read as the int ID, column 1 as the
            // member's address or role name, and column 3 as a bool flag.
            if (row["jid"] != System.DBNull.Value)
            {
                ManagedRosterItem mri;
                if (row["rolename"] != System.DBNull.Value)
                {
                    mri = new ManagedRosterRoleItem(row.ItemArray[1].ToString(), true);
                }
                else if (row["nestedgroupjid"] != System.DBNull.Value)
                {
                    JabberID nestedGroupJID = new JabberID(row.ItemArray[1].ToString());

                    // Loading the nested group can fail. In that case the error goes only to debug
                    // output, the group is left out of _childGroups, and the row is still added as
                    // a user item.
                    try
                    {
                        this._childGroups.Add(this.ManagedRosterFactory.GetFullGroup(nestedGroupJID));
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex);
                    }
                    mri = new ManagedRosterUserItem(new JabberID(row.ItemArray[1].ToString()), (bool)row.ItemArray[3]);
                }
                else
                {
                    string name;
                    if (row["displayname"] != System.DBNull.Value)
                        name = (string)row.ItemArray[2];
                    else
                        name = row.ItemArray[1].ToString().Substring(0, row.ItemArray[1].ToString().IndexOf("@"));
                    mri = new ManagedRosterUserItem(new JabberID(row.ItemArray[1].ToString()), name, (bool)row.ItemArray[3]);
                }

                // Each item gets its server row ID, which DeleteRosterItem sends back as
                // groupitemid.
                mri.SetID((int)row.ItemArray[0]);
                _rosterGroupItems.Add(mri);
                // The caller also marks the cache valid after parsing, so a group with no items
                // is not queried again on every read.
                this._itemCacheValid = true;
            }
        }
    }

    /// <summary>
    /// Saves _name,_displayName,_description,_broadcastEnabled,_broadcastOffline,_prioritizedGroup to the server.
    /// An existing group is updated, a new group is created.
    /// </summary>
    /// <returns>Returns this group with the database ID assigned by the server</returns>
    public ManagedRoster Save()
    {
        DataSubmit ds = new DataSubmit();
        // Every setting is sent on each save, not just the values that changed.
        ds.Fields.Add(new HiddenField(string.Empty, StandardForms.FormTypeField, false, "http://www.raldatro.com/rostermgmt_basic_addsetgroup_submit"));

        DrareTroRosterMgmt rosterMgmt = new DrareTroRosterMgmt(this._managedRosterFactory.SBConnection);

        DataField groupJIDField = new JIDSingleField();
        groupJIDField.Var = "jid";
        groupJIDField.Value = _name;
        ds.Fields.Add(groupJIDField);

        DataField groupDisplayNameField = new TextSingleField();
        groupDisplayNameField.Var = "displayname";
        groupDisplayNameField.Value = _displayName;
        ds.Fields.Add(groupDisplayNameField);

        DataField groupDescriptionField = new TextMultiField();
        groupDescriptionField.Var = "description";
        groupDescriptionField.Value = _description;
        ds.Fields.Add(groupDescriptionField);

        DataField groupBroadcastField = new BooleanField();
        groupBroadcastField.Var = "broadcast";
        // The flags are sent as the text "true" or "false".
        groupBroadcastField.Value = this._broadcastEnabled ? "true" : "false";
        ds.Fields.Add(groupBroadcastField);

        DataField groupBroadcastOfflineField = new BooleanField();
        groupBroadcastOfflineField.Var = "broadcast-offline";
        groupBroadcastOfflineField.Value = this._broadcastOffline ? "true" : "false";
        ds.Fields.Add(groupBroadcastOfflineField);

        DataField groupPrioritizedField = new BooleanField();
        groupPrioritizedField.Var = "broadcast-prioritized";
        groupPrioritizedField.Value = this._prioritizedGroup ? "true" : "false";
        ds.Fields.Add(groupPrioritizedField);

        // Only a group that has already been saved carries its ID in the form; a new group sends
        // none. The variable is reused here for the ID field after the offline field has already
        // been added.
        if (_id != NewOrUpdatedPackets.NEW_ITEM)
        {
            groupBroadcastOfflineField = new TextSingleField();
            groupBroadcastOfflineField.Var = "groupid";
            groupBroadcastOfflineField.Value = this._id.ToString();
            ds.Fields.Add(groupBroadcastOfflineField);
        }


        // The ID returned by the server replaces _id, so every save after the first includes
        // groupid.
        this._id = rosterMgmt.addSetGroup(ds);

        return this;
    }

    public ManagedRosterUserOwner[] CreateNewUserRosterOwners(Users.Users usersToCreate)
    {
        // Returns one owner per user in the same order; an empty Users list gives an empty array.
        ManagedRosterUserOwner[] newItems = new ManagedRosterUserOwner[usersToCreate.Count];

        for (int i = 0; i < usersToCreate.Count; i++)
            newItems[i] = CreateNewUserRosterOwnerFromUser(usersToCreate[i]);

        return newItems;
    }

    private ManagedRosterUserOwner CreateNewUserRosterOwnerFromUser(User u)
    {
        ManagedRosterUserOwner mro = new ManagedRosterUserOwner(u.JabberID.ToString(), u.JabberID.Server == this._managedRosterFactory.XMPPConnection.Domain);
        // Reading ManagedRosterOwners may first load the owners from the server, so the new owner
        // goes into the current list rather than one about to be replaced.
        this.ManagedRosterOwners.GetOwners(true).Add(mro);

        return mro;
    }

    public ManagedRosterUserOwner CreateNewUserRosterOwner(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataSubmit submitForm)
    {
        ManagedRosterUserOwner mro = new ManagedRosterUserOwner(submitForm);

        this.ManagedRosterOwners.GetOwners(true).Add(mro);

        return mro;
    }

    public ManagedRosterRoleOwner CreateNewRoleRosterOwner(Roles.Role roleToAdd)
    {
        // Role owners are always created with the flag set to true.
        ManagedRosterRoleOwner mro = new ManagedRosterRoleOwner(roleToAdd.Name, true);
        this.ManagedRosterOwners.GetOwners(true).Add(mro);

        return mro;
    }

    public void DeleteRosterOwner(ManagedRosterOwner mro)
    {
        DrareTroRosterMgmt rosterMgmt = new DrareTroRosterMgmt(this._managedRosterFactory.SBConnection);
        DataSubmit ds = new DataSubmit();
        // Only the owner's ID and type are sent, and the local owner list is not changed here.
        ds.Fields.Add(new HiddenField(string.Empty, StandardForms.FormTypeField, false, "http://www.raldatro.com/rostermgmt_basic_delete_owner"));

        DataField dfGroupOwnerType = new TextSingleField();
        dfGroupOwnerType.Var = "type";

        DataField dfGroupOwnerID = new TextSingleField();
        dfGroupOwnerID.Var = "groupownerid";
        dfGroupOwnerID.Value = mro.ManagedGroupOwnerID.ToString();

        // A user owner is sent as type 101 and a role owner as 102. Any other owner subclass
        // leaves the type field without a value.
        if (mro is ManagedRosterUserOwner)
        {
            dfGroupOwnerType.Value = ManagedRoster.ManagedGroupOwnerType_InternalUser.ToString();
        }
        else if (mro is ManagedRosterRoleOwner)
        {
            dfGroupOwnerType.Value = ManagedRoster.ManagedGroupOwnerType_XMPPRole.ToString();
        }

        ds.Fields.Add(dfGroupOwnerType);
        ds.Fields.Add(dfGroupOwnerID);

        rosterMgmt.removeGroupOwner(ds);

        // Resetting to NEW_ITEM marks the owner as no longer stored on the server.
        mro.SetID(NewOrUpdatedPackets.NEW_ITEM);
    }

    public ManagedRosterUserItem[] CreateNewUserRosterItems(Users.Users usersToCreate)
    {
        // Returns one item per user in the same order; an empty Users list gives an empty array.
        ManagedRosterUserItem[] newItems = new ManagedRosterUserItem[usersToCreate.Count];

        for (int i = 0; i < usersToCreate.Count; i++)
            newItems[i] = CreateNewUserRosterItemFromUser(usersToCreate[i]);

        return newItems;
    }

    private void CreateNewChildGroupItem(ManagedRoster mr)
    {
        DrareTroRosterMgmt rosterMgmt = new DrareTroRosterMgmt(this._managedRosterFactory.SBConnection);
        DataSubmit ds = new DataSubmit();
        // Links mr as a nested group of this one by sending the parent address, the child address
        // and this group's ID.
        ds.Fields.Add(new HiddenField(string.Empty, StandardForms.FormTypeField, false, "http://www.raldatro.com/rostermgmt_basic_add_item"));

        DataField dfParentGroupJID = new JIDSingleField();
        dfParentGroupJID.Var = "jid";
        dfParentGroupJID.Value = this._name;

        DataField dfChildGroupJID = new JIDSingleField();
        dfChildGroupJID.Var = "nestedgroupjid";
        dfChildGroupJID.Value = mr.Name;

        ds.Fields.Add(dfParentGroupJID);
        ds.Fields.Add(dfChildGroupJID);
        ds.Fields.Add(new TextSingleField(string.Empty, RosterGroupPackageGroupID, false, this._id.ToString(), string.Empty));

        // The server's reply is passed to CreateServerGroup on the field directly, so no lazy load
        // runs first.
        _rosterGroupItems.CreateServerGroup(rosterMgmt.addGroupItem(ds));

    }

    private ManagedRosterUserItem CreateNewUserRosterItemFromUser(User u)
    {
        ManagedRosterUserItem mri = new ManagedRosterUserItem(u.JabberID, u.JabberID.UserName, u.JabberID.Server == this._managedRosterFactory.XMPPConnection.Domain);

        this.ManagedRosterItems.GetItems().Add(mri);

        return mri;
    }

    public ManagedRosterUserItem CreateNewUserRosterItem(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataSubmit submitForm)
    {
        string jid = null;
        bool isInternal = false;

        // Reads the "jid" and "is_internal" fields that StandardForms.ManagedRosterAddUserForm
        // defines. The flag is set only for the text "true" or "1"; any other value, or a missing
        // field, means external.
        foreach (DataField field in submitForm.Fields)
        {
            if (field.Var == "jid")
                jid = System.Convert.ToString(field.Value);
            else if (field.Var == "is_internal")
                isInternal = (System.Convert.ToString(field.Value) == "true" || System.Convert.ToString(field.Value) == "1");
        }

        ManagedRosterUserItem mri = new ManagedRosterUserItem(new JabberID(jid), isInternal);

        // Goes through the lazy property so the item joins the list that is current after any
        // pending load.
        this.ManagedRosterItems.GetItems().Add(mri);

        return mri;
    }

    public ManagedRosterRoleItem CreateNewRoleRosterItem(Roles.Role roleToAdd)
    {
        ManagedRosterRoleItem mri = new ManagedRosterRoleItem(roleToAdd.Name, true);
        this.ManagedRosterItems.GetItems().Add(mri);

        return mri;
    }

    private void DeleteRosterChildGroupItem(ManagedRoster mr)
    {
        DrareTroRosterMgmt rosterMgmt = new DrareTroRosterMgmt(this._managedRosterFactory.SBConnection);
        DataSubmit ds = new DataSubmit();
        // The group's own ID is sent as the item ID, and the local item with that ID is then
        // marked unsaved.
        ds.Fields.Add(new HiddenField(string.Empty, StandardForms.FormTypeField, false, "http://www.raldatro.com/rostermgmt_basic_delete_item"));

        DataField itemIDField = new TextSingleField();
        itemIDField.Var = "groupitemid";
        itemIDField.Value = mr.ID.ToString();

        ds.Fields.Add(itemIDField);
        rosterMgmt.removeGroupItem(ds);

        this._rosterGroupItems.GetItemByID(mr.ID).SetID(NewOrUpdatedPackets.NEW_ITEM);
    }

    public void DeleteRosterItem(ManagedRosterItem mri)
    {
        DrareTroRosterMgmt rosterMgmt = new DrareTroRosterMgmt(this._managedRosterFactory.SBConnection);
        DataSubmit ds = new DataSubmit();
        // Besides the item ID, the form carries the group's address under groupjid and the member
        // under groupitemjid. A role member also repeats its name under rolename.
        ds.Fields.Add(new HiddenField(string.Empty, StandardForms.FormTypeField, false, "http://www.raldatro.com/rostermgmt_basic_delete_item"));

        DataField itemIDField = new TextSingleField();
        itemIDField.Var = "groupitemid";
        itemIDField.Value = mri.ID.ToString();

        ds.Fields.Add(itemIDField);

        // The server finds the member in the group by its address, or a role member by its name.
        string itemName = mri is ManagedRosterRoleItem ? ((ManagedRosterRoleItem)mri).Role.Name : mri.JID.ToString();
        ds.Fields.Add(new TextSingleField(string.Empty, RosterGroupPackageGroupJID, false, this._name.ToString(), string.Empty));
        ds.Fields.Add(new TextSingleField(string.Empty, RosterGroupItemPackageGroupItemJID, false, itemName, string.Empty));
        if (mri is ManagedRosterRoleItem)
            ds.Fields.Add(new TextSingleField(string.Empty, RosterGroupPackageRoleName, false, itemName, string.Empty));
        rosterMgmt.removeGroupItem(ds);

        // The item stays in the local list; only its ID is reset.
        mri.SetID(NewOrUpdatedPackets.NEW_ITEM);
    }

    /// <summary>
    /// These pass additions to and removals from the child group collection on to the server: an
    /// added group is linked and a removed one is unlinked.
    /// </summary>
    private void _childGroups_OnAfterAdd(ManagedRoster itemAdded)
    {
        this.CreateNewChildGroupItem(itemAdded);
    }

    private void _childGroups_OnAfterRemove(ManagedRoster itemRemoved)
    {
        this.DeleteRosterChildGroupItem(itemRemoved);
    }

    public int CompareTo(object obj)
    {
        // Orders groups by DisplayName using culture-sensitive string comparison. A null or
        // non-ManagedRoster argument compares as equal (0).
        if (obj is ManagedRoster)
        {
            ManagedRoster g = (ManagedRoster)obj;

            return this.DisplayName.CompareTo(g.DisplayName);
        }
        else
        {
            return 0;
        }
    }
  }

    /// <summary>
    /// Gives the same ordering as CompareTo as an IComparer, for sorting non-generic lists. If
    /// either argument is not a ManagedRoster, the pair counts as equal.
    /// </summary>
    public class ManagedRosterDisplayNameSorter : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            if (x is ManagedRoster && y is ManagedRoster)
            {
                ManagedRoster g1 = (ManagedRoster)x;
                ManagedRoster g2 = (ManagedRoster)y;

                return g1.DisplayName.CompareTo(g2.DisplayName);
            }
            else
                return 0;
        }

        #endregion
    }
}
