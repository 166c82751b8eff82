using System;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
	/// <summary>
	/// Represents a field whose data are individual JIDs.
	/// </summary>
	public class JIDSingleField : DataField
	{
		/// <summary>
		/// The type of this field.
		/// </summary>
		public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.JIDSingle;
		/// <summary>
		/// The type of field represented by this type.
		/// </summary>
		public const string FIELD_TYPE_NAME = "jid-single";
		/// <summary>
		/// The value of this field.
		/// </summary>
		private JabberID _value;
		/// <summary>
		/// The constructor.
		/// </summary>
		public JIDSingleField() : base()
		{
			// A non-null placeholder, so ClearValue and WriteFieldValue can use _value before any
			// value is set.
			_value = new JabberID();
		}	

		/// <summary>
		/// Constructor.
		/// </summary>
		public JIDSingleField(string label, string var, bool required, JabberID value) : base(label, var, required)
		{
			_value = new JabberID();
			// Null is rejected. The placeholder assigned above is then replaced by the caller's
			// instance without copying it.
			if (value == null) throw new ArgumentNullException("value");
			_value = value;
		} // constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public JIDSingleField(string label, string var, bool required, string value) : base(label, var, required)
		{
			_value = new JabberID();
			if (value == null) throw new ArgumentNullException("value");

			// The string is parsed by JabberID.Parse. The null check comes first, so null throws
			// ArgumentNullException here instead of failing inside Parse.
			_value = JabberID.Parse(value);
		} // constructor
		#region Method Overrides
		/// <summary>
		/// Overriden member for clearing the current value.
		/// </summary>
		public override void ClearValue()
		{
			// This changes the existing JabberID instead of replacing it. Any code that holds the
			// same instance, such as the one passed to the constructor or taken from
			// JabberIDValue, also sees it cleared.
			_value.FullJabberID = string.Empty;
		}
		/// <summary>
		/// Overriden member for cloning a data field.
		/// </summary>
		/// <returns>
		/// The copied object.
		/// </returns>
		public override object Clone()
		{
			// The value is cloned so the copy does not share the JabberID that ClearValue changes.
			// string.Copy throws if Description is null.
			return new JIDSingleField(this.Label, this.Var, this.Required, WConvert.ToJabberID(this._value.Clone())) {Description = string.Copy(this.Description)};	
		}
		/// <summary>
		/// Converts an UntypedDataField into the correct type.
		/// </summary>
		/// <param name="unTypedField">
		/// The untyped field that was returned from a data packet.
		/// </param>
		/// <returns>
		/// A correctly parsed JIDSingleField.
		/// </returns>
		public static JIDSingleField ParseField(UntypedDataField unTypedField)
		{
			JIDSingleField toReturn = new JIDSingleField();

			toReturn.Parse(unTypedField);

			return toReturn;
		}
		/// <summary>
		/// Parses the value back for an UntypedField.
		/// </summary>
		/// <param name="untypedField"></param>
		protected override void ParseValue(UntypedDataField untypedField)
		{
			// Assigned through Value, so the null and type checks apply.
			Value = JabberID.Parse(untypedField.StringValue);
		}

		/// <summary>
		/// Reads a field's value.
		/// </summary>
		/// <param name="properties">
		/// The Xmlnode to read data from.
		/// </param>
		public override void ReadFieldValue(System.Xml.XmlNode properties)
		{
			// The indexer finds only the first child element named "value", so any further value
			// elements are ignored.
			_value = JabberID.Parse(XMLNodeUtilities.GetNodeText(properties["value"]));
		}

		/// <summary>
		/// Writes the field values to the XMLNode supplied.
		/// </summary>
		/// <param name="properties">
		/// The node to write to.
		/// </param>
		public override void WriteFieldValue(System.Xml.XmlNode properties)
		{
			// Set Default here to current.
			XMLNodeUtilities.SetElementText((System.Xml.XmlElement)properties, "value", this._value.ToString(), "jabber:x:data");
		}
		#endregion Method Overrides

		#region Public Properties
		/// <summary>
		/// Provides a new property for accessing the value data field, since the
		/// base properity should not be used.
		/// </summary>
		public JabberID JabberIDValue
		{
			get { return this._value; }
			// Goes through Value, so null throws ArgumentNullException.
			set { Value = value; }
		} // JabberIDValue property
		/// <summary>
		/// The type of field.
		/// </summary>
		public override DataFieldTypeEnum Type
		{
			get
			{
				return DataFieldTypeEnum.JIDSingle;
			}
		} // Type property
		/// <summary>
		/// The actual value of the field.
		/// </summary>
		public override object Value
		{
			get { return this._value; }
			set 
			{ 
				if (value == null) throw new ArgumentNullException("value");

				if (!(value is JabberID)) throw new ArgumentException("value must be a JabberID");

				this._value = (JabberID)value;
			}
		} // Value property
		#endregion Public Properties

	} // public class JIDSingleField : DataField
} // namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
