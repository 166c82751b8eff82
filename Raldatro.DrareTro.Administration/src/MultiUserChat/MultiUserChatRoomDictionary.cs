using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.MultiUserChat
{
	/// <summary>
	/// A collection of generic MultiUserChatRoom objects
	/// </summary>
	public class MultiUserChatRoomDictionary : Raldatro.DrareTro.Base.JabberIDDictionaryBase
	{
		private Session _connection;

		/// <summary>
		/// Instantiates an empty MultiUserChatRoomDictionary collection
		/// </summary>
		/// <param name="connection">Current Session object this collection is a part of</param>
		public MultiUserChatRoomDictionary(Session connection)
		{
			_connection = connection;
		}

		/// <summary>
		/// Create a collection pasing in a collection of DiscoveryItems with the corresponding Session
		/// object.  You may also want to call GetDetails afterwards to get further information about
		/// the rooms.
		/// </summary>
		public MultiUserChatRoomDictionary(DiscoveryItems items, Session connection)
			: this(connection)
		{
			foreach (DiscoveryItem item in items)
				Add(item.JID);
		}

		/// <summary>
		/// Normal Add method for a <see cref="MultiUserChatRoom"/>.
		/// </summary>
		public void Add(MultiUserChatRoom item)
		{
			AddJabberIDItem(item.RoomJID, item);
		}

		/// <summary>
		/// Pass in an anonymous JabberID, will create and add a generic MultiUserChatRoom in the collection.
		/// The create and add of this type ensures the key is <see cref="MultiUserChatRoom"/>.
		/// </summary>
		/// <param name="roomJID">Room in the form of 'room@conference.jabber.org'</param>
		public void Add(JabberID roomJID)
		{
			Add(new MultiUserChatRoom(roomJID, _connection));
		}

		/// <summary>
		/// Iterate through the collection and make a GetDetails call for each, this will populate
		/// the title, description, persistent, moderated, and non-anon members.
		/// </summary>
		public	 void GetDetails()
		{
			foreach (MultiUserChatRoom room in Values)
				room.GetDetails();
		}

		/// <summary>
		/// Will return the <see cref="MultiUserChatRoom"/> if found, otherwise it will return null.
		/// </summary>
		public MultiUserChatRoom this[JabberID roomJID]
		{
			get { return (MultiUserChatRoom)GetJabberIDItem(roomJID); }
			set 
			{
				SetJabberIDItem(roomJID, value);
			}
		}
	}
}
