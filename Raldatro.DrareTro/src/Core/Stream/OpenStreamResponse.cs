using System;
using System.Xml;
using System.Collections;
using Raldatro.Trace;
using Raldatro.Attributes;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Stream
{
	[XmppReference("draft-ietf-xmpp-core-12.html_xmlstreams-features", "Stream Information")]
	[XmppReference("draft-ietf-xmpp-core-12.html_def-streams", "Stream Namespace Schema")]
	[XmppReference("draft-ietf-xmpp-core-12.html_xmlstreams-error", "Stream Errors")]
	[Traceable(TraceLevel.Escort)]
	public class OpenStreamResponse : StreamPacket
	{
		#region Fields...
		private string						_id;
		private Hashtable					_namespaces;
		private string						_streamNamespace;
		private StreamNamespaceEnum			_streamType;
		private string						_version;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of the OpenStreamResponse class
		/// </summary>
		public OpenStreamResponse()
		{
			_id					= string.Empty;
			_streamNamespace	= "jabber:client";
			_version			= "1.0";
			_namespaces			= new Hashtable();
		}

		/// <summary>
		/// Creates a new instance of the OpenStreamResponse class
		/// </summary>
		/// <param name="scktID">The socket ID of the stream</param>
		/// <param name="XML">The XML string that represents the opening stream response</param>
		public OpenStreamResponse(long scktID, string XML)
		{
			_id					= string.Empty;
			_streamNamespace	= "jabber:client";
			_version			= "1.0";
			_namespaces			= new Hashtable();

			// The opening tag arrives unclosed, so the end tag is appended to make it a
			// well-formed document before loading.
			XML += "</stream:stream>";

			this.SocketID = scktID;
			this.LoadXML(XML);
		}

		/// <summary>
		/// Creates a new instance of the OpenStreamResponse class
		/// </summary>
		/// <param name="FromServer">The server which received the client stream or the client to which the server is sending the stream</param>
		/// <param name="SessionID">The session ID of the stream</param>
		public OpenStreamResponse(long scktID, JabberID FromServer, string SessionID)
		{
			_id					= string.Empty;
			_streamNamespace	= "jabber:client";
			_version			= "1.0";
			_namespaces			= new Hashtable();

			this.From			= FromServer;
			_id					= SessionID;
			this.SocketID		= scktID;
		}

		/// <summary>
		/// Creates a new instance of the OpenStreamResponse class
		/// </summary>
		/// <param name="FromServer">The server which received the client stream or the client to which the server is sending the stream</param>
		/// <param name="SessionID">The session ID of the stream</param>
		/// <param name="streamNamespaceType">Stream namespace type</param>
		public OpenStreamResponse(long scktID, JabberID FromServer, string SessionID, StreamNamespaceEnum streamNamespaceType)
		{
			_id					= string.Empty;
			_streamNamespace	= "jabber:client";
			_version			= "1.0";
			_namespaces			= new Hashtable();

			this.From			= FromServer;
			_id					= SessionID;
			this.SocketID		= scktID;
			this.StreamType		= streamNamespaceType;
		}

		/// <summary>
		/// Creates a new instance of the OpenStreamResponse class
		/// </summary>
		/// <param name="scktID"></param>
		/// <param name="FromServer"></param>
		/// <param name="SessionID"></param>
		/// <param name="streamNamespaceType"></param>
		/// <param name="nsDict"></param>
		public OpenStreamResponse(long scktID, JabberID FromServer, string SessionID, StreamNamespaceEnum streamNamespaceType, IDictionary nsDict)
		{
			_id					= string.Empty;
			_streamNamespace	= "jabber:client";
			_version			= "1.0";
			// The caller's dictionary is copied, so later changes to nsDict do not affect this
			// packet.
			_namespaces			= new Hashtable(nsDict);

			this.From			= FromServer;
			_id					= SessionID;
			this.SocketID		= scktID;
			this.StreamType		= streamNamespaceType;
		}

		#endregion
		
		#region Methods...
		/// <summary>
		/// Create an Instance of an OpenStreamResponse packet
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance()
		{
			return new OpenStreamResponse();
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

			// Attributes go on the stream:stream element created by XMLNodeUtilities. Namespace
			// entries are written last, so a key such as xmlns:stream is added after the standard
			// ones.
			XmlElement elem = properties["stream:stream"];
			XMLNodeUtilities.SetAttribute(elem, "id", _id);
			XMLNodeUtilities.SetAttribute(elem, "xmlns", _streamNamespace);
			XMLNodeUtilities.SetAttribute(elem, "version", _version);

			foreach(DictionaryEntry de in _namespaces)
			{
				XMLNodeUtilities.SetAttribute(elem, de.Key.ToString(), de.Value.ToString());
			}
		}

		/// <summary>
		/// The opening tag must be sent without closing the stream. A trailing end tag is cut off,
		/// and a self-closed tag is reopened. For example, "&lt;stream:stream id='a' /&gt;" becomes
		/// "&lt;stream:stream id='a'&gt;".
		/// </summary>
		public override string GetXMLFragment()
		{
			string retVal = this.GetXML();
			if(retVal.EndsWith("</stream:stream>"))
				return retVal.Substring(0, retVal.IndexOf("</stream:stream>"));
			else if(retVal.EndsWith(" />"))
				return retVal.Replace(" />", ">");
			else
				return retVal.Replace("/>", ">");
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement stream = XML["stream:stream"];
			if(stream == null)
				return false;

			if(!stream.HasAttribute("id"))
				return false;

			if(!stream.HasAttribute("xmlns"))
				return false;

			// The stream prefix has to be declared, and its value is checked against the streams
			// namespace below.
			if(!stream.HasAttribute("xmlns:stream"))
				return false;
			
			string streamNS = stream.GetAttribute("xmlns:stream");
			return (streamNS.Equals("http://etherx.jabber.org/streams"));
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
			
			// Namespaces from an earlier parse are dropped so that a reused instance holds only
			// this element's declarations.
			if(_namespaces.Count > 0)
				_namespaces.Clear();
			// The DefaultNamespaceURI setter also updates StreamType from the namespace string.
			this.DefaultNamespaceURI	= properties["stream:stream"].GetAttribute("xmlns");
			_version					= properties["stream:stream"].GetAttribute("version");
			_id							= properties["stream:stream"].GetAttribute("id");

			foreach(XmlAttribute xa in properties["stream:stream"].Attributes)
			{
				// Only xmlns:prefix declarations are collected. The stream prefix is skipped
				// because the stream element itself declares it. Add throws on a duplicate name.
				if(xa.Prefix.Length > 0 &&xa.Prefix.Equals("xmlns"))
				{
					if(!xa.LocalName.Equals("stream"))
						_namespaces.Add(xa.Name, xa.Value);
				}
			}
		}
		#endregion

		#region Properties...
		public string DefaultNamespaceURI
		{
			get
			{
				return _streamNamespace;
			}
			set
			{
				_streamNamespace = value;
				// The namespace string and StreamType are kept in step, and each setter updates
				// the other.
				_streamType		 = EnumHelper.NamespaceStringToStreamNamespaceEnum(value);
			}
		}

		public string ID
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		/// <summary>
		/// The live table is returned, so changes made by callers show up in the next
		/// GetProperties.
		/// </summary>
		public Hashtable Namespaces
		{
			get
			{
				return _namespaces;
			}
		}

		public StreamNamespaceEnum StreamType
		{
			get
			{
				return _streamType;
			}
			set
			{
				_streamType      = value;
				_streamNamespace = EnumHelper.StreamNamespaceEnumToNamespaceString(value);
			}
		}

		public string Version
		{
			get
			{
				return _version;
			}
			set
			{
				_version = value;
			}
		}

		/// <value>Returns the basic XML skeleton of the packet.</value>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument XML = new XmlDocument();
				XML.AppendChild(XML.CreateElement("stream:stream", "http://etherx.jabber.org/streams"));

				return XML;
			}
		}
        #endregion
    }

	/// <summary>
	/// Opening stream response for components
	/// </summary>
	public sealed class ComponentOpenStreamResponse : OpenStreamResponse
	{
		public ComponentOpenStreamResponse()
		{
			// The component accept namespace is set through StreamType. The stream prefix is
			// declared by hand because components do not send a version.
			this.StreamType = StreamNamespaceEnum.ComponentAccept;
			this.Namespaces.Add("xmlns:stream", "http://etherx.jabber.org/streams");
			this.Version = String.Empty;
		}

		public ComponentOpenStreamResponse(long socketID, string id):this() 
		{
			// Both values were already set by this(), so "xmlns:stream" is assigned through the
			// indexer rather than added a second time.
			this.StreamType = StreamNamespaceEnum.ComponentAccept;
			this.Namespaces["xmlns:stream"] = "http://etherx.jabber.org/streams";

			this.SocketID = socketID;
			this.ID = id;

			this.Version = String.Empty;
		}

		public override Packet CreateInstance()
		{
			return new ComponentOpenStreamResponse();
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement root = XML.DocumentElement;
			// A component opening must have no children, use the accept namespace, and carry from
			// and id.
			return (
				!root.HasChildNodes	&&
				root.Name.Equals("stream:stream") &&
				root.HasAttribute("xmlns") &&
				root.GetAttribute("xmlns") == "jabber:component:accept" &&
				root.HasAttribute("xmlns:stream") &&
				root.GetAttribute("xmlns:stream").Equals("http://etherx.jabber.org/streams") &&
				root.HasAttribute("from") &&
				root.HasAttribute("id")
				);
		}
	}
}
