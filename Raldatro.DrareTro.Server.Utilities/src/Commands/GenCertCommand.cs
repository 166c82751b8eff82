/*
 * Generates a certificate for the given domain in the current working directory, with a fresh GUID
 * string as its password, then prints the domain, the returned path and that password to the
 * console.
 */
using System;
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Commands
{
    public class GenCertCommand
    {
        public void Run(string domain)
        {
            string password = Guid.NewGuid().ToString();
            string certPath = PostDatabaseInstallPipeline.CreateCertificate(
                domain, password, Environment.CurrentDirectory, true);

            Console.WriteLine("Certificate generated successfully");
            Console.WriteLine(string.Format("Domain '{0}'.", domain));
            Console.WriteLine(string.Format("Path: '{0}'.", certPath));
            Console.WriteLine(string.Format("Password: '{0}'.", password));
        }
    }
}
