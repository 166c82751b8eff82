/*
 * Base for configuration upgrade steps, each tied to the configuration version it starts from and
 * the one it produces. Update finds the server element under
 * /configuration/DrareTro_Server/server, rejects documents without it, and hands the element to
 * the subclass's UpdateApplyDefaults. CanUpdate picks steps whose FromVersion equals the
 * document's configversion. CompareTo orders steps by FromVersion so they can be sorted into
 * sequence. The static helpers read the version, database provider, connection string and required
 * database version from the same element.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.UserDirectory;

namespace Raldatro.DrareTro.Server.Utilities.Install.Configuration
{
	public abstract class ConfigurationUpdateStep : IComparable
	{
		private Version _fromVersion;
		private Version _toVersion;

		protected ConfigurationUpdateStep(Version fromVer, Version toVer)
		{
			_fromVersion = fromVer;
			_toVersion = toVer;
		}

		public Version FromVersion
		{
			get { return _fromVersion; }
		}

		public Version ToVersion
		{
			get { return _toVersion; }
		}

		/// <summary>
		/// The document is checked and passed on; the subclass changes it in place, and
		/// configversion is not updated here.
		/// </summary>
		public void Update(XmlDocument config)
		{
			XmlElement root = GetConfigRoot(config);
			if (root == null)
			{
				throw new NotSupportedException("The provided configuration xml document is not in a recognized format");
			}

			UpdateApplyDefaults(root);
		}

		/// <summary>
		/// Applies changes before the database step is updated.
		/// </summary>
		/// <param name="root"></param>
		protected abstract void UpdateApplyDefaults(XmlElement root);

		/// <summary>
		/// Ordering uses FromVersion alone and ignores ToVersion. An argument of another type
		/// throws InvalidCastException.
		/// </summary>
		public int CompareTo(object obj)
		{
			ConfigurationUpdateStep other = (ConfigurationUpdateStep)obj;
			return _fromVersion.CompareTo(other._fromVersion);
		}

		public static bool IsValidConfig(XmlDocument config)
		{
			return GetConfigRoot(config) != null;
		}

		public static XmlElement GetConfigRoot(XmlDocument config)
		{
			return (XmlElement)config.SelectSingleNode("/configuration/DrareTro_Server/server");
		}


		public static Version GetConfigVersion(XmlDocument config)
		{
			XmlElement configRoot = GetConfigRoot(config);
			if (configRoot == null)
			{
				throw new ArgumentException("The provided configuration xml document is not in a recognized format");
			}

			// A missing attribute comes back as an empty string and is read as 0.0.0.0.
			string ver = configRoot.GetAttribute("configversion");
			if (ver.Equals(string.Empty))
			{
				ver = "0.0.0.0";
			}
			return new Version(ver);
		}

		public static DBProviderEnum GetCurrentDatabaseProvider(XmlDocument config)
		{
			XmlElement configRoot = GetConfigRoot(config);
			if (configRoot == null)
			{
				throw new ArgumentException("The provided configuration xml document is not in a recognized format");
			}

			// Names are compared lower-cased, so letter case doesn't matter. A missing or
			// unrecognized name falls through to MSSQL2000.
			string providerName = configRoot.GetAttribute("datahelpertypename");

			if (providerName.ToLower() == "Raldatro.DrareTro.Server.ServerCore.DataAccess.SQLServerDataAccessHelper".ToLower())
			{
				return DBProviderEnum.MSSQL2000;
			}
			else if (providerName.ToLower() == "Raldatro.DrareTro.Server.ServerCore.DataAccess.OracleDataAccessHelper".ToLower())
			{
				return DBProviderEnum.Oracle9i10g;
			}
			else if (providerName.ToLower() == "Raldatro.DrareTro.Server.ServerCore.DataAccess.PostgreDataAccessHelper".ToLower())
			{
				return DBProviderEnum.PostgreSQL;
			}
			else if (providerName.ToLower() == "Raldatro.DrareTro.Server.ServerCore.DataAccess.MySQLDataAccessHelper".ToLower())
			{
				return DBProviderEnum.MySQL;
			}

			return DBProviderEnum.MSSQL2000;
		}

		public static string GetDatabaseConnectionString(XmlDocument config)
		{
			XmlElement configRoot = GetConfigRoot(config);
			if (configRoot == null)
			{
				throw new ArgumentException("The provided configuration xml document is not in a recognized format");
			}

			return configRoot.GetAttribute("connectionstring");
		}

		public static Version GetRequiredDatabaseVersion(XmlDocument config)
		{
			XmlElement configRoot = GetConfigRoot(config);
			if (configRoot == null)
			{
				throw new ArgumentException("The provided configuration xml document is not in a recognized format");
			}

			string ver = configRoot.GetAttribute("requireddatabaseversion");
			if (ver.Equals(string.Empty))
			{
				ver = "0.0.0.0";
			}
			return new Version(ver);
		}


		/// <summary>
		/// Version equality compares all four parts, and unset parts count as -1. A configversion
		/// of "2.3" therefore doesn't match new Version(2, 3, 0, 0).
		/// </summary>
		public bool CanUpdate(XmlDocument config)
		{
			if (GetConfigVersion(config).Equals(_fromVersion))
			{
				return true;
			}
			return false;
		}
	}
}
