#region using
using System;
using System.Collections;
using Raldatro.Trace;
#endregion

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
	/// <summary>
	/// This class represents a collection of Affiliations objects.
	/// </summary>
	[Traceable(TraceLevel.Medium)]
	public class AffiliationCollection:CollectionBase
	{
		#region private
		private static System.Type _myType = typeof(AffiliationCollection);
		#endregion private

		#region public methods
		/// <summary>
		/// This method inserts a new Affiliation Object into the collection.
		/// It is thread safe.
		/// </summary>
		public void Add(Affiliation affiliation) 
		{
			// Every access locks the same List.SyncRoot, so adds never interleave with the
			// searches below.
			lock(List.SyncRoot)
			{
				// Duplicates are not checked; a second affiliation for the same affiliate is
				// stored, and the lookups return the first match.
				List.Add(affiliation);
			}
		}

		/// <summary>
		/// This method returns a boolean indicating whether the collection contains
		/// an Affiliation for a given entity.
		/// It is thread safe.
		/// </summary>
		/// <returns>true - contains affiliation, false - does not contain
		/// affiliation</returns>
		public bool ContainsAffiliationForAffiliate(Affiliate affiliateToLookFor)
		{
			lock(List.SyncRoot)
			{
				//Note that we loop through the list, not call an Item, in an
				//effort to try to perform better.
				foreach (Affiliation affTemp in List)
				{
					// Matching is by AffiliateId alone, not by object reference, so any Affiliate
					// with the same ID counts as present.
					if (affTemp.Affiliate.AffiliateId == affiliateToLookFor.AffiliateId)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// This method returns the Affiliation object for a given affiliate.
		/// It is thread safe.
		/// </summary>
		/// <returns>Affiliation object for given affiliate, null if it does not exist</returns>
		public Affiliation Item(Affiliate affiliateToLookFor)
		{
			lock(List.SyncRoot)
			{
				//Note that we loop through the list, not call an Item, in an
				//effort to try to perform better.
				foreach (Affiliation affTemp in List)
				{
					// The first affiliation in insertion order with a matching AffiliateId wins.
					if (affTemp.Affiliate.AffiliateId == affiliateToLookFor.AffiliateId)
					{
						return affTemp;
					}
				}
				// Null means no affiliation exists for the affiliate, so callers must check for
				// it.
				return null;
			}
		}
		#endregion
	}
}
