using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.Trace;
using Xunit;

namespace AdminClient.Tests
{
    /// <summary>
    /// One separate server is shared by all tests in this class.
    /// </summary>
    public class TraceTests : IClassFixture<SeparateAdminServer>, IDisposable
    {
        readonly SeparateAdminServer.InDomain Server;

        public TraceTests(SeparateAdminServer server)
        {
            Server = server.Server;
        }

        public void Dispose()
        {
            // Closes every form after each test, so a failing test leaves none behind for the next
            // test's WhenShown to match.
            Ui.CloseAll();
        }

        static void Login(string resource)
        {
            // Logs in and out at once, only so the server produces trace output. The resource name
            // tells the sessions apart.
            Raldatro.DrareTro.Core.Session.Login(AdminServer.Admin, AdminServer.Password, resource, false, TestServer.Options(AdminServer.Port)).Dispose();
        }

        /// <summary>Answers the next file dialog (Mono's own window) with the file name, as a user types it and clicks Save or Open.</summary>
        static void AnswerFileDialog(string fileName)
        {
            // Mono's file dialog opens on the last folder used, else the desktop, and refuses a file while that folder is missing.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            Ui.WhenShown<Form>(box =>
            {
                // The fields "owner", "fileNameComboBox" and "openSaveButton" are internal to
                // Mono's dialog. They must match its names exactly.
                object dialog = box.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                Func<string, object> field = name => typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                ((ComboBox)field("fileNameComboBox")).Text = fileName;
                ((Button)field("openSaveButton")).PerformClick();
            }, f => f.GetType().Name == "DialogForm");
        }

        /// <summary>Whether the control's data could not be had (its status tells why) and its bind has ended.</summary>
        static bool Failed(AdminUserControlBase control)
        {
            object status = typeof(AdminUserControlBase).GetProperty("StatusDescription", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
            return !control.IsDataBinding && !string.IsNullOrEmpty((string)status);
        }

        static string[] Classes(TraceItem data)
        {
            return data.TraceItems.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["Class Name"])).Distinct().ToArray();
        }

        [Fact]
        public void TraceIsStartedWithEitherClassSetItsLevelsChangedStoppedClearedSavedAndOpened()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            Control display;
            TraceTreeNode node = Ui.Select<TraceTreeNode>(server, out display);
            var viewer = (AdminTraceViewer)display;
            const string Quiet = "Raldatro.DrareTro.Core.IQ.IQPacketFactory";

            // Full class set: the levels dialog opens on start; one class is turned off there.
            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                var page = Ui.Find<TraceLevelsPropertyPage>(dialog);
                Ui.WaitBound(page);
                var grid = Ui.Find<DataGridView>(page);
                foreach (DataGridViewRow row in grid.Rows)
                    row.Selected = Convert.ToString(row.Cells[0].Value) == Quiet;
                Assert.Single(grid.SelectedRows);
                Ui.OpenMenu(grid);
                Ui.Click(page, "&Off");
                dialog.OKButton.PerformClick();
            });
            Ui.Click(form, "With &More Output");
            Assert.True(node.TraceSession.Started);
            // One filter on the server; false for the full class set.
            Assert.Equal(new[] { false }, Server.TraceSessionFilters());
            Assert.Equal(TraceLevel.Off, Server.TraceLevelOf(typeof(Raldatro.DrareTro.Core.IQ.IQPacketFactory).AssemblyQualifiedName));

            Ui.Click(form, "&Clear");
            Assert.Empty(node.TraceData.TraceItems.Rows);
            Login("full");
            // Pump does not fail on timeout, so the assertion below reports a class that never
            // arrived.
            Ui.Pump(() => Classes(node.TraceData).Contains("Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers.ClientStreamHandler"));
            Assert.Contains("Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers.ClientStreamHandler", Classes(node.TraceData));
            Assert.DoesNotContain(Quiet, Classes(node.TraceData));

            Ui.Click(form, "Sto&p");
            Assert.False(node.TraceSession.Started);
            Assert.Empty(Server.TraceSessionFilters());
            // Pumps for the whole wait, so trace items still arriving after the stop are in the
            // table before its rows are counted.
            Ui.Pump(() => false, 1);

            // Saved, cleared, and opened again.
            string file = Path.Combine(Path.GetTempPath(), "trace-" + Guid.NewGuid() + ".xml");
            int saved = node.TraceData.TraceItems.Rows.Count;
            // Armed before Save, because the file dialog is modal and blocks the click.
            AnswerFileDialog(file);
            Ui.Click(form, "&Save");
            Assert.True(File.Exists(file));
            Ui.Click(form, "&Clear");
            AnswerFileDialog(file);
            Ui.Click(form, "&Open");
            // Opening the saved file restores exactly the rows counted before saving.
            Assert.Equal(saved, node.TraceData.TraceItems.Rows.Count);
            File.Delete(file);

            // Limited class set: only the classes traced for administrators.
            Ui.Click(form, "&Clear");
            // The levels dialog is accepted unchanged.
            Ui.WhenShown<PropertyDialog>(dialog => dialog.OKButton.PerformClick());
            Ui.Click(form, "With &Less Output");
            // One filter again, now true for the limited class set.
            Assert.Equal(new[] { true }, Server.TraceSessionFilters());
            Login("limited");
            Ui.Pump(() => Classes(node.TraceData).Contains("Raldatro.DrareTro.Core.Stream.StreamPacketFactory"));
            Assert.Contains("Raldatro.DrareTro.Core.Stream.StreamPacketFactory", Classes(node.TraceData));
            // This class appeared with the full set but is not traced in the limited one.
            Assert.DoesNotContain("Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers.ClientStreamHandler", Classes(node.TraceData));
            Ui.Click(form, "Sto&p");
            Ui.Close(form);
        }

        /// <summary>Presses a key in the control, as the message loop hands a key press to the focused control.</summary>
        static void Press(Control control, Keys key)
        {
            // Sends WM_KEYDOWN through PreProcessMessage, where the grid handles arrow keys the
            // way the message loop would, without the control needing focus.
            Message down = Message.Create(control.Handle, 0x100 /* WM_KEYDOWN */, (IntPtr)key, IntPtr.Zero);
            control.PreProcessMessage(ref down);
        }

        [Fact]
        public void TheMessageOfTheRowSelectedInALiveTraceIsShownUnderTheGrid()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            Control display;
            TraceTreeNode node = Ui.Select<TraceTreeNode>(server, out display);
            var viewer = (AdminTraceViewer)display;
            Ui.WhenShown<PropertyDialog>(dialog => dialog.OKButton.PerformClick());
            Ui.Click(form, "With &Less Output");
            Login("detail");
            // More than two rows, so that row index 2 exists after two Down presses.
            Assert.True(Ui.Pump(() => node.TraceData.TraceItems.Rows.Count > 2));

            Press(viewer.dgTraceMessages, Keys.Down);
            Press(viewer.dgTraceMessages, Keys.Down);
            // Lets the selection change reach the detail box before it is read.
            Ui.Pump(() => false, 1);

            Assert.Equal(2, viewer.dgTraceMessages.CurrentRowIndex);
            Assert.Equal(node.TraceData.TraceItems.Rows[2]["Message"], viewer.txtDetail.Text);
            Ui.Click(form, "Sto&p");
            Ui.Close(form);
        }

        [Fact]
        public void UserWithoutTheTracePolicyIsRefusedAndTheTraceStaysStopped()
        {
            Server.CreateUser("plainuser", "plain-pw");
            AdministrationForm form;
            ServerTreeNode server = Ui.OpenServer(out form, "plain-pw");
            ((RegisteredServersDataSet.ServersRow)((ServersTreeNode)server.Parent).RegisteredServers.Servers.Rows[0]).UserName = "plainuser";
            Ui.Connect(server);
            Control display;
            TraceTreeNode node = Ui.Select<TraceTreeNode>(server, out display);
            var messages = new System.Collections.Generic.List<string>();
            // Up to three boxes are answered, but the assertion below expects exactly one message.
            Ui.AnswerMessage(messages, count: 3);
            // The levels dialog opens after the start all the same; it is cancelled once its page has read the levels.
            Ui.WhenShown<PropertyDialog>(dialog => dialog.CancelDialogButton.PerformClick(),
                ready: dialog => Failed(Ui.Find<TraceLevelsPropertyPage>(dialog)));

            Ui.Click(form, "With &More Output");
            // Waits the full time, so any further message would also be recorded.
            Ui.Pump(() => false, 2);

            Assert.Equal(new[] { "Unable to start trace session. Either you do not have permission, or the server does not support it." }, messages);
            Assert.False(node.TraceSession.Started);
            Assert.Empty(Server.TraceSessionFilters());
            Ui.Close(form);
        }
    }
}
