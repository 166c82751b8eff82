/*
 * Groups packet handler instances by registered packet type and collects the handlers due a packet
 * of one type from one sender.
 */
using System;
using System.Collections.Generic;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    public class PacketHandlerDictionary : Dictionary<Type, PacketHandlerInstanceCollection>
    {

        #region Methods

        /// <param name="packetType"></param>
        /// <param name="fromJID"></param>
        /// <returns></returns>
        public List<CallDelegateState> GetMatchingDelegates(Type packetType, JabberID fromJID)
        {
            List<CallDelegateState> matchingDelegates = new List<CallDelegateState>();

            foreach (Type key in this.Keys)
            {
                // Keys equal to the packet type or to any of its base classes match. Each matched
                // collection then does its own type and sender filtering.
                if (key.Equals(packetType) || packetType.IsSubclassOf(key))
                {
                    matchingDelegates.AddRange(this[key].GetMatchingDelegates(packetType, fromJID));
                }
            }
            return matchingDelegates;
        }

        #endregion Methods
    }
}
