using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
{
	/// <summary>
	/// A multiselection piece of data.
	/// </summary>
	public class ListMultiField : DataField
	{
		/// <summary>
		/// A single option object that holds all of the single options avaialble.
		/// </summary>
		ListOptions _options;
		/// <summary>
		/// All of the current selected values.
		/// </summary>
		IList<string> _values;

		/// <summary>
		/// The type of field.
		/// </summary>
		public const DataFieldTypeEnum FIELD_TYPE = DataFieldTypeEnum.ListMulti;
		/// <summary>
		/// The type of field.
		/// </summary>
		public const string FIELD_TYPE_NAME = "list-multi";
		/// <summary>
		/// The constructor of this class used for deserialization.
		/// </summary>
		public ListMultiField() : base()
		{
			// Both lists start empty, so ReadFieldValue, ClearValue and WriteFieldValue can use
			// them straight away.
			_options = new ListOptions();
			_values = new List<string>();
		}

		/// <summary>
		/// Interprets and builds a list multi field from the supplied values, used generally when serializing data for submission to the
		/// server.
		/// </summary>
		/// <param name="var">
		/// The var of the field.
		/// </param>
		/// <param name="values">
		/// The variables that will be added.
		/// </param>
		public ListMultiField(string var, IList<string> values) : base(string.Empty, var, false)
		{
			if (values == null) throw new ArgumentNullException("values");

			// The caller's list is kept by reference, not copied. ClearValue and ReadFieldValue
			// clear that same list, and a read-only list such as an array throws
			// NotSupportedException on Clear.
			_values = values;
			_options = new ListOptions();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ListMultiField(string label, string var, bool required) : base(label, var, required)
		{
			_values = new List<string>();
			_options = new ListOptions();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ListMultiField(string label, string var, bool required, IList<string> values) : base(label, var, required)
		{
			if (values == null) throw new ArgumentNullException("values");

			// Kept by reference, the same as the (var, values) constructor.
			_values = values;			
			_options = new ListOptions();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ListMultiField(string label, string var, bool required, ListOptions options) : base(label, var, required)
		{
			if (options == null) throw new ArgumentNullException("options");

			_values = new List<string>();
			_options = options;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ListMultiField(string label, string var, bool required, IList<string> values, ListOptions options) : base(label, var, required)
		{
			if (values == null) throw new ArgumentNullException("values");
			if (options == null) throw new ArgumentNullException("options");

			_values = values;			
			_options = options;
		}

		#region Method Overrides
		/// <summary>
		/// Overriden member for clearing the current value.
		/// </summary>
		public override void ClearValue()
		{
			// The Count check means an empty read-only list is never asked to Clear.
			if (_values.Count > 0)
			{
				_values.Clear();
			}
		}
		/// <summary>
		/// Overriden member for cloning a data field.
		/// </summary>
		/// <returns>
		/// The copied object.
		/// </returns>
		public override object Clone()
		{
			IList<String> vals = new List<string>();

			// Clone values List
			lock (_values)
			{
				foreach (String s in _values)
				{
					vals.Add(string.Copy(s));
				}
			}			

			// The options are cloned as well, so the copy shares neither list with this field.
			// string.Copy throws if Description is null.
			return new ListMultiField(this.Label, this.Var, this.Required, vals, (ListOptions)_options.Clone()) {Description = string.Copy(this.Description)};	
		}

		/// <summary>
		/// Converts an UntypedDataField into the correct type.
		/// </summary>
		/// <param name="unTypedField">
		/// The untyped field that was returned from a data packet.
		/// </param>
		/// <returns>
		/// A correctly parsed ListMultiField.
		/// </returns>
		public static ListMultiField ParseField(UntypedDataField unTypedField)
		{
			ListMultiField toReturn = new ListMultiField();

			toReturn.Parse(unTypedField);

			return toReturn;
		}
		/// <summary>
		/// Parses the value back for an UntypedField.
		/// </summary>
		/// <param name="untypedField"></param>
		protected override void ParseValue(UntypedDataField untypedField)
		{
			// UntypedDataField.Values builds a new collection on each call, so nothing is shared
			// with the untyped field. Empty lines are dropped there.
			_values = untypedField.Values;
		}

		/// <summary>
		/// Reads a single field values.
		/// </summary>
		/// <param name="properties">
		/// Properties of a data packet to set.
		/// </param>
		public override void ReadFieldValue(XmlNode properties)
		{
			// Clear everything first
			if (_options.Count > 0)
			{
				// Both lists are emptied first, so reading the same field again replaces its
				// content instead of adding to it.
				_options.Clear();
			}

			if (_values.Count > 0)
			{
				_values.Clear();
			}

			for (int i = 0, prop = properties.ChildNodes.Count; i < prop; i++)
			{
				XmlNode propChild = properties.ChildNodes[i];

				if (propChild.NodeType == XmlNodeType.Element)
				{
					if (propChild.Name == "option")
					{
						// The cast cannot fail because NodeType was checked to be Element above.
						_options.Add((XmlElement)propChild);
					}
					else if (propChild.Name == "value")
					{
						// Empty value elements are kept as "" here, unlike
						// UntypedDataField.Values, which drops them.
						_values.Add(propChild.InnerText);
					}
				}
			}
		}

		/// <summary>
		/// Writes the field values to the XMLNode supplied.
		/// </summary>
		/// <param name="properties">
		/// The node to write to.
		/// </param>
		public override void WriteFieldValue(XmlNode properties)
		{

			// Value elements are written before option elements and keep the order of _values.
			for (int i = this._values.Count, value = 0; value < i; value++)
			{								
				XmlElement valueElement = properties.OwnerDocument.CreateElement("value", "jabber:x:data");

				// Create element and set inner text.
				valueElement.InnerText = _values[value];

				// Append child.
				properties.AppendChild(valueElement);
			}

			// Options are only written when not serializing for a submit.
			if (!this.SerializeForSumbit)
			{
				// Options describe the choices offered. A submitted form sends only the selected
				// values.
				for (int i = _options.Count, option = 0; option < i; option++)
				{								
					XmlElement optionElement = properties.OwnerDocument.CreateElement("option", "jabber:x:data");

					// Write the option into the element.
					_options[option].WriteToXML(optionElement);

					// Append child.
					properties.AppendChild(optionElement);
				} 
			}


		}
		#endregion Method Overrides

		#region Public Properties
		/// <summary>
		/// Returns a list of options.
		/// </summary>
		public ListOptions Options
		{
			get { return _options; }
		}

		/// <summary>
		/// Determines the selected options depending on the values specified.
		/// </summary>
		public ListOptions SelectedOptions
		{
			get
			{
				ListOptions opts = new ListOptions();

				// One entry is added per selected value, in Values order, so a repeated value adds
				// its option twice.
				foreach (String s in this.Values)
				{
					opts.Add(_options.FindByValue(s));
				}

				return opts;
			}
			
		}

		/// <summary>
		/// The type of field this represents.
		/// </summary>
		public override DataFieldTypeEnum Type
		{
			get { return DataFieldTypeEnum.ListMulti; }
		}
		/// <summary>
		/// The actual value of the field.  Type is an IList.
		/// </summary>
		public override object Value
		{
			get { return this._values; }
			set 
			{ 
				if (value == null) throw new ArgumentNullException("value");

				if (!(value is IList<String>)) throw new ArgumentException("value must be a IList<string>");

				// Stored by reference, the same as in the constructors, so later changes to the
				// caller's list show up in this field.
				this._values = (IList<String>)value; 
			}
		}
		/// <summary>
		/// The actual values of the field.
		/// </summary>
		public IList<string> Values
		{
			get { return this._values;	}
		}
	#endregion Public Properties
	} // public class ListMultiField : DataField
} // namespace Raldatro.DrareTro.Core.Extensions.Data.Fields
