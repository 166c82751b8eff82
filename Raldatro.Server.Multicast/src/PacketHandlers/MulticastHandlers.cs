using System;
using System.Collections.Generic;
using System.Diagnostics;

using Raldatro.Trace;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.MessageRouting;
using Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.Message;
using Raldatro.Server.Multicast.Configuration;
using Raldatro.Server.Multicast.Instrumentation;
using WConvert = Raldatro.DrareTro.Server.ServerCore.WConvert;

namespace Raldatro.Server.Multicast.PacketHandlers
{
    /// <summary>
    /// Incoming packet handler for the multicast extension. Will recognize multicast packets and
    /// create packet transactions for each outgoing packet to process.
    /// </summary>	
    [global::Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Verbose)]
    public class MulticastHandlers : MessagePacketHandlerBase
    {
        #region Protected Member Variables
        protected string TRACE_CATEGORY = "Multicast";
        /// <summary>
        /// Performance Counter: Multicast Messages Received.
        /// </summary>
        protected SafePerformanceCounter multicastMessagesReceived = null;
        /// <summary>
        /// Performance Counter: Multicast Messages Sent.
        /// </summary>
        protected SafePerformanceCounter multicastMessagesSent = null;
        /// <summary>
        /// Performance Counter: Multicast Messages Received per Second.
        /// </summary>
        protected SafePerformanceCounter multicastMessagesReceivedPerSecond = null;
        /// <summary>
        /// Performance Counter: Multicast Messages Sent per Second.
        /// </summary>
        protected SafePerformanceCounter multicastMessagesSentPerSecond = null;
        /// <summary>
        /// Performance Counter: Multicast Presence Stanza Received.
        /// </summary>
        protected SafePerformanceCounter multicastPresenceStanzasReceived = null;
        /// <summary>
        /// Performance Counter: Multicast Presence Stanza Sent.
        /// </summary>
        protected SafePerformanceCounter multicastPresenceStanzasSent = null;
        /// <summary>
        /// Performance Counter: Multicast Presence Stanza Received per Second.
        /// </summary>
        protected SafePerformanceCounter multicastPresenceStanzasReceivedPerSecond = null;
        /// <summary>
        /// Performance Counter: Multicast Presence Stanza Sent per Second.
        /// </summary>
        protected SafePerformanceCounter multicastPresenceStanzasSentPerSecond = null;
        #endregion

        #region Public Properties
        /// <summary>
        /// Access to the overall multicast extension manager.
        /// </summary>
        public MulticastExtension Owner
        {
            get
            {
                return _owner;
            }
            protected set
            {
                _owner = value;
            }
        }
        #endregion

        #region Private and Internal Member Variables
        private MulticastExtension _owner = null;
        #endregion

        /// <summary>
        /// Constructs a packet handler derrived from <see cref="MessagePacketHandlerBase"/>
        /// </summary>
        /// <param name="gw"> The gateway that this handler belongs in</param>
        public MulticastHandlers(MulticastExtension gw)
            : base(gw)
        {
            // The counter names here must match the names registered in ExtensionCounters, or the
            // handles point at counters the installed category does not contain.
            Owner = gw;
            multicastMessagesReceived = ExtensionCounters.Instance.GetCounter("Multicast Messages Received");
            multicastMessagesSent = ExtensionCounters.Instance.GetCounter("Multicast Messages Sent");
            multicastMessagesReceivedPerSecond = ExtensionCounters.Instance.GetCounter("Multicast Messages Received per Second");
            multicastMessagesSentPerSecond = ExtensionCounters.Instance.GetCounter("Multicast Messages Sent per Second");
            multicastPresenceStanzasReceived = ExtensionCounters.Instance.GetCounter("Multicast Presence Stanzas Received");
            multicastPresenceStanzasSent = ExtensionCounters.Instance.GetCounter("Multicast Presence Stanzas Sent");
            multicastPresenceStanzasReceivedPerSecond = ExtensionCounters.Instance.GetCounter("Multicast Presence Stanzas Received per Second");
            multicastPresenceStanzasSentPerSecond = ExtensionCounters.Instance.GetCounter("Multicast Presence Stanzas Sent per Second");
        }

        /// <summary>
        /// This method will handle an incoming client's presence packet that must be sent to multiple destinations only if 
        /// it carries an extended stanza addressing extension.
        /// </summary>
        /// <param name="pt">Packet transaction to process</param>        
        [HandlesPacketOfType(typeof(PresencePacket), true, true)]
        public void MulticastPresenceStanzaHandler(PacketTransaction pt)
        {
            if (CanMulticast(pt))
            {
                MulticastStanzaHandler(pt);
            }
        }

        /// <summary>
        /// This method will handle an incoming client's presence packet that must be sent to multiple destinations only if 
        /// it carries an extended stanza addressing extension.
        /// </summary>
        /// <param name="pt">Packet transaction to process</param>        
        [HandlesPacketOfType(typeof(AvailableRequest), true, true)]
        public void MulticastAvailablePresenceStanzaHandler(PacketTransaction pt)
        {
            if (CanMulticast(pt))
            {
                MulticastStanzaHandler(pt);
            }
        }

        /// <summary>
        /// This method will handle an incoming client's presence packet that must be sent to multiple destinations only if 
        /// it carries an extended stanza addressing extension.
        /// </summary>
        /// <param name="pt">Packet transaction to process</param>        
        [HandlesPacketOfType(typeof(UnavailableRequest), true, true)]
        public void MulticastUnavailablePresenceStanzaHandler(PacketTransaction pt)
        {
            if (CanMulticast(pt))
            {
                MulticastStanzaHandler(pt);
            }
        }


        /// <summary>
        /// This method recieves an message packet and determines whether it is 
        /// a multicast message that must be handled.
        /// </summary>
        /// <param name="pt">Packet Transaction from the <see cref="PacketManager"/></param>
        [HandlesPacketOfType(typeof(MessagePacket), true, true)]
        protected void MessagePacketHandler(PacketTransaction pt)
        {
            if (CanMulticast(pt))
            {
                MulticastStanzaHandler(pt);
            }
        }
     
        /// <summary>
        /// This method recieves an Chat Message packet and determines whether it is 
        /// a multicast message that must be handled.
        /// </summary>
        /// <param name="pt">Packet Transaction from the <see cref="PacketManager"/></param>
        [HandlesPacketOfType(typeof(ChatMessagePacket), true, true)]
        protected void ChatMessagePacketHandler(PacketTransaction pt)
        {
            if (CanMulticast(pt))
            {
                MulticastStanzaHandler(pt);
            }
        }

        /// <summary>
        /// This method recieves an Normal Message packet and determines whether it is 
        /// a multicast message that must be handled.
        /// </summary>
        /// <param name="pt">Packet Transaction from the <see cref="PacketManager"/></param>
        [HandlesPacketOfType(typeof(NormalMessagePacket), true, true)]
        protected void NormalMessagePacketHandler(PacketTransaction pt)
        {
            if (CanMulticast(pt))
            {
                MulticastStanzaHandler(pt);
            }
        }

        /// <summary>
        /// This method recieves an Headlining Message packet and determines whether it is 
        /// a multicast message that must be handled.
        /// </summary>
        /// <param name="pt">Packet Transaction from the <see cref="PacketManager"/></param>
        [HandlesPacketOfType(typeof(HeadlineMessagePacket), true, true)]
        protected void HeadlingMessageHandler(PacketTransaction pt)
        {
            if (CanMulticast(pt))
            {
                MulticastStanzaHandler(pt);
            }
        }


        /// <summary>
        /// Determines whether this packet transaction contains a multicast packet extension that identifies the addresses for this stanza
        /// </summary>
        /// <remarks>Verifies no null references to packet, packet extension collection, or packet extension.</remarks>
        /// <param name="pt">Packet transaction to test</param>
        /// <returns>True if packet transaction contains a multicast packet extension</returns>
        private bool CanMulticast(PacketTransaction pt)
        {
            // A packet with no extensions at all is treated as ordinary traffic and left to other
            // handlers rather than rejected.
            if (pt == null || pt.Packet == null || pt.Packet.Extensions == null || pt.Packet.Extensions.Count == 0)
            {
                return false;
            }

            // Only packets carrying an extended stanza addressing extension are multicast;
            // everything else passes through untouched.
            return pt.Packet.Extensions.Contains(ExtendedStanzaAddressingExtension.CachedType);
        }

        /// <summary>
        /// Handler for multicasting a stanza to multiple recipients. Constructs a new stanza to send for each destination addressed in extension information.
        /// </summary>
        /// <param name="pt">Packet transaction to be processed</param>
        public void MulticastStanzaHandler(PacketTransaction pt)
        {
            try
            {
                // Each failed check reports through the server exception handler and returns
                // early; the finally block still marks the transaction handled, so a rejected
                // packet is never routed further.
                if (pt == null || pt.Packet == null || pt.Packet.Extensions == null)
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceWarning(this.TRACE_CATEGORY, MyType, "Null PacketTransaction or Null Packet in Packet Transaction");
                    }
                    SessionManager.Server.HandleException(new BadRequestPacketException("Null PacketTransaction or Null Packet in Packet Transaction"));
                    return;
                }

                Packet multicastPacket = pt.Packet;

                Packet.TypeOfPacketEnum cachedPacketType = multicastPacket.TypeOfPacket;
                // Only message and presence stanzas may be multicast; any other packet type is
                // rejected as a bad request.
                if (cachedPacketType != Packet.TypeOfPacketEnum.Message && cachedPacketType != Packet.TypeOfPacketEnum.Presence)
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceWarning(this.TRACE_CATEGORY, MyType, "Cannot multicast IQ packets per XEP-0033 specifications");
                    }
                    SessionManager.Server.HandleException(new BadRequestPacketException("Cannot multicast IQ packets per XEP-0033 specifications"));
                    return;
                }

                // Repeats the check made by CanMulticast because this method is public and can be
                // called directly without that guard.
                if (multicastPacket.Extensions.Count <= 0 || !multicastPacket.Extensions.Contains(ExtendedStanzaAddressingExtension.CachedType))
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceWarning(this.TRACE_CATEGORY, MyType, "No multicast packet extension found in packet");
                    }
                    SessionManager.Server.HandleException(new BadRequestPacketException("No multicast packet extension found in packet"));
                    return;
                }

                // The stanza must be addressed to the server itself; a missing or non-server To
                // address is rejected and the sender is disconnected.
                if (multicastPacket.To == null || !multicastPacket.To.IsServerJID())
                {
                    string from = string.Empty;
                    if (pt.Packet.From != null)
                    {
                        from = pt.Packet.From.ToString();
                    }
                    else
                    {
                        from = "null from address";
                    }

                    string to = string.Empty;
                    if (pt.Packet.To != null)
                    {
                        to = pt.Packet.To.ToString();
                    }
                    else
                    {
                        to = "null to address";
                    }

                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed stanza sent to {0} from {1}", to, from);
                    }
                    SessionManager.Server.HandleException(new JIDMalformedPacketException("Multicast messages must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.Disconnect));
                    return;
                }

                // Non-compliant stanzas also disconnect the sender, with the packet's own
                // compliance message as the reason.
                if (!multicastPacket.IsCompliant)
                {
                    string from = string.Empty;
                    if (multicastPacket.From != null)
                    {
                        from = multicastPacket.From.ToString();
                    }
                    else
                    {
                        from = "no from address";
                    }
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting non-compliant multicast stanza from '{0}'", from);
                    }
                    SessionManager.Server.HandleException(
                        new BadRequestPacketException(
                            multicastPacket.ComplianceFailureMessage,
                            multicastPacket,
                            PacketExceptionActionTypeEnum.Disconnect));
                    return;
                }
                ExtendedStanzaAddressingExtension extension = multicastPacket.Extensions[ExtendedStanzaAddressingExtension.CachedType] as ExtendedStanzaAddressingExtension;
                // Guards against an extension entry of the right key but a different runtime type,
                // which the cast turns into null.
                if (extension == null)
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceWarning(this.TRACE_CATEGORY, MyType, "No multicast packet extension found in packet");
                    }
                    SessionManager.Server.HandleException(new BadRequestPacketException("No multicast packet extension found in packet"));
                    return;
                }

                // verify that we can deliver to at least one local address and that we do not have other cluster-invalid jid
                bool deliverable = true;
                bool invalidLocalJIDFound = false;
                // The callback collects the cluster-local addresses, and as a side effect sets
                // invalidLocalJIDFound once any call sees a non-root domain.
                List<Address> locallyDeliverableAddresses = extension.Addresses.FindAll(delegate(Address address)
                {
                    // The domain tested comes from the address being filtered; with an empty address
                    // list the callback never runs and the flag stays false.
                    string rootDomain = SessionManager.GetRootDomainName(address.Jid.Server);
                    bool isRootDomain = SessionManager.IsRootDomain(rootDomain);
                    invalidLocalJIDFound = invalidLocalJIDFound || !isRootDomain;
                    return SessionManager.IsJIDLocalToCluster(address.Jid);
                });

                if (invalidLocalJIDFound)
                {
                    deliverable = false;
                }

                // we cannot store messages in the offline queue if there is no local addressee
                // OR if there are any local users that are offline/not connected
                bool localOfflineStorage = false;
                if (deliverable)
                {
                    // Offline storage applies only to message stanzas that are MessagePacket
                    // instances and only when the configuration enables it; presence never
                    // qualifies.
                    localOfflineStorage = cachedPacketType == Packet.TypeOfPacketEnum.Message && Owner.Configuration.StoreOfflineMessages && multicastPacket is MessagePacket;
                    if (!localOfflineStorage)
                    {
                        bool anyNoneOnlineLocals;
                        // Without offline storage every local recipient must be online; one
                        // offline local addressee aborts delivery to all of them.
                        anyNoneOnlineLocals = locallyDeliverableAddresses.Exists(delegate(Address address)
                        {
                            return !SessionManager.IsJIDLocallyOnline(address.Jid);
                        });
                        // With no local addresses Exists returns false, so the stanza still counts
                        // as deliverable and is simply sent to nobody.
                        deliverable = !anyNoneOnlineLocals;
                    }
                }

                // Refusal is all or nothing: no copy is sent to anyone when any check above fails.
                if(!deliverable)
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceWarning(this.TRACE_CATEGORY, MyType, "Cannot deliver to all local addresses in extended stanza addressing. Multicast Aborting.");
                    }
                    SessionManager.Server.HandleException(new ForbiddenPacketException("Cannot deliver to all local addresses in extended stanza addressing. Multicast Aborting.", multicastPacket));
                    return;
                }

                // get a copy of the bcc addresses to handle first/after multicast
                Address[] bccAddresses = extension.Addresses[AddressTypeEnum.BccAddress];
                ExtendedStanzaAddressingExtension revisedExtension = extension;
                // Without Bcc entries the original extension object is reused as is, with no
                // clone.
                if (bccAddresses.Length > 0)
                {
                    // clone the extension and remove all bcc addresses because they must not be shared in delivery
                    revisedExtension = extension.Clone() as ExtendedStanzaAddressingExtension;
                    revisedExtension.Addresses.RemoveAll(delegate(Address address)
                    {
                        return address.AddressType == AddressTypeEnum.BccAddress;
                    });

                }

                // The template is a clone with the revised extension swapped in, so the
                // per-recipient edits below never touch the incoming packet.
                Packet clonedPacket = multicastPacket.CloneAsPacket();
                ExtendedStanzaAddressingExtension clonedExtension = clonedPacket.Extensions[ExtendedStanzaAddressingExtension.CachedType] as ExtendedStanzaAddressingExtension;
                clonedPacket.Extensions.Remove(clonedExtension);
                clonedPacket.Extensions.Add(revisedExtension);

                if (cachedPacketType == Packet.TypeOfPacketEnum.Message)
                {
                    // Received counters go up once per incoming stanza, before fan-out; sent
                    // counters go up once per recipient copy.
                    multicastMessagesReceived.Increment();
                    multicastMessagesReceivedPerSecond.Increment();
                }
                else if (cachedPacketType == Packet.TypeOfPacketEnum.Presence)
                {
                    multicastPresenceStanzasReceived.Increment();
                    multicastPresenceStanzasReceivedPerSecond.Increment();
                }

                MulticastStanza(clonedPacket, locallyDeliverableAddresses, bccAddresses, revisedExtension, localOfflineStorage);
            }
            finally
            {
                // End Transaction
                pt.SetHandledTrueAllowFalse();
            }
        }


        ///<summary>
        /// Handles multicast xmpp stanza
        /// </summary>        
        protected void MulticastStanza(Packet multicastStanzaTemplate, List<Address> locallyDeliverableAddresses, Address[] bccAddresses, ExtendedStanzaAddressingExtension outgoingAddressingTemplate, bool enableOfflineMessageStorage)
        {
            // Each recipient's Delivered flag or Bcc entry is set on its own copy of the template,
            // so no copy carries the marks made for other recipients.
            locallyDeliverableAddresses.ForEach(delegate(Address address)
            {
                try
                {
                    // Only To, Cc and Bcc addresses get a copy; other address types in the local
                    // list are skipped silently.
                    if (address.AddressType == AddressTypeEnum.To || address.AddressType == AddressTypeEnum.Cc || address.AddressType == AddressTypeEnum.BccAddress)
                    {
                        // update delivery info
                        // add the bcc field or mark jid as delived
                        Packet stanza = multicastStanzaTemplate.CloneAsPacket();
                        ExtendedStanzaAddressingExtension multicastExtension = stanza.Extensions[ExtendedStanzaAddressingExtension.CachedType] as ExtendedStanzaAddressingExtension;
                        if (address.AddressType == AddressTypeEnum.BccAddress)
                        {
                            // A Bcc recipient gets an empty Bcc entry, so it sees that a blind
                            // copy exists but not who else received one.
                            multicastExtension.Addresses.Add(new Address() { AddressType = AddressTypeEnum.BccAddress });
                        }
                        else if (address.AddressType == AddressTypeEnum.To || address.AddressType == AddressTypeEnum.Cc)
                        {
                            Address recordableAddress;

                            // Marks the matching To or Cc entry as delivered; when no entry
                            // matches the Jid and type nothing is marked and the copy is still
                            // sent.
                            if (multicastExtension.Addresses.TryGetValue(address.Jid, address.AddressType, out recordableAddress))
                            {
                                recordableAddress.Delivered = true;
                            }
                        }

                        // Each recipient gets its own clone with To replaced, so routing one copy
                        // cannot change the template or another copy.
                        stanza.To = address.Jid.CloneAsJID();

                        if (multicastStanzaTemplate.TypeOfPacket == Packet.TypeOfPacketEnum.Message)
                        {
                            AbstractMessagePacket message = WConvert.ToAbstractMessagePacket(stanza);
                            if (message != null)
                            {

                                MessageRouter.RouteMessageToEndpoint(message, false, enableOfflineMessageStorage, true, SessionManager);
                            }
                            // Counts as sent even when conversion to a message packet yields null
                            // and nothing is routed.
                            multicastMessagesSent.Increment();
                            multicastMessagesSentPerSecond.Increment();

                        }
                        else if (multicastStanzaTemplate.TypeOfPacket == Packet.TypeOfPacketEnum.Presence)
                        {
                            PresencePacket presenceMessage = WConvert.ToPresencePacket(stanza);
                            if (presenceMessage != null)
                            {
                                SessionManager.RouteAndForget(presenceMessage);
                            }
                            // Counts as sent even when conversion to a presence packet yields null
                            // and nothing is routed.
                            multicastPresenceStanzasSent.Increment();
                            multicastPresenceStanzasSentPerSecond.Increment();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error for one recipient is traced and the loop moves on, so the other
                    // recipients still get their copies.
                    WTrace.TraceError(TRACE_CATEGORY, CachedType, "Unable to multicast of type '{0}' to user '{1}' due to error '{2}'", address.Type, address.Jid.ToString(), ex);
                }
            });
        }

        public static Type CachedType = typeof(MulticastHandlers);
    }
}
