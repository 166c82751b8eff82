/*
 * Data form field holding one chosen value together with its list of options, moved to and from
 * XML in the jabber:x:data namespace. Value assignments go through the Value setter, which rejects
 * null and stores Convert.ToString of the input. ParseField makes an empty field and lets the
 * inherited Parse fill it, with ParseValue copying the untyped value through that same setter, so
 * a null untyped value throws ArgumentNullException.
 */
using System;
using System.Net.Configuration;
using Raldatro.DrareTro.Base;
using System.Xml;
using System.Net.NetworkInformation;


namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
    public class ListSingleField : DataField
    {
        #region Constants

        public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.ListSingle;
        public const string FIELD_TYPE_NAME = "list-single";

        #endregion

        #region Private Members

        private string _value;
        private ListOptions _options;

        #endregion

        public ListSingleField()
        {
            _options = new ListOptions();
            _value = string.Empty;
        }

        public ListSingleField(string label, string var, bool required)
            : base(label, var, required)
        {
            _value = string.Empty;
            _options = new ListOptions();
        }

        public ListSingleField(string label, string var, bool required, ListOptions options)
            : base(label, var, required)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            _value = string.Empty;
            _options = options;
        }

        public ListSingleField(string label, string var, bool required, string value, ListOptions options)
            : base(label, var, required)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            _value = value;
            _options = options;
        }

        public ListSingleField(string label, string var, bool required, string value, ListOptions options, string description)
            : base(label, var, required)
        {
            this.Description = description;

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            _value = value;
            _options = options;
        }

        public override void ClearValue()
        {
            _value = string.Empty;
        }

        #region Parsing Fields

        public static ListSingleField ParseField(UntypedDataField unTypedField)
        {
            ListSingleField field = new ListSingleField();
            field.Parse(unTypedField);
            return field;
        }

        protected override void ParseValue(UntypedDataField untypedField)
        {
            Value = untypedField.Value;
        }

        #endregion

        #region Properties

        public ListOptions Options
        {
            get { return _options; }
        }

        /// <summary>
        /// Linear scan returning the Label of the first option whose Value equals the current
        /// value, case-sensitively; with value "ibb" and options valued "s5b" and "ibb", the second
        /// option's label is returned, and with no match the result is null.
        /// </summary>
        public string SelectedText
        {
            get
            {
                if (_value != null)
                {
                    foreach (ListOption option in this.Options)
                    {
                        if (option.Value.Equals(_value))
                        {
                            return option.Label;
                        }
                    }
                }
                return null;
            }
        }



        /// <summary>
        /// The setter routes through Value, so null throws ArgumentNullException here too.
        /// </summary>
        public string StringValue
        {
            get
            {
                return _value;
            }
            set
            {
                this.Value = value;
            }
        }

        public override DataFieldTypeEnum Type
        {
            get { return DataFieldTypeEnum.ListSingle; }
        }

        public override object Value
        {
            get { return _value; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _value = Convert.ToString(value);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Existing options are replaced: the list is cleared, each child element named exactly
        /// option is added in document order, and the value comes from the first child element
        /// named value.
        /// </summary>
        public override void ReadFieldValue(XmlNode properties)
        {
            if (_options.Count > 0)
            {
                _options.Clear();
            }
            for (int x = properties.ChildNodes.Count, i = 0; i < x; i++)
            {
                XmlNode option = properties.ChildNodes[i];
                if ((option.NodeType == XmlNodeType.Element) && (option.Name == "option"))
                {
                    _options.Add((XmlElement)option);
                }
            }
            _value = XMLNodeUtilities.GetNodeText(properties["value"]);
        }

        /// <summary>
        /// properties must be an XmlElement because of the cast. Options are written only when
        /// SerializeForSumbit is false, so a submitted form carries just the value.
        /// </summary>
        public override void WriteFieldValue(XmlNode properties)
        {
            XMLNodeUtilities.SetElementText((XmlElement)properties, "value", _value, "jabber:x:data");
            if (!SerializeForSumbit)
            {
                for (int x = _options.Count, i = 0; i < x; i++)
                {
                    XmlElement optionNode = properties.OwnerDocument.CreateElement("option", "jabber:x:data");
                    _options[i].WriteToXML(optionNode);
                    properties.AppendChild(optionNode);
                }
            }
        }

        #endregion
        #region ICloneable Members

        /// <summary>
        /// The options list is cloned, so edits to the copy's options do not reach this field; the
        /// value string is immutable and can be shared.
        /// </summary>
        public override object Clone()
        {
            return new ListSingleField(
                this.Label,
                this.Var,
                this.Required,
                (string)this.Value,
                (ListOptions)_options.Clone(),
                Description);
        }

        #endregion
    }
}
