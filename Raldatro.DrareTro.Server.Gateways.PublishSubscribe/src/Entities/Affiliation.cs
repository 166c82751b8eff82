using System;
using Raldatro.DrareTro.Core.PublishSubscribe;

using Raldatro.DrareTro;
using System.Data;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;
using System.Data.SqlClient;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
	/// <summary>
	/// The Affiliation object, and it's perisistence model is based
	/// on the guidlines outlined here:
	/// 
	/// http://www.xmpp.org/extensions/xep-0060.html#owner-affiliations
	/// and
	/// http://www.xmpp.org/extensions/xep-0060.html#entity-affiliations
	/// 
	/// </summary>
	[Traceable( TraceLevel.Low )]
	[Serializable]
	public class Affiliation
	{
		#region Instance Variables

		private PubSubNodeAffiliationsEnum _affiliationType;
		private int _affiliatedNodeID;
		private int _affiliationRecID;

		private Affiliate _affiliate;

		private DateTime _createdOn;
		private DateTime _lastModified;
        private static Type _myType = typeof( Affiliation ); 

		#endregion Instance Variables

		#region Constructor

		private Affiliation()
		{
		}

		#endregion Constructor

		#region Public Properties

		public Affiliate Affiliate
		{
			get { return _affiliate; }
		}

		public int AffiliationRecID
		{
			get { return _affiliationRecID; }
		}

		public PubSubNodeAffiliationsEnum AffiliationType
		{
			get { return _affiliationType; }
            set { _affiliationType = value; }
		}

		public int AffiliatedNodeID
		{
			get { return _affiliatedNodeID; }
		}

		public DateTime CreatedOn
		{
			get { return _createdOn; }
		}

		public DateTime LastModified
		{
			get { return _lastModified; }
		}

		#endregion Public Properties

		#region Public Methods

		// For us, we need to get the affiliation recid
		// to match the XEP Spec.  We have definitely outgrow
		// the spec in this area.
		public static PubSubNodeAffiliationsEnum ParseAffiliationRecIDToAffiliationType( int recID )
		{
			// These ids must match the rows of the affiliation type table. Id 104 maps to Publish
			// even though its note says pending member.
			switch ( recID )
			{
				case 101: //member
					return PubSubNodeAffiliationsEnum.Member;

				case 102: //outcast
					return PubSubNodeAffiliationsEnum.Outcast;

				case 103: //owner
					return PubSubNodeAffiliationsEnum.Owner;

				case 104: //pending member
					return PubSubNodeAffiliationsEnum.Publish;

				// An id with no mapping stops the load of the whole row instead of giving a
				// default type.
				default:
					throw new ArgumentOutOfRangeException("AffiliationRecID");
			}
		}

		// Instead of initially storing in the db the mapping for
		// the currently supported recids, we currently
		// hard code this map.  We want the user input to handle the additional
		// permission types, but providers will instantiate their
		// own permissions.  These number types match
		// what we have in our Affiliation Type table.
		public static int ParseAffiliationTypeToAffiliationRecID( PubSubNodeAffiliationsEnum affiliationType )
		{
			// This must stay the exact inverse of ParseAffiliationRecIDToAffiliationType, or a
			// stored affiliation reads back as a different type.
			switch ( affiliationType )
			{
				case PubSubNodeAffiliationsEnum.Publish:
					return 104; //pending member

				case PubSubNodeAffiliationsEnum.Owner:
					return 103; //owner

				case PubSubNodeAffiliationsEnum.Member:
					return 101; //member

				case PubSubNodeAffiliationsEnum.Outcast:
					return 102; //outcast

				default:
					throw new ArgumentOutOfRangeException("affiliationType");
			}
		}

		/// <summary>
		/// In spite of its name this returns the numeric type id, not a string, and it gives the
		/// same values as ParseAffiliationTypeToAffiliationRecID.
		/// </summary>
		public static int AffiliationTypeToString( PubSubNodeAffiliationsEnum affiliationType )
		{
			switch ( affiliationType )
			{
				case PubSubNodeAffiliationsEnum.Publish:
					return 104; //pending member

				case PubSubNodeAffiliationsEnum.Owner:
					return 103; //owner

				case PubSubNodeAffiliationsEnum.Member:
					return 101; //member

				case PubSubNodeAffiliationsEnum.Outcast:
					return 102; //outcast

				default:
					throw new ArgumentOutOfRangeException( "Unknown Enumeration Type for Affiliation Model: " + affiliationType.ToString() );
			}
		}

		public static Affiliation CreateAffiliationForNode( int baseNodeRecID, Affiliate a, PubSubNodeAffiliationsEnum affiliationType )
		{
			// The result of this check is discarded, so a full JID is not rejected here.
			a.JID.IsBareJID();

			int i = AffiliationTypeToString( affiliationType );

			// The row is written before the object is built. If the insert throws, no Affiliation
			// is returned.
			int newAffiliationRecID = NodeAffiliations.CreateNodeAffiliation( a.AffiliateId, i, baseNodeRecID );

			Affiliation account = new Affiliation();
			account._affiliate = a;
			account._affiliatedNodeID = baseNodeRecID;
			account._affiliationRecID = newAffiliationRecID;
			account._affiliationType = affiliationType;
			// The created time is the local clock and not the database value, and LastModified
			// stays at its default until the affiliation is reloaded.
			account._createdOn = DateTime.Now;

			return account;
		}


		/// <summary>
		/// The reader must expose NodeAffiliationID, AffiliationTypeID, BaseNodeID, CreatedDate,
		/// LastModifiedDate and the columns Affiliate reads. A DBNull date makes Convert throw.
		/// </summary>
		public static Affiliation CreateFromDataReader( IDataReader dr )
		{
			Affiliation an = new Affiliation();

			an._affiliationRecID = Convert.ToInt32( dr[ "NodeAffiliationID" ] );
			an._affiliate = Affiliate.CreateFromDataReader( dr );

			int id = Convert.ToInt32( dr[ "AffiliationTypeID" ] );
			an._affiliationType = ParseAffiliationRecIDToAffiliationType( id );

			an._affiliatedNodeID = Convert.ToInt32( dr[ "BaseNodeID" ] );
			an._createdOn = Convert.ToDateTime( dr[ "CreatedDate" ] );
			an._lastModified = Convert.ToDateTime( dr[ "LastModifiedDate" ] );

			return an;
		}

		#endregion Public Methods
	}
}
