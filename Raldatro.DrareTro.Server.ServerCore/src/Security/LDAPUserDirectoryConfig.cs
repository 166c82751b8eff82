/*
 * Loads and saves the list of directory field settings kept under a "directory" child of a
 * configuration element. SetProperties builds one field config per "field" element and
 * GetProperties writes each config back as a new "field" element. Fields exposes the same
 * collection both methods use.
 */
using Raldatro.DrareTro.Base;

using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.ServerCore.Security {
    public class LDAPUserDirectoryConfig {

      private LDAPUserDirectoryFieldConfigCollection _fields = new LDAPUserDirectoryFieldConfigCollection();

      public void SetProperties(System.Xml.XmlElement ele) {
        
        System.Xml.XmlElement directory = XMLNodeUtilities.GetCreateElement(ele, "directory", string.Empty, false);
        // GetElementsByTagName matches field elements at any depth under directory, in document
        // order.
        System.Xml.XmlNodeList fields = directory.GetElementsByTagName("field");
        // Cleared first, so a repeated load replaces the list instead of extending it.
        _fields.Clear();
        int count = fields.Count;
        for (int i = 0; i < count; i++) {
          System.Xml.XmlElement ele2 = (System.Xml.XmlElement)fields[i];
          LDAPUserDirectoryFieldConfig config = new LDAPUserDirectoryFieldConfig();
          config.SetProperties(ele2);
          this._fields.Add(config);
        }
      }

      public void GetProperties(System.Xml.XmlElement ele) {
        
        System.Xml.XmlElement directory = XMLNodeUtilities.GetCreateElement(ele, "directory", string.Empty, true);
        int count = _fields.Count;
        for (int i = 0; i < count; i++) {
          LDAPUserDirectoryFieldConfig config = _fields[i];
          // Each field element is created from ele's owning document so it can be appended under
          // directory.
          System.Xml.XmlElement ele2 = ele.OwnerDocument.CreateElement("field");
          config.GetProperties(ele2);
          directory.AppendChild(ele2);
        }
      }

      public LDAPUserDirectoryFieldConfigCollection Fields {
        get { 
          return _fields; 
        }
      }
    }
}
