using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
    /// <summary>
    /// Keeps a form field's value as a string and stores it in the value element of the
    /// jabber:x:data namespace.
    /// </summary>
    public abstract class StringBasedField : DataField
    {
        #region Member Variables
        private string _value;
        #endregion Member Variables

        #region Constructors
        /// <summary>
        /// The default constructor for a new StringBasedField
        /// </summary>
        public StringBasedField()
            :
            base()
        {
        }

        /// <summary>
        /// This is the constructor for a new StringBasedField. 
        /// </summary>
        /// <param name="label">Form label describing field. If empty or null, defaults to fields variable name.</param>
        /// <param name="var">Unique identifier used for send/receive operations</param>
        /// <param name="required">True if field is required.</param>
        /// <param name="value">The value of the field</param>
        public StringBasedField(string label, string var, bool required, bool value)
            :
            base(label, var, required)
        {
            // The bool is stored as its ToString form, "True" or "False".
            _value = value.ToString();
        }

        /// <summary>
        /// This is the constructor for a new StringBasedField. 
        /// </summary>
        /// <param name="label">Form label describing field. If empty or null, defaults to fields variable name.</param>
        /// <param name="var">Unique identifier used for send/receive operations</param>
        /// <param name="required">True if field is required.</param>
        /// <param name="value">The value of the field</param>
        public StringBasedField(string label, string var, bool required, string value)
            :
            base(label, var, required)
        {
            // Unlike the Value setter, this stores null without throwing.
            _value = value;
        }
        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// This will clear the underlying string value.
        /// </summary>
        public override void ClearValue()
        {
            // Clears to an empty string, not null, so writing it later still emits an empty value.
            _value = string.Empty;
        }

        /// <summary>
        /// This will be called when constructing a field from an UntypedDataField.
        /// </summary>
        /// <param name="untypedField">An UntypedDataField from which we can retrieve and parse all of our data</param>
        protected override void ParseValue(UntypedDataField untypedField)
        {
            Value = untypedField.StringValue;
        }
        /// <summary>
        /// Reads the value of this field from the value element of the given node.
        /// </summary>
        /// <param name="properties">The XmlNode holding the value element</param>
        public override void ReadFieldValue(XmlNode properties)
        {
            // Reads directly, skipping the Value setter's null check.
            _value = XMLNodeUtilities.GetNodeText(properties["value"]);
        }
        /// <summary>
        /// Constructs an XMLNode element representing the value of this field
        /// and appends it to the given node.
        /// </summary>
        /// <param name="properties">The XmlNode to append the new node to</param>
        public override void WriteFieldValue(XmlNode properties)
        {
            XMLNodeUtilities.SetElementText((XmlElement)properties, "value", _value, "jabber:x:data");
        }
        #endregion Public Methods

        #region Public Properties
        /// <summary>
        /// This is a property allowing you to get and set the underlying string value.
        /// </summary>
        public string StringValue
        {
            get { return _value; }
            set { Value = value; }
        }

        /// <summary>
        /// This is the virtual property representing the underlying value.
        /// </summary>
        public override object Value
        {
            get { return _value; }
            set
            {
                if (value == null) {
                    throw new ArgumentNullException("value"); }
                // Non-string values are stored through Convert.ToString, so Value always reads
                // back as a string.
                _value = Convert.ToString(value);
            }
        }
        #endregion Public Properties
    }
}
