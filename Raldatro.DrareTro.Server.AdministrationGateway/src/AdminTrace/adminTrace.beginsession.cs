/*
 * Starts an admin trace session for one connection. A second session on the same socket is
 * refused. Otherwise an AdminTraceListener is built, bound to the requesting socket and using the
 * optional admin-only filter, then registered and started. The reply carries the listener's
 * current trace-level settings as a dataset.
 */
using System;

using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.AdministrationGateway.AdminTrace
{
    /// <summary>
    /// Summary description for adminTrace.beginsession.
    /// </summary>
    [Traceable(TraceLevel.Medium)]
    public class BeginAdminTraceSessionCommand : AdminTraceAdHocCommand
    {
        public BeginAdminTraceSessionCommand(SessionManager sm, AdminGateway gw) : base(sm, gw, "Begin Admin Trace Session", "administration.trace.beginsession") { }

        /// <summary>
        /// The "filter" package item defaults to false and is read with Boolean.Parse, so it must
        /// be "true" or "false" text in any case. It decides whether the listener passes only
        /// traces whose display filter is the admin one.
        /// </summary>
        public override DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand(DatasetEnabledCommandRequest p)
        {
            // Sessions are keyed by socket ID, so a repeat request on the same socket raises a
            // bad-request exception whose action closes the connection, and no response is
            // returned.
            if (AdminTraceSessions.Instance.Contains(p.SocketID))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("You already have a trace session open on this connection", p, PacketExceptionActionTypeEnum.Close));
                return null;
            }
            
            //Parse what we need
            bool filter = Boolean.Parse(p.Package.ItemByNameAsText("filter", Boolean.FalseString));
            //Create the new trace session
            AdminTraceSession ts = new AdminTraceSession(p.SocketID, new AdminTraceListener(_sessionManager, p.To, p.SocketID, filter));
            // The listener's trace host JID is the request's To address, and its admin JID and
            // socket are looked up from the same socket ID.
            AdminTraceSessions.Instance.Add(ts);
            ts.Listener.Start(); //and away we go!
            if (WTrace.TraceEnabled) WTrace.TraceInfo("Admin Trace", MyType,
                "New trace session started for user {0} on socket {1}", p.From, p.SocketID);
            //Get the response packet
            return ts.Listener.GetCommandResponseWithTraceLevels(p);
        }

        public override string PolicyName()
        {
            return "admintrace";
        }

    }
}
