/*
 * Models the opening stream:stream header of an XMPP stream. It holds the default namespace
 * together with its matching StreamNamespaceEnum, the version, and any extra prefixed xmlns
 * declarations. Incoming text is parsed through LoadXML into SetProperties. Outgoing headers are
 * written by GetProperties onto the skeleton, then GetXMLFragment trims the result to an unclosed
 * start tag. MatchesXML recognises headers that carry the streams namespace and no id attribute.
 */
using System;
using System.Xml;
using System.Collections;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;
using Raldatro.Attributes;

namespace Raldatro.DrareTro.Core.Stream
{
	/// <summary>
	/// stream:stream
	/// packet
	/// 
	/// This class represents a Stream open request to a jabber server.
	/// </summary>
	[XmppReference("draft-ietf-xmpp-core-12.html_def-streams", "Stream Namespace Schema")]
	[XmppReference("draft-ietf-xmpp-core-12.html_xmlstreams-error", "Stream Errors")]
	[XmppReference("draft-ietf-xmpp-core-12.html_xmlstreams-features", "Stream Information")]
	[Traceable(TraceLevel.DataDebug)]
	public class OpenStreamRequest : StreamPacket
	{

		/// <summary>
		/// Maps full attribute names such as "xmlns:db" to URIs, covering every prefixed
		/// declaration except xmlns:stream.
		/// </summary>
		private Hashtable _namespaces;
		private string _streamNamespace;
		private StreamNamespaceEnum _streamType;
		private string _version;

		public OpenStreamRequest()
		{
			_streamNamespace = "jabber:client";
			_version = "1.0";
			_namespaces = new Hashtable();
		}

		public OpenStreamRequest(StreamNamespaceEnum streamNamespaceType) : this()
		{
			this.StreamType = streamNamespaceType;
		}

		public OpenStreamRequest(long scktID, string XML)
		{
			_streamNamespace = "jabber:client";
			_version = "1.0";
			// An incoming header is only a start tag, so the closing tag is appended to make a
			// well-formed document that LoadXML can parse.
			XML += "</stream:stream>";
			_namespaces = new Hashtable();
			this.SocketID = scktID;
			this.LoadXML(XML);
		}

		public OpenStreamRequest(long scktID, Raldatro.DrareTro.Base.JabberID server, StreamNamespaceEnum streamNamespaceType)
		{
			_streamNamespace = "jabber:client";
			_version = "1.0";
			_namespaces = new Hashtable();
			this.StreamType = streamNamespaceType;
			this.To = server;
			this.SocketID = scktID;
		}

		

		public OpenStreamRequest(long scktID, Raldatro.DrareTro.Base.JabberID server, StreamNamespaceEnum streamNamespaceType, System.Collections.IDictionary nsDict)
		{
			_streamNamespace = "jabber:client";
			_version = "1.0";
			this.StreamType = streamNamespaceType;
			// Copies the entries, so later changes to nsDict do not reach this packet.
			_namespaces = new Hashtable(nsDict);
			this.To = server;
			this.SocketID = scktID;
		}

		public OpenStreamRequest(long scktID, Raldatro.DrareTro.Base.JabberID server, StreamNamespaceEnum streamNamespaceType, System.Globalization.CultureInfo streamCulture)
		{
			_streamNamespace = "jabber:client";
			_version = "1.0";
			_namespaces = new Hashtable();
			this.StreamType = streamNamespaceType;
			this.To = server;
			this.Culture = streamCulture;
			this.SocketID = scktID;
		}

		public OpenStreamRequest(long scktID, Raldatro.DrareTro.Base.JabberID server, StreamNamespaceEnum streamNamespaceType, string streamVersion)
		{
			_streamNamespace = "jabber:client";
			_version = "1.0";
			_namespaces = new Hashtable();
			this.StreamType = streamNamespaceType;
			this.To = server;
			this.SocketID = scktID;
			// Replaces the "1.0" default that was set a few lines earlier.
			this._version = streamVersion;
		}

		/// <summary>
		/// Namespaces
		/// 
		/// Returns a dictionary of key/value pairs representing all non-core, non-jabber:client namespaces
		/// that are defined in this Open Stream packet.  Primarily used in SessionStarted event handlers
		/// to enable derived IPacket implementations to learn which namespaces are in effect.
		/// </summary>
		public Hashtable Namespaces
		{
			get
			{
				return this._namespaces;
			}
		}

		/// <summary>
		/// The XML skeleton as an XMLDocument
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument xmlSkeleton = new XmlDocument();
				xmlSkeleton.AppendChild(xmlSkeleton.CreateElement("stream:stream", "http://etherx.jabber.org/streams"));
				return xmlSkeleton;
			}
		}

		public string DefaultNamespaceURI
		{
			get
			{
				return this._streamNamespace;
			}
			set
			{
				this._streamNamespace = value;
				// The namespace string and StreamType are kept in step: setting either one
				// recomputes the other through EnumHelper.
				this._streamType = EnumHelper.NamespaceStringToStreamNamespaceEnum(value);
			}
		}

		public StreamNamespaceEnum StreamType
		{
			get
			{
				return this._streamType;
			}
			set
			{
				this._streamType = value;
				this._streamNamespace = EnumHelper.StreamNamespaceEnumToNamespaceString(value);
			}
		}

		public string Version
		{
			get
			{
				return this._version;
			}
			set
			{
				this._version = value;
			}
		}

		public override Packet CreateInstance()
		{
			return new OpenStreamRequest();
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement streamNode = XML["stream:stream"];
			if (streamNode == null)
				return false;

			// A header that carries an id attribute is not matched by this class.
			if (streamNode.HasAttribute("id"))
				return false;
			
			if (!streamNode.HasAttribute("xmlns"))
				return false;

			if (!streamNode.HasAttribute("xmlns:stream"))
				return false;

			if (!streamNode.GetAttribute("xmlns:stream").Equals("http://etherx.jabber.org/streams"))
				return false;

			return true;
		}

		/// <summary>
		/// SetProperties
		/// Populates an OpenStreamRequest from an XML Node 
		/// </summary>
		/// <param name="properties">XmlNode containing data to populate OpenStreamRequest</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			// Clears declarations left from an earlier load, so reloading does not make Add throw
			// on a repeated key.
			if (_namespaces.Count > 0)
			{
				this._namespaces.Clear();
			}

			// Goes through the property so that StreamType follows the parsed namespace; a missing
			// version attribute leaves an empty string.
			this.DefaultNamespaceURI = properties["stream:stream"].GetAttribute("xmlns");
			this._version = properties["stream:stream"].GetAttribute("version");

			foreach (XmlAttribute attr in properties["stream:stream"].Attributes)
			{
				// For example, xmlns:db="jabber:server:dialback" is stored under "xmlns:db", while
				// xmlns and xmlns:stream are left out.
				if (attr.Prefix.Length > 0 && attr.Prefix.Equals("xmlns") && !attr.LocalName.Equals("stream"))
				{
					this._namespaces.Add(attr.Name, attr.Value);
				}

			}
		}

		/// <summary>
		/// GetProperties
		/// Writes the properties of this object into an XmlNode.
		/// </summary>
		/// <param name="properties">XmlNode which receives the object's properties.</param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);

			XmlElement stream = properties["stream:stream"];
			XMLNodeUtilities.SetAttribute(stream, "xmlns", this._streamNamespace);
			XMLNodeUtilities.SetAttribute(stream, "version", this._version);

			foreach (DictionaryEntry de in this._namespaces)
			{
				// Keys are full attribute names, so each declaration is written back under the
				// same name that SetProperties read.
				XMLNodeUtilities.SetAttribute(stream, de.Key.ToString(), de.Value.ToString());
			}
		}

		public override string GetXMLFragment()
		{
			string startElementString = this.GetXML();

			// Removes the closing tag, for example "<stream:stream ...></stream:stream>" becomes
			// "<stream:stream ...>", leaving the open tag that starts a stream.
			if (startElementString.EndsWith("</stream:stream>"))
			{
				return startElementString.Substring(0, startElementString.IndexOf("</stream:stream>"));
			}
			else if (startElementString.EndsWith(" />"))
			{
				// A self-closing element becomes an open tag, for example "<stream:stream ... />"
				// becomes "<stream:stream ...>".
				return startElementString.Replace(" />", ">");
			}
			else
			{
				return startElementString.Replace("/>", ">");
			}
		}
	}
}
