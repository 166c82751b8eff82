using System;
using System.Data;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.PublishSubscribe;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
	[Traceable(TraceLevel.Warning)]
	public class AffiliateFactory
	{
        private static Type _myType = typeof(AffiliateFactory);
		public static Affiliate GetCreateAffiliate(JabberID jid)
		{
			// Despite the name, this method only reads an existing record. The result of Read() is
			// ignored, so if no row matches the JID, CreateFromDataReader is given a reader that
			// has no current row.
			IDataReader rdr = Affiliates.ReadAffiliateByJID(jid.ToString());

            try
            {
                rdr.Read();
                return Affiliate.CreateFromDataReader(rdr);
            }
            finally
            {
				rdr.Dispose();
            }
		}
	}
}
