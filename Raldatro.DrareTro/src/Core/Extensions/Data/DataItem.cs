/*
 * Wraps one set of data fields as an item that can be built empty, from existing fields or from an
 * XML element, and can be deep-copied.
 */
using System;
using System.Xml;
#region DrareTro
using Raldatro.DrareTro.Base;
using Raldatro.Trace;
#endregion

namespace Raldatro.DrareTro.Core.Extensions.Data
{
	/// <summary>
	/// Summary description for DataItem.
	/// </summary>
	public class DataItem : ICloneable
	{
		DataFields				_fields;


		public DataItem()
		{
			this._fields				= new DataFields();
		}

		public DataItem(DataFields fields)
		{
			// Keeps the given instance, so later changes through either reference are shared.
			this._fields				= fields;
		}

		public DataItem(XmlElement item)
		{
			this._fields				= new DataFields(item);
		}
		
		public DataFields Fields
		{
			get
			{
				return this._fields;
			}
		}

		public object Clone()
		{
			DataItem retVal				= new DataItem();
			// The copy gets its own cloned fields, so editing the copy does not change this item.
			retVal._fields				= (DataFields)this._fields.Clone();
			return retVal;
		}
	}

}
