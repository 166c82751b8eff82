/*
 * Represents one registered server in the administration tree and owns the session to it. A
 * Connect click or double-click sets a flag and runs the node's default action. The data-loading
 * hook then logs in, attaches packet and stream-close handlers, checks the server version and
 * updates the node's text, icon, tooltip and menus on the tree view's thread. While connected, the
 * child nodes are built from the session. Disconnecting asks the server to close the stream, and
 * the stream-close handler then clears the children, detaches the handlers, disposes the session
 * and stops tracing.
 */
using System.Windows.Forms;
using Raldatro.Trace;
using System.Net.Sockets;
using Raldatro.DrareTro.Core;
using System;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Base;
using System.Collections;
using System.Collections.Generic;
using Raldatro.DrareTro.Administration.MultiUserChat;
using System.ComponentModel;
using Raldatro.DrareTro.Administration.Client.Controls;
using System.IO;
using Raldatro.DrareTro.Core.Message;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
    public class ServerTreeNode : PropertiesTreeNode
    {
        /// <summary>
        /// The registered-servers row this node connects with and shows. Removing the node deletes
        /// this row and rewrites the registration file.
        /// </summary>
        private RegisteredServersDataSet.ServersRow _serverData;

        private EnhancedMenuItem _connectMenuItem;
        private EnhancedMenuItem _removeMenuItem;
        private EnhancedMenuItem _disconnectMenuItem;

        /// <summary>
        /// Lets updateNode be marshalled onto the tree view's thread through Invoke.
        /// </summary>
        private delegate void updateNodeDelegate(bool connected);

        /// <summary>
        /// Created on each connect when the row enables tracing, and stopped during teardown.
        /// </summary>
        private FileTraceListener _traceListener = null;

        private Session _session = null;
        private MultiUserChatManager _mucManager;
        /// <summary>
        /// When true, the next data load connects. It starts from the row's AutoConnect value and
        /// is set again by Connect and by double-click.
        /// </summary>
        private bool _connectOnGetData = false;
        /// <summary>
        /// Set just before asking the server to close the stream, so the stream-close event that
        /// follows counts as requested and shows no message. It is volatile because that event can
        /// arrive on another thread.
        /// </summary>
        private volatile bool _disconnecting = false;

        public ServerTreeNode(RegisteredServersDataSet.ServersRow serverData)
            : base("Server", AdministrationTreeView.Images.Server, true)
        {
            // For example, Domain "example.com" and ServerName "host1" give the title "example.com
            // (host1)" unless the domain doubles as the server name.
            this.Title = serverData.UseDomainAsServerName ?
                serverData.Domain : string.Format("{0} ({1})", serverData.Domain, serverData.ServerName);

            this._serverData = serverData;
            this._connectOnGetData = this._serverData.AutoConnect;

            _connectMenuItem = new EnhancedMenuItem("&Connect", OnConnectClicked);
            _disconnectMenuItem = new EnhancedMenuItem("&Disconnect", OnDisconnectClicked, false);
            _removeMenuItem = new EnhancedMenuItem("&Remove", OnRemoveClicked);

            this.AppendMenuItem(this._connectMenuItem);
            this.AppendMenuItem(this._disconnectMenuItem);
            this.AppendMenuItem(this._removeMenuItem);
        }

        protected override void OnKeyDowned(EnhancedTreeView enhancedTreeView, KeyEventArgs e)
        {
            // The Delete key goes through the same confirm-and-remove path as the Remove menu
            // item.
            if (e.KeyCode == Keys.Delete)
            {
                removeServerTreeNode();
            }

            base.OnKeyDowned(enhancedTreeView, e);
        }

        protected override void OnGetData(EventArgs e)
        {
            // Runs when the node's data is loaded. It connects only when there is no session yet
            // and a connect was requested. While the session is connected, it creates the chat
            // manager that BuildChildNodes reads component addresses from.
            base.OnGetData(e);

            if (null == this.Session && this._connectOnGetData)
            {
                this.connectAndUpdateNode();
            }

            if (null != this.Session && this.Session.IsConnected)
            {
                this._mucManager = new MultiUserChatManager(this.Session);
            }
        }

        private void connectAndUpdateNode()
        {
            // Tracing is set up before login, so the login attempt is traced in the fresh log
            // file.
            this.maybeEnableTrace();

            // Prompt for a password only when neither Windows sign-in nor a saved password can
            // supply credentials. The && chain stops at the first failure, so handlers are added
            // once the login succeeds and before the version check, letting teardown run either way.
            bool connected = this.tryConnect(((!this._serverData.UseIntegratedWindowsAuth) && (!this._serverData.RememberPassword)))
                && this.addHandlers()
                && this.validateVersion();

            // Node updates must run on the tree view's thread, so the call is marshalled when it
            // comes from another thread.
            if (null != this.TreeView && this.TreeView.InvokeRequired)
            {
                this.TreeView.Invoke(new updateNodeDelegate(updateNode), connected);
            }
            else
            {
                updateNode(connected);
            }

            // Only a failed attempt resets IsDataInitialized; a successful one leaves it as the
            // base class set it.
            if (!connected)
            {
                this.IsDataInitialized = false;
            }
        }

        private bool tryConnect()
        {
            return tryConnect(false);
        }

        /// <summary>
        /// Logs in and stores the session in _session. For any failure it shows a message and
        /// returns false. With promptForPassword, a dialog on the UI thread first replaces the user
        /// name and password, and cancelling it returns false without connecting. A rejected plain
        /// login can call this method again with the prompt, so each retry is one more nested call.
        /// </summary>
        private bool tryConnect(bool promptForPassword)
        {
            // This string may carry a ":port" suffix, which is split off below.
            string server = this._serverData.UseDomainAsServerName ? this._serverData.Domain : this._serverData.ServerName;
            // The saved password is used only when RememberPassword is set. Otherwise the password
            // is empty until a prompt supplies one.
            string password = (this._serverData.RememberPassword ? this._serverData.Password : string.Empty);
            string userName = this._serverData.UserName;
            bool promptSuccessful = false;
            // The delegate writes the captured locals password, userName and promptSuccessful.
            // Invoke is synchronous, so their new values are visible once the call returns.
            EmptyDelegate passwordPromptDelegate = delegate
            {
                using (PasswordPrompt passwordPromptForm =
                    new PasswordPrompt(this.GetParent<ServersTreeNode>().RegisteredServers, this._serverData))
                {
                    if (passwordPromptForm.ShowDialog(this.TreeView) == DialogResult.OK)
                    {
                        password = passwordPromptForm.PasswordEntered;
                        userName = passwordPromptForm.UserNameEntered;
                        promptSuccessful = true;
                    }
                    else
                    {
                        promptSuccessful = false;
                    }
                }
            };

            // run the prompt for password on the UI thread
            if (promptForPassword)
            {
                if (this.TreeView.InvokeRequired)
                {
                    this.TreeView.Invoke(passwordPromptDelegate);
                }
                else
                {
                    passwordPromptDelegate();
                }
            }

            // user cancelled, return false
            if (promptForPassword && !promptSuccessful)
            {
                return false;
            }
            
            try
            {
                // The "Connecting..." state is set on the UI thread before the login blocks this
                // thread.
                EmptyDelegate setEnhancedState = new EmptyDelegate(
                    () => { this.EnhancedState = "Connecting..."; }
                );
                
                if (this.TreeView.InvokeRequired)
                {
                    this.TreeView.Invoke(setEnhancedState);
                }
                else
                {
                    setEnhancedState();
                }

                // A server name may carry the port of the server's client listener ("host:port").
                string[] hostAndPort = server.Split(':');
                // For example, "host1:5223" gives host "host1" and port 5223, while "host1" leaves
                // the options' default port. A value with more than one colon keeps only the first
                // part and sets no port. A non-numeric port makes int.Parse throw, and the general
                // handler below reports that as "Unable to connect".
                ConnectionOptions options = new ConnectionOptions(hostAndPort[0], this._serverData.Domain);
                if (hostAndPort.Length == 2) options.Port = int.Parse(hostAndPort[1]);
                options.EnableCompression = true;
                
                if (this._serverData.UseIntegratedWindowsAuth)
                {
                    // Integrated authentication calls LoginSSPI, which receives neither the user
                    // name nor the password.
                    this._session = Session.LoginSSPI(options);
                }
                else
                {
                    this._session = Session.Login(userName, password, string.Empty, true, options);
                }
            }
            catch (LicenseException le)
            {
                MessageHandler.ShowError(this.TreeView,
                    "No License file found, unable to connect to server.", le);

                return false;
            }
            catch (HostUnknownStreamException hue)
            {
                string message = string.Format(
                    "The domain '{0}' was not recognized by the target server. "
                    + "Please check the domain that you have specified.", this._serverData.Domain);

                MessageHandler.ShowError(this.TreeView, message, hue);

                return false;
            }
            catch (SocketException se)
            {
                string message;

                // Two specific socket error codes get the "could not be found" message naming the
                // server. Every other code gets the generic "could not be contacted" message.
                switch (se.ErrorCode)
                {
                    case 11001:
                    case 11004:
                        message = string.Format(
                            "The server '{0}' could not be found. "
                            + "Please use another server name.", server);

                        break;

                    default:
                        message = string.Format(
                            "The server '{0}' could not be contacted.", server);

                        break;
                }

                MessageHandler.ShowError(this.TreeView, message, se);

                return false;
            }
            catch (NotAuthorizedSASLException naSASLe)
            {
                // With integrated authentication there is no password to change, so only an error
                // is shown. Otherwise a Yes answer retries with a password prompt and returns the
                // result of that attempt.
                if (this._serverData.UseIntegratedWindowsAuth)
                {
                    MessageHandler.ShowError(this.TreeView,
                        "Authentication to the server failed.  "
                            + "Please check your server configuration, including the username "
                            + "and password you are using to connect.", naSASLe);
                }
                else
                {
                    if (MessageHandler.ShowDialog(TreeView,
                        "Connecting to the server failed.  Would you like to try a different password?",
                        "Not Authorized", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        return this.tryConnect(true);
                    }
                }

                return false;
            }
            catch (SASLException saslE)
            {
                MessageHandler.ShowError(this.TreeView,
                    "Authentication to the server failed.  "
                        + "Please check your server configuration, including the username "
                        + "and password you are using to connect.", saslE);

                return false;
            }
            catch (Exception exc)
            {
                MessageHandler.ShowError(this.TreeView, string.Format(
                    "Unable to connect to '{0}'", server), exc);

                return false;
            }

            // Reached only when the login call returned without throwing.
            return true;
        }

        /// <summary>
        /// Must run on the tree view's thread, because it touches controls directly. On success it
        /// relabels Connect as Reconnect, enables both menu items and reads the server's version
        /// and name for the state and tooltip. On failure it resets the menus and state and calls
        /// disconnect, which either tears down at once or asks the server to close the stream.
        /// </summary>
        private void updateNode(bool connected)
        {
            this.TreeView.Cursor = Cursors.Default;

            if (connected)
            {
                this._connectMenuItem.Text = "&Reconnect";
                this._disconnectMenuItem.Enabled = this._connectMenuItem.Enabled = true;
                VersionChecker checker = new VersionChecker(this._session);

                checker.LookupServerVersion();
                this.EnhancedState = checker.Version;

                if (this._serverData.UseDomainAsServerName)
                {
                    // When the domain doubles as the server name, the tooltip omits the separate
                    // Server line. "Connected As" shows the bare form of the client's JID.
                    this.ToolTipText = string.Format("Domain: {0}\nVersion: {1}\nServer Name: {2}\nConnected As: {3}",
                        this._serverData.Domain, checker.Version, checker.Name, this._session.ClientJID.BareJID);
                }
                else
                {
                    this.ToolTipText = string.Format("Domain: {0}\nServer: {1}\nVersion: {2}\nServer Name: {3}\nConnected As: {4}",
                        this._serverData.Domain, this._serverData.ServerName,
                        checker.Version, checker.Name, this._session.ClientJID.BareJID);
                }

                this.SelectedImageIndex = this.ImageIndex = AdministrationTreeView.Images.DrareTroServer;
                this.Expand();
            }
            else
            {
                this._connectMenuItem.Text = "&Connect";
                this.EnhancedState = "Disconnected";
                this.ToolTipText = this.StatusDescription;
                this._disconnectMenuItem.Enabled = false;
                this._connectMenuItem.Enabled = true;
                this.disconnect();
                this.SelectedImageIndex = this.ImageIndex = AdministrationTreeView.Images.ServerFailed;
            }
        }

        public Session Session
        {
            get { return this._session; }
            set { this._session = value; }
        }
        
        public RegisteredServersDataSet.ServersRow ServerData
        {
            get { return this._serverData; }
            set { this._serverData = value; }
        }

        /// <summary>
        /// Appends the parent's path, then a separator only when the parent itself has a parent,
        /// then the domain or server name as stored. For example, a parent path "Servers" with
        /// separator "\" and server "host1" gives "Servers\host1". A node without a parent adds
        /// nothing.
        /// </summary>
        internal override void CustomPathInternal(System.Text.StringBuilder path)
        {
            if (null != this.Parent)
            {
                ((this.Parent as EnhancedTreeNode)).CustomPathInternal(path);

                if (null != this.Parent.Parent)
                {
                    path.Append(this.TreeView.PathSeparator);
                }

                string server = this._serverData.UseDomainAsServerName ? this._serverData.Domain : this._serverData.ServerName;
                path.Append(server);
            }
        }

        protected override void OnDoubleClicked(EnhancedTreeView enhancedTreeView, EventArgs e)
        {
            // Clicks are ignored while a data binding is in progress.
            if (IsDataBinding) return;

            if (null == this.Session || !this.Session.IsConnected)
            {
                this._connectOnGetData = true;
                this.DefaultAction();
            }
        }

        protected virtual void OnDisconnectClicked(object sender, EventArgs e)
        {
            // Disconnect reuses the failure branch of updateNode, which shows "Disconnected" and
            // calls disconnect.
            if (IsDataBinding) return;

            this.updateNode(false);
        }

        protected virtual void OnConnectClicked(object sender, EventArgs e)
        {
            if (IsDataBinding) return;

            // The login itself happens in OnGetData, which connects only when there is no session.
            this._connectOnGetData = true;
            this.DefaultAction();
        }

        protected virtual void OnRemoveClicked(object sender, EventArgs e)
        {
            if (IsDataBinding) return;

            removeServerTreeNode();
        }

        private void removeServerTreeNode()
        {
            // Only a No answer cancels; Yes continues with disconnecting and removing the
            // registration.
            if (DialogResult.No == MessageBox.Show(this.TreeView,
                "Are you sure you want to delete the selected server from the list of registered servers?",
                "Remove Server Registration", MessageBoxButtons.YesNo))
            {
                return;
            }

            if (null != this._session)
            {
                // When the session is connected, this only asks the server to close the stream;
                // teardown finishes in onStreamClose.
                this.disconnect();
            }

            RegisteredServersDataSet registeredServers =
                this.GetParent<ServersTreeNode>().RegisteredServers;

            registeredServers.Servers.RemoveServersRow(this._serverData);
            // The whole registered-servers data set is written back to the registration file, so
            // the removal persists.
            registeredServers.WriteXml(ServersTreeNode.RegisteredServersFileName);

            // The tree view is fetched before Remove, since a removed node is no longer part of a
            // tree view.
            AdministrationTreeView treeView = this.GetTreeView<AdministrationTreeView>();

            this.Remove();

            treeView.RefreshDisplay();
        }

        protected override void OnDataBindChildNodesCompleted(EventArgs e)
        {
            base.OnDataBindChildNodesCompleted(e);

            // The whole tree view is redrawn once the children are bound, so the new nodes show.
            this.GetTreeView<AdministrationTreeView>().RefreshDisplay();
        }

        /// <summary>
        /// Returns an empty list unless the session is connected. Otherwise the order is fixed:
        /// rosters and logging, one node per chat component from the manager set in OnGetData, then
        /// policy, server-to-server connections, trace and users.
        /// </summary>
        protected override IList<EnhancedTreeNode> BuildChildNodes()
        {
            List<EnhancedTreeNode> nodes = new List<EnhancedTreeNode>();

            if (null != this.Session && this.Session.IsConnected)
            {
                nodes.Add(new ManagedRostersTreeNode());
                nodes.Add(new LoggingTreeNode());

                foreach (JabberID mucComponent in this._mucManager.MUCComponents)
                {
                    nodes.Add(new MultiUserChatComponentTreeNode(this._mucManager, mucComponent));
                }

                nodes.Add(new PolicyTreeNode());
                nodes.Add(new S2SActiveConnectionsTreeNode());
                nodes.Add(new TraceTreeNode());
                nodes.Add(new UsersTreeNode());
            }

            return nodes;
        }

        protected override void OnPropertiesClicked(EventArgs e)
        {
            PropertyDialog propDlg = null;

            // The dialog also gets the session when connected; otherwise it receives only the
            // registration row.
            if (null != this.Session && this.Session.IsConnected)
            {
                propDlg = PropertyDialog.GetServerProperties(this.GetParent<ServersTreeNode>().RegisteredServers,
                    this._serverData, this.Session);
            }
            else
            {
                propDlg = PropertyDialog.GetServerProperties(this.GetParent<ServersTreeNode>().RegisteredServers,
                    this._serverData);
            }

            if (propDlg.ShowDialog() == DialogResult.OK)
            {
                // The title is rebuilt from the row after OK, so changes made through the dialog
                // show up.
                this.Title = this._serverData.UseDomainAsServerName ?
                    this._serverData.Domain : string.Format("{0} ({1})", this._serverData.Domain, this._serverData.ServerName);
            }

            base.OnPropertiesClicked(e);
        }

        /// <summary>
        /// Routes every AbstractMessagePacket to messageReceived and subscribes to stream close. It
        /// always returns true so it can sit in the &amp;&amp; chain of connectAndUpdateNode.
        /// </summary>
        private bool addHandlers()
        {
            this.Session.AddHandler(null,
                typeof(AbstractMessagePacket),
                new PacketFactory.PacketReceivedDelegate(this.messageReceived), true);

            this.Session.StreamCloseEvent +=
                new Session.StreamCloseEventEventHandler(this.onStreamClose);

            return true;
        }

        /// <summary>
        /// New delegate instances still match the registered ones, because .NET delegate equality
        /// compares target and method. Exceptions are swallowed so teardown goes on.
        /// </summary>
        private void removeHandlers()
        {
            try
            {
                this.Session.RemoveHandler(null,
                    typeof(AbstractMessagePacket),
                    new PacketFactory.PacketReceivedDelegate(this.messageReceived));
                this.Session.StreamCloseEvent -=
                    new Session.StreamCloseEventEventHandler(this.onStreamClose);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs on whatever thread raises the stream-close event. The message is shown only when
        /// the close was not requested through disconnect, and BeginInvoke posts it without making
        /// this thread wait for the dialog. After that, the same teardown as in disconnect follows,
        /// and the trace listener is stopped.
        /// </summary>
        private void onStreamClose(ConnectionCloseReason reason)
        {
            EmptyDelegate showConnectionClosedMessage = delegate
            {
                MessageBox.Show(this.TreeView, "You have been disconnected from the server.", "Disconnected");
            };

            if (!this._disconnecting)
            {
                if (this.TreeView.InvokeRequired)
                {
                    this.TreeView.BeginInvoke(showConnectionClosedMessage);
                }
                else
                {
                    showConnectionClosedMessage();
                }
            }

            this._disconnecting = false;
            this.clearTreeNodes();
            this.removeHandlers();
            this._session.Dispose();
            this._session = null;

            try
            {
                if (null != this._traceListener &&
                    this._traceListener.State == TraceState.Enabled)
                {
                    this._traceListener.Stop();
                }
            }
            catch (Exception exc)
            {
                WTrace.TraceError(typeof(ServerTreeNode),
                    "Error shutting down trace listener for '{1}': {0}", exc, Text);
            }
        }

        /// <summary>
        /// Returns true only when the VersionChecker reports the server version as compatible. On
        /// false, connectAndUpdateNode calls updateNode(false), which tears the fresh session down.
        /// </summary>
        private bool validateVersion()
        {
            bool connected = false;
            string compatVersions = null;
            VersionChecker checker = new VersionChecker(this._session);

            if (checker.IsServerVersionCompatible(ref compatVersions))
            {
                try
                {
                    connected = true;
                }
                catch (Exception exc)
                {
                    MessageHandler.ShowError("Unable to connect to server.", exc);
                }
            }

            return connected;
        }

        /// <summary>
        /// Writes to one log file per domain, by relative path, so it lands in the process's
        /// current directory; for example "example.com-trace.log". Any earlier listener is disposed
        /// first. When the file already exists, a blank-line and timestamp separator is appended
        /// before the new listener starts.
        /// </summary>
        private void maybeEnableTrace()
        {
            if (this._serverData.EnableTrace)
            {
                if (this._traceListener != null)
                {
                    this._traceListener.Dispose();
                }

                string logFileName = this._serverData.Domain + "-trace.log";

                if (File.Exists(logFileName))
                {
                    using (StreamWriter writer = File.AppendText(logFileName))
                    {
                        writer.WriteLine();
                        writer.WriteLine();
                        writer.WriteLine("New trace started at {0}", DateTime.Now);
                        writer.WriteLine("-----------------------------------------");
                    }
                }

                this._traceListener = new FileTraceListener(logFileName);
                this._traceListener.GlobalTraceLevel = FileTraceListener.FileTraceLevel.LogTrace;
                this._traceListener.Start();
            }
        }

        /// <summary>
        /// Marks the node disconnected and redraws the tree. Callers must be on the tree view's
        /// thread, because updateNode touches controls directly.
        /// </summary>
        public void CloseAndRefreshGUI()
        {
            updateNode(false);
            GetTreeView<AdministrationTreeView>().RefreshDisplay();
        }

        // disconnect from the server, we must wait for the server
        // to send the stream-level close element back!
        private void disconnect()
        {
            try
            {
                if (null != this._session)
                {
                    // The session is checked again under the lock, so when two callers race, only
                    // one closes or disposes it.
                    lock (this)
                    {
                        if (null != this._session)
                        {
                            // Set before CloseStream, so that the close event it triggers shows no
                            // "disconnected" message.
                            this._disconnecting = true;

                            if (this._session.IsConnected)
                            {
                                // Teardown is left to onStreamClose once the server answers the
                                // close.
                                this._session.CloseStream();
                            }
                            else
                            {
                                // When the session is no longer connected, no close event is
                                // expected, so teardown runs here.
                                this._disconnecting = false;
                                this.clearTreeNodes();
                                this.removeHandlers();
                                this._session.Dispose();
                                this._session = null;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WTrace.TraceError(typeof(ServerTreeNode),
                    "Error shutting down session for '{1}': {0}", exc, Text);
            }
        }

        /// <summary>
        /// Collects the disposable children and clears the node on the tree view's thread, waiting
        /// on Invoke. It then disposes those children on the calling thread, each in its own try,
        /// so one failure does not stop the rest. After that it stops the trace listener, refreshes
        /// the tree, and rebinds the displayed control when that control is an
        /// AdminUserControlBase.
        /// </summary>
        private void clearTreeNodes()
        {
            List<IDisposable> disposableNodes = new List<IDisposable>();

            EmptyDelegate clearNodes = delegate
            {
                foreach (TreeNode node in this.Nodes)
                {
                    IDisposable disposableNode = node as IDisposable;

                    if (null != disposableNode)
                    {
                        disposableNodes.Add(disposableNode);
                    }
                }

                this.ImageIndex = this.SelectedImageIndex = AdministrationTreeView.Images.Server;
                this._connectMenuItem.Text = "&Connect";
                this.Nodes.Clear();
            };

            if (this.TreeView.InvokeRequired)
            {
                this.TreeView.Invoke(clearNodes);
            }
            else
            {
                clearNodes();
            }

            foreach (IDisposable node in disposableNodes)
            {
                try
                {
                    node.Dispose();
                }
                catch (Exception exc)
                {
                    WTrace.TraceWarning(typeof(ServerTreeNode),
                    "Error disposing plugin node: {0}", exc);
                }
            }

            try
            {
                if (null != this._traceListener &&
                    this._traceListener.State == TraceState.Enabled)
                {
                    this._traceListener.Stop();
                }
            }
            catch (Exception exc)
            {
                WTrace.TraceError(typeof(ServerTreeNode),
                    "Error shutting down trace listener for '{1}': {0}", exc, Text);
            }

            AdministrationTreeView tv = this.GetTreeView<AdministrationTreeView>();
            if (tv != null)
            {
                if (tv.InvokeRequired)
                {
                    // The refresh is posted without waiting when the caller is on another thread.
                    tv.BeginInvoke(new EmptyDelegate(delegate { tv.RefreshDisplay(); }));
                }
                else
                {
                    tv.RefreshDisplay();
                }
            }

            AdminUserControlBase serverProperties = DisplayControl as AdminUserControlBase;

            if (null != serverProperties)
            {
                serverProperties.DataBindAsync(true);
            }
        }

        /// <summary>
        /// Replies to every message packet except the two trace packet types with a
        /// feature-not-implemented error. Any exception while replying is ignored.
        /// </summary>
        private void messageReceived(Packet p)
        {
            try
            {
                if (!(p is AdminTrace.TraceMessagePacket) &&
                    !(p is AdminTrace.NewTraceableClassMessagePacket))
                {
                    this._session.SendAndForget(
                        new MessageErrorPacket(
                            new FeatureNotImplementedPacketException(
                            "This is an administrative user on a console that does "
                            + "not support interactive messaging.", p)));
                }
            }
            catch { }
        }
    }
}
