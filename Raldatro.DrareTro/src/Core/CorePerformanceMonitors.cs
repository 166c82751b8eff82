/*
 * Defines and manages a fixed set of per-packet-type Windows performance counters under a single
 * category. InstallCounters builds the creation data through BuildPerformanceCounterCollection,
 * deletes any existing category through RemoveCounters, then creates the category anew through
 * SafePerformanceCounter, and it swallows any failure. At run time callers go through the shared
 * Instance and GetPerformanceCounter, which creates one SafePerformanceCounter per name on first
 * request and caches it. A failed build clears a static flag that UsePerformanceCounters reports
 * and also turns SafePerformanceCounter off globally.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;

using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Summary description for CorePerformanceMonitors.
	/// </summary>
	public sealed class CorePerformanceMonitors
	{
		#region PerformanceMonitor Names
		/// <summary>
		/// Every counter built, installed, removed or fetched here lives under this one category
		/// name.
		/// </summary>
		public const string CategoryName = @"DrareTro.Core";
		#endregion

		#region Constant Counter Names
		/// <summary>
		/// These names are both the counter names given to CounterCreationData and the keys that
		/// GetPerformanceCounter caches by, so a counter fetched by one of these names matches the
		/// counter that InstallCounters registered.
		/// </summary>
		public const string DialbackReceivedCounter = @"Dialback Packets Received";
		public const string DialbackSentCounter = @"Dialback Packets Sent";
		public const string IQErrorReceivedCounter = @"IQ Error Packets Received";
		public const string IQErrorSentCounter = @"IQ Error Packets Sent";
		public const string IQReceivedCounter = @"IQ Packets Received";
		public const string IQSentCounter = @"IQ Packets Sent";
		public const string MessageErrorReceivedCounter = @"Message Error Packets Received";
		public const string MessageErrorSentCounter = @"Message Error Packets Sent";
		public const string MessageReceivedCounter = @"Message Packets Received";
		public const string MessageSentCounter = @"Message Packets Sent";
		public const string PresenceErrorReceivedCounter = @"Presence Error Packets Received";
		public const string PresenceErrorSentCounter = @"Presence Error Packets Sent";
		public const string PresenceReceivedCounter = @"Presence Packets Received";
		public const string PresenceSentCounter = @"Presence Packets Sent";
		public const string SASLErrorReceivedCounter = @"SASL Error Packets Received";
		public const string SASLErrorSentCounter = @"SASL Error Packets Sent";
		public const string SASLReceivedCounter = @"SASL Packets Received";
		public const string SASLSentCounter = @"SASL Packets Sent";
		public const string StreamErrorReceivedCounter = @"Stream Error Packets Received";
		public const string StreamErrorSentCounter = @"Stream Error Packets Sent";
		public const string StreamReceivedCounter = @"Stream Packets Received";
		public const string StreamSentCounter = @"Stream Packets Sent";
		public const string TLSReceivedCounter = @"TLS Packets Received";
		public const string TLSSentCounter = @"TLS Packets Sent";
		#endregion

		/// <summary>
		/// The constructor is private, so this is the only instance and every caller shares its
		/// cache of counters.
		/// </summary>
		public static readonly CorePerformanceMonitors Instance = new CorePerformanceMonitors();

		/// <summary>
		/// Static and set to false only by the catch in BuildPerformanceCounterCollection; once
		/// cleared, nothing shown sets it back to true for the life of the process.
		/// </summary>
		private static bool _UsePerformanceCounters = true;

		/// <summary>
		/// Maps a counter name to its SafePerformanceCounter, so repeated lookups reuse one object
		/// instead of creating a new one each time.
		/// </summary>
		private HybridDictionary _PerformanceCounterDictionary = new HybridDictionary();

		private CorePerformanceMonitors()
		{
		}

		#region builders
		/// <summary>
		/// Builds creation data for all 24 counters, each of type NumberOfItems64. When construction
		/// throws, it turns counters off locally and through SafePerformanceCounter, then returns
		/// null.
		/// </summary>
		private static CounterCreationDataCollection BuildPerformanceCounterCollection()
		{
			// A successful build returns from inside this try, so the method reaches the return
			// null at its end only after the catch has run.
			try
			{
				// add initialization data
				CounterCreationData	IQReceived = new CounterCreationData
					(IQReceivedCounter,
					"Number of IQ Packets Received",
					PerformanceCounterType.NumberOfItems64);
				CounterCreationData	IQSent = new CounterCreationData
					(IQSentCounter,
					"Number of IQ Packets Sent",
					PerformanceCounterType.NumberOfItems64);

				CounterCreationData	IQErrorReceived = new CounterCreationData
					(IQErrorReceivedCounter,
					"Number of IQ Error Packets Received",
					PerformanceCounterType.NumberOfItems64);
				CounterCreationData	IQErrorSent = new CounterCreationData
					(IQErrorSentCounter,
					"Number of IQ Error Packets Sent",
					PerformanceCounterType.NumberOfItems64);

				CounterCreationData	MessageReceived = new CounterCreationData
					(MessageReceivedCounter,
					"Number of Message Packets Received",
					PerformanceCounterType.NumberOfItems64);
				CounterCreationData	MessageSent = new CounterCreationData
					(MessageSentCounter,
					"Number of Message Packets Sent",
					PerformanceCounterType.NumberOfItems64);

				CounterCreationData	MessageErrorReceived = new CounterCreationData
					(MessageErrorReceivedCounter,
					"Number of Message Error Packets Received",
					PerformanceCounterType.NumberOfItems64);
				CounterCreationData	MessageErrorSent = new CounterCreationData
					(MessageErrorSentCounter,
					"Number of Message Error Packets Sent",
					PerformanceCounterType.NumberOfItems64);

				CounterCreationData	PresenceReceived = new CounterCreationData
					(PresenceReceivedCounter,
					"Number of Presence Packets Received",
					PerformanceCounterType.NumberOfItems64);
				CounterCreationData	PresenceSent = new CounterCreationData
					(PresenceSentCounter,
					"Number of Presence Packets Sent",
					PerformanceCounterType.NumberOfItems64);

				CounterCreationData	PresenceErrorReceived = new CounterCreationData
					(PresenceErrorReceivedCounter,
					"Number of Presence Error Packets Received",
					PerformanceCounterType.NumberOfItems64);
				CounterCreationData	PresenceErrorSent = new CounterCreationData
					(PresenceErrorSentCounter,
					"Number of Presence Error Packets Sent",
					PerformanceCounterType.NumberOfItems64);

				CounterCreationData	TLSReceived = new CounterCreationData
					(TLSReceivedCounter,
					"Number of TLS Packets Received",
					PerformanceCounterType.NumberOfItems64);
				CounterCreationData	TLSSent = new CounterCreationData
					(TLSSentCounter,
					"Number of TLS Packets Sent",
					PerformanceCounterType.NumberOfItems64);

				CounterCreationData	SASLReceived = new CounterCreationData
					(SASLReceivedCounter,
					"Number of SASL Packets Received",
					PerformanceCounterType.NumberOfItems64);
				CounterCreationData	SASLSent = new CounterCreationData
					(SASLSentCounter,
					"Number of SASL Packets Sent",
					PerformanceCounterType.NumberOfItems64);

				CounterCreationData	SASLErrorReceived = new CounterCreationData
					(SASLErrorReceivedCounter,
					"Number of SASL Error Packets Received",
					PerformanceCounterType.NumberOfItems64);
				CounterCreationData	SASLErrorSent = new CounterCreationData
					(SASLErrorSentCounter,
					"Number of SASL Error Packets Sent",
					PerformanceCounterType.NumberOfItems64);

				CounterCreationData	DialbackReceived = new CounterCreationData
					(DialbackReceivedCounter,
					"Number of Dialback Packets Received",
					PerformanceCounterType.NumberOfItems64);
				CounterCreationData	DialbackSent = new CounterCreationData
					(DialbackSentCounter,
					"Number of Dialback Packets Sent",
					PerformanceCounterType.NumberOfItems64);

				CounterCreationData	StreamReceived = new CounterCreationData
					(StreamReceivedCounter,
					"Number of Stream Packets Received",
					PerformanceCounterType.NumberOfItems64);
				CounterCreationData	StreamSent = new CounterCreationData
					(StreamSentCounter,
					"Number of Stream Packets Sent",
					PerformanceCounterType.NumberOfItems64);

				CounterCreationData	StreamErrorReceived = new CounterCreationData
					(StreamErrorReceivedCounter,
					"Number of Stream Error Packets Received",
					PerformanceCounterType.NumberOfItems64);
				CounterCreationData	StreamErrorSent = new CounterCreationData
					(StreamErrorSentCounter,
					"Number of Stream Error Packets Sent",
					PerformanceCounterType.NumberOfItems64);

				// The array pairs each received counter with its sent counter, following the same
				// groups as the constant names.
				return new CounterCreationDataCollection
					(new CounterCreationData[] 
					{	IQReceived, IQSent,
						IQErrorReceived, IQErrorSent,
						MessageReceived, MessageSent,
						MessageErrorReceived, MessageErrorSent,
						PresenceReceived, PresenceSent,
						PresenceErrorReceived, PresenceErrorSent,
						TLSReceived, TLSSent,
						SASLReceived, SASLSent, SASLErrorReceived, SASLErrorSent,
						DialbackReceived, DialbackSent,
						StreamReceived, StreamSent, StreamErrorReceived, StreamErrorSent});
			}
			catch(Exception)
			{
				// do not use performance counters..
				_UsePerformanceCounters = false;

				// do the same for global settings..
				SafePerformanceCounter.PerformanceCountersEnabled = false;
			}

			// Reached only after a failure, so callers must treat null as meaning counters have
			// been turned off.
			return null;
		}
		#endregion

		/// <summary>
		/// Returns the cached counter for Name, or creates one in the category on a miss and caches
		/// it; for example, two calls with IQSentCounter return the same object, and the second
		/// call skips construction.
		/// </summary>
		public SafePerformanceCounter GetPerformanceCounter(string Name)
		{
			SafePerformanceCounter pc = null;

			// Contains is checked first so that an existing counter is returned without
			// constructing another.
			if (_PerformanceCounterDictionary.Contains(Name))
				return (SafePerformanceCounter)_PerformanceCounterDictionary[Name];

			pc = new SafePerformanceCounter(CategoryName, Name);

			// The indexer adds or replaces the entry, so a later call with the same name finds
			// this counter.
			_PerformanceCounterDictionary[Name] = pc;

			return pc;
		}

		#region Install and uninstall members
		/// <summary>
		/// The collection is built before the old category is removed; if the build fails, the
		/// flags are already off by the time the category is created.
		/// </summary>
		public static void InstallCounters()
		{
			try
			{
				// build the counter collection
				System.Diagnostics.CounterCreationDataCollection CounterDatas = CorePerformanceMonitors.BuildPerformanceCounterCollection();

				// create the category for the counters,
				RemoveCounters();
				// Removing the category first means the new category holds exactly the counters in
				// CounterDatas, with no names left over from an earlier install.
				SafePerformanceCounter.CreateCategory
					(CorePerformanceMonitors.CategoryName,
					"Core Level Performance Counters for the DrareTro Studio",
					System.Diagnostics.PerformanceCounterCategoryType.SingleInstance,
					CounterDatas);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Deletes the category if it exists; when it does not exist, nothing is deleted, and any
		/// exception from the check or the delete is discarded, so the caller gets no sign of
		/// whether removal happened.
		/// </summary>
		public static void RemoveCounters()
		{
			try
			{
				// check for existence of the category,...
				if (PerformanceCounterCategory.Exists(CategoryName))
					PerformanceCounterCategory.Delete(CategoryName);
			}
			catch(Exception)
			{
			}
		}
		#endregion

		/// <summary>
		/// Reports the static flag, so it turns false for every caller after any failed build, not
		/// only for this instance.
		/// </summary>
		public bool UsePerformanceCounters
		{
			get
			{
				return _UsePerformanceCounters;
			}
		}
	}
}
