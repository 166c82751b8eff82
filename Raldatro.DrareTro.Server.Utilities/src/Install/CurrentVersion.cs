using System;

namespace Raldatro.DrareTro.Server.Utilities.Install {
    public sealed class CurrentVersion {
        public const string VERSION_ZERO = "0.0.0.0";

        public const string DATABASE_VERSION = "24.0.0.0";
        public const string MUC_DATABASE_VERSION = "24.0.0.0";
        public const string PUBSUB_DATABASE_VERSION = "24.0.0.0";
        public const string ARCHIVE_DATABASE_VERSION = "24.0.0.0";

        public const string CONFIG_VERSION = "4.0.0.0";

        /// <summary>
        /// Private so the class serves only as a holder of static values.
        /// </summary>
        private CurrentVersion() {
        }

        /// <summary>
        /// Each string is parsed into a Version once, during static initialization; a malformed
        /// constant would fail there.
        /// </summary>
        private static readonly Version _versionZero = new Version(VERSION_ZERO);
        private static readonly Version _mucdbVersion = new Version(MUC_DATABASE_VERSION);
	private static readonly Version _dbVersion = new Version(DATABASE_VERSION);
        private static readonly Version _configVersion = new Version(CONFIG_VERSION);
	private static readonly Version _pubsubdbVersion = new Version(PUBSUB_DATABASE_VERSION);
	private static readonly Version _archivedbVersion = new Version(ARCHIVE_DATABASE_VERSION);

        public static Version VersionZero {
	    get {
	        return _versionZero;
	    }
        }

	public static Version MUCDatabaseVersion {
	    get {
	        return _mucdbVersion;
	    }
	}

	public static Version PubSubDatabaseVersion {
	    get {
	        return _pubsubdbVersion;
	    }
	}

	public static Version ArchiveDatabaseVersion {
	    get {
	        return _archivedbVersion;
	    }
	}

	public static Version DatabaseVersion {
            get {
                return _dbVersion;
            }
        }

	public static Version ConfigVersion {
            get {
                return _configVersion;
            }
        }
    }
}
