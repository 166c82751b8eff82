using System;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Specifically represents a domain portion of a JID.  A full domain name
	/// <i>may</i> be empty, or represent an entire JID (server portion only).
	/// </summary>
	public class JabberIDDomain :
		ICloneable, IComparable, IComparable<JabberIDDomain>, IComparable<string>, IEquatable<JabberIDDomain>,
		IEquatable<JabberID>
		
	{
		#region Class Constructors

		/// <summary>
		/// Construct a new domain instance from a server only JID.
		/// </summary>
		/// <param name= "jid"> Must be a server only JID with no resource or user portion.</param>
		public JabberIDDomain( JabberID jid)
		{
			// Assigned before the checks because the field is readonly and must be set on every
			// path.
			_domainName = string.Empty;
			if ( jid == null )
				throw new ArgumentNullException( "jid");

			if ( !jid.IsServerJID() )
				throw new ArgumentException( "Only A server JID may be used for construction");

			// Interned so equal domain strings share one instance; a server JID is required, and
			// others throw.
			_domainName = string.Intern( jid.Server );

		}

		/// <summary>
		/// Construct a new domain instance from an existing one, essentially
		/// a copy constructor.
		/// </summary>
		/// <param name="jid">Instance to copy from.</param>
		public JabberIDDomain( JabberIDDomain jid)
		{
			_domainName = string.Empty;
			if ( jid == null )
				throw new ArgumentNullException( "jid");

			// Copies the name as stored, without normalizing it again.
			_domainName = string.Intern( jid.DomainName );
		}

		/// <summary>
		/// Construct from a domain name.
		/// </summary>
		/// <param name="domain">Name of the domain.</param>
		public JabberIDDomain( string domain)
		{
			_domainName = string.Empty;
			if ( domain == null )
				throw new ArgumentNullException( "domain");

			// Empty is rejected here, so IsEmpty can only be true on instances built another way.
			if ( 0 == domain.Length )
				throw new ArgumentException( 
					"domain cannot be an empty string");

			// Normalized before interning, so different spellings of one domain store the same
			// string.
			_domainName = string.Intern( JabberID.NormalizeDomain( domain ));
		}

		#endregion Class Constructors

		#region Basic Utility Methods

		/// <summary>
		/// Utility method that checks to see if a JID domain is empty, and throws
		/// an exception if it is.  Assumes 'JIDDomain' as the argument name for the exception.
		/// </summary>
		/// <param name="JIDDomain">Argument to be tested.</param>
		public static void AssertNotEmpty( JabberIDDomain JIDDomain )
		{
			AssertNotEmpty( JIDDomain, "JIDDomain");
		}

		/// <summary>
		/// Utility method that checks to see if a JID domain is empty, and throws
		/// an exception if it is.  Allows you to specify the argument name for the 
		/// exception.
		/// </summary>
		/// <param name="JIDDomain">Argument to be tested</param>
		/// <param name="argumentNameString">Name of the argument.</param>
		public static void AssertNotEmpty( JabberIDDomain JIDDomain,
			string argumentNameString)
		{
			if ( JIDDomain == null )
				throw new ArgumentNullException( argumentNameString );

			// Thrown with the argument name as the message, which separates it from the null case
			// above.
			if ( JIDDomain.IsEmpty )
				throw new ArgumentException( argumentNameString );
		}

		#endregion

		#region IClonable, IComparable, IEquatable Interface implementations

		/// <summary>
		/// <see cref="ICloneable.Clone"/>
		/// </summary>
		public object Clone()
		{
			return new JabberIDDomain( this);
		}

		public JabberIDDomain CloneAsJabberIDDomain()
		{
			return Clone() as JabberIDDomain;
		}

		/// <summary>
		/// <see cref="IComparable{T}.CompareTo( T)"/>.
		/// </summary>
		public Int32 CompareTo( JabberID other )
		{
			// Any JID with a user or resource sorts after this domain, whatever its server.
			if ( !other.IsServerJID() )
				return 1;

			// The operands are reversed compared with the other overloads: this orders the JID
			// against the domain, so the sign is inverted.
			return other.Server.ToLower().CompareTo( DomainName.ToLower() );
		}

		/// <summary>
		/// <see cref="IComparable{T}.CompareTo( T)"/>.
		/// </summary>
		public Int32 CompareTo( JabberIDDomain other )
		{
			return DomainName.ToLower().CompareTo( other.DomainName.ToLower() );
		}


		/// <summary>
		/// <see cref="IComparable.CompareTo( object)"/>.
		/// </summary>
		public Int32 CompareTo( object obj )
		{
			if ( obj is string )
				return CompareTo( obj as string);
			if ( obj is JabberIDDomain)
				return CompareTo( obj as JabberIDDomain);
			if ( obj is JabberID )
				return CompareTo( obj as JabberID );

			// Types other than string, domain or JID cannot be compared, and throw.
			throw new NotSupportedException();
		}

		/// <summary>
		/// <see cref="IComparable{T}.CompareTo( T)"/>.
		/// </summary>
		public Int32 CompareTo( string other )
		{
			// A null other throws NullReferenceException rather than sorting first.
			return DomainName.ToLower().CompareTo( other.ToLower() );
		}

		/// <summary>
		/// Creates a new JID instance completely using the Domain portion of this
		/// jid without resource or user (the server portion will be the same as the
		/// domain).
		/// </summary>
		/// <returns> New JID instance.</returns>
		public JabberID CreateJabberID()
		{
			return new JabberID( DomainName, true);
		}

		/// <summary>
		/// <see cref="IEquatable{T}.Equals( T)"/>
		/// </summary>
		/// <param name="target">JID to match.</param>
		/// <returns>True if it matches; otherwise, False.</returns>
		public bool Equals( JabberID target)
		{
			// Only server JIDs can be equal to a domain; a JID with a user or resource never is.
			if ( !target.IsServerJID() )
				return false;

			return DomainName.ToLower().Equals( target.Server.ToLower() );
		}

		/// <summary>
		/// <see cref="IEquatable{T}.Equals( T)"/>
		/// </summary>
		/// <param name="target">JID to match.</param>
		/// <returns>True if it matches; otherwise, False.</returns>
		public bool Equals( JabberIDDomain target)
		{
			return DomainName.ToLower().Equals( target.DomainName.ToLower() );
		}

		/// <summary>
		/// Domains are equal by name, without case; JabberID compares its servers with this operator.
		/// </summary>
		public static bool operator ==( JabberIDDomain a, JabberIDDomain b)
		{
			return ReferenceEquals( a, b) || ( !ReferenceEquals( a, null) && !ReferenceEquals( b, null) && a.Equals( b));
		}

		public static bool operator !=( JabberIDDomain a, JabberIDDomain b)
		{
			return !( a == b);
		}

		/// <summary>
		/// Defined to facilitate the use of Domains as hash table keys.
		/// </summary>
		public override Int32 GetHashCode()
		{
			// Lowercased to agree with the case-insensitive Equals; otherwise equal domains could
			// hash differently.
			return DomainName.ToLower().GetHashCode();
		}

		/// <summary>
		/// <see cref="object.Equals( object)"/>
		/// </summary>
		/// <param name="obj">Object to match.</param>
		/// <returns>True if it is a domain with the same name; otherwise, False.</returns>
		public override bool Equals( object obj )
		{
			JabberIDDomain other = obj as JabberIDDomain;
			if ( other == null )
				return false;

			return Equals( other );
		}

		#endregion

		#region Utility Methods

		public JabberIDDomain NewSubDomain( string subDomain)
		{
			if ( string.IsNullOrEmpty( subDomain ))
				throw new ArgumentException( "Cannot be emtpy", "subDomain");

			// The new name is normalized by the string constructor; "conference" on example.org
			// gives conference.example.org.
			return new JabberIDDomain( subDomain + "." + this.DomainName );
		}

		public override string ToString()
		{
			return DomainName;
		}

		#endregion

		#region Instance Fields, Properties and Methods

		private readonly string _domainName;

		public string DomainName
		{
			get { return _domainName; }
		}

		public bool IsEmpty
		{
			get { return string.IsNullOrEmpty(_domainName); }
		}

		#endregion

	}
}
