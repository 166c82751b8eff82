/*
 * Handles account-removal register requests from Jabber clients. Each request goes to the base
 * class's basic IQ handling, and the overridden server-bound handler builds the reply. That
 * handler checks that removal is enabled and the socket is authenticated before deleting the
 * sender's account through the user manager configured for the sender's domain.
 */
using System;
using System.Security.Cryptography;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Core.IQ.Register;
using Raldatro.Trace;


namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
    [Traceable(TraceLevel.Forensic)]
    public class IQRegisterRemoveHandlers : IQPacketHandlerBase
    {
        /// <summary>
        /// Kept as the concrete JabberGateway so the handler can read the gateway-specific removal
        /// flag from its configuration.
        /// </summary>
        private JabberGateway _jabberGateway;
        public IQRegisterRemoveHandlers(JabberGateway gw)
            : base(gw)
        {
            _jabberGateway = gw;
        }

        [HandlesPacketOfType(typeof(RegisterRemoveRequest), false, false, false)]
        public void RegisterRemoveRequestHandler(PacketTransaction pt)
        {
			BasicIQRequestHandler(pt);
        }

        /// <summary>
        /// Removes the account of the authenticated user who sent the request, as the configuration enables it.
        /// </summary>
        protected override IQResultPacket InboundIQRequestToServer(IQPacket p)
        {
            // If removal is disabled in configuration or the sending socket is not yet
            // authenticated, a not-allowed error is raised that keeps the stream open, and null is
            // returned instead of a result.
            if (!_jabberGateway.Configuration.JEP77EnableRemove || !SessionManager.IsAuthenticated(p.SocketID))
            {
                SessionManager.Server.HandleException(new NotAllowedPacketException("Account removal is not allowed.", p, PacketExceptionActionTypeEnum.ContinueStream));
                return null;
            }

            // Only the bare JID is passed on, so the sender's resource is dropped and the whole
            // account is removed, not one session.
            DeleteUser(SessionManager, p.From.BareJID);
            return new IQResultResponse(p.ID, p.SocketID);
        }

        /// <summary>
        /// Looks up the user-manager configuration by the JID's server part. When that domain does
        /// not support user management, NotImplementedException is thrown, so callers get an
        /// exception rather than a false return.
        /// </summary>
        public static void DeleteUser(SessionManager sm, JabberID jid)
        {

            UserManagerConfig userManagerConfig = sm.GetUserManagerConfig(jid.Server);

            if (userManagerConfig.SupportsUserManagement)
            {

                userManagerConfig.UserManagerInstance.RemoveUser(jid);
            }
            else
            {
                throw new NotImplementedException("Deleting users is not implemented by this server");
            }
        }

    }
}
