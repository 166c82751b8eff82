// Stand-in for the Novell.Directory.Ldap client (no LDAP server here): connecting fails as with an unreachable host.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Novell.Directory.Ldap
{
    public class LdapConnection
    {
        public const int SCOPE_BASE = 0;

        public bool SecureSocketLayer { get; set; }
        public bool Connected { get; private set; }
        public bool Bound { get; private set; }

        public void Connect(string host, int port)
        {
            // Always throws, so Connected never becomes true and Bind and Search, which check it,
            // always throw too; the real client opens a connection to the host.
            throw new LdapException("Unable to connect to " + host + ":" + port + ": no directory server is reachable.", LdapException.CONNECT_ERROR);
        }

        public void Bind(string dn, string passwd)
        {
            if (!Connected) throw new LdapException("Not connected.", LdapException.CONNECT_ERROR);
            // Any dn and password give Bound here; the real client sends them to the server, which
            // can reject them.
            Bound = true;
        }

        public void Disconnect()
        {
            Connected = false;
            Bound = false;
        }

        public LdapSearchResults Search(string @base, int scope, string filter, string[] attrs, bool typesOnly)
        {
            return Search(@base, scope, filter, attrs, typesOnly, null);
        }

        public LdapSearchResults Search(string @base, int scope, string filter, string[] attrs, bool typesOnly, LdapSearchConstraints cons)
        {
            if (!Connected) throw new LdapException("Not connected.", LdapException.CONNECT_ERROR);
            return new LdapSearchResults(new List<LdapEntry>());
        }

        public void Abandon(LdapSearchResults results)
        {
        }
    }

    public class LdapUrl
    {
        private readonly Uri _uri;

        public LdapUrl(string url)
        {
            _uri = new Uri(url);
        }

        public string Host { get { return _uri.Host; } }

        public int Port { get { return _uri.Port > 0 ? _uri.Port : 389; } }

        public string getDN()
        {
            string dn = Uri.UnescapeDataString(_uri.AbsolutePath.TrimStart('/'));
            return dn.Length == 0 ? null : dn;
        }
    }

    public class LdapSearchResults
    {
        private readonly Queue<LdapEntry> _entries;

        internal LdapSearchResults(IEnumerable<LdapEntry> entries)
        {
            _entries = new Queue<LdapEntry>(entries);
        }

        public bool hasMore()
        {
            return _entries.Count > 0;
        }

        public LdapEntry next()
        {
            if (_entries.Count == 0) throw new LdapException("No more results.", LdapException.OTHER);
            return _entries.Dequeue();
        }
    }

    public class LdapEntry
    {
        private readonly LdapAttributeSet _attrs;

        public LdapEntry(string dn, LdapAttributeSet attrs)
        {
            DN = dn;
            _attrs = attrs ?? new LdapAttributeSet();
        }

        public string DN { get; private set; }

        public LdapAttributeSet getAttributeSet()
        {
            return _attrs;
        }
    }

    public class LdapAttributeSet : IEnumerable
    {
        private readonly List<LdapAttribute> _attrs = new List<LdapAttribute>();

        public void Add(LdapAttribute attr)
        {
            _attrs.Add(attr);
        }

        public IEnumerator GetEnumerator()
        {
            return _attrs.GetEnumerator();
        }
    }

    public class LdapAttribute
    {
        public LdapAttribute(string name, sbyte[][] values)
        {
            Name = name;
            ByteValueArray = values;
        }

        public string Name { get; private set; }

        public sbyte[][] ByteValueArray { get; private set; }
    }

    public interface LdapReferralHandler
    {
    }

    public class LdapConstraints
    {
        public LdapConstraints(int msLimit, bool doReferrals, LdapReferralHandler handler, int hop_limit)
        {
            TimeLimit = msLimit;
            ReferralFollowing = doReferrals;
            HopLimit = hop_limit;
        }

        public int TimeLimit { get; set; }
        public bool ReferralFollowing { get; set; }
        public int HopLimit { get; set; }
    }

    public class LdapSearchConstraints : LdapConstraints
    {
        public LdapSearchConstraints(LdapConstraints cons)
            : base(cons.TimeLimit, cons.ReferralFollowing, null, cons.HopLimit)
        {
        }

        public int MaxResults { get; set; }
    }

    public class LdapException : Exception
    {
        public const int OTHER = 80;
        public const int TIME_LIMIT_EXCEEDED = 3;
        public const int SIZE_LIMIT_EXCEEDED = 4;
        public const int CONNECT_ERROR = 91;

        public LdapException(string message, int resultCode) : base(message)
        {
            ResultCode = resultCode;
        }

        public int ResultCode { get; private set; }
    }

    public class LdapReferralException : LdapException
    {
        private readonly string[] _referrals;

        public LdapReferralException(string message, string[] referrals) : base(message, 10)
        {
            _referrals = referrals ?? new string[0];
        }

        public string[] getReferrals()
        {
            return _referrals;
        }
    }
}
