using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bookmarks
{
    /// <summary>
    /// A room bookmark: name, room JID, nickname, password and auto-join flag.
    /// </summary>
    public class ConferenceItem
    {
        #region Fields
        private bool _autojoin;
        private JabberID _jid;
        private string _name;
        private string _nick;
        private string _password;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Empty constructor
        /// </summary>
        public ConferenceItem()
        {
            // Each constructor sets these defaults first, so unset fields are never null.
            _name = "Default";
            _jid = new JabberID();
            _nick = string.Empty;
            _password = string.Empty;
        }

        /// <summary>
        /// A constructor that allows setting the name and JID
        /// </summary>
        /// <param name="Name">The name of the conference</param>
        /// <param name="JID">The JID of the conference</param>
        public ConferenceItem(string Name, JabberID JID)
        {
            _name = "Default";
            _jid = new JabberID();
            _nick = string.Empty;
            _password = string.Empty;
            // Arguments go through the setters without checks, so a null passed in replaces the
            // default.
            this.Name = Name;
            this.JID = JID;
        }

        /// <summary>
        /// A constructor that allows setting the name, JID and autojoin flag
        /// </summary>
        /// <param name="Name">The name of the conference</param>
        /// <param name="JID">The JID of the conference</param>
        /// <param name="autoJoin">A flag to determine if we should automaticly join the conference</param>
        public ConferenceItem(string Name, JabberID JID, bool autoJoin)
        {
            _name = "Default";
            _jid = new JabberID();
            _nick = string.Empty;
            _password = string.Empty;
            this.Name = Name;
            this.JID = JID;
            AutoJoin = autoJoin;
        }

        /// <summary>
        /// A constructor that allows setting the name, JID, autojoin flag, and nickname
        /// </summary>
        /// <param name="Name">The name of the conference</param>
        /// <param name="JID">The JID of the conference</param>
        /// <param name="autoJoin">A flag to determine if we should automaticly join the conference</param>
        /// <param name="NickName">The nickname to use when joining the conference</param>
        public ConferenceItem(string Name, JabberID JID, bool autoJoin, string NickName)
        {
            _name = "Default";
            _jid = new JabberID();
            _nick = string.Empty;
            _password = string.Empty;
            this.Name = Name;
            this.JID = JID;
            AutoJoin = autoJoin;
            this.NickName = NickName;
        }

        /// <summary>
        /// A constructor that allows setting the name, JID, autojoin flag, nickname, and password
        /// </summary>
        /// <param name="Name">The name of the conference</param>
        /// <param name="JID">The JID of the conference</param>
        /// <param name="autoJoin">A flag to determine if we should automaticly join the conference</param>
        /// <param name="NickName">The nickname to use when joining the conference</param>
        /// <param name="Password">The password of the conference</param>
        public ConferenceItem(string Name, JabberID JID, bool autoJoin, string NickName, string Password)
        {
            _name = "Default";
            _jid = new JabberID();
            _nick = string.Empty;
            _password = string.Empty;
            this.Name = Name;
            this.JID = JID;
            AutoJoin = autoJoin;
            this.NickName = NickName;
            this.Password = Password;
        }
        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Gets/Sets the auto-join, When true the user will automatically join conferences for them.
        /// </summary>
        public bool AutoJoin
        {
            get { return _autojoin; }
            set { _autojoin = value; }
        }

        /// <summary>
        /// Gets/Sets the JID of the conference
        /// </summary>
        public JabberID JID
        {
            get { return _jid; }
            set { _jid = value; }
        }
        
        /// <summary>
        /// Gets/Sets the name of the conference
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets/Sets the nick name of the user for the conference
        /// </summary>
        public string NickName
        {
            get { return _nick; }
            set { _nick = value; }
        }

        /// <summary>
        /// Gets/Sets the password used to log into the conference
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        #endregion Public Properties
    }
}
