using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ChatApp.Tests
{
    /// <summary>The chat client's login as the product runs it, without the test helper: the expiry check refuses it.</summary>
    public class LoginRefusalTests
    {
        [Fact]
        public void LoginIsRefusedByTheExpiryCheck()
        {
            Ui.Isolate();
            string store = Path.Combine(Path.GetTempPath(), "chat-refusal-" + Guid.NewGuid().ToString("N") + ".xml");
            ChatFixture.Members(store, "add frank frank-pw \"Frank Black\"");
            Process members = ChatFixture.Members(store, string.Empty);
            // A later start of the client: the first start's welcome screens are behind the user.
            object firstRun = Ui.Settings["FirstRun"];
            Ui.Settings["FirstRun"] = false;
            Ui.Boxes boxes = new Ui.Boxes();
            try
            {
                Ui.WhenShown<LoginWindow>(login =>
                {
                    Ui.Type(Ui.Find<TextBox>(login, "UserNameTextBox"), "frank");
                    Ui.Type(Ui.Find<TextBox>(login, "PasswordTextBox"), "frank-pw");
                    Ui.Find<Button>(login, "LoginButton").PerformClick();
                    Ui.Pump(() => boxes.Any());
                    login.Close();
                });

                Assert.False(AppController.Instance.ShowLogin(false));
                Assert.Equal("Unable to Login: This build of the DrareTro library has timed out.", boxes.Single());
                Assert.Null(AppController.Instance.SessionManager);
            }
            finally
            {
                boxes.Dispose();
                Ui.Settings["FirstRun"] = firstRun;
                members.Kill();
                File.Delete(store);
            }
        }
    }
}
