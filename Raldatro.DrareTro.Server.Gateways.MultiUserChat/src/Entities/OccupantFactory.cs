//Inherit Grandfathered Code
#pragma warning disable 1591    // Missing XML Comment

using System;
using System.Data.Common;
using System.Data;
using System.Xml.Serialization;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities 
{
    // Provides methods to create instances of Occupant using an IDataReader, and to retrieve, save and remove occupants.
    [Traceable(TraceLevel.Verbose)]
    public class OccupantFactory
    {
        /// <summary>
        /// Turns occupant rows from the OccupantsData layer into Occupant objects and writes
        /// Occupant objects back to it. Each read method gets an IDataReader from OccupantsData,
        /// maps every row through CreateOccupantFromDataReader, and disposes the reader in a
        /// finally block. SaveOccupant chooses between insert and update by comparing OccupantID
        /// with the identity floor from MUCDataAccessLibraryBase. Every public method except the
        /// reader overload of GetOccupants and the row mapper traces a warning and the full
        /// exception on failure, then rethrows. The two static fields are used only to tag trace
        /// output.
        /// </summary>
        private static Type _myType = typeof(OccupantFactory);
        private const string TRACE_CATEGORY = "MUC Occupants";

        /// <summary>
        /// The private constructor blocks instances from outside the class, so callers use only the
        /// static members.
        /// </summary>
        private OccupantFactory()
        {
        }
        
        public static JabberIDDictionary GetOccupantsByFullJID(JabberID fullJID)
        {
            IDataReader dr = null;
            try
            {
                // The result is keyed by each row's OccupantJID, so the rows returned for one full
                // JID are stored under their occupant JIDs rather than under the full JID.
                dr = OccupantsData.ReadOccupantsWithAffiliateByFullJID(fullJID.ToString());
                JabberIDDictionary occupantCol = new JabberIDDictionary();
                // A reader that comes back already closed yields an empty dictionary instead of an
                // error.
                if (!dr.IsClosed)
                {
                    while (dr.Read())
                    {
                        Occupant occupant = OccupantFactory.CreateOccupantFromDataReader(dr);
                        occupantCol.Add(occupant.OccupantJID, occupant);
                    }
                }
                return occupantCol;
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning(TRACE_CATEGORY, _myType, "Error retrieving occupant {0}.", fullJID);
                }
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", e);
                }
                // A bare throw rethrows the original exception with its stack trace intact, after
                // it has been traced.
                throw;
            }
            finally
            {
                // The reader is disposed on both the success and failure paths; it is still null
                // here if the read call itself threw.
                if (dr != null)
                    dr.Dispose();
            }
        }

        public static Occupant GetOccupant(JabberID occupantJID)
        {
            IDataReader dr = null;
            try
            {
                dr = OccupantsData.ReadOccupantByOccupantJID(occupantJID.ToString());
                // Only the first row is mapped; null is returned when the reader is closed or has
                // no rows.
                if (!dr.IsClosed && dr.Read())
                {
                    return OccupantFactory.CreateOccupantFromDataReader(dr);
                }

                return null;
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning(TRACE_CATEGORY, _myType, "Error retrieving occupant {0}.", occupantJID);
                }
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", e);
                }
                throw;
            }
            finally
            {
                if (dr != null)
                    dr.Dispose();
            }
        }

        public static OccupantDictionary GetOccupants(Room r)
        {
            IDataReader dr = null;
            try
            {
                dr = OccupantsData.ReadOccupantsByRoomJID(r.JID.ToString());
                // Row mapping is delegated to the reader overload, which does not dispose the
                // reader, so this method's finally block does.
                OccupantDictionary occupants = OccupantFactory.GetOccupants(dr);
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Retrieved {0} occupants for room {1}.", occupants.Count, r.JID);
                }
                return occupants;
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning(TRACE_CATEGORY, _myType, "Error retrieving occupants for room {0}.", r.JID);
                }
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", e);
                }
                throw;
            }
            finally
            {
                if (dr != null)
                    dr.Dispose();
            }
        }

        /// <summary>
        /// The caller owns the reader and must dispose it, since this overload only reads rows and
        /// never closes it.
        /// </summary>
        public static OccupantDictionary GetOccupants(IDataReader reader)
        {
            OccupantDictionary occupants = new OccupantDictionary();
            if (!reader.IsClosed)
            {
                while (reader.Read())
                {
                    occupants.Add(OccupantFactory.CreateOccupantFromDataReader(reader));
                }
            }

            return occupants;
        }

        public static void SaveOccupant(Occupant o)
        {
            try
            {
                // IDs below IDENTITY_START (101) count as unsaved. For example, an occupant with
                // ID 0 or -1 is inserted and takes the ID returned by CreateOccupant, while one
                // with ID 101 is updated in place.
                if (o.OccupantID < MUCDataAccessLibraryBase.IDENTITY_START)
                {
                    // Role is stored as its integer value, which CreateOccupantFromDataReader
                    // turns back into a role through MUCEnumHelper.ParseAsRole.
                    o.OccupantID = OccupantsData.CreateOccupant(o.RoomID, (int)o.Role, o.AffiliateID, o.OccupantJID.ToString(), o.FullJID.ToString(), o.SupportsMUC, o.ReasonForRole, o.CurrentPresence);
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Occupant {0} created.", o.OccupantJID);
                    }
                }
                else
                {
                    OccupantsData.UpdateOccupant(o.OccupantID, o.RoomID, (int)o.Role, o.AffiliateID, o.OccupantJID.ToString(), o.FullJID.ToString(), o.SupportsMUC, o.ReasonForRole, o.CurrentPresence);
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Occupant {0} updated.", o.OccupantJID);
                    }
                }
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning(TRACE_CATEGORY, _myType, "Error saving {0} occupant.", o.OccupantJID);
                }
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", e);
                }
                throw;
            }
        }

        public static void RemoveOccupant(Occupant o)
        {
            try
            {
                // Only OccupantID identifies the row to delete; OccupantJID is read just for the
                // trace messages.
                OccupantsData.DeleteOccupant(o.OccupantID);
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Occupant {0} removed.", o.OccupantJID);
                }
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning(TRACE_CATEGORY, _myType, "Error removing {0} occupant.", o.OccupantJID);
                }
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Exception occurred: {0}", e);
                }
                throw;
            }
        }

        //These fields are so central, we are not going to bother with try-catch blocks in the lowest level methods.
        public static Occupant CreateOccupantFromDataReader(IDataReader dr)
        {
            Occupant o = new Occupant();
            // A DBNull AffiliateID becomes NullIntegerValue (-1). The other columns get no DBNull
            // check, so a null in an integer or boolean column makes Convert throw, while a null
            // string column becomes an empty string.
            o.AffiliateID = Convert.ToInt32(Convert.IsDBNull(dr["AffiliateID"])?MUCDataAccessLibraryBase.NullIntegerValue:dr["AffiliateID"]);
            o.CurrentPresence = Convert.ToString(dr["CurrentPresenceXML"]);
            // The false argument is passed the same way for both JIDs, so both columns are parsed
            // with the same options.
            o.FullJID = JabberID.Parse(Convert.ToString(dr["FullJID"]), false);
            o.OccupantID = Convert.ToInt32(dr["OccupantID"]);
            o.OccupantJID = JabberID.Parse(Convert.ToString(dr["OccupantJID"]), false);
            o.ReasonForRole = Convert.ToString(dr["ReasonForRole"]);
            o.Role = MUCEnumHelper.ParseAsRole(Convert.ToInt32(dr["RoleTypeID"]));
            o.RoomID = Convert.ToInt32(dr["RoomID"]);
            o.SupportsMUC = Convert.ToBoolean(dr["SupportsMUC"]);

            if (WTrace.TraceEnabled)
            {
                // When tracing is enabled, every mapped field is logged, so each row read adds one
                // verbose entry.
                WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Created Occupant from DataReader. OccupantID: {0}. OccupantJID: {1}. AffiliateID: {2}. FullJID: {3}. ReasonForRole: {4}. Role: {5}. RoomID: {6}. SupportsMUC: {7}. CurrentPresence: {8}", o.OccupantID, o.OccupantJID, o.AffiliateID, o.FullJID, o.ReasonForRole, o.Role, o.RoomID, o.SupportsMUC, o.CurrentPresence);
            }
            return o;
        }   
    }    
}
