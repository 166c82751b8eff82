/*
 * Wraps one LDAP directory object, named by its DN, with a lazily opened and bound Novell
 * LdapConnection and a PropertyCollection of its attributes. The handler for the collection's
 * LoadProperty event calls RefreshCache for that one name. RefreshCache runs a base-scope search
 * on the DN and fills the collection. The connection is opened and bound on first use of
 * Connection or RefreshCache, or taken over from another entry so that several entries share one
 * socket. Dispose disconnects a still-connected socket and unhooks the collection's event.
 */
using System;
using Raldatro.Trace;
using Novell.Directory.Ldap;

namespace Raldatro.DrareTro.Server.ServerCore.DirectoryServices
{
    [Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Error)]
    public class DirectoryEntry : System.IDisposable
    {
        private DirectoryConnectionOptions _connectionOptions;
        private string _dn;
        private PropertyCollection _properties;
        /// <summary>
        /// Set once a connection has been bound or adopted; RefreshCache tests this flag, not _cnn,
        /// to decide whether to connect.
        /// </summary>
        private volatile bool _connected;
        /// <summary>
        /// Backing field for Connection, whose getter opens and binds when this is null.
        /// </summary>
        private LdapConnection _cnn;


        /// <summary>
        /// Points the entry at the configured root DN; no socket is opened until a property or the
        /// connection is needed.
        /// </summary>
        public DirectoryEntry(DirectoryConnectionOptions connectionOptions)
        {
            Properties = new PropertyCollection();
            Properties.LoadProperty += Properties_LoadProperty;
            Dn = connectionOptions.RootDn;
            ConnectionOptions = connectionOptions;
        }

        public DirectoryEntry(DirectoryConnectionOptions connectionOptions, string dn)
        {
            Properties = new PropertyCollection();
            Properties.LoadProperty += Properties_LoadProperty;
            Dn = dn;
            ConnectionOptions = connectionOptions;
        }

        /// <summary>
        /// Reuses the other entry's connection instead of binding again; reading
        /// connectedEntry.Connection first opens and binds it if it had none. Both entries then
        /// hold the same socket, so disposing either one disconnects it.
        /// </summary>
        public DirectoryEntry(DirectoryEntry connectedEntry, string dn)
        {
            Properties = new PropertyCollection();
            Properties.LoadProperty += Properties_LoadProperty;
            Dn = dn;
            ConnectionOptions = connectedEntry.ConnectionOptions;
            Connection = connectedEntry.Connection;
            _connected = true;
        }

        /// <summary>
        /// Host, port and DN come from the URL; the SSL flag passed here replaces the false set
        /// while parsing.
        /// </summary>
        public DirectoryEntry(string ldapUrl, bool useSsl)
        {
            Properties = new PropertyCollection();
            Properties.LoadProperty += Properties_LoadProperty;
            ParseRawLdapUrl(ldapUrl);
            ConnectionOptions.UseSsl = useSsl;
        }

        
        /// <summary>
        /// After the chained constructor runs, the caller's already filled collection replaces the
        /// fresh one, and the given open connection is adopted, so no bind happens.
        /// </summary>
        internal DirectoryEntry(DirectoryConnectionOptions connectionOptions, string dn,
                PropertyCollection properties, LdapConnection existingConnection)
            : this(connectionOptions, dn)
        {
            Properties = properties;
            Connection = existingConnection;
            _connected = true;
        }

        /// <summary>
        /// Opens a new socket with the options' SSL flag, host and port, then binds with the user
        /// DN and password. SecureSocketLayer is set before Connect, the call that opens the
        /// socket. Any library exception propagates before _connected is set.
        /// </summary>
        private void ConnectAndBind()
        {
            Connection = new LdapConnection();
            Connection.SecureSocketLayer = _connectionOptions.UseSsl;
            Connection.Connect(_connectionOptions.Host, _connectionOptions.Port);
            Connection.Bind(_connectionOptions.UserDn, _connectionOptions.Password);
            _connected = true;
        }

        private void ParseRawLdapUrl(string ldapUrl)
        {
            // The URL's DN serves both as the first argument of the options and as this entry's
            // Dn; the remaining option arguments are fixed values.
            LdapUrl parsedUrl = new LdapUrl(ldapUrl);

            ConnectionOptions = new DirectoryConnectionOptions(parsedUrl.getDN(),
                parsedUrl.Host, parsedUrl.Port, false, true, null, null);
            
            Dn = parsedUrl.getDN();
        }

        /// <summary>
        /// Reading this property can open a socket and bind, so it can throw network or bind
        /// errors.
        /// </summary>
        public LdapConnection Connection
        {
            get
            {
                if (_cnn == null)
                    ConnectAndBind();
                
                return _cnn;
            }

            private set { _cnn = value; }
        }

        public DirectoryConnectionOptions ConnectionOptions
        {
            get { return _connectionOptions; }
            private set { _connectionOptions = value; }
        }

        public string Dn
        {
            get { return _dn; }
            set { _dn = value; }
        }

        /// <summary>
        /// Joins the options' LdapUrl and the DN with a slash: for example, URL U and DN cn=a,o=b
        /// give U/cn=a,o=b.
        /// </summary>
        public string Path
        {
            get { return BuildLdapPath(_connectionOptions, _dn); }
        }

        private static string BuildLdapPath(DirectoryConnectionOptions connectionOptions,
            string dn)
        {
            return connectionOptions.LdapUrl + "/" + dn;
        }

        /// <summary>
        /// Fetches just the requested attribute by passing a one-element array.
        /// </summary>
        void Properties_LoadProperty(string propertyName)
        {
            RefreshCache(new string[] {propertyName});
        }

        /// <summary>
        /// A null list stores every attribute returned by the search with its values.
        /// </summary>
        public void RefreshCache()
        {
            RefreshCache(null);
        }

        public void ClearCache()
        {
            _properties.Clear();
        }

        /// <summary>
        /// Reads the entry with a base-scope search on Dn, filter (objectClass=*), and a null
        /// attribute list. Requested names are matched case-insensitively. Attributes present but
        /// not requested are still stored as name-only Property objects, so they are listed without
        /// values. A requested name that the entry lacks adds nothing.
        /// </summary>
        public void RefreshCache(string[] properties)
        {
            if (!_connected)
                ConnectAndBind();

            LdapSearchResults results = 
                    _cnn.Search(_dn, LdapConnection.SCOPE_BASE, "(objectClass=*)", null, false);
            
            
            try
            {
                // A base-scope search yields at most this one entry; with no result the collection
                // is left unchanged.
                if (results.hasMore())
                {
                    LdapEntry entry = results.next();

                    LdapAttributeSet attributeSet = entry.getAttributeSet();

                    foreach(LdapAttribute attribute in attributeSet)
                    {
                        if (properties == null)
                        {
                            _properties[attribute.Name] = new Property(attribute);
                        }
                        else
                        {
                            bool found = false;

                            string upperAttrName = attribute.Name.ToUpper();

                            foreach (string property in properties)
                            {
                                // Both sides are upper-cased, so a request for 'cn' matches
                                // attribute 'CN'.
                                if (property.ToUpper().Equals(upperAttrName))
                                {
                                    found = true;

                                    _properties[attribute.Name] = new Property(attribute);

                                    break;
                                }
                            }


                            if (!found)
                            {
                                _properties[attribute.Name] = new Property(attribute.Name);
                            }

                        }                        
                    }
                }
            }
            finally
            {
                // Runs even if reading the results throws, ending the outstanding search on the
                // connection.
                _cnn.Abandon(results);   
            }
        }

        /// <summary>
        /// Both indexers read straight through to the property collection.
        /// </summary>
        public Property this[int index]
        {
            get { return _properties[index]; }
            private set { _properties[index] = value; }
        }

        public Property this[string name]
        {
            get { return _properties[name]; }
            private set { _properties[name] = value; }
        }

        public PropertyCollection Properties
        {
            get { return _properties; }
            private set { _properties = value; }
        }


        public void Dispose()
        {
            // Only disconnect if a disconnect wasn't issued
            if (_cnn != null && _cnn.Connected)
                _cnn.Disconnect();
            else if (WTrace.TraceEnabled)
            {
                WTrace.TraceWarning("LDAP", typeof(DirectoryEntry), "Dispose call didn't shutdown socket");
            }

            // Unsubscribes so that the collection no longer calls back into this entry.
            Properties.LoadProperty -= Properties_LoadProperty;
        }
    }
}
