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
		none=105
	}
}
