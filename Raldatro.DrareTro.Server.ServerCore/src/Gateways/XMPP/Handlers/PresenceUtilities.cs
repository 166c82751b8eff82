/*
 * Routes presence packets between a user's logged-in resources, other nodes in the cluster, remote
 * servers and offline storage. Most methods read the user's resources from UserResourcesCache by
 * bare JID and skip resources that are unavailable or offline. They clone the packet for each
 * recipient, set To or SocketID, translate its language elements into the recipient's culture when
 * translation is on, and pass it to SessionManager.SendAndForget. The outbound methods forward
 * through SendInboundPresenceToNode when the target is local to the cluster, and otherwise address
 * the packet to the target and send it directly. When no resource can take a packet, some paths
 * store its XML in QueuedPackets.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Translation;
using Raldatro.Trace;

#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers {
        /// <summary>
        /// This class provides pre-packaged methods for sending presence
        /// information between various nodes on the server 
        /// </summary>
        [Traceable(TraceLevel.Verbose)]
        public class PresenceUtilities {
                
                /// <summary>
                /// Used as the source type in trace calls; the class keeps no other state.
                /// </summary>
                private static Type _myType = typeof (PresenceUtilities);

                /// <summary>
                /// Every other member is static, so an instance holds nothing.
                /// </summary>
                public PresenceUtilities() {
                }


                /// <summary>
                /// This method retrieves the resource information for a resource
                /// </summary>
                public static UserResourcesCache.UserResourceLoginInformation IsResourceLoggedIn(DataSet loggedInResources, JabberID JID) {
                        // Both sides are lowercased before comparing, so the match ignores case.
                        // The returned fullResourceJID is built from the lowercased string, so
                        // "User@Host/Desk" comes back as "user@host/desk".
                        string jidString = JID.ToString().ToLower();
                        // If no row matches, this object is returned with its fields left at their
                        // defaults, and IsLoggedIn is never set to true.
                        UserResourcesCache.UserResourceLoginInformation resourceInfo = new UserResourcesCache.UserResourceLoginInformation();
                        // Requires a "UserResource" table with the columns read below. The scan is
                        // linear over every row.
                        foreach (DataRow row in loggedInResources.Tables["UserResource"].Rows) {
                                string s = Convert.ToString(row["UserResourceJID"]);
                                if (s.ToLower().Equals(jidString)) {
                                        resourceInfo.IsLoggedIn = true;
                                        resourceInfo.ServerId = Convert.ToInt32(row["ServerID"]);
                                        resourceInfo.ServerName = Convert.ToString(row["ServerName"]);
                                        resourceInfo.ResourcePriority = Convert.ToInt32(row["Priority"]);
                                        resourceInfo.fullResourceJID = new JabberID(jidString);
                                        resourceInfo.lastPresenceXML = Convert.ToString(row["LastPresencePacketXML"]);
                                        // The resource counts as available only when its status id
                                        // equals Constants.AvailableResourceStatus; any other
                                        // status marks it unavailable.
                                        resourceInfo.IsAvailable = Convert.ToInt32(row["ResourceStatusID"]) == Constants.AvailableResourceStatus;
                                        // The first matching row wins, and any later duplicate
                                        // rows for the same JID are ignored.
                                        break;
                                }
                        }
                        return resourceInfo;
                }

                /// <summary>
                /// This method gets the highest priority JID
                /// </summary>
                public static JabberID GetHighestPriorityJID(JabberID JID) {
                        // The lookup uses the bare JID, so any resource part of JID has no effect.
                        // A null from GetHighestPriorityResource becomes a null return, which
                        // callers use to mean no usable resource.
                        UserResourcesCache.UserResourceLoginInformation info = UserResourcesCache.ReadUserResourcesByUserJID(JID.BareJID).GetHighestPriorityResource();
                        if (info != null)
                                return info.fullResourceJID;
                        return null;
                }

                /// <summary>
                /// This method sends a presence packet to a user JID
                /// </summary>
                public static void SendPresencePacketToAllResources(PresencePacket p, JabberID targetJID, SessionManager SM) {
                        // Only the bare JID is used, so a packet addressed to one resource still
                        // reaches every available resource of that user.
                        UserResourcesCache.UserResourceLoginInformation[] resourceInfoArray = UserResourcesCache.ReadUserResourcesByUserJID(targetJID.BareJID).UserResourceArray;
                        foreach (UserResourcesCache.UserResourceLoginInformation resourceInfo in resourceInfoArray) {
                                // Resources that are logged in but not available get nothing.
                                if (resourceInfo.IsAvailable == true) {

                                        // Each resource gets its own copy of p, so setting To and
                                        // translating do not alter p or the other copies.
                                        PresencePacket presencePacket = WConvert.ToPresencePacket(p.Clone());
                                        presencePacket.To = resourceInfo.fullResourceJID;

                                        //Translate if usestranslation
                                        if (SM.Server.Translator != null && presencePacket is ITranslatablePacket && SM.Server.Translator.TranslationEnabled) {
                                                CultureInfo ciTarget = SM.GetCulture(resourceInfo.fullResourceJID);
                                                foreach (Dictionary<string, string> ht in ((ITranslatablePacket) presencePacket).LanguageElementsToTranslate()) {
                                                        XMLLangPacketTranslator.TranslateElementsByHashtable(SM.Server.Translator, ciTarget, ht, presencePacket);
                                                }
                                        }

                                        // A failed send to one resource is caught and traced, so
                                        // the loop still reaches the remaining resources. The
                                        // exception itself is discarded.
                                        try {
                                                if (WTrace.TraceEnabled) {
                                                        WTrace.TraceVerbose(String.Format(
                                                                    "Sending Presence From {0} To {1}",
                                                                    p.From,
                                                                    resourceInfo.fullResourceJID), typeof (PresenceUtilities));
                                                }
                                                SM.SendAndForget(presencePacket);


                                        } catch (Exception) {
                                                if (WTrace.TraceEnabled) {
                                                        WTrace.TraceWarning("Server", _myType, "Exception while sending Presence From {0} To {1}",
                                                                p.From,
                                                                resourceInfo.fullResourceJID);

                                                }
                                        }
                                }
                        }
                }

                /// <summary>
                /// This method is used to send Available Presence
                /// </summary>
                public static void SendOutboundAvailablePresenceToNode(JabberID originatingJID, JabberID targetNode, SessionManager SM) {
                        // One available packet is built for each available resource of the
                        // originator, so a user with two available resources produces two packets
                        // for targetNode.
                        UserResourcesCache.UserResourceLoginInformation[] resourceInfoArray = UserResourcesCache.ReadUserResourcesByUserJID(originatingJID.BareJID).UserResourceArray;
                        foreach (UserResourcesCache.UserResourceLoginInformation resourceInfo in resourceInfoArray) {
                                if (resourceInfo.IsAvailable) {

                                        // Create a presence packet which contains the latest available information
                                        AvailableRequest presencePacket = new AvailableRequest();
                                        // When no presence was stored, the packet is sent with its
                                        // default content. From is assigned after loading, so a
                                        // From in the stored XML cannot override it.
                                        if (!resourceInfo.lastPresenceXML.Equals(String.Empty)) {
                                                presencePacket.LoadXML(resourceInfo.lastPresenceXML);
                                        }
                                        presencePacket.From = resourceInfo.fullResourceJID;
                                        if (WTrace.TraceEnabled) {
                                                WTrace.TraceVerbose("Server", _myType, "Sending Outbound Available Presence From {0} To {1}", originatingJID, targetNode);
                                        }

                                        // For a target inside the cluster, To is left unset here
                                        // because the inbound path sets To for each of the
                                        // target's resources. For other targets, To is set to
                                        // targetNode and the packet goes out directly.
                                        if (SM.IsJIDLocalToCluster(targetNode)) {
                                                SendInboundPresenceToNode(presencePacket, targetNode, SM);
                                        } else {
                                                presencePacket.To = targetNode;
                                                SM.SendAndForget(presencePacket);
                                        }
                                }
                        }
                }

                /// <summary>
                /// Sends one unavailable packet for each originator resource that has a socket and
                /// has already sent its initial presence. A resource that never announced itself
                /// produces no unavailable presence.
                /// </summary>
                public static void SendOutboundUnAvailablePresenceToNode(JabberID originatingJID, JabberID targetNode, SessionManager SM) {
                        UserResourcesCache.UserResourceLoginInformation[] resourceInfoArray
                            = UserResourcesCache.ReadUserResourcesByUserJID(originatingJID.BareJID).UserResourceArray;
                        foreach (UserResourcesCache.UserResourceLoginInformation resourceInfo in resourceInfoArray) {
                                // A socket id of 0 or less is treated as having no live
                                // connection, and that resource is skipped.
                                long socketId = SM.GetSocketID(resourceInfo.fullResourceJID);
                                if (socketId > 0 && SM.InitialPresencePacketRecieved(socketId)) {
                                        UnavailableRequest presencePacket = new UnavailableRequest();
                                        presencePacket.From = resourceInfo.fullResourceJID;
                                        if (WTrace.TraceEnabled) {
                                                WTrace.TraceVerbose("Server", _myType, "Sending Outbound Unavailable Presence From {0} To {1}", originatingJID, targetNode);
                                        }
                                        // A target in a supported domain is served only through
                                        // the inbound path when it is local to the cluster. For a
                                        // supported domain outside the cluster, this branch sends
                                        // nothing. Targets in unsupported domains get the packet
                                        // addressed directly.
                                        if (SM.IsDomainSupported(targetNode.Server)) {
                                                if (SM.IsJIDLocalToCluster(targetNode)) {
                                                        SendInboundPresenceToNode(presencePacket, targetNode, SM);
                                                }
                                        } else {
                                                presencePacket.To = targetNode;
                                                SM.SendAndForget(presencePacket);
                                        }
                                }
                        }
                }



                /// <summary>
                /// Same as the four-argument overload without offline storage, so a packet for a
                /// user with no logged-in resources is dropped.
                /// </summary>
                public static void SendInboundPresenceToNode(PresencePacket p, JabberID userNode, SessionManager SM) {
                        SendInboundPresenceToNode(p, userNode, SM, false);
                }

                ///<summary>
                ///This method is used to send Inbound Presence to a node
                ///</summary>
                public static void SendInboundPresenceToNode(PresencePacket p, JabberID userNode, SessionManager SM, bool UseOfflineStorage) {
                        UserResourcesCache.UserResourceLoginInformation[] resourceInfoArray = UserResourcesCache.ReadUserResourcesByUserJID(userNode.BareJID).UserResourceArray;
                        // The offline branch is taken only when the user has no resources at all.
                        // If resources exist but none qualify below, nothing is sent and nothing
                        // is queued.
                        if (resourceInfoArray.Length > 0) {
                                foreach (UserResourcesCache.UserResourceLoginInformation resourceInfo in resourceInfoArray) {

                                        // Delivery happens only to resources connected to this
                                        // server (matching ServerId) that are online and
                                        // available. Resources on other servers get nothing from
                                        // this call.
                                        if (resourceInfo.ServerId == SM.ServerId && SM.IsJIDOnlineAndAvailable(resourceInfo.fullResourceJID)) {
                                                if (WTrace.TraceEnabled)
                                                        WTrace.TraceVerbose("Server", _myType, "Forwarding Inbound Presence From {0} To {1}", p.From, resourceInfo.fullResourceJID);

                                                PresencePacket pp = WConvert.ToPresencePacket(p.Clone());
                                                pp.To = resourceInfo.fullResourceJID;
                                                // The socket id is stored on the clone so
                                                // SessionManager can route it to that connection.
                                                pp.SocketID = SM.GetSocketID(resourceInfo.fullResourceJID);
                                                //Translate if usestranslation

                                                if (SM.Server.Translator != null && pp is ITranslatablePacket && SM.Server.Translator.TranslationEnabled) {
                                                        CultureInfo ciTarget = SM.GetCulture(resourceInfo.fullResourceJID);
                                                        foreach (Dictionary<string, string> ht in ((ITranslatablePacket) pp).LanguageElementsToTranslate()) {
                                                                // The translator is given the clone pp being sent.
                                                                XMLLangPacketTranslator.TranslateElementsByHashtable(SM.Server.Translator, ciTarget, ht, pp);
                                                        }
                                                }

                                                SM.SendAndForget(pp);
                                        }
                                }
                        } else {
                                // The queued entry uses p.From as a full string and the bare form
                                // of p.To, not userNode, so p.To must already be set. The length
                                // argument is the character length of the XML string.
                                if (UseOfflineStorage == true) {
                                        string packetXML = p.GetXML();
                                        QueuedPackets.CreateQueuedPacket(Constants.PresencePacketType, p.From.ToString(), p.To.JabberIDNoResource, DateTime.Now, packetXML.Length, packetXML);
                                }
                        }
                }

                /// <summary>
                /// This method is used to send the SendPresencePacketToHighestPriorityJIDWithOfflineStorage
                /// </summary>
                public static void SendPresencePacketToHighestPriorityJIDWithOfflineStorage(SessionManager SM, PresencePacket p) {
                        // Looks up the single highest-priority resource of the bare JID in p.To.
                        JabberID highestPriorityJID = GetHighestPriorityJID(p.To);
                        if (highestPriorityJID != null) {
                                if (WTrace.TraceEnabled)
                                        WTrace.TraceVerbose("Presence", _myType, "Highest Priority JID is {0} which is on Socket ID {1}", highestPriorityJID, SM.GetSocketID(highestPriorityJID));
                                // Delivers only to that one resource. If SendPresencePacket finds
                                // it offline, the packet is neither sent nor queued, because
                                // queuing happens only when no resource was found.
                                SendPresencePacket(SM, highestPriorityJID, p);
                        } else {
                                if (WTrace.TraceEnabled)
                                        WTrace.TraceVerbose("Presence", _myType, "No Valid Priority JId was found for user '{0}'. Saving packet in Offline Storage", p.To);
                                string xml = p.GetXML();
                                // Queued with the same fields as in SendInboundPresenceToNode, so
                                // it can later be delivered as presence for the bare user.
                                QueuedPackets.CreateQueuedPacket(Constants.PresencePacketType, p.From.ToString(), p.To.JabberIDNoResource, DateTime.Now, xml.Length, xml);
                        }
                }

                /// <summary>
                /// Same lookup as the offline-storage variant, but when no resource is found the
                /// packet is silently dropped.
                /// </summary>
                public static void SendPresencePacketToHighestPriorityJIDWithoutOfflineStorage(SessionManager SM, PresencePacket p) {
                        JabberID highestPriorityJID = GetHighestPriorityJID(p.To);
                        if (highestPriorityJID != null) {
                                SendPresencePacket(SM, highestPriorityJID, p);
                        }
                }

                /// <summary>
                /// Sends only if the resource is online. The clone gets the resource's SocketID,
                /// but To keeps p's value. Culture is looked up by socket id here rather than by
                /// JID.
                /// </summary>
                private static void SendPresencePacket(SessionManager SM, JabberID resource, PresencePacket p) {
                        if (SM.IsJIDOnline(resource)) {
                                PresencePacket pClone = WConvert.ToPresencePacket(p.Clone());
                                pClone.SocketID = SM.GetSocketID(resource);
                                //Translate if usestranslation
                                if (SM.Server.Translator != null && pClone is ITranslatablePacket && SM.Server.Translator.TranslationEnabled) {
                                        CultureInfo ciTarget = SM.GetCulture(pClone.SocketID);
                                        foreach (Dictionary<string, string> ht in ((ITranslatablePacket) pClone).LanguageElementsToTranslate()) {
                                                XMLLangPacketTranslator.TranslateElementsByHashtable(SM.Server.Translator, ciTarget, ht, pClone);
                                        }
                                }
                                SM.SendAndForget(pClone);
                        }
                }

                /// <summary>
                /// This method sends an available presence packet for each of OriginatingResource's resources
                /// to a target node.  It uses the stored information about each resource's last available packet
                /// and sends the same information in its presence
                /// </summary>
                public static void SendAvailablePresence(SessionManager SM, JabberID OriginatingResource, JabberID targetNode) {

                        // Get user availability information
                        UserResourcesCache.UserResourceLoginInformation[] resourceInfoArray
                            = UserResourcesCache.ReadUserResourcesByUserJID(OriginatingResource.BareJID).UserResourceArray;

                        // Loops over every resource of the originator, whether available or not.
                        // LoadXML is called without the empty-string check used in
                        // SendOutboundAvailablePresenceToNode, and From is not set, so the sender
                        // comes from the stored XML. Each stored presence goes to every available
                        // resource of targetNode. For example, 2 originator resources and 3
                        // available target resources give 6 sends.
                        foreach (UserResourcesCache.UserResourceLoginInformation resourceInfo in resourceInfoArray) {
                                // First create an availability request for the new subscriber
                                AvailableRequest presencePacket = new AvailableRequest();

                                // Send the last known presence to the new subscriber as an  Available Request
                                presencePacket.LoadXML(resourceInfo.lastPresenceXML);

                                // Each available device of the target receives this stored
                                // presence.
                                SendPresencePacketToAllResources(presencePacket, targetNode, SM);
                        }
                }
        }
}
