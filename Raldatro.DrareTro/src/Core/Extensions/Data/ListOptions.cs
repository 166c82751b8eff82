using System;
using System.Xml;
using System.Collections;

using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Extensions.Data
{
	/// <summary>
	/// Collection of ListOption objects.
	/// </summary>
	public class ListOptions : CollectionBase, ICloneable
	{
		/// <summary>
		/// Create a new instance of ListOptions
		/// </summary>
		public ListOptions()
		{}

		/// <summary>
		/// Create a new instance of ListOptions
		/// </summary>
		/// <param name="initialValues">Initial values to add.</param>
		public ListOptions(string[] initialValues) : base(initialValues.Length)
		{
			// A null array throws here at Length, before AddRange is reached.
			AddRange(initialValues);
		}

		/// <summary>
		/// Add a new ListOption to the collection
		/// </summary>
		/// <param name="item">ListOption to add.</param>
		public void Add( ListOption item )
		{
			lock(SyncRoot)
			{
				List.Add(item);
			}
		}

		/// <summary>
		/// Add a new ListOption to the collection.
		/// </summary>
		/// <param name="value">Provide value for ListOption.</param>
		public void Add(string value)
		{
			lock(SyncRoot)
			{
				List.Add(new ListOption(value));
			}
		}

		/// <summary>
		/// Add a new ListOption to the collection by reading the specified XmlElement.
		/// </summary>
		/// <param name="item"></param>
		public void Add(XmlElement item)
		{
			lock(SyncRoot)
			{
				List.Add(new ListOption(item));
			}
		}
	
		/// <summary>
		/// Add a new ListOption to the collection.
		/// </summary>
		/// <param name="label">Provide label for ListOption.</param>
		/// <param name="value">Provide value for ListOption.</param>
		public void Add(string label, string value)
		{
			lock(SyncRoot)
			{
				List.Add(new ListOption(label, value));
			}
		}

		/// <summary>
		/// Add a new ListOption to the collection using the given 
		/// list of values.
		/// </summary>
		/// <param name="values">Values to add.</param>
		public void AddRange(string[] values)
		{
			lock(SyncRoot)
			{
				for(int i = 0; i < values.Length; i++)
				{
					string value = values[i];
					List.Add(new ListOption(value));
				}
			}
		}

		/// <summary>
		/// Clone this instance.
		/// </summary>
		/// <returns>Copy of this instance.</returns>
		public object Clone()
		{
			// Deep copy under the lock so that a concurrent Add cannot change Count during the
			// loop.
			ListOptions retVal = new ListOptions();
			
			lock(SyncRoot)
			{
				for(int i = 0, count = this.Count; i < count; i++)
				{
					retVal.Add((ListOption)this[i].Clone());
				}
			}
			return retVal;
		}


		/// <summary>
		/// Find the ListOption with the specified value.
		/// </summary>
		/// <param name="val">Value to find.</param>
		/// <returns>The found ListOption.  Null if not found.</returns>
		public ListOption FindByValue(string val)
		{
			// A null argument throws; an option whose value is null throws a
			// NullReferenceException on Equals.
			if(val == null)
				throw new ArgumentNullException("val");

			lock(SyncRoot)
			{
				foreach(ListOption option in base.List)
				{
					if(option.Value.Equals(val))
						return option;
				}
				return null;
			}
		}

		/// <summary>
		/// Removes a ListOption from the collection.
		/// </summary>
		/// <param name="item">ListOption to be removed.</param>
		public void Remove(ListOption item)
		{
			lock(SyncRoot)
			{
				List.Remove(item);
			}
		}
		
		public ListOption this[int index]
		{
			get
			{
				lock(SyncRoot)
				{
					return (ListOption)base.List[index];
				}
			}
		}

		/// <summary>
		/// Provides thread safe access.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this.List.SyncRoot;
			}
		}

		/// <summary>
		/// A snapshot array; changing it does not change the options.
		/// </summary>
		public string[]	Values
		{
			get
			{
				lock(SyncRoot)
				{
					string[] retVal = new string[this.Count];
					for(int i = 0; i < this.Count; i++)
					{
						retVal[i] = ((ListOption)this.InnerList[i]).Value;
					}

					return retVal;
				}
			}
		}
	}
}
