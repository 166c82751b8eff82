using System.Collections.Generic;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    /// <summary>
    /// This is a collection of IBB Profiles.
    /// </summary>
    public class BytestreamProfileCollection : List<BytestreamProfile>
    {
		/// <summary>
		/// Determines if the collection contains a profile for the profile namespace specified.
		/// </summary>
		/// <param name="profileNamespace"></param>
		/// <returns></returns>
		public bool Contains(string profileNamespace)
		{
			foreach (BytestreamProfile profile in this)
			{
				// Ordinal, case-sensitive comparison; the first match wins.
				if (profile.Namespace == profileNamespace)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the BytestreamProfile that matches the specified profile namespace.
		/// </summary>
		/// <param name="profileNamespace"></param>
		/// <returns></returns>
		public BytestreamProfile this[string profileNamespace]
		{
			get
			{
				foreach (BytestreamProfile profile in this)
				{
					if (profile.Namespace == profileNamespace)
					{
						return profile;
					}
				}
				// Null rather than an exception when no profile has the namespace.
				return null;
			}
			set
			{
				// The indexer key is not used here; matching is on value.Namespace. The first
				// profile with that namespace is replaced, otherwise the value is appended.
				for(int ndx = 0;ndx < this.Count;ndx++)
				{
					if (this[ndx].Namespace == value.Namespace)
					{
						this[ndx] = value;
						return;
					}
				}
				this.Add(value);
			}
		}
    }
}
