/*
 * Models an in-band registration set request. The constructors fill the username, password, key
 * and a table of extra field names. GetProperties writes them as children of the
 * jabber:iq:register query, and SetProperties reads them back from received XML. MatchesXML
 * accepts iq set packets whose register query has no remove child. Extra fields live in a
 * Hashtable keyed by element name.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Raldatro.DrareTro.Base;
using System.Xml;

namespace Raldatro.DrareTro.Core.IQ.Register
{
	/// <summary>
	///<para> Represents a Client Registration Packet.</para>
	///<para><span class="code_gray">&lt;iq type='set' id='reg1'&gt;</span></para>
	///<para>	<span class="code_gray">&lt;query xmlns='jabber:iq:register'&gt;</span></para>
	///<para>		<span class="code_gray">&lt;username&gt;someone&lt;/username&gt;</span></para>
	///<para>		<span class="code_gray">&lt;password&gt;secret&lt;/password&gt;</span></para>
	///<para>		<span class="code_gray">&lt;email&gt;someone@mail.example&lt;/email&gt;</span></para>
    ///<para>		<span class="code_gray">&lt;key&gt;1234567890&lt;/key&gt; <i>(Can be Optionally Added - from RegisterInfoResponse.Key)</i></span></para>
    ///<para>		<span class="code_gray">&lt;".." resource="../"&gt; <i>(Can be Added for each additional requested item - from RegisterInfoResponse.RequestedFields)</i></span></para>
	///<para>		<span class="code_gray">&lt;".." resource="../"&gt; One For Each Element you want to add. This can include things like email address, real name, etc.&gt; <i>(Can be Optionally Added</i></span></para>
	///<para>	<span class="code_gray">&lt;/query&gt;</span></para>
	///<para><span class="code_gray">&lt;/iq&gt;</span></para>
	///<para><b>For more info, see:</b></para>
	///<para><a href='http://www.xmpp.org/xmpp-protocols/xmpp-extensions/xep-0077.html'>Jabber-IM Project Internet-Draft Page</a></para>
	///</summary>
	public class RegisterRequest : IQSetPacket
	{
		#region Member Variables
		/// <summary>
		/// Maps extra element names to their text; both key and value pass through Convert.ToString
		/// when written, so non-string entries are emitted in string form.
		/// </summary>
		private Hashtable _additionalFields;	

		private string _key;
		private string _password;
		private string _username;
		#endregion Member Variables

		#region Constructors
		public RegisterRequest()
			:
			base( "jabber:iq:register", typeof( IQResultResponse )  )
        {
			_username = string.Empty;
			_password = string.Empty;
			_key = string.Empty;
			_additionalFields = new Hashtable();
        }

		/// <summary>
		/// Chains to the four-argument constructor with the username and key from regInfoResp, then
		/// adds each requested field name with an empty value; a name listed twice makes
		/// Hashtable.Add throw.
		/// </summary>
		public RegisterRequest( JabberID to, string password, RegisterInfoResponse regInfoResp )
			:
			this( to, regInfoResp.Username, password, regInfoResp.Key ) 
		{
			foreach ( string key in  regInfoResp.RequestedFields )
			{
				_additionalFields.Add( key, String.Empty ); 
			}
		}

		public RegisterRequest( JabberID to, string username, string password, string key )
			:
			base( "jabber:iq:register", typeof( IQResultResponse )  )
		{
			_username = string.Empty;
			_password = string.Empty;
			_key = string.Empty;
			_additionalFields = new Hashtable();
        
			To = to;
			Username = username;
			Password = password;
			Key = key;
		}
		#endregion Constructors

		#region Public Methods
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);

			XmlElement query = properties["iq"]["query"];

			XMLNodeUtilities.SetElementText( query, "key", _key, "jabber:iq:register" );
           
			// Username and password are created with GetCreateElement so they always appear in the
			// query, while key and the extra fields go through SetElementText.
			XMLNodeUtilities.SetElementTextDontRemove( XMLNodeUtilities.GetCreateElement( query, "username", "jabber:iq:register", false ), _username );

			XMLNodeUtilities.SetElementTextDontRemove( XMLNodeUtilities.GetCreateElement( query, "password", "jabber:iq:register", false ), _password );

			// Hashtable enumeration order is unspecified, so extra elements may be written in a
			// different order than they were added.
			foreach ( DictionaryEntry pair in _additionalFields )
			{
				XMLNodeUtilities.SetElementText( query, Convert.ToString( pair.Key ), Convert.ToString( pair.Value ), "jabber:iq:register" );
			}
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement rootElement = XML.DocumentElement;

            if (rootElement.Name == "iq" && rootElement.GetAttribute("type") == "set")
            {
                XmlElement queryElement = rootElement["query"];
                // The query is found by name and its namespace is then checked; a query that
                // carries a remove child is not matched here.
                if (queryElement != null &&
                    queryElement.NamespaceURI == "jabber:iq:register" &&
                    queryElement["remove"] == null)
                {
                    return true;
                }
            }
            return false;  
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			_username = XMLNodeUtilities.GetNodeText( properties["iq"]["query"]["username"]);
			_password = XMLNodeUtilities.GetNodeText( properties["iq"]["query"]["password"]);
			_key = XMLNodeUtilities.GetNodeText( properties["iq"]["query"]["key"]);
			// The table is replaced rather than cleared, so a Hashtable handed out earlier through
			// AdditionalFields keeps its old entries.
			_additionalFields = new Hashtable();
			foreach (XmlElement e in properties["iq"]["query"].ChildNodes) 
			{
				// Every child other than username, password and key becomes an extra field holding
				// its inner text; names are compared case-sensitively.
				if(!(e.Name.Equals("username") || e.Name.Equals("password") || e.Name.Equals("key")))
				{
					_additionalFields.Add( e.Name, e.InnerText );
				}
			}
		}
		#endregion Public Methods

		#region Public Properties

		/// <summary>
		/// Returns the live table, so entries added through it are written by the next
		/// GetProperties call.
		/// </summary>
		public Hashtable AdditionalFields
		{
			get { return _additionalFields; }
			set { _additionalFields = value; }
		}
		public string Key
		{
			[DebuggerStepThrough]
			get { return _key; }
			[DebuggerStepThrough]
			set { _key = value; }
		}
		public string Password
		{
			[DebuggerStepThrough]
			get { return _password; }
			[DebuggerStepThrough]
			set { _password = value; }
		}
		public string Username
		{
			[DebuggerStepThrough]
			get { return _username; }
			[DebuggerStepThrough]
			set { _username = value; }
		}
		#endregion Public Properties
	}
}
