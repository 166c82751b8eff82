using System;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
	/// <summary>
	/// Summary description for TextSingleField.
	/// </summary>
	public class TextSingleField : StringBasedField
	{
		public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.TextSingle;
		public const string FIELD_TYPE_NAME = "text-single";

		#region Constructors
		public TextSingleField() : base()
		{}
		public TextSingleField(string label, string var, bool required, string value) : base(label, var, required, value)
		{}
		/// <summary>
		/// This overload sets the description after the base constructor, which has no description
		/// parameter.
		/// </summary>
		public TextSingleField(string label, string var, bool required, string value, string description) : base(label, var, required, value)
		{
			this.Description = description;
		}
		#endregion

		/// <summary>
		/// Clone uses the overload that also copies Description, so the copy keeps it.
		/// </summary>
		public override object Clone()
		{
			return new TextSingleField(this.Label, this.Var, this.Required, this.StringValue, this.Description);
		}

		/// <summary>
		/// Creates TextSingleField, populated from a DataField from an existing message
		/// </summary>
		/// <param name="unTypedField">the DataField to parse</param>
		public static TextSingleField ParseField(UntypedDataField unTypedField)
		{
			TextSingleField field = new TextSingleField();
			field.Parse(unTypedField);
			return field;
		}
		#region Accessors

		#region Value
		/// <summary>
		/// Returns the DataFieldTypeEnum of TextSingle.
		/// </summary>
		public override DataFieldTypeEnum Type
		{ get { return DataFieldTypeEnum.TextSingle; } }
		#endregion

		#endregion
	}
}
