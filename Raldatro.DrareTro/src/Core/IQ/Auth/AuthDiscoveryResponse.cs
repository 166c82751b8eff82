using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Auth
{
	/// <summary>
	/// <para>It represnts <span class="code_gray">&lt;iq type='result' id='auth_1'&gt;</span></para>
	/// <para>	<span class="code_gray">&lt;query xmlns='jabber:iq:auth'&gt;</span></para>
	/// <para>	   &lt;username/&gt;</para>
	/// <para>	   &lt;password/&gt;</para>
	/// <para>	   &lt;digest/&gt;</para>
	/// <para>	   &lt;resource/&gt;</para>
	/// <para>	<span class="code_gray">&lt;/query&gt;</span></para>
	/// <para><span class="code_gray">&lt;/iq&gt;</span></para>
	/// <para>The client uses the field names in the reply to determine what <span class="cssClassPropertyTitle">Authentication Type</span>s the server supports.</para>
	/// <para><i>NOTE:</i> Be advised that many XMPP servers do not fully implement the Non-SASL specification and may return unexpected results.</para>
	/// </summary>
	public class AuthDiscoveryResponse : IQResultPacket
	{
		#region Member Variables
		private bool _supportDigest;
		private bool _supportPlainText;
		#endregion Member Variables

		#region Constructors
		/// <summary>
		/// Both methods default to supported, so a response built locally advertises password and
		/// digest.
		/// </summary>
		public AuthDiscoveryResponse()
			: base( "jabber:iq:auth" )
		{
			_supportDigest = true;
			_supportPlainText = true;
		}
		#endregion Constructors	  

		#region Public Methods
		/// <summary>
		/// Username and resource are always written; password and digest only for the methods
		/// flagged as supported.
		/// </summary>
		public override void GetProperties( XmlNode properties )
		{
			base.GetProperties( properties );

			XmlElement iq = properties[ "iq" ];
			XmlElement query = iq[ "query" ];  

			//username
			XMLNodeUtilities.GetCreateElement( query, "username", "jabber:iq:auth", false );
		  
			//resource
			XMLNodeUtilities.GetCreateElement( query, "resource", "jabber:iq:auth", false );

			if ( _supportPlainText )
			{
				//password
				XMLNodeUtilities.GetCreateElement( query, "password", "jabber:iq:auth", false );  
			}

			if ( _supportDigest )
			{	
				//digest
				XMLNodeUtilities.GetCreateElement( query, "digest", "jabber:iq:auth", false );
			}
		}

		/// <summary>
		/// A result counts as an auth discovery only when its query has both username and resource.
		/// </summary>
		public override bool MatchesXML( XmlDocument XML )
		{
			XmlElement rootElement = XML.DocumentElement; 
			if ( rootElement.Name.Equals( "iq" ) && rootElement.GetAttribute( "type" ).Equals( "result" ) )
			{
				XmlElement queryElement = XMLNodeUtilities.GetElement( rootElement, "query", "jabber:iq:auth" );
				if ( queryElement != null )
				{
					//The username and resource tags have to be present.
					if ( XMLNodeUtilities.GetElement( queryElement, "username", "jabber:iq:auth" ) != null
						&& XMLNodeUtilities.GetElement( queryElement, "resource", "jabber:iq:auth" ) != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			XmlNode iq = properties["iq"];
			XmlNode query = iq["query"];
			// Both flags reset first, so a method not listed in the reply reads as unsupported.
			_supportDigest = false;
			_supportPlainText = false;
			foreach (XmlNode node in query.ChildNodes) 
			{
				// The element name is lowercased, so "Digest" and "DIGEST" both match.
				switch (node.Name.ToLower())
				{
					case "digest":
						_supportDigest = true;
						break;
					case "password":
						_supportPlainText = true;
						break;
				}	
			}
		}
		#endregion Public Methods

		#region Public Properties

		/// <summary>
		/// <para><c>AuthDiscoveryResponse.SupportDigest</c> is a variable used to indicate whether the server supports Digest authentication.</para>
		/// </summary>
		public bool SupportDigest 
		{
			get { return _supportDigest; }
			set
			{
				_supportDigest = value;
			}
		}

		/// <summary>
		/// <para><c>AuthDiscoveryResponse.SupportPlainText</c> is a variable used to indicate whether the server supports Non-SASL PlainTextpassword authentication.</para>
		/// </summary>
		public bool SupportPlainText 
		{
			get { return _supportPlainText; }
			set
			{
				_supportPlainText = value;
			}
		}

		
		#endregion Public Properties
	}

}
