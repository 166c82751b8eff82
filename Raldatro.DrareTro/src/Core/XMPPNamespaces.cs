namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Namespaces grouped by their owner.
	/// </summary>
	public static class XMPPNamespaces
	{
		public static class Raldatro
		{
			public const string RTCNamespace = MividorNamespaces.MicrosoftRTC;
		}
	}
}
