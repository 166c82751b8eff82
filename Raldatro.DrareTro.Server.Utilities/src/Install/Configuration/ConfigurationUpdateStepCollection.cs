/*
 * Holds configuration update steps and finds the step where an upgrade from a given version
 * begins.
 */
namespace Raldatro.DrareTro.Server.Utilities.Install.Configuration
{
	public class ConfigurationUpdateStepCollection : System.Collections.CollectionBase
	{
		public int Add(ConfigurationUpdateStep item)
		{
			return base.List.Add(item);
		}

		public ConfigurationUpdateStep this[int index]
		{
			get
			{
				return (ConfigurationUpdateStep) base.List[index];
			}
		}

		/// <summary>
		/// Sorts the list in place first, so the returned index is a position in sorted order;
		/// gives the first step whose FromVersion equals fromVersion exactly, or -1 if none does.
		/// </summary>
		public int GetStartingIndex(System.Version fromVersion)
		{
			Sort();
			int stop = this.Count;
			for(int i = 0; i < stop; i++) 
			{
				if(fromVersion.Equals(this[i].FromVersion))
					return i;
			}

			return -1;
		}

		public void Sort()
		{
			this.InnerList.Sort();
		}

	}
}
