using System;
using QUAREVIA.Framework.Core.UnicasterContract;
using QUAREVIA.Market.Domain.Metadata.Protocol;
using QUAREVIA.Market.Domain.Metadata.Protocol.Enums;

namespace QUAREVIA.Market.Client.ImsConnection
{
	public class ConnectionStatusEventArgs : EventArgs
	{
		public ConnectionStatusEventArgs(ConnectionStatus connectionStatus)
		{
			ConnectionStatus = connectionStatus;
		}

		public ConnectionStatus ConnectionStatus { get; }
	}

	public interface IImsDataAccess
	{
		ConnectionStatus ConnectionStatus { get; }
		event EventHandler<ConnectionStatusEventArgs> ConnectionStatusChanged;
		void RequestMetadata(MetadataRequest request, Action<MetadataResponse, string> onResponse, TimeSpan timeOut);
	}

	public static class ImsDataAccessExtensions
	{
		/// <summary>
		/// Each helper sets only the request type, plus the dialect code where one is given, and
		/// passes the callback and timeout through unchanged.
		/// </summary>
		public static void RequestMarketStatusMetadata(this IImsDataAccess imsDataAccess, Action<MetadataResponse, string> onResponse, TimeSpan timeOut)
		{
			imsDataAccess.RequestMetadata(new MetadataRequest { Type = MetadataRequestType.MarketStatusMapping }, onResponse, timeOut);
		}

		public static void RequestDialectMetadata(this IImsDataAccess imsDataAccess, byte dialectCode, Action<MetadataResponse, string> onResponse, TimeSpan timeOut)
		{
			imsDataAccess.RequestMetadata(new MetadataRequest { Type = MetadataRequestType.DialectMetadata, DialectCode = dialectCode }, onResponse, timeOut);
		}

		public static void RequestMarketDataTag(this IImsDataAccess imsDataAccess, Action<MetadataResponse, string> onResponse, TimeSpan timeOut)
		{
			imsDataAccess.RequestMetadata(new MetadataRequest { Type = MetadataRequestType.MarketDataTag }, onResponse, timeOut);
		}
	}
}
