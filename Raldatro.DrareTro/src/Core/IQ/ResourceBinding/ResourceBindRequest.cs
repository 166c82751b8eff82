using System;
using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.ResourceBinding
{
	/// <summary>
	/// ResourceBindRequest packet
	/// <code>
	/// outgoing 
	/// <iq id="aaa2e" type="set">
	///  <bind xmlns="urn:ietf:params:xml:ns:xmpp-bind"/>
	/// </iq>
	/// </code>
	/// Ex:
	/// <code>
	/// incoming
	/// <iq type='result' id='aaa2e'>
	/// <bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'>
	/// <jid>ranger@example.com/30cba02</jid>
	/// </bind>
	/// </iq>
	/// </code>
	/// In the above incoming example, resulting in the client's JID of 
	/// ranger@example.com/30cba02.
	/// </summary>
	public sealed class ResourceBindRequest : IQSetPacket
	{
		private string	_resource;

		#region Constructor(s)
		/// <summary>
		///  Default Constructor. Create and instantiate ResourceBindRequest packet.
		/// </summary>
		public ResourceBindRequest() : 
			base( JabberConstants.NAMESPACE_RESOURCEBIND, Strings.bind, typeof(ResourceBindResponse) )
		{
			// Never null by default, so GetProperties always has text to write.
			_resource	= String.Empty;
		}
		
		/// <summary>
		/// Constructor
		/// Used by the client to resolve conflicts, but may be completely overridden BY a server
		/// </summary>
		/// <param name="theResource">Resource to be used</param>
		public ResourceBindRequest(string theResource) : 
			base( JabberConstants.NAMESPACE_RESOURCEBIND, Strings.bind, typeof(ResourceBindResponse) )
		{
			_resource	= String.Empty;
			// Overwrites the empty default; a null argument stores null.
			_resource	= theResource;
		}
		#endregion
				
		#region Overridden Methods
		/// <summary>
		/// Create instance of ResourceBindRequest
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance()
		{
			return new ResourceBindRequest();
		}

		/// <summary>
		/// Get the XML packet of the Bind from a string
		/// </summary>
		/// <returns>ResourceBindRequest</returns>
		public override void GetProperties (XmlNode properties)
		{
			base.GetProperties (properties);
			// Writes the resource child inside bind in the bind namespace; an empty resource asks
			// the server to choose one.
			XMLNodeUtilities.SetElementText( properties["iq"][Strings.bind],Strings.resource, this._resource, JabberConstants.NAMESPACE_RESOURCEBIND);
		}
	

		/// <summary>
		/// Set the Packet properties from the XML node set
		/// </summary>
		/// <param name="Properties">XML Node set to retrieve the values from</param>
		public override void SetProperties (XmlNode properties)
		{
			base.SetProperties (properties);

			// Throws if the packet has no bind element; a missing resource child is read through
			// GetNodeText.
			this._resource		= XMLNodeUtilities.GetNodeText( properties["iq"][Strings.bind][Strings.resource] );
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// Resource to be bound. Resource may only
		/// be overriden by the server during a session bind.
		/// </summary>
		public string		  Resource
		{
			get
			{
				return _resource;
			}
			set
			{
				_resource = value;
			}
		}
		#endregion
	}
}
