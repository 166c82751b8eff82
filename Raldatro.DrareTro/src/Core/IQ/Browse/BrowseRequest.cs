using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Browse
{
	/// <summary>
	/// Summary description for BrowseRequest.
	/// </summary>
	public class BrowseRequest : IQGetPacket
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public BrowseRequest() : base("jabber:iq:browse", typeof(BrowseResponse))
		{
			// No-Op
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="To">JID to request information from.</param>
		public BrowseRequest(JabberID To) : base("jabber:iq:browse", typeof(BrowseResponse))
		{
			// Sets the JID being browsed. The expected reply type, BrowseResponse, is bound in the
			// base constructor.
			this.To = To;
		}
	}
}
