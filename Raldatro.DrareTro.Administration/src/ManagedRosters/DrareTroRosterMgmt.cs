using System;
using System.Data;
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ.Commands;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	/// <summary>
	/// Sends the managed roster requests to the admin gateway's managed roster commands: the forms
	/// the rosters build (named by their FORM_TYPE) become the commands' named values, and the
	/// replies are read back as result forms.
	/// </summary>
	public class DrareTroRosterMgmt
	{
		private const string FormTypePrefix = "http://www.raldatro.com/rostermgmt_basic_";

		private readonly ManagedRosterFactory _factory;

		public DrareTroRosterMgmt(ConnectedAdminBase connection)
		{
			_factory = (ManagedRosterFactory)connection;
		}

		/// <summary>
		/// The form's values by name, its FORM_TYPE left out, as a command's named values.
		/// </summary>
		private static string[] Values(DataSubmit form)
		{
			System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
			foreach (DataField field in form.Fields)
				if (field.Var != StandardForms.FormTypeField && field.Value != null)
				{
					values.Add(field.Var);
					values.Add(Convert.ToString(field.Value));
				}
			return values.ToArray();
		}

		private static string FormType(DataSubmit form)
		{
			return Convert.ToString(form.Fields[StandardForms.FormTypeField].Value).Substring(FormTypePrefix.Length);
		}

		private static void Add(DataItem item, string var, object value)
		{
			item.Fields.Add(new UntypedDataField(null, var, false, Convert.ToString(value)));
		}

		private static string Text(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) ? Convert.ToString(row[column]) : string.Empty;
		}

		/// <summary>
		/// The owners and members of the group named in the form, one result item each.
		/// </summary>
		public DataResult getItemsAndOwners(DataSubmit form)
		{
			DataSet tree = _factory.RunDatasetCommand(ManagedRosterFactory.Command_EnumerateSingleRosterGroup,
				ManagedRoster.RosterGroupPackageGroupJID, Convert.ToString(form.Fields[ManagedRoster.RosterGroupPackageName].Value));
			DataResult result = new DataResult();
			if (tree == null)
				return result;
			if (tree.Tables.Contains("ManagedGroupOwners"))
				foreach (DataRow row in tree.Tables["ManagedGroupOwners"].Rows)
				{
					DataItem item = new DataItem();
					Add(item, ManagedRoster.RosterGroupOwnerPackageGroupOwnerID, row["ManagedGroupOwnerID"]);
					string role = Text(row, "OwnerRoleName");
					if (role.Length > 0)
					{
						Add(item, ManagedRoster.RosterGroupOwnerPackageGroupOwnerName, role);
						Add(item, ManagedRoster.RosterGroupPackageRoleName, role);
					}
					else
					{
						Add(item, ManagedRoster.RosterGroupOwnerPackageGroupOwnerName, Text(row, "OwnerUserJID"));
						Add(item, ManagedRoster.RosterGroupOwnerPackageGroupDisplayName, Text(row, "OwnerUserJID"));
					}
					Add(item, ManagedRoster.RosterGroupItemPackageInternalUser, Text(row, "ManagedGroupOwnerTypeID") == ManagedRoster.ManagedGroupOwnerType_InternalUser.ToString());
					result.Items.Add(item);
				}
			if (tree.Tables.Contains("ManagedGroupMembers"))
				foreach (DataRow row in tree.Tables["ManagedGroupMembers"].Rows)
				{
					DataItem item = new DataItem();
					Add(item, ManagedRoster.RosterGroupItemPackageGroupItemJID, row["ManagedGroupMemberID"]);
					string role = Text(row, "ContainedRoleName"), group = Text(row, "ContainedManagedGroupJID");
					string user = Text(row, "ContainedInternalUserJID") + Text(row, "ContainedExternalUserJID");
					Add(item, ManagedRoster.RosterGroupItemPackageGroupItemName, role.Length > 0 ? role : group.Length > 0 ? group : user);
					if (Text(row, "DisplayName").Length > 0)
						Add(item, ManagedRoster.RosterGroupItemPackageDisplayName, Text(row, "DisplayName"));
					Add(item, ManagedRoster.RosterGroupItemPackageInternalUser, Text(row, "ManagedGroupMemberTypeID") == ManagedRoster.ManagedGroupMemberType_InternalUser.ToString());
					if (group.Length > 0)
						Add(item, ManagedRoster.RosterGroupItemPackageNestedGroupJID, group);
					if (role.Length > 0)
						Add(item, ManagedRoster.RosterGroupPackageRoleName, role);
					result.Items.Add(item);
				}
			return result;
		}

		/// <summary>
		/// Adds a nested group to the group named in the form.
		/// </summary>
		public DataResult addGroupItem(DataSubmit form)
		{
			ExecuteCommandResponse response = _factory.RunCommand(ManagedRosterFactory.Command_CreateRosterGroupItemMember, null,
				ManagedRoster.RosterGroupPackageGroupID, Convert.ToString(form.Fields[ManagedRoster.RosterGroupPackageGroupID].Value),
				ManagedRosterItem.GroupTypePackage, ManagedRosterItem.GroupItem,
				ManagedRosterItem.ChildGroupJIDPackage, Convert.ToString(form.Fields[ManagedRoster.RosterGroupItemPackageNestedGroupJID].Value));
			DataResult result = new DataResult();
			DataItem item = new DataItem();
			Add(item, ManagedRoster.RosterGroupItemPackageNestedGroupJID, response.Package.ItemByNameAsText(ManagedRoster.RosterGroupItemPackageNestedGroupJID, string.Empty));
			Add(item, ManagedRosterItem.ManagedRosterItemIDPackage, NewOrUpdatedPackets.NEW_ITEM);
			result.Items.Add(item);
			return result;
		}

		public void removeGroupItem(DataSubmit form)
		{
			_factory.RunCommand(ManagedRosterFactory.Command_DeleteRosterGroupItemMember, null, Values(form));
		}

		public void removeGroupOwner(DataSubmit form)
		{
			_factory.RunCommand(ManagedRosterFactory.Command_DeleteRosterGroupOwner, null, Values(form));
		}

		/// <summary>
		/// Saves a group: a new one (without groupid) is created and the server's ID for it
		/// returned, an existing one is changed and keeps its ID.
		/// </summary>
		public int addSetGroup(DataSubmit form)
		{
			if (form.Fields.Contains(ManagedRoster.RosterGroupPackageGroupID))
			{
				_factory.RunCommand(ManagedRosterFactory.Command_ModifyManagedGroup, null, Values(form));
				return Convert.ToInt32(form.Fields[ManagedRoster.RosterGroupPackageGroupID].Value);
			}
			ExecuteCommandResponse response = _factory.RunCommand(ManagedRosterFactory.Command_CreateRosterGroup, null, Values(form));
			return Convert.ToInt32(response.Package.ItemByNameAsText(ManagedRoster.RosterGroupPackageGroupID, "0"));
		}

		/// <summary>
		/// Adds a member (a user, a role or a nested group) to the roster on the server.
		/// </summary>
		internal void addGroupMember(ManagedRoster roster, ManagedRosterItem item)
		{
			string groupID = roster.ID.ToString();
			if (item is ManagedRosterRoleItem)
				_factory.RunCommand(ManagedRosterFactory.Command_CreateRosterGroupItemMember, null, ManagedRoster.RosterGroupPackageGroupID, groupID,
					ManagedRosterItem.GroupTypePackage, ManagedRosterItem.RoleItem, ManagedRosterItem.ChildGroupRolePackage, ((ManagedRosterRoleItem)item).Role.Name);
			else if (item is ManagedRosterChildGroupItem)
				_factory.RunCommand(ManagedRosterFactory.Command_CreateRosterGroupItemMember, null, ManagedRoster.RosterGroupPackageGroupID, groupID,
					ManagedRosterItem.GroupTypePackage, ManagedRosterItem.GroupItem, ManagedRosterItem.ChildGroupJIDPackage, item.JID.ToString());
			else
				_factory.RunCommand(ManagedRosterFactory.Command_CreateRosterGroupItemMember, UserForm(item.JID, ((ManagedRosterUserItem)item).DisplayName),
					ManagedRoster.RosterGroupPackageGroupID, groupID, ManagedRosterItem.GroupTypePackage, ManagedRosterItem.UserItem);
		}

		/// <summary>
		/// Adds an owner (a user or a role) to the roster on the server.
		/// </summary>
		internal void addGroupOwner(ManagedRoster roster, ManagedRosterOwner owner)
		{
			string groupID = roster.ID.ToString();
			if (owner is ManagedRosterRoleOwner)
				_factory.RunCommand(ManagedRosterFactory.Command_CreateRosterGroupOwner, null, ManagedRoster.RosterGroupPackageGroupID, groupID,
					ManagedRosterOwner.GroupTypePackage, ManagedRosterOwner.RoleItem, ManagedRosterOwner.OwningRolePackage, ((ManagedRosterRoleOwner)owner).Role.Name);
			else
				_factory.RunCommand(ManagedRosterFactory.Command_CreateRosterGroupOwner, UserForm(owner.OwnerJID, null),
					ManagedRoster.RosterGroupPackageGroupID, groupID, ManagedRosterOwner.GroupTypePackage, ManagedRosterOwner.UserItem);
		}

		/// <summary>
		/// The user a member or owner is, as the user manager reads it from a submitted form.
		/// </summary>
		private static DataSubmit UserForm(JabberID jid, string displayName)
		{
			DataSubmit form = new DataSubmit();
			DataField jidField = new JIDSingleField();
			jidField.Var = ManagedRoster.RosterGroupItemPackageGroupItemName;
			jidField.Value = jid;
			form.Fields.Add(jidField);
			if (displayName != null)
			{
				DataField nameField = new TextSingleField();
				nameField.Var = ManagedRoster.RosterGroupItemPackageDisplayName;
				nameField.Value = displayName;
				form.Fields.Add(nameField);
			}
			return form;
		}

		private static object FieldValue(DataItem item, string var)
		{
			DataField field = item.Fields.Contains(var) ? item.Fields[var] : null;
			return field == null || field.Value == null ? DBNull.Value : field.Value;
		}

		/// <summary>
		/// Splits the result items in a table of owners (the items with an owner ID) and a table of
		/// members (the others), each with the given columns in the given order.
		/// </summary>
		public DataSet getManagedGroupResultsReturned(DataResult result, string ownerID, string ownerName, string ownerDisplayName,
			string itemID, string itemName, string itemDisplayName, string nestedGroupJID, string internalUser)
		{
			DataSet ds = new DataSet();
			DataTable owners = ds.Tables.Add("owners");
			owners.Columns.Add(ownerID, typeof(int));
			owners.Columns.Add(ownerName, typeof(string));
			owners.Columns.Add(ownerDisplayName, typeof(string));
			owners.Columns.Add(internalUser, typeof(bool));
			owners.Columns.Add(ManagedRoster.RosterGroupPackageRoleName, typeof(string));

			DataTable items = ds.Tables.Add("items");
			items.Columns.Add(itemID, typeof(int));
			items.Columns.Add(itemName, typeof(string));
			items.Columns.Add(itemDisplayName, typeof(string));
			items.Columns.Add(internalUser, typeof(bool));
			items.Columns.Add(nestedGroupJID, typeof(string));
			items.Columns.Add(ManagedRoster.RosterGroupPackageRoleName, typeof(string));

			foreach (DataItem item in result.Items)
			{
				DataTable table = item.Fields.Contains(ownerID) ? owners : items;
				DataRow row = table.NewRow();
				foreach (DataColumn column in table.Columns)
					row[column] = FieldValue(item, column.ColumnName);
				table.Rows.Add(row);
			}
			return ds;
		}
	}
}
