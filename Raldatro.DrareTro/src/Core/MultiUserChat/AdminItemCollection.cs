namespace Raldatro.DrareTro.Core.MultiUserChat
{
	using System;
	using System.Xml;
	using System.Collections;

	/// <summary>
	/// A collection of <see cref="AdminItem"/> objects.
	/// </summary>
	public class AdminItemCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Adds an items to the collection
		/// </summary>
		public int Add(AdminItem item)
		{
			return List.Add(item);
		}

		/// <summary>
		/// Adds the range of items in col to this collection.
		/// </summary>
		public void AddRange(AdminItemCollection col)
		{
			// Count is taken once, so passing this collection to itself adds each item once
			// instead of looping forever.
			int count = col.Count;
			for (int counter = 0; counter < count; counter++)
			{
				this.Add(col[counter]);
			}
		}

		/// <summary>
		/// Copies the Collection into the supplied XmlElements childNodes collection
		/// </summary>
		/// <param name="queryElement">Element in the XML that will serve as the parent of the Collection</param>
		/// <param name="itemNamespace">The name space of the list of the items.</param>
		public void GetProperties(XmlElement queryElement, string itemNamespace)
		{
			// A null query element writes nothing.
			if (queryElement != null)
			{
				int count = this.Count;
				for (int counter = 0; counter < count; counter++)
				{
					XmlElement item = queryElement.OwnerDocument.CreateElement("item", itemNamespace);
					this[counter].GetProperties(item, itemNamespace);
					queryElement.AppendChild(item);
				}
			}
		}

		/// <summary>
		/// Set the property of the object.
		/// </summary>
		/// <param name="queryElement">Element in the XML whose item children are read into the collection.</param>
		/// <param name="itemNamespace">The name space of the list of the items.</param>
		public void SetProperties(XmlElement queryElement, string itemNamespace)
		{
			// Cleared first, so even with a null element the collection ends empty.
			this.Clear();

			if (queryElement != null)
			{
				int count = queryElement.ChildNodes.Count;
				for (int counter = 0; counter < count; counter++)
				{
					XmlNode node = queryElement.ChildNodes[counter];
					// Matched by Name, so only unprefixed "item" elements are read; text and
					// comment nodes are skipped.
					if ((node.NodeType == XmlNodeType.Element) &&
							(node.Name.Equals("item")))
					{
						AdminItem item = new AdminItem();
						item.SetProperties((XmlElement)node, itemNamespace);
						this.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Override the default indexer to return the AdminItems.
		/// </summary>
		public AdminItem this[int index]
		{
			get
            {
				return (AdminItem)List[index];
			}
			set
            {
				List[index] = value;
			}
		}
	}
}
