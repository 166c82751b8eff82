using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL.SSPI
{
	public sealed class NTLMAuthMechanism : SSPIAuthMechanism
	{
		public NTLMAuthMechanism() : base()
		{
		}

		public NTLMAuthMechanism(int mechanismPriority) : base(mechanismPriority)
		{
		}

		public NTLMAuthMechanism(string xmppDomain, SSPIAuthMechanism.CreatePrincipalFromAuthenticatedUserDelegate principalGenerator)
			: base(xmppDomain, principalGenerator)
		{
		}

		public override AuthMechanism CreateInstance()
		{
			return new NTLMAuthMechanism();
		}

		public override string InternalMechanismName
		{
			get { return "NTLM"; }
		}

		public override string MechanismName
		{
			get { return "NTLM"; }
		}
	}
}
