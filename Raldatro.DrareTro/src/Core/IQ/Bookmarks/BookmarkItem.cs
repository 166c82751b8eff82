using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bookmarks
{
	/// <summary>
	/// A single bookmark object that can be serialized to XML.
	/// </summary>
	public class BookmarkItem
	{
		private string _name;
		private string _url;

		/// <summary>
		/// Standard constructor for our bookmark
		/// </summary>
		public BookmarkItem()
		{
			// Both constructors start from these placeholder values; the two-argument constructor
			// then overwrites them, so null arguments end up as null.
			_name = "Sample Bookmark";
			_url= "http://www.bookmarks.example";
		}

		/// <summary>
		/// Create a BookmarkItem with a Name and Url
		/// </summary>
		/// <param name="name"></param>
		/// <param name="url"></param>
		public BookmarkItem(string name, string url)
		{
			_name = "Sample Bookmark";
			_url= "http://www.bookmarks.example";
			_name = name;
			_url = url;
		}

		/// <summary>
		/// Gets or sets the name of the Bookmark Item.
		/// </summary>
		public string Name
		{
			get{return _name;}
			set{_name = value;}
		}

		/// <summary>
		/// Gets or sets the Url for the Bookmark Item
		/// </summary>
		public string URL
		{
			get{return _url;}
			set{_url = value;}
		}
	}
}
