namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	using System.Xml;

	using Raldatro.DrareTro.Base;

	/// <summary>
	/// A request to create an instant node.
	/// </summary>
	public class CreateInstantNodeRequest : PubsubIQSetPacketBase
	{
		/// <summary>
		/// Create a new instance of <see cref="CreateInstantNodeRequest"/>.
		/// </summary>
		public CreateInstantNodeRequest() : base("create", typeof(CreateNodeResponse))
		{}

		/// <summary>
		/// Create a new instance of <see cref="CreateInstantNodeRequest"/>.
		/// </summary>
		/// <param name="toJID">The destination jid of the packet.</param>
		public CreateInstantNodeRequest(JabberID toJID) : base("create", toJID, typeof(CreateNodeResponse))
		{}

		/// <summary>
		/// Analyzes the supplied XmlDocument and determines if it represents a packet of this
		/// type or a packet that can be created from other parts of this packets existing XML skeleton.
		/// </summary>
		/// <param name="XML">The XmlDocument to analyze</param>
		/// <returns>True if the supplied document is a match; false if the document is not a match.</returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			// The base check runs first, so the custom node is only read from a document already
			// accepted as a pubsub set of this kind.
			if (!base.MatchesXML(XML))
				return false;

			// An instant node request carries no node name; a create element with a "node"
			// attribute belongs to the named-node request instead.
			XmlElement customNode = GetCustomNode(XML);
			return !customNode.HasAttribute("node");
		}
	}
}
