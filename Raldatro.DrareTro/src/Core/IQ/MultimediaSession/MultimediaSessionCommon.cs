namespace Raldatro.DrareTro.Core.IQ.MultimediaSession
{
	/// <summary>
	/// This is a const alias, so its value is compiled into every caller.
	/// </summary>
	public static class MultimediaSessionCommon
	{
		public const string ProtocolNamespace = MividorNamespaces.MicrosoftRTC;
	}
}
