/*
 * Holds upload settings that are read-only to callers: the upload mode, a byte threshold, a
 * storage directory and a file expiration period, all fixed by the constructor.
 */
using System;

using QUAREVIA.CustomerExperience.Common.Metadata;
using QUAREVIA.Framework.Core.Utility;


namespace QUAREVIA.CustomerExperience.Common.Upload
{
	public class AgentFtsConfiguration
	{
		public AgentFtsConfiguration(BinaryDataUploadMode uploadMode, long ftsUsageThresholdBytes, string storageDirectory, TimeSpan filesExpirationPeriod)
		{
			UploadMode = uploadMode;
			FtsUsageThresholdBytes = ftsUsageThresholdBytes;
			// The directory is the only argument checked; the threshold and period are stored as
			// given, including zero or negative values.
			StorageDirectory = storageDirectory.EnsureArgumentNotNullOrEmpty("storageDirectory");
			FilesExpirationPeriod = filesExpirationPeriod;
		}

		public BinaryDataUploadMode UploadMode { get; private set; }
		public long FtsUsageThresholdBytes { get; private set; }
		public string StorageDirectory { get; private set; }
		public TimeSpan FilesExpirationPeriod { get; private set; }
	}
}
