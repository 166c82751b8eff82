using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using Novell.Directory.Ldap;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.DirectoryServices
{
    /// <summary>
    /// A class to perform directory searches. Similar to the class of the same name found in the System.DirectoryServices namespace, but reimplemented with Novell.Directory.Ldap API calls.
    /// </summary>
    [TraceableAttribute(TraceLevel.Info)]
    public class DirectorySearcher
    {
        /* Field declarations */

        /// <summary>
        /// Specifies the default search timeout in milliseconds, which is 120,000 milliseconds or two minutes
        /// </summary>
        private static volatile int _defaultSearchTimeout=120000;
 
        /// <summary>
        /// Specifies how broadly to search, using the SearchScope enumeration.
        /// </summary>
        private SearchScope _searchScope;

        /// <summary>
        /// Gets or sets the DirectoryEntry at which to begin the search.
        /// </summary>
        private DirectoryEntry _searchRoot;

        /// <summary>
        /// Gets the set of properties to load in the search result.
        /// </summary>
        private StringCollection _propertiesToLoad;

        /// <summary>
        ///  Gets or sets the string that specifies the search filter.
        /// </summary>
        private string _searchFilter;

        /// <summary>
        /// Gets or sets the amount of time to wait for the search to complete.
        /// </summary>
        private int _searchTimeout;

        /// <summary>
        /// Gets or sets the maximum number of objects to return in a search.
        /// </summary>
        private int _sizeLimit;    

        /* Properties */
        #region Properties
        
        /// <summary>
        /// Gets or sets the default number of milliseconds in a search operation to wait before the search times out.
        /// </summary>
        /// <value>The default search timeout in milliseconds.</value>
        public static int DefaultSearchTimeout
        {
            // Static and volatile, so a new value is seen by every thread. It only affects
            // searchers constructed after the change, because each constructor copies it.
            get { return _defaultSearchTimeout; }
            set { _defaultSearchTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the amount of time to wait for the search to complete.
        /// </summary>
        public int SearchTimeout
        {
            get { return _searchTimeout; }
            set { _searchTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the maximum number of objects to return in a search.
        /// </summary>
        public int SizeLimit
        {
            get { return _sizeLimit; }
            set { _sizeLimit = value; }
        }    

        /// <summary>
        /// Gets or sets the DirectoryEntry at which to begin the search.
        /// </summary>
        public DirectoryEntry SearchRoot
        {
            get { return _searchRoot; }
            set { _searchRoot = value; }
        }

        /// <summary>
        ///  Gets or sets the string that specifies the search filter.
        /// </summary>
        public string SearchFilter
        {
            get { return _searchFilter; }
            set { _searchFilter = value; }
        }

        /// <summary>
        /// Gets the set of properties to load in the search result.
        /// </summary>
        public StringCollection PropertiesToLoad
        {
            get { return _propertiesToLoad; }
            private set { _propertiesToLoad = value; }
        }

        /// <summary>
        /// Gets or sets a value specifying how broadly to search, using the SearchScope enumeration.
        /// </summary>
        public SearchScope SearchScope
        {
            get { return _searchScope; }
            set { _searchScope = value; }
        }

        #endregion

        /* Constructors */
        #region Constructors

        /// <summary>
        /// Prevents a default instance of the DirectorySearcher class from being created
        /// </summary>
        private DirectorySearcher()
        {
            // The private constructor sets the base state shared by all public overloads. A
            // SizeLimit of 0 means no result cap in FindAll.
            SearchScope = SearchScope.SubTree;
            PropertiesToLoad = new StringCollection();
            // Stays 0 unless a caller sets SizeLimit after construction, since no constructor
            // accepts a limit.
            SizeLimit = 0;
        }

        /// <summary>
        /// Initializes a new instance of the DirectorySearcher class.
        /// </summary>
        /// <param name="searchRoot">The DirectoryEntry object that indicates the node where the search begins.</param>
        public DirectorySearcher(DirectoryEntry searchRoot)
            : this(searchRoot, null, null, SearchScope.SubTree, DefaultSearchTimeout)
        { }

        /// <summary>
        /// Initializes a new instance of the DirectorySearcher class.
        /// </summary>
        /// <param name="searchRoot">The path of the Active Directory node where the search begins.</param>
        public DirectorySearcher(DirectoryEntry searchRoot, string searchFilter)
            : this(searchRoot, searchFilter, null, SearchScope.SubTree, DefaultSearchTimeout)
        { }

        /// <summary>
        /// Initializes a new instance of the DirectorySearcher class.
        /// </summary>
        /// <param name="searchRoot">The path of the Active Directory node where the search starts.</param>
        /// <param name="searchFilter">The query string for searching.</param>
        public DirectorySearcher(DirectoryEntry searchRoot, string searchFilter, string[] propertiesToLoad)
            : this(searchRoot, searchFilter, propertiesToLoad, SearchScope.SubTree, DefaultSearchTimeout)
        { }

        /// <summary>
        /// Initializes a new instance of the DirectorySearcher class.
        /// </summary>
        /// <param name="searchRoot">the path of the Active Directory node where the search is to start.</param>
        /// <param name="searchFilter">The query string for searching.</param>
        /// <param name="propertiesToLoad">The caller's requested properties.</param>
        /// <param name="searchScope">One of the SearchScope values.</param>
        public DirectorySearcher(DirectoryEntry searchRoot, 
            string searchFilter, 
            string[] propertiesToLoad, 
            SearchScope searchScope)
            : this(searchRoot, searchFilter, propertiesToLoad, searchScope, DefaultSearchTimeout)
        { }

        /// <summary>
        /// Initializes a new instance of the DirectorySearcher class.
        /// </summary>
        /// <param name="searchRoot">the path of the Active Directory node where the search is to start.</param>
        /// <param name="searchFilter">The query string for searching.</param>
        /// <param name="propertiesToLoad">The caller's requested properties.</param>
        /// <param name="searchScope">One of the SearchScope values.</param>
        /// <param name="searchTimeout">The maximum time (in milliseconds) to wait before aborting the search</param>
        public DirectorySearcher(DirectoryEntry searchRoot,
            string searchFilter,
            string[] propertiesToLoad,
            SearchScope searchScope,
            int searchTimeout)
            : this()
        {
            SearchRoot = searchRoot;
            SearchFilter = searchFilter;

            // A null property list leaves the collection empty. An empty array of attribute names
            // is then sent to the server.
            if (propertiesToLoad != null)
            {
                PropertiesToLoad.AddRange(propertiesToLoad);
            }

            SearchScope = searchScope;
            SearchTimeout = searchTimeout;


        }

        #endregion

        /* Public methods */
        #region Public methods

        /// <summary>
        /// Executes the search and returns a collection of all the entries found. Caution is advised when performing a search with no size limit:
        /// the search is performed synchronously, and the entire result collection is in memory at one time. If a directory scope search is done
        /// on the system, or a search is done with a large result set, a large result set might be loaded into memory resulting in
        /// severe performance degradation.
        /// </summary>
        /// <returns>A collection of the entries found in the directory search.</returns>
        public List<DirectorySearchResult> FindAll()
        {
            // Passes SizeLimit as the cap, so 0 or any negative value returns every entry the
            // server delivers.
            return FindAll(SizeLimit);
        }

        /// <summary>
        /// Executes the search and returns a collection of all the entries found.
        /// </summary>
        /// <param name="maxResults">The maximum number of results to return.</param>
        /// <returns>A collection of the entries found in the directory search.</returns>
        private List<DirectorySearchResult> FindAll(int maxResults)
        {
            // The root supplies both the base DN and the open connection, so no search is possible
            // without it.
            if (SearchRoot == null)
            {
                throw new InvalidOperationException("SearchRoot must be present before performing a search");
            }

            var searchResults = new List<DirectorySearchResult>();

            // Copies the names into a new array because the LDAP API takes string[]. The same
            // array is later used to build each entry's property collection.
            string[] propertiesToLoad = new string[PropertiesToLoad.Count];
            PropertiesToLoad.CopyTo(propertiesToLoad, 0);

            if(WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("ldap search",GetType(),
                    "Searching from {0}. Loading {1} properties: {2}. Filter: {3}", 
                    SearchRoot.Dn, propertiesToLoad.Length, string.Join(",", propertiesToLoad), SearchFilter);
            }

            // Arguments are the timeout in milliseconds, with referral following enabled, no
            // referral handler, and a hop limit of 0. SearchTimeout travels to the server
            // unchanged, so its unit must match what the library expects.
            var cons = new LdapConstraints(SearchTimeout, true, 
                (LdapReferralHandler) null, 0);
            var searchConstraints = new LdapSearchConstraints(cons);
            // 0 tells the library not to cap the number of results.
            searchConstraints.MaxResults = Math.Max(maxResults, 0);

            // The scope enum is cast straight to int, so its numeric values must equal the LDAP
            // scope codes the library expects.
            LdapSearchResults ldapSearchResults = SearchRoot.Connection.Search(
                SearchRoot.Dn,
                (int) SearchScope,
                SearchFilter,
                propertiesToLoad,
                false,
                searchConstraints);

            if (ldapSearchResults != null)
            {
                try
                {
                    int resultCount = 0;
                    // Results are pulled one at a time. Errors for a single result surface from
                    // next(), not from Search.
                    while (ldapSearchResults.hasMore())
                    {
                        //this can throw timeout and size exceeded exceptions
                        LdapEntry nextEntry = null;
                        try
                        {
                            nextEntry = ldapSearchResults.next();

                        }
                        catch (LdapReferralException e)
                        {
                            if (WTrace.TraceEnabled)
                            {
                                var sb = new StringBuilder();
                                // Collected only for tracing. The referral itself is skipped and
                                // the loop moves on to the next result.
                                foreach (string referral in e.getReferrals())
                                {
                                    sb.AppendFormat("\nFailed referral: {0}", referral);
                                }

                                WTrace.TraceVerbose("ldap", GetType(), "Got referral exception for referral(s).\n{0}",
                                                   sb);
                            }

                            // Referrals that fail to resolve are dropped silently from the result
                            // set.
                            continue;

                        }
                        catch (LdapException ex)
                        {
                            //timeout, size exceeded etc.
                            switch (ex.ResultCode)
                            {
                                // Time and size limit errors do not fail the search. The loop goes
                                // back to hasMore, so the caller gets whatever arrived before the
                                // limit hit.
                                case LdapException.TIME_LIMIT_EXCEEDED:
                                case LdapException.SIZE_LIMIT_EXCEEDED:
                                    continue;
                                default:
                                    // Any other LDAP error propagates. The finally block still
                                    // abandons the search first.
                                    throw;

                            }
                        }

                        // Past the catch blocks, nextEntry is always set, because every failure
                        // path either continues or rethrows.
                        LdapAttributeSet newEntryAttributes = nextEntry.getAttributeSet();
                        var propertiesCollection = new PropertyCollection(newEntryAttributes, propertiesToLoad);

                        //dont close the parent's connection here
                        var entry = new DirectoryEntry(SearchRoot.ConnectionOptions,
                            nextEntry.DN, 
                            propertiesCollection,
                            SearchRoot.Connection);
                        
                        var result = new DirectorySearchResult(entry);

                        searchResults.Add(result);
                        resultCount++;

                        // Stops at exactly maxResults when a positive cap is given. For example,
                        // with a cap of 1, FindOne stops after the first entry and never calls
                        // next() again.
                        if((0 < maxResults) && (maxResults == resultCount))
                            break;  //no more calls to next are going to be issued on LdapSearchResults!!
                    }
                   
                }
                finally
                {
                    // Abandon runs whether the loop ends normally, hits the cap, or throws. It
                    // tells the server to stop sending the rest of the results on the shared
                    // connection, which the search does not close.
                    SearchRoot.Connection.Abandon(ldapSearchResults);
                }
            }

            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(
                    "ldap search",
                    GetType(),
                    "{0} results from {1}. Filter: {2}",
                    searchResults.Count,
                    SearchRoot.Dn,
                    SearchFilter);
            }
            return searchResults;
        }

        /// <summary>
        /// Executes the search and returns only the first result found.
        /// </summary>
        /// <returns>A collection of the entries found in the directory search.</returns>
        public DirectorySearchResult FindOne()
        {
            // Reuses FindAll with a cap of 1, so at most one entry is fetched and the search is
            // abandoned right after it.
            var results = FindAll(1);
            if(0 < results.Count)
            {
                return results[0];
            }
            // Returns null, not an exception, when nothing matches or every result was skipped.
            return null;
        }

        #endregion
    }
}
