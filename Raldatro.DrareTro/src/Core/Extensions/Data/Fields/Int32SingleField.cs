using System;
using System.Globalization;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
	/// <summary>
	/// A single 32 bit integer field.
	/// </summary>
	public class Int32SingleField : DataField
	{
		public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.Int32Single;
		public const string FIELD_TYPE_NAME = "int32-single";

		private int _value;

		public Int32SingleField()
		{
		}

		public Int32SingleField(string label, string var, bool required, int value, string description) : base(label, var, required)
		{
			Description = description;
			_value = value;
		}

		public override void ClearValue()
		{
			// A cleared value is 0 and cannot be told apart from an explicit 0.
			_value = 0;
		}

		public override object Clone()
		{
			return new Int32SingleField(Label, Var, Required, _value, Description);
		}

		public static DataField ParseField(UntypedDataField unTypedField)
		{
			Int32SingleField field = new Int32SingleField();
			field.Parse(unTypedField);
			return field;
		}

		protected override void ParseValue(UntypedDataField untypedField)
		{
			_value = ToInt32(untypedField.StringValue);
		}

		public override void ReadFieldValue(XmlNode properties)
		{
			_value = ToInt32(XMLNodeUtilities.GetNodeText(properties["value"]));
		}

		public override void WriteFieldValue(XmlNode properties)
		{
			// Written with the invariant culture so ToInt32 parses it back the same way.
			XMLNodeUtilities.SetElementText((XmlElement)properties, "value", _value.ToString(CultureInfo.InvariantCulture), "jabber:x:data");
		}

		private static int ToInt32(string text)
		{
			// Null or empty text gives 0, and " 42 " gives 42. Whitespace-only text trims to empty
			// and throws FormatException; values beyond the Int32 range throw OverflowException.
			return string.IsNullOrEmpty(text) ? 0 : int.Parse(text.Trim(), CultureInfo.InvariantCulture);
		}

		public override DataFieldTypeEnum Type
		{
			get { return DataFieldTypeEnum.Int32Single; }
		}

		public override object Value
		{
			get { return _value; }
			set
			{
				// Convert.ToInt32 turns null into 0, so null is rejected here instead.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Strings are parsed with the invariant culture; doubles are rounded to even, so
				// 2.5 becomes 2.
				_value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}
		}
	}
}
