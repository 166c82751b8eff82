using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;


namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
	/// <summary>
	/// Implements a DataField that has no defined type.
	/// </summary>
	public class UntypedDataField : DataField
	{
		/// <summary>
		/// The type for this field.
		/// </summary>
		public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.UnTyped;
		/// <summary>
		/// The field type name for this field.
		/// Empty string.
		/// </summary>
		public const string FIELD_TYPE_NAME = "";

		/// <summary>
		/// The string value of this field.
		/// </summary>
		private string _value;
		/// <summary>
		/// The string to split the original value between.
		/// </summary>
		private string _newLine;
		/// <summary>
		/// The constructor.
		/// </summary>
		public UntypedDataField() : base()
		{
			_value = string.Empty;
			// The separator joins multiple value elements into one string, for example "\r\n" when
			// that is Environment.NewLine.
			_newLine = Environment.NewLine;
		} // constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public UntypedDataField(string label, string var, bool required, string value) : base(label, var, required)
		{
			_value = string.Empty;
			_value = value;

			// Set the default new line.
			_newLine = Environment.NewLine;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public UntypedDataField(string label, string var, bool required, string value, string newLine) : base(label, var, required)
		{
			_value = string.Empty;
			_value = value;

			// Use the supplied new line.
			_newLine = newLine;
		}
		#region Method Overrides
		/// <summary>
		/// Overriden member for clearing the current value.
		/// </summary>
		public override void ClearValue()
		{
			_value = string.Empty;
		}
		/// <summary>
		/// Overriden member for cloning a data field.
		/// </summary>
		/// <returns>
		/// The copied object.
		/// </returns>
		public override object Clone()
		{
			// The clone gets the Environment.NewLine separator, not this instance's
			// DefaultNewLine. string.Copy throws if Description is null.
			return new UntypedDataField(this.Label, this.Var, this.Required, (string)this.Value) {Description = string.Copy(this.Description)};
		}

		/// <summary>
		/// Converts an UntypedDataField into the correct type.
		/// </summary>
		/// <param name="unTypedField">
		/// The untyped field that was returned from a data packet.
		/// </param>
		/// <returns>
		/// A correctly parsed UntypedDataField.
		/// </returns>
		public static UntypedDataField ParseField(UntypedDataField unTypedField)
		{
			UntypedDataField toReturn = new UntypedDataField();

			toReturn.Parse(unTypedField);

			return toReturn;
		}
		/// <summary>
		/// Parses the value back for an UntypedField.
		/// </summary>
		/// <param name="untypedField"></param>
		protected override void ParseValue(UntypedDataField untypedField)
		{
			Value = untypedField.Value;
		}

		/// <summary>
		/// Reads the properties of this field.
		/// </summary>
		/// <param name="properties">
		/// The properties to read in from.
		/// </param>
		public override void ReadFieldValue(System.Xml.XmlNode properties)
		{
			StringBuilder valueBuilder = new StringBuilder();
			bool firstValue = true;

			// Each value element is joined with the separator. For example, value elements "a" and
			// "b" give "a\r\nb".
			for (int i = 0, prop = properties.ChildNodes.Count; i < prop; i++)
			{
				XmlNode propChild = properties.ChildNodes[i];

				if (propChild.NodeType == XmlNodeType.Element)
				{
					if (propChild.Name == "value")
					{
						// Skip adding the new line before the first value.
						if (firstValue)
						{
							valueBuilder.Append(propChild.InnerText);
							firstValue = false;
						}
						else
						{
							valueBuilder.Append(this._newLine);
							valueBuilder.Append(propChild.InnerText);
						}
					}
				}
			}

			// Concatenate each value onto this one.
			_value = valueBuilder.ToString();
		}

		/// <summary>
		/// Writes the field values to the XMLNode supplied.
		/// </summary>
		/// <param name="properties">
		/// The node to write to.
		/// </param>
		public override void WriteFieldValue(System.Xml.XmlNode properties)
		{			
			// Only the non-empty parts from Values are written. Empty lines in the stored string
			// produce no value element.
			for (int i = this.Values.Count, value = 0; value < i; value++)
			{								
				XmlElement valueElement = properties.OwnerDocument.CreateElement("value", "jabber:x:data");

				// Create element and set inner text.
				valueElement.InnerText = this.Values[value];

				// Append child.
				properties.AppendChild(valueElement);
			} 
		}
		#endregion Method Overrides

		#region Public Properties
		/// <summary>
		/// Returns or sets the new line character to use.
		/// </summary>
		public string DefaultNewLine
		{
			get { return  _newLine; }
			set { this._newLine = value; }
		}
		/// <summary>
		/// Override for returning the current string value.
		/// </summary>
		public string StringValue
		{
			get { return this._value; }
			set { Value = value; }
		}
		/// <summary>
		/// The type of field this represents.
		/// </summary>
		public override DataFieldTypeEnum Type
		{
			get { return DataFieldTypeEnum.UnTyped; }
		}
		/// <summary>
		/// The actual value of the field.
		/// </summary>
		public override object Value
		{
			get { return this._value; }
			// Only strings are accepted. A null or non-string value throws, and the stored value
			// is unchanged.
			set { if (value == null) throw new ArgumentNullException("value"); if (!(value is string))throw new ArgumentException("Only string values are allowed"); this._value = (string)value; }
		}
		/// <summary>
		/// Returns the current list of non-empty values in this field.
		/// </summary>
		public Collection<string> Values
		{
			get 
			{
				List<string> values = new List<string>();

				if (!string.IsNullOrEmpty(this._value))
				{
					// Split uses each character of the separator on its own. With "\r\n", the text
					// "a\r\nb" gives "a", "", "b", and the empty piece is dropped below. A lone
					// "\n" inside a value also splits it.
					string[] parts = this._value.Split(this._newLine.ToCharArray());

					foreach (string part in parts)
					{
						// Skip the empty entries left between new line characters.
						if (!string.IsNullOrEmpty(part))
						{
							values.Add(part);
						}
					}
				}

                // A new collection is built on each call, so changing it does not change the
                // field.
                return new Collection<String>(values);
			}
		}
		#endregion Public Properties
	} // public class UntypedDataField
} // namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
