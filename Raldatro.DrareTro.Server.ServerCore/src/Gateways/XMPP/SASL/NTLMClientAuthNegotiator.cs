/*
 * Server-side negotiator for the NTLM SASL mechanism. It gives SSPIAuthNegotiator the name "NTLM"
 * and a factory that builds NTLMAuthMechanism. It also forwards client SASLResponse packets to the
 * shared response handler, which continues an exchange started by AuthAsServer.
 */
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.SASL.SSPI;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL
{
    /// <summary>
    /// Negotiates an SSPI-derived mechanism on the server.
    /// </summary>
    /// <remarks>NTLM Authentication negotiation server-side.</remarks>
    [Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.High)]
    public class NTLMClientAuthNegotiator : SSPIAuthNegotiator
    {
        #region Constructors
        /// <summary>
        /// The base constructor reads SSPIMechanismName before this constructor's body runs; that
        /// works because the override only returns a constant.
        /// </summary>
        public NTLMClientAuthNegotiator(XMPPGateway g)
            : base(g)
        {
        }
        #endregion

        #region Message handlers
        /// <summary>
        /// Called when the required <see cref="SASLResponse"/> arrives
        /// as part of an authentication negotiation.
        /// </summary>
        [HandlesPacketOfTypeAttribute(typeof(SASLResponse), false, false, false, PacketMappingSocketCategoryEnum.Client)]
        public void SASLHandler(PacketTransaction pt)
        {
            // Finds the mechanism stored for the packet's socket and advances the exchange;
            // packets from sockets with no pending exchange are not claimed.
            SASLResponseHandler(pt);
        }
        #endregion

        #region Overridden
        /// <summary>
        /// Static counterpart of SSPIMechanismName, readable without an instance; both return
        /// "NTLM".
        /// </summary>
        public static string ConfigurationMechanismName
        {
            get { return "NTLM"; }
        }

        public override string SSPIMechanismName
        {
            get { return "NTLM"; }
        }

        public override SSPIAuthMechanism CreateMechanism(string realm, SSPIAuthMechanism.CreatePrincipalFromAuthenticatedUserDelegate principalCreationDelegate)
        {
            return new NTLMAuthMechanism(realm, principalCreationDelegate);
        }
        #endregion
    }
}
