// Stand-in for makecert.exe -r -pe -n "CN=<name>" -ss <store>: openssl makes a self-signed RSA certificate and key (again while a key number starts with a zero byte, which Mono's key store loses), put with its key into Mono's store for the current user.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

static class Program
{
	static int Main(string[] args)
	{
		string subject = args[Array.IndexOf(args, "-n") + 1];
		string store = args[Array.IndexOf(args, "-ss") + 1];
		string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		try
		{
			string key = Path.Combine(dir, "key.pem"), cer = Path.Combine(dir, "cert.pem"), pfx = Path.Combine(dir, "cert.pfx");
			X509Certificate2 cert;
			RSAParameters numbers;
			do
			{
				OpenSsl(string.Format("genpkey -algorithm RSA -pkeyopt rsa_keygen_bits:2048 -quiet -out '{0}'", key));
				OpenSsl(string.Format("req -x509 -new -key '{0}' -days 3650 -subj '/{1}' -out '{2}'", key, subject, cer));
				OpenSsl(string.Format("pkcs12 -export -inkey '{0}' -in '{1}' -out '{2}' -passout pass: -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1", key, cer, pfx));
				cert = new X509Certificate2(pfx, "", X509KeyStorageFlags.Exportable);
				numbers = ((RSA)cert.PrivateKey).ExportParameters(true);
			}
			while (new[] { numbers.D, numbers.P, numbers.Q, numbers.DP, numbers.DQ, numbers.InverseQ }.Any(n => n[0] == 0));
			Mono.Security.X509.X509Certificate monoCert = new Mono.Security.X509.X509Certificate(cert.RawData);
			monoCert.RSA = (RSA)cert.PrivateKey;
			Mono.Security.X509.X509StoreManager.CurrentUser.Open(store, true).Import(monoCert);
			Console.WriteLine("Succeeded");
			return 0;
		}
		finally
		{
			Directory.Delete(dir, true);
		}
	}

	static void OpenSsl(string arguments)
	{
		ProcessStartInfo info = new ProcessStartInfo("openssl", arguments);
		info.UseShellExecute = false;
		using (Process process = Process.Start(info))
		{
			process.WaitForExit();
			if (process.ExitCode != 0)
				throw new InvalidOperationException("openssl " + arguments.Split(' ')[0] + " failed");
		}
	}
}
