using System;

namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
    /// <summary>
    /// A read-only text line in a form, shown as its value.
    /// </summary>
    public class FixedField : StringBasedField
    {
        #region Static Fields
        /// <summary>
        /// Identifier used to indicate that the field is of type Fixed.
        /// </summary>
        public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.Fixed;

        /// <summary>
        /// String literal used in constructing a XML data field element to indicate that the field is fixed.
        /// </summary>
        public const string FIELD_TYPE_NAME = "fixed";
        #endregion Static Fields

        #region Constructors
        /// <summary>
        /// The default constructor for a new FixedField. All this does is call it's parents constructor.
        /// </summary>
        public FixedField()
            :
            base()
        {
        }

        /// <summary>
        /// This is the constructor for a new FixedField. YOu pass in the value. The label and var are just defaulted to new GUIDs.
        /// </summary>
        /// <param name="value">The fixed value of the string.</param>
        public FixedField(string value)
            :
            base(Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"), false, value)
        {
        }

        /// <summary>
        /// This is the constructor for a new FixedField.
        /// </summary>
        /// <param name="label">Form label describing field. If empty or null, defaults to fields variable name.</param>
        /// <param name="var">Unique identifier used for send/receive operations</param>
        /// <param name="required">True if field is required.</param>
        /// <param name="value">The fixed value of the string. </param>
        public FixedField(string label, string var, bool required, string value)
            :
            base(label, var, required, value)
        {
        }

        /// <summary>
        /// This is the constructor for a new FixedField.
        /// </summary>
        /// <param name="label">Form label describing field. If empty or null, defaults to fields variable name.</param>
        /// <param name="var">Unique identifier used for send/receive operations</param>
        /// <param name="required">True if field is required.</param>
        /// <param name="value">The fixed value of the string. </param>
        /// <param name="description">Description of FixedField</param>
        public FixedField(string label, string var, bool required, string value, string description)
            :
            base(label, var, required, value)
        {
            Description = description;
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        ///  Clones the FixedField. Creates a new instance of the FixedField and returns it.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Value always holds a string, so this cast cannot fail for a constructed field.
            return new FixedField(Label, Var, Required, (string)Value, Description);
        }

        /// <summary>
        /// This is a factory method allowing you to create a new FixedField based on an UntypedDataField.
        /// Simply instantiates it and returns it. This is used when parsing the FORM message.
        /// </summary>
        /// <param name="unTypedField">A UntypedDataField representing the Form Fields value.</param>
        /// <returns>A Form's FixedField representing the Form Fields value.</returns>
        public static DataField ParseField(UntypedDataField unTypedField)
        {
            FixedField d = new FixedField();
            d.Parse(unTypedField);
            return d;
        }
        #endregion Public Methods

        #region Public Properties
        /// <summary>
        /// This is shortcut representing the value of the string. Basically, what you see is what you get.
        /// </summary>
        public override string DisplayLabel
        {
            // Falls back from value to label to description, treating null and empty the same, and
            // finally to Var.
            get {
                string s = StringValue;
                if (s == null || s.Equals(string.Empty)) {
                    s = Label; }
                if (s == null || s.Equals(string.Empty)) {
                    s = Description; }
                if (s != null && !s.Equals(string.Empty)) {
                    return s; }
                else {
                    return Var; }
                }
        }
        
        /// <summary>
        /// Gets the type of data field (fixed) for this field.
        /// </summary>
        public override DataFieldTypeEnum Type
        {
            get { return FIELD_TYPE; }
        }
        #endregion Public Properties
    }
}
