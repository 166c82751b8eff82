using System;
using System.Collections;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// A sorted collection of <see cref="PacketExtension"/> instances.
	/// </summary>
	public class PacketExtensions : CollectionBase
	{
		/// <summary>
		/// Adds a new <see cref="PacketExtension"/> to the internal
		/// Collection.
		/// </summary>
		/// <param name="item">
		/// A <see cref="PacketExtension"/> to add to the internal Collection.
		/// </param>
		/// <returns>
		/// Where the insertion was actually done.
		/// </returns>
		public int Add(PacketExtension item)
		{
			// Duplicates of the same extension type are accepted.
			if (null == item) throw new ArgumentNullException("item");
			try
			{
				// The returned index is the position before sorting, so it may no longer hold the
				// item once Sort has run.
				return List.Add(item);
			}
			finally
			{
				// Runs in finally, so the list is re-sorted even if the add throws.
				Sort();
			}
		}
		/// <summary>
		/// Determines whether or not the given item is contained in
		/// this collection.  Takes the type of the given PacketExtension
		/// for comparison purposes.
		/// </summary>
		/// <param name="item">
		/// PacketExtension to look for
		/// </param>
		/// <returns>
		/// True if an instance of item in in this collection
		/// </returns>
		public bool Contains(PacketExtension item)
		{
			if (null == item) throw new ArgumentNullException("item");
			// Matches by exact runtime type, so an instance of a derived type does not match a
			// base type.
			return this.Contains(item.GetType());
		}
		/// <summary>
		/// Determines whether or not a given <see cref="PacketExtension"/> type
		/// exists in the collection
		/// </summary>
		/// <param name="typeOfExtension">
		/// The <see cref="Type"/> of <see cref="PacketExtension"/> to see if
		/// it exists in the collection.
		/// </param>
		/// <returns>
		/// True if an instance of item in in this collection
		/// </returns>
		public bool Contains(Type typeOfExtension)
		{
			if (typeOfExtension == null) throw new ArgumentNullException("typeOfExtension");
			int len = this.Count;
			for (int i = 0; i < len; i++)
			{
				PacketExtension packetExt = this[i];
				if (packetExt.GetType() == typeOfExtension)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes all instances of a particular type of
		/// <see cref="PacketExtension" /> from the collection based
		/// on the type of packet extension provided
		/// </summary>
		/// <param name="item">
		/// An instance of the <see cref="PacketExtension" /> 
		/// of which to remove instances of from the 
		/// <see cref="PacketExtensions" /> collection.
		/// </param>
		public void Remove(PacketExtension item)
		{
			// Only the first element whose exact type matches is removed, and other elements of
			// that type stay. An empty collection never touches item, so a null item throws only
			// when the collection has elements.
			int matchIndex = -1;
			int len = this.Count;
			for (int i = 0; i < len; i++)
			{
				PacketExtension packetExt = this[i];
				if (packetExt.GetType() == item.GetType())
				{
					matchIndex = i;
					break;
				}
			}
			if (matchIndex != -1)
			{
				RemoveAt(matchIndex);
			}
			// Re-sorts even when nothing was removed.
			this.Sort();
		}

		/// <summary>
		/// Explicitly sorts the PacketExtensions collection
		/// </summary>
		public void Sort()
		{
			InnerList.Sort(new PacketExtensionSorter());
		}

		/// <summary>
		/// Gets a <see cref="PacketExtension"/> from the internal collection.
		/// </summary>
		/// <remarks>
		/// Takes the type of the given PacketExtension
		/// for comparison purposes.
		/// </remarks>
		/// <param name="instance">
		/// Example instance of a <see cref="PacketExtension"/> to get
		/// out of the internal store.
		/// </param>
		/// <returns>
		/// A <see cref="PacketExtension"/> retrieved from the stored collection.
		/// </returns>
		public PacketExtension this[PacketExtension instance]
		{
			get
			{
				return this[instance.GetType()];
			}
		}

		/// <summary>
		/// Gets a <see cref="PacketExtension"/> from the internal collection.
		/// </summary>
		/// <param name="typeOfExtension">
		/// <see cref="Type"/> of <see cref="PacketExtension"/> instance to 
		/// retrieve
		/// </param>
		/// <returns>
		/// A <see cref="PacketExtension"/> retrieved from the stored collection.
		/// </returns>
		public PacketExtension this[Type typeOfExtension]
		{
			get
			{
				// Returns the first element in sorted order with exactly this type, or null if
				// none matches.
				if (typeOfExtension == null) throw new ArgumentNullException("typeOfExtension");
				int len = this.Count;
				for (int i = 0; i < len; i++)
				{
					PacketExtension packetExt = this[i];
					if (packetExt.GetType() == typeOfExtension)
					{
						return (PacketExtension) List[i];
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Gets a <see cref="PacketExtension"/> from the internal collection
		/// with a particular index.
		/// </summary>
		/// <param name="index">
		/// Index of the <see cref="PacketExtension"/> instance to retrieve
		/// </param>
		/// <returns>
		/// A <see cref="PacketExtension"/> retrieved from the stored collection.
		/// </returns>
		public PacketExtension this[int index]
		{
			get
			{
				return (PacketExtension) List[index];
			}
		}
	}
}
