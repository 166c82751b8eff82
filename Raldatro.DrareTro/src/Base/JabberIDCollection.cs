using System.Collections;

namespace Raldatro.DrareTro.Base
{
    /// <summary>
    /// A collection containing items of type JabberID
    /// </summary>
    public class JabberIDCollection : CollectionBase, System.ICloneable
    {
        /// <summary>
        /// Raised after Add outside the lock, so handlers do not run while SyncRoot is held.
        /// </summary>
        public delegate void ChangedEventHandler();

        public event ChangedEventHandler Changed;

        /// <summary>
        /// Adds each of the given raw JIDs to the collection.
        /// </summary>
        /// <param name="arrayOfJabberIDs"></param>
        public void Add(string[] arrayOfJabberIDs)
        {
            // The whole batch is added under one lock; Changed fires once per JID through the
            // inner Add and once more at the end.
            lock (SyncRoot)
            {
                foreach (string jid in arrayOfJabberIDs)
                {
                    Add(new JabberID(jid));
                }
            }
            if (Changed != null)
            {
                Changed();
            }
        }

        /// <summary>
        /// Add a JID to the collection
        /// </summary>
        public int Add(JabberID User)
        {
            int retI = 0;

            lock (SyncRoot)
            {
                // Monitor locks are reentrant, so callers already holding SyncRoot can call this.
                retI = List.Add(User);
            }
            if (Changed != null)
            {
                Changed();
            }
            return retI;
        }

        /// <summary>
        /// Deep copy.
        /// </summary>
        public object Clone()
        {
            // Each JID is cloned, so changes to the copy never touch the originals. Clone does not
            // copy Changed subscribers.
            JabberIDCollection clone;

            lock (SyncRoot)
            {
                clone = new JabberIDCollection();
                foreach (object obj in List)
                {
                    JabberID jid = (JabberID)obj;

                    clone.Add((JabberID)jid.Clone());
                }
            }
            return clone;
        }

        /// <summary>
        ///	Tests if jid is within collection.
        /// </summary>
        /// <param name="jid"></param>
        /// <returns>True if found; otherwise false.</returns>
        public bool Contains(JabberID jid)
        {
            lock (SyncRoot)
            {
                // The match uses Equals with the resource, so JIDs that differ only in resource
                // are not treated as the same.
                foreach (JabberID userJid in List)
                {
                    if (userJid.Equals(jid))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sorts JabberIDs within Collection.
        /// </summary>
        public void Sort()
        {
            lock (SyncRoot)
            {
                // Orders by JabberID.CompareTo, which compares the full string forms with case.
                InnerList.Sort();
            }
        }

        /// <summary>
        /// Index into collection
        /// </summary>
        public JabberID this[int Index]
        {
            get
            {
                JabberID jid;

                lock (SyncRoot)
                {
                    jid = (JabberID)List[Index];
                }
                return jid;
            }
        }

        /// <summary>
        /// This is included in order to provide thread safety.  Any code that accesses
        /// this collection should lock this SyncRoot object to provide thread-safe access.
        /// </summary>
        public object SyncRoot
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return List.SyncRoot; }
        }
    }
}
