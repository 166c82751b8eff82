/*
 * One choice in a data-form list: a label and a value that are read from and written to XML,
 * cloned, and ordered by the text shown, which is the label, or the value when no label is set.
 */
using System;
using System.Xml;
using System.Collections;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Extensions.Data
{
	/// <summary>
	/// Summary description for Option.
	/// </summary>
	public class ListOption : ICloneable, IComparable
	{
		private string _label;
		private string _value;


		public ListOption()
		{
			this._label				= string.Empty;
			this._value				= string.Empty;
		}

		public ListOption(string value)
		{
			this._label				= string.Empty;
			this._value				= value;
		}

		public ListOption(XmlElement item)
		{
			// Null is rejected here because ReadFromXML reads from the element without checking
			// it.
			if(item == null)
				throw new ArgumentNullException("item");
			this.ReadFromXML(item);
		}
		
		public ListOption(string label, string value)
		{
			this._label				= label;
			this._value				= value;
		}

		
		public object Clone()
		{
			return new ListOption(_label, _value);
		}

		public int CompareTo(object obj)
		{
			// Anything that is not a ListOption, including null, throws ArgumentException.
			if(!(obj is ListOption))
				throw new ArgumentException("obj is not of type ListOption");
			ListOption comp= (ListOption)obj;
			CaseInsensitiveComparer c = new CaseInsensitiveComparer();

			// Compares the shown text without regard to case, so an option labelled apple sorts
			// before one whose only text is the value Banana.
			return c.Compare(this.FixedLabel, comp.FixedLabel);
		}

		public void ReadFromXML(XmlElement properties)
		{
			// GetAttribute gives an empty label when the attribute is absent, and FixedLabel then
			// falls back to the value.
			this._label				= properties.GetAttribute("label");
			this._value				= XMLNodeUtilities.GetNodeText(properties["value"]);
		}

		public override string ToString()
		{
			return this.FixedLabel;
		}

		public void WriteToXML(XmlElement properties)
		{
			XMLNodeUtilities.SetAttribute(properties, "label", this._label);
			// The value goes into a child element in the jabber:x:data namespace, which mirrors
			// the child that ReadFromXML reads.
			XMLNodeUtilities.SetElementText(properties, "value", this._value, "jabber:x:data");
		}

		public string FixedLabel
		{
			get
			{
				return Convert.ToString(this._label == null || this._label.Equals(string.Empty) ? this._value : this._label);
			}
		}

		public string Label
		{
			get
			{
				return this._label;
			}
			set
			{
				this._label	= value;
			}
		}

		public string Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value	= value;
			}
		}
	}
}
