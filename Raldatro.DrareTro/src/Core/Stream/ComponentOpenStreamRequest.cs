using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Stream
{
	/// <summary>
	/// Class used to Open an Oubound Component (aka External) Connection
	/// </summary>
	public sealed class ComponentOpenStreamRequest :  OpenStreamRequest
	{
		/// <summary>
		/// Constructor 
		/// </summary>
		public ComponentOpenStreamRequest() : base()
		{
			// CreateInstance uses this parameterless form, so it must set the same stream type and
			// namespace as the addressed constructor.
			StreamType = StreamNamespaceEnum.ComponentAccept;
			Namespaces.Add("xmlns:stream","http://etherx.jabber.org/streams");
			// Component streams carry no version value, so Version is cleared rather than left at
			// the base default.
			Version = String.Empty;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="socketID">Socket ID to send to</param>
		/// <param name="toDomain">To - Target domain to connect to</param>
		public ComponentOpenStreamRequest(long socketID, JabberID toDomain) : base(socketID, toDomain, StreamNamespaceEnum.ComponentAccept)
		{
			Namespaces.Add("xmlns:stream","http://etherx.jabber.org/streams");
			Version = String.Empty;
		}

		/// <summary>
		/// Creates an instance of the object
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance() 
		{
			return new ComponentOpenStreamRequest();
		}

		/// <summary>
		/// Determines if the Packet matches the XML Specified
		/// </summary>
		/// <param name="XML">XML to check</param>
		/// <returns>True if matches</returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement docElement = XML.DocumentElement;

			// Matches only an empty stream:stream opening element in the jabber:component:accept
			// namespace that also declares the streams prefix and has a "to" attribute. Any child
			// node or a missing "to" makes it false.
			return ((docElement.HasChildNodes == false) &&
				(docElement.Name.Equals("stream:stream") &&
				(docElement.HasAttribute("xmlns")) &&
				(docElement.Attributes["xmlns"].Value == "jabber:component:accept") &&
				(docElement.HasAttribute("xmlns:stream")) &&
				(docElement.Attributes["xmlns:stream"].Value.Equals("http://etherx.jabber.org/streams"))) &&
				docElement.HasAttribute("to"));
		}
	}
}
