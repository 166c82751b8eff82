/*
 * A presence packet of type probe that is always created with culture info hidden. It can be
 * addressed with recipient and sender JIDs, and it carries a flag for whether the user is local to
 * the cluster.
 */
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using DictionaryEntry = System.Collections.DictionaryEntry;

namespace Raldatro.DrareTro.Core.Presence
{
	/// <summary>
	/// Summary description for ProbeRequest.
	/// </summary>
	public sealed class ProbeRequest : TypedPresenceBase
	{
		public ProbeRequest() : base("probe")
		{
			this.HideCultureInfo = true;
		}

		/// <summary>
		/// Chains to the parameterless constructor so culture info is hidden here too.
		/// </summary>
		public ProbeRequest(JabberID ToUser, JabberID FromUser) : this()
		{
			this.To = ToUser;
			this.From = FromUser;
		}
		
		public override Packet CreateInstance()
		{
			return new ProbeRequest();
		}

		/// <summary>
		/// This flag defaults to false and is never read by this class.
		/// </summary>
		private bool _isUserLocalToCluster;

		public bool IsUserLocalToCluster
		{
			set { _isUserLocalToCluster = value; }
			get { return _isUserLocalToCluster; }
		}

	}
}
