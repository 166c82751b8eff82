using System;
using System.Xml;
using System.Text;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
  /// <summary>
  /// Represents a field that contains multiple lines of text.
  /// </summary>
  public class TextMultiField : DataField
  {
    public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.TextMulti;
    public const string FIELD_TYPE_NAME = "text-multi";
    private string		_newLine;
    private string		_value;
    #region constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public TextMultiField()
    {
     // _value stays null here until it is set or read, and WriteFieldValue treats null as no
     // values.
     _newLine = Environment.NewLine;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="label">The label of the field</param>
    /// <param name="var">The name of the field</param>
    /// <param name="required">True if the field is required, False if not</param>
    /// <param name="value">The text value of the field</param>
    public TextMultiField(string label, string var, bool required, string value)
      :
      base(label, var, required)
    {
      _value = value;
      this._newLine = Environment.NewLine;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="label">The label of the field</param>
    /// <param name="var">The name of the field</param>
    /// <param name="required">True if the field is required, False if not</param>
    /// <param name="value">The text value of the field</param>
    /// <param name="newLine">Defines what should be used as a new line</param>
    public TextMultiField( string label, string var, bool required, string value, string newLine)
      : base(label, var, required)
    {
      _value = value;
      this._newLine = newLine;
    }
    #endregion
    #region methods
    /// <summary>
    /// ClearValue
    /// </summary>
    public override void ClearValue( )
    {
      _value = String.Empty;
    }
    /// <summary>
    /// Clone
    /// </summary>
    /// <returns>A copy of this instance.</returns>
    public override object Clone( )
    {
      // The clone uses the four-argument constructor, so its line separator resets to
      // Environment.NewLine and any custom DefaultNewLine is lost. The Value setter throws if the
      // value is null.
      return new TextMultiField( this.Label, this.Var, this.Required, (string) this.Value ) { Description = String.Copy( this.Description ) };
    }
    /// <summary>
    /// Instantiates a TextMultiField from an UntypedDataField.
    /// </summary>
    /// <param name="unTypedField">An instance of UntypedDataField.</param>
    /// <returns>A TextMultiField based on unTypedField.</returns>
    public static TextMultiField ParseField( UntypedDataField unTypedField )
    {
      TextMultiField fld = new TextMultiField();
      fld.Parse (unTypedField);
      return fld;
    }
    /// <summary>
    /// Parses an UntypedDataField for what should be the processor's field value
    /// based on its current data type.
    /// </summary>
    /// <param name="untypedField">An instance of an UntypedDataField.</param>
    protected override void ParseValue( UntypedDataField untypedField )
    {
      // The separator is set before the value so that a later write splits the text on the same
      // separator.
      this.DefaultNewLine = untypedField.DefaultNewLine;
      this.Value = untypedField.StringValue;
    }
    /// <summary>
    /// Reads the field value from an XmlNode.  The XmlNode should contain the field's
    /// value.  For example: another overload might be ReadFieldValue(IQVCardUpdateRequestor)
    /// which takes in the IQVCardUpdateRequestor interface as a parameter--and would be
    /// responsible for reading the data from the 'photo' Requestor.
    /// </summary>
    /// <param name="properties">The XmlNode contains the field's properties.</param>
    public override void ReadFieldValue( XmlNode properties)
    {
      StringBuilder buffer = new StringBuilder();

      // The value elements are joined with _newLine. For example, with children a, b and then a
      // non-value node, the result is "a" + newline + "b" + newline, because the last-child check
      // looks at all child nodes, not only value elements.
      for( int i=0, len=properties.ChildNodes.Count; i<len; i++ ) {
        XmlNode n = properties.ChildNodes[i];
        if( n.NodeType == XmlNodeType.Element && n.Name == "value" ) {
          if( i == properties.ChildNodes.Count-1 ) {
            buffer.Append( n.InnerText );
          }
          else {
            buffer.Append( n.InnerText );
            buffer.Append( _newLine );
          }
        }
      }
      // With no value children the value becomes "", never null.
      this._value = buffer.ToString( );
    }
    /// <summary>
    /// Writes the field value to an XmlNode.  The XmlNode should contain the field's
    /// value.  For example: another overload might be WriteFieldValue(IQVCardUpdateRequestor)
    /// which takes in the IQVCardUpdateRequestor interface as a parameter--and would be
    /// responsible for writing the data to the 'photo' Requestor.
    /// </summary>
    /// <param name="properties">The XmlNode where the properties will be written.</param>
    public override void WriteFieldValue( XmlNode properties )
    {
      if( !String.IsNullOrEmpty( this._value ) )
      {
        // Split treats each character of the separator as its own delimiter. With "\r\n", "x\r\ny"
        // splits into "x", "", "y".
        string[] values = this._value.Split( this._newLine.ToCharArray() );
        if( values != null )
        {
          for( int i = 0, len=values.Length; i<len; i++) {
            // Empty pieces are skipped, so blank lines, and the extra piece between \r and \n, are
            // not written. As a result, blank lines do not survive a write and read round trip.
            if( !String.IsNullOrEmpty( values[i] ) ) {
              XmlElement el = properties.OwnerDocument.CreateElement( "value", "jabber:x:data" );
              el.InnerText = values[i];
              properties.AppendChild( el );
            }
          }
        }
      }
    }
    #endregion
    #region properties

    /// <summary>
    /// Gets/Sets the default new line that will be used for serialization.
    /// </summary>
    public string DefaultNewLine
    {
      [System.Diagnostics.DebuggerStepThrough]
      get{ return _newLine; }
      [System.Diagnostics.DebuggerStepThrough]
      set{ _newLine = value; }
    }

    /// <summary>
    /// Gets/Sets the value of this instance of TextMultiField.
    /// </summary>
    public string StringValue
    {
      get{ return _value; }
      // This goes through Value, so null is rejected here as well.
      set{ this.Value = value; }
    }

    /// <summary>
    /// Gets the data type of this DataField.
    /// </summary>
    public override DataFieldTypeEnum Type
    {
      get{ return DataFieldTypeEnum.TextMulti; }
    }

    /// <summary>
    /// Gets/Sets the value of this instance of TextMultiField.
    /// </summary>
    public override object Value
    {
      [System.Diagnostics.DebuggerStepThrough]
      get{ return _value; }
      [System.Diagnostics.DebuggerStepThrough]
      set{
        // Null is refused, so an empty value has to be cleared with ClearValue or set to "".
        if( value == null ) {
          throw new ArgumentNullException("value");
        }
        if( !(value is string) )
        {
          throw new ArgumentException("Only string values are allowed");
        }
        _value = (string) value;
      }
    }
    #endregion
  }
}
