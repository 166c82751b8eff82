/*
 * Holds one connection's socket ID together with the AdminTraceListener serving it. Both values
 * are set once in the constructor and are read-only afterwards, so a session cannot be pointed at
 * another listener.
 */
using System;

namespace Raldatro.DrareTro.Server.AdministrationGateway.AdminTrace
{
    public class AdminTraceSession
    {
        private AdminTraceListener _listener;
        
        private Int64 _socketID = -1;

        public AdminTraceSession(Int64 socketID, AdminTraceListener listener)
        {
            // A null listener is rejected, so Listener never returns null. The socket ID is not
            // checked, so any value is accepted, including -1.
            if( listener == null )
            {
                throw new ArgumentNullException("listener");
            }

            _socketID = socketID;
            _listener = listener;
        }

        public Int64 SocketID
        {
            get
            {
                return _socketID;
            }
        }

        public AdminTraceListener Listener
        {
            get
            {
                return _listener;
            }
        }
    }
}
