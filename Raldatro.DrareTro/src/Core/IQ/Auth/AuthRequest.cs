/*
 * Base for auth set requests in the jabber:iq:auth namespace, carrying a user name and a resource.
 * The base class handles the rest of the packet, and this class adds those two values as text
 * elements under the iq element's query child, then reads them back from the same place.
 */
using System.Diagnostics;
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.IQ.Auth
{
	/// <summary>
	/// Summary description for AuthRequest.
	/// </summary>
	public abstract class AuthRequest : IQSetPacket
	{
		private string	_resource;
		private string	_userName;

		public AuthRequest() : base("jabber:iq:auth")
		{
			this._userName		= string.Empty;
			this._resource		= string.Empty;
		}

		public AuthRequest(string userName, string resource) : base("jabber:iq:auth")
		{
			this._userName		= string.Empty;
			this._resource		= string.Empty;

			this._userName		= userName;
			this._resource		= resource;
		}
        
		/// <summary>
		/// Runs after base.GetProperties, which must already have produced the iq element and its
		/// query child. Both lookups here assume they exist.
		/// </summary>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);

			XmlNode		iq		= properties[ "iq" ];

			XmlElement	query	= iq[ "query" ];

			XMLNodeUtilities.SetElementText( query, "username", this._userName, "jabber:iq:auth" );
			XMLNodeUtilities.SetElementText( query, "resource", this._resource, "jabber:iq:auth" );
		}

		/// <summary>
		/// Reads username and resource from the same iq/query path that GetProperties writes, after
		/// the base class has read its own part.
		/// </summary>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			XmlNode		iq			= properties[ "iq" ];

			XmlElement	query		= iq[ "query" ];

			XmlElement	username	= query[ "username" ];

			this._userName			= XMLNodeUtilities.GetNodeText( username );

			XmlElement	resource	= query[ "resource" ];

			this._resource			= XMLNodeUtilities.GetNodeText( resource );
		}

		#region Properties

		public string Resource
		{
			[DebuggerStepThrough]
			get{ return this._resource; }
			[DebuggerStepThrough]
			set{ this._resource = value; }
		}

		public string UserName
		{
			[DebuggerStepThrough]
			get{ return this._userName; }
			[DebuggerStepThrough]
			set{ this._userName = value; }
		}

		#endregion
	}
}
