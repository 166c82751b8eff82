using System;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.ServerCore;

namespace Raldatro.DrareTro.Server.AdministrationGateway.AdminTrace
{
    /// <summary>
    /// This command allows the draretro authenticated administrator
    /// to retrieve the current logging levels for the Draretro server.
    /// The draretro server maintains a data structure of the current 
    /// admintrace session objects.  When the command is processed, it 
    /// retrieves the object with the matching socket ID
    /// and returns the current logging levels.
    /// </summary>
    [Traceable(TraceLevel.ERROR)]
    public class GetClassTraceLevelsCommand : AdminTraceAdHocCommand
    {


        /// <summary>
        /// This is the constructor for the Get Class Levels command.
        /// </summary>
        /// <param name="sm">A SessionManager reference.</param>
        /// <param name="gw">The Gateway that this session manager is processing.</param>
        public GetClassTraceLevelsCommand(SessionManager sm, AdminGateway gw)
            : base(sm, gw, "Get Class Levels", "administration.trace.")
        {
        }


        /// <summary>
        /// This method responds to a request for retrieving the 
        /// class logging levels.
        /// </summary>
        /// <param name="p">The DatasetEnabledCommandRequest Packet being processed.</param>
        /// <returns>An DatasetEnabledCommandResponse Packet with the class 
        /// trace levels in the dataset contained in the response.</returns>
        public override DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand(DatasetEnabledCommandRequest p)
        {
            if (!AdminTraceSessions.Instance.Contains(p.SocketID))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("You do not have a trace session open on this connection", p, PacketExceptionActionTypeEnum.persist));
                return null;
            }

            // The session could be removed by another thread between Contains and this lookup, in
            // which case the indexer returns null.
            AdminTraceSession session = AdminTraceSessions.Instance[p.SocketID];
            // Checking TraceEnabled first avoids formatting the message when tracing is off.
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Admin Trace", MyType, "Trace levels retrieved by {0} on socket {1}", p.From, p.SocketID);
            }

            // The listener bound to this connection builds the response, so each administrator
            // sees the levels of their own session.
            return session.Listener.GetCommandResponseWithTraceLevels(p);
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
