using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Avatar
{
	/// <summary>
	/// Requests the avatar of the entity given as the recipient; replies are parsed as
	/// AvatarGetResponse.
	/// </summary>
	public class AvatarGetRequest : IQGetPacket
	{
		/// <summary>
		/// Blank constructor
		/// </summary>
		public AvatarGetRequest() : 
			base("jabber:iq:avatar", typeof(AvatarGetResponse))
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="to">Avatar publishing node from wich to retrieve the avatar image
		/// and information</param>
		public AvatarGetRequest(JabberID to) : 
			base("jabber:iq:avatar", typeof(AvatarGetResponse), to)
		{ }
	}
}
