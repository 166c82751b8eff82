namespace Raldatro.DrareTro.Core.MultiUserChat
{
	/// <summary>
	/// The existing affiliations that can take place within a
	/// Multi-User Chat
	/// </summary>
	public enum MUCAffiliationEnum
	{
		/// <summary>
		/// NoValue is 0, so an unset affiliation is distinct from the explicit none, which is 105.
		/// </summary>
		NoValue=0,
		owner=101,
		admin=102,
		member=103,
		outcast=104,
		none=105,
		Owner=owner,
		Admin=admin,
		Member=member,
		Outcast=outcast,
		None=none,
		affiliation_Owner=owner,
		affiliation_Admin=admin,
		affiliation_Member=member,
		affiliation_Outcast=outcast,
		affiliation_None=none,
		affiliation_Unknown=NoValue,
		NoAffiliation=none,
		Banned=outcast,
		Delete=none,
		Undefined=NoValue,
		NONE=NoValue
	}
}
