using System;

namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
	/// <summary>
	/// A boolean field; the value is kept as its text form.
	/// </summary>
	public class BooleanField : StringBasedField
	{
		public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.Boolean;
		public const string FIELD_TYPE_NAME = "boolean";

		public BooleanField() : base()
		{}
		public BooleanField(string label, string var, bool required, bool value) : base(label, var, required, value)
		{}
		public BooleanField(string label, string var, bool required, bool value, string description) : base(label, var, required, value)
		{
			this.Description = description;
		}
		public BooleanField(string label, string var, bool required, string value, string description) : base(label, var, required, value)
		{
			this.Description = description;
		}

		public override object Clone()
		{
			// Copies the text form, so a value stored as text is kept as it is rather than
			// normalised to "1" or "0".
			return new BooleanField(this.Label, this.Var, this.Required, this.StringValue, this.Description);
		}

		public static BooleanField ParseField(UntypedDataField unTypedField)
		{
			BooleanField field = new BooleanField();
			field.Parse(unTypedField);
			return field;
		}

		/// <summary>
		/// "1" and "true" (any case) are true, everything else false.
		/// </summary>
		public static bool GetBoolVal(string value)
		{
			// Trims whitespace first, so " TRUE " is true. Null, "0", "yes" and any other text are
			// false.
			return value != null && (value.Trim() == "1" || string.Equals(value.Trim(), "true", StringComparison.OrdinalIgnoreCase));
		}

		public bool BoolValue
		{
			get { return GetBoolVal(this.StringValue); }
			// Stores "1" or "0", never "true" or "false".
			set { this.StringValue = value ? "1" : "0"; }
		}

		public override DataFieldTypeEnum Type
		{ get { return DataFieldTypeEnum.Boolean; } }
	}
}
