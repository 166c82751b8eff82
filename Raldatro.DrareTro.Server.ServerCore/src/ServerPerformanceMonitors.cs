/*
 * Publishes the server's Windows performance counters, all under one category. A single shared
 * instance is built when the type is first used. It switches on the SafePerformanceCounter wrapper
 * and, if that throws, turns counters off for the process. GetPerformanceCounter creates one
 * wrapper per counter name the first time that name is asked for and reuses it afterwards.
 * InstallCounters builds the counter definitions, deletes any existing category and creates it
 * again, while RemoveCounters only deletes it. Two static helpers read the high-resolution timer
 * tick count and its frequency through Kernel32.
 */
using Raldatro.DrareTro.Base;
using Raldatro.Trace;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace Raldatro.DrareTro.Server.ServerCore {
  [Traceable(Raldatro.Trace.TraceLevel.Verbose)]
  public sealed class ServerPerformanceMonitors {

    #region Singleton Pattern
    /// <summary>
    /// Static field initializers run in textual order, so this flag is set to true before Instance
    /// is constructed. If the lines were swapped, a constructor that cleared the flag would have it
    /// reset to true afterwards. The constructor and BuildPerformanceCounterCollection are the only
    /// places that clear it.
    /// </summary>
    private static bool _UsePerformanceCounters = true;
    /// <summary>
    /// Created by the static initializer, so the private constructor runs once per AppDomain.
    /// </summary>
    public static readonly ServerPerformanceMonitors Instance = new ServerPerformanceMonitors();
    /// <summary>
    /// Reads the static flag, so the answer describes the whole process rather than this instance.
    /// </summary>
    public bool UsePerformanceCounters {
      get { return ServerPerformanceMonitors._UsePerformanceCounters; }
    }

    /// <summary>
    /// Maps a counter name to its SafePerformanceCounter wrapper. The parameterless
    /// HybridDictionary compares keys case-sensitively, so "Database Hits" and "database hits"
    /// would get separate wrappers.
    /// </summary>
    private HybridDictionary _performanceCounterDictionary = new HybridDictionary();

    private ServerPerformanceMonitors() {

      // Nothing creates counters here; only the wrapper's global switch is set, and every failure
      // leaves both the wrapper switch and the local flag off.
      try {
        SafePerformanceCounter.PerformanceCountersEnabled = true;
        if (WTrace.TraceEnabled) {
          WTrace.TraceVerbose("Creating Server Core Performance Counters", GetType());
        }

      } catch (PlatformNotSupportedException) {
        // A PlatformNotSupportedException is logged at info level. Any other exception is logged
        // as an error further down, but both paths disable counters the same way.
        if (WTrace.TraceEnabled) {
          WTrace.TraceInfo("Platform does not support Performance Counters. They will be disabled.", GetType());
        }
        _UsePerformanceCounters = false;
        SafePerformanceCounter.PerformanceCountersEnabled = false;

      } catch (Exception exp) {
        if (WTrace.TraceEnabled) {
          WTrace.TraceError("Exception Creating Performance Counters: " + exp.ToString(), GetType());
        }
        SafePerformanceCounter.PerformanceCountersEnabled = false;
        _UsePerformanceCounters = false;
      }
    }
    #endregion
    #region PerfCounters
    /// <summary>
    /// InstallCounters, RemoveCounters and GetPerformanceCounter all key on this category name.
    /// Renaming it leaves any previously installed category behind.
    /// </summary>
    public const string CategoryName = "DrareTro.Server";
    /// <summary>
    /// These constants serve both as counter names at install time and as keys for
    /// GetPerformanceCounter. A renamed constant only takes effect after the category is
    /// reinstalled.
    /// </summary>
    public const string XMPPConnections = "XMPP Connections";
    public const string XMPPConnectionsPerSecond = "XMPP Connections / Sec";
    public const string XMPPConnectionsRefusedPerSecond = "XMPP Connections Refused / Sec";

    public const string RegistrationsSuccess = "Successful Account Creations";
    public const string RegistrationsPerSecond = "Account Creations / Sec";
    public const string RegistrationsFailures = "Account Creation Failures";
    public const string RegistrationsFailuresPerSecond = "Account Creation Failures / Sec";

    public const string LoginSuccess = "Successful Logins";
    public const string LoginSuccessPerSecond = "Successful Logins / Sec";
    public const string LoginFailed = "Failed Logins";
    public const string LoginFailedPerSecond = "Failed Logins / Sec";

    public const string MessagesSent = "Messages Sent";
    public const string MessagesSentPerSecond = "Messages Sent / Sec";
    public const string MessagesReceived = "Messages Received";
    public const string MessagesReceivedPerSecond = "Messages Received / Sec";

    /// <summary>
    /// The peak entries are plain NumberOfItems32 values, so whatever code writes them must keep
    /// the maximum itself.
    /// </summary>
    public const string QueueDepth = "Packet Queue Depth";
    public const string QueueDepthPeak = "Packet Queue Depth Peak";
    public const string SimultaneousPackets = "Simultaneous Packets Being Processed (Instantaneous)";
    public const string SimultaneousPacketsPeak = "Simultaneous Packets Being Processed (Peak)";
    public const string PacketsPerSecond = "Packets Processed / Sec";

    public const string AvailableWorkerThreads = "Available Worker Threads";
    public const string AvailableIOCPThreads = "Available Completion Port Threads";
    public const string ManagedRosterCacheCount = "Managed Rosters In cache";
    public const string ManagedRosterRendersPerSecond = "Managed Roster Renders / Sec";
    /// <summary>
    /// Each latency counter has a matching "Base" counter that holds the number of timed operations
    /// and divides the accumulated time.
    /// </summary>
    public const string ManagedRosterRenderingLatency = "Average Managed Roster Latency";
    public const string ManagedRosterRenderingLatencyBase = "Average Managed Roster Latency Base";
    public const string ManagedRosterRenderSubscriptionListPerSecond = "Managed Presence Subscription Renders / Sec";
    public const string ManagedRosterRenderSubscriptionLatency = "Managed Presence Latency";
    public const string ManagedRosterRenderSubscriptionLatencyBase = "Managed Presence Latency Base";

    public const string DatabaseHits = "Database Hits";
    public const string DatabaseHitsPerSecond = "Database Hits / Sec";
    public const string DatabaseQueryTime = "Average Database Latency";
    public const string DatabaseQueryTimeBase = "Average Database Latency Base";

    /// <summary>
    /// Repeated calls with the same name return the same wrapper object. The name is not checked
    /// against the constants above, so any string produces and caches a wrapper for this category.
    /// </summary>
    public SafePerformanceCounter GetPerformanceCounter(string name) {
      SafePerformanceCounter spc = null;
      // Contains and the indexer are two separate lookups; the new wrapper is stored only on the
      // miss path.
      if (_performanceCounterDictionary.Contains(name)) {
        spc = (SafePerformanceCounter)_performanceCounterDictionary[name];
      } else {
        spc = new SafePerformanceCounter(CategoryName, name);
        _performanceCounterDictionary[name] = spc;
      }
      return spc;
    }
    /// <summary>
    /// Removes the performance counters for this console
    /// </summary>
    public static void RemoveCounters() {
      // Every exception is swallowed, so callers cannot tell whether the category was deleted.
      try {
        // Checking first avoids asking to delete a category that is not registered.
        if (PerformanceCounterCategory.Exists(ServerPerformanceMonitors.CategoryName)) {
          PerformanceCounterCategory.Delete(ServerPerformanceMonitors.CategoryName);
        }
      } catch (Exception) { }
    }

    /// <summary>
    /// Installs the performance counters for this console
    /// </summary>
    public static void InstallCounters() {
      // Deleting before creating means a reinstall always replaces the old definitions with the
      // current list. Any failure, including a null collection from the builder, ends silently
      // with no category created.
      try {
        //build collection
        CounterCreationDataCollection counters = BuildPerformanceCounterCollection();

        //make sure we don't double-create counters
        RemoveCounters();

        //do the creation
        SafePerformanceCounter.CreateCategory(ServerPerformanceMonitors.CategoryName, "Performance Counters for Raldatro's DrareTro Server", counters);

      } catch (Exception) {
      }
    }



    /// <summary>
    /// Construct the performance counters
    /// </summary>
    private static CounterCreationDataCollection BuildPerformanceCounterCollection() {
      // Builds 33 definitions and returns them in one collection; any exception clears the usage
      // flag and leads to the null return below.
      try {
        // A NumberOfItems32 counter shows the raw value written to it. A RateOfCountsPerSecond32
        // counter shows the change in its count between two samples divided by the seconds between
        // them, so a rise of 50 over 10 seconds reads as 5 per second.
        CounterCreationData connections = new CounterCreationData(XMPPConnections, "Number of Connected XMPP Streams", PerformanceCounterType.NumberOfItems32);
        CounterCreationData connectionsPerSecond = new CounterCreationData(XMPPConnectionsPerSecond, "Number of XMPP Connections Streams  Negotiated / Sec", PerformanceCounterType.RateOfCountsPerSecond32);
        CounterCreationData connectionsRefusedPerSecond = new CounterCreationData(XMPPConnectionsRefusedPerSecond, "Number of XMPP Connection Streams Refused / Sec", PerformanceCounterType.RateOfCountsPerSecond32);

        CounterCreationData registrations = new CounterCreationData(RegistrationsSuccess, "Account Registrations", PerformanceCounterType.NumberOfItems32);
        CounterCreationData registrationsPerSecond = new CounterCreationData(RegistrationsPerSecond, "Account Registrations / Sec", PerformanceCounterType.RateOfCountsPerSecond32);
        CounterCreationData registrationsFailures = new CounterCreationData(RegistrationsFailures, "Account Registration Failures", PerformanceCounterType.NumberOfItems32);
        CounterCreationData registrationsFailuresPerSecond = new CounterCreationData(RegistrationsFailuresPerSecond, "Account Registration Failures / Sec", PerformanceCounterType.RateOfCountsPerSecond32);

        CounterCreationData logins = new CounterCreationData(LoginSuccess, "Number of Successful Logins", PerformanceCounterType.NumberOfItems32);
        CounterCreationData loginsPerSecond = new CounterCreationData(LoginSuccessPerSecond, "Number of Successful Logins / Sec", PerformanceCounterType.RateOfCountsPerSecond32);
        CounterCreationData loginFailed = new CounterCreationData(LoginFailed, "Number of Failed Logins", PerformanceCounterType.NumberOfItems32);
        CounterCreationData loginFailedPerSecond = new CounterCreationData(LoginFailedPerSecond, "Number of Failed Logins / Sec", PerformanceCounterType.RateOfCountsPerSecond32);

        CounterCreationData messagesSent = new CounterCreationData(MessagesSent, "Number of Messages Sent", PerformanceCounterType.NumberOfItems32);
        CounterCreationData messagesSentPerSecond = new CounterCreationData(MessagesSentPerSecond, "Number of Messages Sent / Sec", PerformanceCounterType.RateOfCountsPerSecond32);
        CounterCreationData messagesReceived = new CounterCreationData(MessagesReceived, "Number of Messages Received", PerformanceCounterType.NumberOfItems32);
        CounterCreationData messagesReceivedPerSecond = new CounterCreationData(MessagesReceivedPerSecond, "Number of Messages Received / Sec", PerformanceCounterType.RateOfCountsPerSecond32);

        CounterCreationData queueDepth = new CounterCreationData(QueueDepth, "Number of Packets in the 'To Be Processed' Server Queue", PerformanceCounterType.NumberOfItems32);
        CounterCreationData queueDepthPeak = new CounterCreationData(QueueDepthPeak, "Peak Number of Packets in the 'To Be Processed' Server Queue", PerformanceCounterType.NumberOfItems32);
        CounterCreationData simultaneousPackets = new CounterCreationData(SimultaneousPackets, "Number of Packets Simultaneously Processed", PerformanceCounterType.NumberOfItems32);
        CounterCreationData simultaneousPacketsPeak = new CounterCreationData(SimultaneousPacketsPeak, "Simultaneous Packet Processing Peak", PerformanceCounterType.NumberOfItems32);
        CounterCreationData packetsPerSecond = new CounterCreationData(PacketsPerSecond, "Number of Packets Processed / Sec", PerformanceCounterType.RateOfCountsPerSecond32);

        CounterCreationData availWorkerThreads = new CounterCreationData(AvailableWorkerThreads, "Number of Available Worker Threads in the AppDomain Thread Pool", PerformanceCounterType.NumberOfItems32);
        CounterCreationData availIOThreads = new CounterCreationData(AvailableIOCPThreads, "Number of Available Completion Port Threads in the AppDomain Thread Pool", PerformanceCounterType.NumberOfItems32);


        CounterCreationData managedRosterCacheSize = new CounterCreationData(ManagedRosterCacheCount, "Number of Managed Rosters in cache", PerformanceCounterType.NumberOfItems32);
        CounterCreationData managedRosterCacheRenderedPerSecond = new CounterCreationData(ManagedRosterRendersPerSecond, "Number of Managed Rosters rendered to Roster Items per second", PerformanceCounterType.RateOfCountsPerSecond32);
        // An AverageTimer32 counter divides the elapsed ticks by the timer frequency and then by
        // the change in its base counter. For example, 300,000 ticks at 1,000,000 ticks per second
        // spread over 3 operations gives 0.1 seconds.
        CounterCreationData rosterRenderTime = new CounterCreationData(ManagedRosterRenderingLatency, "Average length of time taken to render a Managed Roster", PerformanceCounterType.AverageTimer32);
        CounterCreationData rosterRenderTimeBase = new CounterCreationData(ManagedRosterRenderingLatencyBase, "Average rendering base", PerformanceCounterType.AverageBase);

        CounterCreationData presenceSubscriptionRenderSecond = new CounterCreationData(ManagedRosterRenderSubscriptionListPerSecond, "Number of Managed Presence Subscription Renders.", PerformanceCounterType.RateOfCountsPerSecond32);
        CounterCreationData presenceSubscriptionRenderTime = new CounterCreationData(ManagedRosterRenderSubscriptionLatency, "Average length of time taken to render a Managed presence Subscription Set", PerformanceCounterType.AverageTimer32);
        CounterCreationData presenceSubscriptionRenderBase = new CounterCreationData(ManagedRosterRenderSubscriptionLatencyBase, "Average presence rendering base", PerformanceCounterType.AverageBase);


        CounterCreationData dbHits = new CounterCreationData(DatabaseHits, "Number of database hits", PerformanceCounterType.NumberOfItems32);
        CounterCreationData dbHitsPerSecond = new CounterCreationData(DatabaseHitsPerSecond, "Number of database hits per second", PerformanceCounterType.RateOfCountsPerSecond32);
        CounterCreationData dbQueryTime = new CounterCreationData(DatabaseQueryTime, "Length of time waiting on the database", PerformanceCounterType.AverageTimer32);
        CounterCreationData dbQueryTimeBase = new CounterCreationData(DatabaseQueryTimeBase, "Length of time waiting on the database base", PerformanceCounterType.AverageBase);


        // Each AverageBase entry sits directly after its AverageTimer32 entry, because Windows
        // pairs a base counter with the counter immediately before it. Reordering these lines
        // breaks the latency averages.
        return new CounterCreationDataCollection {  
          connections, connectionsPerSecond, connectionsRefusedPerSecond, 
          registrations, registrationsPerSecond, registrationsFailures, registrationsFailuresPerSecond,
          logins, loginsPerSecond, loginFailed, loginFailedPerSecond,
          messagesSent, messagesSentPerSecond, messagesReceived, messagesReceivedPerSecond,
          queueDepth, queueDepthPeak, simultaneousPackets, simultaneousPacketsPeak, packetsPerSecond,
          availWorkerThreads, availIOThreads,
          managedRosterCacheSize, 
          managedRosterCacheRenderedPerSecond,
          rosterRenderTime,
          rosterRenderTimeBase,
          presenceSubscriptionRenderSecond, presenceSubscriptionRenderTime, presenceSubscriptionRenderBase,
          dbHits,
          dbHitsPerSecond,
          dbQueryTime,
          dbQueryTimeBase
        };
      } catch (Exception) {
        // Only the local flag changes here; SafePerformanceCounter.PerformanceCountersEnabled
        // keeps its current value.
        _UsePerformanceCounters = false;
      }
      // Reached only through the catch block, since the try block always returns the collection.
      return null;
    }
    #endregion
    #region Performance Counter Functions
    /// <summary>
    /// These native imports bind to Kernel32 and therefore only resolve on Windows.
    /// </summary>
    [DllImport("Kernel32", SetLastError = true)]
    static extern short QueryPerformanceCounter(ref long X);

    [DllImport("Kernel32", SetLastError = true)]
    static extern short QueryPerformanceFrequency(ref long X);

    /// <summary>
    /// Returns the current high-resolution tick count. The native success value is stored in res
    /// but never examined, so the caller receives whatever curcount holds after the call, starting
    /// from 0.
    /// </summary>
    public static long QueryPerformanceCounter() {
      Int64 curcount = 0;
      short res = QueryPerformanceCounter(ref curcount);
      return curcount;

    }
    /// <summary>
    /// Returns ticks per second. Dividing the difference between two tick readings by this value
    /// gives elapsed seconds, so 5,000,000 ticks at 10,000,000 per second is 0.5 seconds.
    /// </summary>
    public static long QueryPerformanceCounterFrequency() {
      Int64 curcount = 0;
      short res = QueryPerformanceFrequency(ref curcount);
      return curcount;

    }
    #endregion
  }
}
