using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using MemberInfo = ChatApp.Model.MemberInfo;
using System.Threading;
using ChatApp;
using ChatApp.Controllers;
using ChatApp.Model;
using ChatApp.Utils;
using Raldatro.DrareTro.Base;
using Xunit;

namespace ChatApp.Tests
{
    /// <summary>
    /// The client's web service calls against the members service stand-in, started on loopback.
    /// </summary>
    public class MembersServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own store file and
        /// service process.
        /// </summary>
        private readonly string store = Path.Combine(Path.GetTempPath(), "members-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly Process service;
        private readonly string aliceId;
        private readonly string bobId;

        public MembersServiceTests()
        {
            // The add command runs to completion and prints the new member id on standard output.
            aliceId = Run("add alice secret \"Alice Smith\" Acme DE").StandardOutput.ReadToEnd().Trim();
            bobId = Run("add bob hunter2 \"Bob Jones\" Initech FR").StandardOutput.ReadToEnd().Trim();
            // Empty arguments start the service itself, which is not waited on.
            service = Run(string.Empty);
            // Waits up to 50 × 200 ms = 10 s for port 8090 to accept a connection.
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    using (new TcpClient("localhost", 8090))
                        break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }
        }

        private Process Run(string args)
        {
            // The quotes keep paths containing spaces as single arguments.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MembersSearch.exe") + "\" --store \"" + store + "\" " + args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process p = Process.Start(info);
            if (args.Length > 0)
                p.WaitForExit();
            return p;
        }

        public void Dispose()
        {
            // The service is stopped before its store file is deleted.
            service.Kill();
            File.Delete(store);
        }

        [Fact]
        public void LoginLooksUpMemberIdAndRefusesWrongPassword()
        {
            WebServiceController ws = new WebServiceController();
            // The third argument is the current UTC time in dd-MM-yyyy HH:mm:ss form,
            // 3DES-encrypted.
            MemberInfo member = ws.GetMemberInfo("alice", "secret", Cryptography.Encrypt3DESString(DateTime.UtcNow.ToString("dd-MM-yyyy HH:mm:ss")));
            Assert.Equal(aliceId, member.member_id.ToString());
            // A wrong password gives null rather than an exception.
            Assert.Null(ws.GetMemberInfo("alice", "wrong", string.Empty));
        }

        [Fact]
        public void VersionCheckPassesForThisVersion()
        {
            VersionInfo version = new WebServiceController().GetVersionInfo();
            Assert.True(Convert.ToBoolean(version.CorrectVersion));
            Assert.False(Convert.ToBoolean(version.updateRequired));
            Assert.Equal("127.0.0.1", version.PublicIP);
        }

        [Fact]
        public void MemberIsFoundAndInvited()
        {
            // Search and invite run as the signed-in user, so the current user, user name and
            // password are set first.
            typeof(AppController).GetField("currentUser", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AppController.Instance, new JabberID(aliceId + "@localhost/TordaVel"));
            AppController.Instance.Username = "alice";
            AppController.Instance.Password = "secret";
            WebServiceController ws = new WebServiceController();

            MemberInfo[] found = ws.SearchMember("bob", En_Search_Type.SEARCH_BY_USERNAME);
            Assert.Equal("Bob Jones", Assert.Single(found).Name);
            ws.SendInvitationEmail(found[0].member_id);
            // The invitation is recorded in the store under the invitee's member id.
            Assert.Contains("to=\"" + bobId + "\"", File.ReadAllText(store));
        }
    }
}
