/*
 * Counts subscriptions per symbol under one lock, so that only the last removal of a symbol
 * reports it as free. Two AddSubscription("X") calls followed by two RemoveSubscription("X") calls
 * return false and then true, after which IsSubscribed("X") is false.
 */
using System;
using System.Collections.Generic;

namespace QUAREVIA.MetadataProvider
{
    internal sealed class SubscriptionCounter
    {
        public void AddSubscription(string symbol)
        {
            lock (_syncObject)
            {
                // First subscription adds the key with a count of 1; each later one increments it.
                if (_subscribedSymbols.TryGetValue(symbol, out int subscriptionsCount))
                {
                    _subscribedSymbols[symbol] = subscriptionsCount + 1;
                }
                else
                {
                    _subscribedSymbols.Add(symbol, 1);
                }
            }
        }

        /// <summary>
        /// Remove one subscription.
        /// </summary>
        /// <param name="symbol">Symbol.</param>
        /// <returns>
        /// True if there are no subscriptions for symbol after removing one.
        /// Otherwise, False.
        /// </returns>
        public bool RemoveSubscription(string symbol)
        {
            lock (_syncObject)
            {
                if (!_subscribedSymbols.TryGetValue(symbol, out int subscriptionsCount))
                {
                    // Removing a symbol that has no count is treated as a caller error rather than
                    // ignored.
                    throw new InvalidOperationException($"Symbol {symbol} is not subscribed.");
                }

                // The key is removed instead of being stored with a count of 0, so IsSubscribed
                // depends only on whether the key is present.
                if (subscriptionsCount == 1)
                {
                    _subscribedSymbols.Remove(symbol);
                    return true;
                }
                
                _subscribedSymbols[symbol] = subscriptionsCount - 1;
                return false;
            }
        }

        /// <summary>
        /// This method clears under the lock, like the other members.
        /// </summary>
        public void Reset()
        {
            lock (_syncObject)
            {
                _subscribedSymbols.Clear();
            }
        }

        public bool IsSubscribed(string symbol)
        {
            lock (_syncObject)
            {
                return _subscribedSymbols.ContainsKey(symbol);
            }
        }

        private readonly Dictionary<string, int> _subscribedSymbols = new Dictionary<string, int>();
        private readonly object _syncObject = new object();
    }
}
