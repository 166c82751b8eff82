using System;

using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data;


namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data
{
	/// <summary>
	/// Field names of the Affiliates datatable
	/// </summary>
	public class AffiliateFields
	{
		#region Constants

		/// <summary>
		/// Static maximum value of Reason For Affiliation
		/// </summary>
		public const Int32 ReasonForAffiliation_MaxLen = 1000;

		/// <summary>
		/// Affiliate ID field of Affiliates datatable
		/// </summary>
		public const string AffiliateID = "AffiliateID";

		/// <summary>
		/// Affiliation field of Affiliates datatable
		/// </summary>
		public const string Affiliation = "AffiliationTypeID";

		/// <summary>
		/// Room ID field of Affiliates datatable
		/// </summary>
		public const string RoomID = "RoomID";

		/// <summary>
		/// Bare JID field of Affiliates datatable
		/// </summary>
		public const string BareJID = "BareJID";

		/// <summary>
		/// Is Online field of Affiliates datatable
		/// </summary>
		public const string IsOnline = "IsOnline";

		/// <summary>
		/// Reason For Affiliation field of Affiliates datatable
		/// </summary>
		public const string ReasonForAffiliation = "ReasonForAffiliation";

		#endregion

		#region Constructors (1) 

		/// <summary>
		/// Private constructor prohibits instantiation
		/// </summary>
		private AffiliateFields() { }

		#endregion 
	}//class AffiliateFields
}//namespace
