using System;
using System.Data;

namespace Raldatro.DrareTro.Administration
{
    /// <summary>
    /// Typed DataSet of the servers registered in the administration client, kept per user in
    /// UserRegisteredServers.xml (written by the client and by the post-install wizard).
    /// </summary>
    public class RegisteredServersDataSet : DataSet
    {
        /// <summary>
        /// Created once; Servers always returns this instance, the one added to Tables.
        /// </summary>
        private ServersDataTable _servers = new ServersDataTable();

        public RegisteredServersDataSet()
        {
            DataSetName = "RegisteredServersDataSet";
            Tables.Add(_servers);
        }

        public ServersDataTable Servers
        {
            get { return _servers; }
        }

        public class ServersDataTable : DataTable
        {
            /// <summary>
            /// Column names are the keys the row properties index by; renaming one breaks the
            /// matching property only at run time.
            /// </summary>
            public ServersDataTable() : base("Servers")
            {
                DataColumn id = Columns.Add("Id", typeof(int));
                // With the default seed 0 and step 1, new rows get Ids 0, 1, 2 and so on.
                id.AutoIncrement = true;
                // True makes Id the primary key: Rows.Find works by Id and a duplicate Id throws
                // ConstraintException.
                Constraints.Add(new UniqueConstraint(id, true));
                foreach (string name in new string[] { "Domain", "ServerName", "UserName", "Password" })
                    Columns.Add(name, typeof(string));
                foreach (string name in new string[] { "UseDomainAsServerName", "UseIntegratedWindowsAuth", "RememberPassword", "AutoConnect", "EnableTrace" })
                    Columns.Add(name, typeof(bool));
            }

            public ServersRow NewServersRow()
            {
                return (ServersRow)NewRow();
            }

            public void AddServersRow(ServersRow row)
            {
                Rows.Add(row);
            }

            public void RemoveServersRow(ServersRow row)
            {
                Rows.Remove(row);
            }

            protected override Type GetRowType()
            {
                return typeof(ServersRow);
            }

            /// <summary>
            /// Together with GetRowType this makes NewRow build a ServersRow, which the cast in
            /// NewServersRow relies on.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ServersRow(builder);
            }
        }

        public class ServersRow : DataRow
        {
            internal ServersRow(DataRowBuilder builder) : base(builder) { }

            public int Id { get { return (int)this["Id"]; } set { this["Id"] = value; } }
            /// <summary>
            /// String columns read as null when the value is DBNull.
            /// </summary>
            public string Domain { get { return this["Domain"] as string; } set { this["Domain"] = value; } }
            public string ServerName { get { return this["ServerName"] as string; } set { this["ServerName"] = value; } }
            public string UserName { get { return this["UserName"] as string; } set { this["UserName"] = value; } }
            public string Password { get { return this["Password"] as string; } set { this["Password"] = value; } }
            public bool UseDomainAsServerName { get { return flag("UseDomainAsServerName"); } set { this["UseDomainAsServerName"] = value; } }
            public bool UseIntegratedWindowsAuth { get { return flag("UseIntegratedWindowsAuth"); } set { this["UseIntegratedWindowsAuth"] = value; } }
            public bool RememberPassword { get { return flag("RememberPassword"); } set { this["RememberPassword"] = value; } }
            public bool AutoConnect { get { return flag("AutoConnect"); } set { this["AutoConnect"] = value; } }
            public bool EnableTrace { get { return flag("EnableTrace"); } set { this["EnableTrace"] = value; } }

            /// <summary>
            /// AutoConnect reads false when unset; this tells unset apart from false.
            /// </summary>
            public bool IsAutoConnectNull()
            {
                return IsNull("AutoConnect");
            }

            /// <summary>
            /// A DBNull flag reads as false.
            /// </summary>
            private bool flag(string column)
            {
                return !IsNull(column) && (bool)this[column];
            }
        }
    }
}
