using System;
using System.Xml;

namespace Raldatro.DrareTro.Base.Configuration
{
	/// <summary>
	/// Defines the configuration for the BufferManager pool.
	/// </summary>
	public class BufferPoolConfig
	{
		/// <summary>
		/// The default size that a buffer should be allocated.
		/// </summary>
		public const int	DefaultBufferSize = 16384;

		/// <summary>
		/// The default rate for how many buffer will be allocated once the initial number of buffers has been allocated.
		/// </summary>
		public const int DefaultGrowthCount = 1;

		/// <summary>
		/// The default number of buffers that will be allocated immediately.
		/// </summary>
		public const int	DefaultInitialCount = 1;

		/// <summary>
		/// Internal.
		/// </summary>
		private int _bufferSize;

		/// <summary>
		/// Internal.
		/// </summary>
		private int _growthCount;

		/// <summary>
		/// Internal.
		/// </summary>
		private int _initialCount;

		/// <summary>
		/// Initializes a new instance of the <see cref="BufferPoolConfig"/> class with default values.
		/// </summary>
		/// <returns>Not applicable.</returns>
		/// <remarks>Not applicable.</remarks>
		public BufferPoolConfig()
		{
			// set the defaults..
			SetDefaults();
		}

		/// <summary>
		/// Gets the properties of the buffer pool into the given XmlElement.
		/// </summary>
		/// <param name="ele"></param>
		/// <returns>Not applicable.</returns>
		/// <remarks>Not applicable.</remarks>
		public void GetProperties(XmlElement ele)
		{
			// These attribute names must match the ones SetProperties reads back.
			ele.SetAttribute("initialcount", _initialCount.ToString());
			ele.SetAttribute("buffersize", _bufferSize.ToString());
			ele.SetAttribute("growthcount", _growthCount.ToString());
		}

		/// <summary>
		/// Defaults are one buffer allocated up front, 16384 bytes each, growing by one buffer at a
		/// time.
		/// </summary>
		private void SetDefaults()
		{
			// set defaults
			_initialCount = DefaultInitialCount;
			_growthCount = DefaultGrowthCount;
			_bufferSize = DefaultBufferSize;
		}

		/// <summary>
		/// Sets the properties of the buffer pool from the settings given in the element.
		/// </summary>
		/// <param name="ele">The element that contains the settings for the buffer pool.</param>
		/// <returns>Not applicable.</returns>
		/// <remarks>Not applicable.</remarks>
		public void SetProperties(XmlElement ele)
		{
			// An element with no attributes resets all three values to the defaults. Otherwise
			// each value goes through its property setter, so out-of-range values throw
			// ArgumentException.
			if (!ele.HasAttributes)
			{
				// apply the default values..
				SetDefaults();
				return;
			}

			// get the data out of the element.
			InitialAllocationCount		= XMLNodeUtilities.GetIntegerAttribute(ele, "initialcount");
			// BufferSize and GrowthCount must be at least 1, while InitialAllocationCount may be
			// 0.
			BufferSize	= XMLNodeUtilities.GetIntegerAttribute(ele, "buffersize");
			GrowthCount		= XMLNodeUtilities.GetIntegerAttribute(ele, "growthcount");
		}

		/// <summary>
		/// Gets or sets the size of each buffer to be allocated.
		/// </summary>
		/// <remarks>The value of this property cannot be negative.</remarks>
		/// <exception cref="ArgumentException">An attempt was made to set a negative value on this property.</exception>
		public int BufferSize
		{
			get { return _bufferSize; }

			set
			{
				// make sure we can't be set to 0..
				if (value < 1)
					throw new ArgumentException("value must be greater than or equal to 1");

				// Values below 1 never reach this field.
				_bufferSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the rate at which new buffers will be allocated when new buffers are needed after the allocation count has been exceeded.
		/// </summary>
		/// <exception cref="ArgumentException">An attempt was made to set a negative value on this property.</exception>
		public int GrowthCount
		{
			get { return _growthCount; }

			set
			{
				// make sure we can't be set to 0.
				if(value <  1)
					throw new ArgumentException("value must be greater than or equal to 1");

				// Values below 1 never reach this field.
				_growthCount = value;
			}
		}

		/// <summary>
		/// Gets or sets the initial number of buffers to allocate when the <see cref="BufferManager"/> is constructed.
		/// </summary>
		/// <exception cref="ArgumentException">An attempt was made to set a negative value on this property.</exception>
		public int InitialAllocationCount
		{
			get { return _initialCount; }

			set
			{
				// make sure we can't be set to 0 (negative).
				if(value < 0)
					throw new ArgumentException("value must be greater than or equal to 0");

				// Zero is accepted here, unlike BufferSize and GrowthCount; only negative values
				// are rejected.
				_initialCount = value;
			}
		}
	}
}
