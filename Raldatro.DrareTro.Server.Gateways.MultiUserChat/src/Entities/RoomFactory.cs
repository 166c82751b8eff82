using System;
using System.Data;
using System.Globalization;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities
{
	/// <summary>
	/// Loads, saves and destroys rooms.
	/// </summary>
	[Traceable(TraceLevel.Blocked)]
	public class RoomFactory
	{
		/// <summary>
		/// This type is passed to every trace call so entries can be attributed to this class.
		/// </summary>
		private static Type _myType = typeof (RoomFactory);
		private const string TRACE_CATEGORY = "MUC Rooms";

		/// <summary>
		/// The constructor is private because all members are static and the class is never
		/// instantiated.
		/// </summary>
		private RoomFactory() {}

		/// <summary>
		/// Saves a room to the database, creating it if it has no ID yet and updating it otherwise.
		/// Rethrows the underlying exception on failure.
		/// </summary>
		/// <param name="r">The room to save.</param>
		public static void SaveRoom(Room r)
		{
			// IDs below 101 are treated as unsaved and go through CreateRoom, which returns the
			// new ID that is written back onto the room. A room whose stored ID is 100 or lower
			// would be inserted again on every save instead of updated.
			if (r.RoomID < MUCDataAccessLibraryBase.IDENTITY_START)
			{
				try
				{
					r.RoomID = RoomsData.CreateRoom(r.JID.ToString(), r.ServiceJID.ToString(), r.Culture.Name,
						r.Subject, r.SubjectChangedBy.ToString(), r.Name, r.Description, r.Locked, r.Moderated, r.Anonymous,
						r.SemiAnonymous, r.Public, r.Persistent, r.MembersOnly, r.PasswordProtected, r.Password, 
						r.MessageHistorySize, r.AllowInvites, r.AllowChangeSubject, r.MaxUsers, r.BroadcastRoles,
						r.Continued, r.AllowRegistration, r.RegistrationRequiresAdminApproval);
					if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Room {0} created.", r.JID);
				}
				catch (StoredProcedureArgumentException sore)
				{
					if (WTrace.TraceEnabled) WTrace.TraceWarning(TRACE_CATEGORY, _myType, 
						"Room {0} already exists.  Cannot create.", r.JID);
					if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", sore);
					throw;
				}
			}
			else
			{
				// UPDATE - Call UpdateRoom()
				try
				{
					RoomsData.UpdateRoom(r.RoomID, r.JID.ToString(), r.ServiceJID.ToString(), 
						r.Culture.Name, r.Subject, r.SubjectChangedBy.ToString(), r.Name, r.Description, r.Locked,
						r.Moderated, r.Anonymous, r.SemiAnonymous, r.Public, r.Persistent, r.MembersOnly,
						r.PasswordProtected, r.Password, r.MessageHistorySize, r.AllowInvites, r.AllowChangeSubject,
						r.MaxUsers, r.BroadcastRoles, r.Continued, r.AllowRegistration, r.RegistrationRequiresAdminApproval);
					if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Room {0} updated.", r.JID);
				}
				catch (Exception e)
				{
					if (WTrace.TraceEnabled) WTrace.TraceWarning(TRACE_CATEGORY, _myType,
						"Room {0} does not exist.  Cannot update.", r.JID);
					if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", e);
					throw;
				}
			}
		}

		/// <summary>
		/// Gets all Room objects.
		/// </summary>
		/// <returns>A list of Room objects.</returns>
		/// <exception cref="Exception">Will throw underlying exception on an error.</exception>
		public static RoomDictionary GetAllRooms()
		{
			IDataReader dr = null;
			try
			{
				dr = RoomsData.ReadAllRooms();
				RoomDictionary rooms = new RoomDictionary();
				// A closed reader is treated as an empty result, so an empty dictionary is
				// returned rather than an exception being thrown.
				if (!dr.IsClosed)
				{
					while (dr.Read()) rooms.Add(CreateRoomFromDataReader(dr));
				}

				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, 
					"Retrieved {0} public rooms.", rooms.Count);
				
				return rooms;
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", e);
				throw;
			}
			finally
			{
				// The reader is disposed on every path, including the early return from inside the
				// read loop and the rethrow from the catch block.
				if (dr != null) dr.Dispose();
			}
		}

		/// <summary>
		/// Gets all public Room objects for the specified service.
		/// </summary>
		/// <param name="serviceJID">The service to retrieve rooms for.</param>
		/// <returns>A list of public Room objects.</returns>
		/// <exception cref="Exception">Will throw underlying exception on an error.</exception>
		public static RoomDictionary GetPublicRooms(JabberID serviceJID)
		{
			IDataReader dr = null;
			try
			{
				dr = RoomsData.ReadPublicRoomsByServiceJID(serviceJID.ToString());
				RoomDictionary rooms = new RoomDictionary();
				if (!dr.IsClosed)
				{
					while (dr.Read()) rooms.Add(CreateRoomFromDataReader(dr));
				}

				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, 
					"Retrieved {0} public rooms.", rooms.Count);
				
				return rooms;
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Error getting public rooms for service {0}", serviceJID);
				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", e);
				throw;
			}
			finally
			{
				if (dr != null) dr.Dispose();
			}
		}

		/// <summary>
		/// Gets all Room objects for the specified service.
		/// </summary>
		/// <param name="serviceJID">The service to retrieve rooms for.</param>
		/// <returns>A list of Room objects.</returns>
		/// <exception cref="Exception">Will throw underlying exception on an error.</exception>
		public static RoomDictionary GetAllRooms(JabberID serviceJID)
		{
			IDataReader dr = null;
			try
			{
				dr = RoomsData.ReadRoomsByServiceJID(serviceJID.ToString());
				RoomDictionary rooms = new RoomDictionary();
				if (!dr.IsClosed)
				{
					while (dr.Read()) rooms.Add(CreateRoomFromDataReader(dr));
				}

				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, 
					"Retrieved {0} rooms.", rooms.Count);
				
				return rooms;
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Error getting public rooms for service {0}", serviceJID);
				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", e);
				throw;
			}
			finally
			{
				if (dr != null) dr.Dispose();
			}
		}

		/// <summary>
		/// Gets a room by its roomID.
		/// </summary>
		/// <param name="roomID">The roomID of the room to retrieve.</param>
		/// <returns>A room object for the specified id or null if not found.</returns>
		/// <exception cref="Exception">Will throw underlying exception on an error.</exception>
		public static Room GetRoom(int roomID)
		{
			if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Retrieving room {0}.", roomID);
			IDataReader dr = null;
			try
			{
				dr = RoomsData.ReadRoomByID(roomID);
				if (!dr.IsClosed)
				{
					// Only the first row is read. Any further rows for the same ID are ignored,
					// and a closed reader or an empty result gives null.
					if (dr.Read()) 
					{
						return CreateRoomFromDataReader(dr);
					}
				}

				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Room {0} not found.", roomID);
				return null;
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Error getting room {0}", roomID);
				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", e);
				throw;
			}
			finally
			{
				if (dr != null) dr.Dispose();
			}
		}

		/// <summary>
		/// Gets a Room by its JabberID.
		/// </summary>
		/// <param name="roomJID">The room's JID (name@service) to retrieve.</param>
		/// <param name="withOccupants">Signifies if caller wants Occupants loaded as well.</param>
		/// <param name="withAffiliates">Signifies if caller wants Affiliates loaded as well.</param>
		/// <returns>A room object for the specified JabberID or null if not found.</returns>
		/// <exception cref="Exception">Will throw underlying exception on an error.</exception>
		public static Room GetRoom(JabberID roomJID, bool withOccupants, bool withAffiliates)
		{
			if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, 
				"Retrieving room {0}. With occupants: {1}. With Affiliates: {2}", roomJID, withOccupants, withAffiliates);
			IDataReader dr = null;
			try
			{
				// Each flag combination uses its own reader so that the extra result sets arrive
				// in a fixed order: the room row first, then occupants, then affiliates. The
				// branches below must mirror this choice exactly or they will read the wrong
				// result set.
				if (withOccupants && withAffiliates)
					dr = RoomsData.ReadRoomByRoomJIDWithOccupantsAndAffiliates(roomJID.ToString());
				else if (withOccupants)
					dr = RoomsData.ReadRoomByRoomJIDWithOccupants(roomJID.ToString());
				else if (withAffiliates)
					dr = RoomsData.ReadRoomByRoomJIDWithAffiliates(roomJID.ToString());
				else
					dr = RoomsData.ReadRoomByRoomJID(roomJID.ToString());

				if (!dr.IsClosed)
				{
					if (dr.Read()) 
					{
						// We have to create the room before we get occupants because occupants need the room's ID.
						Room r = CreateRoomFromDataReader(dr);
						// If NextResult returns false, the room is still returned, without the
						// requested collection. Callers cannot tell a missing result set from an
						// empty one.
						if (withOccupants && withAffiliates)
						{
							if (dr.NextResult()) 
							{
								r.Occupants = OccupantFactory.GetOccupants(dr);
								// Affiliates are only loaded, and occupants only bound to them,
								// when the third result set exists. If it is missing, the room is
								// returned with occupants set but affiliates left as the Room
								// default.
								if (dr.NextResult()) 
								{
									r.Affiliates = AffiliateFactory.GetAffiliates(dr);
									// Binding happens only in the combined case. When just
									// affiliates are requested, no occupants are loaded, so there
									// is nothing to bind.
									r.Occupants.BindToAffiliates(r.Affiliates);
								}
							}
						}
						else if (withOccupants)
						{
							if (dr.NextResult()) 
							{
								r.Occupants = OccupantFactory.GetOccupants(dr);
							}
						}
						else if (withAffiliates)
						{
							if (dr.NextResult()) 
							{
								r.Affiliates = AffiliateFactory.GetAffiliates(dr);
							}
						}
						return r;
					}
				}

				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Room {0} not found.", roomJID);
				return null;
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Error getting room {0}", roomJID);
				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", e);
				throw;
			}
			finally
			{
				if (dr != null) dr.Dispose();
			}
		}

		/// <summary>
		/// Gets a Room by its JabberID.
		/// </summary>
		/// <param name="roomJID">The room's JID (name@service) to retrieve.</param>
		/// <returns>A room object for the specified JabberID or null if not found.</returns>
		/// <exception cref="Exception">Will throw underlying exception on an error.</exception>
		public static Room GetRoom(JabberID roomJID)
		{
			// Loads the room row only, with no occupants or affiliates.
			return GetRoom(roomJID, false, false);
		}

		/// <summary>
		/// Destroys a room.
		/// </summary>
		/// <param name="r">The room to destroy.</param>
		public static void DestroyRoom(Room r)
		{
			try
			{
				RoomsData.DestroyRoomByRoomJID(r.JID.ToString());
				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Room {0} destroyed.", r.JID);
			}
			catch (Exception e)
			{
				// Any failure from the delete is traced as "not found" and then rethrown.
				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Room {0} not found.", r.JID);
				if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", e);
				throw;
			}
		}

		/// <summary>
		/// Builds one Room from the reader's current row; the caller must already have called Read.
		/// Every listed column must exist in the row, otherwise the indexer throws. Database nulls
		/// become false, 0 or an empty string through Convert.
		/// </summary>
		public static Room CreateRoomFromDataReader(IDataReader dr)
		{
			Room r = new Room();
			r.Anonymous = Convert.ToBoolean(dr["Anonymous"]);
			r.Description = Convert.ToString(dr["RoomDescription"]);
			// The false argument is passed to every JabberID.Parse call in this method. Its
			// meaning is defined by JabberID.
			r.JID = JabberID.Parse(Convert.ToString(dr["RoomJID"]), false);
			r.Locked = Convert.ToBoolean(dr["Locked"]);
			r.MembersOnly = Convert.ToBoolean(dr["MembersOnly"]);
			r.Moderated = Convert.ToBoolean(dr["Moderated"]);
			r.Name = Convert.ToString(dr["RoomName"]);
			r.Password = Convert.ToString(dr["RoomPassword"]);
			r.PasswordProtected = Convert.ToBoolean(dr["PasswordProtected"]);
			r.Persistent = Convert.ToBoolean(dr["Persistent"]);
			r.Public = Convert.ToBoolean(dr["Public"]);
			r.RoomID = Convert.ToInt32(dr["RoomID"]);
			r.SemiAnonymous = Convert.ToBoolean(dr["SemiAnonymous"]);
			r.ServiceJID = JabberID.Parse(Convert.ToString(dr["ServiceJID"]), false);
			r.Subject = Convert.ToString(dr["RoomSubject"]);
			r.SubjectChangedBy = JabberID.Parse(Convert.ToString(dr["SubjectChangedByOccupantJID"]), false);
			// CreateSpecificCulture turns a neutral language tag into a specific culture, for
			// example "en" becomes en-US. The Culture.Name saved later can therefore differ from
			// the stored value.
			r.Culture = CultureInfo.CreateSpecificCulture(Convert.ToString(dr["RoomLanguage"]));
			r.MessageHistorySize = Convert.ToInt32(dr["MaxMessageHistorySize"]);
			r.AllowChangeSubject = Convert.ToBoolean(dr["AllowChangeSubject"]);
			r.AllowInvites = Convert.ToBoolean(dr["AllowInvites"]);
			r.MaxUsers = Convert.ToInt32(dr["MaxUsers"]);
			r.BroadcastRoles = Convert.ToString(dr["BroadcastRoles"]);
			r.Continued = Convert.ToBoolean(dr["Continued"]);
			r.AllowRegistration = Convert.ToBoolean(dr["AllowRegistration"]);
			r.RegistrationRequiresAdminApproval = Convert.ToBoolean(dr["RequireRegistrationApproval"]);
			
			if (WTrace.TraceEnabled)
			{
				// The placeholders are out of order: {2} is the JID and {0} is Anonymous, so
				// argument positions and indexes must be changed together. A fixed mask is passed
				// in place of the password so it never reaches the trace.
				WTrace.TraceVerbose(TRACE_CATEGORY, _myType, 
					"Created room from DataReader. JID: {2}, Anon: {0}, Desc: {1}, Locked: {3}, MembersOnly: {4}, Moderated: {5}, Name: {6}, Password: {7}, PasswordProtected: {8}, Persistent: {9}, Public: {10}, RoomID: {11}, SemiAnon: {12}, ServiceJID: {13}, Subject: {14}, SubjectChangedBy: {15}, Language: {16}",
					r.Anonymous, r.Description, r.JID, r.Locked, r.MembersOnly, r.Moderated, r.Name, "********",
					r.PasswordProtected, r.Persistent, r.Public, r.RoomID, r.SemiAnonymous, r.ServiceJID, r.Subject,
					r.SubjectChangedBy, r.Culture.Name);
			}

			return r;
		}
	}
}
