/*
 * Typed list of database update steps. GetStartingIndex sorts the list in place using each step's
 * own comparison, then returns the index of the first step whose FromVersion equals the given
 * version, or -1 if none does.
 */
using System;
using System.Collections;
using System.Data.Common;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	public class DatabaseUpdateStepCollection : CollectionBase
	{
		public int Add(DatabaseUpdateStep item)
		{
			return (List.Add(item));
		}

		public DatabaseUpdateStep this[int index]
		{
			get
			{
				return ((DatabaseUpdateStep)(List[index]));
			}
		}

		public int GetStartingIndex(Version fromVersion)
		{
			Sort();
			for (int i = 0, size = Count; i < size; ++i)
			{
				if (fromVersion.Equals(this[i].FromVersion))
					return i;
			}
			return -1; // Not found
		}

		public void Sort() 
		{
			InnerList.Sort(); 
		}
	}
}
