using System;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.AutoUpdate
{
	/// <summary>
	/// And AutoUpdate Request
	/// </summary>
	[Obsolete("This class is obsolete. The XEP has been depricated and the standard no longer exists. It will be removed in the next version of the Framework.")]
	public class AutoUpdateRequest : IQGetPacket
	{
		/// <summary>
		/// Constructs a New AutoUpdate Request
		/// </summary>
		public AutoUpdateRequest()
			: base(RegisteredJabberNamespaces.AutoUpdate, typeof(AutoUpdateResponse))
		{
		}

		/// <summary>
		/// Constructs a New AutoUpdateRequest
		/// </summary>
		/// <param name="to"></param>
		public AutoUpdateRequest(JabberID to)
			: this()
		{
			// Sets only the recipient; the namespace and expected response type come from the
			// parameterless constructor this chains to.
			To = to;
		}
	}
}
