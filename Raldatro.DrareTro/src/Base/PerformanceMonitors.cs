/*
 * Holds the names of the Windows performance counters in the DrareTro.Base category, builds their
 * creation data, installs or removes that category, and hands out counter objects by name.
 * InstallCounters builds the creation data, deletes any existing category, then creates it again
 * through SafePerformanceCounter.CreateCategory. Every static method catches its own exceptions
 * and clears the static flag that UsePerformanceCounters reports, and the install and remove paths
 * also clear SafePerformanceCounter.PerformanceCountersEnabled. GetPerformanceCounter keeps one
 * SafePerformanceCounter per name in a dictionary on the singleton, so repeated calls for the same
 * name share one object. QueryPerformanceCounter returns Stopwatch timestamps for timing.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Collections.Specialized;
using Raldatro.Trace;
using Raldatro.Attributes;

namespace Raldatro.DrareTro.Base
{
	//------------------------------------------------------------------------------------------
	/// <summary>
	/// This class is used to gather up the performance counters that are being 
	/// used for the DrareTro 5. Its constructor will attempt to create all the
	/// counters necessary to do the job. 
	/// </summary>
	[TraceableAttribute(Raldatro.Trace.TraceLevel.Info)]
	public sealed class PerformanceMonitors
	{
		/// <summary>
		/// SetLastError makes the runtime keep the Win32 error code after the call; this private
		/// extern and the public parameterless QueryPerformanceCounter further down are told apart
		/// only by their signatures.
		/// </summary>
		[DllImportAttribute("Kernel32", SetLastError = true), CLSCompliantAttribute(false)]
		private static extern short QueryPerformanceCounter ( ref long X );
		//------------------------------------------------------------------------------------------
    
		//------------------------------------------------------------------------------------------
		[DllImportAttribute("Kernel32", SetLastError = true), CLSCompliantAttribute(false)]
		private static extern short QueryPerformanceCounterFrequency ( ref long X );
		//------------------------------------------------------------------------------------------

		//==========================================================================================
		// CONSTANTS
		//==========================================================================================
        
		//------------------------------------------------------------------------------------------
		
		//------------------------------------------------------------------------------------------
		// Average length of time we spend with the main loop having to actively look at the data in 
		// the receive buffer to find an XML packet. 
		/// <summary>
		/// Performance Counter Name. Average length of time the main loop must spend looking for an XML packet.
		/// </summary>
		public const string AverageTimeSpentLookingForPacketCounter = "Average Time Looking for XML Packet";
		/// <summary>
		/// Countername for AverageTimeSpentLookingForPacketCounterBase
		/// </summary>
		public const string AverageTimeSpentLookingForPacketCounterBase = "Average Time Looking for XML Packet Base";
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		// Average stream compression ratio (over compressed streams only)
		/// <summary>
		/// Performance Counter. Counts Ratio of the compressed to decompressed stream.
		/// </summary>
		public const string AverageCompressionRationCounter = "Average Stream Compression Ratio [10x]";
		/// <summary>
		/// Reference Counter (1:1)
		/// </summary>
		public const string AverageCompressionRationCounterBase = "Average Stream Compression Ratio Base";
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		// Packet times cloned
		/// <summary>
		/// Performance counter for packets being cloned.
		/// </summary>
		public const string NumberOfClonedPacketsCounter = "Total Cloned Packets";
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		// Keepalives
		/// <summary>
		/// Keepalive while packets received.
		/// </summary>
		public const string KeepAlivesCounter = "Keep alive packets received";
		/// <summary>
		/// CounterName for the number of Keepalives Per second.
		/// </summary>
		public const string KeepAlivesPerSecondCounter = "Keep alive packets received / Sec";
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Counter name for packet matching.
		/// </summary>
		public const string PacketMatchedCounter = "Number of Packets Matched By Type";
		/// <summary>
		/// Name of the counter for XML packets that matched no strongly typed class;
		/// BuildPerformanceCounterCollection registers it under this exact text, so callers of
		/// GetPerformanceCounter must pass this constant and not retype the string.
		/// </summary>
		public const string PacketsNotMachedCounter = "Number of Packet Not Matched";
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		// The number of timeouts that have occured while waiting for a packet.
		public const string PacketTimeoutCounter = "Number of Packet Timeouts";
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		// Look for unprocessed receive buffers
		public const string ReceiveBufferLength = "Unprocessed Socket Receive Buffer";
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		// The number of Packet Responses we're waiting for
		public const string WaitingPacketsCounter = "Packets Awaiting Responses";
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		// Look for the good old count of totals recievd
		public const string PacketsReceivedCounter = "XML Packets Received";
		/// <summary>
		/// The "/ Sec" names are created as RateOfCountsPerSecond64, so callers raise them like
		/// totals and the system derives the rate from two samples: a raw value going from 1000 to
		/// 1500 over 5 seconds reads as 100 per second.
		/// </summary>
		public const string PacketsReceivedPerSecondCounter = "XML Packets Received / Sec";
		public const string PacketsSentCounter = "XML Packets Sent";
		public const string PacketsSentPerSecondCounter = "XML Packets Sent / Sec";
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		// Look for the length of the send buffer
		public const string GuaranteedQueueLength = "Guaranteed Packet Queue Length";
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		// Looking for total bytes received and sent (with Base)
		public const string BytesReceivedPerSecondCounter = "Bytes Received / Sec";
		/// <summary>
		/// Byte counters come in the same pairs as the packet counters: a NumberOfItems64 running
		/// total and a RateOfCountsPerSecond64 counter whose rate the system derives from
		/// successive raw values.
		/// </summary>
		public const string BytesReceivedCounter = "Bytes Received";
		public const string BytesSentPerSecondCounter = "Bytes Sent / Sec";
		public const string BytesSentCounter = "Bytes Sent";
		//------------------------------------------------------------------------------------------
        
		//------------------------------------------------------------------------------------------
		// Tell me how long I've been up
		public const string UptimeCounter = "Up Time";
		//------------------------------------------------------------------------------------------
        
		//------------------------------------------------------------------------------------------
		// Look for exceptions
		public const string ExceptionCounter = "Exception Counter";
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		// Look for Object Pool Statistics
		public const string ObjectPoolItemsCreated = "Number of items managed by the object pool";
		/// <summary>
		/// Object pool counters: check-outs and check-ins exist as totals and as per-second rates,
		/// while growth operations and items created are plain NumberOfItems64 totals.
		/// </summary>
		public const string ObjectPoolCheckOutsCounter = "Objects Checked Out of the Pool";
		public const string ObjectPoolCheckInsCounter = "Objects Checked Into the Pool";
		public const string ObjectPoolGrowthOperations = "Number of times the object pool has been grown";
		public const string ObjectPoolCheckOutsPerSecondCounter = "Objects Checked Out of the Pool / Sec";
		public const string ObjectPoolCheckInsPerSecondCounter = "Objects Checked Into the Pool / Sec";
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		public const string CategoryName = "DrareTro.Base";
		//------------------------------------------------------------------------------------------

		private HybridDictionary _performanceCounterDictionary = new HybridDictionary();
		/// <summary>
		/// Starts true and is only ever set to false, by failures in
		/// BuildPerformanceCounterCollection, InstallCounters or RemoveCounters; nothing in this
		/// class sets it back, so one failure disables it for the rest of the process.
		/// </summary>
		private static bool _UsePerformanceCounters = true;
		/// <summary>
		/// Returns the singleton instance of this class.
		/// </summary>
		public static readonly PerformanceMonitors Instance = new PerformanceMonitors();

		//------------------------------------------------------------------------------------------
		private PerformanceMonitors()
		{
		}

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Builds the performance counter collection for the counters that we need. 
		/// </summary>
		public static CounterCreationDataCollection BuildPerformanceCounterCollection()
		{
			// Any exception while creating the data turns counters off and leads to the null
			// return below rather than passing the exception to the caller.
			try
			{
				// Each counter is declared with the counter type that matches its name and
				// description.
				CounterCreationData counterPacketsReceived	= new CounterCreationData(PacketsReceivedCounter, "Number of XML Packets Received", PerformanceCounterType.NumberOfItems64 );
				CounterCreationData counterPacketsSent		= new CounterCreationData(PacketsSentCounter, "Number of XML Packets Sent", PerformanceCounterType.NumberOfItems64 );

				CounterCreationData counterBytesReceived	= new CounterCreationData(BytesReceivedCounter, "Number of Bytes Received", PerformanceCounterType.NumberOfItems64 );
				CounterCreationData counterBytesSent		= new CounterCreationData(BytesSentCounter, "Number of Bytes Sent", PerformanceCounterType.NumberOfItems64 );

				// AverageCount64 shows the change in its raw value divided by the change in its
				// base: a rise of 45 against a base rise of 3 between two samples shows 15. It
				// cannot be computed without its AverageBase partner on the next line.
				CounterCreationData counterCompressionRatio		= new CounterCreationData(AverageCompressionRationCounter, "Compression Ration over Compressed Stream [10x]", PerformanceCounterType.AverageCount64);
				// The base that the compression ratio average divides by; callers add one to it
				// for each sample they add to the average.
				CounterCreationData counterCompressionRatioBase	= new CounterCreationData(AverageCompressionRationCounterBase, "Compression Ration over Compressed Stream Base", PerformanceCounterType.AverageBase);

				CounterCreationData counterUptime			= new CounterCreationData(UptimeCounter, "Total Up Time for DrareTro Framework", PerformanceCounterType.NumberOfItems64 );

				CounterCreationData counterException		= new CounterCreationData(ExceptionCounter, "Total Exceptions Inside Core", PerformanceCounterType.NumberOfItems64 );

				// Four rate counters for packets and bytes, each the per-second view of a
				// NumberOfItems64 total declared above.
				CounterCreationData counterPacketsSentPerSec		= new CounterCreationData(PacketsSentPerSecondCounter, "Number of XML Packets Sent / Sec", PerformanceCounterType.RateOfCountsPerSecond64 );
				CounterCreationData counterPacketsReceivedPerSec	= new CounterCreationData(PacketsReceivedPerSecondCounter, "Number of XML Packets Received / Sec", PerformanceCounterType.RateOfCountsPerSecond64 );
				CounterCreationData counterBytesSentPerSec			= new CounterCreationData(BytesSentPerSecondCounter, "Number of Bytes Sent / Sec", PerformanceCounterType.RateOfCountsPerSecond64 );
				CounterCreationData counterBytesReceivedPerSec		= new CounterCreationData(BytesReceivedPerSecondCounter, "Number of Bytes Received / Sec", PerformanceCounterType.RateOfCountsPerSecond64 );

				// AverageTimer32 shows the elapsed ticks added, divided by the system counter
				// frequency, then divided by the number of operations counted in its base, giving
				// average seconds per search; the tick deltas fed to it are expected to come from
				// QueryPerformanceCounter.
				CounterCreationData counterLookingForPackets	= new CounterCreationData(AverageTimeSpentLookingForPacketCounter, "Length of Time Looking for an XML Packet", PerformanceCounterType.AverageTimer32 );
				// Base for the packet search timer, raised by one for each timed search, so 3
				// searches totalling 0.03 seconds show an average of 0.01 seconds.
				CounterCreationData counterLookingForPacketsBase	= new CounterCreationData(AverageTimeSpentLookingForPacketCounterBase, "Length of Time Looking for an XML Packet Base", PerformanceCounterType.AverageBase );

				CounterCreationData counterCBufReceiveLength	= new CounterCreationData(ReceiveBufferLength, "Length of Unprocessed Incoming Socket Buffer", PerformanceCounterType.NumberOfItems64 );

				CounterCreationData counterCGuaranteedQueueLength	= new CounterCreationData(GuaranteedQueueLength, "Number of Unsent Items in the Guaranteed Outgoing Queue", PerformanceCounterType.NumberOfItems64 );

				CounterCreationData counterPacketsCloned		= new CounterCreationData(NumberOfClonedPacketsCounter, "Total Number of Packets Cloned", PerformanceCounterType.NumberOfItems64 );

				CounterCreationData counterWaitingPackets			= new CounterCreationData(WaitingPacketsCounter, "Number of Packets Awaiting Responses", PerformanceCounterType.NumberOfItems64 );

				CounterCreationData counterPacketsTimeout			= new CounterCreationData(PacketTimeoutCounter, "Number of Timeouts While Waiting for Packet Responses", PerformanceCounterType.NumberOfItems64 );

				CounterCreationData counterPacketsMatched			= new CounterCreationData(PacketMatchedCounter, "Number of XML Packets Matched to a Strongly Typed Class", PerformanceCounterType.NumberOfItems64 );
				CounterCreationData counterPacketsNotMatched		= new CounterCreationData(PacketsNotMachedCounter, "Number of XML Packets That Did Not Match to a Strongly Typed Class", PerformanceCounterType.NumberOfItems64 );

				CounterCreationData counterKeepAlives				= new CounterCreationData(KeepAlivesCounter, "Number of Whitespace keepalives detected", PerformanceCounterType.NumberOfItems64 );
				CounterCreationData counterKeepAlivesPerSecond		= new CounterCreationData(KeepAlivesPerSecondCounter, "Number of Whitespace keepalives per second", PerformanceCounterType.RateOfCountsPerSecond64 );

				CounterCreationData counterObjectpoolCheckins				= new CounterCreationData(ObjectPoolCheckInsCounter, "Total Number of Check-In Operations on the Object Pool", PerformanceCounterType.NumberOfItems64 );
				CounterCreationData counterObjectpoolCheckInsPerSecond		= new CounterCreationData(ObjectPoolCheckInsPerSecondCounter, "Number of Objects per second checked into the Object Pool", PerformanceCounterType.RateOfCountsPerSecond64 );
				CounterCreationData counterObjectpoolCheckOuts				= new CounterCreationData(ObjectPoolCheckOutsCounter, "Total Number of Check-Out Operations on the Object Pool", PerformanceCounterType.NumberOfItems64 );
				CounterCreationData counterObjectpoolCheckOutsPerSecond		= new CounterCreationData(ObjectPoolCheckOutsPerSecondCounter, "Number of Objects per second checked out of the Object Pool", PerformanceCounterType.RateOfCountsPerSecond64 );
				CounterCreationData counterObjectpoolGrowthOperations		= new CounterCreationData(ObjectPoolGrowthOperations, "Total Number of times a Grow operation has been performed on an Object Pool", PerformanceCounterType.NumberOfItems64 );
				CounterCreationData counterObjectpoolItemsCreated			= new CounterCreationData(ObjectPoolItemsCreated, "Total Number of items being managed by all Object Pools.", PerformanceCounterType.NumberOfItems64 );

				// The order of Add calls matters for the average counters: Windows requires each
				// AverageBase counter to sit directly after the counter it serves in the
				// collection.
				CounterCreationDataCollection colData = new CounterCreationDataCollection ();
        
				colData.Add( counterPacketsReceived );
				colData.Add( counterPacketsSent );
				colData.Add( counterBytesReceived );
				colData.Add( counterBytesSent );
				// The compression ratio and its base are added back to back to keep the average
				// and base pairing.
				colData.Add( counterCompressionRatio );
				colData.Add( counterCompressionRatioBase );
				colData.Add( counterUptime );
				colData.Add( counterException );
				colData.Add( counterPacketsSentPerSec );
				colData.Add( counterPacketsReceivedPerSec );
				colData.Add( counterBytesSentPerSec );
				colData.Add( counterBytesReceivedPerSec );
				// The packet search timer and its base are likewise added next to each other.
				colData.Add( counterLookingForPackets );
				colData.Add( counterLookingForPacketsBase );
				colData.Add( counterCBufReceiveLength );
				colData.Add( counterCGuaranteedQueueLength );
				colData.Add( counterPacketsCloned );
				colData.Add( counterWaitingPackets );
				colData.Add( counterPacketsTimeout );
				colData.Add( counterPacketsMatched );
				colData.Add( counterPacketsNotMatched );
				colData.Add( counterKeepAlives );
				colData.Add( counterKeepAlivesPerSecond );
				colData.Add( counterObjectpoolCheckins );
				colData.Add( counterObjectpoolCheckInsPerSecond );
				colData.Add( counterObjectpoolCheckOuts );
				colData.Add( counterObjectpoolCheckOutsPerSecond );
				colData.Add( counterObjectpoolGrowthOperations );
				colData.Add( counterObjectpoolItemsCreated );

				// On success the collection holds all 29 counters, ready for CreateCategory.
				return colData;
			}
			catch (Exception)
			{
				// Only the local flag is cleared here;
				// SafePerformanceCounter.PerformanceCountersEnabled is left as it was, unlike in
				// InstallCounters and RemoveCounters.
				_UsePerformanceCounters = false;
			}
			// Reached only through the catch; InstallCounters passes this value straight on to
			// CreateCategory.
			return null;
		}

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the performance counter with a name.
		/// </summary>
		public SafePerformanceCounter GetPerformanceCounter(string name)
		{
			// Works through the Instance field rather than this; the private constructor allows
			// only the singleton, so both refer to the same dictionary.
			SafePerformanceCounter counter = null;

			// Find the requested performance counter in the counter dictionary.
			if (Instance._performanceCounterDictionary.Contains(name))
			{
				// The parameterless HybridDictionary compares keys case sensitively, so only the
				// exact constant text finds a cached counter; a name differing only in case
				// creates a second entry.
				return (SafePerformanceCounter)Instance._performanceCounterDictionary[name];
			}

			// On a first request the counter is created for this category with the given name; a
			// name not in the category still gets an object, and how it behaves then depends on
			// SafePerformanceCounter.
			counter = new SafePerformanceCounter(PerformanceMonitors.CategoryName, name);
			// The indexer adds the new counter or replaces an existing entry, and later calls for
			// the same name return this object.
			Instance._performanceCounterDictionary[name] = counter;

			//return the performance counter
			return counter;
		}

		//------------------------------------------------------------------------------------------
		public static void InstallCounters()
		{
			try
			{
				// The creation data is built before anything is deleted; if building fails, it
				// returns null with counters already turned off.
				CounterCreationDataCollection counterData = BuildPerformanceCounterCollection( );
				// The old category is removed first so the new one is created with the current
				// list of counters; CreateCategory would otherwise meet a category that already
				// exists.
				RemoveCounters();
				// Registers the category with its help text and all the counters in the
				// collection.
				SafePerformanceCounter.CreateCategory( PerformanceMonitors.CategoryName, "Lowest Level Performance Counters for Raldatro's DrareTro Studio", counterData );
			}
			catch (Exception)
			{
				// A failure in any step turns off both the SafePerformanceCounter switch and this
				// class's flag, so both report counters as unavailable.
				SafePerformanceCounter.PerformanceCountersEnabled = false;
				_UsePerformanceCounters = false;
			}
		}
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		public static long QueryPerformanceCounter()
		{
			// Stopwatch.GetTimestamp reads the high-resolution counter when the hardware has one,
			// so differences between two calls are ticks at Stopwatch.Frequency.
			return Stopwatch.GetTimestamp();
		}
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		public static void RemoveCounters()
		{
			try
			{
				// The Exists check keeps a first install, where the category is not there yet,
				// from throwing in Delete and falling into the catch that disables counters.
				if (PerformanceCounterCategory.Exists(PerformanceMonitors.CategoryName))
				{
					// Deletes the whole category with every counter in it, not single counters.
					PerformanceCounterCategory.Delete(PerformanceMonitors.CategoryName);
				}
			}
			catch (Exception)
			{
				// Errors here, such as lacking the rights to read or delete categories, disable
				// counters for the process in the same way as in InstallCounters.
				SafePerformanceCounter.PerformanceCountersEnabled = false;
				_UsePerformanceCounters = false;
			}
		}
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		public bool UsePerformanceCounters
		{
			// Reports the static flag, so every caller sees the same result, and it turns false
			// once any of the static methods has failed.
			get { return _UsePerformanceCounters; }
		}
	}
}
