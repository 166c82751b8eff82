/*
 * Delivers message stanzas, given either as a packet object or as raw XML with a separate target
 * JID. RouteMessageToEndpoint asks the SessionManager for the target's login status and picks a
 * path: one socket here, the user's highest-priority resource, every resource on this server, a
 * managed group, a hand-off to the session manager, or the admins of a server address. Resource
 * data comes from UserResourcesCache, and only resources whose ServerId matches this server are
 * written to. An offline recipient has the message queued as a stored packet or gets an
 * unavailable error. Packet paths overwrite p.To as they go.
 */
using System;
using System.Collections.Generic;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Message;

using Raldatro.DrareTro.Base;

using Raldatro.DrareTro.Server.ServerCore.Data;

using Raldatro.DrareTro.Server.ServerCore.Security;



using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;
using Raldatro.DrareTro.Server.ServerCore.Translation;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.MessageRouting {
    [Traceable(TraceLevel.Verbose)]
    public class MessageRouter  {    

      private static SafePerformanceCounter _messagesSentCounter = null;
      private static SafePerformanceCounter _messagesSentPerSecond = null;
      private static Type _myType;
      
      #region constructors..

      /// <summary>
      /// Looks up both counters once per process and zeroes the running total, so "Messages Sent"
      /// counts from type initialisation; the per-second counter is not reset here.
      /// </summary>
      static MessageRouter(){
        _myType = typeof(MessageRouter);
        _messagesSentCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Messages Sent");
        _messagesSentPerSecond = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Messages Sent / Sec");
        _messagesSentCounter.RawValue = 0;
      }

      /// <summary>
      /// Every member is static; the private constructor blocks instances.
      /// </summary>
      private MessageRouter() {
      }
      #endregion

      #region private routing methods

      
      /// <summary>
      /// Sends one packet to each member of a managed group, and usersSentTo is shared across calls
      /// so a member reached through another group gets no second copy. A member already in
      /// usersSentTo counts as reached. Otherwise p.To is set to that member and the packet is
      /// routed with offline errors off, and a true result records the member. A failure for one
      /// member is logged and the loop goes on. Returns true when at least one member was reached
      /// now or earlier, and false for an empty group or when every attempt failed.
      /// </summary>
      public static bool BroadcastToManagedGroup(AbstractMessagePacket p, JabberIDDictionary usersSentTo, ManagedRosterItemCollection groupItems, bool toAllMemberResources, bool enableOfflineStorage, SessionManager sm) {
        bool someoneHadAManagedGroup = false;

        foreach (ManagedRosterItem item in groupItems) {
          //Do not send this message if its already been sent down a managed group
          if (usersSentTo.Contains(item.JID)) {
            someoneHadAManagedGroup = true; //mark it "set"
            continue; //move to the next member
          }
          p.To = item.JID;
          try {
            if (MessageRouter.RouteMessageToEndpoint(p, toAllMemberResources, enableOfflineStorage, false, sm)) {
              someoneHadAManagedGroup = true;
              // Only the key is read back, through Contains above, so the value is null.
              usersSentTo.Add(item.JID, null);
            }
          }
          catch (Exception ManagedGroupSendException) {
            if (WTrace.TraceEnabled) { WTrace.TraceWarning("Message Broadcast", _myType, "Error while broadcasting message to user {0}: {1}", item.JID, ManagedGroupSendException); }
          }
        }

       return someoneHadAManagedGroup;
      
      }
      
      /// <summary>
      /// Looks up p.To's bare JID in the resource cache. With no record, or with the user not
      /// online, it falls back to the highest-priority rule, which queues or rejects the message.
      /// Otherwise it writes to each resource hosted here and returns true, even when every
      /// resource sits on another server and nothing was sent.
      /// </summary>
      private static bool BroadcastToAllResources(AbstractMessagePacket p, JabberID userBareJID, bool enableOfflineStorage, bool sendOfflineErrors, SessionManager sm) {
        UserResourcesCache.UserResources userLogin = UserResourcesCache.ReadUserResourcesByUserJID(p.To.BareJID);

        if ((userLogin == null) || (!userLogin.IsUserOnline())) {
          return SendToHighestPriorityJID(p, userLogin, enableOfflineStorage, sendOfflineErrors, sm);
        }
        
        // Sends to every resource on this server regardless of its priority or availability.
        foreach (UserResourcesCache.UserResourceLoginInformation user in userLogin.UserResourceArray) {
          // Resources logged in on other cluster servers are skipped, because this server only
          // writes to its own sockets.
          if (user.ServerId != sm.ServerId) { continue; }
          JabberID j = user.fullResourceJID.CloneAsJID();
          
          // SendToLocalUser sets p.To to each resource in turn before serialising, so each copy
          // carries that resource's full JID.
          MessageRouter.SendToLocalUser(p, j, sm.GetSocketID(j), sm);
        }

        return true;
      }

      /// <summary>
      /// Picks the user's highest-priority resource and treats the user as offline when there is
      /// none, or it is unavailable, below priority zero or not logged in. Example: a single
      /// resource with priority -1 counts as offline, so with storage on the XML is queued for the
      /// bare JID. Returns false when the message is queued, rejected, or the chosen resource is on
      /// another server; only a local send returns true.
      /// </summary>
      private static bool SendToHighestPriorityJID(string xml, JabberID to, UserResourcesCache.UserResources loggedInResources, bool enableOfflineStorage, bool sendOfflineErrors, SessionManager sm) {
        UserResourcesCache.UserResourceLoginInformation userJIDResource = (loggedInResources == null) ? null : loggedInResources.GetHighestPriorityResource();

        if ((userJIDResource == null) || (!userJIDResource.IsAvailable) ||
          (userJIDResource.ResourcePriority < 0) ||
          (!userJIDResource.IsLoggedIn)) {
          String messageString = xml;
          if (enableOfflineStorage) {
            if (WTrace.TraceEnabled) { WTrace.TraceVerbose("Server", MessageRouter._myType, "Storing Message Packet '{0}' for User '{1}'", messageString, to); }
            // Stored under the resource-less JID with the XML's character length; the string form
            // has no sender, so an empty sender is recorded.
            Data.QueuedPackets.CreateQueuedPacket(Constants.MessagePacketType, String.Empty, to.JabberIDNoResource, DateTime.Now, messageString.Length, messageString);
          }
          else {
            if(WTrace.TraceEnabled){WTrace.TraceVerbose("Server", MessageRouter._myType, "Not storing Message Packet '{0}' for User '{1}' because offline message storage is disabled.", messageString, to);}
            if (sendOfflineErrors) {
              // Raised with only a text, unlike the packet overload, which also passes the packet
              // and ReturnException.
              sm.Server.HandleException(new RecipientUnavailablePacketException(string.Format("Your message was not delivered.  The user {0} is offline and this server is not configured to store offline messages.", to.ToString())));
            }
          }
          return false;
        }

        if (userJIDResource.ServerId == sm.ServerId) {
          return MessageRouter.SendToLocalUser(xml, userJIDResource.fullResourceJID, sm.GetSocketID(userJIDResource.fullResourceJID), sm);
        }

        return false;
      }

      /// <summary>
      /// Packet form of the same rule; a null loggedInResources is treated as a user with no
      /// online resource.
      /// </summary>
      private static bool SendToHighestPriorityJID(AbstractMessagePacket p, UserResourcesCache.UserResources loggedInResources, bool enableOfflineStorage, bool sendOfflineErrors, SessionManager sm) {
        UserResourcesCache.UserResourceLoginInformation userJIDResource = (loggedInResources == null) ? null : loggedInResources.GetHighestPriorityResource();

        if ((userJIDResource == null) || (!userJIDResource.IsAvailable) ||
          (userJIDResource.ResourcePriority < 0) ||
          (!userJIDResource.IsLoggedIn)) {
          String messageString = p.GetXML();
          if (enableOfflineStorage) {
            if (WTrace.TraceEnabled) { WTrace.TraceVerbose("Server", MessageRouter._myType, "Storing Message Packet '{0}' for User '{1}'", messageString, p.To); }
            // Unlike the string form, records the packet's sender with the queued XML.
            Data.QueuedPackets.CreateQueuedPacket(Constants.MessagePacketType, p.From.ToString(), p.To.JabberIDNoResource, DateTime.Now, messageString.Length, messageString);
          }
          else {
            if(WTrace.TraceEnabled){WTrace.TraceVerbose("Server", MessageRouter._myType, "Not storing Message Packet '{0}' for User '{1}' because offline message storage is disabled.", messageString, p.To);}
            if (sendOfflineErrors) {
              sm.Server.HandleException(new RecipientUnavailablePacketException(string.Format("Your message was not delivered.  The user {0} is offline and this server is not configured to store offline messages.", p.To.ToString()), p, PacketExceptionActionTypeEnum.ReturnException));
            }
          }
          return false;
        }

        if (userJIDResource.ServerId == sm.ServerId) {
          return MessageRouter.SendToLocalUser(p, userJIDResource.fullResourceJID, sm.GetSocketID(userJIDResource.fullResourceJID), sm);
        }
        return false;
      }

      /// <summary>
      /// Both reading overloads fetch the cache entry for the bare JID, so every resource of the
      /// user is considered before the priority rule runs.
      /// </summary>
      private static bool SendToHighestPriorityJID(string xml, JabberID to, bool enableOfflineStorage, bool sendOfflineErrors, SessionManager sm) {
        UserResourcesCache.UserResources loggedInResources = UserResourcesCache.ReadUserResourcesByUserJID(to.BareJID);
        return SendToHighestPriorityJID(xml, to, loggedInResources, enableOfflineStorage, sendOfflineErrors, sm);
      }

      private static bool SendToHighestPriorityJID(AbstractMessagePacket p, bool enableOfflineStorage, bool sendOfflineErrors, SessionManager sm) {
        UserResourcesCache.UserResources loggedInResources = UserResourcesCache.ReadUserResourcesByUserJID(p.To.BareJID);
        return SendToHighestPriorityJID(p, loggedInResources, enableOfflineStorage, sendOfflineErrors, sm);
      }

      /// <summary>
      /// Replaces the value of the first "to=" text in the XML with toJID, then sends. Example: in
      /// &lt;message to="bob@x"&gt;, "to=" is at 9 and the quotes are at 12 and 18, so five
      /// characters from 13 are removed and toJID is inserted at 13. For to="" the quotes are one
      /// apart, so nothing is removed and toJID is inserted.
      /// </summary>
      private static bool SendToLocalUser(string xml, JabberID toJID, long socketID, SessionManager sm) {
        String localMessageString = xml;
        int toIndex = localMessageString.IndexOf("to=");
        int quoteIndex = localMessageString.IndexOf("\"", toIndex);
        int quoteEnd = localMessageString.IndexOf("\"", quoteIndex + 1);
        if ((quoteEnd - quoteIndex) > 1) { localMessageString = localMessageString.Remove(quoteIndex + 1, quoteEnd - quoteIndex - 1); }
        localMessageString = localMessageString.Insert(quoteIndex + 1, toJID.ToString());

        return MessageRouter.SendToLocalUser(localMessageString, socketID, sm);
      }
    
      /// <summary>
      /// When a translator is present and enabled and the packet supports translation, its language
      /// elements are translated to the culture recorded for the target socket. The method then
      /// sets p.To to toJID, serialises, fires the send and counts it. It returns true once the XML
      /// is handed to SendAndForget, without confirmation of delivery.
      /// </summary>
      private static bool SendToLocalUser(AbstractMessagePacket p, JabberID toJID, long socketID, SessionManager sm) {        
        if ((sm.Server.Translator != null) && (p is ITranslatablePacket) && (sm.Server.Translator.TranslationEnabled)) {
          System.Globalization.CultureInfo culture = sm.GetCulture(socketID);

          foreach ( Dictionary<string, string> stringsToTranslate in ((ITranslatablePacket)p).LanguageElementsToTranslate()) {
            XMLLangPacketTranslator.TranslateElementsByHashtable(sm.Server.Translator, culture, stringsToTranslate, p);
          }
        }

        p.To = toJID;
        String localMessageString = p.GetXML();

        sm.SendAndForget(localMessageString, socketID);
        _messagesSentCounter.Increment();
        _messagesSentPerSecond.Increment();
        return true;
      }
      
      /// <summary>
      /// Sends the XML unchanged and counts it, with no translation or address rewrite.
      /// </summary>
      private static bool SendToLocalUser(string xml, long socketID, SessionManager sm) {

        sm.SendAndForget(xml, socketID);
        _messagesSentCounter.Increment();
        _messagesSentPerSecond.Increment();

        return true;
      }

      /// <summary>
      /// Uses the packet's own To, so the caller's full JID both picks the socket and stays in the
      /// XML.
      /// </summary>
      private static bool SendToLocalUser(AbstractMessagePacket p, long socketID, SessionManager sm) {

        return SendToLocalUser(p, p.To, socketID, sm);
      }
      #endregion

      #region public routing methods

      /// <summary>
      /// String form of routing. The XML goes as it is to a full JID online here; other user
      /// targets go through the highest-priority rule. In this form managed groups, component
      /// domains and remote domains return true without any send.
      /// </summary>
      public static bool RouteMessageToEndpoint(
        string xml,
        JabberID to,
        bool broadcastToAllResources,
        bool enableOfflineStorage,
        bool sendOfflineErrors,
        SessionManager sm) {
        
        SessionManager.JIDLoginStatus @status = sm.GetJIDLoginStatus(to);
        switch (status) {
          
          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.LocallyOnline: 
            // A full JID online here names one socket, while a bare JID needs a resource chosen.
            if (to.HasResource) {
              return SendToLocalUser(xml, sm.GetSocketID(to), sm);
            }
            else {
              return SendToHighestPriorityJID(xml, to, enableOfflineStorage, sendOfflineErrors, sm);
            }

          // Cluster-known users, whether online elsewhere or offline, go through the priority
          // rule, which writes only when the chosen resource is on this server; otherwise the
          // message is queued or rejected, or the call returns false.
          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.ClusterOnline: 
          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.ClusterUserButOffline: 
              return SendToHighestPriorityJID(xml, to, enableOfflineStorage, sendOfflineErrors, sm);
              
          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.ManagedGroup:
            return true;
          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.UnknownComponentDomain: 
            return true;
          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.UnknownRootDomain: 
            if (to.IsServerJID()) { //send it to all of the admins directly -- doesnt do rostered messages
              IList<JabberID> broadcastAdminJIDs = sm.GetUsersInPolicy(to.Server, "admin_broadcast_members");
              // Starts true and is ANDed for each admin, so a single failed admin makes the result
              // false.
              bool hadMembers = true;
              foreach (JabberID recipient in broadcastAdminJIDs) {
                to = recipient.BareJID; //force it to have no resource
                // The string path has no broadcast form, so each admin gets the highest-priority
                // resource either way.
                // Non-short-circuit & so every admin is tried even after one fails.
                hadMembers = hadMembers & MessageRouter.SendToHighestPriorityJID(xml, to, enableOfflineStorage, sendOfflineErrors, sm);
              }
              // Checked after the loop. With no policy members the loop did nothing, and the
              // sender gets ServiceUnavailable.
              if (broadcastAdminJIDs.Count == 0) {
                sm.Server.HandleException(new ServiceUnavailablePacketException("The specified recipient is unavailable."));                
                return false;
              }
              return hadMembers;
            }
            else { //could be a local user, in which case its still ok
              // The user is looked up by resource-less JID in the user store before any delivery
              // is tried.
              if (Data.Users.UserExists(to.JabberIDNoResource)) {
                return MessageRouter.SendToHighestPriorityJID(xml, to, enableOfflineStorage, sendOfflineErrors, sm);
              }
              else { //give a service unavailable message
                sm.Server.HandleException(new ServiceUnavailablePacketException("The specified recipient is unavailable."));
                return false;
              }
            }
          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.UnknownRemoteDomain:
            return true;
        }

        // Reached only for status values not handled above.
        return false;
      }

      /// <summary>
      /// Packet form of routing, chosen by the login status of p.To. broadcastToAllResources
      /// switches the user paths from one highest-priority resource to every resource on this
      /// server. Component and remote domains are handed to the session manager and managed groups
      /// to ManagedRosterCache. A server address in an unknown root domain goes to its
      /// admin_broadcast_members policy users. Those hand-offs return true; a false result comes
      /// from a user path or a rejected recipient.
      /// </summary>
      public static bool RouteMessageToEndpoint(AbstractMessagePacket p, bool broadcastToAllResources, bool enableOfflineStorage, bool sendOfflineErrors, SessionManager sm) {
        SessionManager.JIDLoginStatus @status = sm.GetJIDLoginStatus(p.To);

        switch (@status) {
          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.LocallyOnline: 
            if (broadcastToAllResources) {
              return MessageRouter.BroadcastToAllResources(p, p.To.BareJID, enableOfflineStorage, sendOfflineErrors, sm);
            }
            else {
              if (p.To.HasResource) {
                return MessageRouter.SendToLocalUser(p, sm.GetSocketID(p.To), sm);
              }
              else {
                return MessageRouter.SendToHighestPriorityJID(p, enableOfflineStorage, sendOfflineErrors, sm);
              }
            }

          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.ClusterOnline: 
          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.ClusterUserButOffline: 
            if (broadcastToAllResources) {
              return MessageRouter.BroadcastToAllResources(p, p.To.BareJID, enableOfflineStorage, sendOfflineErrors, sm);
            }
            else {
              return MessageRouter.SendToHighestPriorityJID(p, enableOfflineStorage, sendOfflineErrors, sm);
            }

          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.ManagedGroup:
              
            #region handle message routing to a group of users with presence based group resources
              // The group broadcast has no result here, so a ManagedGroup target always reports
              // true.
              ManagedRosterCache.BroadcastMessageToManagedGroup(p, p.To.BareJID, broadcastToAllResources, enableOfflineStorage, sm);
              return true;
              
            #endregion

          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.UnknownComponentDomain:
            // Handed to the session manager's routing; true means handed off.
            sm.RouteAndForget(p);
            return true;
          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.UnknownRootDomain: 
            
            #region send packet to another domain that isnt us and we dont know
            if (p.To.IsServerJID()) { //send it to all of the admins directly -- doesnt do rostered messages
              IList<JabberID> broadcastAdminJIDs = sm.GetUsersInPolicy(p.To.Server, "admin_broadcast_members");
              bool hadMembers = true;
              foreach (JabberID recipient in broadcastAdminJIDs) {
                // p.To is overwritten for each admin, so after the loop it holds the last one.
                p.To = recipient.BareJID; //force it to have no resource
                if (broadcastToAllResources) {
                  hadMembers = hadMembers & MessageRouter.BroadcastToAllResources(p, p.To, enableOfflineStorage, sendOfflineErrors, sm);
                }else{
                  hadMembers = hadMembers & MessageRouter.SendToHighestPriorityJID(p, enableOfflineStorage, sendOfflineErrors, sm);
                }
              }
              if (broadcastAdminJIDs.Count == 0) {
                sm.Server.HandleException(new ServiceUnavailablePacketException("The specified recipient is unavailable.", p, PacketExceptionActionTypeEnum.ReturnException));
                
                return false;
              }
              return hadMembers;
            }
            else { //could be a local user, in which case its still ok -- pass on so we can DB query (this is potentially a cluster user)
              if (Data.Users.UserExists(p.To.JabberIDNoResource)) {
                
                if (broadcastToAllResources) {
                  return MessageRouter.BroadcastToAllResources(p, p.To.BareJID, enableOfflineStorage, sendOfflineErrors, sm);
                }else{
                  return MessageRouter.SendToHighestPriorityJID(p, enableOfflineStorage, sendOfflineErrors, sm);
                }
              }
              else { //give a service unavailable message
                sm.Server.HandleException(new ServiceUnavailablePacketException("The specified recipient is unavailable.", p, PacketExceptionActionTypeEnum.ReturnException));

                return false;
              }
            }
            #endregion

          case Raldatro.DrareTro.Server.ServerCore.SessionManager.JIDLoginStatus.UnknownRemoteDomain: 
            // Remote domains are passed to SendAndForget with the packet and a true flag, and
            // reported as true once handed off.
            sm.SendAndForget(p, true);
            return true;
        }
        return false;
      }
      #endregion
    }
}
