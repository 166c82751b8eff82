/*
 * Holds an ordered, typed list of BrowseItem objects and moves it to and from XML. SetProperties
 * clears the list and builds one BrowseItem from each child element, while GetProperties appends
 * one new element per item to the given element. Both take a legacy flag that sets the element
 * naming: legacy output names each element after the item's Category, and the other form names
 * every element "item". The XML constructor calls SetProperties at once.
 */
using System;
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.IQ.Browse
{
	/// <summary>
	/// A collection of BrowseItems.  Normally used when populated a reply to a users request for the modules and items
	/// available on a server.
	/// </summary>
	[TraceableAttribute(TraceLevel.Verbose)]
	public class BrowseItems : System.Collections.CollectionBase
	{
		#region Fields

		/// <summary>
		/// Holds the legacy flag from the most recent constructor, GetProperties or SetProperties
		/// call.
		/// </summary>
		private bool _isLegacy;

		#endregion

		#region Construction

		public BrowseItems()
		{ }

		public BrowseItems(XmlElement properties, bool isLegacy)
			: this()
		{
			_isLegacy = isLegacy;
			// Parsing happens inside the constructor, so a malformed child element makes
			// construction throw after the error has been traced.
			SetProperties(properties, _isLegacy);
		}

		#endregion

		#region Methods

		public int Add(BrowseItem value)
		{
			return List.Add(value);
		}

		public bool Contains(BrowseItem value)
		{
			return List.Contains(value);
		}

		public void GetProperties(System.Xml.XmlElement properties, bool isLegacy)
		{
			_isLegacy = isLegacy;

			//Add Beans!
			System.Xml.XmlElement itemNode;
			foreach (BrowseItem item in this)
			{
				itemNode = null;
				if (isLegacy)
				{
					// In legacy form the element name comes from the item itself, so a Category of
					// "service" gives a "service" element in the browse namespace.
					itemNode = properties.OwnerDocument.CreateElement(item.Category, "jabber:iq:browse");
				}
				else
				{
					itemNode = properties.OwnerDocument.CreateElement("item", "jabber:iq:browse");
				}

				item.GetProperties(itemNode);
				properties.AppendChild(itemNode);
			}
		}

		public int IndexOf(BrowseItem value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, BrowseItem value)
		{
			List.Insert(index, value);
		}

		public void Remove(BrowseItem value)
		{
			List.Remove(value);
		}

		public void SetProperties(System.Xml.XmlElement properties, bool isLegacy)
		{
			// Clearing first makes a repeated call replace the contents instead of appending to
			// them.
			Clear();
			_isLegacy = isLegacy;

			try
			{
				//Set the beans!! (get it? ;)
				BrowseItem browseItem;
				foreach (System.Xml.XmlNode node in properties.ChildNodes)
				{
					System.Xml.XmlElement element = node as System.Xml.XmlElement;
					// Text, comment and whitespace nodes are skipped, as are elements named
					// exactly "ns"; every other child element becomes an item, whatever its
					// namespace.
					if (element != null && !element.Name.Equals("ns"))
					{
						browseItem = new BrowseItem(element, isLegacy);
						Add(browseItem);
					}
				}
			}
			catch (Exception eExcep)
			{
				// The rethrow keeps the original stack trace, and items added before the failing
				// node stay in the collection.
				WTrace.TraceError(String.Format("Encountered an error when populating properties from nodes:\n{0}",
					eExcep), this.GetType());
				throw;
			}
		}

		#region Properties

		/// <summary>
		/// Array accessor.
		/// </summary>
		public BrowseItem this[int index]
		{
			get { return (BrowseItem)List[index]; }
			set { List[index] = value; }
		}

		#endregion
	}
	#endregion
}
