/*
 * Holds a user's bookmark items and conference items, and passes each persistence call on to both
 * collections.
 */
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.MultiUserChat;

namespace Raldatro.DrareTro.Core.IQ.Bookmarks
{
	/// <summary>
	/// Holds the bookmark and conference items of a user.
	/// </summary>
	public class AllBookmarks : IPersistable
	{

		private BookmarkItems _bookmarkItems = new BookmarkItems();
		private ConferenceItems _conferenceItems = new ConferenceItems();

		public AllBookmarks()
		{
		}

		/// <summary>
		/// The same node goes to both collections, bookmarks first and then conferences.
		/// </summary>
		public void GetProperties(XmlNode Properties)
		{
			_bookmarkItems.GetProperties( Properties );
			_conferenceItems.GetProperties( Properties );
		}

		public void SetProperties(XmlNode Properties)
		{
			_bookmarkItems.SetProperties( Properties );
			_conferenceItems.SetProperties( Properties );
		}

		public BookmarkItems Bookmarks
		{
			get
			{
				return _bookmarkItems;
			}
		}

		public ConferenceItems ConferenceItems
		{
			get
			{
				return _conferenceItems;
			}
		}

		/// <summary>
		/// Returns a new, empty XmlDocument on every read.
		/// </summary>
		public XmlDocument XMLSkeleton
		{
			get
			{
				return new XmlDocument();
			}
		}

	}
}
