/*
 * Read-only affiliate entity that can only be built through CreateFromDataReader, since the
 * constructor is private and the fields have getters only. The factory reads the ID and JID
 * through the AffiliateFields column names and reads the two timestamps through literal column
 * names.
 */
using System;
using System.Data;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities {
	[Serializable()]
	[Traceable(TraceLevel.Error)]
	public class Affiliate
	{
		private static Type _myType = typeof(Affiliate);
		
		#region Contructor

		private Affiliate() {}                
	
		#endregion
	
		#region Entity Properties
		private int _affiliateId;
		public int AffiliateId {
			get { return _affiliateId; }
		}
		                
        private JabberID _jid;
		public JabberID JID {
			get { return _jid; }
		}

		private DateTime _createdOn;
		public DateTime CreatedOn {
			get { return _createdOn; }
        }


        private DateTime _lastModified;
		public DateTime LastModified {
			get { return _lastModified; }
        }
		#endregion
		

		#region Database setters/getters

		public static Affiliate CreateFromDataReader( IDataReader dr ) {
			Affiliate a = new Affiliate();
			// Convert.ToInt32 and Convert.ToDateTime throw InvalidCastException on DBNull, so the
			// ID and both date columns must hold values.
			a._affiliateId		= Convert.ToInt32(dr[AffiliateFields.AffiliateID]);
			a._jid              = JabberID.Parse(Convert.ToString(dr[AffiliateFields.AffiliateJID]));
			// The stored JID is reduced to its bare form, so JID never carries a resource even if
			// the column held one.
			if (a._jid.HasResource) {
				a._jid = a._jid.BareJID;
			}
			a._createdOn        = System.Convert.ToDateTime(dr["CreatedDate"]);
			a._lastModified     = System.Convert.ToDateTime(dr["LastModifiedDate"]);

			return a;
		}
		#endregion Database setters/getters
	}
}
