using System;
using System.Collections.Generic;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Disco;

using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.ServerCore.Gateways;

namespace Raldatro.DrareTro.Server.ServerCore.AdHocCommands
{
    /// <summary>
    ///  This is the base class for adhoc commands that are built into the server.  
    ///  
    /// Any class deriving from this base class must return a unique string from each of its virtual methods.
    /// 
    /// </summary>
    public abstract class AdHocCommand : IDiscoveryEntity
    {
        /// <summary>
        /// Taken from the gateway at construction, so the gateway must already hold its session
        /// manager when a command is built.
        /// </summary>
        protected SessionManager _sessionManager;
        protected InProcessGatewayBase _gateway;

        public delegate void AfterResponseSentEventHandler(ExecuteCommandRequest req, ExecuteCommandResponse resp);
        /// <summary>
        /// Backing delegate for AfterResponseSent; only changed under lock (this) by the event
        /// accessors.
        /// </summary>
        private AfterResponseSentEventHandler _afterResponseSent;

        public event AfterResponseSentEventHandler AfterResponseSent
        {
            add
            {
                // Locking on this serializes add and remove, so two handlers subscribing at once
                // cannot lose one another's combine.
                lock (this)
                {
                    _afterResponseSent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    _afterResponseSent -= value;
                }
            }
            
        }

        public AdHocCommand(InProcessGatewayBase gw)
        {
            _sessionManager = gw.SessionManager;
            _gateway = gw;
        }

        /// <summary>
        /// The unique XMPP path of this node. To be used in the DiscoveryItem extension
        /// </summary>
        public abstract string NodeName 
        {
            get;
        }

        /// <summary>
        /// The name of this entity
        /// </summary>
        public abstract string Name
        {
            get;
        }

        /// <summary>
        /// The List of features this entity provides. To be used in DiscoveryItem extension response.
        /// </summary>
        public abstract DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state);

        /// <summary>
        /// Processes an Adhoc Command Request Packet. Do not call the base.ProcessCommand
        /// </summary>
        public abstract Raldatro.DrareTro.Core.IQ.Commands.ExecuteCommandResponse ProcessCommand(ExecuteCommandRequest p);

        public abstract DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state);

        /// <summary>
        /// Because there is no way to handle an infinite number of arguments you have to handle multiple
        /// request packets in some kind of reasonable fashion. To do this you can have a number of 
        /// discovery identity entities (one for each request).
        /// 
        /// This will be useful to Node Administration tools for dynamic node discovery.
        /// To use this you should always call base.IdentityList() when you override this method.
        /// </summary>
        public virtual DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state)
        {
            DiscoveryInfoIdentities rval = new DiscoveryInfoIdentities();
            DiscoveryInfoIdentity ident = new DiscoveryInfoIdentity
                (
                   RegisteredDiscoCategories.Automation_CommandNode,
                   Name
                );

            rval.Add(ident);

            return rval;
        }

        /// <summary>
        /// Any ad hoc commands that require behaviors in dataset channels must override this or they will 
        /// throw a not implemented exception.
        /// </summary>
        public virtual DatasetEnabledCommandResponse ProcessDatasetEnabledCommand(Administration.DatasetEnabledCommandRequest P)
        {
            // Commands that only handle plain execute requests fall through to here and fail
            // loudly.
            throw new NotImplementedException("This ad hoc command does not support dataset enabled commands");
        }

        /// <summary>
        /// An extensions segment of the info reply packet. Called afer the initial request has been filled.
        /// To use this you should append to the end of existing extensions (if any) so that external tools
        /// are able to parse the information.
        /// </summary>
        public virtual PacketExtensions InfoExtensions(DiscoveryInfoRequest p, object state)
        {
            // Null means the info reply gets no extra extensions from this command.
            return null;
        }

        /// <summary>
        /// An extensions segment of the items reply packet. Called after the initial request has been filled.
        /// To use this you should append to the end of the existing extensions (if any) so that external
        /// tools are able to parse the information.
        /// </summary>
        public virtual PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, object state)
        {
            return null;
        }

        /// <summary>
        /// An identifier to prefix the JID with when sending an info request to this address pair
        /// </summary>
        public virtual string JIDPrefix
        {
            get { return (string.Empty); }
        }

        /// <summary>
        /// Plain ordinal match on NodeName; a null NodeName would throw here, so a derived command
        /// must supply a real node name.
        /// </summary>
        public virtual bool CanHandleNode(string nodeName)
        {
            return NodeName.Equals(nodeName);
        }

        /// <summary>
        /// Entry point for raising AfterResponseSent once a response has gone out; overriders
        /// should still call this or handlers will not run.
        /// </summary>
        internal virtual void OnAfterResponseSent(ExecuteCommandRequest req, ExecuteCommandResponse resp)
        {
            RaiseResponseEvent(req, resp);
        }

        private void RaiseResponseEvent(ExecuteCommandRequest req, ExecuteCommandResponse resp)
        {
            //
            // Copy it to a temporary variable to be thread-safe. 
            //
            AfterResponseSentEventHandler r = _afterResponseSent;
            // With no subscribers the delegate is null, and raising is then a no-op.
            if (r != null)
                r(req, resp);
        }

        #region Sending Messages
        public void SendAndForget(Packet PacketToSend)
        {
            _gateway.SendAndForget(PacketToSend);

        }

        public void SendAndForget(Packet PacketToSend, long socketID)
        {
            _gateway.SendAndForget(PacketToSend, socketID);
        }

        public void SendAndForget(byte[] dataToSend, long socketID)
        {
            _gateway.SendAndForget(dataToSend, socketID);
        }

        public void SendAndForget(string dataToSend, long socketID)
        {
            _gateway.SendAndForget(dataToSend, socketID);
        }

        #endregion

        /// <summary>
        /// Neither discovery state is built; FeatureList, IdentityList and the extension methods
        /// always receive null as state.
        /// </summary>
        public object BuildDiscoInfoState(DiscoveryInfoRequest p)
        {
            return null;
        }

        public object BuildDiscoItemsState(DiscoveryItemsRequest p)
        {
            return null;
        }
    }

    /// <summary>
    ///  This is the ad hoc command that performs secure checks on SASLPrincipal Permissions.
    /// 
    /// Any class deriving from this base class must return a unique string from each of its virtual methods.
    /// </summary>
    [Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Verbose)]
    public abstract class SecureCommand : AdHocCommand
    {
        /// <summary>
        /// Cached once so each trace line can name the concrete command type without calling
        /// GetType again.
        /// </summary>
        private System.Type _myType;

        public SecureCommand(InProcessGatewayBase gw) : base(gw)
        {
            _myType = this.GetType();
        }

        /// <summary>
        /// One shared empty instance is returned on every call, so callers must not add to it.
        /// </summary>
        private DiscoveryInfoFeatures _noFeatures = new DiscoveryInfoFeatures();
        public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
        {
            return _noFeatures;
        }

        private DiscoveryItems _noItems = new DiscoveryItems();
        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
        {
            return _noItems;
        }
  
        /// <summary>
        /// Name of the policy the caller's roles are checked against before any secure handler
        /// runs.
        /// </summary>
        public abstract string PolicyName();

        /// <summary>
        /// Resolves the caller's domain from the socket and asks the session manager whether that
        /// socket may use this command's policy; the JID is only used for tracing.
        /// </summary>
        private bool CanPerformOperation(long socketID)
        {
            string domain = _sessionManager.GetDomain(socketID);
            JabberID jid = _sessionManager.GetJID(socketID);
            if (_sessionManager.CanUserPerformPolicy(domain, this.PolicyName(), socketID))
            {
                if (Raldatro.Trace.WTrace.TraceEnabled)
                {
                    Raldatro.Trace.WTrace.TraceVerbose("Security", _myType, "Granted user '{0}' Permisson to perform Command '{1}' on Node '{2}' using Policy '{3}'", jid, this.Name, this.NodeName, this.PolicyName());
                }
                return true;
            }
            else
            {
                if (Raldatro.Trace.WTrace.TraceEnabled)
                {
                    Raldatro.Trace.WTrace.TraceWarning("Security", _myType, "Denied user '{0}' from performing Command '{1}' on Node '{2}' due to Policy '{3}'", jid, this.Name, this.NodeName, this.PolicyName());
                }
                return false;
            }
        }

        /// <summary>
        /// Sealed so every execute request goes through the permission check; derived commands put
        /// their logic in SecureProcessCommand.
        /// </summary>
        public sealed override Raldatro.DrareTro.Core.IQ.Commands.ExecuteCommandResponse ProcessCommand(ExecuteCommandRequest p)
        {
            if (CanPerformOperation(p.SocketID))
            {
                //
                // handle secure request
                //
                return SecureProcessCommand(p);
            }
            else
            {
                //
                // Send a Stanza Error Packet (NotAuthorized Packet Exception)
                // 
                _sessionManager.Server.HandleException(new NotAuthorizedPacketException("Access Denied", p));

                // After a denial the error stanza is sent through HandleException, and null tells
                // the caller there is no normal response.
                return null;
            }
        }

        /// <summary>
        /// On denial the info reply simply carries no extensions; no error is raised, unlike
        /// command execution.
        /// </summary>
        public sealed override PacketExtensions InfoExtensions(DiscoveryInfoRequest p, object o)
        {
            if (CanPerformOperation(p.SocketID))
            {
                return this.SecureProcessInfoExtensions(p);
            }
            else
            {
                return null;
            }
        }


        public sealed override PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, object o)
        {
            if (CanPerformOperation(p.SocketID))
            {
                return this.SecureProcessItemsExtensions(p);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same gate as ProcessCommand, applied to dataset enabled requests.
        /// </summary>
        public sealed override DatasetEnabledCommandResponse ProcessDatasetEnabledCommand(Administration.DatasetEnabledCommandRequest P)
        {
            if (CanPerformOperation(P.SocketID))
            {
                //
                // handle secure request
                //
                return SecureProcessDatasetEnabledCommand(P);
            }
            else
            {
                //
                // Send a Stanza Error Packet (NotAuthorized Packet Exception)
                // 
                _sessionManager.Server.HandleException(new NotAuthorizedPacketException("Access Denied", P));

                return null;
            }

        }

        /// <summary>
        /// Secure commands that accept dataset requests must override this; otherwise an allowed
        /// request still throws.
        /// </summary>
        public virtual DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand(DatasetEnabledCommandRequest p)
        {
            throw new NotImplementedException();
        }

        public virtual ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
        {
            throw new NotImplementedException();
        }

        public virtual PacketExtensions SecureProcessItemsExtensions(DiscoveryItemsRequest p)
        {
            return null;
        }


        public virtual PacketExtensions SecureProcessInfoExtensions(DiscoveryInfoRequest p)
        {
            return null;
        }

        /// <summary>
        /// Null by default, so IdentityList and CanHandleNode depend on a derived class overriding
        /// Name and NodeName.
        /// </summary>
        public override string Name
        {
            get { return null ; }
        }

        public override string NodeName
        {
            get { return null; }
        }

    }

}
