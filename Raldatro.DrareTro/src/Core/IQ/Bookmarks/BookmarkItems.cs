using System.Collections;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bookmarks
{
	/// <summary>
	/// The url bookmarks of a storage:bookmarks element.
	/// </summary>
	public class BookmarkItems : CollectionBase
	{
		public int Add(BookmarkItem item)
		{
			return List.Add(item);
		}

		public BookmarkItem this[int index]
		{
			get { return (BookmarkItem)List[index]; }
		}

		public void SetProperties(XmlNode Properties)
		{
			// Clear first so that reading replaces the collection instead of appending to it.
			Clear();
			foreach (XmlNode node in Properties.ChildNodes)
			{
				XmlElement e = node as XmlElement;
				// Only url children become items, and other children are skipped. A missing name
				// or url attribute is read as an empty string.
				if (e != null && e.Name == "url")
				{
					Add(new BookmarkItem(e.GetAttribute("name"), e.GetAttribute("url")));
				}
			}
		}

		/// <summary>
		/// Appends without clearing, so calling this twice on the same node writes every url
		/// element twice.
		/// </summary>
		public void GetProperties(XmlNode Properties)
		{
			foreach (BookmarkItem item in this)
			{
				XmlElement urlElement = Properties.OwnerDocument.CreateElement("url", RegisteredJabberNamespaces.BookMarks);
				XMLNodeUtilities.SetAttribute(urlElement, "name", item.Name);
				XMLNodeUtilities.SetAttribute(urlElement, "url", item.URL);
				Properties.AppendChild(urlElement);
			}
		}
	}
}
