using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Raldatro.Trace;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.Server.Multicast.Instrumentation
{
    /// <summary>
    /// <para>Performance Counter Manager for the Multicast Extension. For this extension, almost all
    /// Performance counters are always incrementing</para>
    /// </summary>
    [global::Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Verbose)]
    public sealed class ExtensionCounters
    {
        #region Constants
        /// <summary>
        /// Cleared when initialization or building the counter collection fails; it is static, so
        /// the change applies to the whole process.
        /// </summary>
        static bool _UsePerformanceCounters = true;    /// <value>
        /// <c>Nodes:</c> Current Nodes created.
        /// </value>
        private const string Nodes = "Nodes";
        /// <value>
        /// <para><c>Friendly Name:</c> Total Multicast Messages Received</para>
        /// <para><c>Description:</c> Any type of message packet received that was to be multicast.</para>
        /// </value>
        public const string MulticastMessagesReceived = "Multicast Messages Received";
        /// <value>
        /// <para><c>Friendly Name:</c> Total Multicast Messages Sent</para>
        /// </value>
        public const string MulticastMessagesSent = "Multicast Messages Sent";
        /// <value>
        /// <para><c>Friendly Name:</c> Multicast Messages Received per Second</para>
        /// </value>
        public const string MulticastMessagesReceivedPerSecond = "Multicast Messages Received per Second";
        /// <value>
        /// <para><c>Friendly Name:</c> Multicast Messages Sent per Second</para>
        /// </value>
        public const string MulticastMessagesSentPerSecond = "Multicast Messages Sent per Second";
        /// <value>
        /// <para><c>Friendly Name:</c> Total Multicast Presence Recieved</para>
        /// </value>
        public const string MulticastPresenceStanzasReceived = "Multicast Presence Stanzas Received";
        /// <value>
        /// <para><c>Friendly Name:</c> Total Multicast Presence Sent</para>
        /// </value>
        public const string MulticastPresenceStanzasSent = "Multicast Presence Stanzas Sent";
        /// <value>
        /// <para><c>Friendly Name:</c> Multicast Presence Stanzas Received per Second</para>
        /// </value>
        public const string MulticastPresenceStanzasReceivedPerSecond = "Multicast Presence Stanzas Received per Second";
        /// <value>
        /// <para><c>Friendly Name:</c> Multicast Presence Stanzas Sent per Second</para>
        /// </value>
        public const string MulticastPresenceStanzasSentPerSecond = "Multicast Presence Stanzas Sent per Second";
        /// <summary>
        /// Name of the performance category/object. Must be unique!
        /// </summary>
        public const string CategoryName = "Server.Multicast";
        #endregion

        #region Imported Methods
        /// <summary>
        /// P/Invoke for the Windows API Performance counter method.
        /// </summary>
        /// <param name="x">Returned performance counter value.</param>
        [DllImport("Kernel32", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern short QueryPerformanceCounter(ref long x);
        /// <summary>
        /// P/Invoke for the Windows API Performance counter frequency method.
        /// </summary>
        /// <param name="x">Returned performance counter frequency.</param>
        [DllImport("Kernel32", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern short QueryPerformanceFrequency(ref long x);
        #endregion

        /// <value>
        /// <c>UsePerformanceCounters</c> is a read-only property that is a flag for 
        /// whether or not performance counters should be used.
        /// </value>		
        public bool UsePerformanceCounters
        {
            get
            {
                return _UsePerformanceCounters;
            }
        }

        /// <summary>
        /// List containing performance counters. Used to
        /// return a correctly configured performance counter for
        /// if the counter is not correctly configured.
        /// </summary>
        private System.Collections.Specialized.HybridDictionary _performanceCounterDictionary = new HybridDictionary();

        /// <summary>
        /// Static instance of the server counters.
        /// </summary>
        public static readonly ExtensionCounters Instance = new ExtensionCounters();

        /// <summary>
        /// <para>Constructs a new instance of ExtensionCounters. This object then provides
        /// services to set, increment, get, etc the Performance counters that are required</para>
        /// </summary>
        private ExtensionCounters()
        {
            try
            {
                // Make sure performance counters are enabled
                SafePerformanceCounter.PerformanceCountersEnabled = true;
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose("Initializing Multicast Performance Counters", GetType());
                }

            }
            catch (PlatformNotSupportedException)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceInfo("Platform does not support Performance Counters. They will be disabled.", GetType());
                }
                // Counters are turned off rather than failing, so the handlers can keep calling
                // Increment on platforms without counter support.
                _UsePerformanceCounters = false;
                SafePerformanceCounter.PerformanceCountersEnabled = false;
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError("Exception Creating Performance Counters: " + e.ToString(), GetType());
                }
                SafePerformanceCounter.PerformanceCountersEnabled = false;
                _UsePerformanceCounters = false;
            }
        }

        #region Public Methods

        /// <summary>
        /// Removes the Multicast Extension Performance Counter Object/Category.
        /// </summary>
        public static void RemoveCounters()
        {
            try
            {
                // Any failure during delete is swallowed, so a missing category or insufficient
                // rights never stops the caller.
                if (PerformanceCounterCategory.Exists(CategoryName))
                {
                    PerformanceCounterCategory.Delete(CategoryName);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Installs the Multicast Extension Performance Counter Object/Category.
        /// </summary>
        public static void InstallCounters()
        {
            try
            {
                // The collection is built before removing the old category, so a failure while
                // building leaves the existing category in place.
                CounterCreationDataCollection collection = BuildPerformanceCounterCollection();

                // The category is deleted and recreated on every install; counter values and
                // definitions from the old category are lost.
                RemoveCounters();
                // Exceptions are swallowed here too, so a failed install shows up only as counters
                // that do not exist.
                SafePerformanceCounter.CreateCategory(CategoryName, "Performance Counters for Raldatro's DrareTro Server Multicast Extension", collection);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Gets a safe object for referencing a particular preformance counter by name.
        /// </summary>
        /// <param name="name">Friendly name of the performance counter. List at the top of this class.</param>
        /// <returns>Safe performance counter object.</returns>
        public SafePerformanceCounter GetCounter(string name)
        {
            SafePerformanceCounter retVal = null;
            // Not locked; concurrent first calls with one name may each create a counter, and the
            // last write into the dictionary wins.
            if (_performanceCounterDictionary.Contains(name))
            {
                retVal = (SafePerformanceCounter)_performanceCounterDictionary[name];
            }
            else
            {
                // A name that is not in the installed category still gets a counter object here;
                // the category is not checked.
                _performanceCounterDictionary[name] = retVal =
                    new SafePerformanceCounter(CategoryName, name);
            }
            return retVal;
        }

        #endregion Public Methods
        #region Private Methods

        /// <summary>
        /// Builds a performance counter collection to to used when installing Performance Counters.
        /// </summary>
        private static CounterCreationDataCollection BuildPerformanceCounterCollection()
        {
            CounterCreationDataCollection retVal = null;
            try
            {

                // The counter types do not follow the names: Sent counters are created as rate
                // counters and per-second Received counters as plain counts.
                retVal = new CounterCreationDataCollection(
                    new CounterCreationData[]
                    {
// WARNING: Do not change the order of these counter creations to avoid breaking old counters,
// when the types need to change, then append the new ones to the end.

                        new CounterCreationData(
                            MulticastMessagesReceived, 
                            "Total Messages Messages Received with Extended Stanza Addressing",
                            PerformanceCounterType.NumberOfItems32),
                        new CounterCreationData(
                            MulticastMessagesSent, 
                            "Total Messages Sent with Extended Stanza Addressing",
                            PerformanceCounterType.RateOfCountsPerSecond32),
                        new CounterCreationData(
                            MulticastMessagesReceivedPerSecond, 
                            "Messages Received per second with Extended Stanza Addressing",
                            PerformanceCounterType.NumberOfItems32),
                        new CounterCreationData(
                            MulticastMessagesSentPerSecond, 
                            "Messages Sent per second with Extended Stanza Addressing",
                            PerformanceCounterType.RateOfCountsPerSecond32),
                        new CounterCreationData(
                            MulticastPresenceStanzasReceived, 
                            "Total Presence Stanzas Received with Extended Stanza Addressing",
                            PerformanceCounterType.NumberOfItems32),
                        new CounterCreationData(
                            MulticastPresenceStanzasSent, 
                            "Total Presence Stanzas Sent with Extended Stanza Addressing",
                            PerformanceCounterType.RateOfCountsPerSecond32),
                        new CounterCreationData(
                            MulticastPresenceStanzasReceivedPerSecond, 
                            "Presence Stanzas Received per Second with Extended Stanza Addressing",
                            PerformanceCounterType.NumberOfItems32),
                        new CounterCreationData(
                            MulticastPresenceStanzasSentPerSecond, 
                            "Presence Stanzas Sent per Second with Extended Stanza Addressing",
                            PerformanceCounterType.RateOfCountsPerSecond32),
                    }
                    );
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError("Exception Retrieving Performance Counter: " + e.ToString(), typeof(ExtensionCounters));
                }
                // On failure null is returned, and CreateCategory is then handed a null
                // collection.
                _UsePerformanceCounters = false;
            }
            return retVal;
        }
        #endregion

        #region Windows API methods

        /// <summary>
        /// Windows API to Query the Peformance Counter
        /// </summary>
        public static long QueryPerformanceCounter()
        {
            long lpPerformanceCount = 0;
            // The Windows call's return value is ignored, so a failed call gives 0.
            QueryPerformanceCounter(ref lpPerformanceCount);
            return lpPerformanceCount;
        }

        /// <summary>
        /// Windows API call to Query the Performance Counter Frequency
        /// </summary>
        public static long QueryPerformanceCounterFrequency()
        {
            long lpFrequency = 0;
            // The return value is ignored; on failure the frequency comes back as 0, and dividing
            // a count by it will throw.
            QueryPerformanceFrequency(ref lpFrequency);
            return lpFrequency;
        }

        #endregion Windows API methods
    }
}
