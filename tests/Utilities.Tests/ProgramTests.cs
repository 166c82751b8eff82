using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Raldatro.DrareTro.Server.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true, MaxParallelThreads = 1)]

namespace Utilities.Tests
{
    [Collection("Program")]
    public class ProgramTests
    {
        /// <summary>
        /// Console.Out is swapped to capture output and restored in finally even if Main throws.
        /// Because the console is process-wide, these tests run one at a time.
        /// </summary>
        internal static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Program.Main(args);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void NoArgumentsPrintsUsage()
        {
            string output = Run();
            Assert.StartsWith("DrareTroUtilities.exe [command] [args]", output);
            Assert.Contains("gencert [domain]", output);
        }

        [Fact]
        public void HelpLoadsTheFormsToolkitAndPrintsUsage()
        {
            string output = Run("help");
            Assert.Contains("postinstall [path] [embedded|external]", output);
            Assert.DoesNotContain("error", output);
        }

        [Fact]
        public void GenCertWritesAPfxThatOpensWithThePrintedPasswordEachRun()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // gencert writes the pfx into the current directory, which is where it is opened
            // below.
            Environment.CurrentDirectory = dir;
            // The second run finds the first run's file. It must still leave a pfx that opens with
            // the password newly printed.
            foreach (int run in new[] { 1, 2 })
            {
                string output = Run("gencert", "xmpp.test.local");
                string password = Regex.Match(output, "Password: '([^']+)'").Groups[1].Value;
                X509Certificate2 cert = new X509Certificate2(Path.Combine(dir, "xmpp.test.local.pfx"), password);
                Assert.True(cert.HasPrivateKey);
                Assert.Equal("CN=xmpp.test.local", cert.Subject);
            }
        }
    }
}
