using System;

namespace QUAREVIA.Framework.Core.TimeContract
{
	/// <summary>
	/// Raised with the new server time, in UTC.
	/// </summary>
	public delegate void TimeChanged(object sender, DateTime serverUtcTime);

	public interface ITimeProvider
	{
		DateTime GetUTCTime();
		event TimeChanged ServerUtcTimeChanged;
		/// <summary>
		/// Sets the server time used by GetUTCTime and raises ServerUtcTimeChanged.
		/// </summary>
		void SetServerUtcTime(DateTime serverUtcTime);
	}
}

namespace QUAREVIA.Framework.Service.IniFileContract
{
	public enum IniFileIdentifier
	{
		Application,
		User
	}

	public interface IIniFile
	{
		string GetValue(string section, string key, string defaultValue);
		/// <summary>
		/// The identifier picks the application or the user file; the shorter overload does not say
		/// which.
		/// </summary>
		string GetValue(string section, string key, string defaultValue, IniFileIdentifier identifier);
		void SetValue(string section, string key, string value, IniFileIdentifier identifier);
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
