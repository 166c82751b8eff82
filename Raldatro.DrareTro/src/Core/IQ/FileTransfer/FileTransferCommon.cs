namespace Raldatro.DrareTro.Core.IQ.FileTransfer
{
	/// <summary>
	/// The file-transfer profile namespace is carried inside an si element of the stream-initiation
	/// namespace.
	/// </summary>
	public static class FileTransferCommon
	{
		public const string IQFileProfileNamespace = RegisteredJabberNamespaces.FileTransfer;
		public const string IQNode = "si";
		public const string ProtocolNamespace = RegisteredJabberNamespaces.StreamInitiation;
	}
}
