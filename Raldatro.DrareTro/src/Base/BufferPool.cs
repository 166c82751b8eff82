using System;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Represents a pool of byte array objects
	/// </summary>
	public class BufferPool : ObjectPoolBase, Raldatro.Proxy.Server.IByteBufferPool
	{
		/// <summary>
		/// Holds the size of the buffers in this pool
		/// </summary>
		private int _bufferSize;

		/// <summary>
		/// Creates a new BufferPool object
		/// </summary>
		public BufferPool() : this(Raldatro.DrareTro.Base.Configuration.BufferPoolConfig.DefaultInitialCount, Raldatro.DrareTro.Base.Configuration.BufferPoolConfig.DefaultGrowthCount, Raldatro.DrareTro.Base.Configuration.BufferPoolConfig.DefaultBufferSize)
		{
			//none
		}

		/// <summary>
		/// Creates a new BufferPool object
		/// </summary>
		/// <param name="config">The configuration for the pool</param>
		public BufferPool(Raldatro.DrareTro.Base.Configuration.BufferPoolConfig config) 
			: this(config.InitialAllocationCount, config.GrowthCount, config.BufferSize)
		{
			//none
		}

		/// <summary>
		/// Creates a new BufferPool object
		/// </summary>
		/// <param name="initialAllocCount">Number of items to create in the beginning</param>
		/// <param name="sizeOfGrowth">When the pool is empty, this the number of items to create</param>
		/// <param name="sizeOfBuffer">Size of the buffer</param>
		public BufferPool(int initialAllocCount, int sizeOfGrowth, int sizeOfBuffer)
		{
			// Set before Initialize, because the pool may create buffers during initialisation
			// through GetObjectInstance.
			this.BufferSize = sizeOfBuffer;

			// A 1/1 configuration, the default, is passed false for the third Initialize flag;
			// every other configuration passes true.
			if (initialAllocCount == 1 && sizeOfGrowth == 1)
			{
				Initialize(initialAllocCount, sizeOfGrowth, false);
			}
			else
			{
				Initialize(initialAllocCount, sizeOfGrowth, true);
			}
		}

		/// <summary>
		/// Checks a byte array back into the pool
		/// </summary>
		/// <param name="b">The byte array</param>
		public void CheckIn( byte[] b )
		{
			CheckInObject(b);
		}

		/// <summary>
		/// Checks a byte array out of the pool
		/// </summary>
		/// <returns>A checked out bye array</returns>
		public byte[] CheckOut()
		{
			return (byte[])CheckOutObject();
		}

		/// <summary>
		/// Creates an instance of an object (a byte array) 
		/// of the specified size
		/// </summary>
		/// <returns>A newly created object instance</returns>
		protected override object GetObjectInstance()
		{
			// Every buffer in the pool has the same size, BufferSize at the moment it is created.
			return new byte[_bufferSize];
		}

		/// <summary>
		/// Gets the size of the buffers in this pool
		/// </summary>
		public int BufferSize
		{
			get
			{
				return _bufferSize;
			}
			set
			{
				// Sizes below one are rejected, so zero-length buffers are never made.
				if (value < 1)
					throw new ArgumentException("value must not be less than 1");
				
				_bufferSize = value;
			}
		}
	}
}
