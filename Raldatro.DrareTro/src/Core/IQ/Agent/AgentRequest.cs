/*
 * Builds an IQ get request in the jabber:iq:agent namespace whose reply is handled as an
 * AgentResponse. The second constructor also sets the address to send it to.
 */
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Agent
{
    /// <summary>
    /// Summary description for AgentRequest.
    /// </summary>
    public class AgentRequest : IQGetPacket
    {
        #region Constructors
        public AgentRequest() : base("jabber:iq:agent", typeof(AgentResponse))
        {}

        public AgentRequest(JabberID To) : base("jabber:iq:agent", typeof(AgentResponse))
        {
            this.To = To;
        }
        #endregion
    }
}
