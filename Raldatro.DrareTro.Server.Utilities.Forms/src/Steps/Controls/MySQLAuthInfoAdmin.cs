/*
 * Collects the administrative connection settings for a database install step, for MySQL and SQL
 * Server, and checks them by listing the server's databases on a BackgroundWorker. PreIntialize
 * copies InstallOptions into the boxes, PostIntialize starts a first lookup, and FillContext
 * writes the boxes back into InstallOptions. Each edit to a connection field calls
 * MaybeEnableButtons(true), which clears m_ConnectionValidated, so ForceValidation runs a fresh
 * lookup before the step lets the wizard move on. The worker reads only the values
 * StartLookupAsync packs for it; the completion handler fills the database combo, sets the
 * validated flag and restores the buttons, while a timer animates the progress bar in between.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Raldatro.DrareTro.Server.ServerCore;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
    [Traceable(TraceLevel.Info)]
    public partial class MySQLAuthInfoAdmin : InstallStepControl
    {
        /// <summary>
        /// Set by PreIntialize; StartLookupAsync reads its machine and user names, so PreIntialize
        /// must run before any lookup.
        /// </summary>
        private InstallOptions m_Options = null;
        /// <summary>
        /// While false, a connection error from a lookup is not shown on the host box. PreIntialize
        /// clears it, so a failing first automatic lookup from PostIntialize ends silently and only
        /// sets the flag; Refresh and opening the empty list set it beforehand, so their errors are
        /// shown.
        /// </summary>
        private bool m_Loaded = false;
        /// <summary>
        /// Set when opening an empty database list started a lookup; the next DropDownClosed
        /// consumes it.
        /// </summary>
        private bool m_RefreshingOnDropdown = false;
        /// <summary>
        /// Lets one close go through; the reopen in DropDownClosed arms it and a later
        /// dropdown-started lookup consumes it.
        /// </summary>
        private bool m_LetDropDownClose = false;
        /// <summary>
        /// True only after a lookup finished with no error; connection edits, Back and a cancelled
        /// run clear it, and ForceValidation holds the step while it is false.
        /// </summary>
        private bool m_ConnectionValidated = false;

        // Added to allow for efficient checking of querying status on Datatbases
        private volatile bool m_Validating = false;
        /// <summary>
        /// Written on the UI thread before the worker starts and read by the completion handler;
        /// when true, a successful lookup drops the list open.
        /// </summary>
        private volatile bool m_ForList = false;
        /// <summary>
        /// The completion handler is subscribed here, ahead of the validationCompleted handler that
        /// ForceValidation adds later. Because handlers run in subscription order, the list and
        /// m_ConnectionValidated are already updated when validationCompleted reads them.
        /// </summary>
        public MySQLAuthInfoAdmin()
        {
            InitializeComponent();

            PrimaryHeading = "Database Setup";
            SecondaryHeading = "Setup your Database Connection";

            bgRunQuery.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgRunQuery_RunWorkerCompleted);

            cmbDatabaseName.DropDown += new System.EventHandler(cmbDatabaseName_DropDown);
            cmbDatabaseName.DropDownClosed += new System.EventHandler(cmbDatabaseName_DropDownClosed);

            this.txtHostName.Leave += new System.EventHandler(this.txtHostName_Leave);
            this.txtAdminUserName.Leave += new System.EventHandler(this.txtAdminUserName_Leave);
            this.txtAdminPassword.Leave += new System.EventHandler(this.txtAdminPassword_Leave);
            this.txtAdminPasswordVerify.Leave += new System.EventHandler(this.txtAdminPasswordVerify_Leave);

            // Pressing Back in the wizard reaches Instance_Back, which stops any lookup this step
            // started.
            WizardForm.Instance.Back += Instance_Back;

        }

        void Instance_Back(object sender, EventArgs e)
        {
            // CancelAsync only raises CancellationPending; DoWork checks it before and after
            // opening the connection and between rows.
            this.bgRunQuery.CancelAsync();
            this.progressTimer.Enabled = false;
            this.validatingPanel.Visible = false;
            // Coming back to this step therefore needs a new successful lookup before the step
            // passes ForceValidation.
            this.m_ConnectionValidated = false;
        }

        private void cmbDatabaseName_DropDownClosed(object sender, EventArgs e)
        {
            // Trace: the first close after a dropdown-started lookup finds m_LetDropDownClose
            // false, reopens the list and arms the flag. The flag then stays set until the first
            // close of a later dropdown-started lookup, which is let through and clears it.
            if (m_RefreshingOnDropdown)
            {
                m_RefreshingOnDropdown = false;

                if (this.m_LetDropDownClose)
                {
                    this.m_LetDropDownClose = false;
                }
                else
                {
                    this.cmbDatabaseName.DroppedDown = true;
                    this.m_LetDropDownClose = true;
                }
            }
        }

        private void cmbDatabaseName_DropDown(object sender, EventArgs e)
        {
            // The list loads itself only when it is empty and Refresh is enabled. A filled list
            // just opens, and a running lookup, which disables Refresh, is not started twice.
            if (this.btnRefresh.Enabled && this.cmbDatabaseName.Items.Count == 0)
            {
                m_Loaded = true;
                this.MaybeEnableButtons();
                this.m_RefreshingOnDropdown = true;
                StartLookupAsync(true);
            }
        }

        /// <summary>
        /// Leaving any of the four connection boxes re-evaluates the buttons and drops the
        /// validated state, as the TextChanged handlers do.
        /// </summary>
        private void txtAdminUserName_Leave(object sender, EventArgs e)
        {
            this.MaybeEnableButtons(true);
        }

        private void txtAdminPasswordVerify_Leave(object sender, EventArgs e)
        {
            this.MaybeEnableButtons(true);
        }

        private void txtAdminPassword_Leave(object sender, EventArgs e)
        {
            this.MaybeEnableButtons(true);
        }

        private void txtHostName_Leave(object sender, EventArgs e)
        {
            this.MaybeEnableButtons(true);
        }

        public override bool GetIsDisplayable(InstallOptions options)
        {
            // The step is offered only for the MySQL and MSSQL2000 providers; it stays hidden for
            // every other provider.
            return (
                (options.Database.Provider == DBProviderEnum.MySQL) ||
                (options.Database.Provider == DBProviderEnum.MSSQL2000)
            );
        }

        public override void FillContext(InstallOptions options)
        {
            options.Database.AdminAuthInfo.UserName = txtAdminUserName.Text;
            options.Database.AdminAuthInfo.Password = txtAdminPassword.Text;

            // Service credentials are overwritten only when the admin login is also used at
            // runtime; otherwise they keep their earlier values.
            if (chkUseAdminAsService.Checked)
            {
                options.Database.ServiceAuthInfo.UserName = txtAdminUserName.Text;
                options.Database.ServiceAuthInfo.Password = txtAdminPassword.Text;
                options.Database.ServiceAuthInfo.UseIntegratedSecurity = this.chkIntegratedAuth.Checked;
            }

            // A backslash means machine plus named instance, so "DBHOST\INST1" gives MachineName
            // "DBHOST", InstanceName "INST1" and UseInstance true.
            if (txtHostName.Text.Contains(@"\"))
            {
                string[] hostParts = txtHostName.Text.Split(new char[] { '\\' });
                options.Database.MachineName = hostParts[0];
                options.Database.InstanceName = hostParts[1];
                options.Database.UseInstance = true;
            }
            else
            {
                options.Database.MachineName = txtHostName.Text;
                options.Database.UseInstance = false;
            }

            options.Database.DatabaseName = cmbDatabaseName.Text;

            // Items.Contains compares strings exactly, so "DrareTroDB" matches a listed
            // "DrareTroDB" but "draretrodb" does not. If no lookup has filled the list, every name
            // is treated as a new database.
            if (cmbDatabaseName.Items.Contains(options.Database.DatabaseName))
            {
                options.Database.InstallType = DBInstallTypeEnum.CreateComponentsInExistingDatabase;
            }
            else
            {
                options.Database.InstallType = DBInstallTypeEnum.CreateNewDatabase;
            }

            options.Database.AdminAuthInfo.UseIntegratedSecurity = this.chkIntegratedAuth.Checked;
            options.Database.UseSameAuthInfo = this.chkUseAdminAsService.Checked;
        }

        public override void PreIntialize(InstallOptions options)
        {
            m_Options = options;
            // Cleared so that an error from the automatic lookup started in PostIntialize is not
            // shown.
            m_Loaded = false;

            if (options.Database.ServiceAuthInfo.UserName == options.Database.AdminAuthInfo.UserName || (options.Database.ServiceAuthInfo.UseIntegratedSecurity && options.Database.AdminAuthInfo.UseIntegratedSecurity))
            {
                chkUseAdminAsService.Checked = true;
            }
            else
            {
                chkUseAdminAsService.Checked = false;
            }

            // Host and user defaults depend on the provider: "localhost" becomes "(local)" for SQL
            // Server and the reverse for MySQL. A missing admin user becomes "sa" or "root".
            if (options.Database.Provider == DBProviderEnum.MSSQL2000)
            {
                if (options.Database.MachineName == "localhost")
                    options.Database.MachineName = "(local)";

                if (string.IsNullOrEmpty(options.Database.AdminAuthInfo.UserName))
                    options.Database.AdminAuthInfo.UserName = "sa";
                // Integrated authentication is offered only for SQL Server; for MySQL it is
                // disabled and unchecked.
                this.chkIntegratedAuth.Enabled = true;
                chkIntegratedAuth.Checked = options.Database.AdminAuthInfo.UseIntegratedSecurity;
            }
            else
            {
                if (options.Database.MachineName == "(local)")
                    options.Database.MachineName = "localhost";

                if (string.IsNullOrEmpty(options.Database.AdminAuthInfo.UserName))
                    options.Database.AdminAuthInfo.UserName = "root";
                this.chkIntegratedAuth.Enabled = false;
                chkIntegratedAuth.Checked = false;
            }

            // With integrated auth on, the user and password boxes are disabled as a group.
            this.pnlUserPass.Enabled = !this.chkIntegratedAuth.Checked;

            if (string.IsNullOrEmpty(options.Database.DatabaseName))
                options.Database.DatabaseName = "DrareTroDB";

            // Rebuilds "machine\instance" from the two options, the inverse of the split in
            // FillContext.
            if (options.Database.UseInstance)
                txtHostName.Text = string.Format(@"{0}\{1}", options.Database.MachineName, options.Database.InstanceName);
            else
                txtHostName.Text = options.Database.MachineName;

            cmbDatabaseName.Text = options.Database.DatabaseName;

            // Each assignment raises that box's TextChanged, which re-runs
            // MaybeEnableButtons(true).
            txtAdminUserName.Text = options.Database.AdminAuthInfo.UserName;
            txtAdminPassword.Text = options.Database.AdminAuthInfo.Password;
            txtAdminPasswordVerify.Text = options.Database.AdminAuthInfo.Password;

            txtAdminUserName.SelectAll();
            txtAdminUserName.Select();
            // The checkbox ends up holding the stored UseSameAuthInfo. Setting it raises
            // CheckedChanged, which also updates WizardForm.Instance.IsFinished.
            chkUseAdminAsService.Checked = options.Database.UseSameAuthInfo;
        }

        public override void PostIntialize()
        {
            // The buttons are evaluated first, then a lookup starts that drops the list open if it
            // succeeds.
            MaybeEnableButtons(true);
            StartLookupAsync(true);
        }

        private void StartLookupAsync()
        {
            StartLookupAsync(false);
        }

        private void StartLookupAsync(bool forList)
        {
            // The guard reads m_Options, not the text boxes. A busy worker or an empty machine or
            // user name starts nothing and leaves the buttons as they are.
            if (!bgRunQuery.IsBusy && !String.IsNullOrEmpty(m_Options.Database.MachineName) && !String.IsNullOrEmpty(m_Options.Database.AdminAuthInfo.UserName))
            {
                try
                {
                    this.m_ForList = forList;

                    InstallStepErrorProvider.Clear();
                    cmbDatabaseName.BeginUpdate();
                    // The old list is dropped so that names from a previous server are not mixed
                    // with the new results.
                    cmbDatabaseName.Items.Clear();
                    cmbDatabaseName.EndUpdate();

                    // Control values are read here on the UI thread because DoWork must not touch
                    // controls.
                    var hostName = txtHostName.Text;
                    var userName = txtAdminUserName.Text;
                    var password = txtAdminPassword.Text;
                    var integratedAuth = this.chkIntegratedAuth.Checked;
                    var dbProvider = m_Options.Database.Provider;

                    // DoWork unpacks these by index, so the order host, user, password, integrated
                    // flag, provider must match on both sides.
                    bgRunQuery.RunWorkerAsync(new object[] { hostName, userName, password, integratedAuth, dbProvider });

                    // The buttons stay disabled until the completion handler calls
                    // MaybeEnableButtons.
                    btnRefresh.Enabled = NextEnabled = BackEnabled = false;

                    this.progressTimer.Enabled = true;
                    this.validatingPanel.Visible = true;
                }
                catch
                {
                    // If starting the worker throws, the buttons are restored from the current
                    // field values.
                    MaybeEnableButtons(true);
                }
            }
        }

        /// <summary>
        /// Returns true only when the fields pass and a lookup has already succeeded. Otherwise it
        /// returns false, and a successful lookup later moves the wizard on through
        /// validationCompleted.
        /// </summary>
        public override bool ForceValidation()
        {
            bool valid = true;
            // Under integrated auth the credential boxes are ignored, so any earlier errors on
            // them are cleared.
            if (this.chkIntegratedAuth.Checked)
            {
                InstallStepErrorProvider.SetError(this.txtAdminUserName, String.Empty);
                InstallStepErrorProvider.SetError(this.txtAdminPassword, String.Empty);
                InstallStepErrorProvider.SetError(this.txtAdminPasswordVerify, String.Empty);
            }
            else
            {
                if (String.IsNullOrEmpty(txtAdminUserName.Text))
                {
                    InstallStepErrorProvider.SetError(txtAdminUserName, "Please enter a user name");
                    valid = false;
                }
                else
                {
                    InstallStepErrorProvider.SetError(txtAdminUserName, String.Empty);
                }

                // The comparison is exact and case-sensitive, so "Secret" against "secret" is a
                // mismatch and both boxes are flagged.
                if (!txtAdminPassword.Text.Equals(txtAdminPasswordVerify.Text))
                {
                    InstallStepErrorProvider.SetError(txtAdminPassword, "The password and verify fields do not match");
                    InstallStepErrorProvider.SetError(txtAdminPasswordVerify, "The password and verify fields do not match");
                    valid = false;
                }
                else
                {
                    InstallStepErrorProvider.SetError(txtAdminPassword, String.Empty);
                    InstallStepErrorProvider.SetError(txtAdminPasswordVerify, String.Empty);
                }
            }
            // A valid form whose connection is unchecked starts a lookup, blocks both wizard
            // buttons and reports not valid for now.
            if (valid && !m_ConnectionValidated)
            {
                NextEnabled = BackEnabled = false;

                StartLookupAsync();
                // Attached for this one run; validationCompleted removes itself when the run
                // completes.
                this.bgRunQuery.RunWorkerCompleted += validationCompleted;
                valid = false;
            }

            return valid;
        }

        private void validationCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Unsubscribing first keeps later Refresh or dropdown lookups from triggering
            // navigation.
            this.bgRunQuery.RunWorkerCompleted -= validationCompleted;
            this.NextEnabled = this.BackEnabled = true;

            // The step advances only if it is still the current wizard step and the lookup marked
            // the connection as validated; otherwise the user stays here with the buttons
            // re-enabled.
            if (WizardForm.Instance.CurrentStep == this && m_ConnectionValidated)
            {
                // Calls Instance_Next with a null sender once the lookup has succeeded.
                Instance_Next(null, EventArgs.Empty);
            }
        }

        private void MaybeEnableButtons()
        {
            MaybeEnableButtons(false);
        }

        /// <summary>
        /// All enabling rules for Refresh, Next and Back are in this method. Passing true also
        /// throws away any earlier successful validation.
        /// </summary>
        private void MaybeEnableButtons(bool invalidateConnection)
        {
            // DoWork sets m_Validating on the worker thread, so every button stays off until the
            // completion handler clears it.
            if (m_Validating)
            {
                this.btnRefresh.Enabled = NextEnabled = BackEnabled = false;
            }
            else
            {
                if (invalidateConnection)
                {
                    this.m_ConnectionValidated = false;
                }
                if (!String.IsNullOrEmpty(txtHostName.Text))
                {
                    if (txtAdminPassword.Text == txtAdminPasswordVerify.Text && !String.IsNullOrEmpty(txtAdminUserName.Text))
                    {
                        btnRefresh.Enabled = true;
                    }
                    else if (this.chkIntegratedAuth.Checked)
                    {
                        btnRefresh.Enabled = true;
                    }
                    else
                    {
                        btnRefresh.Enabled = false;
                    }
                }
                else
                {
                    btnRefresh.Enabled = false;
                }
                if (txtAdminPassword.Text == txtAdminPasswordVerify.Text && !String.IsNullOrEmpty(txtAdminUserName.Text) && !String.IsNullOrEmpty(txtHostName.Text))
                {
                    this.btnRefresh.Enabled = true;
                }
                else
                {
                    this.btnRefresh.Enabled = false;
                }

                // Next needs Refresh enabled and a database name. For example, host "localhost",
                // user "root", matching passwords and an empty name leave Next off.
                if (btnRefresh.Enabled)
                {
                    if (!String.IsNullOrEmpty(cmbDatabaseName.Text))
                    {
                        NextEnabled = BackEnabled = true;
                    }
                    else
                        NextEnabled = false;
                }
                else
                    NextEnabled = false;

                // Checking "Use this Information at Runtime" marks the wizard as able to finish
                // from this step.
                if (WizardForm.Instance.CurrentStep == this)
                {
                    WizardForm.Instance.IsFinished = chkUseAdminAsService.Checked;
                }
            }
        }
        /// <summary>
        /// Toggling runtime use counts as a connection change and updates IsFinished directly as
        /// well.
        /// </summary>
        private void chkUseAdminAsService_CheckedChanged(object sender, EventArgs e)
        {
            this.MaybeEnableButtons(true);
            WizardForm.Instance.IsFinished = chkUseAdminAsService.Checked;
        }

        private void bgRunQuery_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failure to connect, such as a bad host or wrong password, is thrown by DoWork and
            // arrives in e.Error; a failure running the list query sets e.Cancel and arrives here
            // as Cancelled. This branch clears the validated flag and shows no error text on the
            // host box. It also runs EndUpdate without a matching BeginUpdate in this handler.
            if (e.Cancelled)
            {
                try
                {
                    this.progressTimer.Enabled = false;
                    this.validatingPanel.Visible = false;
                    this.m_ConnectionValidated = false;
                }
                finally
                {
                    this.m_Validating = false;
                    this.cmbDatabaseName.EndUpdate();
                    this.MaybeEnableButtons();
                }

                return;
            }
            // If raised off the UI thread, the handler runs itself again through Invoke, so the
            // combo and the error provider are touched only on the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler<RunWorkerCompletedEventArgs>(bgRunQuery_RunWorkerCompleted), new object[] { sender, e });
            }
            else
            {
                try
                {
                    cmbDatabaseName.BeginUpdate();
                    cmbDatabaseName.Items.Clear();
                    this.progressTimer.Enabled = false;
                    this.validatingPanel.Visible = false;

                    if (e.Error == null)
                    {
                        InstallStepErrorProvider.SetError(txtHostName, "");

                        // The list comes from DoWork's e.Result; the "as" cast yields null for
                        // anything else, and then no items are added.
                        List<string> dbs = e.Result as List<string>;

                        if (dbs != null)
                        {
                            cmbDatabaseName.Items.AddRange(dbs.ToArray());
                        }
                        if (this.m_ForList)
                        {
                            this.cmbDatabaseName.DroppedDown = true;
                        }
                        // Success sets both flags, so later errors show on the host box and
                        // ForceValidation can pass.
                        this.m_ConnectionValidated = true;
                        m_Loaded = true;
                    }
                    else
                    {
                        this.m_ConnectionValidated = false;
                        // A failure before the first user-started lookup only arms m_Loaded; later
                        // failures put the exception message on the host box.
                        if (m_Loaded)
                        {
                            InstallStepErrorProvider.SetError(txtHostName, e.Error.Message);
                        }
                        else
                        {
                            InstallStepErrorProvider.SetError(txtHostName, "");
                            m_Loaded = true;
                        }
                    }

                    // When the box is empty, this picks a listed database whose name starts with
                    // "DrareTro", ignoring case. Because the loop doesn't break, the last match
                    // wins; with "draretro_old" then "DrareTroDB" listed, "DrareTroDB" is selected.
                    if (string.IsNullOrEmpty(cmbDatabaseName.Text))
                    {
                        foreach (string item in cmbDatabaseName.Items)
                        {
                            if (item.StartsWith("DrareTro", StringComparison.InvariantCultureIgnoreCase))
                            {
                                cmbDatabaseName.SelectedItem = item;
                            }
                        }
                    }

                    // If no listed name matched, the combo falls back to "DrareTroDB", the same
                    // default PreIntialize uses.
                    if (string.IsNullOrEmpty(cmbDatabaseName.Text))
                        cmbDatabaseName.Text = "DrareTroDB";
                }
                finally
                {
                    // The finally block clears m_Validating and restores the buttons even if
                    // filling the combo throws.
                    this.m_Validating = false;
                    cmbDatabaseName.EndUpdate();
                    MaybeEnableButtons();
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread with the values packed by StartLookupAsync and returns the
        /// database names in e.Result. Connection failures are rethrown and reach the completion
        /// handler as e.Error; failures while listing set e.Cancel and arrive as Cancelled.
        /// </summary>
        private void bgRunQuery_DoWork(object sender, DoWorkEventArgs e)
        {
            WTrace.TraceInfo("Running query using background thread.", this.GetType());
            // Set here and cleared only by the completion handler, so MaybeEnableButtons keeps
            // every button disabled for the whole run.
            this.m_Validating = true;
            List<String> dbs = new List<String>();
            // Result is assigned before connecting, so a server with no rows still hands back an
            // empty list, not null.
            e.Result = dbs;
            var args = (object[])e.Argument;
            var hostname = (string)args[0];
            var username = (string)args[1];
            var password = (string)args[2];
            var integrated = (bool)args[3];
            var provider = (DBProviderEnum)args[4];

            string connectionString;
            if (provider == DBProviderEnum.MySQL)
            {
                try
                {
                    WTrace.TraceInfo("Connecting to MySQL data provider.", this.GetType());
                    // Builds the MySQL string from raw box text, for example
                    // "server=localhost;uid=root;pwd=x;".
                    connectionString = String.Format(@"server={0};uid={1};pwd={2};", hostname, username, password);
                    WTrace.TraceInfo("Connecting to MySQL data provider on server: " + hostname, this.GetType());
                }
                catch (Exception ex)
                {
                    WTrace.TraceError("Error while formulating connection string. The following exception was thrown: " + ex.ToString(), this.GetType());
                    e.Cancel = true;
                    return;
                }
                try
                {
                    WTrace.TraceInfo("Creating MySQLConnection for server: " + hostname, this.GetType());
                    using (MySqlConnection connection = new MySqlConnection(connectionString))
                    {
                        WTrace.TraceVerbose("Cancelation pending is currently: " + this.bgRunQuery.CancellationPending.ToString(), this.GetType());
                        // Checking before and after Open lets a Back press stop the run without
                        // running the query.
                        if (this.bgRunQuery.CancellationPending) { return; }
                        WTrace.TraceVerbose("Opening connection to database.", this.GetType());
                        connection.Open();
                        WTrace.TraceVerbose("Cancelation pending is currently: " + this.bgRunQuery.CancellationPending.ToString(), this.GetType());
                        if (this.bgRunQuery.CancellationPending) { return; }
                        WTrace.TraceInfo("Creating MySqlCommand: show databases;", this.GetType());
                        try
                        {
                            using (MySqlCommand cmd = new MySqlCommand("show databases;", connection))
                            {
                                WTrace.TraceInfo("Executing cmd.ExecuteReader()", this.GetType());
                                try
                                {
                                    using (MySqlDataReader rd = cmd.ExecuteReader())
                                    {
                                        WTrace.TraceInfo("Adding databases to results.", this.GetType());
                                        // The loop also stops on cancellation, so e.Result can
                                        // hold only part of the names.
                                        while (!rd.IsClosed && rd.Read() && !this.bgRunQuery.CancellationPending)
                                        {
                                            dbs.Add(rd.GetString(0));
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WTrace.TraceError("Error executing MySQLCommand. Exception thrown: " + ex.ToString(), this.GetType());
                                    // Setting Cancel makes the run complete as Cancelled, which
                                    // the completion handler handles without reading e.Result.
                                    e.Cancel = true;
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            WTrace.TraceError("Error creating and executing MySQLCommand. Exception thrown: " + ex.ToString(), this.GetType());
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    WTrace.TraceError("Error while establishing connection to database. Exception thrown: " + ex.ToString(), this.GetType());
                    // Rethrowing makes the exception reach RunWorkerCompleted as e.Error, whose
                    // message is shown on the host box.
                    throw;
                }
            }
            else if (provider == DBProviderEnum.MSSQL2000)
            {
                try
                {
                    WTrace.TraceInfo("Connecting to SQL data provider.", this.GetType());
                    // A local server gets a 3 second connection timeout, any other host 6 seconds.
                    int timeout = (hostname == "(local)") ? 3 : 6;
                    WTrace.TraceInfo("Using connection timeout of: " + timeout.ToString(), this.GetType());
                    System.Text.StringBuilder connectionStringBuilder = new System.Text.StringBuilder();

                    connectionStringBuilder.AppendFormat("server={0};Connection Timeout={1};", hostname, timeout);
                    // Integrated auth sends SSPI in place of the user id and password, so the text
                    // boxes are not used.
                    if (integrated)
                        connectionStringBuilder.AppendFormat("Integrated Security=SSPI;");
                    else
                        connectionStringBuilder.AppendFormat("user id={0};password={1};", username, password);

                    connectionString = connectionStringBuilder.ToString();

                    WTrace.TraceInfo("Completed construction of connection string for server: " + hostname, this.GetType());
                    try
                    {
                        using (SqlConnection connection = new SqlConnection(connectionString))
                        {
                            WTrace.TraceVerbose("Cancelation pending is currently: " + this.bgRunQuery.CancellationPending.ToString(), this.GetType());
                            if (this.bgRunQuery.CancellationPending) { return; }
                            WTrace.TraceVerbose("Opening connection to database.", this.GetType());
                            connection.Open();
                            WTrace.TraceVerbose("Cancelation pending is currently: " + this.bgRunQuery.CancellationPending.ToString(), this.GetType());
                            if (this.bgRunQuery.CancellationPending) { return; }

                            try
                            {
                                WTrace.TraceVerbose("Creating SqlCommand to enumerate databases: select [name] from master.dbo.sysdatabases", this.GetType());
                                // Names are read from master.dbo.sysdatabases, one per row, in
                                // column 0.
                                using (SqlCommand cmd = new SqlCommand("select [name] from master.dbo.sysdatabases", connection))
                                {
                                    WTrace.TraceInfo("Executing cmd.ExecuteReader()", this.GetType());
                                    try
                                    {
                                        using (SqlDataReader rd = cmd.ExecuteReader())
                                        {
                                            WTrace.TraceInfo("Adding databases to results.", this.GetType());
                                            while (!rd.IsClosed && rd.Read() && !this.bgRunQuery.CancellationPending)
                                            {
                                                dbs.Add(rd.GetString(0));
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WTrace.TraceError("Error while creating SqlConnection. Exception thrown: " + ex.ToString(), this.GetType());
                                        e.Cancel = true;
                                        return;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                WTrace.TraceError("Error while creating and executing SqlCommand. Exception thrown: " + ex.ToString(), this.GetType());
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WTrace.TraceError("Error while creating SqlConnection. Exception thrown: " + ex.ToString(), this.GetType());
                        // Rethrown here and logged again by the outer catch before it reaches
                        // e.Error.
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    WTrace.TraceError("Error while establishing connection to database. Exception thrown: " + ex.ToString(), this.GetType());
                    throw;
                }
            }
        }


        /// <summary>
        /// Any edit to the host box counts as a connection change and invalidates the last
        /// validation.
        /// </summary>
        private void txtHostName_TextChanged(object sender, EventArgs e)
        {
            this.MaybeEnableButtons(true);
        }

        private void txtAdminUserName_TextChanged(object sender, EventArgs e)
        {
            this.MaybeEnableButtons(true);
        }

        private void txtAdminPassword_TextChanged(object sender, EventArgs e)
        {
            this.MaybeEnableButtons(true);
        }

        private void txtAdminPasswordVerify_TextChanged(object sender, EventArgs e)
        {
            this.MaybeEnableButtons(true);
        }

        /// <summary>
        /// A manual refresh sets m_Loaded first, so a failure from this lookup shows its error
        /// text.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            m_Loaded = true;
            MaybeEnableButtons();
            StartLookupAsync(true);
        }

        /// <summary>
        /// Toggling integrated auth switches the credential panel and invalidates the connection.
        /// </summary>
        private void chkIntegratedAuth_CheckedChanged(object sender, EventArgs e)
        {
            this.pnlUserPass.Enabled = !this.chkIntegratedAuth.Checked;
            this.MaybeEnableButtons(true);
        }

        /// <summary>
        /// Moves the bar back and forth between Minimum and Maximum by flipping the sign of Step at
        /// each end.
        /// </summary>
        private void progressTimer_Tick(object sender, EventArgs e)
        {
            if (this.validateProgressBar.Step > 0)
            {
                if (this.validateProgressBar.Value < this.validateProgressBar.Maximum)
                {
                    this.validateProgressBar.PerformStep();
                }
                else
                {
                    // At Maximum (10 in the designer settings) Step becomes -1, so the next ticks
                    // count down to Minimum and then flip Step back to 1.
                    this.validateProgressBar.Step = -1;
                }
            }
            else if (this.validateProgressBar.Step < 0)
            {
                if (this.validateProgressBar.Value > this.validateProgressBar.Minimum)
                {
                    this.validateProgressBar.PerformStep();
                }
                else
                {
                    this.validateProgressBar.Step = 1;
                }
            }
        }
    }
}
#pragma warning restore 1591
