using System;
using System.Data;
using System.Linq;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Administration.Reports;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Private;
using Raldatro.DrareTro.Core.Presence;
using Xunit;

namespace AdminClient.Tests
{
    public class ReportsTests : AdminTest
    {
        public ReportsTests(AdminServer server) : base(server) { }

        static string[] Users(DataSet data)
        {
            // A report without rows comes back without its table.
            return data.Tables.Count == 0 ? new string[0] : data.Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToString(r["UserJID"])).ToArray();
        }

        [Fact]
        public void ReportsAreListedAndRunOnTheAdministratorsSession()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            var factory = new ReportsFactory(server.Session);

            Assert.True(factory.CanEnumerateReports);
            Report[] reports = factory.GetReports().Cast<Report>().ToArray();
            Assert.Equal(new[] { "Top Active Users", "Top Inactive Users", "Top Storage Users", "Users Currently Online" },
                reports.Select(r => r.DisplayName).OrderBy(n => n).ToArray());
            Func<string, DataSet> run = name => reports.Single(r => r.DisplayName == name).Run();

            string admin = AdminServer.Admin + "@localhost";
            // Before the admin logs in, no one is online and nothing is stored.
            Assert.Empty(Users(run("Users Currently Online")));
            Assert.Empty(Users(run("Top Storage Users")));
            using (Session chat = Server.Server.Login(AdminServer.Admin, AdminServer.Password, "chat"))
            {
                var store = new PrivateStorageRequest();
                store.AddPackage("prefs", "test:prefs", "blue");
                // Waiting for the storage reply makes the data exist before the report runs;
                // presence is sent without waiting, so the online report is polled.
                chat.EndSend(chat.BeginSend(store));
                chat.SendAndForget(new AvailableRequest());
                Ui.Pump(() => Users(run("Users Currently Online")).Length > 0, 10);
                Assert.Equal(new[] { admin }, Users(run("Users Currently Online")));
            }
            // Stored data stays after the chat session closes.
            Assert.Equal(new[] { admin }, Users(run("Top Storage Users")));
            Assert.Contains(admin, Users(run("Top Inactive Users")));
            Assert.Empty(Users(run("Top Active Users")));
            Ui.Close(form);
        }
    
        [Fact]
        public void UserWithoutTheReportsPolicyIsRefusedTheReports()
        {
            AdminServer.CreateUser("plainreader", "plain-pw");
            AdministrationForm form;
            // The server is registered under the admin's name; its row is switched to plainreader
            // before connecting, and the password given is plainreader's.
            ServerTreeNode server = Ui.OpenServer(out form, "plain-pw");
            ((RegisteredServersDataSet.ServersRow)((ServersTreeNode)server.Parent).RegisteredServers.Servers.Rows[0]).UserName = "plainreader";
            Ui.Connect(server);
            var factory = new ReportsFactory(server.Session);

            // The connection succeeds, but the session lacks the reports policy.
            Assert.False(factory.CanEnumerateReports);
            Assert.Throws<DraretroSecurityException>(() => factory.GetReports());
            Ui.Close(form);
        }
    }
}
