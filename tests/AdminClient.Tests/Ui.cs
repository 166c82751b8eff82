using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;

namespace AdminClient.Tests
{
    /// <summary>Drives the admin client's windows as a user does: pumps its messages, finds controls, answers modal windows.</summary>
    static class Ui
    {
        static Ui()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "adminclient-tests-" + Guid.NewGuid()));
        }

        public static void Init() { }

        public static bool Pump(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        public static T Find<T>(Control parent, Func<T, bool> which = null) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = c as T;
                if (found != null && (which == null || which(found))) return found;
                found = Find(c, which);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Acts once on the first open form of type T, as a user answering a modal window.</summary>
        public static void WhenShown<T>(Action<T> act, Func<T, bool> which = null, Func<T, bool> ready = null) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            Timers.Add(timer);
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => !(f is AdministrationForm) && (which == null || which(f)));
                if (form == null || ready != null && !ready(form)) return;
                timer.Stop();
                try
                {
                    act(form);
                }
                catch (Exception e)
                {
                    // A failure in a modal window is kept for the test, and the window closed so the test goes on.
                    Failures.Add(e);
                    form.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
        }

        static readonly List<System.Windows.Forms.Timer> Timers = new List<System.Windows.Forms.Timer>();

        /// <summary>Closes the main window and forgets the modal windows still awaited.</summary>
        public static void Close(AdministrationForm form)
        {
            foreach (var timer in Timers) timer.Stop();
            Timers.Clear();
            form.Close();
            Exception[] failures = Failures.ToArray();
            Failures.Clear();
            if (failures.Length > 0)
                throw new AggregateException(failures);
        }

        static readonly List<Exception> Failures = new List<Exception>();

        /// <summary>Closes the main windows a failed test left open, so their sessions end before the server stops.</summary>
        public static void CloseAll()
        {
            foreach (var timer in Timers) timer.Stop();
            Timers.Clear();
            Failures.Clear();
            foreach (AdministrationForm form in Application.OpenForms.OfType<AdministrationForm>().ToArray())
                form.Close();
            // Answers still on their way call into this thread; left waiting, they keep the test run from ending.
            Pump(() => false, 3);
        }

        /// <summary>The text of a message box (Mono's MessageBoxForm keeps it in a private field).</summary>
        public static string MessageText(Form box)
        {
            FieldInfo f = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return f == null ? box.Text : (string)f.GetValue(box);
        }

        /// <summary>Answers the next message boxes (count of them) with the given result and records their text.</summary>
        public static void AnswerMessage(List<string> texts, DialogResult answer = DialogResult.OK, int count = 1)
        {
            var answered = new HashSet<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            Timers.Add(timer);
            timer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && !answered.Contains(f));
                if (box == null) return;
                answered.Add(box);
                if (answered.Count == count) timer.Stop();
                texts.Add(MessageText(box));
                box.DialogResult = answer;
            };
            timer.Start();
        }

        public static ToolStripItem MenuItem(TreeNode node, string text)
        {
            return node.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        /// <summary>Registers one server, opens the main window and returns the server's node.</summary>
        public static ServerTreeNode OpenServer(out AdministrationForm form, string password, string serverName = null)
        {
            var data = new RegisteredServersDataSet();
            var row = data.Servers.NewServersRow();
            row.Domain = "localhost";
            row.UseDomainAsServerName = false;
            row.ServerName = serverName ?? "127.0.0.1:" + AdminServer.Port;
            row.UserName = AdminServer.Admin;
            row.Password = password;
            row.RememberPassword = true;
            row.AutoConnect = false;
            data.Servers.AddServersRow(row);
            data.WriteXml(ServersTreeNode.RegisteredServersFileName);

            // The client's background work reports back on the UI thread, as under its Main (xunit's own context would run it on the pool).
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            form = new AdministrationForm();
            form.Show();
            ServersTreeNode servers = (ServersTreeNode)Find<AdministrationTreeView>(form).Nodes[0];
            Pump(() => servers.IsDataInitialized && !servers.IsDataBinding);
            return servers.Nodes.OfType<ServerTreeNode>().Single();
        }

        /// <summary>Opens the main window on the server and connects to it as the administrator.</summary>
        public static ServerTreeNode Connected(out AdministrationForm form)
        {
            ServerTreeNode server = OpenServer(out form, AdminServer.Password);
            Connect(server);
            if (server.Session == null || server.Nodes.Count == 0)
                throw new InvalidOperationException("Not connected: " + server.Text + " " + server.StatusDescription);
            return server;
        }

        /// <summary>Selects the server's child node of type T once its data is in, and waits until its display control is bound.</summary>
        public static T Select<T>(ServerTreeNode server, out Control display) where T : EnhancedTreeNode
        {
            T node = server.Nodes.OfType<T>().Single();
            if (!Pump(() => node.IsDataInitialized && !node.IsDataBinding, 30))
                throw new InvalidOperationException(node.Text + " " + node.StatusDescription);
            node.TreeView.SelectedNode = node;
            display = ((IContextDisplay)node).DisplayControl;
            var control = display as AdminUserControlBase;
            if (control != null)
                WaitBound(control);
            return node;
        }

        /// <summary>Whether the control has bound its data (for a window that binds its page while the test waits to act on it).</summary>
        public static bool Bound(AdminUserControlBase control)
        {
            return control != null && !control.IsDataBinding && control.IsDataBound && control.Enabled;
        }

        /// <summary>Waits until a display control has fetched and bound its data (after a DataBindAsync).</summary>
        public static void WaitBound(AdminUserControlBase control)
        {
            Pump(() => control.IsDataBinding || control.IsDataBound, 5);
            if (!Pump(() => !control.IsDataBinding && control.IsDataBound && control.Enabled, 30))
                throw new InvalidOperationException(control.GetType().Name + " not bound: " + typeof(AdminUserControlBase).GetProperty("StatusDescription", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control));
        }

        /// <summary>Acts on a display control and waits until it has bound its data again.</summary>
        public static void Rebound(AdminUserControlBase control, Action act)
        {
            bool bound = false;
            EventHandler<EventArgs> done = delegate { bound = true; };
            control.DataBindCompleted += done;
            try
            {
                act();
                if (!Pump(() => bound, 30))
                    throw new InvalidOperationException(control.GetType().Name + " not bound again");
            }
            finally
            {
                control.DataBindCompleted -= done;
            }
        }

        /// <summary>Brings the tab holding the control to the front, as a user clicks a dialog's tab.</summary>
        public static T Show<T>(T control) where T : Control
        {
            for (Control c = control; c != null; c = c.Parent)
                if (c is TabPage)
                    ((TabControl)c.Parent).SelectedTab = (TabPage)c;
            return control;
        }

        /// <summary>Finds a control by its name anywhere below the parent.</summary>
        public static T Named<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Clicks the enabled tool strip button or menu item (or sub-item of an enabled drop-down) with the given text in the
        /// control's shown tool strips, or in its context menu that a user has opened (see OpenMenu), which closes as the
        /// item is clicked.
        /// </summary>
        public static void Click(Control parent, string text)
        {
            var strips = new List<ToolStrip>(All<ToolStrip>(parent).Where(Shown));
            foreach (var field in parent.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                if (field.GetValue(parent) is ContextMenuStrip && ((ContextMenuStrip)field.GetValue(parent)).Visible)
                    strips.Add((ContextMenuStrip)field.GetValue(parent));
            foreach (ToolStrip strip in strips)
            {
                ToolStripItem item = Item(strip.Items, text);
                if (item == null) continue;
                if (strip is ContextMenuStrip) ((ContextMenuStrip)strip).Close(ToolStripDropDownCloseReason.ItemClicked);
                item.PerformClick();
                return;
            }
            throw new InvalidOperationException("No item " + text);
        }

        /// <summary>
        /// Opens a menu as a user does: clicks the shown, enabled button that drops it down, or right-clicks the shown, enabled
        /// control that carries it.
        /// </summary>
        public static void OpenMenu(Control control)
        {
            if (!Shown(control)) throw new InvalidOperationException(control.Name + " is not shown");
            if (control is Button) ((Button)control).PerformClick();
            else control.ContextMenuStrip.Show(control, new System.Drawing.Point(1, 1));
        }

        static ToolStripItem Item(ToolStripItemCollection items, string text)
        {
            foreach (ToolStripItem item in items)
            {
                if (!item.Available || !item.Enabled) continue;
                if (item.Text == text) return item;
                var drop = item as ToolStripDropDownItem;
                ToolStripItem found = drop == null ? null : Item(drop.DropDownItems, text);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Whether a user sees the control and can use it: it and each parent up to a shown window are visible and enabled.</summary>
        static bool Shown(Control control)
        {
            for (Control c = control; c != null; c = c.Parent)
                if (!c.Visible || !c.Enabled) return false;
                else if (c is Form) return true;
            return false;
        }

        static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T) yield return (T)c;
                foreach (T t in All<T>(c)) yield return t;
            }
        }

        /// <summary>Clicks Connect on the server's node and waits until its connect ends.</summary>
        public static void Connect(ServerTreeNode server)
        {
            MenuItem(server, "&Connect").PerformClick();
            Pump(() => server.IsDataBinding);
            Pump(() => !server.IsDataBinding, 30);
        }
    }
}
