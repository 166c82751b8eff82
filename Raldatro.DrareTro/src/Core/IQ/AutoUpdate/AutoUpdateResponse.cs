using System;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.AutoUpdate
{
	/// <summary>
	/// <para>This class represents an empty IQ iq:autoupdate response.</para>
	/// <para>For more information see Jabber-IM Project <a href="http://www.jabber.org/jeps/autoupdate.html">Client Autoupdate Protocol</a>.</para>
	/// </summary>
	[Obsolete( "This class is obsolete. The XEP has been depricated and the standard no longer exists. It will be removed in the next version of the Framework.")]
	public class AutoUpdateResponse : IQResultPacket
	{
		#region Constructors
		/// <summary>
		/// <para>Constructor</para>
		/// </summary>
		public AutoUpdateResponse()
			:
			base(  "jabber:iq:autoupdate"  )
		{
		}

		/// <summary>
		/// <para>Constructor</para>
		/// </summary>
		/// <param name="to">
		///		Whom the packet is addressed to.
		///	</param>
		/// <seealso cref="Packet.To"/>
		public AutoUpdateResponse( JabberID to )
			:
			base(  "jabber:iq:autoupdate"  )
		{
			// Only the recipient is set; the response carries no query content.
			To = to;
		}
		#endregion		
	}
}
