using System;
using System.Diagnostics;
using Raldatro.Trace;
using Raldatro.CoreLib.StringPrep;

namespace Raldatro.DrareTro.Base {
	/// <summary>
	/// Combines multiple parts into a single JabberID field
	/// </summary>
	/// <remarks>
	/// JabberID Format: [User@]Server[/Resource]
	/// jabberid     = [ node "@" ] domain [ "/" resource ]
	/// lname        = 1*( DIGIT / HEXDIG / "-" / "." / "=" / "[" / "]" / "\" / "_" / "`" / "~" )
	/// domain       = (fqdn / literal)
	/// fqdn         = (sub-domain 1*("." sub-domain))
	/// literal      = IP-address / ipv6-address / general-literal
	/// sub-domain   = (alphanum / "-") *63(alphanum / "-")
	/// 		; Initial subdomain of "node" is <= 15 bytes.
	/// alphanum     = (ALPHA / DIGIT)
	/// resource     = 1*(nonspecials / escape)
	/// escape       = "\" 2unspecial
	/// 		; can represent any non-special
	/// unspecial    = DIGIT / ALPHA
	/// nonspecials  = node / "@" / "/" / ":" / SPACE / "~" / "&" / "%" 
	/// 	       / "|" / "+" / "=" / "{" / "}" / "\" / "?" / "'" / "!"  
	/// alphanum     = (ALPHA / DIGIT)
	/// IP-address   = "[" (IPv4address / IPv6address) "]"
	/// IPv4address  = 1*3DIGIT 3("." 1*3DIGIT)
	/// IPv6address  = 0*7(hexpart ":") [hexpart] [":" IPv4address]
	/// hexpart      = hexseq / (hexseq "::" [hexseq]) / ("::" [hexseq])
	/// hexseq       = hex4 *(":" hex4)
	/// hex4         = 1*4HEXDIG
	/// general-literal = ALPHA ALPHA *2ALPHA ":" dcontent
	/// dcontent        = 1*(%x21-5a / %x5c-7e)
	/// <br></br>
	/// <br></br>
	/// </remarks>
	/// <example>
	/// Creating a default instance of class JabberID and setting the properties manually.
	/// <code>
	/// JabberID myDefaultJabberID = new JabberID();
	/// myDefaultJabberID.UserName = "someuser";
	/// myDefaultJabberID.Server = "chat.example";
	/// myDefaultJabberID.Resource = "home";
	/// </code>
	///
	/// Creating an instance of class JabberID using the constructor that accepts the complete string representation for a jabber address.
	/// <code>
	/// JabberID myDefaultJabberID = new JabberID("someuser@chat.example");
	/// MessageBox.Show(myDefaultJabberID.UserName);
	/// MessageBox.Show(myDefaultJabberID.Server);
	/// </code>
	///	</example>
	[Serializable]
	public class JabberID : System.ICloneable, System.IComparable, System.IComparable<JabberID>, System.IComparable<string>, IEquatable<JabberID>
	{
		#region Enumerations
		/// <summary>
		/// Selects whether Equals also compares the resource.
		/// </summary>
		public enum JabberIDCompareEnum
		{
			JabberIDCompareWithResource,
			JabberIDCompareNoResource
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Class default constructor.
		/// </summary>
		[DebuggerStepThrough]
		public JabberID()
		{
			_UserName = string.Empty;
			_Resource = string.Empty;
			_cachedFullJID = string.Empty;
			_cachedJIDNoResource = string.Empty;
			_cachedJIDWithResource = string.Empty;
		}

		/// <summary>
		/// Class construction from a raw JabberID in form of a string; 
		/// e.g. "someuser@chat.example/User Presence Window"
		/// (note the lack of an outer @ symbol in the resource)
		/// </summary>
		/// <param name="RawID">Raw string containing a JabberID.</param>
		[DebuggerStepThrough]
		public JabberID(string RawID)
		{
			_UserName = string.Empty;
			_Resource = string.Empty;
			_cachedFullJID = string.Empty;
			_cachedJIDNoResource = string.Empty;
			_cachedJIDWithResource = string.Empty;

			if (RawID == null)
				throw new System.ArgumentNullException();

			FullJabberID = RawID;
		}

        /// <summary>
        /// Passing false skips stringprep, and each part is only lowercased.
        /// </summary>
        internal JabberID(string rawID, bool skipStringPrep)
        {
			_UserName = string.Empty;
			_Resource = string.Empty;
			_cachedFullJID = string.Empty;
			_cachedJIDNoResource = string.Empty;
			_cachedJIDWithResource = string.Empty;

			if (rawID == null)
				throw new System.ArgumentNullException();

			ParseStringtoJID(rawID, skipStringPrep);
        }

		/// <summary>
		/// Class construction from a JabberID and resource.  JabberID is expected to be in "user@server" or "server" form.
		/// </summary>
		/// <param name="JID">JabberID to parse for UserName and server.</param>
		/// <param name="ActiveResource">JabberID resource.</param>
		[DebuggerStepThrough]
		public JabberID(string JID, string ActiveResource)
		{
			_UserName = string.Empty;
			_Resource = string.Empty;
			_cachedFullJID = string.Empty;
			_cachedJIDNoResource = string.Empty;
			_cachedJIDWithResource = string.Empty;

			if (JID == null)
				throw new System.ArgumentNullException();

			if (ActiveResource == null)
				throw new System.ArgumentNullException();

			// Splits at the first "@"; the resource is taken whole from ActiveResource, so "/" in
			// JID is not split off.
			int atoffset = JID.IndexOf("@");
			if (atoffset == -1)
			{
				Server = JID;
			}
			else
			{
				UserName = JID.Substring(0, atoffset);
				Server = JID.Substring(atoffset + 1);
			}

			Resource = ActiveResource;
		}

		/// <summary>
		/// Class construction from a username, server and resource.
		/// </summary>
		/// <param name="User"></param>
		/// <param name="aServer"></param>
		/// <param name="ActiveResource"></param>
		[DebuggerStepThrough]
		public JabberID(string User, string aServer, string ActiveResource)
		{
			_UserName = string.Empty;
			_Resource = string.Empty;
			_cachedFullJID = string.Empty;
			_cachedJIDNoResource = string.Empty;
			_cachedJIDWithResource = string.Empty;

			if (User == null)
				throw new System.ArgumentNullException();

			if (aServer == null)
				throw new System.ArgumentNullException();

			if (ActiveResource == null)
				throw new System.ArgumentNullException();

			// Each setter runs stringprep and clears the cache; UserName throws
			// InvalidUserIDException when it fails validation.
			Server = aServer;
			UserName = User;
			Resource = ActiveResource;
		}

		/// <summary>
		/// Class construction from a username, server (with optional stringprep) and resource.
		/// </summary>
		/// <param name="User"></param>
		/// <param name="aServer"></param>
		/// <param name="ActiveResource"></param>
		[DebuggerStepThrough]
		public JabberID(string User, string aServer, string ActiveResource, bool doStringprepOnServer)
		{
			_UserName = string.Empty;
			_Resource = string.Empty;
			_cachedFullJID = string.Empty;
			_cachedJIDNoResource = string.Empty;
			_cachedJIDWithResource = string.Empty;

			if (User == null)
				throw new System.ArgumentNullException();

			if (aServer == null)
				throw new System.ArgumentNullException();

			if (ActiveResource == null)
				throw new System.ArgumentNullException();

			SetServer(aServer, doStringprepOnServer);
			UserName = User;
			Resource = ActiveResource;
		}
		#endregion

		#region Methods

		[DebuggerStepThrough]
		public static void AssertNotEmpty(JabberID JID)
        {
            if (JID == null)
            {
                throw new ArgumentNullException("JID");
            }
            if (JID.IsEmpty)
            {
                throw new ArgumentException("JID");
            }
		}

		/// <summary>
		/// Null raises ArgumentNullException; a JID with no user, server or resource raises
		/// ArgumentException.
		/// </summary>
		public static void AssertNotEmpty(JabberID JID, string argumentNamestring)
		{
			if (JID == null)
			{
				throw new ArgumentNullException(argumentNamestring);
			}
			if (JID.IsEmpty)
			{
				throw new ArgumentException(argumentNamestring);
			}
		}

		/// <summary>
		/// Creates a string version for quick lookups.
		/// </summary>
		private void BuildCache()
		{

			//Handle Instance where server is blank
            if (string.IsNullOrEmpty(Server))
            {
				_cachedJIDNoResource = UserName;
			}
				//Handle Instance where user is blank
            else if (string.IsNullOrEmpty(UserName))
			{
				_cachedJIDNoResource = Server;
			}
			else //Handles the complete case
			{
				_cachedJIDNoResource = UserName + ("@") + Server;
			}

            if (string.IsNullOrEmpty(Resource))
            {
                _cachedJIDWithResource = _cachedJIDNoResource;
                _cachedFullJID = _cachedJIDNoResource;
            }
            else
            {
                _cachedJIDWithResource = _cachedJIDNoResource + ("/") + Resource;
                _cachedFullJID = _cachedJIDWithResource;
            }

			// The cache stays valid until a setter clears the flag.
			_cacheValid = true;
		}

		/// <summary>
		/// Provides a copy of this object
		/// </summary>
		/// <returns>Copy of this object</returns>
		[DebuggerStepThrough]
		public object Clone() 
		{
			var jid = new JabberID();
			jid._UserName = string.Copy(_UserName);
			jid._Resource = string.Copy(_Resource);
			jid._serverJabberIdDomain = (_serverJabberIdDomain == null) ? null : _serverJabberIdDomain.CloneAsJabberIDDomain();

			// Cached strings are copied only when valid; otherwise the copy rebuilds them on first
			// use.
			if (_cacheValid)
			{
				jid._cacheValid = true;
				jid._cachedFullJID = string.Copy(_cachedFullJID);
				jid._cachedJIDNoResource = string.Copy(_cachedJIDNoResource);
				jid._cachedJIDWithResource = string.Copy(_cachedJIDWithResource);
			}

			return jid;
		}

		/// <summary>
		/// Provides a copy of this object
		/// </summary>
		/// <returns>Copy of this object</returns>
		[DebuggerStepThrough]
		public JabberID CloneAsJID() 
		{
			return (JabberID)Clone();
		}

	    public int CompareTo(JabberID other)
        {
	        // Ordinal-culture string comparison of full forms with case; a null other throws.
	        return ToString().CompareTo(other.ToString());
        }
		
	    public int CompareTo(object obj)
	    {
            if (obj is string) 
            {
                return CompareTo(obj as string);
            }
            if (obj is JabberID)
            {
                return CompareTo(obj as JabberID);
            }
            // Only strings and JabberIDs can be compared.
            throw new NotSupportedException();
	    }
            
	    public int CompareTo(string other)
        {
	        return ToString().CompareTo(other);
        }
        
        [DebuggerStepThrough]
		public bool Equals(JabberID JabberIDInQuestion)
		{
			return Equals(JabberIDInQuestion, JabberIDCompareEnum.JabberIDCompareWithResource);
		}

		/// <summary>
		/// Compares two JID's to determine if they are equal.
		/// </summary>
		/// <param name="JabberIDInQuestion"></param>
		/// <param name="CompareMethod"></param>
		/// <returns>True if they are equal, else False;</returns>
		[DebuggerStepThrough]
		public bool Equals(JabberID JabberIDInQuestion, JabberIDCompareEnum CompareMethod)
		{
			// User and resource are compared without case; servers with JabberIDDomain's ==, by name
			// without case. A null argument throws.
			switch (CompareMethod)
			{
				case JabberIDCompareEnum.JabberIDCompareNoResource:
                    return (_UserName.ToLower() == JabberIDInQuestion._UserName.ToLower() &&
                        this._serverJabberIdDomain == JabberIDInQuestion._serverJabberIdDomain);

				case JabberIDCompareEnum.JabberIDCompareWithResource:
                    return (_UserName.ToLower() == JabberIDInQuestion._UserName.ToLower() &&
                        _Resource.ToLower() == JabberIDInQuestion._Resource.ToLower() &&
                        this._serverJabberIdDomain == JabberIDInQuestion._serverJabberIdDomain);

				default:
					return false;
			}
		}

		/// <summary>
		/// Escape node for use in sending messages to JID
		/// </summary>
		/// <param name="node">Non-escaped node for JabberID</param>
		/// <returns>Excape node for use in sending messages to JID</returns>
		/// <returns></returns>
		public static string EscapeNode (string node)
		{
			// turn the special characters in the node specification
			// into an escaped form
			// http://www.jabber.org/jeps/jep-0106.html
			node = node.Replace(@"\", @"\5c");
			node = node.Replace(@" ", @"\20");
			node = node.Replace("\"", @"\22");
			node = node.Replace("&", @"\26");
			node = node.Replace(@"'", @"\27");
			node = node.Replace(@"/", @"\2f");
			node = node.Replace(@":", @"\3a");
			node = node.Replace(@"<", @"\3c");
			node = node.Replace(@">", @"\3e");
			node = node.Replace(@"@", @"\40");
			return node;
		}


	    public override int GetHashCode()
	    {
            // Lowercased to agree with the case-insensitive Equals.
            return FullJabberID.ToLower().GetHashCode();
	    }
                
		[DebuggerStepThrough]
		public bool IsBareJID()
		{
			return ((UserName.Length != 0) && (Server.Length != 0) && (Resource.Length == 0));
		}

		[DebuggerStepThrough]
		public bool IsFullJID()
		{
			return ((UserName.Length != 0) && (Server.Length != 0) && (Resource.Length != 0));
		}

		[DebuggerStepThrough]
		public bool IsServerJID()
		{
			// A server JID may still carry a resource.
			return ((Server.Length != 0) && (UserName.Length == 0));
		}
		#endregion

		#region Static Methods

		[DebuggerStepThrough]
		public static string NormalizeDomain(string domain)
		{
			if (_enableStringPrep)
			{
				return NamePrep.Prepare(domain);
			}
			return domain;
		}

		[DebuggerStepThrough]
		public static string NormalizeNode(string node)
		{
			if (_enableStringPrep)
			{
				return NodePrep.Prepare(node);
			}
			return node;
		}

		[DebuggerStepThrough]
		public static string NormalizeResource(string resource)
		{
			if (_enableStringPrep)
			{
				return ResourcePrep.Prepare(resource);
			}
			return resource;
		}

		[DebuggerStepThrough]
		public static JabberID Parse(string rawJabberID)
		{
			// Parse applies stringprep and throws on a null or invalid user name.
			return Parse(rawJabberID, false);
		}

		/// <summary>
		/// Parses a raw JabberID into its associated componenet parts
		/// </summary>
		/// <param name="rawJabberID">Raw JabberID in string format.</param>
		/// <param name="doStrictValidation">Not used.</param>
		/// <returns>Parsed JabberID</returns>
		[DebuggerStepThrough]
		public static JabberID Parse(string rawJabberID, bool doStrictValidation)
		{
			return new JabberID(rawJabberID);
		}

        /// <summary>
        /// Uses the internal constructor with false, so parts are only lowercased.
        /// </summary>
        public static JabberID ParseNoStringPrep(string rawJabberID)
        {
            return new JabberID(rawJabberID, false);
        }

		/// <summary>
		/// Parse a JabberID into its various component parts.
		/// </summary>
		/// <param name="value"></param>
		private void ParseStringtoJID(string value, bool doStringprep)
		{
			_cacheValid = false;

			// The user name is the text before the first "@" ahead of the first "/". Example: "a@b/r" gives user "a",
			// server "b", resource "r".
			int resourceOffset = value.IndexOf("/");
			int position = (resourceOffset > -1) ? value.IndexOf("@", 0, resourceOffset) : value.IndexOf("@");

			if (position > -1)
				SetUserName(value.Substring(0, position), doStringprep);
			else
				_UserName = string.Empty;

			// An "@" after the first "/" belongs to the resource.

			if (resourceOffset > -1)
			{
				SetResource(value.Substring(resourceOffset + 1), doStringprep);

				if (position > -1)
				{
					SetServer(value.Substring(position + 1, resourceOffset - position - 1), doStringprep);
				}
				else
				{
					SetServer(value.Substring(0, resourceOffset), doStringprep);
				}
			}
			else
			{
				SetResource(string.Empty, doStringprep);
                if (position > -1)
                {
				    SetServer(value.Substring(position + 1), doStringprep);
                }
                else
                {
                    SetServer(value, doStringprep);
                }
			}
		}

		/// <summary>
		/// Sets the resource following a resourceprep algorithm.
		/// </summary>
		/// <param name="resource"></param>
		private void SetResource(string resource, bool doStringprep)
		{
			if (resource == null)
				throw new ArgumentNullException();

			_cacheValid = false;

			if (doStringprep)
			{
				_Resource = NormalizeResource(resource);
			}
			else
			{
				// Without stringprep the resource is still lowercased.
				_Resource = resource.ToLower();
			}
		}

		private void SetServer(string value, bool doStringprep)
		{
			if (value == null)
				throw new ArgumentNullException();

			_cacheValid = false;

            if (doStringprep)
            {
                string normalizedDomainName = NormalizeDomain(value);

                // An empty server after preparation is stored as null, and Server then reads as
                // empty.
                if (string.IsNullOrEmpty(normalizedDomainName))
                {
                    _serverJabberIdDomain = null;
                }
                else
                {
                    _serverJabberIdDomain = new JabberIDDomain(normalizedDomainName);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(value))
                {
                    _serverJabberIdDomain = null;
                }
                else
                {
                    _serverJabberIdDomain = new JabberIDDomain(value.ToLower());
                }
            }
		}

		/// <summary>
		/// Sets the user name leveraging the "nodeprep" prepping algorithm as per IETF standards.
		/// </summary>
		/// <param name="value"></param>
		private void SetUserName(string value, bool doStringprep)
		{
			if (value == null)
				throw new ArgumentNullException();

            // Validation runs even when stringprep is off, using the global setting.
            if (!ValidateUserText(value))
            {
                throw new InvalidUserIDException(value);
            }

			//Prep the UserName according to "nodeprep"

			_cacheValid = false;

			if (doStringprep)
				_UserName = NormalizeNode(value);
			else
				_UserName = value.ToLower();

		}

		[DebuggerStepThrough]
		public string ToBareString()
		{
			if (_cacheValid == false)
				BuildCache();

			return _cachedJIDNoResource;
		}

		[DebuggerStepThrough]
		public override string ToString()
		{
			return FullJabberID;
		}

		/// <summary>
		/// Attempts to parse a string into a jabber JID.  If any error is encountered, the output jid is set to JabberID.Empty.
		/// </summary>
		/// <param name="rawJabberID">The string to be parsed.</param>
		/// <param name="jid">The JID if the parse was successful, otherwise JabberID.Empty.</param>
		/// <returns>true if the string was parsed into a proper JID, otherwise false.</returns>
		[DebuggerStepThrough]
		public static bool TryParse(string rawJabberID, out JabberID jid)
		{
			try
			{
				jid = Parse(rawJabberID, false);
				return true;
			}
			catch
			{
				// Empty returns a new instance each call, so the out value can be changed safely.
				jid = JabberID.Empty;
				return false;
			}
		}

		/// <summary>
		/// Convert escaped node to unescaped form
		/// </summary>
		/// <param name="node">Raw escaped node for JabberID</param>
		/// <returns>Unescaped node for JabberID</returns>
		public static string UnescapeNode (string node)
		{
			// The backslash is restored last, so a sequence such as "\5c20" becomes "\20" rather
			// than a space.
			node = node.Replace(@"\20", @" ");
			node = node.Replace(@"\22", "\"");
			node = node.Replace(@"\26", "&");
			node = node.Replace(@"\27", @"'");
			node = node.Replace(@"\2f", @"/");
			node = node.Replace(@"\3a", @":");
			node = node.Replace(@"\3c", @"<");
			node = node.Replace(@"\3e", @">");
			node = node.Replace(@"\40", @"@");
			node = node.Replace(@"\5c", @"\");
			return node;
		}

		/// <summary>
		/// Validates a server name to ensure it adheres to the domain's stringprep prepping algorythm.
		/// </summary>
		/// <param name="server"></param>
		/// <returns></returns>
		public static bool ValidateServerText(string server)
		{
			//Prep the Server according to "Nameprep" algorithm.
			if (server == null)
			{
				return false;
			}
			
			// When stringprep is disabled, any non-null text is accepted.
			if (_enableStringPrep)
			{
				try
				{
					NamePrep.Prepare(server);
					return true;
				}
				catch (StringPrepException)
				{
					return false;
				}
			}

            return true;
		}

		/// <summary>
		/// Validates a username to ensure it adheres to the domain's stringprep prepping algorythm.
		/// </summary>
		/// <param name="user"></param>
		/// <returns></returns>
		public static bool ValidateUserText(string user)
		{
			if (user == null)
			{
				return false;
			}

			//Prep the UserName according to "nodeprep"
			if (_enableStringPrep)
			{
				try
				{
					NodePrep.Prepare(user);
					return true;
				}
				catch (StringPrepException)
				{
					return false;
				}
			}

            return true;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Returns a bare JID; i.e..  UserName@Domain
		/// </summary>
		public JabberID BareJID
		{
			[DebuggerStepThrough]
			get
			{
				if (IsBareJID())
				{
					// Returns this instance rather than a copy, so changes made through it affect
					// the original.
					return this;
				}

				var jid = new JabberID();

				if (_serverJabberIdDomain == null)
				{
					jid._serverJabberIdDomain = null;
				}
				else
				{
					jid._serverJabberIdDomain = new JabberIDDomain(string.Copy(_serverJabberIdDomain.DomainName));
				}

				jid._Resource = string.Empty;
                jid._UserName = string.Copy(_UserName);

				if (_cacheValid)
				{
					jid._cacheValid = true;
					// All three cached forms become the bare string because the copy has no
					// resource.
					jid._cachedFullJID = string.Copy(_cachedJIDNoResource);
					jid._cachedJIDNoResource = string.Copy(_cachedJIDNoResource);
					jid._cachedJIDWithResource = string.Copy(_cachedJIDNoResource);
				}

				return jid;
			}
		}

		public static JabberID Empty
        {
            get
            {
                return new JabberID();
            }
        }

        /// <summary>
        /// Static and shared by every instance; off until set, because the field defaults to false.
        /// </summary>
        public static bool EnableStringPrep
        {
            [DebuggerStepThrough]
            get
            {
                return _enableStringPrep;
            }
            [DebuggerStepThrough]
            set
            {
                _enableStringPrep = value;
            }
        }

		/// <summary>
		/// Returns or sets the full JID string; i.e. [user@]server[/resource].
		/// </summary>
		/// <remarks>When setting the FullJabberID, the class will attempt to stringprep the string and the user and server sections separately.  In previous
		/// versions of DrareTro, the stringprep algorithm was causing excessively slow performance.  StringPrep has been optimized, but DrareTro now leverages
		/// the server authentication and SSL/TLS security as a first line of defense against tampering.  If the server does not handle this, the client may 
		/// see failures, but stringprep is enabled by default for both client->server and server->server authentication.  For live chat purposes, aka client->server,
		/// ensuring that the JIDs don't have odd characters is optional, but JEP-0029 does recommend doing so.</remarks>
		public string FullJabberID
		{
			[DebuggerStepThrough]
			get
			{
				if (_cacheValid == false)
					BuildCache();

				return _cachedFullJID;
			}
			[DebuggerStepThrough]
			set
			{
				// The setter always applies stringprep, and a value without "@" clears the user
				// name.
				ParseStringtoJID(value, true);
			}
		}

		/// <summary>
		/// True if user name is set.
		/// </summary>
		public bool HasNode //Returns True if UserName is not Empty.
		{
			[DebuggerStepThrough]
			get
			{
                return _UserName.Length > 0;
			}
		}

		/// <summary>
		/// True if resource name is set.
		/// </summary>
		public bool HasResource	//Returns True is resource is not Empty
		{
			[DebuggerStepThrough]
			get
			{
                return _Resource.Length > 0;
			}
		}

		/// <summary>
		/// True if User, Server and Resource are all 'Empty'.
		/// </summary>
		public bool IsEmpty
		{
			[DebuggerStepThrough]
			get
			{
                // A server domain that exists but reports itself empty also counts as empty.
                return (UserName.Length == 0 && (this._serverJabberIdDomain == null || this._serverJabberIdDomain.IsEmpty) && Resource.Length == 0);
			}

		}

		/// <summary>
		/// Returns a string representation of this JID without the resource string.  A shortcut for jid.BareJID.FullJabberID.
		/// </summary>
		public string JabberIDNoResource
		{
			[DebuggerStepThrough]
			get
			{
				if (_cacheValid == false)
				{
                    BuildCache();
				}

				return _cachedJIDNoResource;
			}
		}

		/// <summary>
		/// Returns a string representation of this JID with the resource string.  A shortcut for jid.FullJabberID.
		/// </summary>
		public string JabberIDWithResource
		{
			[DebuggerStepThrough]
			get
			{
				if (_cacheValid == false)
				{
                    BuildCache();
				}

				return _cachedJIDWithResource;
			}
		}

		/// <summary>
		/// Gets or sets the resource section of the JID.
		/// </summary>
		/// <remarks><para>The strings to and from the resource go through a stringprep process to scrub out messy characters.</para>
		/// <para>In previous versions of DrareTro, the stringprep algorithm was causing excessively slow performance.  
		/// StringPrep has been optimized, but DrareTro now leverages
		/// the server authentication and SSL/TLS security as a first line of defense against tampering.  If the server 
		/// does not handle this, the client may see failures, but stringprep is enabled by default; 
		/// however, the PresenceStringPrepSupport option defaults to false</para></remarks>
		public string Resource
		{
			[DebuggerStepThrough]
			get
			{
				return _Resource;
			}

			[DebuggerStepThrough]
			set
			{
				SetResource(value, true);
			}
		}

		/// <summary>
		/// Gets or sets the server section of the JID.  For JID's of the form "user@domain", this method gets or sets the "domain".
		/// </summary>
		/// <remarks>In previous versions of DrareTro, the stringprep algorithm was causing excessively slow performance.  
		/// StringPrep has been optimized, but DrareTro now leverages
		/// the server authentication and SSL/TLS security as a first line of defense against tampering.  If the server 
		/// does not handle this, the client may see failures, but stringprep is enabled by default in the client to 
		/// server comnnection path.</remarks>
		public string Server
		{
			[DebuggerStepThrough]
			get
			{
				if (_serverJabberIdDomain != null)
				{
					return _serverJabberIdDomain.DomainName;
				}
				
                return string.Empty;
			}
			[DebuggerStepThrough]
			set
			{
				SetServer(value, true); //See Note on Stringprep.
			}
		}

		/// <summary>
		/// Provides a new JID using rhs's domain and resource, but no username.
		/// </summary>
		/// <value></value>
		public JabberID ServerJID
		{
			[DebuggerStepThrough]
			get
			{
				if (IsServerJID())
				{
					// Returns this instance when there is no user name, even if it has a resource.
					return this;
				}

				var jid = new JabberID();
                string servername = _serverJabberIdDomain == null ? string.Empty : string.Copy(_serverJabberIdDomain.DomainName);

                if (string.IsNullOrEmpty(servername))
                {
                    jid._serverJabberIdDomain = null;
                }
                else
                {
                    jid._serverJabberIdDomain = new JabberIDDomain(servername);
                }

				if (_cacheValid)
				{
					jid._cacheValid = true;
					// The cached strings are set only when this instance's cache is valid;
					// otherwise the copy rebuilds them itself.
					jid._cachedFullJID = servername;
					jid._cachedJIDNoResource = servername;
					jid._cachedJIDWithResource = servername;
				}
				return jid;
			}
		}

		public JabberIDDomain ServerJIDDomain
		{
			[DebuggerStepThrough]
			get
			{
				return _serverJabberIdDomain;
			}
		}

		/// <summary>
		/// Gets or sets the UserName portion of the JID.
		/// </summary>
		/// <remarks>In previous versions of DrareTro, the stringprep algorithm was causing excessively slow performance.  
		/// StringPrep has been optimized, but DrareTro now leverages
		/// the server authentication and SSL/TLS security as a first line of defense against tampering.  If the server 
		/// does not handle this, the client may see failures, but stringprep is enabled by default in the client to 
		/// server comnnection path.</remarks>
		public string UserName
		{
			[DebuggerStepThrough]
			get
			{
				return _UserName;
			}

			[DebuggerStepThrough]
			set
			{
				SetUserName(value, true);
			}
		}
		#endregion

		#region Fields

		private static bool _enableStringPrep;

		private JabberIDDomain _serverJabberIdDomain;

		private string _Resource;
		private string _UserName;

		private string _cachedFullJID;
		private string _cachedJIDNoResource;
		private string _cachedJIDWithResource;
		private bool _cacheValid;
		#endregion
	}
}
