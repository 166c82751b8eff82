/*
 * Moves multi-user chat affiliates and their reserved nick names between the object model and the
 * data layer. Reads open an IDataReader from AffiliatesData or ReservedNickNamesData, map rows
 * through the two private Create...FromDataReader helpers and dispose the reader in a finally
 * block. Saves choose insert or update by comparing the object's ID with
 * MUCDataAccessLibraryBase.IDENTITY_START and write a newly created identity back onto the object.
 * A failure inside a data call's try block is traced as a warning, the exception itself is traced
 * at verbose level, and it is rethrown unchanged. All members are static and share the trace
 * category and _myType.
 */
#region System namespaces
using System;
using System.Data;
#endregion

#region DrareTro using directives
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.MultiUserChat;
#endregion

#region DrareTro Server using directives
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data;
#endregion

#region Raldatro Tracing using directives
using Raldatro.Trace;
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities
{
    /// <summary>
    /// Holds only static members, so callers use the class directly and never create an instance.
    /// </summary>
    [Traceable( Raldatro.Trace.TraceLevel.Verbose )]
    public class AffiliateFactory
    {
        #region private Constructors
        /// <summary>
        /// Private so the class cannot be instantiated.
        /// </summary>
        private AffiliateFactory() { }
        #endregion

        /// <summary>
        /// Category passed to every WTrace call in this class, so all of its output can be filtered
        /// together.
        /// </summary>
        private const String TRACE_CATEGORY = "MUC Affiliates";

        /// <summary>
        /// Deletes the row by ReservedNickNameID alone; NickName and AffiliateID are read only to
        /// fill the trace messages.
        /// </summary>
        public static void RemoveReservedNickName( ReservedNickName r )
        {
            try
            {
                ReservedNickNamesData.DeleteReservedNickName( r.ReservedNickNameID );

                // Testing TraceEnabled first skips building the trace call's argument array when
                // tracing is off; the same guard wraps every trace call below.
                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Reserved nick name {0} deleted for affiliate {1}.", r.NickName, r.AffiliateID );
                }
            }
            catch ( Exception ex )
            {
                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceWarning( TRACE_CATEGORY, _myType, "Error deleting reserved nick name {0} for affiliate {1}.", r.NickName, r.AffiliateID );
                }

                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Exception occurred: {0}", ex );
                }
                // A bare throw rethrows the original exception with its stack trace intact, so
                // callers see the data-layer failure itself rather than a wrapper.
                throw;
            }
        }

        /// <summary>
        /// Looks up the row by the affiliate's ReservedNickNameID and maps only the first row; it
        /// returns null when the reader is closed or has no row.
        /// </summary>
        public static ReservedNickName GetReservedNickName( Affiliate a )
        {
            IDataReader reader = null;
            try
            {
                reader = ReservedNickNamesData.ReadReservedNickNameByID( a.ReservedNickNameID );

                // IsClosed is tested before Read, so a reader that comes back already closed
                // yields null instead of having Read called on it.
                if ( !reader.IsClosed && reader.Read() )
                {
                    return CreateReservedNickNameFromDataReader( reader );
                }

                return null;
            }
            catch ( Exception ex )
            {
                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceWarning( TRACE_CATEGORY, _myType, "Error retrieving reserved nick name for affiliate {0}.", a.BareJID );
                }

                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Exception occurred: {0}", ex );
                }
                throw;
            }
            finally
            {
                //close the DataReader
                if ( reader != null )
                {
                    // The finally block runs on every path, including the return inside try, whose
                    // value is computed before this point. A reader that was opened is therefore
                    // disposed whether mapping succeeds, finds nothing or throws.
                    reader.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts the nick name or updates it, depending on whether the object already carries a
        /// database identity.
        /// </summary>
        public static void SaveReservedNickName( ReservedNickName r )
        {
            // An ID below IDENTITY_START is taken to mean the nick name has no row yet, so it is
            // inserted; any other ID is treated as an existing row and updated.
            if ( r.ReservedNickNameID < MUCDataAccessLibraryBase.IDENTITY_START )
            {
                try
                {
                    // The identity returned by the insert is written back onto the object, so a
                    // later save of the same object takes the update branch instead of inserting a
                    // second row.
                    r.ReservedNickNameID = ReservedNickNamesData.CreateReservedNickName( r.AffiliateID, r.NickName, r.FirstName, r.LastName, r.UserURL, r.EmailAddress, r.FAQEntry, r.Allowed, r.Pending );

                    if ( WTrace.TraceEnabled )
                    {
                        WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Reserved Nick Name {0} created for affiliate {1}.", r.NickName, r.AffiliateID );
                    }
                }
                catch ( Exception ex )
                {
                    if ( WTrace.TraceEnabled )
                    {
                        WTrace.TraceWarning( TRACE_CATEGORY, _myType, "Error creating reserved nick name {0} for affiliate {1}.", r.NickName, r.AffiliateID );
                    }

                    if ( WTrace.TraceEnabled )
                    {
                        WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Exception occurred: {0}", ex );
                    }
                    throw;
                }
            }
            else
            {
                try
                {
                    // Every field is passed, so the whole row is overwritten from the object's
                    // current values.
                    ReservedNickNamesData.UpdateReservedNickName( r.ReservedNickNameID, r.AffiliateID, r.NickName, r.FirstName, r.LastName, r.UserURL, r.EmailAddress, r.FAQEntry, r.Allowed, r.Pending );

                    if ( WTrace.TraceEnabled )
                    {
                        WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Reserved Nick Name {0} updated for affiliate {1}.", r.NickName, r.AffiliateID );
                    }
                }
                catch ( Exception ex )
                {
                    if ( WTrace.TraceEnabled )
                    {
                        WTrace.TraceWarning( TRACE_CATEGORY, _myType, "Error updating reserved nick name {0} for affiliate {1}.", r.NickName, r.AffiliateID );
                    }

                    if ( WTrace.TraceEnabled )
                    {
                        WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Exception occurred: {0}", ex );
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Finds the stored affiliate behind an occupant and returns null when no row matches.
        /// </summary>
        public static Affiliate GetAffiliate( Occupant o )
        {
            IDataReader reader = null;
            try
            {
                // An AffiliateID of -1 selects a lookup by JIDs instead of by ID. The bare form of
                // the occupant's in-room JID goes in as the room JID, and the bare form of the
                // user's full JID goes in as the user.
                if (o.AffiliateID == -1)
                {
                    reader = AffiliatesData.ReadAffiliateByRoomJIDAndBareJID(o.OccupantJID.BareJID.ToString(), o.FullJID.BareJID.ToString());
                }
                else
                {
                    reader = AffiliatesData.ReadAffiliateByID(o.AffiliateID);
                }

                // Only the first row is mapped; any further rows are ignored.
                if ( !reader.IsClosed && reader.Read() )
                {
                    return CreateAffiliateFromDataReader( reader );
                }

                return null;
            }
            catch ( Exception ex )
            {
                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceWarning( TRACE_CATEGORY, _myType, "Error retrieving affiliate for occupant {0}.", o.OccupantJID );
                }

                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Exception occurred: {0}", ex );
                }
                throw;
            }
            finally
            {
                //close the DataReader
                if ( reader != null )
                {
                    reader.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads every affiliate of a room, keyed by the room JID's string form. This overload
        /// opens and disposes the reader and leaves the mapping to GetAffiliates(IDataReader).
        /// </summary>
        public static AffiliateDictionary GetAffiliates( Room r )
        {
            IDataReader reader = null;
            try
            {
                reader = AffiliatesData.ReadAffiliatesByRoomJID(r.JID.ToString());

                AffiliateDictionary ad = GetAffiliates( reader );

                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Retrieved {0} affiliates for room {1}.", ad.Count, r.JID);
                }

                return ad;
            }
            catch ( Exception ex )
            {
                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceWarning( TRACE_CATEGORY, _myType, "Error retrieving affiliates for room {0}.", r.JID);
                }

                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Exception occurred: {0}", ex );
                }
                throw;
            }
            finally
            {
                //close the DataReader
                if ( reader != null )
                {
                    reader.Dispose();
                }
            }
        }

        /// <summary>
        /// Maps every remaining row of a reader that the caller supplies and owns. It neither
        /// disposes the reader nor catches exceptions, and a closed reader yields an empty
        /// dictionary.
        /// </summary>
        public static AffiliateDictionary GetAffiliates( IDataReader reader )
        {
            //create the AffiliateDictionary object
            AffiliateDictionary retval = new AffiliateDictionary();

            if ( !reader.IsClosed )
            {
                //iterate through the results
                while ( reader.Read() )
                {
                    //create an object for each Affiliate
                    retval.Add( CreateAffiliateFromDataReader( reader ) );
                }
            }

            //return the dictionary object
            return retval;
        }

        /// <summary>
        /// Inserts or updates the affiliate row by the same IDENTITY_START rule as
        /// SaveReservedNickName, then saves any attached reserved nick information.
        /// </summary>
        public static void SaveAffiliate( Affiliate a )
        {
            if ( a.AffiliateID < MUCDataAccessLibraryBase.IDENTITY_START )
            {
                //create a new affiliate in the database
                try
                {
                    // Affiliation is stored as its integer value and the bare JID as a string;
                    // CreateAffiliateFromDataReader converts both back.
                    a.AffiliateID = AffiliatesData.CreateAffiliate( ( Int32 ) a.Affiliation, a.RoomID, a.BareJID.ToString(), a.IsOnline, a.ReasonForAffiliation );

                    if ( WTrace.TraceEnabled )
                    {
                        WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Affiliate {0} created for room {1}.", a.BareJID, a.RoomID );
                    }
                }
                catch ( Exception ex )
                {
                    if ( WTrace.TraceEnabled )
                    {
                        WTrace.TraceWarning( TRACE_CATEGORY, _myType, "Error creating affiliate {0} for room {1}.", a.BareJID, a.RoomID );
                    }

                    if ( WTrace.TraceEnabled )
                    {
                        WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Exception occurred: {0}", ex );
                    }
                    throw;
                }
            }
            else
            {
                //update the existing affiliate in the database
                try
                {
                    AffiliatesData.UpdateAffiliate( a.AffiliateID, ( Int32 ) a.Affiliation, a.RoomID, a.BareJID.ToString(), a.IsOnline, a.ReasonForAffiliation );

                    if ( WTrace.TraceEnabled )
                    {
                        WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Affiliate {0} updated for room {1}.", a.BareJID, a.RoomID );
                    }
                }
                catch ( Exception ex )
                {
                    if ( WTrace.TraceEnabled )
                    {
                        WTrace.TraceWarning( TRACE_CATEGORY, _myType, "Error updating affiliate {0} for room {1}.", a.BareJID, a.RoomID );
                    }

                    if ( WTrace.TraceEnabled )
                    {
                        WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Exception occurred: {0}", ex );
                    }
                    throw;
                }
            }

            // This runs after the affiliate row has already been written and outside both try
            // blocks, so a failure here propagates without being traced by this method. Copying
            // NickName afterwards keeps the affiliate's ReservedNickName in step with the saved
            // info.
            if ( a.ReservedNickInfo != null )
            {
                a.ReservedNickInfo.Save();
                a.ReservedNickName = a.ReservedNickInfo.NickName;
            }
        }

        /// <summary>
        /// Deletes by AffiliateID only; BareJID and RoomID are read just for the trace messages.
        /// </summary>
        public static void RemoveAffiliate( Affiliate a )
        {
            try
            {
                AffiliatesData.DeleteAffiliate( a.AffiliateID );

                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Affiliate {0} deleted for room {1}.", a.BareJID, a.RoomID );
                }
            }
            catch ( Exception ex )
            {
                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceWarning( TRACE_CATEGORY, _myType, "Error deleting affiliate {0} for room {1}.", a.BareJID, a.RoomID );
                }

                if ( WTrace.TraceEnabled )
                {
                    WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Exception occurred: {0}", ex );
                }
                throw;
            }
        }

        /// <summary>
        /// Maps the reader's current row by column name, so the caller must already have called
        /// Read and got true.
        /// </summary>
        private static ReservedNickName CreateReservedNickNameFromDataReader( IDataReader dr )
        {
            //instantiate the object, populate its properties
            ReservedNickName retval = new ReservedNickName();
            // Convert turns the provider's boxed column values into the property types, such as an
            // integer column into Int32 or a bit column into Boolean.
            retval.AffiliateID = Convert.ToInt32( dr[ "AffiliateID" ] );
            retval.Allowed = Convert.ToBoolean( dr[ "Allowed" ] );
            retval.EmailAddress = Convert.ToString( dr[ "EmailAddress" ] );
            retval.FAQEntry = Convert.ToString( dr[ "FAQEntry" ] );
            retval.FirstName = Convert.ToString( dr[ "FirstName" ] );
            retval.LastName = Convert.ToString( dr[ "LastName" ] );
            retval.NickName = Convert.ToString( dr[ "NickName" ] );
            retval.Pending = Convert.ToBoolean( dr[ "Pending" ] );
            retval.ReservedNickNameID = Convert.ToInt32( dr[ "ReservedNickNameID" ] );
            retval.UserURL = Convert.ToString( dr[ "UserURL" ] );

            if ( WTrace.TraceEnabled )
            {
                WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Created Reserved Nick Name from DataReader. AffiliateID: {0}. Allowed: {1}. Email: {2}. FAQ: {3}. First: {4}. Last: {5}. Nick: {6}. Pending: {7}. ID: {8}. URL: {9}", retval.AffiliateID, retval.Allowed, retval.EmailAddress, retval.FAQEntry, retval.FirstName, retval.LastName, retval.NickName, retval.Pending, retval.ReservedNickNameID, retval.UserURL );
            }

            return retval;
        }

        /// <summary>
        /// Besides the affiliate columns, this reads ReservedNickNameID and NickName from the same
        /// row, so every query that feeds it must return those columns too.
        /// </summary>
        private static Affiliate CreateAffiliateFromDataReader( IDataReader dr )
        {
            //instantiate the object, populate its properties
            Affiliate retval = new Affiliate();
            retval.AffiliateID = Convert.ToInt32( dr[ "AffiliateID" ] );
            // Turns the stored integer back into the affiliation enum, the reverse of the (Int32)
            // cast in SaveAffiliate.
            retval.Affiliation = MUCEnumHelper.ParseAsAffiliation( Convert.ToInt32( dr[ "AffiliationTypeID" ] ) );
            // Parses back the string that SaveAffiliate stored from BareJID.ToString().
            retval.BareJID = JabberID.Parse(Convert.ToString(dr["BareJID"]), false);
            retval.IsOnline = Convert.ToBoolean( dr[ "IsOnline" ] );
            retval.ReasonForAffiliation = Convert.ToString( dr[ "ReasonForAffiliation" ] );
            retval.RoomID = Convert.ToInt32( dr[ "RoomID" ] );
            retval.ReservedNickNameID = Convert.ToInt32( dr[ "ReservedNickNameID" ] );
            retval.ReservedNickName = Convert.ToString( dr[ "NickName" ] );

            if ( WTrace.TraceEnabled )
            {
                WTrace.TraceVerbose( TRACE_CATEGORY, _myType, "Created Affiliate from DataReader. AffiliateID: {0}. Affiliation: {1}. BareJID: {2}. IsOnline: {3}. ReasonForAffiliation: {4}. RoomID: {5}", retval.AffiliateID, retval.Affiliation, retval.BareJID, retval.IsOnline, retval.ReasonForAffiliation, retval.RoomID );
            }

            return retval;
        }

        /// <summary>
        /// Type handed to every trace call as its source; the static initializer sets it before its
        /// first use.
        /// </summary>
        static Type _myType = typeof( AffiliateFactory );
    }
}
