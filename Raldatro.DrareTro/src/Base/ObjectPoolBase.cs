/*
 * Keeps a FIFO queue of reusable objects that the subclass creates through GetObjectInstance. A
 * subclass must call one of the Initialize overloads first, because that is where the queue is
 * built. After that, CheckOutObject and CheckInObject move objects out of and back into the queue
 * under the queue's SyncRoot lock. A check-out from an empty queue first grows the pool by
 * GrowthCount objects. The performance counters are static, so every pool instance shares them.
 * Dispose drains the queue and disposes the pooled items; after that, the methods and the count
 * properties throw ObjectDisposedException.
 */
using System;
using System.Collections;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// 
	/// </summary>
	public abstract class ObjectPoolBase : IDisposable
	{
		#region Private Static Data Members
		/// <summary>
		/// These counters are shared by all pools and looked up once in the static constructor. Any
		/// of them can be null if the lookup failed, which is why every use is null-checked.
		/// </summary>
		private static SafePerformanceCounter _checkInsCounter;
		private static SafePerformanceCounter _checkOutsCounter;
		private static SafePerformanceCounter _growthOperationsCounter;
		private static SafePerformanceCounter _totalItemsManagedCounter;
		private static SafePerformanceCounter _checkInsPerSecondCounter;
		private static SafePerformanceCounter _checkOutsPerSecondCounter;
		#endregion
		#region Private Data Members
		/// <summary>
		/// Declared volatile so that the unlocked checks at the top of each method see a value set
		/// by Dispose on another thread.
		/// </summary>
		private volatile bool _disposed;
		/// <summary>
		/// When true, AddObjects calls GC.Collect before and after building each batch, and
		/// Initialize and a growing CheckOutObject then wait for pending finalizers.
		/// </summary>
		private bool _gcOnPoolGrowth = true;
		/// <summary>
		/// The batch size added when a check-out finds the queue empty. The setter rejects values
		/// below 1, so a growth always leaves at least one object for the Dequeue that follows it.
		/// </summary>
		private int _growthCount = 1;
		/// <summary>
		/// The number of objects created by Initialize. Zero is allowed: the queue then starts
		/// empty and the first CheckOutObject triggers a growth.
		/// </summary>
		private int _initialCount = 1;
		/// <summary>
		/// Null until Initialize runs. Its SyncRoot is the single lock that guards every read and
		/// write of the queue.
		/// </summary>
		private Queue _queue;
		#endregion
		#region Static Constructor
		static ObjectPoolBase()
		{
			// A failure to get any counter is swallowed, so the pool still works without
			// instrumentation. Counters assigned before the failure stay set, and the later ones
			// stay null.
			try
			{
				_checkInsCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Objects Checked Into the Pool");
				_checkInsCounter.RawValue = 0;

				_checkOutsCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Objects Checked Out of the Pool");
				_checkOutsCounter.RawValue = 0;

				_growthOperationsCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Number of times the object pool has been grown");
				_growthOperationsCounter.RawValue = 0;

				_totalItemsManagedCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Number of items managed by the object pool");
				_totalItemsManagedCounter.RawValue = 0;

				// Unlike the four counters above, the per-second counters are not reset to zero.
				_checkInsPerSecondCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Objects Checked Into the Pool / Sec");
				_checkOutsPerSecondCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Objects Checked Out of the Pool / Sec");
			}
			catch(Exception)
			{
			}
		}
		#endregion
		#region Constructor
		/// <summary>
		/// 
		/// </summary>
		protected ObjectPoolBase()
		{
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// 
		/// </summary>
		/// <param name="count"></param>
		private void AddObjects (int count)
		{
			if (_disposed)
				throw new ObjectDisposedException ("ObjectPoolBase");

			if (_growthOperationsCounter != null) _growthOperationsCounter.Increment ();

			if (_gcOnPoolGrowth) 
			{
				// Garbage is collected before and after allocating the batch when the _gcOnPoolGrowth option
				// is on.
				GC.Collect ();
			}

			// Runs from 1 to count inclusive, so count objects are created; for example, a
			// GrowthCount of 5 adds 5 objects. AddObjects takes no lock itself, so every caller
			// invokes it while holding SyncRoot.
			for (int i = 1; i <= count; i++)
			{
				object o = GetObjectInstance ();
				_queue.Enqueue (o);
			}

			if (_totalItemsManagedCounter != null) _totalItemsManagedCounter.IncrementBy (count);

			if (_gcOnPoolGrowth) 
			{
				GC.Collect ();
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="o"></param>
		protected void CheckInObject (object o)
		{
			if (_disposed)
				throw new ObjectDisposedException ("ObjectPoolBase");

			// A returned object goes to the tail of the queue, so the objects that have been idle
			// longest are handed out first.
			lock (_queue.SyncRoot)
			{
				_queue.Enqueue (o);
			}
			
			if (_checkInsCounter != null) _checkInsCounter.Increment ();
			if (_checkInsPerSecondCounter != null) _checkInsPerSecondCounter.Increment();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		protected object CheckOutObject()
		{
			if (_disposed)
				throw new ObjectDisposedException ("ObjectPoolBase");

			object o;
			bool newlyAdded = false;
			lock (_queue.SyncRoot)
			{
				// Worked example: the queue is empty and GrowthCount is 3. Three objects are
				// created, one is dequeued and returned, and two stay in the queue. Because all of
				// this happens under the lock, concurrent callers cannot see the queue between the
				// growth and the dequeue.
				if (_queue.Count == 0)
				{
					this.AddObjects (GrowthCount);		// grow the Pool
					newlyAdded = true;
				}
				o = _queue.Dequeue ();
			}

			// Give the Pool a chance to grow
			if (newlyAdded && _gcOnPoolGrowth)
			{
				// This wait runs after the lock is released, so other callers are not blocked
				// while finalizers finish.
				GC.WaitForPendingFinalizers();
			}
			
			if (_checkOutsCounter != null) _checkOutsCounter.Increment();
			if (_checkOutsPerSecondCounter != null) _checkOutsPerSecondCounter.Increment();

			return o;
		}

		/// <summary>
		/// 
		/// </summary>
		public void Dispose ()
		{
			if (!_disposed)
			{
				Dispose (true);
				// Finalization is suppressed only on the first Dispose; later calls do nothing.
				GC.SuppressFinalize (this);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose (bool disposing)
		{
			if (disposing)
			{
				lock (_queue.SyncRoot)
				{
					// The flag is tested and set inside the lock, so two concurrent Dispose calls
					// drain the queue only once.
					if (!_disposed)
					{
						_disposed = true;

						// Dispose ALL objects in the pool - best effort
						while (_queue.Count > 0)
						{
							object o = _queue.Dequeue ();
							
							try
							{
								// Only objects that are in the queue at this point are disposed;
								// objects that are still checked out are left alone. An exception
								// from one item is swallowed, so the remaining items are still
								// disposed.
								if (o is IDisposable)
									((IDisposable)o).Dispose ();
							}
							catch
							{
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		protected void Initialize()
		{
			if (_disposed)
				throw new ObjectDisposedException ("ObjectPoolBase");

			// Each call builds a new queue with a starting capacity of _initialCount, replacing
			// any previous one.
			_queue = new Queue (_initialCount);
			
			lock (_queue.SyncRoot)
			{
				this.AddObjects (_initialCount);
			}

			if (_gcOnPoolGrowth)
				GC.WaitForPendingFinalizers ();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="initial"></param>
		/// <param name="growth"></param>
		protected void Initialize (int initial, int growth)
		{
			if (_disposed)
				throw new ObjectDisposedException ("ObjectPoolBase");

			// These property setters validate their values, so an invalid count throws
			// ArgumentException before any object is created.
			this.InitialAllocationCount = initial;
			this.GrowthCount = growth;
			this.Initialize ();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="initial"></param>
		/// <param name="growth"></param>
		/// <param name="gcOnPoolGrowth"></param>
		protected void Initialize (int initial, int growth, bool gcOnPoolGrowth)
		{
			if (_disposed)
				throw new ObjectDisposedException ("ObjectPoolBase");

			this.InitialAllocationCount = initial;
			this.GrowthCount = growth;
			_gcOnPoolGrowth = gcOnPoolGrowth;
			this.Initialize ();
		}
		#endregion
		#region Properties
		/// <summary>
		/// 
		/// </summary>
		protected int CurrentQueueLength
		{
			get
			{
				if (_disposed)
					throw new ObjectDisposedException ("ObjectPoolBase");

				int count;
				lock (_queue.SyncRoot)
				{
					count = _queue.Count;
				}
				return count;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public int GrowthCount
		{
			get
			{
				if (_disposed)
					throw new ObjectDisposedException ("ObjectPoolBase");

				return _growthCount;
			}
			set
			{
				// The range check comes before the disposed check, so a bad value throws
				// ArgumentException even on a disposed pool.
				if (value < 1)
					throw new ArgumentException("value must be greater than or equal to 1");

				if (_disposed)
					throw new ObjectDisposedException ("ObjectPoolBase");

				_growthCount = value;
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		public int InitialAllocationCount
		{
			get
			{
				if (_disposed)
					throw new ObjectDisposedException ("ObjectPoolBase");

				return _initialCount;
			}
			set
			{
				if (value < 0)
					throw new ArgumentException("value must be greater than or equal to 0");

				if (_disposed)
					throw new ObjectDisposedException ("ObjectPoolBase");

				_initialCount = value;
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		protected Queue InnerQueue
		{
			// Unlike the other members, InnerQueue and SyncRoot do not check _disposed; they
			// expose the live queue and its lock to subclasses.
			get
			{
				return _queue;
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		protected object SyncRoot
		{
			get
			{
				return _queue.SyncRoot;
			}
		}
		#endregion
		#region Abstract Methods
		/// <summary>
		/// 
		/// </summary>
		protected abstract object GetObjectInstance ();
		#endregion
	}
}
