namespace Raldatro.DrareTro.Core.PublishSubscribe
{
	public static class PublishSubscribeNamespaces
	{
		public const string PubSub = RegisteredJabberNamespaces.PublishSubscribe;
	}

	public static class PublishSubscribeCommon
	{
		public const string ProtocolNamespace = RegisteredJabberNamespaces.PublishSubscribe;
	}
}
