using System;
using Raldatro.Trace;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Version
{
	/// <summary>
	/// iq packet that requests version information from the specified jabber id.
	/// </summary>
    public sealed class VersionRequest : IQGetPacket
	{

		/// <summary>
		/// Ctor.
		/// </summary>
        public VersionRequest()
            : base("jabber:iq:version", typeof(VersionResponse))
        {
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="VersionRequest" /> class with the specified
        /// recepient Jabber ID of the VersionRequest
		/// </summary>
		/// <param name="toJID">The jabber ID the packet is addressed to.</param>
        public VersionRequest(JabberID toJID)
            : base("jabber:iq:version", typeof(VersionResponse))
        {
            // The response type is given to the base class so the matching reply can be parsed as
            // VersionResponse.
            To = toJID;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="VersionRequest" /> class with the specified
        /// recepient Jabber ID of the VersionRequest
		/// </summary>
		/// <param name="toJID">The jabber ID the packet is addressed to.</param>
        public VersionRequest(string toJID)
            : base("jabber:iq:version", typeof(VersionResponse))
        {
            // The string is parsed here, so an invalid Jabber ID fails when the request is
            // constructed.
            To = JabberID.Parse(toJID);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override Packet CreateInstance()
        {
            // This returns a blank request with no recipient, used as a template for creating new
            // instances.
            return new VersionRequest();
        }
 
	}

}
