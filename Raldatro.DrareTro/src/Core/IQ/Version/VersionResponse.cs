using System;
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.IQ.Version
{
	/// <summary>
	/// Summary description for VersionResponse.
	/// </summary>
	public sealed class VersionResponse : IQResultPacket
	{
		private string _name;
		private string _os;
		private string _version;

		/// <summary>
		/// Constructor
		/// </summary>
		public VersionResponse() : base("jabber:iq:version")
		{
			// no-op
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="request">Packet the response is in response to.</param>
		public VersionResponse(VersionRequest request) : base("jabber:iq:version", request)
		{
			// no-op
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="to">JID that this request is to.</param>
		/// <param name="from">JID that this request is from.</param>
		public VersionResponse(JabberID to, JabberID from) : base("jabber:iq:version")
		{
			// With no request, the addressing is set here. Name, version and os stay null until
			// assigned.
			this.To = to;
			this.From = from;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="to">JID that this request is to.</param>
		/// <param name="from">JID that this request is from.</param>
		/// <param name="name">Name of the application, such as "DrareTro."</param>
		public VersionResponse(JabberID to, JabberID from, string name) : base("jabber:iq:version")
		{
			this.To = to;
			this.From = from;
			this._name = name;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="to">JID that this request is to.</param>
		/// <param name="from">JID that this request is from.</param>
		/// <param name="name">Name of the application, such as "DrareTro."</param>
		/// <param name="version">Version of the application, such as "1.2.1.2."</param>
		public VersionResponse(JabberID to, JabberID from, string name, string version) : base("jabber:iq:version")
		{
			this.To = to;
			this.From = from;
			this._name = name;
			this._version = version;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="request">Request this response is in response to.</param>
		/// <param name="name">Name of the application, such as "DrareTro."</param>
		/// <param name="version">Version of the application, such as "1.2.1.2."</param>
		/// <param name="os">Operating system name, such as "Microsoft Windows NT/2000 [5.2.3790]."</param>
		public VersionResponse(VersionRequest request, string name, string version, string os) : base("jabber:iq:version", request)
		{
			// To and From are taken from the request by the base constructor.
			this._name = name;
			this._version = version;
			this._os = os;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="to">JID that this request is to.</param>
		/// <param name="from">JID that this request is from.</param>
		/// <param name="name">Name of the application, such as "DrareTro."</param>
		/// <param name="version">Version of the application, such as "1.2.1.2."</param>
		/// <param name="os">Operating system name, such as "Microsoft Windows NT/2000 [5.2.3790]."</param>
		public VersionResponse(JabberID to, JabberID from, string name, string version, string os) : base("jabber:iq:version")
		{
			this.To = to;
			this.From = from;
			this._name = name;
			this._version = version;
			this._os = os;
		}

		/// <summary>
		/// Creates an instance of the object
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance() 
		{
			// Returns an empty response to be filled through SetProperties.
			return new VersionResponse();
		}

		/// <see cref="Packet.GetProperties"/>
		public override void GetProperties(System.Xml.XmlNode properties)
		{
			base.GetProperties(properties);

			// Relies on the base class having written the iq and query elements; the lookup is by
			// element name.
			XmlElement query = properties["iq"]["query"];
			// All three children are written in the jabber:iq:version namespace, and null values
			// are passed to SetElementText as they are.
			XMLNodeUtilities.SetElementText(query, "name", _name, "jabber:iq:version");
			XMLNodeUtilities.SetElementText(query, "version", _version, "jabber:iq:version");
			XMLNodeUtilities.SetElementText(query, "os", _os, "jabber:iq:version");
		}
		/// <see cref="Packet.SetProperties"/>
		public override void SetProperties(System.Xml.XmlNode properties)
		{
			base.SetProperties(properties);

			// A missing child element passes a null node to GetNodeText.
			XmlElement query = properties["iq"]["query"];
			_name = XMLNodeUtilities.GetNodeText(query["name"]);
			_version = XMLNodeUtilities.GetNodeText(query["version"]);
			_os = XMLNodeUtilities.GetNodeText(query["os"]);
		}

		/// <summary>
		/// Gets/sets the name of the application responding.
		/// </summary>
		public string Name
		{
			// DebuggerStepThrough keeps the debugger from stepping into these plain accessors.
			[System.Diagnostics.DebuggerStepThrough]
			get {return _name;}
			[System.Diagnostics.DebuggerStepThrough]
			set {_name = value;}
		}
		
		/// <summary>
		/// Gets/sets the name of the operating system.
		/// </summary>
		public string OS
		{
			[System.Diagnostics.DebuggerStepThrough]
			get {return _os;}
			[System.Diagnostics.DebuggerStepThrough]
			set {_os = value;}
		}

		/// <summary>
		/// Gets/sets the version of the application responding.
		/// </summary>
		public string Version
		{
			[System.Diagnostics.DebuggerStepThrough]
			get {return _version;}
			[System.Diagnostics.DebuggerStepThrough]
			set {_version = value;}
		}
	}
}
