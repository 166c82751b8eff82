/*
 * Wraps a System.Diagnostics.PerformanceCounter so that a failure to create, update, read or
 * dispose it becomes a zero return instead of an exception. A static flag shared by every instance
 * records whether counters work, and a failure in any instance clears it, so instances constructed
 * later skip creating a counter. For Increment, Decrement and IncrementBy, the first call on an
 * instance decides _isSafe, and later calls touch the counter only if that first call found it
 * usable. NextValue and RawValue check the shared flag on every call instead.
 */
using System;
using System.Diagnostics;

namespace Raldatro.DrareTro.Base
{
	public class SafePerformanceCounter : IDisposable
	{
		#region Public Static Variables
		/// <summary>
		/// Once false, new instances create no counter, and NextValue and RawValue on all instances
		/// return 0.
		/// </summary>
		public static bool PerformanceCountersEnabled
		{
			get
			{
				return _PerformanceCountersEnabled;
			}
			set
			{
				_PerformanceCountersEnabled = value;
			}
		}
		#endregion

		#region Private Variables
		private PerformanceCounter _performanceCounter;
		/// <summary>
		/// Stays true until the first Increment, Decrement or IncrementBy call, which fixes _isSafe
		/// for the rest of the instance's life.
		/// </summary>
		private bool _firstTimeCalled = true;
		private static bool _PerformanceCountersEnabled = true;
		/// <summary>
		/// Set only on the first update call; when false, every later update call returns 0 without
		/// touching the counter.
		/// </summary>
		private bool _isSafe;
		#endregion

		#region Construction

		public SafePerformanceCounter(string CategoryName,string Name)
		{
			if (PerformanceCountersEnabled)
			{
				try
				{
					try
					{
						// The first attempt names the local machine with an empty instance name;
						// ReadOnly must be false before Increment or RawValue writes are allowed.
						this._performanceCounter = new PerformanceCounter(CategoryName,Name,String.Empty,Environment.MachineName);
						this._performanceCounter.ReadOnly = false;
					}
					catch
					{
						try
						{
							// Falls back to the local writable overload; if this also throws,
							// counters are switched off for every instance.
							this._performanceCounter = new PerformanceCounter(CategoryName,Name,false);
							this._performanceCounter.ReadOnly = false;
						}
						catch
						{
							PerformanceCountersEnabled = false;
							this._performanceCounter = null;							
						}
					}
				}
				catch
				{
					// Can't create counters
					PerformanceCountersEnabled = false;
					this._performanceCounter = null;
				}
			}
			else
			{
				this._performanceCounter = null;
			}
		}
		#endregion

		public static void CreateCategory(string name, string help, CounterCreationDataCollection data)
		{
			// Creates a single-instance category; the other overload lets the caller pick the
			// category type, and neither overload catches failures from Create.
			PerformanceCounterCategory.Create(name,help,PerformanceCounterCategoryType.SingleInstance,data);
		}

		public static void CreateCategory(string name, string help, PerformanceCounterCategoryType categoryType, CounterCreationDataCollection data)
		{
			PerformanceCounterCategory.Create(name,help,categoryType,data);
		}

		[DebuggerStepThrough]
		public long Decrement()
		{
			if (this._firstTimeCalled)
			{
				try
				{
					// Only the first call checks the shared flag; its result fixes _isSafe, and
					// the finally block clears _firstTimeCalled whether this returns or throws.
					if (PerformanceCountersEnabled && (this._performanceCounter != null))
					{
						this._isSafe = true;
						return this._performanceCounter.Decrement();
					}
					else
					{
						this._isSafe = false;
						return 0;
					}
				}
				catch (Exception exc)
				{
					// A throw on the first call leaves this instance returning 0 from then on and
					// switches counters off for every instance.
					this._isSafe = false;
					this._performanceCounter = null;

					// Performance counters don't work
					PerformanceCountersEnabled = false;
					
					return 0;
				}
				finally
				{
					this._firstTimeCalled = false;
				}
			}
			else
			{
				// Later calls ignore the shared flag; a throw here returns 0 but leaves both the
				// counter and the flag unchanged.
				if(this._isSafe && (this._performanceCounter != null))
				{
					try
					{
						return this._performanceCounter.Decrement();
					}
					catch
					{
						return 0;
					}
				}
				else
				{
					return 0;
				}
			}
		}

		public void Dispose()
		{
			try
			{
				if (this._performanceCounter != null)
					this._performanceCounter.Dispose();
			}
			catch (Exception exc)
			{
				// A failed Dispose also switches counters off for every instance.
				_PerformanceCountersEnabled = false;
				this._performanceCounter = null;
			}
		}

		/// <summary>
		/// Follows the same first-call pattern as Decrement.
		/// </summary>
		public long Increment()
		{
			if (this._firstTimeCalled)
			{
				try
				{
					if (_PerformanceCountersEnabled && (this._performanceCounter != null))
					{
						this._isSafe = true;
						return this._performanceCounter.Increment();
					}
					else
					{
						this._isSafe = false;
						return 0;
					}
				}
				catch (Exception exc)
				{
					this._isSafe = false;
					this._performanceCounter = null;

					// Performance counters don't work
					PerformanceCountersEnabled = false;
					
					return 0;
				}
				finally
				{
					this._firstTimeCalled = false;
				}
			}
			else
			{
				if(this._isSafe && (this._performanceCounter != null))
				{
					try
					{
						return this._performanceCounter.Increment();
					}
					catch
					{
						return 0;
					}
				}
				else
				{
					return 0;
				}
			}
		}
		/// <summary>
		/// Follows the same first-call pattern as Decrement, adding Value instead of one.
		/// </summary>
		[DebuggerStepThrough]
		public long IncrementBy(long Value)
		{
			if (this._firstTimeCalled)
			{
				try
				{
					if (_PerformanceCountersEnabled && (this._performanceCounter != null))
					{
						this._isSafe = true;
						return this._performanceCounter.IncrementBy(Value);
					}
					else
					{
						this._isSafe = false;
						return 0;
					}
				}
				catch (Exception exc)
				{
					this._isSafe = false;
					this._performanceCounter = null;

					// Performance counters don't work
					PerformanceCountersEnabled = false;

					return 0;
				}
				finally
				{
					this._firstTimeCalled = false;
				}
			}
			else
			{
				if(this._isSafe && (this._performanceCounter != null))
				{
					try
					{
						return this._performanceCounter.IncrementBy(Value);
					}
					catch
					{
						return 0;
					}
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Checks the shared flag on every call, so this returns 0 once any instance has failed,
		/// even if this counter still works.
		/// </summary>
		[DebuggerStepThrough]
		public float NextValue()
		{
			try
			{
				if(_PerformanceCountersEnabled && (this._performanceCounter != null))
				{
					return this._performanceCounter.NextValue();
				}
				else
				{
					return 0;
				}
			}
			catch (Exception)
			{
				this._performanceCounter = null;

				// Performance counters don't work
				PerformanceCountersEnabled = false;

				return 0;
			}
		}

		public long RawValue
		{
			get
			{
				try
				{
					if(_PerformanceCountersEnabled && (this._performanceCounter != null))
					{
						return this._performanceCounter.RawValue;
					}
					else
					{
						return 0;
					}
				}
				catch (Exception exc)
				{
					this._performanceCounter = null;

					// Performance counters don't work
					PerformanceCountersEnabled = false;

					return 0;
				}
			}
			// The write is dropped silently when counters are disabled or this counter is null.
			set
			{
				try
				{
					if(_PerformanceCountersEnabled && (this._performanceCounter != null))
					{
						this._performanceCounter.RawValue = value;
					}
				}
				catch (Exception exc)
				{
					// Performance counters don't work
					PerformanceCountersEnabled = false;
					this._performanceCounter = null;
				}
			}
		}
	}
}
