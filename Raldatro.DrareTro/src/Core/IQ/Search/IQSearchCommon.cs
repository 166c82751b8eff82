namespace Raldatro.DrareTro.Core.IQ.Search
{
	/// <summary>
	/// This is a const alias, so its value is compiled into every caller.
	/// </summary>
	public static class IQSearchCommon
	{
		public const string ProtocolNamespace = RegisteredJabberNamespaces.Search;
	}
}
