using System;
using System.Text;
using Raldatro.DrareTro.Base;
namespace Raldatro.DrareTro.Server.ServerCore.DirectoryServices {
    /// <summary>
    /// Property value from directory system.
    /// </summary>
    public class PropertyValue {
        private byte[] _byteValue;
        private string _stringValue;
        /// <summary>
        /// Initializes a new instance of the PropertyValue class.
        /// </summary>
        /// <param name="byteValue">the byte array representation</param>
        internal PropertyValue(byte[] byteValue) {
            ByteValue = byteValue;
        }
        /// <summary>
        /// The String representation of this property value.
        /// </summary>
        public string StringValue {
            get {
                // The UTF-8 decode happens once and is cached. The bytes cannot change after
                // construction because the setter is private.
                if (_stringValue == null) {
                    _stringValue = System.Text.Encoding.UTF8.GetString(_byteValue);
                }
                return _stringValue;
            }
        }
        /// <summary>
        /// The byte value of this property.
        /// </summary>
        public byte[] ByteValue {
            get { return _byteValue; }
            private set { _byteValue = value; }
        }
        /// <summary>
        /// The Int version of String Value.
        /// </summary>
        public int IntValue {
            get {
                // Throws a format exception when the string is not an integer, for example "12a";
                // an empty string also fails.
                return Convert.ToInt32(StringValue);
            }
        }
        /// <summary>
        /// To string is override to provide the StringValue of the object.
        /// </summary>
        /// <returns>the StringValue</returns>
        public override string  ToString() {
            return StringValue;
        }
    }
}
