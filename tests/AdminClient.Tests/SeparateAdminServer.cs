using System;
using System.Collections;
using System.Linq;
using Raldatro.DrareTro.Server.AdministrationGateway.AdminTrace;

namespace AdminClient.Tests
{
    /// <summary>
    /// The admin server (as AdminServer starts it) in an application domain of its own, so that its trace does not
    /// hear the admin client of this domain: in one domain every trace message the client writes on receiving the
    /// server's trace would go back to the client in the next trace message, as it never does between two machines.
    /// The client's own domain is put behind the checks too.
    /// </summary>
    public sealed class SeparateAdminServer : IDisposable
    {
        readonly BehindTheChecks _checks = BehindTheChecks.Pass("Core");
        readonly AppDomain _domain;
        public readonly InDomain Server;

        public SeparateAdminServer()
        {
            AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
            _domain = AppDomain.CreateDomain("admin server", null,
                new AppDomainSetup { ApplicationBase = setup.ApplicationBase, ConfigurationFile = setup.ConfigurationFile });
            Server = (InDomain)_domain.CreateInstanceAndUnwrap(typeof(InDomain).Assembly.FullName, typeof(InDomain).FullName);
        }

        public void Dispose()
        {
            Server.Dispose();
            AppDomain.Unload(_domain);
            _checks.Dispose();
        }

        /// <summary>The server inside its domain, and what the tests read of its trace sessions.</summary>
        public sealed class InDomain : MarshalByRefObject, IDisposable
        {
            readonly AdminServer _server = new AdminServer();

            static AdminTraceListener[] Listeners()
            {
                return AdminTraceSessions.Instance.Cast<DictionaryEntry>().Select(e => ((AdminTraceSession)e.Value).Listener).ToArray();
            }

            public void CreateUser(string name, string password)
            {
                AdminServer.CreateUser(name, password);
            }

            /// <summary>Whether each open trace session shows only the administrators' classes.</summary>
            public bool[] TraceSessionFilters()
            {
                return Listeners().Select(l => l.AdminOnlyFilter).ToArray();
            }

            /// <summary>The level the open trace session gives a class.</summary>
            public Raldatro.Trace.TraceLevel TraceLevelOf(string className)
            {
                return Listeners().Single().TraceLevelSettings.GetSetting(Type.GetType(className, true)).Level;
            }

            public void Dispose()
            {
                _server.Dispose();
            }

            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
