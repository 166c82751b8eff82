/*
 * Configuration for the user directory gateway: display title and instructions, directory-wide
 * access switches, wildcard and paging limits, and a nested S2SSecurityConfig for cross-server
 * requests. Values start at the field initialisers. SetProperties replaces them, either from an
 * XML string that the base GatewayConfig parses first, or from a section element. GetProperties
 * writes them back as child elements and attributes on the same element and creates an s2ssecurity
 * child if one is missing. AppendProperties and the string SetProperties both run the base class's
 * work first, then this class's.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using System.Xml;

using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.UserDirectory.Configuration
{
	#region UserDirectoryConfig

    /// <summary>
    /// The XML Configuration for the User Directory Gateway
    /// </summary>
    public class UserDirectoryConfig : GatewayConfig
    {
        /// <summary>
        /// Passed to the GatewayConfig constructor together with the assembly name and the
        /// component and config type names.
        /// </summary>
        public const string DEFAULT_PREFIX = "users";
        public const string ASSEMBLY_FILE_NAME = "Raldatro.DrareTro.Server.UserDirectory.dll";


        #region XML Keys

        public const String DEFAULT_TITLE = "User Directory";
        public const String DEFAULT_WILDCARD = "*";
        public const int DEFAULT_PAGE_SIZE = 200;
        public const int DEFAULT_MAX_RECORDS = 200;

        private String _title = DEFAULT_TITLE;
        private String _instructions = String.Empty;

        /// <summary>
        /// These switches start true, but SetProperties overwrites all of them except RoleSearch
        /// unconditionally from the XML.
        /// </summary>
        private Boolean _enabled = true;
        private Boolean _list = true;
        private Boolean _search = true;
        private Boolean _wildcardSearch = true;
        private Boolean _roleSearch = true;
        private String _wildcard = DEFAULT_WILDCARD;
        private int _pageSize = DEFAULT_PAGE_SIZE;
        private int _maxRecords = DEFAULT_MAX_RECORDS;

        /// <summary>
        /// Created once and never replaced. SetProperties changes it in place, so a reference taken
        /// from S2SSecurity stays current.
        /// </summary>
        private S2SSecurityConfig _s2sSecurity = new S2SSecurityConfig();

        #region Public Properties

        public S2SSecurityConfig S2SSecurity
        {
            get { return _s2sSecurity; }
        }

        public String Title
        {
            get { return _title; }
            set
            {
                // Null is rejected, but an empty string is allowed for the title and instructions.
                if (value == null)
                    throw new ArgumentNullException("Value");
                _title = value;
            }
        }

        public String Instructions
        {
            get { return _instructions; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Value");
                _instructions = value;
            }
        }

        public Boolean Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Boolean List
        {
            get { return _list; }
            set { _list = value; }
        }

        public Boolean Search
        {
            get { return _search; }
            set { _search = value; }
        }

        public Boolean WildCardSearch
        {
            get { return _wildcardSearch; }
            set { _wildcardSearch = value; }
        }

        public Boolean RoleSearch
        {
            get { return _roleSearch; }
            set { _roleSearch = value; }
        }

        public String WildCard
        {
            get { return _wildcard; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Value");
                // The wildcard must be non-empty as well as non-null.
                if (value.Equals(String.Empty))
                    throw new ArgumentException("Value must not be empty");
                _wildcard = value;
            }
        }

        /// <summary>
        /// No range check: zero or negative page sizes and record limits are stored as given.
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        public int MaxRecords
        {
            get { return _maxRecords; }
            set { _maxRecords = value; }
        }

        #endregion Public Properties

        #endregion XML Keys

        #region Constructor

		public UserDirectoryConfig() :base(DEFAULT_PREFIX, ASSEMBLY_FILE_NAME, typeof(UserDirectoryComponent).FullName, typeof(UserDirectoryConfig).FullName)
		{
		}
        #endregion Constructor

        #region Override Functions

        /// <summary>
        /// Appends the current configuration to the XML parent element.
        /// </summary>
        /// <param name="element"></param>
        public override void AppendProperties(XmlElement element)
        {
            base.AppendProperties(element);
            GetProperties(element);
        }

        /// <summary>
        /// Sets the current configuration from the XML string.
        /// </summary>
        /// <param name="xml"></param>
        public override void SetProperties(String xml)
        {
            // The base class parses the same string first. It is then loaded again into a fresh
            // document, whose root element carries this class's attributes and children.
            base.SetProperties(xml);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            SetProperties(doc.DocumentElement);
        }

        /// <summary>
        /// Title and instructions go out as child element text and the flags and limits as
        /// attributes. An existing s2ssecurity child is reused, so repeated calls do not add
        /// duplicates.
        /// </summary>
        public void GetProperties(XmlElement xml)
        {
            XMLNodeUtilities.SetElementText(xml, "title", _title);
            XMLNodeUtilities.SetElementText(xml, "instructions", _instructions);
            xml.SetAttribute("enabled", _enabled.ToString());
            xml.SetAttribute("list", _list.ToString());
            xml.SetAttribute("search", _search.ToString());
            xml.SetAttribute("wildcardsearch", _wildcardSearch.ToString());
            // Read back in SetProperties when present.
            xml.SetAttribute("rolesearch", _roleSearch.ToString());
            xml.SetAttribute("maxrecords", _maxRecords.ToString());
            xml.SetAttribute("pagesize", _pageSize.ToString());
            xml.SetAttribute("wildcard", _wildcard);

            // The XmlElement indexer returns the first child element with that name, or null.
            XmlElement s2sXml = xml["s2ssecurity"];
            if (s2sXml == null)
            {
                // Created through OwnerDocument because a child must belong to the same document
                // as the element it is appended to.
                s2sXml = xml.OwnerDocument.CreateElement("s2ssecurity");
                xml.AppendChild(s2sXml);
            }
            _s2sSecurity.GetProperties(s2sXml);
        }

        /// <summary>
        /// Values are assigned through the properties, so the setters' null and empty checks apply
        /// while loading.
        /// </summary>
        public void SetProperties(XmlElement xml)
        {
            this.Title = XMLNodeUtilities.GetNodeText(xml["title"]);
            this.Instructions = XMLNodeUtilities.GetNodeText(xml["instructions"]);
            this.Enabled = XMLNodeUtilities.GetBooleanAttribute(xml, "enabled");
            this.List = XMLNodeUtilities.GetBooleanAttribute(xml, "list");
            this.Search = XMLNodeUtilities.GetBooleanAttribute(xml, "search");
            this.WildCardSearch = XMLNodeUtilities.GetBooleanAttribute(xml, "wildcardsearch");
            // RoleSearch keeps its current value (true unless set earlier) when the attribute is
            // absent. Every other flag is overwritten regardless.
            if (xml.HasAttribute("rolesearch"))
                this.RoleSearch = XMLNodeUtilities.GetBooleanAttribute(xml, "rolesearch");
            this.MaxRecords = XMLNodeUtilities.GetIntegerAttribute(xml, "maxrecords");
            this.PageSize = XMLNodeUtilities.GetIntegerAttribute(xml, "pagesize");
            // XmlElement.GetAttribute returns an empty string for an absent attribute, so a
            // section without a wildcard attribute makes the WildCard setter throw
            // ArgumentException.
            this.WildCard = xml.GetAttribute("wildcard");
            // A missing s2ssecurity child yields null here, which makes S2SSecurityConfig reset
            // all its flags to false.
            this._s2sSecurity.SetProperties(xml["s2ssecurity"]);
        }
        #endregion Override Functions
    }

    #endregion UserDirectoryConfig
}
