using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Core.MultiUserChat
{
	/// <summary>
	/// Defines static discovery info settings used for MUC disco requests
	/// </summary>
	public class MUCDiscoIdentities
	{
		/// <summary>
		/// Defines the conference category identitiy value.
		/// </summary>
		public const string CATEGORY_CONFERENCE		= "conference";
		
		/// <summary>
		/// Defines the user type identity value
		/// </summary>
		public const string TYPE_USER					= "user";

		/// <summary>
		/// to prevent instantiation
		/// </summary>
		private MUCDiscoIdentities()
		{
			
		}

		/// <summary>
		/// Creates a nickname identity
		/// </summary>
		/// <param name="nick">Nick to include in the identity</param>
		/// <returns>Builds a new identity object</returns>
		public static DiscoveryInfoIdentity GetNickNameIdentity(string nick)
		{
			// The identity has category conference, type user, and the nick as its name.
			return new DiscoveryInfoIdentity(CATEGORY_CONFERENCE, TYPE_USER, nick);
		}
	}
}
