/*
 * Static helpers that sit between the directory handlers and the server's per-domain user manager.
 * CanEntitySearch decides whether a requester may use the directory. Search and GetAllUsers run a
 * form search, BuildSearchForm fetches a domain's search form, and BuildDiscoItemsFromDataSet
 * turns a user dataset into disco items. DenySearchRequest reports a not-authorized error through
 * the server. Every method that touches user data finds the user manager by domain name through
 * SessionManager.
 */
using System;
using System.Data;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;

namespace Raldatro.DrareTro.Server.UserDirectory
{
    /// <summary>
    /// The Model layer of the JUD
    /// </summary>
    public class UserSearch
    {
        /// <summary>
        /// Only a null reference is replaced. A non-null paging object is left as it is.
        /// </summary>
        public static void PagingValidate(ref RecordLimitAndPagingExtension paging)
        {
            if (paging == null)
                paging = new RecordLimitAndPagingExtension(-1, -1, -1); //playing trick, we need a null value to be paging, but we don't know the pagesize, recordlimits, etc yet.
        }

        public static DataResult GetAllUsers(String domain, SessionManager sm, JabberID searchingEntity, DataSubmit searchForm, RecordLimitAndPagingExtension paging)
        {
            PagingValidate(ref paging);
            // The requester's socket id is looked up from its JID, and the paging values go to
            // GetUsers as separate arguments.
            return sm.GetUserManager(domain).GetUsers(sm, searchForm, sm.GetSocketID(searchingEntity), domain, paging.MaxRecords, paging.PageSize, paging.PageNumber);
        }

        /// <summary>
        /// Reads only the first table and its "jid" column. Each row's value is passed twice to Add
        /// along with the domain. An empty table gives an empty list, and a dataset with no tables
        /// throws. Convert.ToString turns DBNull into an empty string.
        /// </summary>
        public static DiscoveryItems BuildDiscoItemsFromDataSet(String domain, DataSet ds)
        {
            DiscoveryItems returnValue = new DiscoveryItems();
            DataTable dt = ds.Tables[0];
            int rowCount = dt.Rows.Count;
            for (int i = 0; i < rowCount; i++)
            {
                DataRow dr = dt.Rows[i];
                String jidName = Convert.ToString(dr["jid"]);
                returnValue.Add(domain, jidName, jidName);
            }
            return returnValue;
        }


        #region Search Request Optimization

        //will the entity be allowed to do a search on the user directory
        public static Boolean CanEntitySearch(JabberID entityJID, JabberID directoryJID, UserDirectoryComponent directory)
        {
            // Enabled and Search must both be true. Otherwise everyone is refused, local users and
            // remote entities alike.
            if (directory.Configuration.Enabled && directory.Configuration.Search)
            {
                // The directory's address is reduced to its root domain. A requester counts as
                // local only when its own domain is supported and its server JID equals that root
                // domain.
                JabberID directoryServerJID = new JabberID(directory.SessionManager.GetRootDomainName(directoryJID.Server));
                if (directory.SessionManager.IsDomainSupported(entityJID.Server) && directoryServerJID.Equals(entityJID.ServerJID))
                {
                    // Local requesters are checked against the directory_searching policy on the
                    // root domain.
                    if (directory.SessionManager.CanUserPerformPolicy(directory.SessionManager.GetRootDomainName(directoryJID.Server), UserDirectoryPolicies.Directory_Searching, entityJID))
                        return true;
                    else
                        return false;
                }
                else
                {
                    // Any other requester is admitted only when both S2S Enabled and S2S Search
                    // are set, with no per-user policy check.
                    if (directory.Configuration.S2SSecurity.Enabled && directory.Configuration.S2SSecurity.Search)
                        return true;
                    else
                        return false;
                }
            }
            return false;
        }

        public static void DenySearchRequest(Packet originalPacket, SessionManager sm)
        {
            // The error carries the original packet so the server can address the error reply to
            // the requester.
            XMPPException xe = new NotAuthorizedPacketException("You are not authorized to search for users on this domain.", originalPacket);
            sm.Server.HandleException(xe);
        }

        #endregion Search Request Optimization

        public static DataForm BuildSearchForm(String domain, DataForm defaultForm, long requestingSocket, UserDirectoryComponent directory)
        {
            return directory.SessionManager.GetUserManager(domain).GetUserSearchForm(directory.SessionManager, defaultForm, requestingSocket, domain);
        }

        public static DataResult Search(String domain, DataSubmit searchForm, RecordLimitAndPagingExtension paging, JabberID searchingEntity, JabberID userDirectoryJID, UserDirectoryComponent directory)
        {
            // Delegates to GetAllUsers with the directory's session manager, so the search runs
            // against the user manager of the given domain.
            return UserSearch.GetAllUsers(domain, directory.SessionManager, searchingEntity, searchForm, paging);
        }
    }
}
