using System;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using static Raldatro.Trace.FileTraceListener;

namespace Raldatro.DrareTro.Administration.DomainGeneral
{
    /// <summary>
    /// Reads the domain settings once and caches them. Setters change only the local copy until
    /// SaveSettings sends all of them.
    /// </summary>
    public class DomainGeneralManager : SecureConnectedAdminBase
    {
        public const String EnumerateDomainSettingsCommand = "administration.serversettings.domain.enumerate";
        public const String EditDomainSettingsCommand = "administration.serversettings.domain.edit";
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

        private Boolean _cacheValid;
        private DatasetEnabledCommandResponse _cmdCache;

        public DomainGeneralManager(Session connection)
            : base(connection, null, null, null, null)
        {
        }

        /// <summary>
        /// forceRefresh discards the cache. Values are read from the first row of the first table.
        /// </summary>
        public DatasetEnabledCommandResponse GetSettings(Boolean forceRefresh)
        {
            if (forceRefresh || !_cacheValid)
            {
                _cmdCache = (DatasetEnabledCommandResponse)this.XMPPConnection.Send(new DatasetEnabledCommandRequest(EnumerateDomainSettingsCommand, this.AdminGatewayAddress));
                _cacheValid = true;

                // Only the exact lowercase text "true" counts as enabled.
                _allowCompression = _cmdCache.Dataset.Tables[0].Rows[0][AllowCompressionSetting].ToString() + "" == "true";
                _traceEnabled = _cmdCache.Dataset.Tables[0].Rows[0][TraceEnabledSetting].ToString() + "" == "true";
                // Any text other than the Verbose or Minimal names reads as Medium.
                _traceLevel =
                    _cmdCache.Dataset.Tables[0].Rows[0][TraceLevelSetting].ToString() == FileTraceLevel.Verbose.ToString()
                        ? FileTraceLevel.Verbose
                        : _cmdCache.Dataset.Tables[0].Rows[0][TraceLevelSetting].ToString() == FileTraceLevel.Minimal.ToString()
                            ? FileTraceLevel.Minimal
                            : FileTraceLevel.Medium;

                // The server gives cache times in whole minutes: 30 becomes 00:30:00.
                _userCacheTimespan = TimeSpan.FromMinutes(Convert.ToInt64(_cmdCache.Dataset.Tables[0].Rows[0][UserCacheTimespanSetting]));
                _roleCacheTimespan = TimeSpan.FromMinutes(Convert.ToInt64(_cmdCache.Dataset.Tables[0].Rows[0][RoleCacheTimespanSetting]));
                // The file transfer column may be missing. Then the setting reads as disabled.
                _fileTransferEnabled = _cmdCache.Dataset.Tables[0].Columns.Contains(FileTransferSetting) &&
                    _cmdCache.Dataset.Tables[0].Rows[0][FileTransferSetting].ToString() + "" == "true";
            }
            return _cmdCache;
        }


        public Boolean AllowCompression
        {
            // Each setter loads the cache first, so a later first read cannot overwrite the
            // assigned value with the server's value.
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
        /// needed. Times go out as TotalMinutes: 1.5 hours is sent as "90".
        /// </summary>
        public DatasetEnabledCommandResponse SaveSettings()
        {
            DatasetEnabledCommandRequest resp = new DatasetEnabledCommandRequest(DomainGeneralManager.EditDomainSettingsCommand, this.AdminGatewayAddress);

            resp.Package.Add(AllowCompressionSetting, this.AllowCompression.ToString());
            resp.Package.Add(TraceEnabledSetting, this.TraceEnabled.ToString());
            resp.Package.Add(TraceLevelSetting, this.TraceLevel.ToString());
            resp.Package.Add(UserCacheTimespanSetting, this.UserCacheTimespan.TotalMinutes.ToString());
            resp.Package.Add(RoleCacheTimespanSetting, this.RoleCacheTimespan.TotalMinutes.ToString());
            resp.Package.Add(FileTransferSetting, this.FileTransferEnabled.ToString());

            return (DatasetEnabledCommandResponse)this.XMPPConnection.Send(resp);
        }
    }
}
