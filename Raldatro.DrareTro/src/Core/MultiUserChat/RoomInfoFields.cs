/*
 * Builds room information for a multi-user chat room as a DataResult. The result has four field
 * definitions, each a non-required single-line text field, and one item whose fields hold the
 * room's description, language, occupant count and subject.
 */
using System;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using stf = Raldatro.DrareTro.Core.Extensions.Data.DataFieldTypeEnum;

namespace Raldatro.DrareTro.Core.MultiUserChat
{
	/// <summary>
	/// Builds the room information form of a multi-user chat room.
	/// </summary>
	public class RoomInfoFields
	{

		/// <summary>
		/// Only static members are used, so no instance is ever made.
		/// </summary>
		private RoomInfoFields()
		{
		}

		public static DataResult BuildRoomInfoForm( string roomDescription, System.Globalization.CultureInfo culture, int occupantCount, string roomSubject )
		{
			
			DataResult roomInfo = new DataResult("Room Information");

			// create new fields
			roomInfo.FieldDefinitions.Add(stf.TextSingle, Description, false, "Description", "The description of the room");
			// Each definition's variable name is one of the muc#roominfo constants, and the item's
			// field for that value uses the same constant.
			roomInfo.FieldDefinitions.Add(stf.TextSingle, Lang, false, "Language", "The natural language of the room");
			roomInfo.FieldDefinitions.Add(stf.TextSingle, Occupants, false, "Occupants", "The number of occupants in the room");
			roomInfo.FieldDefinitions.Add(stf.TextSingle, Subject, false, "Subject", "The subject of the room");

			DataItem roomInfoItem = new DataItem();
			// Item fields have empty labels and string values. For example, an occupantCount of 3
			// becomes "3", and a culture of en-GB becomes "en-GB".
			roomInfoItem.Fields.Add(
				new TextSingleField(String.Empty, Description, false, roomDescription)
				);
			roomInfoItem.Fields.Add(
				new TextSingleField(String.Empty, Lang, false, culture.ToString())
				);
			roomInfoItem.Fields.Add(
				new TextSingleField(String.Empty, Occupants, false, occupantCount.ToString())
				);
			roomInfoItem.Fields.Add(
				new TextSingleField(String.Empty, Subject, false, roomSubject)
				);

			roomInfo.Items.Add(roomInfoItem);
			return roomInfo;
		}

		public const string FormType = "http://jabber.org/protocol/muc#roominfo";
		public const string Description = "muc#roominfo_description";
		public const string Lang = "muc#roominfo_lang";
		public const string Occupants = "muc#roominfo_occupants";
		public const string Subject = "muc#roominfo_subject";

	}
}
