using System;

namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
	/// <summary>
	/// The hidden field represents hidden data to be passed back to the processor. The hidden field is a data field used to transmit data of the string type as specified by DataResult. 
	/// The Field tags have an attribute type of HIDDEN. When created from the Field class, the type is read off the node and passed into the constructor of this class with that value. All subsequent method calls pertaining to the type use this value. Field.Type = "HIDDEN".
	/// </summary>
	public class HiddenField : StringBasedField
	{

		/// <summary>
		/// The type of data field this class represents. 
		/// data.DataFieldType.HIDDEN. DataFieldTypeEnum.Hidden
		/// </summary>
		public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.Hidden;

		/// <summary>
		/// The name of the type of data field this class represents. HIDDEN
		/// </summary>
		public const string FIELD_TYPE_NAME = "hidden";


		/// <summary>
		/// Construct a hidden field indicating it's type attribute is HIDDEN.
		/// </summary>
		public HiddenField()
		{
		}

		/// <summary>
		/// Construct a hidden field indicating it's type atribute is HIDDEN, populate its initial values with the one from the 
		/// parameters.
		/// </summary>
		/// <param name="label">The label for the new field.</param>
		/// <param name="var">The variable name for the new field.</param>
		/// <param name="required">A flag indicating if this field is 
		/// required.</param>
		/// <param name="value">The value of the new field.</param>
		public HiddenField( string label, string var, bool required, string value ): base(label, var, required, value)
		{
		}

		/// <summary>
		/// Create a new, and deep-copied HiddenField.
		/// </summary>
		/// <returns>A deep-copied replica of this HiddenField.</returns>
		public override object Clone()
		{
			// Label, var, required and value are strings or bools, so a new field with the same
			// values is a full copy.
			return new HiddenField(
				this.Label,
				this.Var,
				this.Required,
				(string)this.Value );
		}

		/// <summary>
		/// Parse an untyped field into a HiddenField
		/// </summary>
		/// <param name="unTypedField">An untyped field from which to parse the new field</param>
		/// <returns>A new typed field</returns>
		public static HiddenField ParseField(UntypedDataField unTypedField)
		{
			// The parameterless constructor followed by Parse fills the field from the untyped
			// data.
			HiddenField newTypedField = new HiddenField();
			newTypedField.Parse( unTypedField );
			return newTypedField;
		}

		/// <summary>
		/// Gets the type abstraction of the field. ( DataFieldTypeEnum.Hidden ).
		/// </summary>
		public override DataFieldTypeEnum Type
		{
			get
			{
				// Matches FIELD_TYPE.
				return DataFieldTypeEnum.Hidden;
			}
		}
	}
}
