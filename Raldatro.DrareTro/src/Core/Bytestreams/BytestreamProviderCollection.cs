/*
 * Keeps BytestreamProvider objects in a list and finds them by their Namespace string with linear
 * scans. The string indexer replaces a provider with the same namespace or appends a new one.
 * GetHighestPriorityProvider picks among a set of namespaces using the list's sort order.
 */
using System.Collections.Generic;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    public class BytestreamProviderCollection : List<BytestreamProvider>
    {
        public bool Contains(string providerNamespace)
        {
            foreach (BytestreamProvider provider in this)
            {
                if (provider.Namespace == providerNamespace) return true;
            }
            return false;
        }

        /// <summary>
        /// The getter returns the first provider whose namespace matches, or null when none does.
        /// </summary>
        public BytestreamProvider this[string providerNamespace]
        {
            get
            {
                foreach (BytestreamProvider provider in this)
                {
                    if (provider.Namespace == providerNamespace)
                        return provider;
                }
                return null;
            }
            // An existing provider with the same namespace is overwritten in place and keeps its
            // position; otherwise the value is appended.
            set
            {
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Namespace == value.Namespace)
                    {
                        this[i] = value;
                        return;
                    }
                }
                this.Add(value);
            }
        }

        public BytestreamProvider GetHighestPriorityProvider(string[] providers)
        {
            // Sorts the list in place with the default comparer for BytestreamProvider, so the
            // order stays changed after the call. The first list entry named in providers wins,
            // whatever the array's order: with the sorted list [A, B] and providers {"B", "A"}, A
            // is returned. An empty array or no match gives null.
            Sort();
            for (int i = 0; i < Count; i++)
            {
                for (int j = 0; j < providers.Length; j++)
                {
                    if (this[i].Namespace == providers[j])
                        return this[i];
                }
            }
            return null;
        }

        public string[] GetNamespaces()
        {
            // Names come out in the current list order, which reflects any earlier Sort.
            List<string> namespaces = new List<string>(Count);
            for (int i = 0; i < Count; i++)
            {
                namespaces.Add(this[i].Namespace);
            }
            return namespaces.ToArray();
        }
    }
}
