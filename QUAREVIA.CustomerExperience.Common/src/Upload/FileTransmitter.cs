using System;
using System.IO;
using System.Net;
using QUAREVIA.CustomerExperience.Common.Metadata;

namespace QUAREVIA.CustomerExperience.Common.Upload
{
	public sealed class FileTransmitter : BaseFileTransmitter
	{
		private const int BufferSize = 64 * 1024;
		private readonly AgentFtsConfiguration _configuration;
		private readonly Uri _ftsEndpoint;

		public FileTransmitter(AgentFtsConfiguration configuration, Uri ftsEndpoint)
		{
			_configuration = configuration;
			_ftsEndpoint = ftsEndpoint;
		}

		protected override void TransmitInternal(object fileData)
		{
			// The queued item must be a file path string.
			string filePath = (string)fileData;
			long length = new FileInfo(filePath).Length;
			// FTS is used only in Fts mode and within the size threshold. Every other case copies
			// the file into the storage directory.
			if (_configuration.UploadMode == BinaryDataUploadMode.Fts && length <= _configuration.FtsUsageThresholdBytes)
			{
				using (var client = new WebClient())
					client.UploadFile(_ftsEndpoint, "PUT", filePath);
			}
			else
			{
				Directory.CreateDirectory(_configuration.StorageDirectory);
				using (var source = File.OpenRead(filePath))
				using (var target = File.Create(Path.Combine(_configuration.StorageDirectory, Path.GetFileName(filePath))))
				{
					var buffer = new byte[BufferSize];
					int read;
					while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
					{
						// Cancellation is checked once per 64 KiB chunk.
						if (IsCancellationPending)
							throw new OperationCanceledException();
						target.Write(buffer, 0, read);
						// Capped at 99 until ReportCompleted, e.g. 32 KiB of 128 KiB gives
						// 32768*99/131072 = 24. The long product avoids overflow, and the zero
						// check avoids division by zero.
						ReportProgress(length == 0 ? 100 : (int)(source.Position * 99 / length));
					}
				}
			}
			ReportCompleted();
		}
	}
}
