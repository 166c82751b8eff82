/*
 * Represents a data form of type "result" as a list of items, each a set of fields, plus field
 * definitions describing the columns. ReadFormFromXML takes the definitions from a reported
 * element. It reads items from item elements, or treats the whole form as one item, and falls back
 * to the first item's fields when no definitions exist. WriteFormToXML writes a single item's
 * fields straight into the form, or a reported element followed by one item element per item when
 * there are several. Parse turns a DataForm into a one-item result.
 */
namespace Raldatro.DrareTro.Core.Extensions.Data.Forms
{
	using System;
	using System.Xml;
	using Base;

	public class DataResult : DataExtension 
	{
		#region Constructors
		public DataResult()
			: base(FORM_TYPE)
		{
			this._items = new DataItems();
			this._fieldDefinitions = new DataFields();		
		}

		public DataResult(string title)
			: base(FORM_TYPE, title)
		{
			this._items = new DataItems();
			this._fieldDefinitions = new DataFields();
		}

		public DataResult(string title, string instructions)
			: base(FORM_TYPE, title, instructions)
		{
			this._items = new DataItems();
			this._fieldDefinitions = new DataFields();
		}
		#endregion

		#region Member Variables
		/////////////////////////////////////////////////////
		#region
		private DataItems				_items					= null;
		private DataFields				_fieldDefinitions		= null;
		#endregion
		#endregion

		#region Members

		public void BuildFieldDefinitions()
		{
			// The definitions are rebuilt as the merge of every item's fields, then each value is
			// cleared so they carry structure only.
			if (_fieldDefinitions.Count > 0)
				this._fieldDefinitions.Clear();
			
			foreach (DataItem item in _items)
			{
				this._fieldDefinitions.Merge(item.Fields);
			}

			foreach (DataField field in _fieldDefinitions)
			{
				field.ClearValue();
			}
		}

		public override object Clone()
		{
			// Items and definitions are copied through their own Clone. Title, instructions and
			// priority are copied, and the type comes from FORM_TYPE via the constructor.
			return new DataResult(this.Title, this.Instructions)
				{
					_items = (DataItems) _items.Clone(),
					_fieldDefinitions = (DataFields) _fieldDefinitions.Clone(),
					Priority = Priority
				};
		}

		public override PacketExtension CreateInstance()
		{
			return new DataResult();
		}

		public static DataResult Parse(DataForm df) 
		{
			if (df == null)
				throw new System.ArgumentNullException("dataform");

			DataResult instance = new DataResult();
			// The form's fields are cloned twice, so the definitions and the single item hold
			// separate copies.
			instance._fieldDefinitions = (DataFields) df.Fields.Clone();

			DataItem item = new DataItem((DataFields) df.Fields.Clone());
			instance.Items.Add(item);

			return instance;
		}

		public override void ReadFormFromXML(XmlElement formRoot)
		{
			// Existing items are dropped before reading. Definitions are filled from reported when
			// present and replaced with an empty set otherwise.
			if(_items.Count > 0)
				_items.Clear();
			
			if(formRoot["reported"] != null)
			{
				_fieldDefinitions.SetProperties(formRoot["reported"]);
			}
			else
			{
				_fieldDefinitions = new DataFields();
			}

			bool isListInstance = false;

			// One item element among the direct children makes the form a list. For example, three
			// item children give three items, while a form with only field elements becomes one
			// item built from the whole form element.
			foreach (XmlNode child in formRoot.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element 
					&& child.Name == "item")
				{
					isListInstance = true;
					break;
				}
			}

			if (isListInstance)
			{
				for (int i = formRoot.ChildNodes.Count, j = 0; j < i; j++)
				{
					XmlNode child = formRoot.ChildNodes[j];
					if (child.NodeType == XmlNodeType.Element 
						&& child.Name == "item")
					{
						XmlElement target = (XmlElement)child;
						_items.Add(new DataItem(target));
					}
				}
			}
			else
			{
				DataItem instance = new DataItem(formRoot);
				_items.Add(instance);
			}

			// With no reported element, clones of the first item's fields become the definitions.
			if (_fieldDefinitions.Count == 0 && _items.Count > 0)
			{
				// We should really check the fetched item against the definitions but
				// we'll just assume that it contains the same structure as the others
				foreach (DataField field in _items[0].Fields)
				{
					_fieldDefinitions.Add(field.CloneAsDataField());
				}
			}
		}

		public override void WriteFormToXML(XmlElement formRoot) 
		{
			// Zero items writes no fields. One item writes its fields directly and no reported
			// element, which ReadFormFromXML reads back as a single item.
			if (_items.Count == 1)
			{
				_items[0].Fields.GetProperties(formRoot);
			}
			else if (_items.Count > 1)
			{
				// With several items, the definitions go into reported, then each item is appended
				// as its own item element, in list order.
				XmlElement report = XMLNodeUtilities.GetCreateElement(formRoot, "reported", "jabber:x:data", true);
				this._fieldDefinitions.GetProperties(report);
				
				for (int i = _items.Count, j = 0; j < i; j++)
				{
					XmlNode itemNode = formRoot.OwnerDocument.CreateElement("item", "jabber:x:data");
					_items[j].Fields.GetProperties(itemNode);

					formRoot.AppendChild(itemNode);
				}
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets a set of definitions for fields
		/// </summary>
		public DataFields FieldDefinitions
		{
			get
			{
				return _fieldDefinitions;
			}
			set
			{
				this._fieldDefinitions = value;
			}
		}
		
		/// <summary>
		/// Gets the collection of Data Item instances.
		/// </summary>
		public DataItems Items
		{
			get
			{
				return this._items;
			}
		}
		#endregion

		#region Static Methods & Properties

		/// <summary>
		/// The form type of this extension
		/// </summary>
		public const string FORM_TYPE = "result";

		/// <summary>
		/// The type instance for this extension
		/// </summary>
		public static Type SharedType = typeof (DataResult);

		#endregion 
	}
}
