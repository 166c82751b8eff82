/*
 * Loads, creates and updates the affiliation records of a publish-subscribe node by delegating to
 * the NodeAffiliations data layer and the Affiliation entity. Reads turn each result row into an
 * Affiliation. Updates turn the affiliation type back into its stored record id before writing.
 */
using System.Data;
using System.Data.Common;

using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data;

using Raldatro.DrareTro.Server.Gateways.PublishSubscribe;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
	public class AffiliationFactory
	{
		/// <summary>
		/// Reads every affiliation row stored for the node and returns them as a collection. A
		/// reader that comes back already closed yields an empty collection, not null.
		/// </summary>
		public static AffiliationCollection GetAffiliationsForNode(int baseNodeRecId)
		{
			AffiliationCollection aCollection = new AffiliationCollection();
			IDataReader dr = NodeAffiliations.ReadNodeAffiliationsByBaseNodeID(baseNodeRecId); 
			// The finally block disposes the reader even when Affiliation.CreateFromDataReader
			// throws partway through the rows. Rows read before the failure are lost with the
			// exception.
			try 
			{  
				if (!dr.IsClosed) 
				{
					while (dr.Read()) 
					{
						Affiliation a = Affiliation.CreateFromDataReader(dr);
						aCollection.Add(a);
					}
				}
		
			}
			finally
			{ dr.Dispose(); }

			return aCollection;

		}

		/// <summary>
		/// Creates a new affilication, inserts it into the database and returns the new affiliation.
		/// </summary>
		/// <param name="baseNodeRecID"></param>
		/// <param name="a"></param>
		/// <param name="affiliationType"></param>
		/// <returns></returns>
		public static Affiliation CreateAffiliationForNode(int baseNodeRecID, Affiliate a, PubSubNodeAffiliationsEnum affiliationType)
		{
			return Affiliation.CreateAffiliationForNode(baseNodeRecID, a, affiliationType);
		}

		public static void UpdateAffiliation(Affiliation a)
		{
			// Writes the affiliate id, the type id and the affiliated node id back to the row
			// named by AffiliationRecID, so that id must already exist.
			NodeAffiliations.UpdateNodeAffiliation(a.AffiliationRecID, a.Affiliate.AffiliateId, Affiliation.ParseAffiliationTypeToAffiliationRecID(a.AffiliationType), a.AffiliatedNodeID);
		}

	}//class AffiliationFactory
}//namespace
