using System;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
    /// <summary>
    /// A single-line or multi-line text editing
    /// form field that has a masked input.
    /// </summary>
    public class TextPrivateField : StringBasedField
    {
        /// <summary>
        /// Kept equal to the value returned by Type.
        /// </summary>
        public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.TextPrivate;
        /// <summary>
        /// This string is the field type name used on the wire for a masked text field.
        /// </summary>
        public const string FIELD_TYPE_NAME = "text-private";
        /// <summary>
        /// Blank constructor.
        /// </summary>
        public TextPrivateField()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TextPrivateField(string label, string var, bool required, string value)
            : base(label, var, required, value)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        public TextPrivateField(string label, string var, bool required, string value, string desc)
            : base(label, var, required, value)
        {
            // The base constructor takes no description, so it is set after construction.
            this.Description = desc;
        }

        /// <summary>
        /// Returns a new instance of the current object.
        /// </summary>
        /// <remarks>
        /// Returning a copy prevents aliasing by default in DrareTro
        /// </remarks>
        /// <returns>A new instance of the current object.</returns>
        public override object Clone()
        {            
            // Value is cast to string, so a value that is not a string would throw here.
            return new TextPrivateField(this.Label, this.Var, this.Required, (string)this.Value, this.Description);
        }

        /// <summary>
        /// Takes the passed-in untyped data field and attempts to create a instance of
        /// this data field type.
        /// </summary>
        /// <param name="unTypedField">The un-typed <see cref="UntypedDataField"/> to 
        /// attempt to parse into a new instance of <see cref="TextPrivateField"/>.</param>
        public static TextPrivateField ParseField(UntypedDataField unTypedField)
        {
            // Parse fills in the fields of the blank instance from the untyped field.
            TextPrivateField textPrivateField = new TextPrivateField();
            textPrivateField.Parse(unTypedField);
            return textPrivateField;
        }

        /// <summary>
        /// Readonly access to the type of this data field instance.
        /// </summary>
        public override DataFieldTypeEnum Type
        {
            get { return DataFieldTypeEnum.TextPrivate; }
        }
    }
}
