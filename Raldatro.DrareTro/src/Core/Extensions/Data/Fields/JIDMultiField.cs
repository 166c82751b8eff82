using System;
using System.Diagnostics;
using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
	/// <summary>
	/// Summary description for JIDMultiField.
	/// </summary>
	public class JIDMultiField : DataField
	{
		public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.JIDMulti;
		public const string FIELD_TYPE_NAME = "jid-multi";

		private JabberIDCollection _values = null;

		#region Constructors
		public JIDMultiField() : base()
		{
			_values = new JabberIDCollection();
		}
		/// <summary>
		/// A null values collection throws; the collection given is kept as is, not copied.
		/// </summary>
		public JIDMultiField(string label, string var, bool required, JabberIDCollection values) : base(label, var, required)
		{
			if( values == null )
				throw new ArgumentNullException("values");

			_values = values;
		}

        /// <summary>
        /// Convenience overload for constructor where the values are passed in as strings instead of JIDs
        /// </summary>
        /// <param name="label"></param>
        /// <param name="var"></param>
        /// <param name="required"></param>
        /// <param name="stringValues"></param>
        public JIDMultiField(string label, string var, bool required,
            System.Collections.ObjectModel.Collection<string> stringValues) 
            : base(label, var, required)
		{
			// A null list throws here before SetValues would read its Count.
			if( stringValues == null )
                throw new ArgumentNullException("stringValues");

            SetValues(stringValues);
		}
        #endregion

		/// <summary>
		/// Sets the Value to empty
		/// </summary>
		public override void ClearValue()
		{
			_values.Clear();
		}

		/// <summary>
		/// Copies this field and all its values
		/// </summary>
		/// <returns>A clone of this object</returns>
		public override object Clone()
		{
			// The values collection is cloned, so the copy's list can change without touching this
			// one. string.Copy throws if Description is null.
			return new JIDMultiField(Label, Var, Required, (JabberIDCollection)Values.Clone()){Description = string.Copy(Description)};
		}
		
		/// <summary>
		/// Creates JIDMultiField, populated from a DataField from an existing message
		/// </summary>
		/// <param name="unTypedField">the DataFormat to parse</param>
		public static JIDMultiField ParseField(UntypedDataField unTypedField)
		{
			JIDMultiField field = new JIDMultiField();
			field.Parse(unTypedField);
			return field;
		}

		/// <summary>
		/// Override and provide the functionality to directly Parse the UntypedDataValue
		/// into this TypedDataValue.
		/// </summary>
		/// <param name="untypedField">DataFormat Field in untyped form</param>
		protected override void ParseValue(UntypedDataField untypedField)
		{
            SetValues(untypedField.Values);
		}

		/// <summary>
		/// Reads the field value from the XML node.
		/// </summary>
		/// <param name="properties">the xml node</param>
		public override void ReadFieldValue(XmlNode properties)
		{
			// Parsing replaces any earlier values rather than adding to them.
			if( _values.Count > 0 )
				_values.Clear();

			int childCount= properties.ChildNodes.Count;
			for (int i = 0; i < childCount; i++)
			{
				XmlNode node = properties.ChildNodes[i];
				// Only value elements are read, so text, comments and other child elements are
				// skipped.
				if (node.NodeType == XmlNodeType.Element)
				{
					if (node.Name == "value")
					{
						_values.Add(JabberID.Parse(node.InnerText));
					}
				}
			}
		}

        /// <summary>
        /// Convenience method to take a Collection of strings and set the internal JabberID collection to be
        /// from the strings.
        /// </summary>
        /// <param name="stringValues">The strings to set values from.</param>
        public void SetValues(System.Collections.ObjectModel.Collection<string> stringValues)
        {
            // SetValues builds a new collection, so a collection obtained earlier from Values or
            // Value no longer reflects this field.
            _values = new JabberIDCollection();
            int vlen = stringValues.Count;
            for( int i = 0; i < vlen; i++ )
            {
                _values.Add(JabberID.Parse(stringValues[i],false));
            }
        }

		/// <summary>
		/// Writes the field value to the xml node.
		/// </summary>
		/// <param name="properties">the xml node</param>
		public override void WriteFieldValue(XmlNode properties)
		{
			// Each JID becomes its own value element in the jabber:x:data namespace, in list
			// order.
			int size = _values.Count;
			for (int i = 0; i < size; i++)
			{
				JabberID var = _values[i];

				XmlNode fieldNode = properties.OwnerDocument.CreateElement("value", "jabber:x:data");
				fieldNode.InnerText = var.ToString();
				properties.AppendChild(fieldNode);
			}
		}
        
		#region Properties
		/// <summary>
		/// Gets the DataFieldTypeEnum Type.
		/// </summary>
		public override DataFieldTypeEnum Type
		{ get { return DataFieldTypeEnum.JIDMulti; } }

		/// <summary>
		/// Gets or Sets the JabberIDCollection. An exception will be thrown if try to set to a non-JabberIDCollection.
		/// </summary>
		public override object Value
		{
			[DebuggerStepThrough]
			get { return _values; }
			[DebuggerStepThrough]
			set { 
				if (value == null)
					throw new ArgumentNullException("value");
				else if (!(value is JabberIDCollection))
					throw new ArgumentException("value must be a JabberIDCollection");
                
				_values = (JabberIDCollection)value; }
		}

		/// <summary>
		/// Gets the JabberIDCollection
		/// </summary>
		public JabberIDCollection Values
		{
			[DebuggerStepThrough]
			get { return this._values; }
		}

		#endregion
	}
}
