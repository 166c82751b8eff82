/*
 * Holds the switches that control directory access for entities outside the directory's own served
 * domain, stored as attributes on one XML element. SetProperties loads five flags from that
 * element's attributes. A null element resets every flag to false through SetDefaults, so a
 * configuration without the element turns cross-server access off. GetProperties writes the same
 * five attribute names back, so one element round-trips through both methods.
 * UserSearch.CanEntitySearch reads Enabled and Search from this object.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.UserDirectory.Configuration
{

    public class S2SSecurityConfig
    {
        private Boolean _enabled;
        private Boolean _list;
        private Boolean _search;
        private Boolean _wildcardSearch;
        private Boolean _roleSearch;

        /// <summary>
        /// The fields are already false when the object is built, so this matters when resetting an
        /// instance that was loaded before.
        /// </summary>
        public void SetDefaults()
        {
            _enabled = false;
            _list = false;
            _search = false;
            _wildcardSearch = false;
            _roleSearch = false;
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

        /// <summary>
        /// All five flags are replaced on each call. A loaded instance keeps no earlier values
        /// unless the XML repeats them.
        /// </summary>
        public void SetProperties(XmlElement xml)
        {
            if (xml == null)
            {
                SetDefaults();
                return;
            }

            // Each attribute is read without checking that it exists, so an absent attribute takes
            // whatever GetBooleanAttribute yields for a missing name.
            _enabled = XMLNodeUtilities.GetBooleanAttribute(xml, "enabled");
            _list = XMLNodeUtilities.GetBooleanAttribute(xml, "list");
            _search = XMLNodeUtilities.GetBooleanAttribute(xml, "search");
            _wildcardSearch = XMLNodeUtilities.GetBooleanAttribute(xml, "wildcardsearch");
            _roleSearch = XMLNodeUtilities.GetBooleanAttribute(xml, "rolesearch");
        }

        /// <summary>
        /// Values are written as Boolean.ToString() text ("True" or "False"), under the same
        /// attribute names SetProperties reads. The element must not be null.
        /// </summary>
        public void GetProperties(XmlElement xml)
        {
            xml.SetAttribute("enabled", _enabled.ToString());
            xml.SetAttribute("list", _list.ToString());
            xml.SetAttribute("search", _search.ToString());
            xml.SetAttribute("wildcardsearch", _wildcardSearch.ToString());
            xml.SetAttribute("rolesearch", _roleSearch.ToString());
        }

    }
}
