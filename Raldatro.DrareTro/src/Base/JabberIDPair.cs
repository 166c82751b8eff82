namespace Raldatro.DrareTro.Base {
    /// <summary>
    /// Names the two sides of the pair: Left is the local JID and Right is the remote JID.
    /// </summary>
    public class JabberIDPair : Pair<JabberID> {

        /// <summary>
        /// Initializes a new instance of the <see cref="JabberIDPair"/> class.
        /// </summary>
        /// <param name="localJabberId">The JabberID of the local (this user) JID.</param>
        /// <param name="remoteJabberId">The remote JID.</param>
        public JabberIDPair(JabberID localJabberId, JabberID remoteJabberId) {
            // These assign through the properties, so the values land in Left and Right of the
            // base pair.
            LocalJID = localJabberId;
            RemoteJID = remoteJabberId;
        }

        /// <summary>
        /// Gets or sets the local JID.
        /// </summary>
        /// <value>A JabberID object representing this user.</value>
        public JabberID LocalJID {
            get { return Left; }
            set { Left = value; }        
        }

        /// <summary>
        /// Gets or sets the remote JID.
        /// </summary>
        /// <value>A JabberID object representing the other user.</value>
        public JabberID RemoteJID {
            get { return Right; }
            set { Right = value; }
        }
    }
}
