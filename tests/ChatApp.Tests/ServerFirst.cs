using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("ChatApp.Tests.ServerFirst", "ChatApp.Tests")]

namespace ChatApp.Tests
{
    /// <summary>
    /// Runs the tests with the server first. Under Mono the first SOAP call of a process (the client's web service calls)
    /// loads System.Web's configuration system in place of the application's, so a server started later in that process
    /// finds no configuration.
    /// </summary>
    public class ServerFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName.EndsWith("." + nameof(ChatClientTests)) ? 0 : 1).ThenBy(c => c.DisplayName);
        }
    }
}
