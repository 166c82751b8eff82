using System.Collections.Generic;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Message;

namespace Raldatro.DrareTro.Core.MultiUserChat.Message
{
    /// <summary> Summary of InvitationMessage. 
    /// </summary>
    public class InvitationMessage:AbstractMessagePacket, ITranslatablePacket
    {
    	/// <summary> The bodies of the message by culture name.
    	/// </summary>
    	public System.Collections.Generic.Dictionary<string, string> BodiesByCulture
    	{
    		get
    		{
    			return _bodiesByCulture;
    		}
    	}
    	/// <summary> The body of the message for the default culture.
    	/// </summary>
    	public string Body
    	{
    		[System.Diagnostics.DebuggerStepThrough]
    		get
    		{
    			string body;
    			// The empty-string key holds the body for the default culture; a missing entry
    			// reads as empty text.
    			if ( _bodiesByCulture.TryGetValue( string.Empty, out body ) )
    				return body;
    			return string.Empty;
    		}
    		[System.Diagnostics.DebuggerStepThrough]
    		set
    		{
    			_bodiesByCulture[ string.Empty ] = value;
    		}
    	}
    	/// <summary> Gets or sets the "Continued" flag. If a chat room is active, the "Continued" element instructs the recipient's client to join the active chat room.
    	/// If a chat room is not active, the recipient's client should create a chat room using the settings provided by the room information inthe invitation packet
    	/// </summary>
    	public bool Continued
    	{
    		get
    		{
    			return _continued;
    		}
    		
    		set
    		{
    			_continued = value;
    		}
    	}
    	/// <summary> Gets or sets the JID of the inviter.</summary>
    	/// <returns> the JID of the inviter
    	/// </returns>
    	public bool Directed { get; set; }
    	public JabberID InvitationFrom
    	{
    		get
    		{
    			return _invitationFrom;
    		}
    		
    		set
    		{
    			_invitationFrom = value;
    		}
    	}
    	/// <summary> Gets or sets the invitee's JID.
    	/// </summary>
    	public JabberID InvitationTo
    	{
    		get
    		{
    			return _invitationTo;
    		}
    		
    		set
    		{
    			_invitationTo = value;
    		}
    	}
    	/// <summary> Gets or sets the password required to join the room.
    	/// </summary>
    	/// <returns> The invitation paswsword if it exists. 
    	/// </returns>
    	public string Password
    	{
    		get
    		{
    			return _password;
    		}
    		
    		set
    		{
    			_password = value;
    		}
    	}
    	/// <summary> Gets or sets the reason that the user was invited. This is
    	/// kept in the body.
    	/// </summary>
    	public string Reason
    	{
    		get
    		{
    			// Reason and Body share the default-culture entry, so setting one changes the
    			// other.
    			return Body;
    		}
    		
    		set
    		{
    			this.Body = value;
    		}
    	}
    	/// <summary> Gets or sets the JID of the room the user has been invited to. This is also
    	/// the to address
    	/// </summary>
    	/// <returns> The JID of the chat room
    	/// </returns>
    	public JabberID RoomJID
    	{
    		get
    		{
    			return To;
    		}
    		
    		set
    		{
    			// The room address is the stanza's To, so changing RoomJID redirects the message.
    			To = value;
    		}
    	}

        // various hash tables by which one may store their information
    	private Dictionary<string, string> _bodiesByCulture;
    	// whether this message has the "continued" flag; inviter can
    	// set so that invitee in a "continued" invitation message can extend the session
    	// instead of starting a new one if inviter and invitee are both in the same conference room
    	private bool _continued;
    	// the sender of the invitation
    	private JabberID _invitationFrom;
    	// the invitee to whom this invitation is directed
    	private JabberID _invitationTo;
    	// optional password to the room in case it's password protected
    	private string _password;
    	
    	/// <summary> Constructor
    	/// Used if a subclass wishes to create their own extended version  
    	/// </summary>
    	public InvitationMessage():base()
    	{
    		// Non-null defaults let GetProperties serialise an invitation that was never filled
    		// in.
    		_invitationTo = new JabberID();
    		_invitationFrom = new JabberID();
    		_password = string.Empty;
    	    _bodiesByCulture = new Dictionary<string, string>();
    	}
    	
    	/// <summary> Constructor
    	/// </summary>
    	/// <param name="roomJID">The address of the chat room
    	/// </param>
    	/// <param name="invitee">The JID of the user to invite
    	/// </param>
    	/// <param name="reason">The reason the user is invited
    	/// </param>
    	public InvitationMessage(JabberID roomJID, JabberID invitee, string reason):base()
    	{
    		_invitationTo = new JabberID();
    		_invitationFrom = new JabberID();
    		_password = string.Empty;
    	    _bodiesByCulture = new Dictionary<string, string>();
    		this.To = roomJID;
    		_invitationTo = invitee;
    		// Goes through Body so the reason lands under the default-culture key.
    		this.Body = reason;
    	}
    	
    	/// <summary> Constructor
    	/// </summary>
    	/// <param name="roomJID">The address of the chat room
    	/// </param>
    	/// <param name="invitee">The JID of the user to invite
    	/// </param>
    	/// <param name="inviteReason">The reason the user is invited
    	/// </param>
    	/// <param name="invitePassword">The room's password
    	/// </param>
    	public InvitationMessage(JabberID roomJID, JabberID invitee, string inviteReason, string invitePassword):base()
    	{
    		_invitationTo = new JabberID();
    		_invitationFrom = new JabberID();
    		_password = string.Empty;
    	    _bodiesByCulture = new Dictionary<string, string>();
    		this.To = roomJID;
    		_invitationTo = invitee;
    		this.Body = inviteReason;
    		_password = invitePassword;
    	}
    	
    	/// <summary> Create a new copy of this message object with no set data.
    	/// 
    	/// </summary>
    	/// <returns> A new message object
    	/// </returns>
    	public override Packet CreateInstance()
    	{
    		return new InvitationMessage();
    	}
    	/// <summary> Give the invitation its unique serialization
    	/// 
    	/// </summary>
    	/// <seealso cref="Packet.GetProperties">
    	/// </seealso>
    	public override void  GetProperties(XmlNode properties)
    	{
    		base.GetProperties ( properties );
    		XmlElement xml = properties[ "message" ];
    
            // Writes every culture's body as a language-tagged body element before the invite
            // extension.
            this.GetPropertiesForLangEnabledElement( "body", xml, _bodiesByCulture );

    		XmlElement xElement = XMLNodeUtilities.GetCreateElement( xml, "x", JabberConstants.NAMESPACE_MUC_USER, true );
    		// The invite element goes inside the muc user x element, created if not already
    		// present.
    		XmlElement inviteElement = XMLNodeUtilities.GetCreateElement( xElement, "invite", JabberConstants.NAMESPACE_MUC_USER, false );
    		XMLNodeUtilities.SetAttribute( inviteElement, "to", _invitationTo );
    		XMLNodeUtilities.SetAttribute( inviteElement, "from", _invitationFrom );
    		XMLNodeUtilities.SetElementText( inviteElement, "reason", Body, JabberConstants.NAMESPACE_MUC_USER );
    		// Password is written on the x element, beside invite, not inside it.
    		XMLNodeUtilities.SetElementText( xElement, "password", _password, JabberConstants.NAMESPACE_MUC_USER );
    		if ( _continued )
    		{
    			// Continue is only written when set; SetProperties reads its mere presence as
    			// true.
    			XMLNodeUtilities.GetCreateElement( inviteElement, "continue", JabberConstants.NAMESPACE_MUC_USER, true );
    		}
    		
    		// A conference x element carrying the body is added only when both an inviter and a
    		// reason are known.
    		if ( _invitationFrom != null && ! _invitationFrom.IsEmpty && !Body.Equals( string.Empty ))
    		{
    			XMLNodeUtilities.SetElementText( XMLNodeUtilities.GetCreateElement( xml, "x", JabberConstants.NAMESPACE_CONFERENCE, true ), Body );
    		}
    	}

        /// <summary>
        /// Returns the language _elements that are translatable on the specific cultures.
        /// </summary>
        /// <returns>An array of translatable language _elements</returns>
        public Dictionary<string, string>[] LanguageElementsToTranslate()
        {
            return new Dictionary<string, string>[] { this._bodiesByCulture };
        }

        /// <summary> Determines if this XML packet matches this class. If the
    	/// child node of x of the muc#namespace and invite does not exist
    	/// then this invitation will fail
    	/// 
    	/// </summary>
    	/// <returns> True if the XML Document matches this protocol
    	/// </returns>
    	/// <seealso cref="Packet.MatchesXML">
    	/// </seealso>
    	public override bool  MatchesXML(XmlDocument XML)
    	{
            XmlElement nElement = XMLNodeUtilities.GetElement( XML.DocumentElement, "x", JabberConstants.NAMESPACE_MUC_USER );
			// Requires an invite child of the muc user x element; the root name is not checked.
			return ( nElement != null && nElement["invite"] != null );
    	}

    	/// <summary>
        /// Sets the packet properties.
        /// </summary>
    	public override void  SetProperties(XmlNode properties)
    	{
    		base.SetProperties ( properties );
    		XmlElement xml = properties[ "message" ];
            this.SetPropertiesForLangEnabledElement( "body", xml, _bodiesByCulture );
    		XmlElement xElement = XMLNodeUtilities.GetElement( xml, "x", JabberConstants.NAMESPACE_MUC_USER );
    		// MatchesXML guarantees the x and invite elements, so a packet that did not match
    		// throws here.
    		XmlElement inviteNode = xElement[ "invite" ];
    		XmlElement continuedNode = XMLNodeUtilities.GetElement( inviteNode, "continue", JabberConstants.NAMESPACE_MUC_USER );
    		_continued = !(continuedNode == null);
    		_invitationFrom = new JabberID( inviteNode.GetAttribute("from"));
    		_invitationTo = new JabberID( inviteNode.GetAttribute("to"));
    		// The reason element overwrites the default-culture body read above from the body
    		// elements.
    		Body = XMLNodeUtilities.GetNodeText( inviteNode["reason"] );
    		// Password is read from the x element, matching where GetProperties writes it.
    		_password = XMLNodeUtilities.GetNodeText( xElement["password"] );
    	}
    }
}
