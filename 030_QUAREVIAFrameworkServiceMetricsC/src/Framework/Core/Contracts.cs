using System;

namespace QUAREVIA.Framework.Core.TimeContract
{
	public delegate void TimeChanged(object sender, DateTime serverUtcTime);

	public interface ITimeProvider
	{
		DateTime GetUTCTime();
		event TimeChanged ServerUtcTimeChanged;
		void SetServerUtcTime(DateTime serverUtcTime);
	}
}

namespace QUAREVIA.Framework.Service.IniFileContract
{
	public interface IIniFile
	{
		string GetValue(string section, string key, string defaultValue);
	}
}

namespace QUAREVIA.Framework.Core.UnicasterContract
{
	public enum ConnectionStatus
	{
		Disconnected,
		Connecting,
		Connected
	}
}
