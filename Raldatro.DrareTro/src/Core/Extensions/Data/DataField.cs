using System;
using System.Xml;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;


namespace Raldatro.DrareTro.Core.Extensions.Data
{
  /// <summary>
  /// Represents a field with a specific data type.
  /// </summary>
  public abstract class DataField : Raldatro.DrareTro.Base.IPersistable, ICloneable
  {
    private string	_description;
    private string	_label;
    private bool	_required;
    private bool	_serializeForSubmit;
    private string	_var;
    #region constructors
    /// <summary>
    /// Constructor
    /// </summary>
    protected DataField( )
    {
      _label = String.Empty;
      _var = String.Empty;
      _description = String.Empty;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="label">The label of the field</param>
    /// <param name="var">The name of the field</param>
    /// <param name="required">True if the field is required, False if not</param>
    protected DataField(string label, string var, bool required)
    {
      _label = String.Empty;
      _var = String.Empty;
      _description = String.Empty;
      _label	= label;
      _var	= var;
      _required = required;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="label">The label of the field</param>
    /// <param name="var">The name of the field</param>
    /// <param name="required">True if the field is required, False if not</param>
    /// <param name="desc">The description of the instructions on how to fill in the field</param>
    protected DataField(string label, string var, bool required, string desc)
    {
      _label = String.Empty;
      _var = String.Empty;
      _description = String.Empty;
      _label	= label;
      _var	= var;
      _required = required;
      _description = desc;
    }
    #endregion
    #region methods

    /// <summary>
    /// Clears the value of this instance.
    /// </summary>
    public abstract void ClearValue( );
    /// <summary>
    /// Copies the instance of a specific field.
    /// </summary>
    /// <returns>A copy of this instance.</returns>
    public abstract object Clone( );
    /// <summary>
    /// Clones this instance as a DataField.
    /// </summary>
    /// <returns>A copy of this instance.</returns>
    public DataField CloneAsDataField( )
    {
      return (DataField) this.Clone( );
    }
    /// <summary>
    /// Creates a clone of this instance that is customized for submit forms.
    /// </summary>
    /// <returns>A clone of this instance.</returns>
    public DataField CloneForSubmitForm( )
    {
      // The clone is changed after copying, so the source field keeps serializing its full
      // definition.
      DataField f =  (DataField) this.Clone( );
      f.SerializeForSumbit = true;

      return f;
    }
    /// <summary>
    /// Gets the pertinent properties.
    /// </summary>
    /// <param name="properties">The XmlNode where the properties will be saved.</param>
    public void GetProperties( XmlNode properties )
    {
      XmlElement element = (XmlElement) properties;

      // The field name is written in both modes, because a submitted form still has to identify
      // which variable each value belongs to.
      XMLNodeUtilities.SetAttribute( element, "var", this._var );


      XmlNode node;
      // A full form definition also carries the type, the label, the description and the required
      // marker. A submit form carries only the var and its values.
      if( this._serializeForSubmit == false )
      {
        XMLNodeUtilities.SetAttribute( element, "type", DataFieldTypeHelper.DataFieldTypeToString(this.Type)
         );
        XMLNodeUtilities.SetAttribute( element, "label", this._label );
        // The "desc" element is placed in the jabber:x:data namespace so that it matches the field
        // element built by XMLSkeleton.
        XMLNodeUtilities.SetElementText( element, "desc", this._description, "jabber:x:data" );
        if( _required == true )
        {
          // The required marker is an empty element; only its presence matters. SetProperties
          // reads it back as true whenever a "required" child exists.
          XMLNodeUtilities.GetCreateElement( element, "required", "jabber:x:data", false );
        }

        node = element;
        this.WriteFieldValue( node );
      }
      else
      {
        node = element;
        this.WriteFieldValue( node );
      }
    }
    /// <summary>
    /// Parses an untyped field into the actual strictly-typed field.
    /// </summary>
    /// <param name="untypedField">An instance of an UntypedDataField.</param>
    public void Parse(UntypedDataField untypedField)
    {
      // Only Var is copied from the untyped field; the label, description and required flag keep
      // their current values.
      this.Var = untypedField.Var;
      this.ParseValue( untypedField );
    }
    /// <summary>
    /// Sets the pertinent properties.
    /// </summary>
    /// <param name="properties">The XmlNode where the properties will be read from.</param>
    public void SetProperties( XmlNode properties )
    {
      // GetAttribute returns an empty string rather than null when an attribute is missing, so
      // label and var become "" when absent.
      this._label = ((XmlElement)properties).GetAttribute( "label" );
      this._var = ((XmlElement)properties).GetAttribute( "var" );
      // Any child named "required" sets the flag, whatever its content.
      this._required = (((XmlElement)properties)["required"]==null) ? false : true;
      this._description = XMLNodeUtilities.GetNodeText( properties["desc"] );
      this.ReadFieldValue (properties);
    }
    /// <summary>
    /// Parses an UntypedDataField for what should be the processor's field value
    /// based on its current data type.
    /// </summary>
    /// <param name="untypedField">An instance of an UntypedDataField.</param>
    protected abstract void ParseValue(UntypedDataField untypedField);
    /// <summary>
    /// Reads the field value from an XmlNode.  The XmlNode should contain the field's
    /// value.  For example: another overload might be ReadFieldValue(IQVCardUpdateRequestor)
    /// which takes in the IQVCardUpdateRequestor interface as a parameter--and would be
    /// responsible for reading the data from the 'photo' Requestor.
    /// </summary>
    /// <param name="properties">The XmlNode contains the field's properties.</param>
    public abstract void ReadFieldValue(XmlNode properties);
    /// <summary>
    /// Writes the field value to an XmlNode.  The XmlNode should contain the field's
    /// value.  For example: another overload might be WriteFieldValue(IQVCardUpdateRequestor)
    /// which takes in the IQVCardUpdateRequestor interface as a parameter--and would be
    /// responsible for writing the data to the 'photo' Requestor.
    /// </summary>
    /// <param name="properties">The XmlNode where the properties will be written to.</param>
    public abstract void WriteFieldValue(XmlNode properties);
    #endregion
    #region properties

    /// <summary>
    /// Gets/Sets a description of the field as a string.
    /// </summary>
    public string Description
    {
      [System.Diagnostics.DebuggerStepThrough]
      get{ return _description; }
      [System.Diagnostics.DebuggerStepThrough]
      set{ _description = value; }
    }

    /// <summary>
    /// Gets a string suitable for a UI Control.
    /// </summary>
    /// <value>Returns Description if non-null, else Label, else "".</value>
    public virtual string DisplayDescription
    {
      get
      {
        // An empty description is treated like null, so a blank description falls through to the
        // label.
        if( this.Description != null && !this.Description.Equals(String.Empty) )
        {
          return this.Description;
        }
        if( this.Label != null && !this.Label.Equals( String.Empty ) )
        {
          return this.Label;
        }
        return String.Empty;
      }
    }

    /// <summary>
    /// Gets a string suitable for a UI Control.
    /// </summary>
    /// <value>Returns Label if non-null, else Var.</value>
    public virtual string DisplayLabel
    {
      get
      {
        if( this.Label != null && !this.Label.Equals(String.Empty) )
        {
          return this.Label;
        }
        // Var is returned even when it is empty or null, so callers can get an empty label.
        return this.Var;
      }
    }

    /// <summary>
    /// Gets a string containing an XML serialization of the current state, in the form
    /// that would exist in the event of submission to a Data Forms Processor.
    /// </summary>
    public XmlDocument XMLSkeleton
    {
      get
      {
        // Each call builds a new document holding only an empty field element; it does not reflect
        // the current state of the field.
        XmlDocument doc = new XmlDocument();
        doc.AppendChild(doc.CreateElement( "field", "jabber:x:data" ) );
        return doc;
      }
    }

    /// <summary>
    /// Gets the data type of this DataField.
    /// </summary>
    public abstract DataFieldTypeEnum Type { get; }
    /// <summary>
    /// Gets/Sets the current value of this instance of a DataField.
    /// </summary>
    public abstract object Value { get; set; }
    /// <summary>
    /// Gets/Sets the label of this field.
    /// </summary>
    public string Label
    {
      [System.Diagnostics.DebuggerStepThrough]
      get{ return _label; }
      [System.Diagnostics.DebuggerStepThrough]
      set{ _label = value; }
    }
    /// <summary>
    /// Gets/Sets whether or not the field is required to have a value.
    /// </summary>
    public bool Required
    {
      [System.Diagnostics.DebuggerStepThrough]
      get{ return _required; }
      [System.Diagnostics.DebuggerStepThrough]
      set{ _required = value; }
    }
    /// <summary>
    /// Gets/Sets whether or not the field is serialized for submit (no variable declaration, etc.)
    /// </summary>
    public bool SerializeForSumbit
    {
      get{ return _serializeForSubmit; }
      set{ _serializeForSubmit = value; }
    }
    /// <summary>
    /// Gets/Sets the variable name of the field.
    /// </summary>
    public string Var
    {
      [System.Diagnostics.DebuggerStepThrough]
      get{ return _var; }
      [System.Diagnostics.DebuggerStepThrough]
      set{ _var = value; }
    }
    #endregion
  }
}
