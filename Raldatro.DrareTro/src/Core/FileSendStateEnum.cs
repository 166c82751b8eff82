namespace Raldatro.DrareTro.Core
{
	/// <summary>
	///		Denotes the current state of a current stream
	/// </summary>
	public enum FileSendStateEnum
	{
		/// <summary>
		/// Members are numbered from zero in declaration order, so Disconnected is the default
		/// value and inserting members renumbers any stored values.
		/// </summary>
		Disconnected,
		Connecting,
		Connected,
		SendingData,
		ErrorOccurred,
		Completed
	}
}
