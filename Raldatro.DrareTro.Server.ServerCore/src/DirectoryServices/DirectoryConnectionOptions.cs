/*
 * Holds the settings for an LDAP directory connection and builds LDAP URLs from them. Each
 * property simply reads or writes its own field, and the constructor sets them all at once.
 */
namespace Raldatro.DrareTro.Server.ServerCore.DirectoryServices
{
    public class DirectoryConnectionOptions
    {
        #region Constructor(s)
        public DirectoryConnectionOptions(string rootDn, string host, int port, 
            bool useSsl, bool anonymous, string userDn, string password)
        {
            RootDn = rootDn;
            Host = host;
            Port = port;
            UseSsl = useSsl;
            Anonymous = anonymous;
            UserDn = userDn;
            Password = password;
        }
        #endregion

        #region Private members.
        private string _rootDn;
        private string _host;
        private int _port;
        private bool _useSsl;
        private bool _anonymous;
        private string _userDn;
        private string _password;
        #endregion

        #region Public properties
        public string RootDn
        {
            get { return _rootDn; }
            set { _rootDn = value; }
        }
        
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }
        
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public bool UseSsl
        {
            get { return _useSsl; }
            set { _useSsl = value; }
        }
        
        public bool Anonymous
        {
            get { return _anonymous; }
            set { _anonymous = value; }
        }

        public string UserDn
        {
            get { return _userDn; }
            set { _userDn = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string LdapUrl
        {
            get { return string.Format("LDAP://{0}:{1}", Host, Port); }
        }

        public string LdapUrlWithDn
        {
            get { return string.Format("LDAP://{0}:{1}/{2}", Host, Port, RootDn); }
        }
        #endregion
    }
}
