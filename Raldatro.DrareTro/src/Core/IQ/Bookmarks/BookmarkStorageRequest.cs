using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bookmarks
{
    /// <summary> Request storing the bookmarks on the server
    /// </summary>
    public class BookmarkStorageRequest : IQSetPacket
    {
    	/// <summary>The full set of the bookmarks that have been transferred </summary>
    	public BookmarkItems Bookmarks
    	{
            [System.Diagnostics.DebuggerStepThrough]
    		get
    		{
    			return _bookmarks.Bookmarks;
    		}
    	}
    	/// <summary>The full set of the conferences  </summary>
    	public ConferenceItems ConferenceItems
    	{
            [System.Diagnostics.DebuggerStepThrough]
    		get
    		{
    			return _bookmarks.ConferenceItems;
    		}
    	}
    	// Bookmarks stored on the server
    	private AllBookmarks _bookmarks;
    	
    	/// <summary> Standard Constructor. Creator must set the storage bookmarks to
    	/// use this class properly
    	/// </summary>
    	public BookmarkStorageRequest() : base( JabberConstants.NAMESPACE_PRIVATE)
    	{
    		// Starts empty; callers fill Bookmarks and ConferenceItems before sending.
    		_bookmarks = new AllBookmarks();
    	}
    	
    	/// <summary> Gets the properties from this packet</summary>
    	/// <seealso cref="Packet.GetProperties">
    	/// </seealso>
    	public override void  GetProperties(XmlNode properties)
    	{
    		base.GetProperties (properties);
    
    		// Assumes the base created the private query element; storage is added in the
    		// bookmarks namespace.
    		XmlNode storageNode = XMLNodeUtilities.GetCreateElement( properties[ Strings.iq ][ Strings.query ], "storage", JabberConstants.NAMESPACE_JABBER_BOOKMARKS, false );
    		_bookmarks.GetProperties(storageNode);
    	}
    	
    	/// <summary> Determines if the XML is a bookmark storage request</summary>
    	/// <seealso cref="Packet.MatchesXML">
    	/// </seealso>
    	public override bool  MatchesXML(XmlDocument XML)
    	{
    		XmlElement doc = XML.DocumentElement;
    		// Only set requests match, so a get for stored bookmarks is not handled here.
    		if ( doc.Name == Strings.iq && doc.GetAttribute(Strings.type).Equals( Strings.set ) )
    		{
                XmlElement queryNode = XMLNodeUtilities.GetElement(doc, Strings.query, JabberConstants.NAMESPACE_PRIVATE);
                // Both the private query and a bookmarks storage child must exist; other private
                // data is left to other packets.
                if ( queryNode != null && XMLNodeUtilities.GetElement( queryNode, "storage", JabberConstants.NAMESPACE_JABBER_BOOKMARKS ) != null )
    			{
    				return true;
    			}
    		}
    		return false;
    	}
    	
    	/// <summary> Sets the packet's properties from the XML node 
    	/// 
        /// </summary>
        /// <seealso cref="Packet.SetProperties"/>
    	public override void  SetProperties(XmlNode properties)
    	{
    		base.SetProperties (properties);
    		// Looks up storage by name only, relying on MatchesXML having checked its namespace.
    		XmlNode storageNode = properties[ Strings.iq ][ Strings.query ][ "storage" ];
    		_bookmarks.SetProperties( storageNode );
    	}
    }
}
