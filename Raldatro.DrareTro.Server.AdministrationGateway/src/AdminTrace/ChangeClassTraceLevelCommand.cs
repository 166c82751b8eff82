using System;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.AdministrationGateway.AdminTrace
{
    /// <summary>
    /// Executes the administrator command to change trace levels for the current admin trace session
    /// </summary>
    [Traceable(TraceLevel.Info)]
    public class ChangeClassTraceLevelCommand : AdminTraceAdHocCommand
    {
        #region Constructor

        public ChangeClassTraceLevelCommand(SessionManager sm, AdminGateway gw)
            : base(sm, gw, "Change Class Trace Level", "administration.trace.changelevel") { }

        #endregion

        #region AdHocSecureCommand

        /// <summary>
        /// Changes the trace levels of the current admin trace session
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public override DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand(DatasetEnabledCommandRequest p)
        {
            //// make sure the admin has an admin trace session open on this connection
            if (!AdminTraceSessions.Instance.Contains(p.SocketID))
            {
                // ReturnError sends the error back on the request, and null tells the caller that
                // no normal response follows.
                _sessionManager.Server.HandleException(
                    new BadRequestPacketException("You do not have a trace session open on this connection", p,
                                                  PacketExceptionActionTypeEnum.ReturnError));
                return null; 
            }

            // An empty or missing dataset counts as a no-op success, and no trace levels are
            // touched.
            if (p.Dataset == null || p.Dataset.Tables.Count == 0 || p.Dataset.Tables[0].Rows.Count == 0)
            {
                return new DatasetEnabledCommandResponse(p, CommandStatusAttributeEnum.completed);
            }


            // The session was shown to exist above, but it is read again here and not held across
            // the check.
            AdminTraceSession traceSession = AdminTraceSessions.Instance[p.SocketID];

            // The levels are applied only to this socket's listener, so other admin trace sessions
            // keep their settings.
            traceSession.Listener.TraceLevelSettings.SetMultipleTraceLevels(p.Dataset);

            if (WTrace.TraceEnabled)
                WTrace.TraceInfo("Admin Trace", MyType,
                        "Trace levels updated for admin trace session on socket {0}",
                        p.SocketID);

            //// success
            var response =
                new DatasetEnabledCommandResponse(p, CommandStatusAttributeEnum.completed);

            return 
                response;
        }

        /// <summary>
        /// get the policy to use for exeucting this command
        /// </summary>
        public override string PolicyName()
        {
            return AdministrativePolicies.Trace;
        }


        #endregion
    }
}
