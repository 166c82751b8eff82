/*
 * Runs the final install pages and then sets up TLS certificates. When the pipeline finishes on a
 * fresh install, it adds TLS entries for the XMPP domain and four subdomains and sets
 * server-to-server and registration defaults. Each entry enabled for S2S or C2S then gets a PFX
 * file, made with makecert.exe in a temporary certificate store and exported with a password. Any
 * unexpected exception is shown to the user and reported as false.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Install
{
	public abstract class PostDatabaseInstallPipeline : InstallPipeline
	{
		#region InstallPipeline Members

		public bool Install(InstallOptions options)
		{
			try
			{
				InstallPipeline.InstallPipelineResult result = this.Show(options);
				// Only a Finished result goes on; any other result returns false without touching
				// the configuration.
				if(result == InstallPipeline.InstallPipelineResult.Finished)
				{
					if (options.UpdateType == Utilities.Install.Configuration.UpdateTypeEnum.FreshInstall)
					{
						// For domain "example.com" this adds example.com, pubsub.example.com,
						// conference.example.com, proxy.example.com and users.example.com.
						options.Configuration.TLSConfigs.Add(new TLSConfig(options.Configuration.XMPPDomain));
						options.Configuration.TLSConfigs.Add(new TLSConfig("pubsub."+options.Configuration.XMPPDomain));
						options.Configuration.TLSConfigs.Add(new TLSConfig("conference."+options.Configuration.XMPPDomain));
						options.Configuration.TLSConfigs.Add(new TLSConfig("proxy."+options.Configuration.XMPPDomain));
						options.Configuration.TLSConfigs.Add(new TLSConfig("users."+options.Configuration.XMPPDomain));

						// S2S and certificate checking are switched on unless the domain is
						// "localhost", in any letter case.
						if (!options.Configuration.XMPPDomain.Equals("localhost", StringComparison.InvariantCultureIgnoreCase))
						{
							options.Configuration.S2SEnabled = true;
							options.Configuration.S2SCertificateValidation = true;
						}

						// Open registration and self-service password change are enabled only when
						// DrareTro manages the users.
						if (options.Configuration.UserManager == UserManagerEnum.DrareTro)
						{
							options.Configuration.OpenRegistration = true;
							options.Configuration.OpenRegistrationChangePassword = true;
							options.Configuration.OpenRegistrationRedirect = false;
						}
						else
						{
							options.Configuration.OpenRegistration = false;
							options.Configuration.OpenRegistrationChangePassword = false;
							options.Configuration.OpenRegistrationRedirect = false;
						}
					}
					return WriteCertOptions(options);
				}
				else
					return false;
			}
			catch(Exception exc)
			{
				ErrorHandler.HandleException(exc, "Unexepected error occurred.");
				return false;
			}
		}


		private bool WriteCertOptions(InstallOptions options)
		{
			bool success = true;
			foreach (TLSConfig tlsConfig in options.Configuration.TLSConfigs)
			{
				// The &= operator does not short-circuit, so every entry is processed even after
				// one fails, and the total is false if any entry failed.
				success &= WriteCertOptions(tlsConfig, options);
			}
			return success;
		}

		/// <summary>
		/// A null entry or a null Config counts as success; only entries enabled for S2S or C2S get
		/// a certificate.
		/// </summary>
		private bool WriteCertOptions(TLSConfig config, InstallOptions options)
		{
			if(config == null)
				return true;
			StartTLSConfig tlsConfig = config.Config;
			if(tlsConfig == null)
				return true;
			if(tlsConfig.EnabledForS2S || tlsConfig.EnabledForC2S)
			{
				string certPath = CreateCertificatePath(tlsConfig.Domain, options.InstallDirectory);
				bool freshInstall = (options.UpdateType == Utilities.Install.Configuration.UpdateTypeEnum.FreshInstall);
				//Delete any existing certificates on a fresh install
				bool fileExists = File.Exists(certPath);
				if(fileExists)
				{
					// A fresh install deletes the existing .pfx so a new one is made; an update
					// keeps the existing file and creates nothing.
					if(freshInstall)
					{
						File.Delete(certPath);
						fileExists = false;
					}
				}
				if(!fileExists)
				{
					// A fresh install gets a new random GUID password; an update re-creating a
					// missing file reuses the stored password.
					if(freshInstall) tlsConfig.CertificatePassword = Guid.NewGuid().ToString();
					tlsConfig.CertificateFile = CreateCertificate(tlsConfig.Domain, tlsConfig.CertificatePassword, options.InstallDirectory, config.Overwrite); 
				}
				if(config.CopyToServerDirectory)
				{
					string fileName = Path.GetFileName(tlsConfig.CertificateFile);
					string newDest = Path.Combine(options.InstallDirectory, fileName);
					try
					{
						// Full paths are compared without regard to case so the file is not copied
						// onto itself.
						if(!String.Equals(Path.GetFullPath(tlsConfig.CertificateFile), Path.GetFullPath(newDest), StringComparison.OrdinalIgnoreCase))
							File.Copy(tlsConfig.CertificateFile, newDest, config.Overwrite);
					}
					catch(IOException)
					{
						return false;
					}

				}
			}
			return true;
		}

		private static string CreateCertificatePath(string domain, string extractPath)
		{
			return Path.Combine(extractPath, domain + ".pfx");
		}

		/// <summary>
		/// Returns the existing path unchanged when overwrite is false and the file exists, and
		/// String.Empty when makecert produced no matching certificate. Otherwise it exports the
		/// first match as a password-protected PFX, removes it from the temporary store and writes
		/// it to destFile.
		/// </summary>
		public static string CreateCertificate(string domain, string password, string extractPath, bool overwrite)
		{
			
			string destFile = CreateCertificatePath(domain, extractPath);
			if(!overwrite && File.Exists(destFile))
				return destFile;
			else if(overwrite && File.Exists(destFile))
				File.Delete(destFile);

			// {0} is a double quote, so domain "example.com" gives -n "CN=example.com"; -r makes
			// the certificate self-signed and -pe makes its private key exportable for the PFX
			// export.
			string makeCertExe = String.Format(
				"-r -pe -n {0}CN={1}{0} -ss {2} -sky exchange -sp {0}Microsoft RSA SChannel Cryptographic Provider{0} -sy 12",
				"\"",
				domain,
				"DrareTroTemp");

			string pathToExe = Path.Combine(extractPath, "makecert.exe");
			ProcessStartInfo info = new ProcessStartInfo(pathToExe, makeCertExe);
			info.WindowStyle = ProcessWindowStyle.Hidden;
			Process makeCertProcess = Process.Start(info);
			makeCertProcess.WaitForExit();

		    X509Store store = new X509Store("DrareTroTemp", StoreLocation.CurrentUser);
			store.Open(OpenFlags.ReadWrite);
			try
			{
				// validOnly is false, so the self-signed certificate, which is not chain-trusted,
				// is still found.
				X509Certificate2Collection certs = store.Certificates.Find(
					X509FindType.FindBySubjectName,
					domain,
					false);
				if(certs.Count == 0)
					return String.Empty;

				X509Certificate2 cert = certs[0];
				byte[] rawBytes = cert.Export(X509ContentType.Pfx, password);
				store.Remove(cert);
				File.WriteAllBytes(destFile, rawBytes);
				return destFile;
			}
			finally
			{
				store.Close();
			}

		}
		#endregion

	}
}
