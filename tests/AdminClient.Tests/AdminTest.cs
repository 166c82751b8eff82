using System;
using Xunit;

namespace AdminClient.Tests
{
    /// <summary>A test class of the admin client against the server behind the checks; each test's windows are closed after it.</summary>
    public abstract class AdminTest : IClassFixture<AdminServer>, IDisposable
    {
        protected readonly AdminServer Server;

        protected AdminTest(AdminServer server)
        {
            Server = server;
        }

        public void Dispose()
        {
            Ui.CloseAll();
        }
    }
}
