/*
 * Wraps one named LDAP attribute as a list of PropertyValue objects, one per non-null raw value,
 * with shortcuts for reading the first value. The LDAP constructor converts each of the
 * attribute's signed-byte arrays to unsigned bytes and adds them in order, so index 0 holds the
 * attribute's first value.
 */
using System.Collections.Generic;
using System.Text;
using Novell.Directory.Ldap;

namespace Raldatro.DrareTro.Server.ServerCore.DirectoryServices
{
    public class Property : List<PropertyValue>
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        /// <summary>
        /// Null when the property has no values, because FirstValue yields null in that case.
        /// </summary>
        public string FirstStringValue
        {
            get
            {
                PropertyValue first = FirstValue;
                return first == null ? null : first.StringValue;            
            }
        }

        public PropertyValue FirstValue
        {
            get
            {
                // An empty list gives null here instead of an index exception.
                if (this.Count == 0)
                    return null;
                return this[0];
            }
        }

        /// <summary>
        /// Internal only; the name is set once here and the setter is private.
        /// </summary>
        internal Property(string propertyName)
        {
            this.Name = propertyName;
        }

        internal Property(LdapAttribute attrib)
            : this(attrib.Name)       
        {
            // A null value array leaves the property empty, and null entries inside it are
            // dropped, so Count can be smaller than the attribute's value count.
            sbyte[][] sbytes = attrib.ByteValueArray;
            if ( null != sbytes )
            {
                for (int i = 0, n = sbytes.Length; i < n; i++)
                {
                    if (null != sbytes[i])
                    {
                        this.Add(new PropertyValue(ToByteArray(sbytes[i])));
                    }
                }
            }
        }

        /// <summary>
        /// One header line with the name, then one tab-indented line per value.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Property: {0}\n", this.Name);
            foreach (PropertyValue pv in this)
            {
                sb.AppendFormat("\tval: {0}\n", pv.StringValue);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Copies each sbyte's bit pattern into a byte of the same length array; in the default
        /// unchecked context -1 becomes 255 and -128 becomes 128.
        /// </summary>
        private static byte[] ToByteArray(sbyte[] sbytes)
        {
            byte[] b = new byte[sbytes.Length];
            for (int i = 0; i < sbytes.Length; i++)
                b[i] = (byte)sbytes[i];
            return b;
        }
    }
}
