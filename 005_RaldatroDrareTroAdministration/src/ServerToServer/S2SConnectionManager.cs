using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Administration.ServerToServer
{
	/// <summary>
	/// Enumerate and reset permissions map to the base class's CanEnumerate and CanExecute.
	/// </summary>
	public sealed class S2SConnectionManager : SecureConnectedAdminBase
	{
	    private JabberID _s2sGatewayAddress;
        private S2SConfigurationManager _s2sConfig;
        public JabberID Gateway
        {
            get{return _s2sGatewayAddress;}
        }

        public S2SConfigurationManager ConfigurationManager
        {
            get{return _s2sConfig;}
        }

		public S2SConnectionManager(Session xmppConnection)
            :base(xmppConnection, null, null, null, null)
        {
        }

        public bool CanEnumerateConnections
        {
            get { return IsAuthorized; }
        }

        public bool CanResetConnections
        {
            get { return IsAuthorized; }
        }

        public S2SConnectionCollection GetS2SConnections()
        {
            return null;
        }
	}
}
