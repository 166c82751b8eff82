/*
 * Holds the fields of one asynchronous connect attempt (target endpoint, socket, counters and a
 * success flag), with Retry starting at 1.
 */
using System;
using System.Net.Sockets;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core
{
    internal class ConnectAsyncState
    {
        public System.Net.IPEndPoint CurrentHost;
        public int HostIp;
        public int Retry = 1;
        public XMPPSocket Sckt;
        public int SrvResult;
        public Boolean Successful;

        public ConnectAsyncState()
        {
        }
    }
}
