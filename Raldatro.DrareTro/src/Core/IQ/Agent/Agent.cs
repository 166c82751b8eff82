/*
 * Holds one agent entry as plain properties and converts it to and from XML. GetProperties writes
 * name, description, service and url as text child elements, and adds an empty element for each
 * flag that is true (transport, register, search, groupchat). SetProperties reads the same text
 * elements back and sets each flag by whether its element is present. Every constructor first
 * resets the strings to empty, the JabberID to a new instance and the namespace to
 * jabber:iq:agent, then overwrites whichever values it takes. The JabberID takes no part in either
 * conversion.
 */
using System.Diagnostics;
using System.Xml;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Agent
{
	/// <summary>
	/// Summary description for Agent.
	/// </summary>
	[Traceable( Raldatro.Trace.TraceLevel.Verbose )]
	public class Agent
	{
		private string _description;
		private bool _groupChat;
		private JabberID _jid;
		private string _name;
		/// <summary>
		/// Namespace given to every child element GetProperties writes. Each constructor sets it to
		/// jabber:iq:agent, and only the internal NamespaceURI setter changes it.
		/// </summary>
		private string _namespaceURI;
		private bool _register;
		private bool _search;
		private string _service;
		private bool _transport;
		private string _url;

		/// <summary>
		/// Leaves every flag false and every string empty.
		/// </summary>
		public Agent()
		{
			this._name = string.Empty;
			this._description = string.Empty;
			this._service = string.Empty;
			this._url = string.Empty;
			this._jid = new JabberID();
			this._namespaceURI = "jabber:iq:agent";
		}

		public Agent( string aName )
		{
			this._name = string.Empty;
			this._description = string.Empty;
			this._service = string.Empty;
			this._url = string.Empty;
			this._jid = new JabberID();
			this._namespaceURI = "jabber:iq:agent";

			this._name = aName;
		}

		public Agent( string aName, string aDescription )
		{
			this._name = string.Empty;
			this._description = string.Empty;
			this._service = string.Empty;
			this._url = string.Empty;
			this._jid = new JabberID();
			this._namespaceURI = "jabber:iq:agent";

			this._name = aName;
			this._description = aDescription;
		}


		/// <summary>
		/// Transport and register are left false and url stays empty.
		/// </summary>
		public Agent( string aName, string aDescription, string serviceText, JabberID jid, bool search, bool groupchat )
		{
			this._name = string.Empty;
			this._description = string.Empty;
			this._service = string.Empty;
			this._url = string.Empty;
			this._jid = new JabberID();
			this._namespaceURI = "jabber:iq:agent";

			this._name = aName;
			this._description = aDescription;
			this._service = serviceText;
			this._jid = jid;
			this._search = search;
			this._groupChat = groupchat;
		}
        
		/// <summary>
		/// Arguments are stored as given, so a null string or JabberID replaces the default set
		/// just above.
		/// </summary>
		public Agent( string aName, string aDescription, bool transport, string serviceText, bool register, string aurl, JabberID jid, bool search, bool groupchat )
		{
			this._name = string.Empty;
			this._description = string.Empty;
			this._service = string.Empty;
			this._url = string.Empty;
			this._jid = new JabberID();
			this._namespaceURI = "jabber:iq:agent";

			this._name = aName;
			this._description = aDescription;
			this._transport = transport;
			this._service = serviceText;
			this._register = register;
			this._url = aurl;
			this._jid = jid;
			this._search = search;
            this._groupChat = groupchat;
		}

		/// <summary>
		/// The node must be an XmlElement or the cast throws. Flag elements are appended rather
		/// than looked up, so calling this twice on the same element adds each true flag twice.
		/// </summary>
		public void GetProperties( XmlNode properties )
		{
			XmlElement root = (XmlElement) properties;

			XMLNodeUtilities.SetElementText( root, "name", this.Name, this._namespaceURI );
			XMLNodeUtilities.SetElementText( root, "description", this.Description, this._namespaceURI );
			XMLNodeUtilities.SetElementText( root, "service", this.Service, this._namespaceURI );
			XMLNodeUtilities.SetElementText( root, "url", this.URL, this._namespaceURI );
			if ( this.SupportsTransport )
			{
				root.AppendChild( root.OwnerDocument.CreateElement( "transport", this._namespaceURI ) );
			}
			if ( this.SupportsRegister )
			{
				root.AppendChild( root.OwnerDocument.CreateElement( "register", this._namespaceURI ) );
			}
			if ( this.SupportsSearch )
			{
				root.AppendChild( root.OwnerDocument.CreateElement( "search", this._namespaceURI ) );
			}
			if ( this.SupportsGroupChat )
			{
				root.AppendChild( root.OwnerDocument.CreateElement( "groupchat", this._namespaceURI ) );
			}
		}

		/// <summary>
		/// Lookups use the XmlNode name indexer, which returns the first child element with that
		/// name. A flag counts as true whenever its element exists, whatever it contains.
		/// </summary>
		public void	SetProperties( XmlNode properties )
		{
			this.Name = XMLNodeUtilities.GetNodeText( properties[ "name" ] );
			this.Description = XMLNodeUtilities.GetNodeText( properties[ "description" ] );
			this.SupportsTransport = ( properties[ "transport" ] != null );
			this.Service = XMLNodeUtilities.GetNodeText( properties[ "service" ] );
			this.SupportsRegister = ( properties[ "register" ] != null );
			this.URL = XMLNodeUtilities.GetNodeText( properties[ "url" ] );
			this.SupportsSearch = ( properties[ "search" ] != null );
			this.SupportsGroupChat = ( properties[ "groupchat" ] != null );
		}

		#region Properties

		public string Description
		{
			[DebuggerStepThrough]
			get{ return this._description; }
			[DebuggerStepThrough]
			set{ this._description = value; }
		}

		public JabberID JabberID
		{
			[DebuggerStepThrough]
			get{ return this._jid; }
			[DebuggerStepThrough]
			set{ this._jid = value; }
		}

		public string Name
		{
			[DebuggerStepThrough]
			get{ return this._name; }
			[DebuggerStepThrough]
			set{ this._name = value; }
		}

		/// <summary>
		/// Internal, so only this assembly can change the namespace that GetProperties writes into.
		/// </summary>
		internal string NamespaceURI
		{
			get{ return this._namespaceURI; }
			set{ this._namespaceURI = value; }
		}

		public string Service
		{
			[DebuggerStepThrough]
			get{ return this._service; }
			[DebuggerStepThrough]
			set{ this._service = value; }
		}

		public bool SupportsGroupChat
		{
			get{ return this._groupChat;}
			set{ this._groupChat = value; }
		}

		public bool SupportsRegister
		{
			[DebuggerStepThrough]
			get{ return this._register; }
			[DebuggerStepThrough]
			set{ this._register = value; }
		}

		public bool SupportsSearch
		{
			get{ return this._search; }
			set{ this._search = value; }
		}

		public bool SupportsTransport
		{
			[DebuggerStepThrough]
			get{ return this._transport; }
			[DebuggerStepThrough]
			set{ this._transport = value; }
		}

		public string URL
		{
			[DebuggerStepThrough]
			get{ return this._url; }
			[DebuggerStepThrough]
			set{ this._url = value; }
		}

		#endregion
	}
}
