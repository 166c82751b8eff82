using System;
using System.Collections.Generic;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Server.ServerCore;

namespace Raldatro.DrareTro.Server.AdministrationGateway.AdminTrace
{
    /// <summary>
    /// This command allows the draretro authenticated administrator
    /// to end the administrator trace session.  The draretro server 
    /// maintains a data structure of the current admintrace session 
    /// objects.  When the command is processed, it ends the session
    /// and removes that object from the data structure.
    /// </summary>
    [Traceable(TraceLevel.ERROR)]
    public class EndAdminTraceSessionCommand : AdminTraceAdHocCommand
    {


        /// <summary>
        /// This is the constructor for the End Admin Trace command.
        /// </summary>
        /// <param name="sm">A SessionManager reference.</param>
        /// <param name="gw">The Gateway that this session manager is processing.</param>
        public EndAdminTraceSessionCommand(SessionManager sm, AdminGateway gw)
            : base(sm, gw, "End Admin Trace Session", "administration.trace.endsession")
        {
        }


        /// <summary>
        /// This method responds to a request for ending the administrator trace
        /// session.  It involves stopping the trace listener for the 
        /// socket, and removing the administrator trace session object from the
        /// data structure.
        /// </summary>
        /// <param name="p">The ExecuteCommandRequest Packet being processed.</param>
        /// <returns>An ExecuteCommandResponse Packet.</returns>
        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
        {
            // The persist action is passed so that a missing session is reported without the
            // connection being treated as failed.
            if (!AdminTraceSessions.Instance.Contains(p.SocketID))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("You do not have a trace session open on this connection",p, PacketExceptionActionTypeEnum.persist ));
                return null;
            }

            // Remove hands back the session it took out, so the listener can be stopped after the
            // entry is gone and no other command finds a half-closed session.
            AdminTraceSession session = AdminTraceSessions.Instance.Remove(p.SocketID);

            // Stop comes before Dispose so the listener finishes streaming before its resources
            // are released.
            session.Listener.Stop();
            session.Listener.Dispose();
            // The entry is already removed at this point, so this second removal finds nothing to
            // remove.
            AdminTraceSessions.Instance.Remove(session.SocketID);
            return new ExecuteCommandResponse(p, CommandStatusAttributeEnum.completed);
        }

        /// <summary>
        /// Returns the name of the security policy for this command.
        /// </summary>
        /// <returns>The name of the security policy for this command.</returns>
        public override string PolicyName()
        {
            return "admintrace";
        }

    }
}
