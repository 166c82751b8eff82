using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Core.MultiUserChat.Message;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;
using System.Threading;


namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	[Traceable(TraceLevel.Developer)]
	public abstract class IQMUCBaseHandler : IQPacketHandlerBase{
		protected MultiUserChatGateway _gw;

		protected string TRACE_CATEGORY = "MUC IQ";

		protected MUCAffiliationEnum _requiredAffiliation;
		protected MUCRoleEnum _requiredRole;
		protected string _traceString = "";

		protected abstract void ProcessAsRequiredAffiliation(PacketTransaction pt, Room rm);
		
		/// <summary>
		/// An affiliation and a role both set means either one is enough to authorize.
		/// </summary>
		public IQMUCBaseHandler(MultiUserChatGateway gw, MUCAffiliationEnum requiredAffiliation, MUCRoleEnum requiredRole) : base(gw){
			_gw = gw;
			_requiredAffiliation = requiredAffiliation;
			_requiredRole = requiredRole;
			_traceString = string.Format("{0} or {1}", _requiredAffiliation, _requiredRole); 
		}

		public IQMUCBaseHandler(MultiUserChatGateway gw, MUCAffiliationEnum requiredAffiliation) : base(gw){
			_gw = gw;
			_requiredAffiliation = requiredAffiliation;
			// Undefined role means only the affiliation path in ProcessRoom can authorize.
			_requiredRole = MUCRoleEnum.Undefined;
			_traceString = _requiredAffiliation.ToString();
		}

		public IQMUCBaseHandler(MultiUserChatGateway gw, MUCRoleEnum requiredRole) : base(gw){
			_gw = gw;
			// NoAffiliation here is not Undefined, so the affiliation test still runs; whether it
			// passes depends on HasRequiredAffiliation.
			_requiredAffiliation = MUCAffiliationEnum.NoAffiliation;
			_requiredRole = requiredRole;
			_traceString = _requiredRole.ToString();
		}

		/// <summary>
		/// Handles MUC IQ set requests sent to the bare jid of room.
		/// It locks the Room for the entirety of the request to ensure
		/// thre is no request interference and is tracelogged.  Handled
		/// exception are returned to the client.
		/// </summary>
		/// <param name="pt"> The packet transavtion object that holds the set request packet.</param>
		/// <param name="createRoomIfDoesntExist"> when true and the room does not exist a new one is created before processing the command.</param>
		protected void HandleMUCSetIQPacket(PacketTransaction pt, bool createRoomIfDoesntExist){
			try{
				// Only the bare room JID names a room; a full JID would name an occupant, so it is
				// rejected and the connection terminated.
				if (pt.Packet.To.IsBareJID()){
					// The writer lock is held through lookup, creation and processing, so two set
					// requests for one room cannot create or change it at the same time.
					ReaderWriterLock rwL = Room.GetLock(pt.Packet.To);
					// Infinite wait: a request blocks until every other reader and writer of this
					// room lets go.
					rwL.AcquireWriterLock(Timeout.Infinite);
					try {
						ProcessRoom(pt, createRoomIfDoesntExist);
					}
					finally{
						rwL.ReleaseWriterLock();
					}
					return;
				}
				else {
					if (WTrace.TraceEnabled) {
						WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
					}
					SessionManager.Server.HandleException(new JIDMalformedPacketException("IQ Requests must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.Terminate));
				}
			}
			catch (ParameterOverflowException e){
				if (WTrace.TraceEnabled) {
					WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Overflow error while processing {0} packet: {1}", pt.Packet.GetType(), e);
				}
				SessionManager.Server.HandleException(new BadRequestPacketException(e.Message, pt.Packet, PacketExceptionActionTypeEnum.Terminate));
			}
			finally{
				// Runs on every path, including errors, so the transaction is always marked
				// handled.
				pt.SetHandledTrueAllowFalse();
			}
		}

		/// <summary>
		/// Handles MUC IQ set requests sent to the bare jid of room.
		/// It locks the Room for the entirety of the request to ensure
		/// thre is no request interference and is tracelogged.  Handled
		/// exception are returned to the client.  if the room does not
		/// exist it is not created.
		/// </summary>
		/// <param name="pt"> The packet transavtion object that holds the set request packet.</param>
		protected void HandleMUCSetIQPacket(PacketTransaction pt) {
			HandleMUCSetIQPacket(pt, false);
		}

		/// <summary>
		/// Handles MUC IQ get requests sent to the bare jid of room.
		/// It locks the Room for the entirety of the request to ensure
		/// thre is no request interference and is tracelogged.  Handled
		/// exception are returned to the client.
		/// </summary>
		/// <param name="pt"> The packet transavtion object that holds the get request packet.</param>
		protected void HandleMUCGetIQPacket(PacketTransaction pt){
			try {
				if (pt.Packet.To.IsBareJID()) {
					ReaderWriterLock rwL = Room.GetLock(pt.Packet.To);
					// A reader lock lets many get requests on one room run together while set
					// requests wait.
					rwL.AcquireReaderLock(Timeout.Infinite);
					try {
						ProcessRoom(pt, false);
					}
					finally {
						rwL.ReleaseReaderLock();
					}
					return;
				}
				else {
					if (WTrace.TraceEnabled) {
						WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
					}
					SessionManager.Server.HandleException(new JIDMalformedPacketException(string.Format("{0} IQ Requests must be addressed to a bare JID", _traceString), pt.Packet, PacketExceptionActionTypeEnum.Terminate));
				}
			}
			catch (ParameterOverflowException e) {
				if (WTrace.TraceEnabled) {
					WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Overflow error while processing {0} packet: {1}", pt.Packet.GetType(), e);
				}
				SessionManager.Server.HandleException(new BadRequestPacketException(e.Message, pt.Packet, PacketExceptionActionTypeEnum.Terminate));
			}
			finally {
				pt.SetHandledTrueAllowFalse();
			}
		}

		private void ProcessRoom(PacketTransaction pt, bool createRoomIfDoesntExist){
			Packet p = pt.Packet;
			// The two true flags are passed on to the factory as given; a null result means the
			// room was not found.
			Room rm = RoomFactory.GetRoom(p.To, true, true);
			
			//if the room is null and we create are allowed to create the room then create.
			if (rm == null){
				if (createRoomIfDoesntExist){
					// The new GUID resource gives the creator a fresh occupant JID that cannot
					// clash with an existing nickname.
					JabberID newRoomJID = new JabberID(pt.Packet.To.UserName, pt.Packet.To.Server, System.Guid.NewGuid().ToString());
					JoinRoomRequest jr = new JoinRoomRequest(newRoomJID);
					jr.From = pt.Packet.From.CloneAsJID();
					jr.SocketID = pt.Packet.SocketID;
					// Creation reuses the join path with the sender's own JID and socket, so the
					// requester becomes the creator of the room.
					rm = Room.CreateRoom(_gw.Configuration, _gw.GetDomainConfiguration(pt.Packet.To.ServerJID),true, jr, this);
				}
			}

			if (rm == null){
				if (WTrace.TraceEnabled) {
					WTrace.TraceWarning(TRACE_CATEGORY, MyType, "{0} request received from {1} to a non existant room {2}", _traceString, p.From, p.To);
				}
				SessionManager.Server.HandleException(new ItemNotFoundPacketException("The room does not exist.", p, PacketExceptionActionTypeEnum.AllowRetry));
				return;				
			}

			bool noAuthorizedPolicies = true;
			// Affiliation is tried first; the role path is only reached when the affiliation check
			// fails or is Undefined.
			if (_requiredAffiliation != MUCAffiliationEnum.Undefined && MUCEnumHelper.HasRequiredAffiliation(rm.GetAffiliation(p.From, SessionManager), _requiredAffiliation)){
				noAuthorizedPolicies = false;
				ProcessAsRequiredAffiliation(pt, rm);
			}
			else if (_requiredRole != MUCRoleEnum.Undefined && rm.Occupants.ContainsByFullJID(p.From)){
				Occupant o = rm.Occupants.GetItemByFullJID(p.From);
				if (MUCEnumHelper.HasRequiredRole(o.Role, _requiredRole)){
					noAuthorizedPolicies = false;
					ProcessAsRequiredRole(pt, rm, o);
				}
			}

			// Reached when neither path authorized the sender; the sender gets Forbidden and a
			// reprimand.
			if (noAuthorizedPolicies){
				if (WTrace.TraceEnabled) {
					WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Unauthorized user {0} tried to configure room {1}", p.From, p.To);
				}
				SessionManager.Server.HandleException(new ForbiddenPacketException(string.Format("You are not authorized to act as an {0} for the room.", _traceString), p, PacketExceptionActionTypeEnum.Reprimand));
			}
		}

		/// <summary>
		/// Default refuses role-based access; subclasses that accept a role override this.
		/// </summary>
		protected virtual void ProcessAsRequiredRole(PacketTransaction pt, Room rm, Occupant sendingOccupant) {
			if (WTrace.TraceEnabled) {
				WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Unauthorized user {0} tried to configure room {1}", pt.Packet.From, pt.Packet.To);
			}
			SessionManager.Server.HandleException(new ForbiddenPacketException(string.Format("You are not authorized to act as an {0} for the room.", _traceString), pt.Packet, PacketExceptionActionTypeEnum.Reprimand));
		}
	}
}
