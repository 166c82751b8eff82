using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;

using Raldatro.Caching;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
    public class UserResourcesCache
    {
        /// <summary>
        /// Orders resources by descending priority. Ties are ordered by most recent activity first,
        /// so for example a priority 5 resource comes before a priority 1 resource, whatever their
        /// activity times.
        /// </summary>
        public class UserResourceSortByPriorityAndLastActivity : IComparer
        {
            #region IComparer Members

            public int Compare(object x, object y)
            {
                UserResourcesCache.UserResourceLoginInformation resource1 = (UserResourcesCache.UserResourceLoginInformation)x;
                UserResourcesCache.UserResourceLoginInformation resource2 = (UserResourcesCache.UserResourceLoginInformation)y;

                if (resource1.ResourcePriority == resource2.ResourcePriority)
                {
                    return resource2.lastActivityTime.CompareTo(resource1.lastActivityTime);
                }
                else
                {
                    return resource2.ResourcePriority.CompareTo(resource1.ResourcePriority);
                }
            }

            #endregion
        }

        public class UserResourceLoginInformation
        {            
            public bool IsLoggedIn;
            public string ServerName = string.Empty;
            public int ServerId = -1;
            public DateTime lastActivityTime;
            public JabberID fullResourceJID;
            public int ResourcePriority;
            public string lastPresenceXML = string.Empty;
            public bool IsAvailable;
        }

        public class UserResources
        {
            #region Fields

            private UserResourceLoginInformation[] _userResourceInfo = new UserResourcesCache.UserResourceLoginInformation[0];

            #endregion

            #region Constructors

            public UserResources()
            {
            }

            public UserResources(DataSet ds)
            {
                _userResourceInfo = BuildUserResources(ds);
            }

            public UserResources(DataTable dt)
            {
                _userResourceInfo = BuildUserResources(dt);
            }

            #endregion

            #region Private Methods

            private static UserResourceLoginInformation[] BuildUserResources(DataSet loggedInResources)
            {
                return BuildUserResources(loggedInResources.Tables[0]);
            }

            /// <summary>
            /// Every row produces a resource marked logged in. A null LastActivityTime leaves
            /// DateTime.MinValue in place. A resource counts as available only when its status
            /// column equals AvailableResourceStatus.
            /// </summary>
            private static UserResourceLoginInformation[] BuildUserResources(DataTable loggedInResourcesTable)
            {                                                
                

                if (loggedInResourcesTable.Rows.Count == 0)
                    return new UserResourceLoginInformation[0];

                List<UserResourceLoginInformation> returnList = new List<UserResourcesCache.UserResourceLoginInformation>();

                foreach (DataRow dr in loggedInResourcesTable.Rows)
                {
                    //create a new resource record
                    UserResourceLoginInformation userResource = new UserResourcesCache.UserResourceLoginInformation();
                    userResource.IsLoggedIn = true;
                    userResource.ServerId = Convert.ToInt32(dr["ServerID"]);
                    userResource.ServerName = Convert.ToString(dr["ServerName"]);
                    userResource.ResourcePriority = Convert.ToInt32(dr["Priority"]);
                    userResource.fullResourceJID = new JabberID(Convert.ToString(dr["UserResourceJID"]));
                    userResource.lastPresenceXML = Convert.ToString(dr["LastPresencePacketXML"]);
                    if (!dr.IsNull("LastActivityTime"))
                        userResource.lastActivityTime = Convert.ToDateTime(dr["LastActivityTime"]);
                    userResource.IsAvailable = Convert.ToInt32(dr["ResourceStatusID"]) == Constants.AvailableResourceStatus;       
             
                    returnList.Add(userResource);
                }
                return returnList.ToArray();
            }

            #endregion

            #region Public Readonly properties

            public UserResourceLoginInformation[] UserResourceArray
            {
                get { return _userResourceInfo; }
            }

            #endregion

            /// <summary>
            /// Rebuilds the array without the entries whose full JID equals the given one. The
            /// stored array is replaced, not changed in place, so a reader holding the old array
            /// keeps a consistent copy.
            /// </summary>
            public void RemoveSingleResource(JabberID resourceJID)
            {
                // Must be a resource jabber id.
                if (!resourceJID.HasResource)
                    throw new ArgumentException("resourceJID is missing a resource");

                if (_userResourceInfo == null)
                    return;

                List<UserResourceLoginInformation> newResourceInof = new List<UserResourcesCache.UserResourceLoginInformation>();

                // Loop through all resource and only add the resources 
                foreach (UserResourceLoginInformation resInfo in _userResourceInfo)
                    if (!resInfo.fullResourceJID.Equals(resourceJID))
                        newResourceInof.Add(resInfo);

                _userResourceInfo = newResourceInof.ToArray();
            }

            /// <summary>
            /// Convenience function for returning the highest priority resource.
            /// Meant to make the code easier to read while digging through the
            /// file seeking the priority ordering algorithm.
            /// </summary>
            /// <returns></returns>
            public UserResourceLoginInformation GetHighestPriorityResource()
            {
                // Starting at int.MinValue means any resource can win. On equal priority the first
                // one found is kept. With no resources the method returns null.
                int priority = int.MinValue;
                UserResourceLoginInformation priorityResource = null;

                foreach (UserResourceLoginInformation info in _userResourceInfo)
                {
                    if (info.ResourcePriority > priority)
                    {
                        priorityResource = info;
                        priority = info.ResourcePriority;
                    }
                }

                return priorityResource;            
            }

            public bool IsUserOnline()
            {
                // GetUpperBound(0) is -1 for an empty array, so the user counts as online when at
                // least one resource exists.
                if ( _userResourceInfo.GetUpperBound(0) >= 0 )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }



        #region Fields

        /// <summary>
        /// Entries use a five minute sliding expiration and no absolute expiry.
        /// </summary>
        private static Cache _cache = new Cache(new TimeSpan(0, 1, 0));
        private static System.Threading.ReaderWriterLock _rwLock = new System.Threading.ReaderWriterLock();
        private static TimeSpan _slidingExpiration = new TimeSpan(0, 5, 0);

        #endregion

        #region Constructors

        private UserResourcesCache(){}

        #endregion

        #region Public Methods

        /// <summary>
        /// This function abstracts reads.  If a cached value exists in the cache, then
        /// that value is used, if not, the database is hit and the value is stored in the
        /// cache.
        /// 
        /// This is the most prefered read method for read large datatables or querying
        /// information outside of the stored procedure. Stored procedures have a nice
        /// cached work around that will work in some circumstances.
        /// </summary>
        /// <param name="userJID"></param>
        /// <returns></returns>
        /// <exception cref="System.Data.DataException"></exception>
        public static UserResources ReadUserResourcesByUserJID(JabberID userJID, DataSet userLoginInformationCache)
        {
            if (userLoginInformationCache != null)
            {
                if (userLoginInformationCache.Tables.Contains("UserResource"))
                    SetResources((userJID.HasResource) ? userJID.BareJID : userJID, userLoginInformationCache.Tables["UserResource"]);
            }
            return ReadUserResourcesByUserJID(userJID);
        }

        public static UserResources ReadUserResourcesByUserJID(JabberID userJID)
        {
            // The cache is keyed by bare JID, so any resource part is dropped before the lookup.
            JabberID jid = (userJID.HasResource) ? userJID.BareJID : userJID;
            UserResources ur = GetResources(jid);
            if (ur == null)
            {
                using (DataSet Results = Raldatro.DrareTro.Server.ServerCore.Data.UserResources.ReadUserResourcesByUserJIDAsDataset(jid))
                    ur = SetResources(jid, Results);                
            }
            return ur;
        }

        /// <summary>
        /// This will Remove the cached resources for the given JID and re-read.
        /// This should be called when sending presence packets through the
        /// server, so that the cache will be updated with the most up to date
        /// information.
        /// </summary>
        /// <param name="userResourceJID">The user JID with resource.  Not the bare user JID</param>
        public static void OverwriteCacheByUserResource(JabberID userResourceJID)
        {
            if (!userResourceJID.HasResource)
                throw new ArgumentException("userResourceJID has no resource");

            // The one resource is dropped from the cached entry first. The database is then
            // read again and the result replaces the cached entry.
            RemoveResourcesByResourceJID(userResourceJID);

            // NOTE: the database is queried directly so the cache is refreshed
            // even though an entry for the user is still cached.
            JabberID bareJID = userResourceJID.BareJID;
            using (DataSet Results = Raldatro.DrareTro.Server.ServerCore.Data.UserResources.ReadUserResourcesByUserJIDAsDataset(bareJID))
                SetResources(bareJID, Results);
        }
        #endregion

        #region Cached Object Member Access


        /// <summary>
        /// Get the cached resouces for a bare jabber ID.
        /// </summary>
        /// <param name="userBareJID">User bare Jabber ID.  Not a resource JID.</param>
        /// <returns>Null if the user doesn't exist in the cache</returns>
        public static UserResources GetResources(JabberID userBareJID)
        {
            if (userBareJID.HasResource)
                throw new ArgumentException("userBareJID has a resource");

            // A timeout of -1 waits indefinitely for the lock.
            _rwLock.AcquireReaderLock(-1);
            try
            {
                string key = userBareJID.ToBareString();
                UserResources resource = _cache[key] as UserResources;
                return (resource == null) ? null : resource;
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }

        public static UserResources SetResources(JabberID userBareJID, DataTable resources)
        {
            if (userBareJID.HasResource)
                throw new ArgumentException("userBareJID has a resource");

            _rwLock.AcquireWriterLock(-1);
            try
            {
                string key = userBareJID.ToBareString();
                UserResources resource = new UserResources(resources);
                // A missing key is inserted so that it gets the sliding expiration. An existing
                // key is overwritten through the indexer.
                if (_cache[key] == null)
                    _cache.Insert<UserResources>(key, resource, Cache.NoAbsoluteExpiration, _slidingExpiration);
                else
                    _cache[key] = resource;

                return resource;
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// The dataset has to contain a UserResource table.
        /// </summary>
        public static UserResourcesCache.UserResources SetResources(JabberID userBareJID, DataSet resources)
        {
            if (userBareJID.HasResource)
                throw new ArgumentException("userBareJID has a resource");

            return SetResources(userBareJID, resources.Tables["UserResource"]);
        }

        public static void RemoveResourcesByResourceJID(JabberID userResourceJID)
        {
            if (!userResourceJID.HasResource)
                throw new ArgumentException("userResourceJID does not have a resource");

            _rwLock.AcquireWriterLock(-1);
            try
            {
                // The cache key is the bare form of the resource JID. If nothing is cached for
                // that user, the call does nothing.
                string key = userResourceJID.ToBareString();

                UserResources resources = _cache[key] as UserResources;
                if (resources != null)
                {
                    resources.RemoveSingleResource(userResourceJID);
                }
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Clears the entire user resource cache.
        /// </summary>
        public static void Clear()
        {
            _rwLock.AcquireWriterLock(-1);
            try
            {
                _cache.Clear();
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        #endregion        
    }
}
