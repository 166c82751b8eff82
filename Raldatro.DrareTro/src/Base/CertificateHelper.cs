using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.IO;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for CertificateHelper.
	/// </summary>
	[Traceable (TraceLevel.Verbose)]
	public class CertificateHelper
	{

		#region Statics
		/// <summary>
		/// Static hashtable of stored certificates we should store a copy of all certificate objects in here so we don't have to bother creating them again if
		/// we need to look them up
		/// </summary>
		private static Hashtable _storedCerts = Hashtable.Synchronized(new Hashtable());
		#endregion
		/// <summary>
		/// Attempts to create a certificate from a file.
		/// </summary>
		/// <returns>an X509Certificate on success</returns>
		public static X509Certificate2 CreateCertificateFromFile(string path, string password) 
		{
			if (path == null)
				throw new ArgumentNullException("path");
			
			// A null password is treated as empty, so null and empty share one cache key.
			if (password == null)
				password = String.Empty;

			// The key is the path with the password appended, so different path and password pairs
			// can map to the same key.
			string key = path + password;
			// Nothing in this method writes to the cache, so this lookup only hits entries stored
			// elsewhere.
			if(_storedCerts.Contains(key))
				return (X509Certificate2)_storedCerts[key];

			if (File.Exists(path) == false)
				throw new FileNotFoundException(String.Format("No certificate file found at '{0}'.", path));

			// The file type is chosen by extension alone, ignoring case; the file contents are not
			// inspected.
			string ext = Path.GetExtension(path).ToLower();
			switch (ext) 
			{
				case ".pfx" :
				case ".p12" :
				case ".pem" :
				case ".cer" :
					return new X509Certificate2(path, password);
				default :
					throw new UnsupportedCertificateTypeException();
			}
		}

		private static X509Store GetOpenCertStore()
		{
			X509Store store = null;

			try
			{
				store = new X509Store("DrareTro Certs", StoreLocation.LocalMachine);
				// If the LocalMachine store cannot be opened, the CurrentUser store is tried; an
				// exception there propagates.
				store.Open(OpenFlags.MaxAllowed);
			}
			catch
			{
				//if we were unable to load the Local Machine store then we attempt to laad the Current User store
				store = new X509Store("DrareTro Certs", StoreLocation.CurrentUser);
				store.Open(OpenFlags.MaxAllowed);
			}
			return store;
		}
	}
}
