/*
 * A list of server-to-server domain pair connection groups that share one gateway JID and session.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Administration.ServerToServer
{
	/// <summary>
	/// Summary description for S2SConnectionCollection.
	/// </summary>
	public sealed class S2SConnectionCollection : System.Collections.Generic.List<S2SDomainPairConnectionGroup>
	{
		private Session _xmppConnection;
		private JabberID _gatewayJID;

		public S2SConnectionCollection(
			JabberID gatewayJID,
			Session xmppConnection)
		{
			_gatewayJID = gatewayJID;
			_xmppConnection = xmppConnection;
		}

		public void AddRange(DiscoveryItems items)
		{
			// Each discovery item yields one group, keyed by the item's node and given the stored
			// gateway and session.
			foreach (DiscoveryItem item in items)
				Add(new S2SDomainPairConnectionGroup(item.Node, _gatewayJID, _xmppConnection));
		}
	}
}
