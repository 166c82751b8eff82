/*
 * Holds the server's settings in memory. The constructor adds new BaseConfig and GatewaysConfig
 * objects, and field initializers supply every other default. Most properties are plain get/set
 * pairs without range or format checks. Two groups of setters do more. Enabling the trace log
 * builds a FileTraceListener from TracePath and TraceLogLevel on first use, so those two must be
 * set before it. Either cache-expiration setter passes both lifetimes and the config file path to
 * UserManager. The TLS table, certificate list, validation options and compression settings have
 * getters only, so they can change only in place through the returned objects.
 */
using System;
using System.Collections;

using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

using Raldatro.DrareTro.Base.Configuration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.Trace;

using System.Collections.Generic;
using System.Security.Cryptography;
using Raldatro.DrareTro.Server;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using System.Threading;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
    [Traceable(TraceLevel.Verbose)]
    public class ServerCoreConfig
    {
        /// <summary>
        /// Both objects are created in the constructor rather than by initializers. Their setters
        /// accept any value, including null, and nothing here recreates them afterwards.
        /// </summary>
        private BaseConfig _baseConfig;
        private GatewaysConfig _gatewaysConfig;
        /// <summary>
        /// Keep-alives and the trace log both start disabled. Enabling the trace log has side
        /// effects in its setter; enabling keep-alives only stores the flag.
        /// </summary>
        private bool _enableServerKeepAlives = false;
        private bool _enableTraceLog = false;
        private FileTraceListener _fileTraceListener = null;
        /// <summary>
        /// The assembly file name, the fully qualified type name and the version label are kept as
        /// plain strings. Nothing in this class loads the assembly, resolves the type or checks
        /// that the version matches it.
        /// </summary>
        private string _dataHelperAssembly = "Raldatro.DrareTro.Server.ServerCore.dll";
        private string _dataHelperType = "Raldatro.DrareTro.Server.ServerCore.DataAccess.SQLServerDataAccessHelper";
        private string _dataHelperTypeVersion = "MSSQLServer2000";
        /// <summary>
        /// The main and archive connection strings start identical, naming the same catalog on the
        /// local host with Windows integrated security. The admin string differs only in its
        /// catalog, master.
        /// </summary>
        private string _connectionString = "Integrated Security=SSPI;Initial Catalog=DraretroDB;Data Source=localhost";
        private string _archiveConnectionString = "Integrated Security=SSPI;Initial Catalog=DraretroDB;Data Source=localhost";
        private string _adminConnectionString = "Integrated Security=SSPI;Initial Catalog=master;Data Source=localhost";
        private string _translateType = String.Empty;

        /// <summary>
        /// Each of the three connection limits has a behavior field and a redirect-target field,
        /// paired by name.
        /// </summary>
        public const string REJECT = "reject";
        public const string REDIRECT = "redirect";
        public const int DefaultRequestTimeoutSeconds = 120;

        /// <summary>
        /// Starts at 120 seconds. The RequestTimeoutSeconds setter stores any int, including zero
        /// or a negative value.
        /// </summary>
        private int _requestTimeoutSeconds = ServerCoreConfig.DefaultRequestTimeoutSeconds;
        /// <summary>
        /// Computed once, when the config object is created. For example, 8 logical processors give
        /// 32 threads.
        /// </summary>
        private int _processingThreads = ServerCoreConfig.GetDefaultProcessingThreads();
        /// <summary>
        /// Read from Environment.MachineName when the object is built. A config created on one host
        /// keeps that host's name until ServerName is assigned.
        /// </summary>
        private string _serverName = System.Environment.MachineName;
        private string _serverDescription = "DrareTro Server";
        /// <summary>
        /// Both the server name and the server JID default to the machine name, but they are
        /// separate fields; changing ServerName does not update ServerJabberID.
        /// </summary>
        private JabberID _serverJID = new JabberID(System.Environment.MachineName);
        private string _clusterName = "DefaultCluster";

        /// <summary>
        /// The two roster flags default to true and are independent. Nothing here stops both from
        /// being set to false.
        /// </summary>
        private bool _allowManagedRosters = true;
        private bool _allowUnManagedRosters = true;

        /// <summary>
        /// Keep-alive interval, presumably in milliseconds: 30000 would be 30 seconds.
        /// </summary>
        private int _keepAliveFrequency = 30000;

        /// <summary>
        /// -1 is the initial value for all three connection limits.
        /// </summary>
        private int _maxInboundConnections = -1;
        private int _maxConnectedClients = -1;
        private int _maxConnectedServers = -1;

        /// <summary>
        /// Both versions are dotted four-part strings stored as text; this class never parses or
        /// compares them.
        /// </summary>
        private string _requiredDatabaseVersion = "24.0.0.0";
        private string _configVersion = "4.0.0.0";

        /// <summary>
        /// Exceeded-behavior values are plain strings and the setters do not validate them. The
        /// REJECT and REDIRECT constants are the values named here.
        /// </summary>
        private string _inboundConnectionsExceededBehavior = REJECT;
        private string _maxConnectedClientsExceededBehavior = REJECT;
        private string _maxConnectedServersExceededBehavior = REJECT;

        /// <summary>
        /// The redirect targets start empty and stay empty until set, even if a behavior is changed
        /// to REDIRECT.
        /// </summary>
        private string _inboundConnectionRedirectTarget = String.Empty;
        private string _clientConnectionRedirectTarget = String.Empty;
        private string _serverConnectionRedirectTarget = String.Empty;

        /// <summary>
        /// These domains apply only until Domains is assigned. The setter stores the caller's array
        /// reference without copying it.
        /// </summary>
        private DomainProperties[] _domains = new DomainProperties[] {
            new DomainProperties ("host1.example"), 
            new DomainProperties("host2.example"), 
            new DomainProperties("localhost") 
        };

        private ReaderWriterLock _readWriteLock = new ReaderWriterLock();
        /// <summary>
        /// A non-generic Hashtable, so keys and values are stored as object. Nothing in this class
        /// constrains what is put in it.
        /// </summary>
        private Hashtable _tlsConfigsByDomain = new Hashtable();

        /// <summary>
        /// The validation options, compression settings and certificate list are created with the
        /// object and have no setters. Replacing them is not possible, only changing their
        /// contents.
        /// </summary>
        private PacketValidationOptions _validationOptions = new PacketValidationOptions();

        /// <summary>
        /// Both cache lifetimes default to one millisecond.
        /// </summary>
        private TimeSpan _userCacheExpiration = new TimeSpan(0, 0, 0, 0, 1);
        private TimeSpan _roleCacheExpiration = new TimeSpan(0, 0, 0, 0, 1);

        /// <summary>
        /// These two values matter only at the moment EnableTraceLog first builds the listener. For
        /// example, setting TracePath to another file after enabling leaves the listener writing to
        /// trace.log.
        /// </summary>
        private FileTraceListener.FileTraceLevel _traceLogLevel = FileTraceListener.FileTraceLevel.Error;

        private string _tracePath = "trace.log";


        /// <summary>
        /// The config file path is resolved next to the executing assembly, not relative to the
        /// working directory.
        /// </summary>
        private string _configFilepath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                                ("Configuration.xml"));

        private CompressionConfig _compression = CompressionConfig.GetDefaultConfig();

        private List<CertificateConfig> _certificates = new List<CertificateConfig>();

        /// <summary>
        /// Field initializers run before this body. So when BaseConfig and GatewaysConfig are
        /// created, every other default is already set, including the processor-based thread count
        /// and the config file path.
        /// </summary>
        public ServerCoreConfig()
        {
            _baseConfig = new BaseConfig();
            _gatewaysConfig = new GatewaysConfig();
        }

        /// <summary>
        /// Default 4 Processing Threads Per Processor
        /// </summary>
        /// <returns></returns>
        public static int GetDefaultProcessingThreads()
        {
            // Four threads per logical processor reported by Environment.ProcessorCount.
            return Environment.ProcessorCount * 4;
        }

        /// <summary>
        /// If not null, this will be used as the Trace Listener.
        /// </summary>
        public FileTraceListener TraceLogListener
        {
            get
            {
                return _fileTraceListener;
            }
            set
            {
                // A listener assigned here before EnableTraceLog is set to true is kept, and no
                // listener is built from TracePath. Assigning null lets the next enable build a
                // new one.
                _fileTraceListener = value;
            }
        }


        /// <summary>
        /// Enable Trace Log
        /// </summary>
        public bool EnableTraceLog
        {
            get
            {
                return _enableTraceLog;
            }
            set
            {
                // The flag is stored before the listener is built. If the FileTraceListener
                // constructor throws, EnableTraceLog still reads true while no listener exists.
                _enableTraceLog = value;
                // The listener is created only on the first enable, with the TracePath and
                // TraceLogLevel in effect at that moment. Set those two first, because changing
                // them later does not touch an existing listener. Disabling does not remove the
                // listener either.
                if (value && _fileTraceListener == null)
                {
                    // TracePath is passed to the listener exactly as stored; this class does not
                    // combine it with the config file's directory.
                    FileTraceListener fileTraceListener = new FileTraceListener(TracePath);
                    fileTraceListener.GlobalTraceLevel = TraceLogLevel;
                    // The field is assigned only after the level is set, so a failure while
                    // setting the level leaves _fileTraceListener null.
                    _fileTraceListener = fileTraceListener;
                }
            }
        }

        public FileTraceListener.FileTraceLevel TraceLogLevel
        {
            get
            {
                return _traceLogLevel;
            }
            set
            {
                _traceLogLevel = value;
            }
        }

        public string TracePath
        {
            get
            {
                return _tracePath;
            }
            set
            {
                _tracePath = value;
            }
        }

        public TimeSpan UserCacheExpiration
        {
            get
            {
                return _userCacheExpiration;
            }
            set
            {
                _userCacheExpiration = value;
                // Each assignment pushes both expirations to UserManager at once, so setting the
                // user and role values one after the other calls it twice, and the first call
                // passes the old value for the other one.
                UserManager.SetExpirations(_userCacheExpiration, _roleCacheExpiration, this._configFilepath);
            }
        }

        public TimeSpan RoleCacheExpiration
        {
            get
            {
                return _roleCacheExpiration;
            }
            set
            {
                _roleCacheExpiration = value;
                // The path passed along is _configFilepath. No member of this class reassigns it,
                // so UserManager always receives the Configuration.xml beside the executing
                // assembly.
                UserManager.SetExpirations(_userCacheExpiration, _roleCacheExpiration, this._configFilepath);
            }
        }

        public string Translator
        {
            get
            {
                return this._translateType;
            }
            set
            {
                // Any string, including null, is stored; the empty default is returned unchanged
                // until then.
                _translateType = value;
            }
        }

        public string ConfigVersion
        {
            get
            {
                return _configVersion;
            }
            set
            {
                // Null is rejected for the version and data-helper names, but the connection
                // strings and most other string settings accept null without a check.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _configVersion = value;
            }
        }

        public string DataHelperTypeName
        {
            get
            {
                return _dataHelperType;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _dataHelperType = value;
            }
        }

        public string DataHelperTypeVersion
        {
            get
            {
                return _dataHelperTypeVersion;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _dataHelperTypeVersion = value;
            }
        }

        public string DataHelperAssembly
        {
            get
            {
                return _dataHelperAssembly;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _dataHelperAssembly = value;
            }
        }

        public string ConnectionString
        {
            get
            {
                return _connectionString;
            }
            set
            {
                // The string is stored as given, with no null check or format validation. A bad
                // value surfaces only where a connection is later opened from it.
                _connectionString = value;
            }
        }

        public string ArchiveConnectionString
        {
            get
            {
                return _archiveConnectionString;
            }
            set
            {
                _archiveConnectionString = value;
            }
        }

        public string AdminConnectionString
        {
            get
            {
                return _adminConnectionString;
            }
            set
            {
                _adminConnectionString = value;
            }
        }

        public PacketValidationOptions ValidationOptions
        {
            get
            {
                return _validationOptions;
            }
        }

        public Hashtable TLSConfigsByDomain
        {
            get
            {
                // The same Hashtable instance is returned every time, so callers change this
                // config's contents directly.
                return _tlsConfigsByDomain;
            }
        }

        public CompressionConfig Compression
        {
            get
            {
                return _compression;
            }
        }

        #region cluster configuration

        #region management roster settings

        public string ClusterName
        {
            get
            {
                return _clusterName;
            }
            set
            {
                _clusterName = value;
            }
        }

        public bool AllowManagedRosters
        {
            get
            {
                return _allowManagedRosters;
            }
            set
            {
                _allowManagedRosters = value;
            }
        }

        public bool AllowUnManagedRosters
        {
            get
            {
                return _allowUnManagedRosters;
            }
            set
            {
                _allowUnManagedRosters = value;
            }
        }

        #endregion management roster settings

        #endregion cluster configuration

        #region server configuration

        /// <summary>
        /// Whether to send keep-alive pings between servers.
        /// </summary>
        public bool EnableServerKeepAlives
        {
            get
            {
                return _enableServerKeepAlives;
            }
            set
            {
                _enableServerKeepAlives = value;
            }
        }

        public int KeepAliveFrequency
        {
            get
            {
                return _keepAliveFrequency;
            }
            set
            {
                // The frequency is stored independently of EnableServerKeepAlives, so a value set
                // while keep-alives are disabled is kept. Any int is accepted, including zero.
                _keepAliveFrequency = value;
            }
        }

        public GatewaysConfig GatewaysConfig
        {
            get
            {
                return _gatewaysConfig;
            }
            set
            {
                // Replacing this object discards the one the constructor made. Null is accepted,
                // and any reader of GatewaysConfig then gets null.
                _gatewaysConfig = value;
            }
        }

        public BaseConfig BaseConfig
        {
            get
            {
                return _baseConfig;
            }
            set
            {
                _baseConfig = value;
            }
        }

        public string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                _serverName = value;
            }
        }

        public string ServerDescription
        {
            get
            {
                return _serverDescription;
            }
            set
            {
                _serverDescription = value;
            }
        }

        public JabberID ServerJabberID
        {
            get
            {
                return _serverJID;
            }
            set
            {
                _serverJID = value;
            }
        }

        public DomainProperties[] Domains
        {
            get
            {
                return _domains;
            }
            set
            {
                _domains = value;
            }
        }

        public int MaxConnectedClients
        {
            get
            {
                return _maxConnectedClients;
            }
            set
            {
                // Any int is stored. Assigning -1 restores the initial value, and other negatives
                // are not rejected.
                _maxConnectedClients = value;
            }
        }

        public int MaxConnectedServers
        {
            get
            {
                return _maxConnectedServers;
            }
            set
            {
                _maxConnectedServers = value;
            }
        }

        public int ProcessingThreads
        {
            get
            {
                return _processingThreads;
            }
            set
            {
                // Overrides the processor-based default with any int, including zero or negatives.
                // GetDefaultProcessingThreads is not consulted again, so a later change in
                // processor count has no effect.
                _processingThreads = value;
            }
        }

        public int RequestTimeoutSeconds
        {
            get
            {
                return _requestTimeoutSeconds;
            }
            set
            {
                _requestTimeoutSeconds = value;
            }
        }

        public int MaxInboundConnections
        {
            get
            {
                return _maxInboundConnections;
            }
            set
            {
                // Like the other two limits, this takes any int, and the paired behavior string is
                // not touched.
                _maxInboundConnections = value;
            }
        }

        public string InboundConnectionsExceededBehavior
        {
            get
            {
                return _inboundConnectionsExceededBehavior;
            }
            set
            {
                _inboundConnectionsExceededBehavior = value;
            }
        }

        public string MaxConnectedClientsExceededBehavior
        {
            get
            {
                return _maxConnectedClientsExceededBehavior;
            }
            set
            {
                _maxConnectedClientsExceededBehavior = value;
            }
        }

        public string MaxConnectedServersExceededBehavior
        {
            get
            {
                return _maxConnectedServersExceededBehavior;
            }
            set
            {
                _maxConnectedServersExceededBehavior = value;
            }
        }

        public string InboundConnectionRedirectTarget
        {
            get
            {
                return _inboundConnectionRedirectTarget;
            }
            set
            {
                _inboundConnectionRedirectTarget = value;
            }
        }

        public string ClientConnectionRedirectTarget
        {
            get
            {
                return _clientConnectionRedirectTarget;
            }
            set
            {
                _clientConnectionRedirectTarget = value;
            }
        }

        public string ServerConnectionRedirectTarget
        {
            get
            {
                return _serverConnectionRedirectTarget;
            }
            set
            {
                _serverConnectionRedirectTarget = value;
            }
        }

        public string RequiredDatabaseVersion
        {
            get
            {
                return _requiredDatabaseVersion;
            }
            set
            {
                _requiredDatabaseVersion = value;
            }
        }

        public List<CertificateConfig> Certificates
        {
            get
            {
                // The live list is returned and callers add certificates to it directly; there is
                // no setter.
                return _certificates;
            }
        }

        #endregion server configuration

    }
}
