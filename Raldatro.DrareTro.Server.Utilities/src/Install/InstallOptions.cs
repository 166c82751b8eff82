/*
 * Carries every choice the installer makes: update type, install directory, embedded database
 * flag, the versions found before the update, and the database and configuration options built
 * from one XML document. It is marked serializable and can be turned into a byte array and back,
 * with BinaryFormatter, so the whole set can be stored and restored.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Install
{
	[Serializable]
	public class InstallOptions
	{
		public const string KEY = "InstallOptions";

		private DatabaseInstallOptions _database;
		private ConfigurationInstallOptions _config;
		private Version _originalVersion;
		private Version _originalDBVersion;
		/// <summary>
		/// Determines whether embedded database should be installed.
		/// </summary>
		private bool _embeddedDB = false;
		private UpdateTypeEnum _updateType = UpdateTypeEnum.FreshInstall;
		private string _installDirectory = String.Empty;
		private bool _reconfigure = true;

		#region Public interface

		/// <summary>
		/// Leaves the database and configuration options null and the install directory empty.
		/// </summary>
		public InstallOptions()
		{
		}

		public InstallOptions(UpdateTypeEnum uType
			, XmlDocument config
			, string installPath
			, bool embeddedDb
			, Version originalVersion, Version originalDBVersion)
		{
			_embeddedDB = embeddedDb;
			_installDirectory = installPath;
			_updateType = uType;
			_originalVersion = originalVersion;
			_originalDBVersion = originalDBVersion;

			// Reads InstallDirectory through the property, so _installDirectory has to be assigned
			// before this line.
			_database = new DatabaseInstallOptions(config, _embeddedDB, this.InstallDirectory);
			_config = new ConfigurationInstallOptions(config);
		}

		/// <summary>
		/// Writes the object graph with a Persistence context, full type information for every
		/// member and full assembly names, then returns the bytes; the stream is closed in finally
		/// even when serialization throws.
		/// </summary>
		public byte[] Serialize()
		{
			MemoryStream stream = new MemoryStream();
			try
			{
				StreamingContext context = new StreamingContext(StreamingContextStates.Persistence);
				BinaryFormatter formatter = null;
				formatter = new BinaryFormatter(null, context);
				formatter.TypeFormat = FormatterTypeStyle.TypesAlways;
				formatter.AssemblyFormat = FormatterAssemblyStyle.Full;
				formatter.Serialize(stream, this);
				return stream.ToArray();
			}
			finally
			{
				stream.Close();
			}
		}

		/// <summary>
		/// Copies the bytes into a stream sized to the data and rewinds it to the start, because
		/// Write leaves the position at the end; a null array throws when data.Length is read.
		/// </summary>
		public static InstallOptions DeSerialize(byte[] data)
		{
			MemoryStream stream = new MemoryStream(data.Length);
			try
			{
				stream.Write(data, 0 , data.Length);
				stream.Seek(0, SeekOrigin.Begin);
				BinaryFormatter formatter = new BinaryFormatter();
				return (InstallOptions)formatter.Deserialize(stream);
			}
			finally
			{
				stream.Close();
			}
		}

		#endregion

		#region Properties

		public bool EmbeddedDB
		{
			get{return _embeddedDB;}
			set{_embeddedDB = value;}
		}

		public bool Reconfigure
		{
			get{return _reconfigure;}
			set{_reconfigure = value;}
		}

		public Version OriginalConfigVersion
		{
			get{return _originalVersion;}
		}

		public Version OriginalDatabaseVersion
		{
			get{return _originalDBVersion;}
		}

		public DatabaseInstallOptions Database
		{
			get{return _database;}
		}

		public ConfigurationInstallOptions Configuration
		{
			get{return _config;}
		}

		public UpdateTypeEnum UpdateType
		{
			get{return _updateType;}
		}

		public string InstallDirectory
		{
			get{return _installDirectory;}
		}
		#endregion
	}
}
