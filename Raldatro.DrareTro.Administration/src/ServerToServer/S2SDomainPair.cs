/*
 * Identifies a server-to-server link by its local and remote domains, keeping each both as a
 * JabberIDDomain and as a domain-only JabberID. Equality and the hash use only the two domains.
 * Pairs built from strings, JIDs or domain objects therefore compare alike when their domains
 * match. The class can also act as an IEqualityComparer, and the hash is computed once and then
 * kept in _hashcode.
 */
using System;
using System.Collections.Generic;
using d = Raldatro.DrareTro.Extensions.Core;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.ServerToServer
{
    public class S2SDomainPair : IEquatable<S2SDomainPair>, IEqualityComparer<S2SDomainPair>
    {
        JabberID _localDomainJID;
        JabberID _remoteDomainJID;

        JabberIDDomain _localDomain;
        JabberIDDomain _remoteDomain;

        /// <summary>
        /// Zero means the hash has not been computed yet; a hash that works out to zero is
        /// recomputed on each call.
        /// </summary>
        int _hashcode;

        public S2SDomainPair(JabberID localDomain, JabberID remoteDomain)
        {
            this._localDomainJID = localDomain;
            this._remoteDomainJID = remoteDomain;

            // Only the server part of each JID forms the domain. The stored JIDs keep their user
            // and resource, but equality ignores them.
            this._localDomain = localDomain.ServerJIDDomain;
            this._remoteDomain = remoteDomain.ServerJIDDomain;
        }

        public S2SDomainPair(string localDomain, string remoteDomain)
        {
            this._localDomain = new JabberIDDomain(localDomain);
            this._remoteDomain = new JabberIDDomain(remoteDomain);

            // The domain JIDs have no user and hold only the domain.
            this._localDomainJID = new JabberID(localDomain, string.Empty);
            this._remoteDomainJID = new JabberID(remoteDomain, string.Empty);
        }

        public S2SDomainPair(JabberIDDomain localDomain, JabberIDDomain remoteDomain)
        {
            this._localDomain = localDomain;
            this._remoteDomain = remoteDomain;

            this._localDomainJID = localDomain.CreateJabberID();
            this._remoteDomainJID = remoteDomain.CreateJabberID();
        }

        public JabberIDDomain LocalDomain { get { return this._localDomain; } }
        public JabberIDDomain RemoteDomain { get { return this._remoteDomain; } }

        public string LocalDomainName { get { return this._localDomain == null ? null : this._localDomain.ToString(); } }
        public string RemoteDomainName { get { return this._remoteDomain == null ? null : this._remoteDomain.ToString(); } }

        public JabberID LocalDomainJID { get { return this._localDomainJID; } }
        public JabberID RemoteDomainJID { get { return this._remoteDomainJID; } }

        #region IEquatable implementation
        public bool Equals(S2SDomainPair other)
        {

            // Passes other as x, so a null other gives false.
            return (Equals(other, this));
        }
        #endregion

        #region IEqualityComparer implementation
        public bool Equals(S2SDomainPair x, S2SDomainPair y)
        {
            // Unlike Equals(object), a null domain on x makes the pair unequal even when y's
            // domain is also null.
            return (x == null || y == null) ?
                false :
                ((x.LocalDomain == null ? false : x.LocalDomain.Equals(y.LocalDomain)) &&
                    (x.RemoteDomain == null ? false : x.RemoteDomain.Equals(y.RemoteDomain)));
        }

        public int GetHashCode(S2SDomainPair obj)
        {
            // Delegates to the pair's own cached hash.
            return obj.GetHashCode();
        }
        #endregion



        public override int GetHashCode()
        {
            int hash;
            if (this._hashcode != 0)
                return this._hashcode;
            else
            {
                // Starts from 23 and folds in each non-null domain through Hasher.Add, local
                // first.
                hash = 23;

                if (this._localDomain != null)
                    hash = d.Hasher.Add(this._localDomain, hash);

                if (this._remoteDomain != null)
                    hash = d.Hasher.Add(this._remoteDomain, hash);

                return this._hashcode = hash;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is S2SDomainPair)
            {
                S2SDomainPair other = (S2SDomainPair)obj;

                // Two null domains count as equal here. For example, pairs with the same local
                // domain whose remote domains are both null are equal.
                return (this.LocalDomain == null ?
                    (other.LocalDomain == null ? true : false) :
                    (this.LocalDomain.Equals(other.LocalDomain) ? true : false)) &&
                    ((this.RemoteDomain == null) ?
                    (other.RemoteDomain == null ? true : false) :
                    (this.RemoteDomain.Equals(other.RemoteDomain)) ? true : false);
            }
            // Any object that is not a pair, including null, falls back to reference equality and
            // so gives false.
            return base.Equals(obj);
        }

        public override string ToString()
        {
            // Gives text such as "Local=a.example Remote=b.example".
            return "Local=" + this._localDomain.ToString() + " Remote=" + this._remoteDomain.ToString();
        }
    }
}
