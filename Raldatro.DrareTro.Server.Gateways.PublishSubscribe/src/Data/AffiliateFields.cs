namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data {
	/// <summary>
	/// Column names of the affiliate table.
	/// </summary>
	public class AffiliateFields {
		/// <summary>
		/// These must match the column names returned by the read procedures.
		/// </summary>
		public const string AffiliateID						= "AffiliateID";
		public const string AffiliateJID					= "AffiliateJID";
		
		/// <summary>
		/// Private constructor: this type only holds constants.
		/// </summary>
		private AffiliateFields() {}
	}
}
