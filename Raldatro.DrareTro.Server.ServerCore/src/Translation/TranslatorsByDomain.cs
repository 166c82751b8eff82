/*
 * Keeps, per JID domain, the translator services registered for it and turns them into service
 * discovery items. TranslatorsByDomain holds a dictionary from domain to TranslatorCollection
 * behind one ReaderWriterLock: adding and removing take the writer lock, building discovery items
 * takes the reader lock. TranslatorCollection adds lookup and removal by full JID, matched
 * including the resource, and TranslatorService wraps one translator JID and passes each
 * comparison and equality check on to it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections.ObjectModel;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.Threading;
using Trace = Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Translation
{
    [Trace::Traceable(Trace::TraceLevel.Error)]
    internal class TranslatorsByDomain
    {
        /// <summary>
        /// The collections stored here have no lock of their own; each method of this class reads
        /// or changes the dictionary and its collections only while holding _rwLock.
        /// </summary>
        Dictionary<JabberIDDomain, TranslatorCollection> _translatorsByDomain = new Dictionary<JabberIDDomain, TranslatorCollection>();

        ReaderWriterLock _rwLock = new ReaderWriterLock();
        
        public TranslatorsByDomain()
        {
        }

        public void AddTranslator(JabberIDDomain domain, TranslatorService service)
        {
            // The writer lock is scoped by using, so it is disposed on every exit, including the
            // early return for a duplicate.
            using (WriterLock wr = new WriterLock(this._rwLock))
            {
                if (_translatorsByDomain.ContainsKey(domain))
                {
                    // service is a TranslatorService, so this calls Collection<T>.Contains, which
                    // compares through IEquatable<TranslatorService> and so by Translator JID;
                    // registering the same JID again is traced and ignored.
                    if (_translatorsByDomain[domain].Contains(service))
                    {
                        if (Trace.WTrace.TraceEnabled)
                        {
                            Trace.WTrace.TraceInfo(this.GetType(), "Attempting to add a Translation Service '{0}' for Domain '{1}', but that service is already there.", service.Translator, domain);
                        }
                        return;
                    }
                    _translatorsByDomain[domain].Add(service);
                }
                else
                {
                    // The first service for a domain creates that domain's collection.
                    TranslatorCollection collection = new TranslatorCollection();
                    collection.Add(service);
                    _translatorsByDomain.Add(domain, collection);
                }
            }
        }

        public void RemoveTranslator(JabberIDDomain domain, JabberID serviceJID)
        {
            using (WriterLock wr = new WriterLock(this._rwLock))
            {
                if (_translatorsByDomain.ContainsKey(domain))
                {
                    // These calls use the JabberID overloads, which throw for a null or non-full
                    // JID; the exception leaves through the using block, which disposes the writer
                    // lock.
                    if (_translatorsByDomain[domain].Contains(serviceJID))
                    {
                        // Only the first matching service is removed, and the domain key stays
                        // even when its collection becomes empty.
                        _translatorsByDomain[domain].Remove(serviceJID);
                    }
                    else
                    {
                        if (Trace.WTrace.TraceEnabled)
                        {
                            Trace::WTrace.TraceWarning(this.GetType(), "Attempting to remove a non-existant Translation Service '{0}' for Domain '{1}'.", serviceJID, domain);
                        }
                    }
                }
                else
                {
                    if (Trace.WTrace.TraceEnabled)
                    {
                        Trace::WTrace.TraceWarning(this.GetType(), "Attempting to remove Translation Service '{0}' for Domain '{1}', but the domain wasn't found.", serviceJID, domain);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new list under the reader lock, so the caller can use it after the lock is
        /// released; an unknown domain yields an empty list, not null.
        /// </summary>
        public DiscoveryItems GetTranslationDiscoveryItemsForDomain(JabberIDDomain domain)
        {
            DiscoveryItems di = new DiscoveryItems();
            using (ReaderLock rd = new ReaderLock(this._rwLock))
            {
                if (_translatorsByDomain.ContainsKey(domain))
                {
                    TranslatorCollection col = _translatorsByDomain[domain];
                    foreach (TranslatorService ts in col)
                    {
                        // Each item carries the translator JID and its string form.
                        di.Add(new DiscoveryItem(ts.Translator, ts.Translator.ToString()));
                    }
                }
            }
            return di;
        }

    }

    internal class TranslatorCollection : Collection<TranslatorService>
    {
        /// <summary>
        /// Compares with JabberIDCompareWithResource, so the resource part has to match too; a JID
        /// for which IsFullJID is false is refused with ArgumentException.
        /// </summary>
        public virtual bool Contains(JabberID serviceJID)
        {
            if (serviceJID == null)
            {
                throw new ArgumentNullException("serviceJID");
            }

            if (!serviceJID.IsFullJID())
            {
                throw new ArgumentException("Only fully JID's may be used.");
            }

            foreach (TranslatorService ts in this)
            {
                if (ts.Translator.Equals(serviceJID, JabberID.JabberIDCompareEnum.JabberIDCompareWithResource))
                {
                    return true;
                }
            }
            return false;
        }


        public virtual void Remove(JabberID serviceJID)
        {
            if (serviceJID == null)
            {
                throw new ArgumentNullException("serviceJID");
            }

            if (!serviceJID.IsFullJID())
            {
                throw new ArgumentException("Only full JID's may be used.");
            }

            TranslatorService remove = null;
            // The match is found first and removed after the loop, because removing inside foreach
            // would invalidate the enumerator and throw InvalidOperationException; a JID with no
            // match leaves the collection unchanged.
            foreach (TranslatorService ts in this)
            {
                if (ts.Translator.Equals(serviceJID, JabberID.JabberIDCompareEnum.JabberIDCompareWithResource))
                {
                    remove = ts;
                    break;
                }
            }
            if (remove != null)
            {
                base.Remove(remove);
            }
        }
    }

    internal class TranslatorService : System.IComparable, System.IComparable<TranslatorService>, System.IComparable<JabberID>, System.IEquatable<JabberID>, System.IEquatable<TranslatorService>
    {
        /// <summary>
        /// Null until Translator is set; every CompareTo and Equals here dereferences it, so a
        /// service needs its JID before it is stored or compared.
        /// </summary>
        JabberID _fullTranslatorJID;
        public TranslatorService()
        {
        }

        public JabberID Translator
        {
            get
            {
                return _fullTranslatorJID;
            }
            set
            {
                _fullTranslatorJID = value;
            }
        }

        #region IComparable Members

        public int CompareTo(TranslatorService other)
        {
            return this.Translator.CompareTo(other.Translator);
        }


        public int CompareTo(JabberID other)
        {
            return this.Translator.CompareTo(other);
        }

        /// <summary>
        /// Dispatches on the runtime type of obj; null or any other type throws
        /// NotSupportedException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is JabberID)
            {
                return CompareTo(obj as JabberID);
            }
            if (obj is TranslatorService)
            {
                return CompareTo(obj as TranslatorService);
            }
            throw new NotSupportedException("Comparison object isn't a JabberID");
        }
        #endregion

        #region IEquatable members

        /// <summary>
        /// Uses JabberID's own Equals, without the explicit with-resource option that
        /// TranslatorCollection passes.
        /// </summary>
        public bool Equals(JabberID other)
        {
            return this.Translator.Equals(other);
        }

        /// <summary>
        /// This overload is what Collection&lt;T&gt;.Contains and Remove(T) use to compare
        /// TranslatorService items.
        /// </summary>
        public bool Equals(TranslatorService other)
        {
            return this.Translator.Equals(other.Translator);
        }

        #endregion


    }

}
