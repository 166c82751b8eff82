using System;
using System.Drawing;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Edits one registered server; applying stores the row (adding it when new) and saves the
    /// user's server list.
    /// </summary>
    public class ServerPropertyPage : PropertyControl
    {
        private RegisteredServersDataSet _registeredServers;
        internal TextBox DomainTextBox = new TextBox();
        internal CheckBox UseDomainCheckBox = new CheckBox { Text = "Use the domain as the server name" };
        internal TextBox ServerNameTextBox = new TextBox();
        internal CheckBox WindowsAuthCheckBox = new CheckBox { Text = "Use integrated Windows authentication" };
        internal TextBox UserNameTextBox = new TextBox();
        internal TextBox PasswordTextBox = new TextBox { UseSystemPasswordChar = true };
        internal CheckBox RememberCheckBox = new CheckBox { Text = "Remember password" };
        internal CheckBox AutoConnectCheckBox = new CheckBox { Text = "Connect automatically" };
        internal CheckBox TraceCheckBox = new CheckBox { Text = "Trace the connection to a log file" };

        public ServerPropertyPage() : this(new RegisteredServersDataSet()) { }

        /// <summary>
        /// With no row given, a new detached row is made. It only joins the table when OnApply
        /// runs.
        /// </summary>
        public ServerPropertyPage(RegisteredServersDataSet registeredServers)
            : this(registeredServers, registeredServers.Servers.NewServersRow()) { }

        public ServerPropertyPage(RegisteredServersDataSet registeredServers, RegisteredServersDataSet.ServersRow server)
            : base(PropertyTypes.Server)
        {
            _registeredServers = registeredServers;
            DataSource = server;
            int y = 12;
            addRow("Domain:", DomainTextBox, ref y);
            addRow(null, UseDomainCheckBox, ref y);
            addRow("Server name:", ServerNameTextBox, ref y);
            addRow(null, WindowsAuthCheckBox, ref y);
            addRow("User name:", UserNameTextBox, ref y);
            addRow("Password:", PasswordTextBox, ref y);
            addRow(null, RememberCheckBox, ref y);
            addRow(null, AutoConnectCheckBox, ref y);
            addRow(null, TraceCheckBox, ref y);
            // These handlers are attached before the values below are set. Setting a checkbox
            // therefore also sets the enabled state of the boxes that depend on it.
            UseDomainCheckBox.CheckedChanged += delegate { ServerNameTextBox.Enabled = !UseDomainCheckBox.Checked; };
            WindowsAuthCheckBox.CheckedChanged += delegate
            {
                UserNameTextBox.Enabled = PasswordTextBox.Enabled = RememberCheckBox.Enabled = !WindowsAuthCheckBox.Checked;
            };

            // A detached row is a new server. It gets defaults instead of row values: the domain
            // serves as the server name, auto-connect is on, and everything else is off or empty.
            bool isNew = server.RowState == System.Data.DataRowState.Detached;
            DomainTextBox.Text = isNew ? string.Empty : server.Domain;
            UseDomainCheckBox.Checked = isNew || server.UseDomainAsServerName;
            ServerNameTextBox.Text = isNew ? string.Empty : server.ServerName;
            WindowsAuthCheckBox.Checked = !isNew && server.UseIntegratedWindowsAuth;
            UserNameTextBox.Text = isNew ? string.Empty : server.UserName;
            RememberCheckBox.Checked = !isNew && server.RememberPassword;
            // The stored password is shown only when it was remembered.
            PasswordTextBox.Text = RememberCheckBox.Checked ? server.Password : string.Empty;
            // A new row, or one with a null AutoConnect, defaults to on. The null check runs first
            // because the typed getter throws on a null value.
            AutoConnectCheckBox.Checked = isNew || server.IsAutoConnectNull() || server.AutoConnect;
            TraceCheckBox.Checked = !isNew && server.EnableTrace;
        }

        /// <summary>
        /// Lays out one 30-pixel row starting at y and then advances y. A row without a label also
        /// spans the label column: it starts at 12 and is 363 wide, so it ends at 375, the same as
        /// 105 + 270.
        /// </summary>
        private void addRow(string label, Control control, ref int y)
        {
            if (label != null)
                Controls.Add(new Label { Text = label, Bounds = new Rectangle(12, y + 3, 90, 20) });
            control.SetBounds(label != null ? 105 : 12, y, label != null ? 270 : 363, 22);
            Controls.Add(control);
            y += 30;
        }

        public RegisteredServersDataSet.ServersRow Server
        {
            // Throws InvalidCastException if DataSource holds anything other than a ServersRow.
            get { return (RegisteredServersDataSet.ServersRow)DataSource; }
        }

        public override bool IsValid
        {
            get
            {
                string error = null;
                // Only the first problem is reported. A server name is required only when the
                // domain is not used in its place.
                if (DomainTextBox.Text.Trim().Length == 0)
                    error = "Please enter the server's domain.";
                else if (!UseDomainCheckBox.Checked && ServerNameTextBox.Text.Trim().Length == 0)
                    error = "Please enter the server name.";
                if (error != null)
                    MessageBox.Show(this, error, "Server Properties", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // base.IsValid is evaluated even when a message was already shown.
                return base.IsValid && error == null;
            }
        }

        public override void OnApply()
        {
            RegisteredServersDataSet.ServersRow row = Server;
            row.Domain = DomainTextBox.Text.Trim();
            row.UseDomainAsServerName = UseDomainCheckBox.Checked;
            // The server name is cleared when the domain stands in for it.
            row.ServerName = UseDomainCheckBox.Checked ? string.Empty : ServerNameTextBox.Text.Trim();
            row.UseIntegratedWindowsAuth = WindowsAuthCheckBox.Checked;
            row.UserName = UserNameTextBox.Text;
            row.RememberPassword = RememberCheckBox.Checked;
            // A password is stored only while remembering is on.
            row.Password = RememberCheckBox.Checked ? PasswordTextBox.Text : string.Empty;
            row.AutoConnect = AutoConnectCheckBox.Checked;
            row.EnableTrace = TraceCheckBox.Checked;
            // A new row is added to the table only here, after all its fields are set.
            if (row.RowState == System.Data.DataRowState.Detached)
                _registeredServers.Servers.AddServersRow(row);
            // All pending changes in the data set are accepted, not only this row's. The whole
            // server list is then written to the file.
            _registeredServers.AcceptChanges();
            _registeredServers.WriteXml(ServersTreeNode.RegisteredServersFileName);
        }
    }
}
