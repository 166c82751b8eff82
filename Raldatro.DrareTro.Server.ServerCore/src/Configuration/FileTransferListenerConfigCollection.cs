/*
 * Typed list of listener configurations, stored in XML as one "listener" element per entry.
 */
using System.Collections;
using System.Xml;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	public class FileTransferListenerConfigCollection : System.Collections.CollectionBase
	{
		public int Add( FileTransferListenerConfig item )
		{
			return List.Add( item );
		}

		public FileTransferListenerConfig this[ int index ]
		{
			get { return (FileTransferListenerConfig) InnerList[index]; }
		}

		/// <summary>
		/// Clears the list first, so a reload replaces the entries instead of appending to them.
		/// </summary>
		public void SetProperties(XmlElement xml)
		{
			Clear();

			// GetElementsByTagName matches descendants at any depth, not only direct children, and
			// returns them in document order.
			XmlNodeList nodeList = xml.GetElementsByTagName("listener");
			int count = nodeList.Count;
			for (int i = 0; i < count; i++)
			{
				FileTransferListenerConfig item = new FileTransferListenerConfig();
				item.SetProperties((XmlElement)nodeList[i]);
				Add(item);
			}
		}

		/// <summary>
		/// Appends one new "listener" child per item in index order; children already present on
		/// the element are left in place.
		/// </summary>
		public void GetProperties(XmlElement xml)
		{
			int count = Count;
			for (int i = 0; i < count; i++)
			{
				XmlElement child = xml.OwnerDocument.CreateElement("listener");
				xml.AppendChild(child);
				this[i].GetProperties(child);
			}
		}
	}
}
