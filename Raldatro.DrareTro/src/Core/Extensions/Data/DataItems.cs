using System; 
using System.Collections; 
using System.Xml; 

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.Data
{
    /// <summary>
    /// Container for DataItem instances
    /// </summary>
    public class DataItems : CollectionBase, ICloneable
	{
        /// <summary>
        /// Every Add overload and every read holds the list's SyncRoot, so callers that lock
        /// SyncRoot can run several steps atomically.
        /// </summary>
        public void Add(DataFields fields)
        {
            lock (SyncRoot)
            {
                List.Add(new DataItem(fields));
            }
        }

		/// <summary>
		/// Add a new <see cref="DataItem"/> instance.
		/// </summary>
		/// <param name="item"><see cref="DataItem"/> to add.</param>
        public void Add(DataItem item)
        {
            lock (SyncRoot)
            {
                List.Add(item);
            }
        }

        public void Add(XmlElement item)
        {
            lock (SyncRoot)
            {
                List.Add(new DataItem(item));
            }
        }

        /// <summary>
        /// Deep copy: each item is cloned, so changing the copy leaves this collection untouched.
        /// The lock is held for the whole loop, so the count cannot shift mid-copy.
        /// </summary>
        public object Clone()
        {
            lock (SyncRoot)
            {
                DataItems newItems = new DataItems();
                int count;
                int index;

                count = Count;
                for (index = 0; index < count; index++)
                {
                    newItems.Add((DataItem)this[index].Clone());
                }
                return newItems;
            }
        }

		/// <summary>
		/// Removes a <see cref="DataItem"/> instance.
		/// </summary>
		/// <param name="item"><see cref="DataItem"/> to remove.</param>
        public void Remove(DataItem item)
        {
            lock (SyncRoot)
            {
                List.Remove(item);
            }
        }

		/// <summary>
		/// <see cref="DataItem"/> at the specified index.
		/// </summary>
		/// <value><see cref="DataItem"/> at the specified index.</value>
		public DataItem this[int index]
		{
			get
			{
				DataItem returnValue;
                lock (SyncRoot)
                {
					// An index outside 0..Count-1 throws from the inner list while the lock is
					// held; the lock is still released on the way out.
					returnValue = (DataItem)List[index];
                }
				return returnValue;
			}
		}

        /// <summary>
        /// Returns the inner list's own sync object, so code outside the class can share the same
        /// lock as these methods.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return List.SyncRoot;
            }
        }

    }
}
