using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{

	/// <summary>
	/// A DateTimeField object. 
	/// </summary>
	public class DateTimeField : DataField
	{

		public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.DateTime; 
		public const string FIELD_TYPE_NAME = "datetime"; 

		#region Fields

		private DateTime _value;

		#endregion Fields
		/// <summary>
		/// Constructs a DateTime object.
		/// </summary>
		public DateTimeField()
		{
			// The empty value is DateTime.MinValue, which ClearValue also restores.
			_value = new DateTime();
		}

		/// <summary>
		/// Constructs a DateTime object.
		/// </summary>
		/// <param name="label">The name of this text single field.</param>
		/// <param name="var">The tech name of this text single field.</param>
		/// <param name="required">Is this a required field?</param>
		/// <param name="value">The current value of this field</param>
		public DateTimeField(string label, string var, bool required, DateTime value) : base(label, var, required)
		{
			_value = new DateTime();
			_value = value;
		}

		/// <summary>
		/// Constructs a DateTime object.
		/// </summary>
		/// <param name="label">The name of this text single field.</param>
		/// <param name="var">The tech name of this text single field.</param>
		/// <param name="required">Is this a required field?</param>
		/// <param name="value">The current value of this field</param>
		/// <param name="description">The description of this field.</param>
		public DateTimeField(string label, string var, bool required, DateTime value, string description) : base(label, var, required)
		{
			_value = new DateTime();
			Description = description;
			_value = value;
		}


		#region Abstract Methods

		/// <summary>
		/// Clears the value for this field.
		/// </summary>
		public override void ClearValue()
		{
			_value = new DateTime();
		}

		/// <summary>
		/// Clones this instance as another instance with duplicate field settings.
		/// </summary>
		/// <returns>A copy of this field</returns>
		public override object Clone()
		{
			// The clone gets its own copy of the ticks; Kind is not carried over and becomes
			// Unspecified.
			return new DateTimeField(Label, Var, Required, new DateTime(_value.Ticks), Description);
		}

		/// <summary>
		/// Parses a DateTimeField instance from an untyped field.
		/// </summary>
		/// <param name="unTypedField">The untyped field.</param>
		/// <returns>A DateTimeField, or null if the untyped field could not be parsed for any reason.</returns>
		public static DataField ParseField(UntypedDataField unTypedField)
		{
			DateTimeField field = new DateTimeField();
			field.Parse(unTypedField);
			return field;
		}

		protected override void ParseValue(UntypedDataField untypedField)
		{
			// Goes through Value, so the null check and DateTime conversion are applied.
			Value = WConvert.ToDateTime(untypedField.StringValue, false);
		}

		/// <summary>
		/// Reads the value for this field from the properties node contained in the value container node.
		/// </summary>
		/// <param name="properties">The properties container node</param>
		public override void ReadFieldValue(XmlNode properties)
		{
			_value = WConvert.ToDateTime(XMLNodeUtilities.GetNodeText(properties["value"]), false);
		}

		/// <summary>
		/// Writes the field value to the specified properties node contained in the value container node.
		/// </summary>
		/// <param name="properties">The properties container node</param>
		public override void WriteFieldValue(XmlNode properties)
		{			
			// Written in the Jabber date-time format under the jabber:x:data namespace; the cast
			// requires properties to be an XmlElement.
			XMLNodeUtilities.SetElementText((XmlElement)properties, "value", WConvert.ToJabberDateTime(_value, true), "jabber:x:data");
		}
	
		#endregion //Abstract Methods

		#region Properties

 
		//----DateTimeValue----// 
		/// <summary>
		/// The date time value for this field
		/// </summary>
		public System.DateTime DateTimeValue
		{
			get{return _value;}
			set{Value = value;}
		}
 
		//----FieldType----// 
		public override DataFieldTypeEnum Type
		{
			get{return DataFieldTypeEnum.DateTime; }
		}

		//----Value----//
		public override object Value
		{
			[System.Diagnostics.DebuggerStepThrough]
			get{return _value;}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Convert.ToDateTime also accepts strings and parses them with the current
				// culture, so a non-date value throws.
				_value = Convert.ToDateTime(value);
			}
		}
		#endregion Properties

	}
}
