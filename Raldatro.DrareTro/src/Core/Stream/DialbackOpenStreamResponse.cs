/*
 * Models the opening stream element sent on a server-to-server dialback stream. Construction marks
 * the stream as a server stream, declares the xmlns:db namespace and clears Version. MatchesXML
 * recognizes such an element in an incoming document by checking the element name and its
 * namespace declarations.
 */
using System;
using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Stream
{
	/// <summary>
	/// Open stream response for a server-to-server dialback stream.
	/// </summary>
	public sealed class DialbackOpenStreamResponse : OpenStreamResponse
	{
		public DialbackOpenStreamResponse() 
			: base()
		{
			this.StreamType = StreamNamespaceEnum.Server;
			this.Namespaces.Add("xmlns:db", "jabber:server:dialback");
			this.Version = String.Empty;
		}

		/// <summary>
		/// Chains to the parameterless constructor so the db namespace is added once, then sets the
		/// socket ID and stream id.
		/// </summary>
		public DialbackOpenStreamResponse(long socketID, string id) : this()
		{
			this.StreamType = StreamNamespaceEnum.Server;
			this.SocketID = socketID;
			this.ID = id;
			this.Version = String.Empty;
		}

		//override the copy function
		public override Packet CreateInstance()
		{
			// Returns a fresh instance carrying only the parameterless defaults; no socket ID or
			// id is set here.
			return new DialbackOpenStreamResponse();
		}

        /// <remarks>
        /// Overriden from <see cref="Packet.MatchesXML"/>.
        /// </remarks>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement element = XML.DocumentElement;
			// All checks must hold and use ordinal, case-sensitive comparison. GetAttribute
			// returns an empty string for a missing attribute, so a missing xmlns or xmlns:db
			// fails the match instead of throwing. The id must be non-empty, and Version is not
			// checked.
			return element.Name.Equals("stream:stream", StringComparison.Ordinal) && 
				element.GetAttribute("xmlns").Equals("jabber:server", StringComparison.Ordinal) && 
				!string.IsNullOrEmpty(element.GetAttribute("id")) &&
				element.GetAttribute("xmlns:stream").Equals("http://etherx.jabber.org/streams", StringComparison.Ordinal) &&
				element.GetAttribute("xmlns:db").Equals("jabber:server:dialback", StringComparison.Ordinal);
		}
	}
}
