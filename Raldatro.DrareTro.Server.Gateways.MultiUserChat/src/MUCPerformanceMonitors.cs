/*
 * Keeps a single process-wide set of Windows performance counters for the multi-user chat server,
 * covering rooms, occupants, messages and processing times. The counters live under one category
 * whose layout BuildPerformanceCounterCollection describes; InstallCounters drops that category
 * and creates it again, and RemoveCounters deletes it. At run time every public method first makes
 * sure SetupCounters has opened all counters, caching each one by name. Increment methods raise a
 * count and, where there is a paired peak counter, store the new value if it is higher. Start/End
 * and Start/Stop pairs measure a duration in high-resolution timer ticks and feed it to an
 * averaging counter and its base.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Raldatro.Trace;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	[Traceable(Raldatro.Trace.TraceLevel.Off)]
	public sealed class MUCPerformanceMonitors
	{
		/// <summary>
		/// The one shared instance, built when the type is first used; the constructor is private,
		/// so every caller reaches the counters through this field.
		/// </summary>
		public static readonly MUCPerformanceMonitors Instance = new MUCPerformanceMonitors();

		/// <summary>
		/// Static flag reported by UsePerformanceCounters; the catch blocks of the constructor and
		/// of BuildPerformanceCounterCollection set it to false.
		/// </summary>
		private static bool _UsePerformanceCounters = true;
		public bool UsePerformanceCounters
		{
			get
			{
				return _UsePerformanceCounters;
			}
		}
		/// <summary>
		/// Cache of opened counters keyed by counter name, filled by GetPerformanceCounter so that
		/// each name is opened once per instance.
		/// </summary>
		private HybridDictionary _performanceCounterDictionary = new HybridDictionary();
		#region Constructor
		/// <summary>
		/// Turns on the shared SafePerformanceCounter switch, and turns it off again if that
		/// throws, so the rest of the process sees one setting. A PlatformNotSupportedException is
		/// logged as info and any other exception as an error, but both end the same way, with
		/// counters disabled and no exception reaching the caller.
		/// </summary>
		private MUCPerformanceMonitors()
		{
			try
			{
				SafePerformanceCounter.PerformanceCountersEnabled = true;
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose("Initializing Multi User Chat Performance Counters", GetType());
				}
			}
			catch (PlatformNotSupportedException)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceInfo("Platform does not support Performance Counters. They will be disabled.", GetType());
				}
				_UsePerformanceCounters = false;
				SafePerformanceCounter.PerformanceCountersEnabled = false;
			}
			catch (Exception ex)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError("Exception Creating Performance Counters: " + ex.ToString(), GetType());
				}
				SafePerformanceCounter.PerformanceCountersEnabled = false;
				_UsePerformanceCounters = false;
			}
		}
		#endregion
		/// <summary>
		/// Deletes the whole category if it exists and swallows any failure, so calling it when
		/// nothing is installed does nothing. Only the current CategoryName is looked up, so a
		/// category created under an earlier name is not removed.
		/// </summary>
		public static void RemoveCounters()
		{
			try
			{
				if (PerformanceCounterCategory.Exists(CategoryName))
				{
					PerformanceCounterCategory.Delete(CategoryName);
				}
			}
			catch (Exception)
			{
				//no need to re-throw exceptions on a delete, nothing to 
				//install meaningfully.
			}
		}
		/// <summary>
		/// Installs the category from scratch: the layout is built first, then any existing
		/// category with the same name is deleted, then the category is created with the new
		/// counter set. Any exception is swallowed, so a failed install leaves no signal to the
		/// caller and may leave no category at all.
		/// </summary>
		public static void InstallCounters()
		{
			try
			{
				CounterCreationDataCollection collection = BuildPerformanceCounterCollection();
				RemoveCounters();
				SafePerformanceCounter.CreateCategory(MUCPerformanceMonitors.CategoryName, "Performance Counters for Raldatro's DrareTro Server Multi-user Chat Extension", collection);
			}
			catch (Exception)
			{
				//we should not have an exception calling install.
			}
		}

		/// <summary>
		/// Returns the cached counter for Name, or opens a new one in CategoryName and caches it. A
		/// second call with the same name returns the same object, so SetupCounters and any other
		/// caller share one counter per name.
		/// </summary>
		public SafePerformanceCounter GetPerformanceCounter(string Name)
		{
			SafePerformanceCounter counter = null;
			if (_performanceCounterDictionary.Contains(Name))
			{
				counter = (SafePerformanceCounter)_performanceCounterDictionary[Name];
			}
			else
			{
				counter = new SafePerformanceCounter(MUCPerformanceMonitors.CategoryName,Name);
				_performanceCounterDictionary[Name] = counter;
			}
			return counter;
		}
		#region Constants
		/// <summary>
		/// Category under which every counter is created, opened, checked and deleted; changing it
		/// means the counters have to be installed again under the new name.
		/// </summary>
		public const string CategoryName = "DrareTro.Multi-User.Chat";

		/// <summary>
		/// Each string is both the name and the help text of one counter in the installed category.
		/// SetupCounters opens counters by these same names, so renaming one requires
		/// InstallCounters to run again before the new name can be opened.
		/// </summary>
		private const string Rooms = "Rooms";
		private const string RoomsPeak = "Rooms Peak";
		private const string Occupants = "Occupants";
		private const string OccupantsPeak = "Occupants Peak";
		private const string RemoteOccupants = "Remote Occupants";
		private const string RemoteOccupantsPeak = "Remote Occupants Peak";
		private const string LocalOccupants = "Local Occupants";
		private const string LocalOccupantsPeak = "Local Occupants Peak";
		private const string MessagesSent = "Messages Out";
		private const string MessagesReceived = "Messages In";
		private const string MessagesSentPerSecond = "Messages Out / Sec";
		private const string MessagesSentPerSecondPeak = "Messages Out / Sec Peak";

		private const string MessagesReceivedPerSecond = "Messages In / Sec";
		private const string MessagesReceivedPerSecondPeak = "Messages In / Sec Peak";
		/// <summary>
		/// Each average time has a partner whose name ends in Base; the first holds summed elapsed
		/// ticks and the second counts how many timings were added.
		/// </summary>
		private const string AverageMessageProcessingTimeMs = "Average Message Processing Time (ms)";
		private const string AverageMessageProcessingTimeMsBase = "Average Message Processing Time (ms) Base";

		private const string PrivateMessagesSent = "Private Messages Out";
		private const string PrivateMessagesReceived = "Private Messages In";
		private const string PrivateMessagesSentPerSecond = "Private Messages Out / Sec";
		private const string PrivateMessagesSentPerSecondPeak = "Private Messages Out / Sec Peak";
		private const string PrivateMessagesReceivedPerSecond = "Private Messages In / Sec";
		private const string PrivateMessagesReceivedPerSecondPeak = "Private Messages In / Sec Peak";

		private const string AveragePrivateMessageProcessingTimeMs = "Average Private Message Processing Time (ms)";
		private const string AveragePrivateMessageProcessingTimeMsBase = "Average Private Message Processing Time (ms) Base";

		private const string GroupchatMessagesSent = "Groupchat Messages Out";
		private const string GroupchatMessagesReceived = "Groupchat Messages In";
		private const string GroupChatMessagesSentPerSecond = "GroupChat Messages Out / Sec";
		private const string GroupChatMessagesSentPerSecondPeak = "GroupChat Messages Out / Sec Peak";
		private const string GroupChatMessagesReceivedPerSecond = "GroupChat Messages In / Sec";
		private const string GroupChatMessagesReceivedPerSecondPeak = "GroupChat Messages In / Sec Peak";

		private const string AverageGroupChatMessageProcessingTimeMs = "Average GroupChat Message Processing Time (ms)";
		private const string AverageGroupChatMessageProcessingTimeMsBase = "Average GroupChat Message Processing Time (ms) Base";
		private const string RoomsCreated = "Rooms Created";
		private const string RoomsCreatedPerSecond = "Rooms Created / Sec";
		private const string RoomsCreatedPerSecondPeak = "Rooms Created / Sec Peak";
		private const string AverageRoomCreationTimeMs = "Average Room Creation Time (ms)";
		private const string AverageRoomCreationTimeMsBase = "Average Room Creation Time (ms) Base";
		private const string AverageRoomJoinTimeMs = "Average Room Join Time (ms)";
		private const string AverageRoomJoinTimeMsBase = "Average Room Join Time (ms) Base";
		private const string LockedRooms = "Locked Rooms";
		#endregion
		#region Members
		//rooms
		private bool _countersAreSetup = false;
		/// <summary>
		/// Cached counter objects, all assigned by SetupCounters; they remain null until the first
		/// public call triggers that setup.
		/// </summary>
		private SafePerformanceCounter _roomsCounter;
		private SafePerformanceCounter _roomsPeakCounter;
		private SafePerformanceCounter _roomsCreatedCounter;
		private SafePerformanceCounter _roomsCreatedPerSecondCounter;
		private SafePerformanceCounter _roomsCreatedPerSecondPeakCounter;
		private SafePerformanceCounter _lockedRoomsCounter;
		private SafePerformanceCounter _averageRoomCreationTimeCounter;
		private SafePerformanceCounter _averageRoomCreationTimeBaseCounter;
		private SafePerformanceCounter _averageRoomJoinTimeCounter;
		private SafePerformanceCounter _averageRoomJoinTimeBaseCounter;


		//occupants
		private SafePerformanceCounter _occupantsCounter;
		private SafePerformanceCounter _occupantsPeakCounter;
		private SafePerformanceCounter _remoteOccupantsCounter;
		private SafePerformanceCounter _remoteOccupantsPeakCounter;
		private SafePerformanceCounter _localOccupantsCounter;
		private SafePerformanceCounter _localOccupantsPeakCounter;

		//messages
		private SafePerformanceCounter _messagesSent;
		private SafePerformanceCounter _messagesSentPerSecondCounter;
		private SafePerformanceCounter _messagesSentPerSecondPeakCounter;
		private SafePerformanceCounter _messagesReceived;
		private SafePerformanceCounter _messagesReceivedPerSecondCounter;
		private SafePerformanceCounter _messagesReceivedPerSecondPeakCounter;
		private SafePerformanceCounter _averageMessageProcessingTimeCounter;
		private SafePerformanceCounter _averageMessageProcessingTimeBaseCounter;


		private SafePerformanceCounter _privateMessagesSent;
		private SafePerformanceCounter _privateMessagesSentPerSecondCounter;
		private SafePerformanceCounter _privateMessagesSentPerSecondPeakCounter;
		private SafePerformanceCounter _privateMessagesReceived;
		private SafePerformanceCounter _privateMessagesReceivedPerSecondCounter;
		private SafePerformanceCounter _privateMessagesReceivedPerSecondPeakCounter;
		private SafePerformanceCounter _averagePrivateMessageProcessingTimeCounter;
		private SafePerformanceCounter _averagePrivateMessageProcessingTimeBaseCounter;


		private SafePerformanceCounter _groupchatMessagesSent;
		private SafePerformanceCounter _groupchatMessagesSentPerSecondCounter;
		private SafePerformanceCounter _groupchatMessagesSentPerSecondPeakCounter;
		private SafePerformanceCounter _groupchatMessagesReceived;
		private SafePerformanceCounter _groupchatMessagesReceivedPerSecondCounter;
		private SafePerformanceCounter _groupchatMessagesReceivedPerSecondPeakCounter;
		private SafePerformanceCounter _averageGroupchatMessageProcessingTimeCounter;
		private SafePerformanceCounter _averageGroupchatMessageProcessingTimeBaseCounter;
		#endregion
		#region P/Invokes

		/// <summary>
		/// Native high-resolution timer: the counter reading is written to X, and the short return
		/// value is ignored by the wrappers below.
		/// </summary>
		[DllImport("Kernel32", SetLastError = true, CharSet=CharSet.Ansi)]
		private static extern short QueryPerformanceCounter(ref long X);

		/// <summary>
		/// Native call that writes the timer frequency, in ticks per second, to X.
		/// </summary>
		[DllImport("Kernel32", SetLastError = true, CharSet=CharSet.Ansi)]
		private static extern short QueryPerformanceFrequency(ref long X);
		#endregion 


		/// <summary>
		/// Describes every counter in the category and returns the collection. On an exception it
		/// logs the error, clears the usage flag and returns null.
		/// </summary>
		private static CounterCreationDataCollection BuildPerformanceCounterCollection()
		{
			try
			{
				// NumberOfItems32 counters hold plain counts, including all Peak counters, whose
				// values this class writes directly through RawValue.
				CounterCreationData rooms = new CounterCreationData(Rooms, Rooms, PerformanceCounterType.NumberOfItems32);
				CounterCreationData roomsPeak = new CounterCreationData(RoomsPeak, RoomsPeak, PerformanceCounterType.NumberOfItems32);
				CounterCreationData roomsCreated = new CounterCreationData(RoomsCreated, RoomsCreated, PerformanceCounterType.NumberOfItems32);
				// RateOfCountsPerSecond32 counters are incremented once per event, and readers see
				// the change in the count divided by the elapsed time between two samples.
				CounterCreationData roomsCreatedPerSecond = new CounterCreationData(RoomsCreatedPerSecond, RoomsCreatedPerSecond, PerformanceCounterType.RateOfCountsPerSecond32);
				CounterCreationData roomsCreatedPerSecondPeak = new CounterCreationData(RoomsCreatedPerSecondPeak, RoomsCreatedPerSecondPeak, PerformanceCounterType.NumberOfItems32);
				// AverageTimer32 divides the summed elapsed ticks by the timer frequency and by
				// the change in its AverageBase partner, giving the average time per operation.
				CounterCreationData averageRoomCreationTime = new CounterCreationData(AverageRoomCreationTimeMs, AverageRoomCreationTimeMs, PerformanceCounterType.AverageTimer32);
				CounterCreationData averageRoomCreationTimeBase = new CounterCreationData(AverageRoomCreationTimeMsBase, AverageRoomCreationTimeMsBase, PerformanceCounterType.AverageBase);
				CounterCreationData averageRoomJoinTime = new CounterCreationData(AverageRoomJoinTimeMs, AverageRoomJoinTimeMs, PerformanceCounterType.AverageTimer32);
				CounterCreationData averageRoomJoinTimeBase = new CounterCreationData(AverageRoomJoinTimeMsBase, AverageRoomJoinTimeMsBase, PerformanceCounterType.AverageBase);
				CounterCreationData lockedRooms = new CounterCreationData(LockedRooms, LockedRooms, PerformanceCounterType.NumberOfItems32);

				CounterCreationData occupants = new CounterCreationData(Occupants, Occupants, PerformanceCounterType.NumberOfItems32);
				CounterCreationData occupantsPeak = new CounterCreationData(OccupantsPeak, OccupantsPeak, PerformanceCounterType.NumberOfItems32);
				CounterCreationData remoteOccupants = new CounterCreationData(RemoteOccupants, RemoteOccupants, PerformanceCounterType.NumberOfItems32);
				CounterCreationData remoteOccupantsPeak = new CounterCreationData(RemoteOccupantsPeak, RemoteOccupantsPeak, PerformanceCounterType.NumberOfItems32);
				CounterCreationData localOccupants = new CounterCreationData(LocalOccupants, LocalOccupants, PerformanceCounterType.NumberOfItems32);
				CounterCreationData localOccupantsPeak = new CounterCreationData(LocalOccupantsPeak, LocalOccupantsPeak, PerformanceCounterType.NumberOfItems32);

				CounterCreationData messagesSent = new CounterCreationData(MessagesSent, MessagesSent, PerformanceCounterType.NumberOfItems32);
				CounterCreationData messagesReceived = new CounterCreationData(MessagesReceived, MessagesReceived, PerformanceCounterType.NumberOfItems32);
				CounterCreationData messagesSentPerSecond = new CounterCreationData(MessagesSentPerSecond, MessagesSentPerSecond, PerformanceCounterType.RateOfCountsPerSecond32);
				CounterCreationData messagesSentPerSecondPeak = new CounterCreationData(MessagesSentPerSecondPeak, MessagesSentPerSecondPeak, PerformanceCounterType.NumberOfItems32);
				CounterCreationData messagesReceivedPerSecond = new CounterCreationData(MessagesReceivedPerSecond, MessagesReceivedPerSecond, PerformanceCounterType.RateOfCountsPerSecond32);
				CounterCreationData messagesReceivedPerSecondPeak = new CounterCreationData(MessagesReceivedPerSecondPeak, MessagesReceivedPerSecondPeak, PerformanceCounterType.NumberOfItems32);
				CounterCreationData averageMessageProcessingTime = new CounterCreationData(AverageMessageProcessingTimeMs, AverageMessageProcessingTimeMs, PerformanceCounterType.AverageTimer32);
				CounterCreationData averageMessageProcessingTimeBase = new CounterCreationData(AverageMessageProcessingTimeMsBase, AverageMessageProcessingTimeMsBase, PerformanceCounterType.AverageBase);

				CounterCreationData privateMessagesSent = new CounterCreationData(PrivateMessagesSent, PrivateMessagesSent, PerformanceCounterType.NumberOfItems32);
				CounterCreationData privateMessagesReceived = new CounterCreationData(PrivateMessagesReceived, PrivateMessagesReceived, PerformanceCounterType.NumberOfItems32);
				CounterCreationData privateMessagesSentPerSecond = new CounterCreationData(PrivateMessagesSentPerSecond, PrivateMessagesSentPerSecond, PerformanceCounterType.RateOfCountsPerSecond32);
				CounterCreationData privateMessagesSentPerSecondPeak = new CounterCreationData(PrivateMessagesSentPerSecondPeak, PrivateMessagesSentPerSecondPeak, PerformanceCounterType.NumberOfItems32);
				CounterCreationData privateMessagesReceivedPerSecond = new CounterCreationData(PrivateMessagesReceivedPerSecond, PrivateMessagesReceivedPerSecond, PerformanceCounterType.RateOfCountsPerSecond32);
				CounterCreationData privateMessagesReceivedPerSecondPeak = new CounterCreationData(PrivateMessagesReceivedPerSecondPeak, PrivateMessagesReceivedPerSecondPeak, PerformanceCounterType.NumberOfItems32);
				CounterCreationData averagePrivateMessageProcessingTime = new CounterCreationData(AveragePrivateMessageProcessingTimeMs, AveragePrivateMessageProcessingTimeMs, PerformanceCounterType.AverageTimer32);
				CounterCreationData averagePrivateMessageProcessingTimeBase = new CounterCreationData(AveragePrivateMessageProcessingTimeMsBase, AveragePrivateMessageProcessingTimeMsBase, PerformanceCounterType.AverageBase);

				CounterCreationData groupchatMessagesSent = new CounterCreationData(GroupchatMessagesSent, GroupchatMessagesSent, PerformanceCounterType.NumberOfItems32);
				CounterCreationData groupchatMessagesReceived = new CounterCreationData(GroupchatMessagesReceived, GroupchatMessagesReceived, PerformanceCounterType.NumberOfItems32);
				CounterCreationData groupchatMessagesSentPerSecond = new CounterCreationData(GroupChatMessagesSentPerSecond, GroupChatMessagesSentPerSecond, PerformanceCounterType.RateOfCountsPerSecond32);
				CounterCreationData groupchatMessagesSentPerSecondPeak = new CounterCreationData(GroupChatMessagesSentPerSecondPeak, GroupChatMessagesSentPerSecondPeak, PerformanceCounterType.NumberOfItems32);
				CounterCreationData groupchatMessagesReceivedPerSecond = new CounterCreationData(GroupChatMessagesReceivedPerSecond, GroupChatMessagesReceivedPerSecond, PerformanceCounterType.RateOfCountsPerSecond32);
				CounterCreationData groupchatMessagesReceivedPerSecondPeak = new CounterCreationData(GroupChatMessagesReceivedPerSecondPeak, GroupChatMessagesReceivedPerSecondPeak, PerformanceCounterType.NumberOfItems32);
				CounterCreationData averageGroupchatMessageProcessingTime = new CounterCreationData(AverageGroupChatMessageProcessingTimeMs, AverageGroupChatMessageProcessingTimeMs, PerformanceCounterType.AverageTimer32);
				CounterCreationData averageGroupchatMessageProcessingTimeBase = new CounterCreationData(AverageGroupChatMessageProcessingTimeMsBase, AverageGroupChatMessageProcessingTimeMsBase, PerformanceCounterType.AverageBase);




				// The order in which items are added is the order the counters take in the
				// category.
				CounterCreationDataCollection CounterDataCollection = new CounterCreationDataCollection();
				//Add the counters to the collection
				//rooms
				CounterDataCollection.Add(rooms);
				CounterDataCollection.Add(roomsPeak);
				//occupants
				CounterDataCollection.Add(occupants);
				CounterDataCollection.Add(occupantsPeak);
				CounterDataCollection.Add(remoteOccupants);
				CounterDataCollection.Add(remoteOccupantsPeak);
				CounterDataCollection.Add(localOccupants);
				CounterDataCollection.Add(localOccupantsPeak);

				//messages
				CounterDataCollection.Add(messagesSent);
				CounterDataCollection.Add(messagesReceived);
				CounterDataCollection.Add(messagesSentPerSecond);
				CounterDataCollection.Add(messagesSentPerSecondPeak);
				CounterDataCollection.Add(messagesReceivedPerSecond);
				CounterDataCollection.Add(messagesReceivedPerSecondPeak);
				// An AverageBase entry has to come directly after the AverageTimer32 counter it
				// belongs to, so each average and its base are added as an adjacent pair here and
				// below.
				CounterDataCollection.Add(averageMessageProcessingTime);
				CounterDataCollection.Add(averageMessageProcessingTimeBase);

				//private messages
				CounterDataCollection.Add(privateMessagesSent);
				CounterDataCollection.Add(privateMessagesReceived);
				CounterDataCollection.Add(privateMessagesSentPerSecond);
				CounterDataCollection.Add(privateMessagesSentPerSecondPeak);
				CounterDataCollection.Add(privateMessagesReceivedPerSecond);
				CounterDataCollection.Add(privateMessagesReceivedPerSecondPeak);
				CounterDataCollection.Add(averagePrivateMessageProcessingTime);
				CounterDataCollection.Add(averagePrivateMessageProcessingTimeBase);

				//groupchat messages
				CounterDataCollection.Add(groupchatMessagesSent);
				CounterDataCollection.Add(groupchatMessagesReceived);
				CounterDataCollection.Add(groupchatMessagesSentPerSecond);
				CounterDataCollection.Add(groupchatMessagesSentPerSecondPeak);
				CounterDataCollection.Add(groupchatMessagesReceivedPerSecond);
				CounterDataCollection.Add(groupchatMessagesReceivedPerSecondPeak);
				CounterDataCollection.Add(averageGroupchatMessageProcessingTime);
				CounterDataCollection.Add(averageGroupchatMessageProcessingTimeBase);

				// The room creation, join time and locked room counters are added last; their
				// average/base pairs keep the same adjacent order.
				CounterDataCollection.Add(roomsCreated);
				CounterDataCollection.Add(roomsCreatedPerSecond);
				CounterDataCollection.Add(roomsCreatedPerSecondPeak);
				CounterDataCollection.Add(averageRoomCreationTime);
				CounterDataCollection.Add(averageRoomCreationTimeBase);
				CounterDataCollection.Add(averageRoomJoinTime);
				CounterDataCollection.Add(averageRoomJoinTimeBase);
				CounterDataCollection.Add(lockedRooms);
				//--------------------------------
				// Return finished PCCollection
				//--------------------------------
				return CounterDataCollection;
			}
			catch(Exception ex)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError("Exception Retrieving Performance Counter: " + ex.ToString(), typeof(MUCPerformanceMonitors));
				}
				// Nothing is rethrown, so the caller receives null from the return below.
				_UsePerformanceCounters = false;
			}
			return null;
		}
		#region Public Methods
		/// <summary>
		/// Returns the current reading of the high-resolution timer, or 0 if the native call leaves
		/// X untouched. Start* methods return this value and End/Stop methods subtract it from a
		/// later reading.
		/// </summary>
		public static long QueryPerformanceCounter()
		{
			long X = 0;
			QueryPerformanceCounter(ref X);
			return X;
		}
		/// <summary>
		/// Returns the timer frequency in ticks per second, which turns a tick difference into
		/// seconds: 50,000 ticks at 10,000,000 ticks per second is 5 ms.
		/// </summary>
		public static long QueryPerformanceCounterFrequency()
		{
			long X = 0;
			QueryPerformanceFrequency(ref X);
			return X;
		}

		/// <summary>
		/// Zeroes the room, occupant and message counters in that order; message resetting also
		/// covers the private and groupchat counters.
		/// </summary>
		public void Reset()
		{
			RoomsReset();
			OccupantsReset();
			MessagesReset();
		}

		/// <summary>
		/// Opens every counter this class writes and stores it in its field. Each public method
		/// calls this when _countersAreSetup is false; because the flag is only set at the end, an
		/// exception partway through leaves it false and the next call tries again.
		/// </summary>
		private void SetupCounters()
		{
			//--------------------------------
			// Get rooms
			//--------------------------------
			_roomsCounter = GetPerformanceCounter(MUCPerformanceMonitors.Rooms);
			_roomsPeakCounter = GetPerformanceCounter(MUCPerformanceMonitors.RoomsPeak);
			_roomsCreatedCounter = GetPerformanceCounter(MUCPerformanceMonitors.RoomsCreated);
			_roomsCreatedPerSecondCounter = GetPerformanceCounter(MUCPerformanceMonitors.RoomsCreatedPerSecond);
			_roomsCreatedPerSecondPeakCounter = GetPerformanceCounter(MUCPerformanceMonitors.RoomsCreatedPerSecondPeak);
			_lockedRoomsCounter = GetPerformanceCounter(MUCPerformanceMonitors.LockedRooms);
			_averageRoomCreationTimeCounter = GetPerformanceCounter(MUCPerformanceMonitors.AverageRoomCreationTimeMs);
			_averageRoomCreationTimeBaseCounter = GetPerformanceCounter(MUCPerformanceMonitors.AverageRoomCreationTimeMsBase);
			_averageRoomJoinTimeCounter = GetPerformanceCounter(MUCPerformanceMonitors.AverageRoomJoinTimeMs);
			_averageRoomJoinTimeBaseCounter = GetPerformanceCounter(MUCPerformanceMonitors.AverageRoomJoinTimeMsBase);

			//--------------------------------
			// Get occupants
			//--------------------------------
			_occupantsCounter = GetPerformanceCounter(MUCPerformanceMonitors.Occupants);
			_occupantsPeakCounter = GetPerformanceCounter(MUCPerformanceMonitors.OccupantsPeak);
			_remoteOccupantsCounter = GetPerformanceCounter(MUCPerformanceMonitors.RemoteOccupants);
			_remoteOccupantsPeakCounter = GetPerformanceCounter(MUCPerformanceMonitors.RemoteOccupantsPeak);
			_localOccupantsCounter = GetPerformanceCounter(MUCPerformanceMonitors.LocalOccupants);
			_localOccupantsPeakCounter = GetPerformanceCounter(MUCPerformanceMonitors.LocalOccupantsPeak);

			//--------------------------------
			// Get messages out
			//--------------------------------
			_messagesSent = GetPerformanceCounter(MUCPerformanceMonitors.MessagesSent);
			_messagesSentPerSecondCounter = GetPerformanceCounter(MUCPerformanceMonitors.MessagesSentPerSecond);
			_messagesSentPerSecondPeakCounter = GetPerformanceCounter(MUCPerformanceMonitors.MessagesSentPerSecondPeak);

			//--------------------------------
			// Get messages in
			//--------------------------------
			_messagesReceived = GetPerformanceCounter(MUCPerformanceMonitors.MessagesReceived);
			_messagesReceivedPerSecondCounter = GetPerformanceCounter(MUCPerformanceMonitors.MessagesReceivedPerSecond);
			_messagesReceivedPerSecondPeakCounter = GetPerformanceCounter(MUCPerformanceMonitors.MessagesReceivedPerSecondPeak);
			_averageMessageProcessingTimeCounter = GetPerformanceCounter(MUCPerformanceMonitors.AverageMessageProcessingTimeMs);
			_averageMessageProcessingTimeBaseCounter = GetPerformanceCounter(MUCPerformanceMonitors.AverageMessageProcessingTimeMsBase);

			//--------------------------------
			// Get private messages out
			//--------------------------------
			_privateMessagesSent = GetPerformanceCounter(MUCPerformanceMonitors.PrivateMessagesSent);
			_privateMessagesSentPerSecondCounter = GetPerformanceCounter(MUCPerformanceMonitors.PrivateMessagesSentPerSecond);
			_privateMessagesSentPerSecondPeakCounter = GetPerformanceCounter(MUCPerformanceMonitors.PrivateMessagesSentPerSecondPeak);

			//--------------------------------
			// Get private messages in
			//--------------------------------
			_privateMessagesReceived = GetPerformanceCounter(MUCPerformanceMonitors.PrivateMessagesReceived);
			_privateMessagesReceivedPerSecondCounter = GetPerformanceCounter(MUCPerformanceMonitors.PrivateMessagesReceivedPerSecond);
			_privateMessagesReceivedPerSecondPeakCounter = GetPerformanceCounter(MUCPerformanceMonitors.PrivateMessagesReceivedPerSecondPeak);
			_averagePrivateMessageProcessingTimeCounter = GetPerformanceCounter(MUCPerformanceMonitors.AveragePrivateMessageProcessingTimeMs);
			_averagePrivateMessageProcessingTimeBaseCounter = GetPerformanceCounter(MUCPerformanceMonitors.AveragePrivateMessageProcessingTimeMsBase);

			//--------------------------------
			// Get groupchat messages out
			//--------------------------------
			_groupchatMessagesSent = GetPerformanceCounter(MUCPerformanceMonitors.GroupchatMessagesSent);
			_groupchatMessagesSentPerSecondCounter = GetPerformanceCounter(MUCPerformanceMonitors.GroupChatMessagesSentPerSecond);
			_groupchatMessagesSentPerSecondPeakCounter = GetPerformanceCounter(MUCPerformanceMonitors.GroupChatMessagesSentPerSecondPeak);

			//--------------------------------
			// Get groupchat messages in
			//--------------------------------
			_groupchatMessagesReceived = GetPerformanceCounter(MUCPerformanceMonitors.GroupchatMessagesReceived);
			_groupchatMessagesReceivedPerSecondCounter = GetPerformanceCounter(MUCPerformanceMonitors.GroupChatMessagesReceivedPerSecond);
			_groupchatMessagesReceivedPerSecondPeakCounter = GetPerformanceCounter(MUCPerformanceMonitors.GroupChatMessagesReceivedPerSecondPeak);
			_averageGroupchatMessageProcessingTimeCounter = GetPerformanceCounter(MUCPerformanceMonitors.AverageGroupChatMessageProcessingTimeMs);
			_averageGroupchatMessageProcessingTimeBaseCounter = GetPerformanceCounter(MUCPerformanceMonitors.AverageGroupChatMessageProcessingTimeMsBase);

			// Set only after every field has been assigned, so code that checks the flag never
			// finds a null counter from this method.
			_countersAreSetup = true;
		}

		/// <summary>
		/// Zeroes the current, peak, created, created-per-second, created peak and locked room
		/// counters; the average creation and join time counters keep their values.
		/// </summary>
		private void RoomsReset()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}

			_roomsCounter.RawValue = 0;
			_roomsPeakCounter.RawValue = 0;
			_roomsCreatedCounter.RawValue = 0;
			_roomsCreatedPerSecondCounter.RawValue = 0;

			_roomsCreatedPerSecondPeakCounter.RawValue = 0;
			_lockedRoomsCounter.RawValue = 0;
		}

		/// <summary>
		/// Counts one new room in three places: the created-per-second counter, the running total
		/// of rooms created and the current number of rooms. The rate counter and the current room
		/// count each push their paired peak upward.
		/// </summary>
		public void RoomsIncrement()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}

			// Increment rooms per second counter and update peak value
			long roomsPerSecondCounterValue = _roomsCreatedPerSecondCounter.Increment();
			// Increment returns the raw count after adding one, and that count is compared with
			// the stored peak; for example, if the peak is 5 and the count goes from 5 to 6, the
			// peak becomes 6, while a rise from 3 to 4 leaves it unchanged.
			if (roomsPerSecondCounterValue > _roomsCreatedPerSecondPeakCounter.RawValue)
			{
				_roomsCreatedPerSecondPeakCounter.RawValue = roomsPerSecondCounterValue;
			}
			// The created total is never decremented here, unlike the current room count.
			_roomsCreatedCounter.Increment();
			// Increment rooms counter and update peak value
			long roomCounterValue = _roomsCounter.Increment();
			if (roomCounterValue > _roomsPeakCounter.RawValue)
			{
				_roomsPeakCounter.RawValue = roomCounterValue;
			}
		}
		/// <summary>
		/// Adds one to the number of locked rooms; LockedRoomsDecrement takes it back, so each lock
		/// should be paired with one unlock.
		/// </summary>
		public void LockedRoomsIncrement() {
			if (!_countersAreSetup) {
				SetupCounters();
			}
			_lockedRoomsCounter.Increment();
		}

		/// <summary>
		/// Takes one away from the locked room count, first opening the counters if needed, like
		/// every other public method.
		/// </summary>
		public void LockedRoomsDecrement() {
			if (!_countersAreSetup) {
				SetupCounters();
			}
			_lockedRoomsCounter.Decrement();
		}

		/// <summary>
		/// Lowers only the current room count; the peak and the created totals keep their values,
		/// so a peak of 6 stays 6 after rooms close.
		/// </summary>
		public void RoomsDecrement()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}

			// Decrement rooms counter
			_roomsCounter.Decrement();
		}


		/// <summary>
		/// Returns a timer reading that the caller keeps and passes to EndRoomCreation; nothing is
		/// recorded until the End call.
		/// </summary>
		public long StartRoomCreation() {
			return QueryPerformanceCounter();
		}

		/// <summary>
		/// Adds the ticks between startTime and now to the room creation average and adds one to
		/// its base. For example, a start of 1,000,000 and an end of 1,050,000 add 50,000 ticks and
		/// one sample.
		/// </summary>
		public void EndRoomCreation(long startTime) {
			if (!_countersAreSetup) {
				SetupCounters();
			}
			_averageRoomCreationTimeCounter.IncrementBy(QueryPerformanceCounter()-startTime);
			_averageRoomCreationTimeBaseCounter.Increment();
		}

		/// <summary>
		/// Returns a timer reading for the caller to hand to EndRoomJoin once the join has
		/// completed.
		/// </summary>
		public long StartRoomJoin() {
			return QueryPerformanceCounter();
		}

		/// <summary>
		/// Records one room join, adding its elapsed ticks to the join average and one to its base,
		/// the same way EndRoomCreation does for creations.
		/// </summary>
		public void EndRoomJoin(long startTime) {
			if (!_countersAreSetup) {
				SetupCounters();
			}
			_averageRoomJoinTimeCounter.IncrementBy(QueryPerformanceCounter() - startTime);
			_averageRoomJoinTimeBaseCounter.Increment();
		}

		/// <summary>
		/// Zeroes the overall, remote and local occupant counts together with their peaks.
		/// </summary>
		private void OccupantsReset()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}

			_occupantsCounter.RawValue = 0;
			_occupantsPeakCounter.RawValue = 0;
			_remoteOccupantsCounter.RawValue = 0;
			_remoteOccupantsPeakCounter.RawValue = 0;
			_localOccupantsCounter.RawValue = 0;
			_localOccupantsPeakCounter.RawValue = 0;

		}

		/// <summary>
		/// Counts one local occupant: the overall occupant count and its peak are updated first,
		/// then the local count and its own peak.
		/// </summary>
		public void LocalOccupantIncrement()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}
			// Also moves the shared occupant total, so callers should not call a separate overall
			// increment for the same occupant.
			this.OccupantIncrement();
			// Increment local occupant counter and update peak value
			long localOccupantCounterValue = _localOccupantsCounter.Increment();
			if (localOccupantCounterValue > _localOccupantsPeakCounter.RawValue)
			{
				_localOccupantsPeakCounter.RawValue = localOccupantCounterValue;
			}
		}

		/// <summary>
		/// Removes one local occupant from both the overall and the local count; neither peak is
		/// lowered.
		/// </summary>
		public void LocalOccupantDecrement()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}
			this.OccupantDecrement();
			_localOccupantsCounter.Decrement();

		}

		/// <summary>
		/// Private helper with no setup check; it relies on the calling Local or Remote method
		/// having already run SetupCounters.
		/// </summary>
		private void OccupantIncrement()
		{
			// Increment occupant counter and update peak value
			long occupantCounterValue = _occupantsCounter.Increment();
			if (occupantCounterValue > _occupantsPeakCounter.RawValue)
			{
				_occupantsPeakCounter.RawValue = occupantCounterValue;
			}
		}

		/// <summary>
		/// Lowers the overall occupant count without touching its peak; like OccupantIncrement it
		/// expects the counters to be set up already.
		/// </summary>
		private void OccupantDecrement()
		{
			_occupantsCounter.Decrement();
		}

		/// <summary>
		/// Counts one remote occupant, updating the overall occupant count and peak through
		/// OccupantIncrement and then the remote count and its peak.
		/// </summary>
		public void RemoteOccupantIncrement()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}
			this.OccupantIncrement();
			// Increment remote occupant counter and update peak value
			long remoteOccupantCounterValue = _remoteOccupantsCounter.Increment();
			if (remoteOccupantCounterValue > _remoteOccupantsPeakCounter.RawValue)
			{

				_remoteOccupantsPeakCounter.RawValue = remoteOccupantCounterValue;
			}
		}
		/// <summary>
		/// Removes one remote occupant from the overall and remote counts, leaving both peaks at
		/// their highest values.
		/// </summary>
		public void RemoteOccupantDecrement()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}
			this.OccupantDecrement();
			_remoteOccupantsCounter.Decrement();

		}
		/// <summary>
		/// Zeroes the overall sent and received totals, their per-second counters and peaks, then
		/// resets the private and groupchat message counters.
		/// </summary>
		private void MessagesReset()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}

			_messagesSent.RawValue = 0;
			_messagesSentPerSecondCounter.RawValue = 0;
			_messagesSentPerSecondPeakCounter.RawValue = 0;
			_messagesReceived.RawValue = 0;
			_messagesReceivedPerSecondCounter.RawValue = 0;
			_messagesReceivedPerSecondPeakCounter.RawValue = 0;
			
			// These two resets check the setup flag themselves, but here it is already set by the
			// check above.
			PrivateMessagesReset();
			GroupchatMessagesReset();
		}

		/// <summary>
		/// Counts one outgoing message in the total and in the per-second counter, then raises the
		/// sent peak if the per-second counter's returned count is higher.
		/// </summary>
		public void MessagesSentIncrement()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}
			// Increment messages out and messages out per second counters
			_messagesSent.Increment();
			long messagesPerSecondCounterValue = _messagesSentPerSecondCounter.Increment();

			// Check peak counter for messages out per second counter 
			// and update peak value if counter is higher than peak
			if (messagesPerSecondCounterValue > _messagesSentPerSecondPeakCounter.RawValue)
			{
				_messagesSentPerSecondPeakCounter.RawValue = messagesPerSecondCounterValue;
			}
		}

		/// <summary>
		/// Counts one incoming message; it mirrors MessagesSentIncrement, using the received total,
		/// the received per-second counter and the received peak.
		/// </summary>
		public void MessagesReceivedIncrement()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}

			// Increment messages in and messages in per second counters
			_messagesReceived.Increment();
			long messagesPerSecondCounterValue = _messagesReceivedPerSecondCounter.Increment();

			// Check peak counter for messages in per second counter 
			// and update peak value if counter is higher than peak
			if (messagesPerSecondCounterValue > _messagesReceivedPerSecondPeakCounter.RawValue)
			{
				_messagesReceivedPerSecondPeakCounter.RawValue = messagesPerSecondCounterValue;
			}
		}

		/// <summary>
		/// Returns a timer reading for StopProcessingMessage, StopProcessingPrivateMessage or
		/// StopProcessingGroupchatMessage.
		/// </summary>
		public long StartProcessingMessage()
		{
			return QueryPerformanceCounter();
		}

		/// <summary>
		/// Adds one processing time to the overall message average. The private and groupchat Stop
		/// methods also call this, so a message stopped through one of them must not be stopped
		/// here a second time.
		/// </summary>
		public void StopProcessingMessage(long startTime)
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}
			_averageMessageProcessingTimeCounter.IncrementBy(QueryPerformanceCounter() - startTime);
			_averageMessageProcessingTimeBaseCounter.Increment();

		}

		/// <summary>
		/// Zeroes the private sent and received totals, their per-second counters and peaks; the
		/// private processing time average is left as it is.
		/// </summary>
		public void PrivateMessagesReset()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}

			_privateMessagesSent.RawValue = 0;
			_privateMessagesSentPerSecondCounter.RawValue = 0;
			_privateMessagesSentPerSecondPeakCounter.RawValue = 0;
			_privateMessagesReceived.RawValue = 0;
			_privateMessagesReceivedPerSecondCounter.RawValue = 0;
			_privateMessagesReceivedPerSecondPeakCounter.RawValue = 0;

		}

		/// <summary>
		/// Counts one private message sent. The overall sent counters are updated first, then the
		/// private total and rate; the private peak is taken from NextValue rather than from the
		/// incremented count.
		/// </summary>
		public void PrivateMessagesSentIncrement()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}

			// The overall sent counters are updated here, so a private message must not also be
			// passed to MessagesSentIncrement.
			MessagesSentIncrement();
			_privateMessagesSent.Increment();
			_privateMessagesSentPerSecondCounter.Increment();

			// Check peak counter for messages out per second counter 
			// and update peak value if counter is higher than peak
			float messagesPerSecondCounterValue = _privateMessagesSentPerSecondCounter.NextValue();

			//occasionally returns 0, which is wrong. if so try again.
			if (messagesPerSecondCounterValue == 0)
			{
				messagesPerSecondCounterValue = _privateMessagesSentPerSecondCounter.NextValue();
			}
			// The float sample is compared with the integer peak, and only a higher sample
			// replaces it.
			if (messagesPerSecondCounterValue > _privateMessagesSentPerSecondPeakCounter.RawValue)
			{
				// Convert.ToInt64 rounds the float to the nearest whole number, and a value
				// exactly halfway rounds to the even neighbour, so 2.5 is stored as 2 and 3.5 as
				// 4.
				_privateMessagesSentPerSecondPeakCounter.RawValue = Convert.ToInt64(messagesPerSecondCounterValue);
			}
		}

		/// <summary>
		/// Counts one private message received, updating the overall received counters, then the
		/// private total and rate, then the private received peak from a NextValue sample.
		/// </summary>
		public void PrivateMessagesReceivedIncrement()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}

			this.MessagesReceivedIncrement();
			_privateMessagesReceived.Increment();
			_privateMessagesReceivedPerSecondCounter.Increment();

			// Check peak counter for messages in per second counter 
			// and update peak value if counter is higher than peak
			float messagesPerSecondCounterValue = _privateMessagesReceivedPerSecondCounter.NextValue();
			// A zero sample is read once more before the peak is compared; a second zero simply
			// fails the peak test.
			if(messagesPerSecondCounterValue == 0) {
				messagesPerSecondCounterValue = _privateMessagesReceivedPerSecondCounter.NextValue();
			}
			if (messagesPerSecondCounterValue > _privateMessagesReceivedPerSecondPeakCounter.RawValue)
			{
				// Stored as a rounded whole number, the same way as the sent peak.
				_privateMessagesReceivedPerSecondPeakCounter.RawValue = Convert.ToInt64(messagesPerSecondCounterValue);
			}
		}

		/// <summary>
		/// Returns a timer reading for StopProcessingPrivateMessage.
		/// </summary>
		public long StartProcessingPrivateMessage()
		{
			return QueryPerformanceCounter();
		}

		/// <summary>
		/// Records the elapsed ticks in the private processing average and its base, then passes
		/// the same start time to StopProcessingMessage for the overall average.
		/// </summary>
		public void StopProcessingPrivateMessage(long startTime)
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}
			_averagePrivateMessageProcessingTimeCounter.IncrementBy(QueryPerformanceCounter() - startTime);
			_averagePrivateMessageProcessingTimeBaseCounter.Increment();
			// The overall timing takes a fresh timer reading, so it can be a few ticks longer than
			// the private one for the same message.
			this.StopProcessingMessage(startTime);
		}

		/// <summary>
		/// Zeroes the groupchat sent and received totals, their per-second counters and peaks; the
		/// groupchat average time counters keep their values.
		/// </summary>
		public void GroupchatMessagesReset()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}

			_groupchatMessagesSent.RawValue = 0;
			_groupchatMessagesSentPerSecondCounter.RawValue = 0;
			_groupchatMessagesSentPerSecondPeakCounter.RawValue = 0;
			_groupchatMessagesReceived.RawValue = 0;
			_groupchatMessagesReceivedPerSecondCounter.RawValue = 0;
			_groupchatMessagesReceivedPerSecondPeakCounter.RawValue = 0;
		}

		/// <summary>
		/// Counts one groupchat message sent, in the same order as the private version: overall
		/// sent counters, groupchat total and rate, then the groupchat sent peak from a NextValue
		/// sample.
		/// </summary>
		public void GroupchatMessagesSentIncrement()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}
			// Updates the overall sent counters too, so the caller should not also call
			// MessagesSentIncrement for this message.
			this.MessagesSentIncrement();
			_groupchatMessagesSent.Increment();
			_groupchatMessagesSentPerSecondCounter.Increment();

			// Check peak counter for messages out per second counter 
			// and update peak value if counter is higher than peak
			float messagesPerSecondCounterValue = _groupchatMessagesSentPerSecondCounter.NextValue();
			// A zero sample is read once more before comparing, as in the private methods.
			if (messagesPerSecondCounterValue == 0)
			{
				messagesPerSecondCounterValue = _groupchatMessagesSentPerSecondCounter.NextValue();
			}
			// A higher sample is rounded to a whole number and stored as the new peak.
			if (messagesPerSecondCounterValue > _groupchatMessagesSentPerSecondPeakCounter.RawValue) { 
				_groupchatMessagesSentPerSecondPeakCounter.RawValue =Convert.ToInt64(messagesPerSecondCounterValue);
			}
		}

		/// <summary>
		/// Counts one groupchat message received: overall received counters first, then the
		/// groupchat total, rate and peak.
		/// </summary>
		public void GroupchatMessagesReceivedIncrement()
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}
			this.MessagesReceivedIncrement();
			_groupchatMessagesReceived.Increment();
			_groupchatMessagesReceivedPerSecondCounter.Increment();

			// Check peak counter for messages in per second counter 
			// and update peak value if counter is higher than peak
			float messagesPerSecondCounterValue = _groupchatMessagesReceivedPerSecondCounter.NextValue();
			// A zero sample triggers one more read before the peak is checked.
			if(messagesPerSecondCounterValue == 0) {
				messagesPerSecondCounterValue = _groupchatMessagesReceivedPerSecondCounter.NextValue();
			}
			if (messagesPerSecondCounterValue > _groupchatMessagesReceivedPerSecondPeakCounter.RawValue)
			{
				_groupchatMessagesReceivedPerSecondPeakCounter.RawValue = Convert.ToInt64(messagesPerSecondCounterValue);
			}
		}

		/// <summary>
		/// Returns a timer reading for StopProcessingGroupchatMessage.
		/// </summary>
		public long StartProcessingGroupchatMessage()
		{
			return QueryPerformanceCounter();
		}
		/// <summary>
		/// Adds the elapsed ticks to the groupchat processing average and its base, then records
		/// the same message in the overall average through StopProcessingMessage.
		/// </summary>
		public void StopProcessingGroupchatMessage(long startTime)
		{
			if (!_countersAreSetup)
			{
				SetupCounters();
			}
			_averageGroupchatMessageProcessingTimeCounter.IncrementBy(QueryPerformanceCounter() - startTime);
			_averageGroupchatMessageProcessingTimeBaseCounter.Increment();
			// The overall average takes a second timer reading, so this message is counted once in
			// each of the two averages.
			this.StopProcessingMessage(startTime);
		}
		#endregion
	}
}
