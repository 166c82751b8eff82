using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bookmarks
{
	/// <summary>
	/// Represents a result to a bookmark get request
	/// </summary>
	public class BookmarkGetResponse : IQResultPacket
	{
		/// <summary>
		/// Never null after construction unless a null is passed to the second constructor, in
		/// which case every member below throws.
		/// </summary>
		private AllBookmarks _bookmarks;
		
		/// <summary>
		/// Represents a result to a bookmark get request
		/// </summary>
		public BookmarkGetResponse() : base("jabber:iq:private")
		{
			_bookmarks = new AllBookmarks();
		} // BookmarkGetResponse()

		/// <summary>
		/// Represents a result to a bookmark get request, it allows creation of the response with specified bookmarks
		/// </summary>
		public BookmarkGetResponse(AllBookmarks Bookmarks) : base("jabber:iq:private")
		{
			_bookmarks = new AllBookmarks();
			_bookmarks = Bookmarks;
		} // BookmarkGetResponse()

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);

			// Creates the storage element under query if it is not there yet, so writing twice
			// does not add a second one.
			XmlNode storageElement = XMLNodeUtilities.GetCreateElement(properties["iq"]["query"], "storage", "storage:bookmarks", false);
			
			_bookmarks.GetProperties(storageElement);
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement docElem = XML.DocumentElement;
			

			// Checks both the element name and the type attribute ordinally, so "Result" is not
			// accepted.
			if (docElem.Name.Equals("iq", StringComparison.Ordinal) && docElem.GetAttribute("type").Equals("result", StringComparison.Ordinal))
			{
				XmlElement storageElem = XMLNodeUtilities.GetElement(docElem, "query", "jabber:iq:private");
				
				// Only a private-storage query that holds bookmark storage matches; other
				// private-storage results are left to other packet types.
				if (storageElem != null && XMLNodeUtilities.GetElement(storageElem, "storage", "storage:bookmarks") != null)
					return true;
			}
			
			return false;
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			// Takes the first storage child without checking its namespace; MatchesXML is what
			// makes sure it is the bookmark one.
			XmlNode storageElement = properties["iq"]["query"]["storage"];
			_bookmarks.SetProperties(storageElement);
		}


		/// <summary>
		/// Gets the bookmarks associated with this response.
		/// </summary>
		public BookmarkItems Bookmarks
		{
			get { return _bookmarks.Bookmarks; }
		}

		/// <summary>
		/// Gets the conference rooms associated with this response.
		/// </summary>
		public ConferenceItems ConferenceItems
		{
			get { return _bookmarks.ConferenceItems; }
		}


	} // BookmarkGetResponse
} // namespace Raldatro.DrareTro.Core.IQ.Bookmarks
