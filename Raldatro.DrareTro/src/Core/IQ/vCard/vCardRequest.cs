using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.vCard
{
	/// <summary>
	/// Represents a request for a Contact's vCard data
	/// </summary>
	public class vCardRequest : IQGetPacket
	{
		/// <summary>
		/// Creates a new vCardRequest object
		/// </summary>
		public vCardRequest() : base("vcard-temp", "vCard", typeof(vCardResponse))
		{
			// do nothing
		}

		/// <summary>
		/// Creates a new vCardRequest object
		/// </summary>
		/// <param name="toJID">Receiver of this vCard request</param>
		public vCardRequest(JabberID toJID) : base("vcard-temp", "vCard", typeof(vCardResponse), toJID )
		{
			// do nothing
		}
	}
}
