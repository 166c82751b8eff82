using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.IQ.Roster
{
	/// <summary>
	/// Summary description for RosterRequest.
	/// </summary>
	public sealed class RosterRequest : IQGetPacket
	{
		/// <summary>
		/// Default Constructor
		/// </summary>
		public RosterRequest() : base("jabber:iq:roster", typeof(RosterResponse))
		{
			// No-Op
		}

		/// <summary>
		/// Creates an instance of the object
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance() 
		{
			// Returns a fresh empty request; the expected reply type is RosterResponse.
			return new RosterRequest();
		}
	}
}
