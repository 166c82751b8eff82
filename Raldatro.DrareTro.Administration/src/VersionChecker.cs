using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Version;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// Available version information relating to the server software for
	/// clients connecting via DrareTro.
	/// </summary>
	public class VersionChecker : ConnectedAdminBase
	{
		/// <summary>
		/// As a public const, this value is compiled into calling assemblies, so they must be
		/// rebuilt when it changes.
		/// </summary>
		public const string REQUIRED_VERSION = "3.0.0.0";
		private string _name;
		private string _version;
		private string _os;

		/// <summary>
		/// Name of the server software for DrareTro
		/// </summary>
		public string Name
		{
			get{ return _name;}
		}

		/// <summary>
		/// Version number of the server software for DrareTro
		/// </summary>
		public string Version
		{
			get{ return _version;}
		}

		/// <summary>
		/// Host servers operating system for DrareTro
		/// </summary>
		public string OperatingSystem
		{
			get{ return _os;}
		}

		/// <summary>
		/// The session is handed to ConnectedAdminBase, and this class keeps no reference of its
		/// own.
		/// </summary>
		public VersionChecker(Session connection) : base(connection)
		{
		}

		/// <summary>
		/// Sends request to server for version information.
		/// </summary>
		public void LookupServerVersion()
		{
			VersionResponse response = Cnn.Send(new VersionRequest(new JabberID(Cnn.Domain))) as VersionResponse;
			if (response != null)
			{
				_name = response.Name;
				_version = response.Version;
				_os = response.OS;
			}
		}

		/// <summary>
		/// Asks the server its version; compatible when it is at least REQUIRED_VERSION.
		/// </summary>
		public bool IsServerVersionCompatible(ref string actualVersion)
		{
			LookupServerVersion();
			actualVersion = _version;
			System.Version version;
			return System.Version.TryParse(_version, out version) && version >= new System.Version(REQUIRED_VERSION);
		}
	}
}
