using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration;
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
        public static void WhenShown<T>(Action<T> act, Func<T, bool> which = null) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            Timers.Add(timer);
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => !(f is AdministrationForm) && (which == null || which(f)));
                if (form == null) return;
                timer.Stop();
                act(form);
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
        }

        /// <summary>The text of a message box (Mono's MessageBoxForm keeps it in a private field).</summary>
        public static string MessageText(Form box)
        {
            FieldInfo f = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return f == null ? box.Text : (string)f.GetValue(box);
        }

        /// <summary>Answers the next message box with the given result and records its text.</summary>
        public static void AnswerMessage(List<string> texts, DialogResult answer = DialogResult.OK)
        {
            WhenShown<Form>(box => { texts.Add(MessageText(box)); box.DialogResult = answer; }, f => f.GetType().Name == "MessageBoxForm");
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

            form = new AdministrationForm();
            form.Show();
            ServersTreeNode servers = (ServersTreeNode)Find<AdministrationTreeView>(form).Nodes[0];
            Pump(() => servers.IsDataInitialized && !servers.IsDataBinding);
            return servers.Nodes.OfType<ServerTreeNode>().Single();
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
