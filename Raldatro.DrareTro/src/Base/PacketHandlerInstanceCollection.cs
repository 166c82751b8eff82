/*
 * List of handler registrations, each with a packet type, a MatchSubclass flag, an optional sender
 * JID filter and a delegate. Contains and Remove find registrations by sender and delegate through
 * PacketHandlerInstance.Equals. GetMatchingDelegates wraps each registration that accepts a
 * packet's type and sender in a new CallDelegateState.
 */
using System;
using System.Collections.Generic;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    public class PacketHandlerInstanceCollection : List<PacketHandlerInstance>
    {
        #region Consructors

        public PacketHandlerInstanceCollection() : base(5)
        {

        }

        #endregion

        #region Methods

        /// <param name="fromJID"></param>
        /// <param name="delegate"></param>
        /// <returns></returns>
        public bool Contains(JabberID fromJID, PacketFactory.PacketReceivedDelegate @delegate)
        {
            foreach (PacketHandlerInstance instance in this)
            {
                if (instance.Equals(fromJID, @delegate))
                {
                    return true;
                }
            }

            return false;
        }

        /// <param name="packetType"></param>
        /// <param name="fromJID"></param>
        /// <returns></returns>
        public List<CallDelegateState> GetMatchingDelegates(Type packetType, JabberID fromJID)
        {
            // The initial capacity is the collection size, because each registration is added at
            // most once.
            List<CallDelegateState> matchingDelegates = new List<CallDelegateState>(this.Count);

            //No FromJID set, send the packet to all the delegates
            if (fromJID == null || fromJID.IsEmpty)
            {
                // With no sender to compare against, sender filters are ignored and only the type
                // test applies.
                foreach (PacketHandlerInstance instance in this)
                {
                    // A registration accepts the exact type, and accepts a subclass only when
                    // MatchSubclass is set. For example, a handler for a base packet class with
                    // MatchSubclass false skips derived packets.
                    if (packetType.Equals(instance.PacketType) || (instance.MatchSubclass && packetType.IsSubclassOf(instance.PacketType)))
                    {
                        matchingDelegates.Add(new CallDelegateState(instance));
                    }
                }
                return matchingDelegates;
            }

            foreach (PacketHandlerInstance instance in this)
            {
                if (packetType.Equals(instance.PacketType) || (instance.MatchSubclass && packetType.IsSubclassOf(instance.PacketType)))
                {
                    // A registration without a sender filter accepts any sender.
                    if (instance.FromJID == null || instance.FromJID.IsEmpty)
                    {
                        matchingDelegates.Add(new CallDelegateState(instance));
                        continue;
                    }
                    // The filter's form decides the comparison: a server filter is checked against
                    // the sender's server part, a bare filter against its bare JID, and a full
                    // filter against the whole JID. For example, a bare filter user@host matches
                    // the sender user@host/desk.
                    if (instance.FromJID.IsServerJID() && fromJID.ServerJID.Equals(instance.FromJID))
                    {
                        matchingDelegates.Add(new CallDelegateState(instance));
                        continue;
                    }
                    if (instance.FromJID.IsBareJID() && fromJID.BareJID.Equals(instance.FromJID))
                    {
                        matchingDelegates.Add(new CallDelegateState(instance));
                        continue;
                    }
                    if (instance.FromJID.IsFullJID() && fromJID.Equals(instance.FromJID))
                    {
                        matchingDelegates.Add(new CallDelegateState(instance));
                        continue;
                    }
                }
            }

            return matchingDelegates;
        }

        /// <param name="fromJID"></param>
        /// <param name="delegate"></param>
        public void Remove(JabberID fromJID, PacketFactory.PacketReceivedDelegate @delegate)
        {
            // Removes only the first equal registration. The break also stops the index from
            // skipping an entry after RemoveAt shifts the list.
            for (int instanceIdx = 0; instanceIdx < this.Count; instanceIdx++)
            {
                if (this[instanceIdx].Equals(fromJID, @delegate))
                {
                    this.RemoveAt(instanceIdx);
                    break;
                }
            }
        }
        #endregion Methods
    }
}
