/*
 * Deletes a user account in the root domain of the addressed server. The user manager configured
 * for the requesting socket must support user management. The username must be non-empty, and the
 * resulting bare JID must be local to the cluster. RemoveUser is then called. Its failures are
 * traced, reported as bad requests, and answered with null. A successful deletion is traced
 * together with the requesting JID.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.Trace;
using System;
using Raldatro.DrareTro.Server.ServerCore.Security;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Users {
    [Traceable(TraceLevel.Verbose)]
    public class DeleteUserCommand : UserCommand {
        /// <summary>
        /// The runtime type is cached once so the trace calls can name the class without calling
        /// GetType again.
        /// </summary>
        Type _myType;

        public DeleteUserCommand(InProcessGatewayBase gw) : base(gw) { _myType = this.GetType(); }

        public override string Name {
            get { return "Delete User"; }
        }

        public override string NodeName {
            get { return "administration.users.delete"; }
        }

        public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state) { return new DiscoveryInfoFeatures(); }
        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state) { return new DiscoveryItems(); }

        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p) {
            UserManagerConfig umc = _sessionManager.GetUserManagerConfig(p.SocketID);
            if (!umc.SupportsUserManagement) {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Users may not be deleted from this server.  The current user manager does not support it.", p));
                return null;
            }

            string name = p.Package.ItemByNameAsText("username", string.Empty);
            if (name.Equals(string.Empty)) {
                _sessionManager.Server.HandleException(new BadRequestPacketException("User Name and Password are required", p));
                return null;
            }

            string root_domain = _sessionManager.GetRootDomainName(p.To.Server);
            // An empty resource gives a bare JID. For example, username "user1" with root domain
            // "chat" becomes user1@chat.
            JabberID JID_User = new JabberID(name, root_domain, string.Empty);

            // Cluster locality is the only existence check before RemoveUser. A non-local JID gets
            // a conflict error, not a bad request.
            if (!_sessionManager.IsJIDLocalToCluster(JID_User)) {
                _sessionManager.Server.HandleException(new ConflictPacketException("User does not exist", p));
                return null;
            }

            try {
                umc.UserManagerInstance.RemoveUser(JID_User);
            } catch (Exception x) {
                // Guarding on TraceEnabled skips building the trace message when tracing is off.
                // The error is still reported to the client either way.
                if (WTrace.TraceEnabled) {
                    WTrace.TraceError("Users", _myType, "Unable to Delete user '{0}' for reason: {1}", JID_User, x);
                }
                _sessionManager.Server.HandleException(new BadRequestPacketException("User was not deleted: " + x.Message, p));
                return null;
            }

            if (WTrace.TraceEnabled) {
                WTrace.TraceInfo("Users", _myType, "Deleted User '{0}'. User Performing Action '{1}'", JID_User, p.From);
            }

            return new ExecuteCommandResponse(p, CommandStatusAttributeEnum.completed);
        }

        public override string PolicyName() { return "users_delete"; }
    }
}
