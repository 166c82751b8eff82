using System;
using System.Data;
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ.Commands;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	/// <summary>
	/// Sends the managed roster forms to the admin gateway as ad-hoc commands and reads the result
	/// forms of the replies.
	/// </summary>
	public class DrareTroRosterMgmt
	{
		public const string CommandNode = "administration.managedrosters";

		private readonly ConnectedAdminBase _connection;

		public DrareTroRosterMgmt(ConnectedAdminBase connection)
		{
			_connection = connection;
		}

		private DataResult Execute(DataSubmit form)
		{
			ExecuteCommandRequest request = new ExecuteCommandRequest(CommandNode, _connection.AdminGatewayAddress);
			request.Package.Add(form.GetXMLAsDomDocument().DocumentElement);

			ExecuteCommandResponse response = (ExecuteCommandResponse)_connection.XMPPConnection.Send(request);
			DataResult result = new DataResult();
			XmlElement x = response == null ? null : response.Package.ItemByNameAsXml("x");
			if (x != null)
				result.ReadFormFromXML(x);
			return result;
		}

		private static object FieldValue(DataItem item, string var)
		{
			DataField field = item.Fields.Contains(var) ? item.Fields[var] : null;
			return field == null || field.Value == null ? (object)DBNull.Value : field.Value;
		}

		public DataResult getItemsAndOwners(DataSubmit form)
		{
			return Execute(form);
		}

		public DataResult addGroupItem(DataSubmit form)
		{
			return Execute(form);
		}

		public void removeGroupItem(DataSubmit form)
		{
			Execute(form);
		}

		public void removeGroupOwner(DataSubmit form)
		{
			Execute(form);
		}

		/// <summary>
		/// Saves a group and returns the ID the server gave it.
		/// </summary>
		public int addSetGroup(DataSubmit form)
		{
			DataResult result = Execute(form);
			if (result.Items.Count == 0)
				throw new AdminServiceBadResultException(CommandNode);
			return Convert.ToInt32(FieldValue(result.Items[0], ManagedRoster.RosterGroupPackageGroupID));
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
