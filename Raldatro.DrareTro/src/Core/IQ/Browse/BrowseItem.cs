/*
 * Represents one entry of a jabber:iq:browse result and converts it to and from XML. SetProperties
 * reads the jid, category, type, name and version, passes the child items to BrowseItems, and
 * collects the text of each ns child. GetProperties writes the same fields back as attributes,
 * then the child items, then one ns element per namespace. The legacy flag moves the category: in
 * legacy mode it is the element's own name and no category attribute is written; otherwise it is a
 * "category" attribute.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Browse
{
    public class BrowseItem
    {
        #region Private Fields

        private string _Category;
        private BrowseItems _Items;
        private JabberID _JID;
        private string _Name;
        private BrowseNamespaces _Namespaces;
        private string _Type;
        private string _Version;
        /// <summary>
        /// Set only by constructors. It selects the category format here and is passed down to the
        /// child items.
        /// </summary>
        private bool _isLegacy;

        #endregion

        #region Constructors

        /// <summary>
        /// Every field starts empty rather than null, so GetProperties works on a freshly built
        /// item.
        /// </summary>
        public BrowseItem()
        {
            this._JID = new JabberID();
            this._Category = String.Empty;
            this._Type = String.Empty;
            this._Name = String.Empty;
            this._Version = String.Empty;
            this._Items = new BrowseItems();
            this._Namespaces = new BrowseNamespaces();
        }

        /// <summary>
        /// Does the same field setup as the default constructor, then records the legacy flag.
        /// </summary>
        public BrowseItem( bool isLegacy )
        {
            this._JID = new JabberID();
            this._Category = String.Empty;
            this._Type = String.Empty;
            this._Name = String.Empty;
            this._Version = String.Empty;
            this._Items = new BrowseItems();
            this._Namespaces = new BrowseNamespaces();

            this._isLegacy = isLegacy;
        }

        /// <summary>
        /// Chains to the default constructor so the child collections exist before SetProperties
        /// clears and refills them.
        /// </summary>
        public BrowseItem( XmlElement dataNode, bool isLegacy )
            : this()
        {
            this._isLegacy = isLegacy;
            this.SetProperties( dataNode );
        }
        #endregion Constructors

        #region Public Methods
        public void GetProperties( XmlElement properties )
        {
            XMLNodeUtilities.SetAttribute( properties, "jid", this._JID.FullJabberID );
            XMLNodeUtilities.SetAttribute( properties, "type", this._Type );
            XMLNodeUtilities.SetAttribute( properties, "name", this._Name );
            XMLNodeUtilities.SetAttribute( properties, "version", this._Version );
            // In legacy mode no category attribute is written. GetProperties cannot rename the
            // element it receives, so the element name is left as the caller created it.
            if ( !this._isLegacy )
            {
                XMLNodeUtilities.SetAttribute( properties, "category", this._Category );
            }
            this._Items.GetProperties( properties, this._isLegacy );
            
            XmlNode nsNode;
            foreach ( string Namespace in this._Namespaces )
            {
                // Each ns element is created in the jabber:iq:browse namespace and holds one
                // namespace string as its text.
                nsNode = properties.OwnerDocument.CreateElement( "ns", "jabber:iq:browse" );

                nsNode.InnerText = Namespace;

                properties.AppendChild( nsNode );
            }
        }

        public void SetProperties( XmlElement properties )
        {
            // GetAttribute returns an empty string for a missing attribute, so absent fields
            // become empty rather than null.
            this._JID.FullJabberID = properties.GetAttribute( "jid" );
            if ( this._isLegacy)
            {
                // In legacy mode the category is taken from the element's own name.
                this._Category = properties.Name;
            }
            else
            {
                this._Category = properties.GetAttribute( "category" );
            }
            this._Type = properties.GetAttribute( "type" );
            this._Name = properties.GetAttribute( "name" );
            this._Version = properties.GetAttribute( "version" );
            // Both collections are cleared before refilling, so calling SetProperties again does
            // not accumulate children.
            this._Items.Clear();
            this._Items.SetProperties( properties, this._isLegacy );
            this._Namespaces.Clear();
            foreach ( XmlNode tmpNode in properties.ChildNodes )
            {
                // Matches on the local element name "ns" only; the node's namespace URI is not
                // checked.
                if ( tmpNode.NodeType == XmlNodeType.Element && tmpNode.Name == "ns" )
                {
                    this._Namespaces.Add( XMLNodeUtilities.GetNodeText( tmpNode ) );
                }
            }
        }
        #endregion

        #region Properties
        public string Category
        {
            get { return this._Category; }
            set { this._Category = value; }
        }

        /// <summary>
        /// The index is into the child Items collection, not into this item's own fields.
        /// </summary>
        public BrowseItem this[ int index ]
        {
            get { return this._Items[ index ]; }
            set { this._Items[ index ] = value; }
        }

        public BrowseItems Items
        {
            get { return this._Items; }
            set { this._Items = value; }
        }

        public JabberID JabberID
        {
            get { return this._JID; }
            set {this._JID = value; }
        }

        public string Name
        {
            get { return this._Name; }
            set { this._Name = value; }
        }

        public BrowseNamespaces Namespaces
        {
            get { return this._Namespaces; }
            set { this._Namespaces = value; }
        }

        public string Type
        {
            get { return this._Type; }
            set { this._Type = value; }
        }

        public string Version
        {
            get { return this._Version; }
            set { this._Version = value; }
        }
        #endregion Properties
    }
}
