/*
 * Keeps the packet logging switches for a domain plus a list of domains excluded from logging, and
 * reads and writes them as XML attributes and exclude children. The five flags are plain public
 * fields with no locking, while every access to the exclusion list goes through _exclusionLock, so
 * many threads may read it while one writer changes it. SetDefaults runs from the constructor and
 * again whenever a domain configuration has no PacketLogging element.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.Threading;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
    public class PacketLoggingConfig
    {
        public bool Message;
        public bool IQ;
        public bool Presence;
        public bool Components;
        public bool HonorPerUserSettings;

        /// <summary>
        /// Guards only _domainExcludeList; the boolean fields are not covered by it.
        /// </summary>
        private ReaderWriterLock _exclusionLock = new ReaderWriterLock();
        /// <summary>
        /// Duplicates are allowed, and matching is ordinal and case-sensitive because
        /// List&lt;string&gt; uses the default string comparer.
        /// </summary>
        private List<String> _domainExcludeList = new List<String>();

        public void
            AddDomainExclusion(string s)
        {
            using (new WriterLock(_exclusionLock))
            {
                _domainExcludeList.Add(s);
            }
        }

        public void
            RemoveDomainExclusion(string s)
        {
            using (new WriterLock(_exclusionLock))
            {
                // List.Remove deletes only the first matching entry, so a domain added twice stays
                // excluded after one removal.
                _domainExcludeList.Remove(s);
            }
        }

        public void
            ClearDomainExclustions()
        {
            using (new WriterLock(_exclusionLock))
            {
                _domainExcludeList.Clear();
            }
        }

        public bool
            ContainsDomainExclusion(string domain)
        {
            using (new ReaderLock(_exclusionLock))
            {
                return _domainExcludeList.Contains(domain);
            }
        }

        //
        // Constructors
        //

        public
            PacketLoggingConfig()
        {
            // Field initializers create the lock and list before this runs, so clearing the
            // exclusions here is valid.
            SetDefaults();
        }

        public void
            SetDefaults()
        {
            this.Message = false;
            this.IQ = false;
            this.Presence = false;
            this.HonorPerUserSettings = false;
            this.Components = false;
            this.ClearDomainExclustions();
        }

        public void
            SetProperties(XmlElement ele)
        {
            // The list is cleared under its own lock and refilled later under a second one, so a
            // reader in between can see an empty list.
            this.ClearDomainExclustions();
            this.Message =
                XMLNodeUtilities.GetBooleanAttribute(ele, "message");
            this.Presence =
                XMLNodeUtilities.GetBooleanAttribute(ele, "presence");
            this.IQ =
                XMLNodeUtilities.GetBooleanAttribute(ele, "iq");
            this.Components =
                XMLNodeUtilities.GetBooleanAttribute(ele, "components");
            this.HonorPerUserSettings =
                XMLNodeUtilities.GetBooleanAttribute(ele,
                                                     "honor_per_user_settings");
            XmlNodeList nodes = ele.SelectNodes("exclude");
            using (new WriterLock(_exclusionLock))
            {
                foreach (XmlNode node in nodes)
                {
                    XmlElement excludeElement = (XmlElement) node;
                    string name = excludeElement.GetAttribute("name");
                    // GetAttribute returns an empty string for a missing attribute, so exclude
                    // elements without a name are skipped.
                    if (name != null && !name.Equals(string.Empty))
                    {
                        JabberID j = new JabberID(name);
                        // Only the Server part of the parsed JabberID is kept, so GetProperties
                        // writes back that part rather than the original text.
                        _domainExcludeList.Add(j.Server);
                    }
                }
            }
        }

        /// <summary>
        /// Existing exclude children are not removed first, so calling this twice on the same
        /// element adds each domain twice.
        /// </summary>
        public void
            GetProperties(XmlElement ele)
        {
            ele.SetAttribute("message", Message.ToString());
            ele.SetAttribute("presence", Presence.ToString());
            ele.SetAttribute("iq", IQ.ToString());
            ele.SetAttribute("components", Components.ToString());
            ele.SetAttribute("honor_per_user_settings",
                             HonorPerUserSettings.ToString());
            using (new ReaderLock(_exclusionLock))
            {
                foreach (string s in _domainExcludeList)
                {
                    XmlElement excludeElement = ele.OwnerDocument.CreateElement("exclude");
                    ele.AppendChild(excludeElement);
                    excludeElement.SetAttribute("name", s);
                }
            }
        }
    } // end class
} // end namespace
