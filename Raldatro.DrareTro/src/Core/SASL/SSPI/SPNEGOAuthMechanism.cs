/*
 * An SSPI-based SASL mechanism advertised under the name SPNEGO that uses the Windows Negotiate
 * security package internally. Its constructors only forward a priority, or a domain and principal
 * generator, to SSPIAuthMechanism.
 */
using Raldatro.DrareTro.Base;
using Hashtable = System.Collections.Hashtable;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.SASL.SSPI
{
	/// <summary>
	/// Summary description for SPNEGOAuthMechanism.
	/// </summary>
	[Traceable(TraceLevel.Warning)]
	public sealed class SPNEGOAuthMechanism : SSPIAuthMechanism
	{
		public SPNEGOAuthMechanism() : base()
		{
		}

		public SPNEGOAuthMechanism(int mechanismPriority) : base(mechanismPriority)
		{
		}

		public SPNEGOAuthMechanism(
			string xmppDomain,
			SSPIAuthMechanism.CreatePrincipalFromAuthenticatedUserDelegate principalGenerator
			) : base( xmppDomain, principalGenerator )
		{
		}
		
		/// <summary>
		/// Returns a default-configured instance, so the priority, domain and principal generator
		/// are not carried over.
		/// </summary>
		public override AuthMechanism CreateInstance()
		{
			return new SPNEGOAuthMechanism();
		}
		public override string InternalMechanismName
		{
			get{return "Negotiate";}
		}

		public override string MechanismName
		{
			get {return "SPNEGO";}
		}
	}
}
