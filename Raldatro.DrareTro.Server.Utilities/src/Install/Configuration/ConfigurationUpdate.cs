/*
 * Finds an existing server configuration, asks the user whether to reuse it, backs it up, and
 * otherwise starts from a skeleton file; it then runs the chain of configuration update steps. The
 * constructor registers the steps and calls Load, which sets the config document, the original
 * config and database versions, the update type and the connection string. Callers then read
 * UpdateType and the other properties and call Update, which applies the steps from the original
 * version onward and saves to the install directory. The config location comes from the registry,
 * falling back to a fixed path under Program Files, and PersistConfigPath writes the new path
 * back.
 */
using System;
using System.IO;
using System.Xml;
using System.Security;
using Microsoft.Win32;
using Raldatro.DrareTro.Server.Utilities;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using System.Security.Principal;

namespace Raldatro.DrareTro.Server.Utilities.Install.Configuration
{
	public class ConfigurationUpdate
	{
		#region	Old Registry Constants
		private const string ROOT_SERVER_KEY = @"Software\Raldatro\DrareTro Server";
		/// <summary>
		/// The current key is tried first and the legacy key only when the current one is absent;
		/// PersistConfigPath writes only to the current key.
		/// </summary>
		private const string LEGACY_ROOT_SERVER_KEY = @"Software\Mividor\DrareTro Server";
		
		private const string SETTING_CONFIG_PATH = "ConfigPath";
		#endregion

		/// <summary>
		/// This fallback is used when neither registry key exists or when the key found has no
		/// ConfigPath value.
		/// </summary>
		private static string ORIGINAL_CONFIG_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Raldatro\DrareTro Server 2007\Configuration.xml");
		private const string CONFIG_FILE_NAME = @"Configuration.xml";

		private Version _originalVersion;
		private Version _originalDatabaseVersion;
		private XmlDocument _config;
		private bool _configWasBackedUp;
		private UpdateTypeEnum _updateType;
		/// <summary>
		/// Steps are added in the constructor, and Update runs them in list order from the starting
		/// index to the end.
		/// </summary>
		private ConfigurationUpdateStepCollection _updateChain = new ConfigurationUpdateStepCollection();

		private string _configDirectory = string.Empty;
		private string _configPath = string.Empty;
		private string _backedUpConfigPath = string.Empty;
		
		private string _connectionString = string.Empty;

		/// <summary>
		/// Construction does all the file work: Load may show a prompt, copy files or throw, so
		/// creating this object has effects on disk.
		/// </summary>
		public ConfigurationUpdate(string configFileDirectory, bool forceReconfigure)
		{
			_updateChain.Add(new Configuration0To1());
			_updateChain.Add(new Configuration1To2());
            _updateChain.Add(new Configuration2to3());
            _updateChain.Add(new Configuration3to4());

			_configDirectory = configFileDirectory;
			_configPath = Path.Combine(_configDirectory, CONFIG_FILE_NAME);

			Load(forceReconfigure);
		}

		#region Public Properties
		public UpdateTypeEnum UpdateType
		{
			get { return _updateType; }
		}

		private UpdateTypeEnum GetUpdateType()
		{
			if (!IsLatestConfiguration())
			{
				// Two checks give four outcomes; for example, an old config version with a current
				// database version yields ConfigUpdateRequired, and both current yields ReInstall.
				return !IsLatestRequiredDBVersion() ? UpdateTypeEnum.ConfigAndDatabaseUpdateRequired : UpdateTypeEnum.ConfigUpdateRequired;
			}
			else
			{
				return !IsLatestRequiredDBVersion() ? UpdateTypeEnum.DatabaseUpdateRequired : UpdateTypeEnum.ReInstall;

			}
		}

		public bool IsLatestConfiguration()
		{
			// This tests equality, not ordering, so a version that differs in either direction
			// counts as not latest.
			return _originalVersion.Equals(CurrentVersion.ConfigVersion);
		}
		public bool IsLatestRequiredDBVersion()
		{
			return _originalDatabaseVersion.Equals(CurrentVersion.DatabaseVersion);
		}
		public string ConnectionString
		{
			get { return _connectionString; }
		}
		public string CurrentConfigPath
		{
			get { return _configPath; }
		}

		public string OriginalConfigPath
		{
			get
			{
				string originalPath = ORIGINAL_CONFIG_PATH;
				// OpenSubKey opens the key read-only and returns null when it is absent, which
				// leads to the legacy lookup.
				RegistryKey key = Registry.LocalMachine.OpenSubKey(ROOT_SERVER_KEY);

				if (key == null)
					key = Registry.LocalMachine.OpenSubKey(LEGACY_ROOT_SERVER_KEY);

				if (key != null)
				{
					try
					{
						// The default argument covers a key that has no ConfigPath value, and the
						// finally block closes the key even if reading it throws.
						originalPath = Convert.ToString(key.GetValue(SETTING_CONFIG_PATH, ORIGINAL_CONFIG_PATH));
					}
					finally
					{
						key.Close();
					}
				}
				return originalPath;
			}
		}

		public void PersistConfigPath()
		{
			// The key is opened writable; when it is absent, CreateSubKey creates it along with
			// any missing parent keys.
			RegistryKey key = Registry.LocalMachine.OpenSubKey(ROOT_SERVER_KEY, true);
			try
			{
				//	If key does not exist, create a key to force creation of hive
				if (key == null)
				{
					key = Registry.LocalMachine.CreateSubKey(ROOT_SERVER_KEY);
				}
				key.SetValue(SETTING_CONFIG_PATH, _configPath);
			}
			finally
			{
				if (key != null)
					key.Close();
			}
		}

		public Version OriginalConfigVersion
		{
			get { return _originalVersion; }
		}
		public Version OriginalDatabaseRequiredVersion
		{
			get { return _originalDatabaseVersion; }
		}
		public XmlDocument Configuration
		{
			get { return _config; }
		}
		public string BackedUpConfigPath
		{
			get { return _backedUpConfigPath; }
		}
		public bool ConfigWasBackedUp
		{
			get { return _configWasBackedUp; }
		}
		#endregion

		private void Load(bool forceReconfigure)
		{
			// forceReconfigure true on entry skips the prompt and reuses the file; otherwise it is
			// replaced by the user's answer, with Yes meaning reuse.
			string originalPath = OriginalConfigPath;
			bool forceFreshInstall = true;

			// With no file at the original path, there is no prompt and no backup, and a fresh
			// install follows.
			if (File.Exists(originalPath))
			{
				//prompt to reuse existing configuration if not forcing a new configuration
				if (!forceReconfigure)
				{
					UserMessageResult result = Program.Toolkit.ShowMessage(
						string.Format("An existing DrareTro Server configuration file was found at '{0}'. Would you like to use this configuration?{1}{1}Click 'Yes' to use the existing configuration or 'No' to discard.",
						originalPath,
						Environment.NewLine),
						"Re-use Existing Configuration?",
						UserMessageOptions.YesNo,
						UserMessageSymbol.Question);

					forceReconfigure = (result == UserMessageResult.Yes);
				}
				//	load original config and dab by default for update
				if (forceReconfigure)
				{
					#region	Load Config
					XmlDocument existingConfig = new XmlDocument();
					existingConfig.Load(originalPath);

					// An unrecognised document throws before any state is set or any backup is
					// made.
					if (ConfigurationUpdateStep.IsValidConfig(existingConfig))
						_config = existingConfig;
					else
						throw new ArgumentException("The provided configuration xml document is not in a recognized format");

					// These reads need _config to be set already, and GetUpdateType then compares
					// the two versions with CurrentVersion.
					_originalVersion = ConfigurationUpdateStep.GetConfigVersion(_config);
					_originalDatabaseVersion = ConfigurationUpdateStep.GetRequiredDatabaseVersion(_config);
					_updateType = GetUpdateType();
					_connectionString = ConfigurationUpdateStep.GetDatabaseConnectionString(_config);

					forceFreshInstall = false;
					#endregion
				}
				//	if existing config found, backup anyway
				#region Backup Existing Config
				string configPathBackup = Path.Combine(_configDirectory, "Configuration-" + DateTime.Now.ToString("MM.dd.yyyy.hh.mm.ss") + ".xml");
				// The copy goes into _configDirectory, named with a
				// month.day.year.hour.minute.second stamp whose hour is on a 12-hour clock. It is
				// made whether or not the user chose to reuse the file.
				File.Copy(originalPath, configPathBackup, true);
				_configWasBackedUp = true;
				_backedUpConfigPath = configPathBackup;
				#endregion
			}

			//	create new installation
			if (forceFreshInstall)
			{
				#region	Create Brand New Configuration

				_configWasBackedUp = false;
				_backedUpConfigPath = string.Empty;

				_updateType = UpdateTypeEnum.FreshInstall;

				string configStubPath = Path.Combine(_configDirectory, "Configuration.Skeleton.xml");

				FileInfo configFile = new FileInfo(_configPath);
				// File.Copy with overwrite throws on a read-only target, so the read-only flag is
				// cleared first.
				if (configFile.Exists && (configFile.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					configFile.Attributes = configFile.Attributes & ~FileAttributes.ReadOnly;
				}

				// Configuration.Skeleton.xml must exist in the same directory; the fresh config is
				// that skeleton copied over Configuration.xml.
				File.Copy(configStubPath, _configPath, true);

				XmlDocument config = new XmlDocument();
				config.Load(_configPath);
				_config = config;
				// The skeleton is treated as already current, so Update looks up the chain from
				// CurrentVersion.ConfigVersion rather than from an old version.
				_originalVersion = CurrentVersion.ConfigVersion;
				_originalDatabaseVersion = CurrentVersion.DatabaseVersion;
				#endregion
			}
		}

		public XmlDocument Update()
		{
			int idx = 0;
			if (_originalVersion == null)
			{
				// A null original version means no step runs and the document is returned without
				// being saved.
				idx = -1;
			}
			else
			{
				idx = _updateChain.GetStartingIndex(_originalVersion);
			}

			// When no starting step is found, the file on disk is left untouched.
			if (idx != -1)
			{
				for (int i = idx; i < _updateChain.Count; i++)
				{
					ConfigurationUpdateStep step = _updateChain[i];
					// All steps edit the same document, so each one sees the output of the step
					// before it.
					step.Update(_config);
				}
				// The result is saved to _configPath in the install directory, which may differ
				// from the original path the config was loaded from.
				_config.Save(_configPath);
			}

			return _config;
		}

	}
}
