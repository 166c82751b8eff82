using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Administration.DomainGeneral;
using Raldatro.Trace;
using Xunit;

namespace AdminClient.Tests
{
    public class SettingsTests : AdminTest
    {
        public SettingsTests(AdminServer server) : base(server) { }

        /// <summary>The attribute of the localhost domain's element at the path, as the server wrote Configuration.xml.</summary>
        static string Configured(string path, string attribute)
        {
            var doc = new XmlDocument();
            doc.LoadXml(File.ReadAllText("Configuration.xml"));
            // ".." reads the attribute from the element that encloses the localhost domain. A
            // missing element makes GetAttribute throw.
            return ((XmlElement)doc.SelectSingleNode("//domain[@name='localhost']/" + path)).GetAttribute(attribute);
        }

        /// <summary>Opens the server's properties, reads the Archiving page's boxes (IQ, presence, messages, components), sets messages and components, and clicks OK.</summary>
        static bool[] Archiving(ServerTreeNode server, bool messagesAndComponents)
        {
            bool[] shown = null;
            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                var page = Ui.Show(Ui.Find<LoggingPropertyPage>(dialog));
                var boxes = new[] { page.LogIQCheckBox, page.LogPresenceCheckBox, page.LogMessagesCheckBox, page.LogComponentsCheckBox };
                Assert.All(boxes, c => Assert.True(c.Enabled));
                shown = boxes.Select(c => c.Checked).ToArray();
                // Messages and components are always set to the same value.
                page.LogMessagesCheckBox.Checked = page.LogComponentsCheckBox.Checked = messagesAndComponents;
                dialog.OKButton.PerformClick();
            }, ready: dialog => Ui.Bound(Ui.Find<LoggingPropertyPage>(dialog)) && Ui.Bound(Ui.Find<ManagedRosterGlobalPropertyPage>(dialog)));
            Ui.MenuItem(server, "P&roperties").PerformClick();
            return shown;
        }

        [Fact]
        public void LoggingSettingsAreReadAndChangedOnTheServersArchivingPage()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);

            // The first call sees all four boxes off and turns messages and components on. The
            // second sees that saved state and turns them off again.
            Assert.Equal(new[] { false, false, false, false }, Archiving(server, true));
            Assert.Equal(new[] { "False", "False", "True", "True" },
                new[] { "iq", "presence", "message", "components" }.Select(a => Configured("PacketLogging", a)).ToArray());
            Assert.Equal(new[] { false, false, true, true }, Archiving(server, false));
            Assert.Equal("False", Configured("PacketLogging", "message"));
            Ui.Close(form);
        }
    
        [Fact]
        public void UserWithoutTheLoggingPoliciesSeesTheArchivingFlagsDisabled()
        {
            AdminServer.CreateUser("plainsettings", "plain-pw");
            AdministrationForm form;
            ServerTreeNode server = Ui.OpenServer(out form, "plain-pw");
            ((RegisteredServersDataSet.ServersRow)((ServersTreeNode)server.Parent).RegisteredServers.Servers.Rows[0]).UserName = "plainsettings";
            Ui.Connect(server);
            bool[] editable = null;
            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                var page = Ui.Show(Ui.Find<LoggingPropertyPage>(dialog));
                editable = new[] { page.LogIQCheckBox, page.LogPresenceCheckBox, page.LogMessagesCheckBox, page.LogComponentsCheckBox }.Select(c => c.Enabled).ToArray();
                dialog.CancelDialogButton.PerformClick();
            }, ready: dialog => Ui.Bound(Ui.Find<LoggingPropertyPage>(dialog)) && Ended(Ui.Find<ManagedRosterGlobalPropertyPage>(dialog)));
            Ui.MenuItem(server, "P&roperties").PerformClick();

            Assert.Equal(new[] { false, false, false, false }, editable);
            Ui.Close(form);
        }

        /// <summary>Whether the control's bind has ended, with its data or with the reason it could not be had.</summary>
        static bool Ended(AdminUserControlBase control)
        {
            // StatusDescription is non-public and read by reflection, so renaming it breaks this
            // at run time.
            object status = typeof(AdminUserControlBase).GetProperty("StatusDescription", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
            // Bound, or else no longer binding and left with a non-empty status.
            return Ui.Bound(control) || !control.IsDataBinding && !string.IsNullOrEmpty((string)status);
        }

        [Fact]
        public void DomainSettingsAreReadAndChangedThroughTheDomainManager()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            var manager = new DomainGeneralManager(server.Session);

            Assert.True(manager.TraceEnabled);
            Assert.Equal(FileTraceListener.FileTraceLevel.Step, manager.TraceLevel);
            Assert.Equal(TimeSpan.FromSeconds(30), manager.UserCacheTimespan);
            Assert.Equal(TimeSpan.FromSeconds(30), manager.RoleCacheTimespan);
            bool fileTransfer = manager.FileTransferEnabled;

            manager.UserCacheTimespan = TimeSpan.FromMinutes(2);
            manager.RoleCacheTimespan = TimeSpan.FromSeconds(90);
            manager.FileTransferEnabled = !fileTransfer;
            manager.SaveSettings();

            // TimeSpans are written as hh:mm:ss: 2 minutes gives "00:02:00", and 90 seconds gives
            // "00:01:30".
            Assert.Equal("00:02:00", Configured("..", "usercachetimespan"));
            Assert.Equal("00:01:30", Configured("..", "rolecachetimespan"));
            // The trace level, which was not changed, is written back as well.
            Assert.Equal("5", Configured("..", "tracelevel"));
            // A new manager reads the settings back from the server rather than reusing the values
            // set above.
            var read = new DomainGeneralManager(server.Session);
            Assert.Equal(TimeSpan.FromSeconds(90), read.RoleCacheTimespan);
            Assert.Equal(!fileTransfer, read.FileTransferEnabled);
            Assert.Equal(manager.AllowCompression, read.AllowCompression);
            Ui.Close(form);
        }
    }
}
