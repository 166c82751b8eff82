#region using directives

using Raldatro.DrareTro.Compression;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Compression;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.SASL;
using System.Security.Cryptography;
using Raldatro.DrareTro.Collections;
using Facebook.Session;
using raldatro.corlib;
using Raldatro.Security.Cryptography.X509Certificates;
using Raldatro.Trace;
using Raldatro.Threading;
using Raldatro.Reflection;
using Reflect= Raldatro.DrareTro.Core.Reflect;
using Raldatro.DrareTro.Core.Bind;
using Raldatro.DrareTro.Core.TLS;
using Raldatro.DrareTro.Core.Util;
using System.Security.Authentication;
using Raldatro.DrareTro.Core.XEP0199;
using Raldatro.DrareTro.Core.Ping;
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
