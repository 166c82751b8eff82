/*
 * Routes XMPP presence stanzas (available, unavailable, probe, subscription and error) between
 * sessions, cluster members and remote servers. Each attributed entry point converts the packet,
 * uses S2SGateway.IsPacketFromS2SConnection to pick an Inbound or Outbound method, and marks the
 * transaction handled in a finally block. Outbound methods call the matching Inbound method
 * in-process when the target is local to the cluster, or hand the packet to SendAndForget. The
 * subscribed and unsubscribe methods read subscription type and pending flags from the roster,
 * check a validity table, write the new state, invalidate and reread the cached roster, and push
 * the item to the user's resources.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer;
using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;
using Raldatro.DrareTro.Server.ServerCore.Translation;
using Raldatro.Trace;
 
namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers
{
    /// <summary>
    /// Handles Packets of Presence Types for the DrareTro XMPP Gateway
    /// </summary>
    [Traceable(Raldatro.Trace.TraceLevel.Warning)]
    public class PresenceHandlers : PresencePacketHandlerBase
    {

        /// <summary>
        /// Hands the gateway to PresencePacketHandlerBase; the probe code later casts Gateway back
        /// to XMPPGateway to read RosterSupportEnabled from its Configuration.
        /// </summary>
        public PresenceHandlers(XMPPGateway g) : base(g) { }

        #region AvaliableRequest Handling

        /// <summary>
        /// Handler for Avaliable Requests
        /// </summary>
        /// <param name="pt">Packet Transaction</param>
        [HandlesPacketOfType(typeof(AvailableRequest))]
        protected void AvailableRequestHandler(PacketTransaction pt)
        {
            // Conversion runs before the try, so if WConvert throws, SetHandledTrueAllowFalse is
            // not reached and the transaction is left as it was.
            AvailableRequest p = WConvert.ToAvailableRequest(pt.Packet);
            try
            {
                // Dispatch Inbound or Outbound Handler
                if (S2SGateway.IsPacketFromS2SConnection(p, SessionManager))
                {
                    // A packet that came over a server-to-server link is addressed to a user here
                    // and only needs delivery; anything else came from a client session on this
                    // server and takes the outbound path, which may itself call the inbound
                    // method.
                    AvailableRequestHandlerInbound(p);
                }
                else
                {
                    AvailableRequestHandlerOutbound(p);
                }
            }
            finally
            {
                // Runs whether or not the handler threw, so the transaction is marked handled even
                // when an exception, such as the rethrow in AvailableRequestHandlerOutbound,
                // continues up the stack.
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handler for UnAvaliableRequests
        /// </summary>
        /// <param name="pt">Packet Transaction</param>
        [HandlesPacketOfType(typeof(UnavailableRequest))]
        protected void UnAvailableRequestHandler(PacketTransaction pt)
        {
            // Same conversion-then-dispatch pattern as AvailableRequestHandler; a failed
            // conversion leaves the transaction unmarked.
            UnavailableRequest p = WConvert.ToUnavailableRequest(pt.Packet);
            try
            {
                // Dispatch Inbound or Outbound Handler
                if (S2SGateway.IsPacketFromS2SConnection(p, SessionManager))
                {
                    UnAvailableRequestHandlerInbound(p);
                }
                else
                {
                    UnAvailableRequestHandlerOutbound(p);
                }
            }

            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handler for Inbound AvaliableRequest
        /// </summary>
        /// <param name="p">The packet</param>
        protected internal void AvailableRequestHandlerInbound(AvailableRequest p)
        {
            // Check that the packet is compliant
            if (!p.IsCompliant)
            {
                // A non-compliant packet is reported through the server's HandleException with the
                // packet's own ComplianceFailureMessage and is not delivered.
                SessionManager.Server.HandleException(new BadRequestPacketException(p.ComplianceFailureMessage, p));
                return;
            }
            // Presence for a JID not hosted in this cluster is dropped after a trace; no error
            // stanza is returned to the sender.
            if (!SessionManager.IsJIDLocalToCluster(p.To))
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning("Server", MyType, "Received Available Inbound Presence for non-existant user {0} from {1}", p.To, p.From);
                return;
            }
            // Delivery needs the recipient to be online and available; presence for an offline
            // user is traced at verbose level and discarded, not stored for later.
            if (SessionManager.IsJIDOnlineAndAvailable(p.To))
            {
                long socketId = SessionManager.GetSocketID(p.To);
                // The sender is reported against the recipient's socket before the packet is
                // translated and sent, so the session manager sees the presence even if
                // translation or sending throws.
                SessionManager.ReceivedValidPresenceFromJID(socketId, p.From);
                // Translation runs only when a translator exists and is enabled; each dictionary
                // from LanguageElementsToTranslate is applied to the packet in place using the
                // culture of the recipient's socket, so the packet sent next already carries the
                // translated text.
                if (SessionManager.Server.Translator != null && p != null && SessionManager.Server.Translator.TranslationEnabled)
                {
                    CultureInfo destinationCI = SessionManager.GetCulture(socketId);
                    foreach (Dictionary<string, string> xmlTranslationHashtables in p.LanguageElementsToTranslate())
                    {
                        XMLLangPacketTranslator.TranslateElementsByHashtable(SessionManager.Server.Translator, destinationCI, xmlTranslationHashtables, p);
                    }
                }
                // Sent straight to the recipient's socket id found above rather than routed by
                // address.
                SendAndForget(p, socketId);
            }
            else
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose("Server", MyType, "Received Inbound Presence for Offline user {0}", p.To);
            }
        }

        /// <summary>
        /// Handler for Outbound AvaliableRequest
        /// </summary>
        /// <param name="p">The packet</param>
        protected internal void AvailableRequestHandlerOutbound(AvailableRequest p)
        {
            //Check that the packet is compliant
            if (!p.IsCompliant)
            {
                SessionManager.Server.HandleException(new BadRequestPacketException(p.ComplianceFailureMessage, p));
                return;
            }

            try
            {
                // True only for the first undirected available presence on this socket: the
                // session must not yet have an initial presence and the packet must have no 'to'
                // attribute. A directed presence sent right after login is therefore not initial.
                bool initialPresence = false;
                // The sender's JID comes from the session bound to the socket, not from the
                // packet's 'from' attribute.
                JabberID from = SessionManager.GetJID(p.SocketID);

                if (!SessionManager.InitialPresencePacketRecieved(p.SocketID) && !p.HasToAttribute())
                {
                    initialPresence = true;
                }

                // Stays null for directed presence. Because initialPresence also requires no 'to'
                // attribute, SendProbeRequestsToSubscribedUsers only receives the data set filled
                // below, while SendQueuedPacketsToJID can receive null.
                DataSet cachedUserInformation = null;

                if (!p.HasToAttribute())
                {
                    // Broadcast presence updates the session store, which returns the user's data
                    // set; its 'UserResource' table is scrubbed of unavailable resources in place
                    // before NotifyGenericPresence reads it, and its 'UserRoster' table is later
                    // used for probes.
                    cachedUserInformation = SessionManager.UpdateJIDPresenceAvailable(from, p.SocketID, p);
                    ScrubUserResources(cachedUserInformation.Tables["UserResource"]);
                    SessionManager.NotifyGenericPresence(from, p, initialPresence, cachedUserInformation);
                }
                else
                {
                    // Directed presence does not touch the stored broadcast presence; after
                    // ReceivedDirectedPresence it is routed by its 'to' address.
                    ReceivedDirectedPresence(p);
                    // Routing cases: a supported domain with a user local to the cluster is
                    // delivered in-process through the inbound handler; a supported domain with an
                    // unknown user gets item-not-found; any other domain goes out through
                    // SendAndForget.
                    if (SessionManager.IsDomainSupported(p.To.Server))
                    {
                        if (SessionManager.IsJIDLocalToCluster(p.To))
                        {
                            // Local delivery reuses AvailableRequestHandlerInbound, which repeats
                            // the compliance and locality checks and needs the recipient online
                            // and available.
                            AvailableRequestHandlerInbound(p);
                        }
                        else
                        {
                            SessionManager.Server.HandleException(
                                  new ItemNotFoundPacketException(
                                        "Unknown user specified in 'TO' attribute",
                                        p));
                            // Returning here skips the initial-presence probes and the
                            // queued-packet delivery below.
                            return;
                        }
                    }
                    else
                    {
                        // Presence to a domain this server does not serve is forwarded without
                        // waiting for a result.
                        SendAndForget(p);
                    }
                }

                if (initialPresence)
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceInfo("Server", MyType, "Received Initial Available Presence from '{0}'",
                                         from);
                    // Probes go out only on the initial presence, using the roster rows returned
                    // by UpdateJIDPresenceAvailable, so contacts' current presence is requested
                    // when the session first becomes available.
                    SendProbeRequestsToSubscribedUsers(from, p, cachedUserInformation);
                }
                // Priority decides whether queued packets are released. An empty priority becomes
                // '0' and they are released; a numeric value of 0 or more, for example 5, releases
                // them; a negative value such as -1 leaves them queued; a PriorityInt equal to
                // Int32.MinValue is treated as non-numeric and reported as a bad request.
                if (p.Priority.Equals(String.Empty))
                {
                    // The default is written onto the packet only after it has already been
                    // broadcast or routed above.
                    p.Priority = "0";
                    SessionManager.SendQueuedPacketsToJID(from, cachedUserInformation);
                }
                else if (p.PriorityInt > Int32.MinValue)
                {
                    if (p.PriorityInt >= 0)
                    {
                        SessionManager.SendQueuedPacketsToJID(from, cachedUserInformation);
                    }
                }
                else
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceWarning("Server", MyType, "Encountered Non-Numeric Presence Priority of {0} from {1}",
                                            p.Priority, from);
                    // The error is raised after the presence was already stored and delivered, so
                    // the presence itself is not undone.
                    SessionManager.Server.HandleException(new BadRequestPacketException("Presence Priorities must be Numeric.", p));
                }
            }
            catch (Exception ex)
            {
                // Traced and rethrown unchanged; the caller's finally still marks the transaction
                // handled.
                if (WTrace.TraceEnabled)
                    WTrace.TraceError("Server", MyType, "Unexpected Exception in Available Request Handler: {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Removes, in place, every row of the given table whose ResourceStatusID equals
        /// Constants.UnAvailableResourceStatus, so the caller's data set keeps only the other
        /// resources. Example: rows with statuses available, unavailable, available leave two rows.
        /// Rows are collected first and removed in a second loop because removing rows while
        /// foreach enumerates the same collection invalidates the enumerator. A DBNull status makes
        /// Convert.ToInt32 throw.
        /// </summary>
        protected internal void ScrubUserResources(DataTable unscrubbedUserResources)
        {
            List <DataRow> scrubbedUserResources = new List<DataRow> ();


            foreach (DataRow userResourceRow in unscrubbedUserResources.Rows)
            {
                // Only an exact match with the unavailable status is removed; any other status
                // value, known or not, is kept.
                if (Convert.ToInt32 (userResourceRow ["ResourceStatusID"])
                    == Constants.UnAvailableResourceStatus)
                    scrubbedUserResources.Add (userResourceRow);
            }

            foreach (DataRow scrubbedUserResource in scrubbedUserResources)
            {
                unscrubbedUserResources.Rows.Remove (scrubbedUserResource);
            }

        }


        #endregion

        #region Unavailable Request Handling

        /// <summary>
        /// Handler for Inbound UnavailableRequest
        /// </summary>
        /// <param name="p">The packet</param>
        protected internal void UnAvailableRequestHandlerInbound(UnavailableRequest p)
        {
            // Check we can process it further
            if (!SessionManager.IsJIDLocalToCluster(p.To))
            {
                // Unavailable presence for a JID outside the cluster is dropped with a warning and
                // no error stanza.
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning("Server", MyType, "Received UnAvailable Inbound Presence for non-existant user {0} from {1}", p.To, p.From);
                return;
            }
            // Only an online and available recipient gets the packet; for anyone else it is
            // discarded without offline storage. Unlike the available path, the sender is not
            // reported through ReceivedValidPresenceFromJID here.
            if (SessionManager.IsJIDOnlineAndAvailable(p.To))
            {
                long socketId = SessionManager.GetSocketID(p.To);
                // Same in-place translation as for available presence, keyed on the recipient
                // socket's culture.
                if (SessionManager.Server.Translator != null && p != null && SessionManager.Server.Translator.TranslationEnabled)
                {
                    CultureInfo destinationCI = SessionManager.GetCulture(socketId);
                    foreach (Dictionary<string, string> xmlTranslationHashtables in p.LanguageElementsToTranslate())
                    {
                        XMLLangPacketTranslator.TranslateElementsByHashtable(SessionManager.Server.Translator, destinationCI, xmlTranslationHashtables, p);
                    }
                }
                SendAndForget(p, socketId);
            }
            else
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose("Server", MyType, "Received Inbound Unavailable Presence for Offline user {0}", p.To);
            }
        }

        /// <summary>
        /// Handler for Outbound UnavailableRequest
        /// </summary>
        /// <param name="p">The packet</param>
        protected internal void UnAvailableRequestHandlerOutbound(UnavailableRequest p)
        {
            // The sender is resolved from the socket; the packet's own 'from' is not consulted.
            JabberID from = SessionManager.GetJID(p.SocketID);
            DataSet cachedUserInformation = null;
            if (!p.HasToAttribute())
            {
                // Broadcast unavailable presence updates the session store, then notifies with
                // initialPresence false; unlike the available path, the returned resources are not
                // scrubbed.
                cachedUserInformation = SessionManager.UpdateJIDPresenceUnavailable(from,p.SocketID, p);
                SessionManager.NotifyGenericPresence(from, p, false, cachedUserInformation);
            }
            else
            {
                // For directed unavailable presence the record of directed presence to this target
                // is removed first, keyed on the socket rather than the JID, before the packet is
                // routed.
                SessionManager.RemoveDirectedPresenceToNonRosterUsers(p.SocketID, p.To);
                // In a supported domain the packet is delivered in-process when the user is local
                // and silently dropped otherwise; either way the return keeps it from being
                // forwarded out. Only other domains reach SendAndForget.
                if (SessionManager.IsDomainSupported(p.To.Server))
                {
                    if (SessionManager.IsJIDLocalToCluster(p.To))
                    {
                        UnAvailableRequestHandlerInbound(p);
                    }
                    return;
                }
                SendAndForget(p);
            }
        }


        #endregion


        #region Probe Handling


        /// <summary>
        /// Handler for Probes
        /// </summary>
        /// <param name="pt">Packet Transaction</param>
        [HandlesPacketOfType(typeof(ProbeRequest))]
        protected void ProbeRequestHandler(PacketTransaction pt)
        {
            // Probes use the same convert, dispatch and finally pattern; an inbound probe is
            // answered directly, an outbound one may still turn out to be local.
            ProbeRequest p = WConvert.ToProbeRequest(pt.Packet);
            try
            {
                // Dispatch Inbound or Outbound Handler
                if (S2SGateway.IsPacketFromS2SConnection(p, SessionManager))
                {
                    InboundProbeHandler(p);
                }
                else
                {
                    OutboundProbeHandler(p);
                }
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Sends a Presence Probe to all users who are subscribed from 'ownerResource'
        /// </summary>
        /// <param name="ownerResource">Generator of Probes</param>
        /// <param name="originalRequest"></param>
        /// <param name="cachedUserInformation"></param>
        private void SendProbeRequestsToSubscribedUsers(JabberID ownerResource, AvailableRequest originalRequest, DataSet cachedUserInformation)
        {
            // Collects probe targets from two sources, the unmanaged roster in the 'UserRoster'
            // table of cachedUserInformation and the managed roster, each gated by the owner's
            // domain settings. Each probe reuses the socket id of the initial presence.
            if (WTrace.TraceEnabled)
                WTrace.TraceInfo("Probe", MyType, "Sending Probe Requests on behalf of '{0}'", ownerResource);

            // Domain settings are looked up by the root domain of the owner's server, not by the
            // server name itself.
            string rootDomain = SessionManager.GetRootDomainName(ownerResource.Server);
            DomainProperties domain = SessionManager.GetDomainProperties(rootDomain);

            if (domain.AllowUnManagedRosters)
            {
                // Rows[0] requires the table to have at least one row; a null RosterUserID in that
                // first row is taken to mean the user has no roster entries, and no unmanaged
                // probes are sent.
                DataTable rosterTable = cachedUserInformation.Tables["UserRoster"];
                if (!rosterTable.Rows[0].IsNull("RosterUserID"))
                {
                    // Parsed into a dictionary keyed by contact JID, so each contact is probed at
                    // most once from this table.
                    Dictionary<JabberID, RosterItem> roster = RosterUtilities.ParseRosterDatasetToHashTable(rosterTable);

                    foreach (KeyValuePair<JabberID, RosterItem> kvp in roster)
                    {
                        try
                        {
                            JabberID probeTarget = kvp.Key;
                            RosterItem item = kvp.Value;
                            // Only contacts whose presence the owner receives, subscription 'to'
                            // or 'both' compared case-insensitively, are probed; 'from' or 'none'
                            // contacts are skipped.
                            if (item.Subscription.ToLower().Equals("both") ||
                                item.Subscription.ToLower().Equals("to"))
                            {
                                if (WTrace.TraceEnabled)
                                    WTrace.TraceVerbose("Probe", MyType, "Sending Probe Requests to '{0}' on behalf of '{1}'", probeTarget, ownerResource);
                                ProbeRequest probe = new ProbeRequest(probeTarget, ownerResource);
                                probe.SocketID = originalRequest.SocketID;
                                // The roster's locality flag lets OutboundProbeHandler answer
                                // local probes without asking the session manager; managed-roster
                                // probes below leave this flag at its default.
                                probe.IsUserLocalToCluster = item.IsUserLocalToCluster;                                
                                OutboundProbeHandler(probe);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure for one contact is traced and swallowed so the remaining
                            // contacts are still probed; the managed-roster loop has no such
                            // guard, so its exceptions reach the available handler.
                            if (WTrace.TraceEnabled)
                                WTrace.TraceError("Probe", MyType, "Error Sending Probe Requests on behalf of '{0}': {1}", ownerResource, ex.Message);
                        }

                    }
                }
            }
            ManagedRosterItemCollection managedRoster;
            // Managed probes need both the gateway's RosterSupportEnabled setting and the domain's
            // AllowManagedRosters; if either is off the method returns after the unmanaged probes.
            if (((XMPPGateway)Gateway).Configuration.RosterSupportEnabled && domain.AllowManagedRosters)
            {
                // The lookup is by the owner's bare JID, so every resource of a user gets the same
                // managed roster.
                managedRoster = ManagedRosterCache.LookupManagedRosterForUser(ownerResource.BareJID, SessionManager);
            }
            else
            {
                return;
            }
            foreach (ManagedRosterItem item in managedRoster)
            {
                // Every managed-roster item is probed, without the subscription filter applied to
                // unmanaged contacts.
                ProbeRequest probe = new ProbeRequest(item.JID, ownerResource);
                probe.SocketID = originalRequest.SocketID;
                OutboundProbeHandler(probe);


            }
        }

        /// <summary>
        /// Handler for Outbound Probes
        /// </summary>
        /// <param name="probe"></param>
        private void OutboundProbeHandler(ProbeRequest probe)
        {
            // A probe flagged local, or addressed to a JID the session manager places in the
            // cluster, is answered in-process by InboundProbeHandler; only probes for other
            // servers go through SendAndForget. The flag check comes first so roster-derived
            // probes skip the lookup.
            if (probe.IsUserLocalToCluster)
            {
                InboundProbeHandler(probe);
                return;
            }
            if (SessionManager.IsJIDLocalToCluster(probe.To))
            {
                   InboundProbeHandler(probe);
                    return;
            }
            SendAndForget(probe);
        }

        /// <summary>
        /// Handler for Inbound Probes
        /// </summary>
        /// <param name="probe"></param>
        private void InboundProbeHandler(ProbeRequest probe)
        {
            try
            {
                // The probed user must be local and online; otherwise the probe is traced and
                // dropped with no reply or error.
                bool probedUserIsLocal = SessionManager.IsJIDLocalToCluster(probe.To);
                bool probedUserIsOnline = false;
                if (probedUserIsLocal)
                {
                    probedUserIsOnline = SessionManager.IsJIDOnline(probe.To);
                    if (probedUserIsOnline)
                    {
                        long targetSocketID = SessionManager.GetSocketID(probe.To);
                        // A socket id of -1 means no socket was found for an online user; this is
                        // traced with the current stack frame, but processing continues and the
                        // probe is still answered.
                        if (targetSocketID != -1)
                        {
                            // The prober is recorded against the probed user's socket before the
                            // subscription check, so this happens even when the probe is then
                            // refused.
                            SessionManager.ReceivedValidPresenceFromJID(targetSocketID, probe.From);
                        }
                        else if (WTrace.TraceEnabled)
                        {
                            WTrace.TraceError(string.Format("Could not find socket for LOCAL ONLINE active user. " + 
                                "The full user JID is {0}. The probe is from JID {1}.",
                                probe.To.ToString(), probe.From.ToString()), MyType);

                            // A parameterless StackFrame describes the current method, giving the
                            // trace a location for the missing socket.
                            System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame();
                            WTrace.TraceError(frame.ToString(), MyType);
                        }
                    }
                    else
                    {
                        if (WTrace.TraceEnabled)
                            WTrace.TraceVerbose("Probe", MyType, "Skipping Probe for user '{0}' due to unavilability", probe.To);
                        return;
                    }
                }
                else
                {
                    // No Local User
                    if (WTrace.TraceEnabled)
                        WTrace.TraceWarning("Probe", MyType, "Probe request for unknown User {0} from {1}", probe.To, probe.From);
                    return;
                }

                // Validate Subscription
                DataSet rosterSet = RosterUtilities.GetRoster(SessionManager, probe.To);
                String subType = null;
                bool pendingOut = false;
                bool pendingIn = false;
                int rosterUserId = 0;
                int rosterId = 0;
                // Contacts returned by ManagedRosterCache for presence broadcast may probe without
                // any subscription check; the prober's bare JID is matched against that list.
                List<JabberID> usersForPresenceBroadcast = ManagedRosterCache.GetUsersForPresenceBroadcast(probe.To, SessionManager, null);

                if (usersForPresenceBroadcast.Contains(probe.From.BareJID))
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceInfo("Probe", MyType, "Allowing Probe from asymetric contact '{0}' to user '{1}'", probe.From, probe.To);
                }
                else
                {
                    // Only 'from' or 'both' in the probed user's roster lets the probe through.
                    // Every other state raises an error through HandleException and then returns:
                    // empty type, 'none' with pendingIn, 'none' with no pending flag, 'to' without
                    // pendingOut and unknown types get Forbidden; 'none' with only pendingOut, or
                    // 'to' with pendingOut, get NotAuthorized.
                    bool probeIsValid = false;
                    RosterUtilities.ExtractSubscriptionInformationFromRosterSet(rosterSet,
                                                                               null,
                                                                               probe.From,
                                                                               out subType,
                                                                               out pendingOut,
                                                                               out pendingIn,
                                                                               out rosterUserId,
                                                                               out rosterId);
                    // Comparisons use ToLower, so 'FROM' and 'from' match.
                    if (subType.ToLower().Equals("from"))
                    {
                        probeIsValid = true;
                    }
                    else if (subType.ToLower().Equals("both"))
                    {
                        probeIsValid = true;
                    }
                    else if (subType.Equals(string.Empty))
                    {
                        SessionManager.Server.HandleException(
                            new ForbiddenPacketException("Forbidden Request", probe));
                    }
                    else if (subType.ToLower().Equals("none") && pendingIn != false)
                    {
                        SessionManager.Server.HandleException(
                            new ForbiddenPacketException("Forbidden Request", probe));
                    }
                    else if (subType.ToLower().Equals("to") && pendingOut == false)
                    {
                        SessionManager.Server.HandleException(
                            new ForbiddenPacketException("Forbidden Request", probe));
                    }
                    else if (subType.ToLower().Equals("none") && pendingOut != false && pendingIn == false)
                    {
                        SessionManager.Server.HandleException(
                            new NotAuthorizedPacketException("Not Authorized", probe));
                    }
                    else if (subType.ToLower().Equals("none") && pendingOut != false && pendingIn != false)
                    {
                        SessionManager.Server.HandleException(
                            new NotAuthorizedPacketException("Not Authorized", probe));
                    }
                    else if (subType.ToLower().Equals("to") && pendingOut != false)
                    {
                        SessionManager.Server.HandleException(
                            new NotAuthorizedPacketException("Not Authorized", probe));
                    }
                    else
                    {
                        SessionManager.Server.HandleException(
                            new ForbiddenPacketException("Forbidden Request", probe));
                    }
                    // Any state outside 'from' and 'both' ends here, after its error has been
                    // raised above.
                    if (!probeIsValid)
                    {
                        if (WTrace.TraceEnabled)
                            WTrace.TraceWarning("Probe", MyType, "Invalid probe request (empty subscription type) sent to user '{0}'", probe.To);
                        return;
                    }
                }
                // Send Resource Probe Responses
                JabberID fullJabberId = probe.To;
                // Resources are read by the bare JID, so every resource of the probed user can
                // answer, not only the one named in probe.To.
                UserResourcesCache.UserResourceLoginInformation[] resourcesForBareJID =
                    UserResourcesCache.ReadUserResourcesByUserJID(fullJabberId.BareJID).UserResourceArray;

                // No online resources means no reply at all.
                if (resourcesForBareJID.Length == 0)
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceInfo("Probe", MyType, "Ignoring Presence Probe send to user '{0}' because there are no online resources.", fullJabberId);
                    return;
                }
                bool destinationUserIsLocal = SessionManager.IsJIDLocalToCluster(probe.From);
                foreach (UserResourcesCache.UserResourceLoginInformation resource in resourcesForBareJID)
                {
                    // Each available resource answers with its last stored presence XML,
                    // re-addressed from the resource's full JID to the prober; an empty stored XML
                    // yields a bare available presence. Unavailable resources send nothing.
                    if (resource.IsAvailable)
                    {
                        AvailableRequest responsePresence = new AvailableRequest();
                        // LoadXML fills the packet from the stored XML; From and To are set
                        // afterwards so any stored addresses are overwritten.
                        if (!resource.lastPresenceXML.Equals(string.Empty))
                            responsePresence.LoadXML(resource.lastPresenceXML);

                        responsePresence.From = resource.fullResourceJID;
                        responsePresence.To = probe.From;

                        // A local prober is answered only for resources logged into this server,
                        // straight to the prober's socket; resources held by other cluster servers
                        // are only traced. A remote prober gets every available resource through
                        // SendAndForget.
                        if (destinationUserIsLocal)
                        {
                            if (resource.ServerId == SessionManager.ServerId)
                            {
                                SendAndForget(responsePresence, SessionManager.GetSocketID(responsePresence.To));
                            }
                            else if (WTrace.TraceEnabled)
                                WTrace.TraceInfo("Probe", MyType, "Attempting Cluster based S2S for Probe Response for user '{0}'", fullJabberId);
                        }
                        else
                        {
                            SendAndForget(responsePresence);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Traced and rethrown; ProbeRequestHandler's finally still marks the transaction,
                // and SendProbeRequestsToSubscribedUsers catches per-contact failures for
                // unmanaged contacts.
                if (WTrace.TraceEnabled)
                    WTrace.TraceError("Server", MyType, "Inbound Probe Handler Error {0}", ex);
                throw;
            }
        }


        #endregion

        #region Subscription Request Handling

        /// <summary>
        /// Handler for Subscription Requests
        /// </summary>
        /// <param name="pt">Packet Transaction</param>
        [HandlesPacketOfType(typeof(SubscribeRequest))]
        protected void SubscribeRequestHandler(PacketTransaction pt)
        {
            // Subscribe requests follow the same dispatch; the NotSupportedException that
            // SubscribeRequestHandlerInbound can throw passes out through this wrapper after the
            // finally.
            SubscribeRequest p = WConvert.ToSubscribeRequest(pt.Packet);
            try
            {
                // Dispatch Inbound or Outbound Handler
                if (S2SGateway.IsPacketFromS2SConnection(p, SessionManager))
                {
                    SubscribeRequestHandlerInbound(p);
                }
                else
                {
                    SubscribeRequestHandlerOutbound(p);
                }
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handler for Subscribed Responses
        /// </summary>
        /// <param name="pt">Packet Transaction</param>
        [HandlesPacketOfType(typeof(SubscribedResponse))]
        protected void SubscribedResponseHandler(PacketTransaction pt)
        {
            // Subscribed responses confirm a subscription; both directions update the roster only
            // when their validity table allows it.
            SubscribedResponse p = WConvert.ToSubscribedResponse(pt.Packet);
            try
            {
                // Dispatch Inbound or Outbound Handler
                if (S2SGateway.IsPacketFromS2SConnection(p, SessionManager))
                {
                    SubscribedResponseHandlerInbound(p);
                }
                else
                {
                    SubscribedResponseHandlerOutbound(p);
                }
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handler for Unsubscribe Responses
        /// </summary>
        /// <param name="pt">Packet Transaction</param>
        [HandlesPacketOfType(typeof(UnsubscribedResponse))]
        protected void UnsubscribeResponseHandler(PacketTransaction pt)
        {
            // Unsubscribed responses are converted with ToUnSubscribedResponse and dispatched like
            // the others.
            UnsubscribedResponse p = WConvert.ToUnSubscribedResponse(pt.Packet);
            try
            {
                // Dispatch Inbound or Outbound Handler
                if (S2SGateway.IsPacketFromS2SConnection(p, SessionManager))
                {
                    UnsubscribedResponseHandlerInbound(p);
                }
                else
                {
                    UnsubscribedResponseHandlerOutbound(p);
                }
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handler for Unsubscribe Requests
        /// </summary>
        /// <param name="pt">Packet Transaction</param>
        [HandlesPacketOfType(typeof(UnsubscribeRequest))]
        protected void UnubscribeRequestHandler(PacketTransaction pt)
        {
            // Unsubscribe requests are dispatched the same way; an ArgumentException from either
            // direction still passes through the finally.
            UnsubscribeRequest p = WConvert.ToUnSubscribeRequest(pt.Packet);
            try
            {
                // Dispatch Inbound or Outbound Handler
                if (S2SGateway.IsPacketFromS2SConnection(p, SessionManager))
                {
                    UnsubscribeRequestHandlerInbound(p);
                }
                else
                {
                    UnsubscribeRequestHandlerOutbound(p);
                }
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handler for Error Responses
        /// </summary>
        /// <param name="pt">Packet Transaction</param>
        [HandlesPacketOfType(typeof(ErrorResponse))]
        protected void PresenceErrorResponseHandler(PacketTransaction pt)
        {
            // Presence error responses are dispatched the same way; both directions end in
            // ErrorResponseHandlerInbound when the target domain is served here.
            ErrorResponse p = WConvert.ToPresenceErrorResponsePacket(pt.Packet);
            try
            {
                // Dispatch Inbound or Outbound Handler
                if (S2SGateway.IsPacketFromS2SConnection(p, SessionManager))
                {
                    ErrorResponseHandlerInbound(p);
                }
                else
                {
                    ErrorResponseHandlerOutbound(p);
                }
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handler for Inbound Error Responses
        /// </summary>
        /// <param name="p">The packet</param>
        protected internal void ErrorResponseHandlerInbound(ErrorResponse p)
        {
            // For a served domain, the error reaches the recipient only if online, after
            // ReceivedPresenceErrorFromJID records it against the recipient's socket; an offline
            // recipient gets nothing. A domain not served here raises ServiceUnavailable.
            if (SessionManager.IsDomainSupported(p.To.Server))
            {
                if (SessionManager.IsJIDOnline(p.To))
                {
                    SessionManager.ReceivedPresenceErrorFromJID(SessionManager.GetSocketID(p.To), p.From);
                    SendAndForget(p, SessionManager.GetSocketID(p.To));
                }
                return;
            }
            if (WTrace.TraceEnabled)
                WTrace.TraceError(MyType, "Non-Local JID '{0}'in Presence:Error outbound handler", p.To);
            SessionManager.Server.HandleException(new ServiceUnavailablePacketException("Unknown Domain", p));
        }

        /// <summary>
        /// Handler for Outbound Error Responses
        /// </summary>
        /// <param name="p">The packet</param>
        protected internal void ErrorResponseHandlerOutbound(ErrorResponse p)
        {
            // An outbound error must name a 'to' address with a node: no 'to' gives BadRequest,
            // and a domain-only address gives JIDMalformed. Errors for served domains are
            // delivered locally, all others forwarded.
            if (!p.HasToAttribute())
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceError(MyType, "Non-Local JID '{0}'in Presence:Error outbound handler", p.To);
                SessionManager.Server.HandleException(new BadRequestPacketException("A 'TO' address must be specified.", p));
                return;
            }
            if (!p.To.HasNode)
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceError(MyType, "Non-Local JID '{0}'in Presence:Error outbound handler", p.To);
                SessionManager.Server.HandleException(new JIDMalformedPacketException("The 'TO' address must have a node associated with it.", p));
                return;
            }
            if (SessionManager.IsDomainSupported(p.To.Server))
            {
                ErrorResponseHandlerInbound(p);
                return;
            }
            SendAndForget(p);
        }

        /// <summary>
        /// Handler for Inbound Subscribe Requests
        /// </summary>
        /// <param name="p">The packet</param>
        protected internal void SubscribeRequestHandlerInbound(SubscribeRequest p)
        {

            // Check if this domain supports Inbound Subscriptions
            String root = SessionManager.GetRootDomainName(p.To.Server);
            // The recipient's domain must allow unmanaged rosters; otherwise NotSupportedException
            // is thrown, not reported through HandleException, so it leaves
            // SubscribeRequestHandler after the finally marks the transaction.
            DomainProperties domain = SessionManager.GetDomainProperties(root);
            if (!domain.AllowUnManagedRosters)
            {
                throw new NotSupportedException(
                    "Inbound presence subscriptions are not supported by this domain.");
            }
            // Check we can process it further
            if (!SessionManager.IsJIDLocalToCluster(p.To))
            {
                // A subscription for a user outside the cluster is dropped after a warning.
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning("Subscribe", MyType, "Subscribe request for unknown User {0} from {1}", p.To, p.From);
                return;
            }

            JabberID to, bareTo;
            to = p.To;
            bareTo = p.To.BareJID;
            JabberID from, bareFrom;
            from = p.From;
            bareFrom = p.From.BareJID;
            // The recipient's roster is read first so the sender's current row, if any, decides
            // the update below.
            DataSet rosterCache = RosterUtilities.GetRoster(SessionManager, to);

            String subscriptionType = null;
            bool pendingOut = false;
            bool pendingIn = false;
            int userId = 0;
            int rosterUserId = 0;
            // Values read here are replaced if the contact has to be added, since the new row's
            // ids are needed for the update.
            RosterUtilities.ExtractSubscriptionInformationFromRosterSet(rosterCache, null, bareFrom, out subscriptionType,
                  out pendingOut, out pendingIn, out userId, out rosterUserId);

            //Add roster Item if it doesn't exist
            if (!RosterUtilities.RosterContainsJID(rosterCache, bareFrom))
            {
                // A sender missing from the roster is added with subscription none and an empty
                // name, then the row is re-extracted for its ids, updated with flags (true,
                // false), and the cached roster invalidated and reread. The fresh row is then
                // found by the check below, so a new contact passes through the 'none' update as
                // well.
                RosterItem ritem = new RosterItem(bareFrom, string.Empty, RosterItem.SubscriptionTypes.none, string.Empty, string.Empty);
                // AddUserToRosterAndRefreshRosterSet returns the refreshed data set, which
                // replaces rosterCache so the new row can be found.
                rosterCache = RosterUtilities.AddUserToRosterAndRefreshRosterSet(SessionManager, to, rosterCache, ritem);
                RosterUtilities.ExtractSubscriptionInformationFromRosterSet(rosterCache, null, bareFrom, out subscriptionType,
                     out pendingOut, out pendingIn, out userId, out rosterUserId);
                RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, userId, bareFrom, true, false, ritem.Name, RosterItem.SubscriptionTypes.none);
                SessionManager.InvalidateCachedRoster(to);
                rosterCache = RosterUtilities.GetRoster(SessionManager, to);
                RosterUtilities.ExtractSubscriptionInformationFromRosterSet(rosterCache, null, bareFrom, out subscriptionType,
                     out pendingOut, out pendingIn, out userId, out rosterUserId);
            }

            //Update RosterItem
            if (RosterUtilities.RosterContainsJID(rosterCache, bareFrom))
            {
                RosterItem item = RosterUtilities.ExtractRosterItemFromRosterSet(rosterCache, bareFrom);
                // State change for the sender's row: 'none' stays none with flags (true, false) or
                // (true, true) depending on pendingIn; 'to' stays to with (true, false); 'from',
                // 'both' or any other value writes only a warning. The cached roster is
                // invalidated in every case.
                if (subscriptionType.ToLower().Equals("none"))
                {
                    if (pendingIn == false)
                    {
                        RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, userId, bareFrom, true, false, item.Name, RosterItem.SubscriptionTypes.none);
                    }
                    else
                    {
                        RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, userId, bareFrom, true, true, item.Name, RosterItem.SubscriptionTypes.none);
                    }
                }
                else if (subscriptionType.ToLower().Equals("to"))
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, userId, bareFrom, true, false, item.Name, RosterItem.SubscriptionTypes.to);
                }
                else
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceWarning("Server", MyType, "Invalid Subscription Request sent from {0} to {1} - the user is already subscribed.", p.From, p.To);
                }
                SessionManager.InvalidateCachedRoster(to);
                rosterCache = RosterUtilities.GetRoster(SessionManager, to);
            }
            else
            {
                // Reached only when the sender is still absent after the add attempt; the request
                // is dropped.
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning("Server", MyType, "Subscription Request from {0} sent to Unknown User {1}.", from, to);
                return;
            }
            // A sender from a domain this server serves gets delivery to the recipient's
            // highest-priority resource without offline storage; a sender from any other domain
            // goes through the variant with offline storage.
            if (SessionManager.IsDomainSupported(bareFrom.Server))
            {
                // Push Presence to one active resource
                PresenceUtilities.SendPresencePacketToHighestPriorityJIDWithoutOfflineStorage(SessionManager, p);
            }
            else
            {
                PresenceUtilities.SendPresencePacketToHighestPriorityJIDWithOfflineStorage(SessionManager, p);
            }
        }

        /// <summary>
        /// Handler for Outbound Subscribe Requests
        /// </summary>
        /// <param name="p">The packet</param>
        protected internal void SubscribeRequestHandlerOutbound(SubscribeRequest p)
        {
            JabberID from, bareFrom;
            from = p.From;
            bareFrom = p.From.BareJID;
            JabberID to, bareTo;
            to = p.To;
            bareTo = p.To.BareJID;
            DataSet rosterCache = RosterUtilities.GetRoster(SessionManager, from);
            // The sender's own roster is read; a contact already in the sender's managed roster
            // cannot be subscribed to and gets BadRequest. A null managed roster passes the check.
            ManagedRosterItemCollection managedRoster = ManagedRosterCache.LookupManagedRosterForUser(bareFrom, SessionManager);
            if (managedRoster != null && managedRoster.Contains(bareTo))
            {
                SessionManager.Server.HandleException(new BadRequestPacketException("Attempting to subscribe to a contact that is already managed", p));
                return;
            }

            String subscriptionType = null;
            bool pendingOut = false;
            bool pendingIn = false;
            int rosterId = 0;
            int rosterUserId = 0;
            RosterUtilities.ExtractSubscriptionInformationFromRosterSet(rosterCache, null, bareTo, out subscriptionType,
                    out pendingOut, out pendingIn, out rosterId, out rosterUserId);

            //Check for and Update RosterItem if it exists
            if (RosterUtilities.RosterContainsJID(rosterCache, bareTo))
            {
                RosterItem item = RosterUtilities.ExtractRosterItemFromRosterSet(rosterCache, bareTo);
                // For an existing contact: 'none' stays none with flags (false, true) when
                // pendingOut is clear or (true, true) when set; 'from' stays from with (false,
                // true); 'to', 'both' or any other value only logs a warning.
                if (subscriptionType.ToLower().Equals("none"))
                {
                    if (pendingOut == false )
                    {
                        RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, true, item.Name, RosterItem.SubscriptionTypes.none);
                    }
                    else
                    {
                        RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, true, true, item.Name, RosterItem.SubscriptionTypes.none);
                    }
                }
                else if (subscriptionType.ToLower().Equals("from"))
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, true, item.Name, RosterItem.SubscriptionTypes.from);
                }
                else
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceWarning("Server", MyType, "Invalid Subscription Request sent from {0} to {1} - the user is already subscribed.", p.From, p.To);
                }
                // Here the cache is invalidated through the socket id, while the inbound handlers
                // invalidate by JID.
                SessionManager.InvalidateCachedRoster(p.SocketID);
                rosterCache = RosterUtilities.GetRoster(SessionManager, from);
            }
            else   //Add RosterItem if it doesn't exist
            {
                // A new contact is added with subscription none, its ids re-extracted, and the row
                // updated with flags (false, true) before the roster is reread.
                RosterItem ritem = new RosterItem(bareTo, string.Empty, RosterItem.SubscriptionTypes.none, string.Empty, string.Empty);
                rosterCache = RosterUtilities.AddUserToRosterAndRefreshRosterSet(SessionManager, from, rosterCache, ritem);
                RosterUtilities.ExtractSubscriptionInformationFromRosterSet(rosterCache, null, bareTo, out subscriptionType,
                     out pendingOut, out pendingIn, out rosterId, out rosterUserId);
                RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, true, ritem.Name, RosterItem.SubscriptionTypes.none);
                SessionManager.InvalidateCachedRoster(p.SocketID);
                rosterCache = RosterUtilities.GetRoster(SessionManager, from);
            }
            // Push the new Subscription out to all the users Resources
            RosterUtilities.PushRosterItemChangeToAllResources(SessionManager, rosterCache, from, bareTo);
            // Send Subscribed Response back if we are same cluster local;
            p.From = bareFrom;
            // Routing after p.From was reduced to the bare JID: a contact in the cluster gets the
            // request in-process through SubscribeRequestHandlerInbound; a served domain whose
            // user is not in the cluster gets nothing beyond a trace; any other domain gets it
            // through SendAndForget. The roster push above happens in all three cases.
            if (SessionManager.IsJIDLocalToCluster(bareTo))
            {
                SubscribeRequestHandlerInbound(p);
            }
            else if (SessionManager.IsDomainSupported(bareTo.Server))
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose("Server", MyType, "Not forwarding Subscription Request sent from {0} to {1} - the contact does not yet exist on this server.", p.From, p.To);
            }
            // if remotely handled, S2S will take care of it;
            else
            {
                // Either Handled at other end or NOT
                SendAndForget(p);
            }
        }

        /// <summary>
        /// Handler for Inbound Subscribed Responses
        /// </summary>
        /// <param name="p">The packet</param>
        protected internal void SubscribedResponseHandlerInbound(SubscribedResponse p)
        {
            // A subscribed response for a user outside the cluster is dropped with a warning.
            if (!SessionManager.IsJIDLocalToCluster(p.To))
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning("Subscribe", MyType, "Subscribe request for unknown User {0} from {1}", p.To, p.From);
                return;
            }

            JabberID to, bareTo;
            to = p.To;
            // Bare JIDs are rebuilt from the JabberIDNoResource string instead of the BareJID
            // property used by the outbound handlers.
            bareTo = new JabberID(to.JabberIDNoResource);
            JabberID from, bareFrom;
            from = p.From;
            bareFrom = new JabberID(from.JabberIDNoResource);
            // An empty sender is rejected as a bad request before the roster is read.
            if (from.Equals(string.Empty))
            {
                SessionManager.Server.HandleException(new BadRequestPacketException("The FROM address on the Subscribed packet is empty", p));
                return;
            }
            DataSet rosterCache = RosterUtilities.GetRoster(SessionManager, to);

            String subscriptionType = null;
            bool pendingOut = false;
            bool pendingIn = false;
            int userId;
            int rosterUserId;
            RosterUtilities.ExtractSubscriptionInformationFromRosterSet(rosterCache, null, bareFrom, out subscriptionType,
           out pendingOut, out pendingIn, out userId, out rosterUserId);

            // Validity table: the response is accepted only when the recipient's row shows
            // pendingIn, with type 'none' (pendingOut either way) or 'from' (pendingOut clear).
            // For example 'none' with only pendingOut, any 'to', or 'both' returns silently
            // without an error.
            bool validRoute = false;
            if (subscriptionType.Equals(string.Empty))
            {
                validRoute = false;
            }
            else if (subscriptionType.ToLower().Equals("none"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    validRoute = true;
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut != false && pendingIn != false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("to"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    validRoute = false;
                }
            }
            else if (subscriptionType.ToLower().Equals("from"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("both"))
            {
                validRoute = false;
            }
            if (!validRoute)
            {
                return;
            }
            // Accepted states move forward: 'none' becomes 'to', with flags (false, false) when
            // pendingOut was clear or (true, false) when set; 'from' becomes 'both'. Then the
            // roster is reread, the item pushed to the recipient's resources and the response
            // passed on to the highest-priority resource without offline storage.
            RosterItem item = RosterUtilities.ExtractRosterItemFromRosterSet(rosterCache, bareFrom);
            if (subscriptionType.ToLower().Equals("none"))
            {
                if (pendingOut == false && pendingIn != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, userId, bareFrom, false, false, item.Name, RosterItem.SubscriptionTypes.to);
                }
                else if (pendingOut != false && pendingIn != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, userId, bareFrom, true, false, item.Name, RosterItem.SubscriptionTypes.to);
                }
                else
                {
                    throw new ArgumentException(string.Format("Invalid Pending State for User {0}", bareFrom));
                }
            }
            else if (subscriptionType.ToLower().Equals("from"))
            {
                if (pendingIn != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, userId, bareFrom, false, false, item.Name, RosterItem.SubscriptionTypes.both);
                }
                else
                {
                    throw new ArgumentException(string.Format("Invalid Pending State for User {0}", bareTo));
                }
            }
            SessionManager.InvalidateCachedRoster(to);
            rosterCache = RosterUtilities.GetRoster(SessionManager, to);
            // Push the new Subscription out to all the users Resources
            RosterUtilities.PushRosterItemChangeToAllResources(SessionManager, rosterCache, to, bareFrom);
            // Push Presence Out back to the subscriber
            PresenceUtilities.SendPresencePacketToHighestPriorityJIDWithoutOfflineStorage(SessionManager, p);
        }

        /// <summary>
        /// Handler for Outbound Subscribed Responses
        /// </summary>
        /// <param name="p">The packet</param>
        protected internal void SubscribedResponseHandlerOutbound(SubscribedResponse p)
        {
            // p.From is reduced to the bare JID before anything else, so the response leaves with
            // the bare address whichever route it takes.
            JabberID from, bareFrom;
            from = p.From;
            bareFrom = p.From.BareJID;
            p.From = bareFrom;
            JabberID to, bareTo;
            to = p.To;
            bareTo = p.To.BareJID;
            // The responder's own roster is read for the contact's row.
            DataSet rosterCache = RosterUtilities.GetRoster(SessionManager, from);

            String subscriptionType = null;
            bool pendingOut = false;
            bool pendingIn = false;
            int rosterUserId;
            int rosterId;
            RosterUtilities.ExtractSubscriptionInformationFromRosterSet(rosterCache, null, bareTo, out subscriptionType,
            out pendingOut, out pendingIn, out rosterId, out rosterUserId);

            // Validity table: accepted only when pendingOut is set, with type 'none' (pendingIn
            // either way) or 'to' (pendingIn clear). 'from', 'both', empty and unknown types
            // return silently.
            bool validRoute = false;

            if (subscriptionType.Equals(string.Empty))
            {
                validRoute = false;
            }
            else if (subscriptionType.ToLower().Equals("none"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    validRoute = false;
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    validRoute = true;
                }
                else if (pendingOut != false && pendingIn != false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("to"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("from"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    validRoute = false;
                }
            }
            else if (subscriptionType.ToLower().Equals("both"))
            {
                validRoute = false;
            }
            if (!validRoute)
            {
                return;
            }

            // 'none' becomes 'from', with flags (false, false) when only pendingOut was set,
            // otherwise (false, true); 'to' becomes 'both'.
            RosterItem item = RosterUtilities.ExtractRosterItemFromRosterSet(rosterCache, bareTo);
            if (subscriptionType.ToLower().Equals("none"))
            {
                if (pendingOut != false && pendingIn == false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, false, item.Name, RosterItem.SubscriptionTypes.from);
                }
                else
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, true, item.Name, RosterItem.SubscriptionTypes.from);
                }
            }
            else if (subscriptionType.ToLower().Equals("to"))
            {
                if (pendingOut != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, false, item.Name, RosterItem.SubscriptionTypes.both);
                }
                else
                {
                    throw new ArgumentException("Packet is in Invalid State for Outbound Subscribed Response Handling");
                }
            }
            else
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning("Server", MyType, "Invalid Subscription Request From User {0} to Contact {1}", from, to);
                return;
            }
            // After the roster change is stored and pushed, a contact in the cluster gets the
            // response through SubscribedResponseHandlerInbound in-process and any other contact
            // through SendAndForget; in both cases SendOutboundAvailablePresenceToNode then sends
            // the user's presence to the contact.
            SessionManager.InvalidateCachedRoster(from);
            rosterCache = RosterUtilities.GetRoster(SessionManager, from);
            // Push the new Subscription out to all the users Resources
            RosterUtilities.PushRosterItemChangeToAllResources(SessionManager, rosterCache, bareFrom, bareTo);

            // Send Subscribed Response back if we are same cluster local;
            if (SessionManager.IsJIDLocalToCluster(bareTo))
            {
                SubscribedResponseHandlerInbound(p);
            }
            // if remotely handled, S2S will take care of it;
            else
            {
                // Either Handled at other end or NOT
                SendAndForget(p);
            }
            // Push Presence Out to the subscriber
            PresenceUtilities.SendOutboundAvailablePresenceToNode(from, bareTo, SessionManager);
        }

        /// <summary>
        /// Handles a contact's request to stop receiving a local user's presence: the row for the
        /// contact loses its 'from' side. Validity table: 'none' needs pendingOut; 'to' needs
        /// pendingOut without pendingIn; 'from' needs pendingOut clear; 'both' is accepted. Other
        /// states, empty and unknown types return silently.
        /// </summary>
        protected internal void UnsubscribeRequestHandlerInbound(UnsubscribeRequest p)
        {

            if (!SessionManager.IsJIDLocalToCluster(p.To))
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning("Subscribe", MyType, "Subscribe request for unknown User {0} from {1}", p.To, p.From);
                return;
            }

            JabberID to, bareTo;
            to = p.To;
            bareTo = new JabberID(to.JabberIDNoResource);
            JabberID from, bareFrom;
            from = p.From;
            bareFrom = new JabberID(from.JabberIDNoResource);
            DataSet rosterCache = RosterUtilities.GetRoster(SessionManager, to);

            String subscriptionType = null;
            bool pendingOut = false;
            bool pendingIn = false;
            int rosterUserId;
            int rosterId;
            RosterUtilities.ExtractSubscriptionInformationFromRosterSet(rosterCache, null, bareFrom, out subscriptionType,
            out pendingOut, out pendingIn, out rosterId, out rosterUserId);

            bool validRoute = false;
            if (subscriptionType.Equals(string.Empty))
            {
                validRoute = false;
            }
            else if (subscriptionType.ToLower().Equals("none"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    validRoute = false;
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    validRoute = true;
                }
                else if (pendingOut != false && pendingIn != false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("to"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("from"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = true;
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("both"))
            {
                validRoute = true;
            }
            if (!validRoute)
            {
                return;
            }
            // 'none' stays none with flags (false, false) or (false, true) by pendingIn; 'to'
            // writes nothing and only checks the flags; 'from' becomes 'none' with (false, false)
            // or (false, true) by pendingIn; 'both' becomes 'to'.
            RosterItem item = RosterUtilities.ExtractRosterItemFromRosterSet(rosterCache, bareFrom);
            if (subscriptionType.ToLower().Equals("none"))
            {
                if (pendingOut != false && pendingIn == false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareFrom, false, false, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else if (pendingOut != false && pendingIn != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareFrom, false, true, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else
                {
                    throw new ArgumentException("Packet is in Invalid State for Inbound UnSubscribe Request Handling");
                }
            }
            else if (subscriptionType.ToLower().Equals("to"))
            {
                if (pendingOut == false || pendingIn != false)
                {
                    throw new ArgumentException("Packet is in Invalid State for Inbound UnSubscribe Request Handling");
                }
            }
            else if (subscriptionType.ToLower().Equals("from"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareFrom, false, false, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareFrom, false, true, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else
                {
                    throw new ArgumentException("Packet is in Invalid State for Inbound UnSubscribe Request Handling");
                }
            }
            else if (subscriptionType.ToLower().Equals("both"))
            {
                RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareFrom, false, false, item.Name, RosterItem.SubscriptionTypes.to);
            }
            else
            {
                throw new ArgumentException("Subscription Type is in Invalid State for Inbound UnSubscribe Request Handling");
            }
            // The roster is reread and pushed; then the packet goes to the recipient's node
            // through SendInboundPresenceToNode, and SendOutboundUnAvailablePresenceToNode sends
            // unavailable presence from the recipient to the contact.
            SessionManager.InvalidateCachedRoster(to);
            rosterCache = RosterUtilities.GetRoster(SessionManager, to);
            // Push the new Subscription out to all the users Resources
            RosterUtilities.PushRosterItemChangeToAllResources(SessionManager, rosterCache, bareTo, bareFrom);
            //Push Presence Out
            PresenceUtilities.SendInboundPresenceToNode(p, bareTo, SessionManager);

            // Push Presence Out to the subscriber
            PresenceUtilities.SendOutboundUnAvailablePresenceToNode(bareTo, bareFrom, SessionManager);
        }

        /// <summary>
        /// Handles a local user withdrawing its subscription to a contact's presence: the row loses
        /// its 'to' side. Validity table: 'none' needs pendingIn, 'to' needs pendingIn clear,
        /// 'from' needs pendingIn with pendingOut clear, 'both' is accepted; other states return
        /// silently.
        /// </summary>
        protected internal void UnsubscribeRequestHandlerOutbound(UnsubscribeRequest p)
        {
            JabberID from, bareFrom;
            from = p.From;
            bareFrom = p.From.BareJID;
            JabberID to, bareTo;
            to = p.To;
            bareTo = p.To.BareJID;
            DataSet rosterCache = RosterUtilities.GetRoster(SessionManager, from);
            ManagedRosterItemCollection managedRoster = ManagedRosterCache.LookupManagedRosterForUser(bareFrom, SessionManager);
            if (managedRoster != null && managedRoster.Contains(bareTo))
            {
                // Managed contacts cannot be unsubscribed by the user; the check happens before
                // any roster change.
                SessionManager.Server.HandleException(new BadRequestPacketException("Attempting to unsubscribe from a contact that is managed", p));
                return;
            }

            // p.From is reduced to the bare JID before routing, so both the local and the remote
            // path carry the bare address.
            p.From = bareFrom;

            String subscriptionType = null;
            bool pendingOut = false;
            bool pendingIn = false;
            int rosterUserId;
            int rosterId;
            RosterUtilities.ExtractSubscriptionInformationFromRosterSet(rosterCache, null, bareTo, out subscriptionType,
            out pendingOut, out pendingIn, out rosterId, out rosterUserId);

            bool validRoute = false;
            if (subscriptionType.Equals(string.Empty))
            {
                validRoute = false;
            }
            else if (subscriptionType.ToLower().Equals("none"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    validRoute = true;
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut != false && pendingIn != false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("to"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = true;
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("from"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("both"))
            {
                validRoute = true;
            }
            if (!validRoute)
            {
                return;
            }
            // 'none' stays none, flags (false, false) or (true, false) by pendingOut; 'to' becomes
            // 'none', likewise by pendingOut; 'from' stays from with both flags cleared; 'both'
            // becomes 'from'.
            RosterItem item = RosterUtilities.ExtractRosterItemFromRosterSet(rosterCache, bareTo);
            if (subscriptionType.ToLower().Equals("none"))
            {
                if (pendingOut == false && pendingIn != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, false, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else if (pendingOut != false && pendingIn != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, true, false, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else
                {
                    throw new ArgumentException("Packet is in Invalid State for Outbound UnSubscribe Request Handling");
                }
            }
            else if (subscriptionType.ToLower().Equals("to"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, false, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, true, false, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else
                {
                    throw new ArgumentException("Packet is in Invalid State for Outbound UnSubscribe Request Handling");
                }
            }
            else if (subscriptionType.ToLower().Equals("from"))
            {
                if (pendingOut == false && pendingIn != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, false, item.Name, RosterItem.SubscriptionTypes.from);
                }
                else
                {
                    throw new ArgumentException("Packet is in Invalid State for Outbound UnSubscribe Request Handling");
                }
            }
            else if (subscriptionType.ToLower().Equals("both"))
            {
                RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, false, item.Name, RosterItem.SubscriptionTypes.from);
            }
            else
            {
                throw new ArgumentException("Subscription Type is in Invalid State for Outbound UnSubscribe Request Handling");
            }
            SessionManager.InvalidateCachedRoster(from);
            rosterCache = RosterUtilities.GetRoster(SessionManager, from);
            // Push the new Subscription out to all the users Resources
            RosterUtilities.PushRosterItemChangeToAllResources(SessionManager, rosterCache, bareFrom, bareTo);
            // Once the roster change is pushed, a contact in the cluster gets the request through
            // UnsubscribeRequestHandlerInbound and anything else goes out through SendAndForget.
            // This method itself sends no presence; the local inbound path does.
            if (SessionManager.IsJIDLocalToCluster(bareTo))
            {
                UnsubscribeRequestHandlerInbound(p);
            }
            else
            {
                SendAndForget(p);
            }
        }

        /// <summary>
        /// Handles a contact cancelling or refusing the local user's subscription: the row for the
        /// contact loses its 'to' side. Validity table: 'none' needs pendingIn, 'to' needs
        /// pendingIn clear, 'from' needs pendingIn with pendingOut clear, 'both' is accepted; other
        /// states return silently.
        /// </summary>
        protected internal void UnsubscribedResponseHandlerInbound(UnsubscribedResponse p)
        {

            if (!SessionManager.IsJIDLocalToCluster(p.To))
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning("Subscribe", MyType, "Subscribe request for unknown User {0} from {1}", p.To, p.From);
                return;
            }

            JabberID to, bareTo;
            to = p.To;
            bareTo = new JabberID(to.JabberIDNoResource);
            JabberID from, bareFrom;
            from = p.From;
            bareFrom = new JabberID(from.JabberIDNoResource);
            DataSet rosterCache = RosterUtilities.GetRoster(SessionManager, to);

            String subscriptionType = null;
            bool pendingOut = false;
            bool pendingIn = false;
            int rosterUserId;
            int rosterId;
            RosterUtilities.ExtractSubscriptionInformationFromRosterSet(rosterCache, null, bareFrom, out subscriptionType,
            out pendingOut, out pendingIn, out rosterId, out rosterUserId);

            bool validRoute = false;
            if (subscriptionType.Equals(string.Empty))
            {
                validRoute = false;
            }
            else if (subscriptionType.ToLower().Equals("none"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    validRoute = true;
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut != false && pendingIn != false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("to"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = true;
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("from"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("both"))
            {
                validRoute = true;
            }
            if (!validRoute)
            {
                return;
            }
            // 'none' stays none with flags (false, false) or (true, false) by pendingOut; 'to'
            // becomes 'none' the same way; 'from' stays from with both flags cleared; 'both'
            // becomes 'from'. Unlike the inbound unsubscribe path, no unavailable presence is sent
            // afterwards.
            RosterItem item = RosterUtilities.ExtractRosterItemFromRosterSet(rosterCache, bareFrom);
            if (subscriptionType.ToLower().Equals("none"))
            {
                if (pendingOut == false && pendingIn != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareFrom, false, false, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else if (pendingOut != false && pendingIn != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareFrom, true, false, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else
                {
                    throw new ArgumentException(string.Format("Invalid Pending State for User {0}", bareTo));
                }
            }
            else if (subscriptionType.ToLower().Equals("to"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareFrom, false, false, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareFrom, true, false, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else
                {
                    throw new ArgumentException(string.Format("Invalid Pending State for User {0}", bareFrom));
                }
            }
            else if (subscriptionType.ToLower().Equals("from"))
            {
                if (pendingIn != false && pendingOut == false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareFrom, false, false, item.Name, RosterItem.SubscriptionTypes.from);
                }
                else
                {
                    throw new ArgumentException(string.Format("Invalid Pending State for User {0}", bareFrom));
                }
            }
            else if (subscriptionType.ToLower().Equals("both"))
            {
                RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareFrom, false, false, item.Name, RosterItem.SubscriptionTypes.from);
            }
            // Invalidated by the recipient's full JID, then reread before the push and the
            // delivery to the recipient's node.
            SessionManager.InvalidateCachedRoster(to);
            rosterCache = RosterUtilities.GetRoster(SessionManager, to);
            // Push the new Subscription out to all the users Resources
            RosterUtilities.PushRosterItemChangeToAllResources(SessionManager, rosterCache, to, bareFrom);
            // Push Presence Out back to the subscriber
            PresenceUtilities.SendInboundPresenceToNode(p, bareTo, SessionManager);
        }

        /// <summary>
        /// Handles a local user cancelling a contact's subscription: the row loses its 'from' side.
        /// Validity table: 'none' needs pendingOut, 'to' needs pendingOut with pendingIn clear,
        /// 'from' needs pendingOut clear, 'both' is accepted; other states return silently.
        /// </summary>
        protected internal void UnsubscribedResponseHandlerOutbound(UnsubscribedResponse p)
        {
            JabberID from, bareFrom;
            from = p.From;
            bareFrom = p.From.BareJID;
            JabberID to, bareTo;
            to = p.To;
            bareTo = p.To.BareJID;
            DataSet rosterCache = RosterUtilities.GetRoster(SessionManager, from);

            String subscriptionType = null;
            bool pendingOut = false;
            bool pendingIn = false;
            int rosterUserId;
            int rosterId;
            // p.From is reduced to the bare JID before the roster is consulted, so both routes
            // below carry the bare address.
            p.From = bareFrom;
            RosterUtilities.ExtractSubscriptionInformationFromRosterSet(rosterCache, null, bareTo, out subscriptionType,
            out pendingOut, out pendingIn, out rosterId, out rosterUserId);

            bool validRoute = false;
            if (subscriptionType.Equals(string.Empty))
            {
                validRoute = false;
            }
            else if (subscriptionType.ToLower().Equals("none"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    validRoute = false;
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    validRoute = true;
                }
                else if (pendingOut != false && pendingIn != false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("to"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = false;
                }
                else if (pendingOut != false && pendingIn == false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("from"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    validRoute = true;
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    validRoute = true;
                }
            }
            else if (subscriptionType.ToLower().Equals("both"))
            {
                validRoute = true;
            }
            if (!validRoute)
            {
                return;
            }
            // 'none' stays none, flags (false, false) when only pendingOut was set, otherwise
            // (false, true); 'to' stays to with both flags cleared; 'from' becomes 'none' with
            // (false, false) or (false, true) by pendingIn; 'both' becomes 'to'.
            RosterItem item = RosterUtilities.ExtractRosterItemFromRosterSet(rosterCache, bareTo);
            if (subscriptionType.ToLower().Equals("none"))
            {
                if (pendingOut != false && pendingIn == false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, false, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, true, item.Name, RosterItem.SubscriptionTypes.none);
                }
            }
            else if (subscriptionType.ToLower().Equals("to"))
            {
                if (pendingOut != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, false, item.Name, RosterItem.SubscriptionTypes.to);
                }
                else
                {
                    throw new ArgumentException("Packet is in Invalid State for Outbound UnSubscribed Response Handling");
                }
            }
            else if (subscriptionType.ToLower().Equals("from"))
            {
                if (pendingOut == false && pendingIn == false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, false, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else if (pendingOut == false && pendingIn != false)
                {
                    RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, true, item.Name, RosterItem.SubscriptionTypes.none);
                }
                else
                {
                    throw new ArgumentException("Packet is in Invalid State for Outbound UnSubscribed Response Handling");
                }
            }
            else if (subscriptionType.ToLower().Equals("both"))
            {
                RosterUtilities.UpdateRosterItemForSubscription(rosterUserId, rosterId, bareTo, false, false, item.Name, RosterItem.SubscriptionTypes.to);
            }
            else
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning(string.Format("Invalid Subscription Request From User {0} to Contact {1}", from, to), GetType());
                return;
            }
            // After the push, a contact in the cluster gets the response in-process and others
            // through SendAndForget; then SendOutboundUnAvailablePresenceToNode sends unavailable
            // presence from the user to the contact.
            SessionManager.InvalidateCachedRoster(from);
            rosterCache = RosterUtilities.GetRoster(SessionManager, from);
            // Push the new Subscription out to all the users Resources
            RosterUtilities.PushRosterItemChangeToAllResources(SessionManager, rosterCache, bareFrom, bareTo);
            // Send Subscribed Response back if we are same cluster local;
            if (SessionManager.IsJIDLocalToCluster(bareTo))
            {
                UnsubscribedResponseHandlerInbound(p);
            }
            // if remotely handled, S2S will take care of it;
            else
            {
                // Either Handled at other end or NOT
                SendAndForget(p);
            }
            // Push Presence Out to the subscriber
            PresenceUtilities.SendOutboundUnAvailablePresenceToNode(from, bareTo, SessionManager);
        }
        #endregion

    }
}
