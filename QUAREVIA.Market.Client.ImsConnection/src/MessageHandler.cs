using System;
using System.Collections.Generic;
using System.Threading;
using QUAREVIA.Framework.Core.MessageProcessorContract;
using QUAREVIA.Framework.Core.UnicasterContract;

namespace QUAREVIA.Framework.Core.MessageProcessorContract
{
	public interface IMessageProcessor
	{
		void Send(object request, Action<object> onMessage);
	}

	public interface IChunkedMessage<T>
	{
		T Join(T nextChunk);
	}
}

namespace QUAREVIA.Market.Client.ImsConnection
{
	public sealed class ChunkProgressState
	{
		private readonly HashSet<int> _chunkNumbers = new HashSet<int>();

		public int AvailableChunksCount => _chunkNumbers.Count;
		public int TotalChunksCount { get; private set; }
		public bool IsComplete => TotalChunksCount > 0 && AvailableChunksCount >= TotalChunksCount;

		public void AddNewChunk(int chunkNumber, int chunkCount)
		{
			_chunkNumbers.Add(chunkNumber);
			TotalChunksCount = chunkCount;
		}
	}

	public abstract class MessageHandler<TRequest, TResponse> where TResponse : class, IChunkedMessage<TResponse>
	{
		private readonly IImsDataAccess _imsDataAccess;
		private readonly IMessageProcessor _messageProcessor;

		protected MessageHandler(IImsDataAccess imsDataAccess, IMessageProcessor messageProcessor)
		{
			_imsDataAccess = imsDataAccess;
			_messageProcessor = messageProcessor;
		}

		public void Send(TRequest request, Action<TResponse, string> onResponse, TimeSpan timeOut)
		{
			if (_imsDataAccess.ConnectionStatus != ConnectionStatus.Connected)
			{
				onResponse(null, "Not connected to the metadata service.");
				return;
			}

			var progressState = new ChunkProgressState();
			var sync = new object();
			TResponse joined = null;
			bool finished = false;
			Timer timer = null;
			void finish(TResponse response, string error)
			{
				lock (sync)
				{
					if (finished)
						return;
					finished = true;
				}
				timer?.Dispose();
				onResponse(response, error);
			}

			timer = new Timer(_ => finish(null, $"No complete response to {request} in {timeOut}."), null, timeOut, Timeout.InfiniteTimeSpan);
			_messageProcessor.Send(request, message =>
			{
				var response = (TResponse)message;
				lock (sync)
				{
					SetResponseProgress(response, progressState);
					joined = joined == null ? response : joined.Join(response);
				}
				if (progressState.IsComplete)
					finish(joined, null);
			});
		}

		protected abstract void SetResponseProgress(TResponse response, ChunkProgressState progressState);
	}
}
