using System;
using Raldatro.DrareTro.Core;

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
		}

		public bool IsServerVersionCompatible(ref string actualVersion)
		{
			return false;
		}
	}
}
