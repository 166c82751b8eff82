namespace Raldatro.DrareTro.Core.IQ.ResourceBinding
{
	using System.Xml;
	using Raldatro.DrareTro.Base;

	/// <summary>
	/// This IQ is for returning the resource bind response.  This will be 
	/// the full resource name and/or id.
	/// 
	/// After a client successfully connects to a server, it needs to bind a 
	/// resource to the stream, in case the client wants the server to handle 
	/// delivery of messages to more than one resource associated with a connected 
	/// resource.
	/// </summary>
	public sealed class ResourceBindResponse : IQResultPacket
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ResourceBindResponse() : base("urn:ietf:params:xml:ns:xmpp-bind", "bind")
		{
			this._jid = new JabberID();
		} // ResourceBindResponse

		/// <summary>
		/// Constructor.
		/// </summary>
		public ResourceBindResponse(JabberID theJID) : base("urn:ietf:params:xml:ns:xmpp-bind", "bind")
		{
			this._jid = new JabberID();
			// The new JabberID made just above is replaced straight away, so a null theJID leaves
			// JID null and GetProperties would then throw.
			this._jid = theJID;
		} // ResourceBindResponse

		/// <summary>
		/// Constructor.
		/// </summary>
		public ResourceBindResponse(JabberID theJID, long scktID, string id) : base("urn:ietf:params:xml:ns:xmpp-bind", "bind")
		{
			this._jid = new JabberID();
			this._jid = theJID;
			this.SocketID = scktID;
			this.ID = id;
		} // ResourceBindResponse

		/// <summary>
		/// Internal method to create a new instance of this type.
		/// </summary>
		public override Packet CreateInstance()
		{
			return new ResourceBindResponse();
		} // CreateInstance

		/// <summary>
		/// Format this object to xml.
		/// </summary>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
			// base.GetProperties must run first, because it creates the iq and bind elements that
			// are indexed here.
			XMLNodeUtilities.SetElementText( properties["iq"]["bind"], "jid", this._jid.ToString(), "urn:ietf:params:xml:ns:xmpp-bind" );
		} // GetProperties

		/// <summary>
		/// Format from xml to this object.
		/// </summary>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			// This expects iq/bind/jid to be present; indexing a missing element gives null.
			this._jid = new JabberID(XMLNodeUtilities.GetNodeText(properties["iq"]["bind"]["jid"]));
		} // SetProperties

		/// <summary>
		/// Gets or sets the jabber ID.
		/// </summary>
		public JabberID JID 
		{
			get{ return this._jid; } 
			set{ this._jid = value; }
		} // JID

		#region Instance Variables

		/// <summary>
		/// Jabber id of connected user.
		/// </summary>
		private JabberID _jid;

		#endregion // Instance Variables
	} // ResourceBindResponse
} // Raldatro.DrareTro.Core.IQ.ResourceBinding
