using System;
using System.Data;
using System.Xml;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	/// <summary>
	/// Class that stores and retrieves group chat occurrence 
	/// (ie. message) history.  Historical events are completely stored in database for later retrieval.
	/// </summary>
	[Traceable(TraceLevel.Medium)]
	public class MessageHistory
	{
		#region Private variables
		private static Type _myType = typeof(MessageHistory);
		private static Type _delayType = typeof(Raldatro.DrareTro.Core.Extensions.PacketDelayProperties);
		#endregion
		
		#region Constructor
		
		/// <summary>
		/// Only static members are used, so instances are never created.
		/// </summary>
		private MessageHistory() {}
		#endregion

		#region Public Methods

		/// <summary>
		/// Purges the a specified number of messages from the message
		/// history table.  The number of messages remaining per room
		/// will be equal to the rooms max history stanza size.  Attempts
		/// to cleanup the table will continue if errors occur.
		/// </summary>
		/// <param name="rooms">List of rooms.</param>
		public static void Cleanup(RoomDictionary rooms)
		{
			// The outer catch stops a failure while enumerating rooms from escaping; the inner
			// catch lets the remaining rooms still be purged when one room fails.
			try
			{
				foreach (Room r in rooms.Values)
				{
					// A history size of -1 means the room keeps unlimited history, so it is never
					// purged.
					if (r.MessageHistorySize != -1)
					{
						try
						{
							MessageHistoryData.DeleteMessageHistoryByRoom(r.RoomID, r.MessageHistorySize);
						}
						catch (Exception e)
						{
							if (WTrace.TraceEnabled) WTrace.TraceError("MUC Cleanup", _myType, "Error occurred purging message history for room '{0}': {1}", r.JID, e);
						}
					}
				}
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled) WTrace.TraceError("MUC Cleanup", _myType, "Error occurred purging message history: {0}", e);
			}
		}

		/// <summary>
		/// Writes event message to database.
		/// </summary>
		/// <param name="rm">Room in which the message occurred.</param>
		/// <param name="msg">Message sent.</param>
		/// <param name="fromOccupant">For Outcast affiliates, this affiliate must be an Occupant.</param>
		public static void Write(Room rm, Core.MultiUserChat.Message.GroupChatMessage msg, Occupant fromOccupant)
		{
			string xml = msg.GetXML();
			int size = xml.Length;
			bool bContinued = false;

			// Only delayed messages from outcast affiliates are stored as continued history, and
			// doing so marks the room itself as continued.
			if(
				fromOccupant.RelatedAffiliate != null
				&& fromOccupant.RelatedAffiliate.Affiliation == MUCAffiliationEnum.Outcast
				&& msg.Extensions.Contains(_delayType))
			{
                bContinued = true;

				// The room is only saved the first time, which avoids taking the writer lock on
				// every such message.
				if(! rm.Continued)
				{
					System.Threading.ReaderWriterLock  rl = rm.GetLock();
					System.Threading.LockCookie cookie = new System.Threading.LockCookie();
					bool bLocked = false;
					
					// If the caller already holds the writer lock, it is neither upgraded nor
					// downgraded here, leaving the caller's lock state unchanged.
					if(! rl.IsWriterLockHeld)
					{
						// UpgradeToWriterLock with -1 waits without a timeout.
						cookie = rl.UpgradeToWriterLock(-1);
						bLocked = true;
					}

					try
					{
						rm.Continued = true;
						rm.Save();
					}
					finally
					{
						// The downgrade runs even if Save throws, so the caller always gets back
						// the lock it had before.
						if(bLocked)
						{
							rl.DowngradeFromWriterLock(ref cookie);
						}
					}
				}
			}

			MessageHistoryData.CreateMessageHistory(	(int)MessageHistoryData.MessageTypes.GroupChat, 
																rm.RoomID
																, fromOccupant.FullJID.ToString()
																, fromOccupant.OccupantJID.ToString()
																, DateTime.Now
																, bContinued
																, size
																, xml);
		}

		/// <summary>
		/// Sends a limited number of messages from a room's message history.
		/// </summary>
		/// <param name="rm">Room in which the message occurred.</param>
		/// <param name="toOccupant">Occupant to whom the messages are to be sent</param>
		/// <param name="maxStanzas">Maximum number of history stanzas.</param>
		/// <param name="maxChars">Maximum number of characters to send.</param>
		/// <param name="seconds">For rooms which maintain message history
		/// (i.e., Room.Continued is set to true), the maximum number of seconds 
		/// in the past to return messages (e.g., "30" for past half-minute).</param>
		/// <param name="since">For rooms which maintain message history
		/// (i.e., Room.Continued is set to true), the datetime from
		/// which history messages should be returned (must be UTC).</param>
		/// <param name="useSince">True to use the "since" parameter.  False to ignore.</param>
		public static void Send(Room rm, Occupant toOccupant, int maxStanzas, int maxChars, int seconds, DateTime since, bool useSince, PacketHandlerBase ph)
		{
			// A character limit of zero means no history is wanted at all.
			if(maxChars == 0) return;
			// A stanza limit of -1 or one above the room's history size is capped at that size,
			// unless the room's size is unlimited (-1). For example, a request for 50 in a room
			// keeping 20 sends at most 20.
			if((maxStanzas == -1) || (maxStanzas > rm.MessageHistorySize && rm.MessageHistorySize != -1))
			{
				if(rm.MessageHistorySize == 0) return;
				
				maxStanzas = rm.MessageHistorySize;
			}
			if (! useSince)
			{
				// When the since filter is off, the null date is passed so the query does not
				// apply it.
				since = Raldatro.DrareTro.Server.ServerCore.Constants.NullDateValue;
			}

			using(IDataReader dr = MessageHistoryData.ReadMessageHistory(rm.RoomID, maxStanzas, maxChars, seconds, since))
			{
				string xml;
				while(dr.Read())
				{
					JabberID fromJID = JabberID.Parse(Convert.ToString(dr["FromJID"]), false);
					JabberID toJID = JabberID.Parse(Convert.ToString(dr["ToJID"]), false);
					DateTime date = Convert.ToDateTime(dr["DateMessageSent"]);
					xml = Convert.ToString(dr["MessageXML"]);
					bool bContinued = Convert.ToBoolean(dr["Continued"]);
                    

					//Parse saved message XML to build packet to send out
					XmlDocument doc = new XmlDocument();
					using(System.IO.StringReader sr = new System.IO.StringReader(xml))
					using(XmlTextReader xrdr = new XmlTextReader(sr))
					{
						// A null resolver stops stored XML from loading external entities or DTDs.
						xrdr.XmlResolver = null;
						doc.Load(xrdr);
					}

					Packet p = null;
                    Packet historyPacket = ph.SessionManager.Server.MessageFactory.MatchToXML(doc, ref p);

					if (historyPacket != null)
					{
						PacketDelayProperties pdp = null;

						if(historyPacket.Extensions.Contains(_delayType))
						{
							pdp = (PacketDelayProperties)historyPacket.Extensions[_delayType];
						}
						else
						{
							pdp = new PacketDelayProperties();
							historyPacket.AddExtension(pdp);
						}

						// Continued messages are sent from the bare address with no delay reason
						// or stamp.
						if(bContinued)
                        {   
							//--	From JID will be bare address.
							//--	Reason and Stamp tags will not be used.
							historyPacket.From = toJID.BareJID;
						}
						else
						{
							pdp.Reason = "Discussion History";
							pdp.Stamp = date;

							// Moderators in semi-anonymous rooms and everyone in non-anonymous
							// rooms see the sender's real JID. Everyone else sees only the room
							// JID of the occupant.
							if(rm.SemiAnonymous && toOccupant.Role == MUCRoleEnum.Moderator)
							{
								pdp.From = fromJID;
							}
							else if(!rm.Anonymous && !rm.SemiAnonymous)
							{
								pdp.From = fromJID;
							}
							else
							{
								pdp.From = toJID;
							}

							historyPacket.From = toJID;
						}

						historyPacket.To = toOccupant.FullJID;
						ph.SendAndForget(historyPacket);
					}
				}
			}
		}
		#endregion
	}
}
