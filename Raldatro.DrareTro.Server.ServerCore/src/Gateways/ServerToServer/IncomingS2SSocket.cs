/*
 * Wraps an already accepted XMPP socket as a server-to-server connection in the Incoming
 * direction. The gateway goes to the base class and the socket is kept in XmppSocket.
 */
#region using directives

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Compression;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.SASL;
using System.Security.Cryptography;
using Raldatro.Trace;
using Raldatro.Threading;
using Raldatro.DrareTro.Core.TLS;
using System.Security.Authentication;
using System.Net.Security;
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer
{
	///<exclude />
	public class IncomingS2SSocket : S2SXmppSocket
	{
		public IncomingS2SSocket(XMPPSocket socket, S2SGateway gateway)
            : base(Administration.ServerToServer.S2SConnectionDirection.Incoming, gateway)
		{
			XmppSocket = socket;
		}
	}

}
