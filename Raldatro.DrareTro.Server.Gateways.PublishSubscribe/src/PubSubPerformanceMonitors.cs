/*
 * Wraps the operating system's performance counters for the publish-subscribe component under one
 * category named by CategoryName. InstallCounters removes any existing category and recreates it
 * from the counter definitions built in BuildPerformanceCounterCollection, while RemoveCounters
 * deletes it. At run time, code reaches the single Instance and calls GetPerformanceCounter with
 * one of the public name constants; the first request for a name creates a SafePerformanceCounter
 * and caches it, later requests reuse it. A static flag, cleared when creating the instance or
 * building the definitions fails, reports through UsePerformanceCounters whether counters should
 * be updated. Two static wrappers expose the high-resolution timer calls for measuring elapsed
 * time.
 */
using System;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe
{
    /// <summary>
    /// PerformanceCounter wrapper class for monitoring the Usage/Performance of the PubSub component.
    /// 
    /// Implemented as a Singleton, PubSubPerformanceMonitors exposes a variety of counters that monitor
    /// the usage/performance of Publish Subscribe system.  The counters can be used with Microsoft 
    /// Perfmon (PerformanceMonitor), any compatible performance monitoring tool, or queried from code.
    /// </summary>
    /// <seealso cref="">System.Diagnostics.PerformanceCounter</seealso>
    /// <seealso cref="">Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PubSubComponent</seealso>
    [Traceable(Raldatro.Trace.TraceLevel.Info)]
    public sealed class PubSubPerformanceMonitors
    {
        #region structs / API imports

        /// <summary>
        /// Imported from the Windows kernel, so these calls work only on Windows; the value is
        /// written through the ref argument.
        /// </summary>
        [ DllImport("Kernel32", SetLastError=true, CharSet=CharSet.Ansi)]
        private static extern short QueryPerformanceCounter(ref Int64 X);

        [ DllImport("Kernel32", SetLastError=true, CharSet=CharSet.Ansi)]
        private static extern short QueryPerformanceFrequency(ref Int64 X);
        #endregion structs / API imports
        
        #region Initialization
        /// <summary>
        /// Static and declared before Instance, so its initializer runs first and the constructor's
        /// false is not overwritten afterwards; if the order were swapped, the later initializer
        /// would reset the flag to true after a failed construction.
        /// </summary>
        private static bool _UsePerformanceCounters = true;

        /// <summary>
        /// Singleton Instance field, see Design Patterns (GOF)
        /// </summary>
        public readonly static PubSubPerformanceMonitors Instance = new PubSubPerformanceMonitors();

        /// <summary>
        /// Whether or not to update the performance counters.  May be false if there was an error
        /// creating the performance counters.
        /// </summary>
        public bool UsePerformanceCounters
        {
            // Reads the shared static flag, so it reflects failures from both the constructor and
            // BuildPerformanceCounterCollection.
            get { return _UsePerformanceCounters; }
        }

        /// <summary>
        /// Used to cache a HybridDictionary of performance counters, keyed by counter name
        /// </summary>
        private HybridDictionary _performanceCounterDictionary = new HybridDictionary();

        /// <summary>
        /// Default Constructor.  Initializes the Dictionary of cached Performance Counters 
        /// </summary>
        private PubSubPerformanceMonitors()
        {
            // Turns on the global switch on SafePerformanceCounter before anything else; any
            // exception here is caught so starting the component never fails because of counters.
            try
            {
                SafePerformanceCounter.PerformanceCountersEnabled = true;
                if (WTrace.TraceEnabled) WTrace.TraceVerbose("Initializing Publish Subscribe Performance Counters", this.GetType());
            }
            catch (System.PlatformNotSupportedException)
            {
                //NOTE: A handled exception because otherwise the attached application
                //      would probably try to shut-down the entire application.
                if (WTrace.TraceEnabled) WTrace.TraceInfo("Platform does not support Performance Counters. They will be disabled.", this.GetType());
                // Both the local flag and the global switch on SafePerformanceCounter are cleared,
                // so later counter objects are created disabled and callers can test
                // UsePerformanceCounters.
                _UsePerformanceCounters = false;
                SafePerformanceCounter.PerformanceCountersEnabled = false;
            }
            catch (Exception ex)
            {
                //NOTE: A handled exception because otherwise the attached application
                //      would probably try to shut-down the entire application.
                if (WTrace.TraceEnabled) WTrace.TraceError("Exception Creating Performance Counters: " + ex.ToString(), this.GetType());
                // Same result as the platform case, but for any other failure, which is also
                // traced as an error; the specific catch must come first because C# rejects a
                // specific catch placed after a general one.
                SafePerformanceCounter.PerformanceCountersEnabled = false;
                _UsePerformanceCounters = false;
            }
        }
        #endregion Initialization

        #region IDS/Constants
        /// <summary>
        /// Category used by install, removal and every counter returned by GetPerformanceCounter; a
        /// counter name passed there must match one of the names registered in
        /// BuildPerformanceCounterCollection.
        /// </summary>
        public const string CategoryName                            = "DrareTro.PublishSubscribe";

        #region Nodes Created Performance Counters
        private const string Nodes                                  = "Nodes";
        /// <summary>Performance Counter ID for 'Nodes Created' (the total nodes created since startup)
        public const string NodesCreatedCounter                     = "Nodes Created";

        /// <summary>Performance Counter ID for 'Nodes Created / Sec' 
        public const string NodesCreatedPerSecondCounter            = "Nodes Created / Sec";

        /// <summary>Performance Counter ID for 'Instant Nodes Created' 
        public const string InstantNodesCreatedCounter              = "Instant Nodes Created";

        /// <summary>Performance Counter ID for 'Instant Nodes Created / Sec'
        public const string InstantNodesCreatedPerSecondCounter     = "Instant Nodes Created / Sec";

        /// <summary>Performance Counter ID for 'Names Nodes Created'
        public const string NamedNodesCreatedCounter                = "Names Nodes Created";

        /// <summary>Performance Counter ID for 'Names Nodes Created / Sec' 
        public const string NamedNodesCreatedPerSecondCounter       = "Names Nodes Created / Sec";

        /// <summary>Performance Counter ID for 'Leaf Nodes Created'
        public const string LeafNodesCreatedCounter                 = "Leaf Nodes Created";

        /// <summary>Performance Counter ID for 'Leaf Nodes Created / Sec'
        public const string LeafNodesCreatedPerSecondCounter        = "Leaf Nodes Created / Sec";

        /// <summary>Performance Counter ID for 'Collection Nodes Created'
        public const string CollectionNodesCreatedCounter           = "Collection Nodes Created";

        /// <summary>Performance Counter ID for 'Collection Nodes Created / Sec'
        public const string CollectionNodesCreatedPerSecondCounter  = "Collection Nodes Created / Sec";
        #endregion Nodes Created Performance Counters
        
        #region Nodes Deleted Performance Counters
        /// <summary>Performance Counter ID for 'Nodes Deleted' (the total nodes deleted since startup)
        public const string NodesDeletedCounter                     = "Nodes Deleted";

        /// <summary>Performance Counter ID for 'Nodes Deleted / Sec' 
        public const string NodesDeletedPerSecondCounter            = "Nodes Deleted / Sec";
        #endregion Nodes Deleted Performance Counters

        #region Nodes Reconfigured Performance Counters
        /// <summary>Performance Counter ID for 'Nodes Reconfigured' (the total nodes reconfigured since startup)
        public const string NodesReconfiguredCounter                = "Nodes Reconfigured";

        /// <summary>Performance Counter ID for 'Nodes Reconfigured / Sec' 
        public const string NodesReconfiguredPerSecondCounter       = "Nodes Reconfigured / Sec";
        #endregion Nodes Reconfigured Performance Counters

        #region Node Items Published Performance Counters
        /// <summary>Performance Counter ID for 'Node Items Published' (the total node items published since startup)
        public const string ItemsPublishedCounter                   = "Node Items Published";

        /// <summary>Performance Counter ID for 'Node Items Published / Sec' 
        public const string ItemsPublishedPerSecondCounter          = "Node Items Published / Sec";
        #endregion Node Items Published Performance Counters
        
        #region Node Items Retracted Performance Counters
        /// <summary>Performance Counter ID for 'Node Items Retracted' (the total node items retracted since startup)
        public const string ItemsRetractedCounter                   = "Node Items Retracted";

        /// <summary>Performance Counter ID for 'Node Items Retracted / Sec' 
        public const string ItemsRetractedPerSecondCounter          = "Node Items Retracted / Sec";
        #endregion Node Items Retracted Performance Counters
        
        #region Notifications Sent Performance Counters
        /// <summary>Performance Counter ID for 'Total Notifications Sent' (the total Notification messages - payload and no payload - sent since startup)
        public const string TotalNotificationsSentCounter            = "Total Notifications Sent";

        /// <summary>Performance Counter ID for 'Total Notifications Sent / Sec' 
        public const string TotalNotificationsSentPerSecondCounter   = "Total Notifications Sent / Sec";

        /// <summary>Performance Counter ID for 'Notifications with Payload Sent' (the total Notification messages - with Payload - sent since startup)
        public const string NotificationsWithPayloadSentCounter      = "Notifications with Payload Sent";

        /// <summary>Performance Counter ID for 'Notifications with Payload Sent / Sec' 
        public const string NotificationsWithPayloadSentPerSecondCounter= "Notifications with Payload Sent / Sec";

        /// <summary>Performance Counter ID for 'Notifications without Payload Sent' (the total notification messages - no payload - sent since startup)
        public const string NotificationsWithoutPayloadSentCounter      = "Notifications without Payload Sent";

        /// <summary>Performance Counter ID for 'Notifications without Payload Sent / Sec' 
        public const string NotificationsWithoutPayloadSentPerSecondCounter= "Notifications without Payload Sent / Sec";

        #endregion Notifications Sent Performance Counters

        #region Node Content Size Performance Counters
        /// <summary>
        /// Paired counters: the first gathers the payload byte totals and the second counts the
        /// samples, and the pair displays their averaged ratio.
        /// </summary>
        public const string AveragePayloadNotificationSize          = "Average Payload Size (bytes)";
        public const string AveragePayloadNotificationSizeBase      = "Average Payload Size (bytes) Base";
        #endregion
        #endregion IDS/Constants
        
        #region Publicly Accessible properties/methods
        /// <summary>
        /// Uninstalls the performance counters
        /// 
        /// NOTE: The framework will not let you delete a performance category 
        ///       if the category is 'in-use', ie going through and deleting
        ///       each counter may or may not succeed depending on whether 
        ///       any of the existing counters are loaded into memory
        /// </summary>
        public static void RemoveCounters()
        {
            // Any exception from the existence check or the delete is swallowed, so a call that
            // cannot remove the category leaves it in place and returns normally.
            try
            {
                // Deleting is tried only when the category exists.
                if (PerformanceCounterCategory.Exists(PubSubPerformanceMonitors.CategoryName))
                {
                    PerformanceCounterCategory.Delete(PubSubPerformanceMonitors.CategoryName);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the performance counters in the OS
        /// </summary>
        public static void InstallCounters()
        {
            // Exceptions from building, removing or creating are all swallowed, so install returns
            // normally even when no category was created.
            try
            {
                // The definitions are built before the old category is removed; the old category
                // is then deleted so the new one is registered with exactly this set of counters.
                CounterCreationDataCollection col = BuildPerformanceCounterCollection();
                PubSubPerformanceMonitors.RemoveCounters();

                // The description text is stored with the category in the operating system.
                SafePerformanceCounter.CreateCategory(PubSubPerformanceMonitors.CategoryName, 
                                                  "Performance Counters for Raldatro's DrareTro Server Publish Subscribe Extension", 
                                                  col);
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Retrieves the specified counter.  If it is not initialized, it is first created, stored in the cache Dictionary and returned
        /// </summary>
        /// <param name="Name">The name of the requested performance counter</param>
        /// <returns>A SafePerformanceCounter</returns>
        public SafePerformanceCounter GetPerformanceCounter(string Name)
        {
            // The returned object is the one held in the cache, so all callers asking for the same
            // name share a single counter instance.
            SafePerformanceCounter performanceCounter = null;
            // Names are compared as dictionary keys; the first request for a name falls through to
            // create and store a counter, every later request returns the stored one.
            if (_performanceCounterDictionary.Contains(Name))
            {
                performanceCounter = (SafePerformanceCounter) _performanceCounterDictionary[Name];
            }
            else
            {
                // Created against CategoryName with the given name.
                performanceCounter = new SafePerformanceCounter(
                    PubSubPerformanceMonitors.CategoryName,
                    Name);
                // Stored under the same name used for the lookup, so the next call takes the
                // cached branch.
                _performanceCounterDictionary[Name] = performanceCounter;
            }
        	return performanceCounter;
        }

        #endregion Publicly Accessible properties/methods
        
        #region Private Instance methods
        /// <summary>
        /// Builds a collection of performance counters to create in the OS.
        /// </summary>
        private static CounterCreationDataCollection BuildPerformanceCounterCollection()
        {
            // Any exception while building the definitions is traced, clears the static flag and
            // makes the method return null.
            try
            {
                #region Create Counters
                // Nodes Created section
                CounterCreationData nodesCreated                = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.NodesCreatedCounter, 
                                                                                        "Total Number of Nodes (Leaf and Collection) created since startup", 
                                                                                        PerformanceCounterType.NumberOfItems32);

                // The per-second definitions use RateOfCountsPerSecond32, which shows the change
                // in the raw count divided by the elapsed seconds between two samples: a count
                // going from 10 to 40 over 2 seconds shows 15.
                CounterCreationData nodesCreatedPerSecond       = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.NodesCreatedPerSecondCounter, 
                                                                                        "Number of Nodes (Leaf and Collection) created per second", 
                                                                                        PerformanceCounterType.RateOfCountsPerSecond32);

                // Each statistic comes as a pair: a NumberOfItems32 counter showing the raw
                // running total, plus a matching per-second rate counter.
                CounterCreationData instantNodesCreated         = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.InstantNodesCreatedCounter, 
                                                                                        "Number of Instant Nodes created since startup", 
                                                                                        PerformanceCounterType.NumberOfItems32);

                CounterCreationData instantNodesCreatedPerSecond= new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.InstantNodesCreatedPerSecondCounter, 
                                                                                        "Number of Instant Nodes created per second", 
                                                                                        PerformanceCounterType.RateOfCountsPerSecond32);

                CounterCreationData namedNodesCreated           = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.NamedNodesCreatedCounter, 
                                                                                        "Number of Named Nodes created since startup", 
                                                                                        PerformanceCounterType.NumberOfItems32);

                CounterCreationData namedNodesCreatedPerSecond  = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.NamedNodesCreatedPerSecondCounter, 
                                                                                        "Number of Named Nodes created per second", 
                                                                                        PerformanceCounterType.RateOfCountsPerSecond32);

                CounterCreationData leafNodesCreated            = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.LeafNodesCreatedCounter, 
                                                                                        "Number of Leaf Nodes created since startup", 
                                                                                        PerformanceCounterType.NumberOfItems32);

                CounterCreationData leafNodesCreatedPerSecond   = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.LeafNodesCreatedPerSecondCounter, 
                                                                                        "Number of Leaf Nodes created per second", 
                                                                                        PerformanceCounterType.RateOfCountsPerSecond32);

                CounterCreationData collectionNodesCreated      = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.CollectionNodesCreatedCounter, 
                                                                                        "Number of Collection Nodes created since startup", 
                                                                                        PerformanceCounterType.NumberOfItems32);

                CounterCreationData collectionNodesCreatedPerSecond= new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.CollectionNodesCreatedPerSecondCounter, 
                                                                                        "Number of Collection Nodes created per second", 
                                                                                        PerformanceCounterType.RateOfCountsPerSecond32);

                // Deletion, reconfiguration, publish and retraction counters follow the same
                // total-plus-rate pattern as node creation.
                CounterCreationData nodesDeleted                = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.NodesDeletedCounter, 
                                                                                        "Number of Nodes deleted since startup", 
                                                                                        PerformanceCounterType.NumberOfItems32);

                CounterCreationData nodesDeletedPerSecond       = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.NodesDeletedPerSecondCounter, 
                                                                                        "Number of Nodes deleted per second", 
                                                                                        PerformanceCounterType.RateOfCountsPerSecond32);

                CounterCreationData nodesReconfigured           = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.NodesReconfiguredCounter, 
                                                                                        "Number of Nodes reconfigured since startup", 
                                                                                        PerformanceCounterType.NumberOfItems32);

                CounterCreationData nodesReconfiguredPerSecond  = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.NodesReconfiguredPerSecondCounter, 
                                                                                        "Number of Nodes reconfigured per second", 
                                                                                        PerformanceCounterType.RateOfCountsPerSecond32);

                CounterCreationData nodeItemsPublished          = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.ItemsPublishedCounter, 
                                                                                        "Number of items published since startup", 
                                                                                        PerformanceCounterType.NumberOfItems32);

                CounterCreationData nodeItemsPublishedPerSecond = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.ItemsPublishedPerSecondCounter, 
                                                                                        "Number of items published per second", 
                                                                                        PerformanceCounterType.RateOfCountsPerSecond32);

                CounterCreationData nodeItemsRetracted          = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.ItemsRetractedCounter, 
                                                                                        "Number of items Retracted since startup", 
                                                                                        PerformanceCounterType.NumberOfItems32);

                CounterCreationData nodeItemsRetractedPerSecond = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.ItemsRetractedPerSecondCounter, 
                                                                                        "Number of items Retracted per second", 
                                                                                        PerformanceCounterType.RateOfCountsPerSecond32);

                //NOTIFICATION
                CounterCreationData totalNotificationsSent      = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.TotalNotificationsSentCounter, 
                                                                                        "Total Notifications (event and payhload) sent since startup", 
                                                                                        PerformanceCounterType.NumberOfItems32);

                // The total notification counters pair with the separate with-payload and
                // without-payload counters that follow.
                CounterCreationData totalNotificationsSentPerSecond    = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.TotalNotificationsSentPerSecondCounter, 
                                                                                        "Notifications (event and payload) sent per second", 
                                                                                        PerformanceCounterType.RateOfCountsPerSecond32);
                CounterCreationData notificationsWithPayloadSent      = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.NotificationsWithPayloadSentCounter, 
                                                                                        "Notifications with Payload sent since startup", 
                                                                                        PerformanceCounterType.NumberOfItems32);

                CounterCreationData notificationsWithPayloadSentPerSecond    = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.NotificationsWithPayloadSentPerSecondCounter, 
                                                                                        "Notifications with Payload sent per second", 
                                                                                        PerformanceCounterType.RateOfCountsPerSecond32);

                CounterCreationData notificationsWithoutPayloadSent      = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.NotificationsWithoutPayloadSentCounter, 
                                                                                        "Notification Events sent since startup", 
                                                                                        PerformanceCounterType.NumberOfItems32);

                CounterCreationData notificationsWithoutPayloadSentPerSecond    = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.NotificationsWithoutPayloadSentPerSecondCounter, 
                                                                                        "Notification Events sent per second", 
                                                                                        PerformanceCounterType.RateOfCountsPerSecond32);

                // AverageCount64 shows the change in the summed value divided by the change in its
                // base counter: if payload bytes grow by 3000 while the base grows by 3 in one
                // interval, the counter shows 1000.
                CounterCreationData avgPayloadSize              = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.AveragePayloadNotificationSize, 
                                                                                        "Average size (in bytes) of a published node payload", 
                                                                                        PerformanceCounterType.AverageCount64);

                // AverageBase supplies the sample count for the average counter above and has no
                // meaning on its own.
                CounterCreationData avgPayloadSizeBase          = new CounterCreationData(
                                                                                        PubSubPerformanceMonitors.AveragePayloadNotificationSizeBase, 
                                                                                        "Payload Size Base", 
                                                                                        PerformanceCounterType.AverageBase);
                #endregion Create Counters

                #region Add counters to collection

                // Every counter created above is added here, so each exists in the installed category.
                CounterCreationDataCollection collection        = new CounterCreationDataCollection();

                // Each total is added immediately before its per-second counterpart, matching the
                // order in which they were defined.
                collection.Add(nodesCreated);
                collection.Add(nodesCreatedPerSecond);
                collection.Add(instantNodesCreated);
                collection.Add(instantNodesCreatedPerSecond);
                collection.Add(namedNodesCreated);
                collection.Add(namedNodesCreatedPerSecond);
                collection.Add(leafNodesCreated);
                collection.Add(leafNodesCreatedPerSecond);
                collection.Add(collectionNodesCreated);
                collection.Add(collectionNodesCreatedPerSecond);
                collection.Add(nodesDeleted);
                collection.Add(nodesDeletedPerSecond);
                collection.Add(nodesReconfigured);
                collection.Add(nodesReconfiguredPerSecond);
                collection.Add(nodeItemsPublished);
                collection.Add(nodeItemsPublishedPerSecond);
                collection.Add(nodeItemsRetracted);
                collection.Add(nodeItemsRetractedPerSecond);
                collection.Add(totalNotificationsSent);
                collection.Add(totalNotificationsSentPerSecond);
                collection.Add(notificationsWithPayloadSent);
                collection.Add(notificationsWithPayloadSentPerSecond);
                collection.Add(notificationsWithoutPayloadSent);
                collection.Add(notificationsWithoutPayloadSentPerSecond);
                // The base counter must come immediately after its AverageCount64 counter in the
                // collection, or the average cannot be computed; keep these two adjacent and in
                // this order.
                collection.Add(avgPayloadSize);
                collection.Add(avgPayloadSizeBase);
                // Returned to InstallCounters, which passes it to CreateCategory.
                return collection;
                #endregion Add counters to collection 

            }
            catch(Exception ex)
            {
                if (WTrace.TraceEnabled) WTrace.TraceError("Exception Retrieving Performance Counter: " + ex.ToString(), typeof(PubSubPerformanceMonitors));
                _UsePerformanceCounters = false;
            }

            // Reached only after the catch above, so a null result always means the flag has been
            // cleared.
            return null;
        }
        #endregion Private Instance methods

        #region Public Static API Wrappers		
        /// <summary>
        /// Static Wrapper of API call: 'QueryPerformanceCounter'
        /// </summary>
        public static Int64 QueryPerformanceCounter()
        {
            // Starts at zero and holds the current tick count after the call; the difference
            // between two readings divided by QueryPerformanceCounterFrequency gives seconds, so a
            // difference of 2,500,000 at a frequency of 10,000,000 is 0.25 seconds.
            Int64 x = 0;
            PubSubPerformanceMonitors.QueryPerformanceCounter(ref x);
            return x;
        }

        /// <summary>
        /// Static Wrapper of API Call: 'QueryPerformanceFrequency'
        /// </summary>
        public static Int64 QueryPerformanceCounterFrequency()
        {
            // Holds the number of ticks per second after the call, the divisor for turning counter
            // differences into time.
            Int64 x = 0;
            PubSubPerformanceMonitors.QueryPerformanceFrequency(ref x);
            return x;
        }
        #endregion Public Static API Wrappers		

    }
}
