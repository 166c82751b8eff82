/*
 * Reads the domain-wide server settings from the admin service with one enumerate command. It
 * keeps the reply and six values parsed from it, lets callers read and change those values through
 * properties, then sends all six back with an edit command. Every property accessor calls
 * GetSettings(false) first, so the first read or write triggers the fetch and later ones use the
 * cached values until GetSettings(true) is called. Setters change only the local copies; nothing
 * reaches the server until SaveSettings.
 */
using System;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using static Raldatro.Trace.FileTraceListener;

namespace Raldatro.DrareTro.Administration.DomainGeneral
{
    public class DomainGeneralManager : SecureConnectedAdminBase
    {
        public const String EnumerateDomainSettingsCommand = "administration.serversettings.domain.enumerate";
        public const String EditDomainSettingsCommand = "administration.serversettings.domain.edit";
        /// <summary>
        /// Each item name is used both to read the enumerate reply and to write the edit request.
        /// </summary>
        public const String AllowCompressionSetting = "compress";
        public const String TraceEnabledSetting = "trace";
        public const String TraceLevelSetting = "tracelevel";
        public const String UserCacheTimespanSetting = "usercache";
        public const String RoleCacheTimespanSetting = "rolecache";
        public const String FileTransferSetting = "filetransfer";

        private Boolean _allowCompression;
        private Boolean _traceEnabled;
        private FileTraceLevel _traceLevel;
        private TimeSpan _userCacheTimespan;
        private TimeSpan _roleCacheTimespan;
        private Boolean _fileTransferEnabled;

        /// <summary>
        /// Nothing here sets this back to false; only forceRefresh makes GetSettings fetch again.
        /// </summary>
        private Boolean _cacheValid;
        private DatasetEnabledCommandResponse _cmdCache;

        public DomainGeneralManager(Session connection)
            : base(connection, null, null, null, null)
        {
        }

        /// <summary>
        /// forceRefresh discards the cache. Values are read from the reply's named items.
        /// </summary>
        public DatasetEnabledCommandResponse GetSettings(Boolean forceRefresh)
        {
            if (forceRefresh || !_cacheValid)
            {
                // The reply must be a DatasetEnabledCommandResponse, or the cast throws
                // InvalidCastException.
                _cmdCache = (DatasetEnabledCommandResponse)this.SendAndReceive(new DatasetEnabledCommandRequest(EnumerateDomainSettingsCommand, DomainSettingsAddress));
                // Set before the values are parsed, so if a parse below throws, later non-forced
                // calls return this reply without parsing it again.
                _cacheValid = true;

                _allowCompression = _cmdCache.Package.ItemByNameAsBoolean(AllowCompressionSetting, false);
                _traceEnabled = _cmdCache.Package.ItemByNameAsBoolean(TraceEnabledSetting, false);
                // The server gives the trace level as its number.
                _traceLevel = (FileTraceLevel)_cmdCache.Package.ItemByNameAsInt32(TraceLevelSetting, (int)FileTraceLevel.Medium);

                // The server gives cache times as time spans: 00:00:30 is 30 seconds.
                _userCacheTimespan = TimeSpan.Parse(_cmdCache.Package.ItemByNameAsText(UserCacheTimespanSetting, null));
                // Both cache items must be present: a missing one passes null to TimeSpan.Parse,
                // which throws ArgumentNullException.
                _roleCacheTimespan = TimeSpan.Parse(_cmdCache.Package.ItemByNameAsText(RoleCacheTimespanSetting, null));
                // The file transfer item may be missing. Then the setting reads as disabled.
                _fileTransferEnabled = _cmdCache.Package.ItemByNameAsBoolean(FileTransferSetting, false);
            }
            // Edits made through the properties change only the parsed fields, not the package of
            // this cached reply.
            return _cmdCache;
        }


        /// <summary>
        /// Each setter loads the settings before assigning, so the first fetch cannot later
        /// overwrite a value set here; a forced refresh still does.
        /// </summary>
        public Boolean AllowCompression
        {
            get { GetSettings(false); return _allowCompression; }
            set { GetSettings(false); _allowCompression = value; }
        }
        public Boolean TraceEnabled
        {
            get { GetSettings(false); return _traceEnabled; }
            set { GetSettings(false); _traceEnabled = value; }
        }
        public FileTraceLevel TraceLevel
        {
            get { GetSettings(false); return _traceLevel; }
            set { GetSettings(false); _traceLevel = value; }
        }
        public TimeSpan UserCacheTimespan
        {
            get { GetSettings(false); return _userCacheTimespan; }
            set { GetSettings(false); _userCacheTimespan = value; }
        }
        public TimeSpan RoleCacheTimespan
        {
            get { GetSettings(false); return _roleCacheTimespan; }
            set { GetSettings(false); _roleCacheTimespan = value; }
        }
        public Boolean FileTransferEnabled
        {
            get {
                GetSettings(false); 
                return _fileTransferEnabled; 
            }
            set { GetSettings(false); _fileTransferEnabled = value; }
        }

        /// <summary>
        /// Sends all six settings together, read through the properties, which fetch them first if
        /// needed. Times go out as time spans, the trace level as its number.
        /// </summary>
        public DatasetEnabledCommandResponse SaveSettings()
        {
            // A new request on each call. The reply is returned but not used to refresh the cache,
            // so the properties keep the values just sent.
            DatasetEnabledCommandRequest resp = new DatasetEnabledCommandRequest(DomainGeneralManager.EditDomainSettingsCommand, DomainSettingsAddress);

            // Boolean.ToString gives "True" or "False".
            resp.Package.Add(AllowCompressionSetting, this.AllowCompression.ToString());
            resp.Package.Add(TraceEnabledSetting, this.TraceEnabled.ToString());
            resp.Package.Add(TraceLevelSetting, (int)this.TraceLevel);
            // TimeSpan.ToString gives the constant format, such as 00:00:30 for 30 seconds or
            // 1.02:00:00 for one day and two hours.
            resp.Package.Add(UserCacheTimespanSetting, this.UserCacheTimespan.ToString());
            resp.Package.Add(RoleCacheTimespanSetting, this.RoleCacheTimespan.ToString());
            resp.Package.Add(FileTransferSetting, this.FileTransferEnabled.ToString());

            return (DatasetEnabledCommandResponse)this.SendAndReceive(resp);
        }

        /// <summary>
        /// The admin service's server configuration node, where the domain settings are served.
        /// </summary>
        private JabberID DomainSettingsAddress
        {
            // A new JabberID is built on each read, with the server part taken from
            // AdminGatewayAddress.
            get { return new JabberID("serverconfiguration", AdminGatewayAddress.Server, string.Empty); }
        }
    }
}
