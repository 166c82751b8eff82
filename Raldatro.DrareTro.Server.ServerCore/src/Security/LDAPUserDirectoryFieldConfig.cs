/*
 * Holds one directory attribute's settings: its attribute name, display name, description and
 * searchable flag. These round-trip through the XML attributes attributename, displayname,
 * description and searchable. The collection class keeps these configs in insertion order and can
 * list their attribute names.
 */
using System;
using System.Collections.Generic;

using Raldatro.DrareTro.Base;

using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.ServerCore.Security {
    public class LDAPUserDirectoryFieldConfig {
      public LDAPUserDirectoryFieldConfig() {

      }

      public LDAPUserDirectoryFieldConfig(string attrib, string display, string desc, bool allowSearch) {
        _attributeName = attrib;
        _displayName = display;
        _description = desc;
        _searchable = allowSearch;
      }

      private string _attributeName = string.Empty;
      private string _displayName = string.Empty ;
      private string _description = string.Empty;
      /// <summary>
      /// Defaults to true for new instances; SetProperties replaces it with the value read from
      /// XML.
      /// </summary>
      private bool _searchable = true;

      public bool Searchable {
        get { return _searchable; }
        set { _searchable = value; }
      }
    
      public string AttributeName {
        get { 
          return _attributeName; 
        }

        // The setters reject null but accept empty strings; SetProperties writes the fields
        // directly and bypasses them.
        set { 
        if (value == null) { 
          throw new System.ArgumentNullException("value"); 
        }
        _attributeName = value; 
      }
      }

      public string DisplayName {
        get { return _displayName; }

        set { 
        if (value == null) { 
          throw new System.ArgumentNullException("value"); 
        }
        _displayName = value; 
      }
      }

      public string Description {
        get { return _description; }
        set { 
        if (value == null) { 
          throw new System.ArgumentNullException("value"); 
        }
        _description = value; 
      }
      }

      public void SetProperties(System.Xml.XmlElement ele) {

        // GetAttribute returns an empty string for a missing attribute, so absent values load as
        // empty strings.
        _attributeName = ele.GetAttribute("attributename");
        _displayName = ele.GetAttribute("displayname");
        _description = ele.GetAttribute("description");
        _searchable = XMLNodeUtilities.GetBooleanAttribute(ele, "searchable");
      }

      public void GetProperties(System.Xml.XmlElement ele) {

        ele.SetAttribute("attributename", _attributeName);
        ele.SetAttribute("displayname", _displayName);
        ele.SetAttribute("description", _description);
        // Boolean ToString writes "True" or "False".
        ele.SetAttribute("searchable", _searchable.ToString());
      }
    }

    /// <summary>
    /// Typed list over CollectionBase that keeps entries in insertion order.
    /// </summary>
    public class LDAPUserDirectoryFieldConfigCollection : System.Collections.CollectionBase {

      public int Add(LDAPUserDirectoryFieldConfig item) {
        return List.Add(item);
      }

      public LDAPUserDirectoryFieldConfig this[int index] {
        get { return (LDAPUserDirectoryFieldConfig)List[index]; }
        set { List[index] = value; }
      }

      /// <summary>
      /// Returns the attribute names in list order; an empty collection yields an empty array, not
      /// null.
      /// </summary>
      public string[] ToArray() {
        int count = this.Count;
        if (count == 0) {
          return new string[0];
        }
        string[] attributeNames = new string[count];
        for (int i = 0; i < count; i++) {
          attributeNames[i] = this[i].AttributeName;
        }
        return attributeNames;
      }
    }
}
