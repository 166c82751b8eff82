using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Xml;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.SASL.External;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers;
using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.DrareTro.Server.ServerCore.Translation;
using Raldatro.Trace;
using Raldatro.Threading;

namespace Raldatro.DrareTro.Server.ServerCore
{
	/// <summary>
	/// Manages information on domains, policies, and users
	/// </summary>
	[Traceable(Raldatro.Trace.TraceLevel.Informational, "admin", "Manages information on domains, policies, and users")]
	public class SessionManager
	{
		#region Private fields

		private Type                                       _myType;
		private ActiveSessions                             _activeSessions    = new ActiveSessions();
		private ActiveUsersCache                           _activeUsersCache  = new ActiveUsersCache();
		private Dictionary<string, DomainProperties>       _supportedDomains  = new Dictionary<string, DomainProperties>();
		private Dictionary<long, List<string>>             _appliedFeatures   = new Dictionary<long, List<string>>();
		private ReaderWriterLock                           _featureLock       = new ReaderWriterLock();
		private ReaderWriterLock                           _supportedDomainLock = new ReaderWriterLock();
		private ExternalAuthMechanism.IsExternallyAuthenticatedDelegate _isExternallyAuthenticated;
		private Server                                     _server            = null;
		private DiscoveryEntityCollection                  _discoEntities     = new DiscoveryEntityCollection();
		private                                            PoliciesByDomain _allPolicies = new PoliciesByDomain();
		private TranslatorsByDomain _translatorsByDomain = new TranslatorsByDomain();
		private Type _expirationType = typeof(PacketExpirationProperties);
		private Type _delayType = typeof(PacketDelayProperties);
		#endregion  //Private fields

		#region Constructor & private methods
		static SessionManager _instance = null;

        public static SessionManager Instance
        {
            [DebuggerStepThrough]
            get { return _instance; }
            private set { _instance = value; }
        }

		internal static SessionManager CreateInstance( Server s )
		{
			Instance = new SessionManager( s );
			return Instance;
		}

		private SessionManager( Server s )
		{
			if( s == null )
			{
				throw new ArgumentNullException( "s" );
			}

			this._server	=	s;
            _myType = GetType();
			_isExternallyAuthenticated =  new ExternalAuthMechanism.IsExternallyAuthenticatedDelegate
											( IsExternallyAuthenticatedCallback );
		} //ctor

        public event EventHandler<EventArgs<IAvailabilityPresence>> PresenceAvailabilityChange;

		#endregion  //Constructor & private methods

		#region  Configuration Manager Section

		private static string _configManagerSectionName = string.Empty;

		public static string ConfigurationManagerSectionName
		{
			set { _configManagerSectionName = value; }
			get { return _configManagerSectionName; }
		} //ConfigurationManagerSectionName

		#endregion //Configuration Manager Section

		#region Domain Configuration Methods

		/// <summary>
		/// Sets the policy set for the specified domain, overwriting any policies set for the
		/// domain previously.
		/// </summary>
		/// <param name="domain">
		/// The domain to set the policies for
		/// </param>
		/// <param name="policies">
		/// The Policies object containing the policies for the domain.
		/// </param>
		public void AddPolicySetToDomain( string domain, Policies policies)
		{
			if( domain==null )
			{
				throw new ArgumentNullException("domain");
			}

			if( domain.Equals(string.Empty) )
			{
				throw new ArgumentException("domain");
			}

			if( policies==null )
			{
				throw new ArgumentNullException("policies");
			}

			// Clearing first makes this a replace rather than a merge with the existing policies.
			this._allPolicies.ClearPoliciesFromDomain(domain);
			this._allPolicies.AddPoliciesToDomain(domain,policies);
		} //AddPolicySetToDomain

		/// <summary>
		/// Adds a policy to the policy set for a domain.
		/// </summary>
		/// <param name="domain">
		/// Name of the domain to add the policy to.
		/// </param>
		/// <param name="policy">
		/// The policy to add to the policy set
		/// </param>
		public void AppendPolicyToDomainSet( string domain, Policy policy)
		{
			if( domain==null )
			{
				throw new ArgumentNullException("domain");
			}

			if( domain.Equals(string.Empty) )
			{
				throw new ArgumentException("domain");
			}

			if( policy == null )
			{
				throw new ArgumentNullException("policy");
			}

			this._allPolicies.AddPolicyToDomain(domain,policy);
		} //AppendPolicyToDomainSet

		/// <summary>
		/// Adds a role to a policy in a specified domain
		/// </summary>
		/// <param name="domain">
		/// The name of the domain to edit
		/// </param>
		/// <param name="policy">
		/// The policy to add the role to
		/// </param>
		/// <param name="role">
		/// The role to add to policy
		/// </param>
		public void AppendRoleToPolicyForDomain( string domain, Policy policy, string role, bool supressWrite )
		{
			if( domain==null )
			{
				throw new ArgumentNullException("domain");
			}
			
			if( domain.Equals(string.Empty) )
			{
				throw new ArgumentException("domain");
			}

			if( policy==null )
			{
				throw new ArgumentNullException("policy");
			}

			if( role == null )
			{
				throw new ArgumentNullException("role");
			}

			if( role.Equals(string.Empty) )
			{
				throw new ArgumentException("role");
			}

			// The configuration lock is held across the update and the disk write, so a saved
			// snapshot never shows half a change.
			lock ( Server.Configuration.Domains.SyncRoot )
			{
				DomainProperties properties = null;
				// The match is case-sensitive here, while RemoveRoleFromPolicyForDomain lowercases
				// the name. Stored domain names are therefore expected to be lower case.
				foreach( DomainProperties p in Server.Configuration.Domains )
				{
					if( p.ServerDomainName.Equals(domain) )
					{
						properties = p;
						break;
					}
				}

				//Ensure that a domain was located
				if( properties == null )
				{
					throw new ArgumentException("Unable to find Domain Configuration for "+domain);
				}

				// The role is added both to the persisted configuration mapping and to the
				// in-memory policy set, so the two stay in step.
				properties.PolicyToRoleMapping.AddRoleToPolicy( policy.Name, role );
				this._allPolicies.AddRoleToPolicyForDomain(domain,policy,role);

				if( !supressWrite )
				{
					this.WriteConfigurationToDisk();
				}
			}
		} //AppendRoleToPolicyForDomain

        /// <summary>
        /// Adds a role to a policy in a specified domain
        /// </summary>
        /// <param name="domain">
        /// The name of the domain to edit
        /// </param>
        /// <param name="policy">
        /// The policy to add the role to
        /// </param>
        /// <param name="role">
        /// The role to add to policy
        /// </param>
        public void AppendRoleToPolicyForDomain( string domain, Policy policy, string role)
		{
            AppendRoleToPolicyForDomain(domain, policy, role, false);
		} //AppendRoleToPolicyForDomain
		
		/// <summary>
		/// Removes a role to a policy in a specified domain
		/// </summary>
		/// <param name="domain">
		/// The name of the domain to edit
		/// </param>
		/// <param name="policy">
		/// The policy to remove the role from
		/// </param>
		/// <param name="role">
		/// The role to remove from policy
		/// </param>
		public void RemoveRoleFromPolicyForDomain( string domain, Policy policy, string role)
		{
			if( domain==null )
			{
				throw new ArgumentNullException("domain");
			}
			
			if( domain.Equals(string.Empty) )
			{
				throw new ArgumentException("domain");
			}

			if( policy==null )
			{
				throw new ArgumentNullException("policy");
			}

			if( role == null )
			{
				throw new ArgumentNullException("role");
			}

			if( role.Equals(string.Empty) )
			{
				throw new ArgumentException("role");
			}

			lock ( Server.Configuration.Domains.SyncRoot )
			{
				DomainProperties properties = null;
				foreach( DomainProperties p in Server.Configuration.Domains )
				{
					if( p.ServerDomainName.Equals(domain.ToLower()) )
					{
						properties = p;
						break;
					}
				}

				//Ensure that a domain was located
				if( properties == null )
				{
					throw new ArgumentException("Unable to find Domain Configuration for "+domain);
				}

				properties.PolicyToRoleMapping.RemoveRoleFromPolicy( policy.Name, role );
				this._allPolicies.RemoveRoleFromPolicyForDomain(domain,policy,role);

				this.WriteConfigurationToDisk();
			}
		} //RemoveRoleFromPolicyForDomain

		/// <summary>
		/// Looks up the set of Policies for the specified domain
		/// </summary>
		/// <param name="domain">
		/// Name of the domain to look up the set of policies for
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if domain is null
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown if domain is an empty string
		/// </exception>
		public Policies PoliciySet( String domain )
		{
			if (domain == null)
			{
				throw new ArgumentNullException("domain");
			}
			if (domain.Equals(string.Empty))
			{
				throw new ArgumentException("domain");
			}

			return this._allPolicies.GetPolicySet(domain);
		} //PoliciySet

		/// <summary>
		/// Gets the users in a given policy
		/// </summary>
		/// <param name="domain">
		/// The domain to look up users in
		/// </param>
		/// <param name="policyName">
		/// The policy name to look up users in
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if either domain or policyName is null
		/// or if both parameters are null.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown if either domain or policyName is 
		/// an empty string or if both parameters
		/// are empty strings.
		/// </exception>
		public IList<JabberID> GetUsersInPolicy( string domain, string policyName)
		{
			string[]		roles	=	this.RolesForPolicy( domain, policyName ) ;
			List<JabberID>	jids	=	new List<JabberID>() ;

			if ( roles != null && roles.Length > 0 )
			{
				// foreach of the roles get the users in that role
				foreach ( string role in roles )
				{
					// Get the user manager to complete the role lookup
					UserManager	userManager	= GetUserManager(domain) ;
					RoleUsers	roleUsers	= userManager.GetRoleUsers( role, domain ) ;

					foreach ( User user in roleUsers.Users.Values )
					{
						jids.Add(user.JID.CloneAsJID());
					} //Foreach user
				} //Foreach role
			} //if we have roles
			return jids;
		} //GetUsersInPolicy

		/// <summary>
		/// Gets the roles for a given policy
		/// </summary>
		/// <param name="domain">
		/// The domain to look up policies in
		/// </param>
		/// <param name="policyName">
		/// The policy name to look up
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if domain or policyName is null
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown if domain or policyName are 
		/// empty strings.
		/// </exception>
		public string[] RolesForPolicy( string domain, string policyName ) 
		{
			if ( domain == null )
			{
				throw new ArgumentNullException("domain") ;
			}
			if(domain.Equals(string.Empty) )
			{
				throw new ArgumentException("domain") ;
			}
			if ( policyName == null )
			{
				throw new ArgumentNullException("policyName") ;
			}
			if(policyName.Equals(string.Empty) )
			{
				throw new ArgumentException("policyName") ;
			}
			return this._allPolicies.GetPolicy(domain,policyName).GetRoles() ;
		} //RolesForPolicy
		#endregion //Domain Configuration Methods

		#region Security Management Methods

		/// <summary>
		/// Return the principal for a given socket, or null if
		/// the socket is no longer holding a principal.
		/// </summary>
		/// <param name="socketID">
		/// The identifier to lookup in the principal cache
		/// </param>
		/// <returns>
		/// An IPrincipal object for the given socket
		/// </returns>
		/// <exception cref="ArgumentException">
		/// Thrown if the socket ID is invalid
		/// </exception>
		public IPrincipal GetUserPrincipal( long socketID )
		{
			return _activeUsersCache[socketID].UserPrincipal;
		} //GetUserPrincipal

		/// <summary>
		/// Determines if a principal can perform a policy
		/// </summary>
		/// <param name="policy">
		/// The policy to perform the check on
		/// </param>
		/// <param name="socketID">
		/// Socket ID of the user to check
		/// </param>
		/// <returns>
		/// True is user is allowed to perform the given
		/// policy, False otherwise
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// Thrown if the policy is null
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown if the socket ID is invalid
		/// </exception>
		public bool CanUserPerformPolicy( Policy policy, long socketID )
		{
			if ( policy==null )
			{
				throw new ArgumentNullException("policy");
			}
			return CanUserPerformPolicy(policy, GetUserPrincipal(socketID));
		} //CanUserPerformPolicy

		/// <summary>
		/// Determines if a principal can perform a policy
		/// </summary>
		/// <param name="domain">
		/// The domain of the policy to perform the check on
		/// </param>
		/// <param name="policyName">
		/// The name of the policy to perform the check on
		/// </param>
		/// <param name="socketID">
		/// Socket ID of the user to check
		/// </param>
		/// <returns>
		/// True is user is allowed to perform the given
		/// policy, False otherwise
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// Thrown if the domain or policy name is null
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown if the domain or policy name is an empty
		/// string or if the socket ID is invalid
		/// </exception>
		public bool CanUserPerformPolicy( string domain, string policyName, long socketID )
		{
			if ( domain==null )
			{
				throw new ArgumentNullException("domain");
			} 

			if ( domain.Length==0 )
			{
				throw new ArgumentException("domain");
			}

			if ( policyName==null )
			{
				throw new ArgumentNullException("policyName");
			}

			if ( policyName.Length==0 )
			{
				throw new ArgumentException("policyName");
			}
			return CanUserPerformPolicy(domain, policyName, GetUserPrincipal(socketID));
		} //CanUserPerformPolicy

		/// <summary>
		/// Determines if a principal can perform a policy
		/// </summary>
		/// <param name="domain">
		/// The domain of the policy to perform the check on
		/// </param>
		/// <param name="policyName">
		/// The name of the policy to perform the check on
		/// </param>
		/// <param name="JID">
		/// The JabberID of the user to check
		/// </param>
		/// <returns>
		/// True is user is allowed to perform the given
		/// policy, False otherwise
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// Thrown if the domain or policy name is null</exception>
		/// <exception cref="ArgumentException">
		/// Thrown if the domain or policy name is an empty
		/// string or if the JabberID is an empty JID
		/// </exception>
		public bool CanUserPerformPolicy( string domain, string policyName, JabberID JID)
		{
			if ( domain == null )
			{
				throw new ArgumentNullException("domain");
			}

			if ( domain.Equals(string.Empty) )
			{
				throw new ArgumentException("domain");
			}

			if (policyName == null)
			{
				throw new ArgumentNullException("policyName");
			}

			if (policyName.Equals(string.Empty))
			{
				throw new ArgumentException("policyName");
			}

			JabberID.AssertNotEmpty(JID);

			// For a JID outside the local root domains no principal is available, so the only
			// thing checked is whether everyone may perform the policy.
			if( IsRootDomain(JID.Server) )
			{
				return CanUserPerformPolicy(domain, policyName, GetSocketID(JID) );
			}
			else //Not a local root domain
			{
				Policy policy = this._allPolicies.GetPolicy(domain,policyName);
				return policy.CanEveryonePerformPolicy();
			}
		} //CanUserPerformPolicy

		/// <summary>
		/// Determines if a principal can perform a policy
		/// </summary>
		/// <param name="policy">
		/// The policy to perform the check on
		/// </param>
		/// <param name="JID">
		/// The JabberID of the user to check
		/// </param>
		/// <returns>
		/// True is user is allowed to perform the given
		/// policy, False otherwise
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// Thrown if the policy is null
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown if the JabberID is an empty JID
		/// </exception>
		public bool CanUserPerformPolicy( Policy policy, JabberID JID)
		{
			if ( policy==null )
			{
				throw new ArgumentNullException("policy");
			}

			JabberID.AssertNotEmpty(JID);

			return CanUserPerformPolicy(policy, GetSocketID(JID));
		} //CanUserPerformPolicy

		/// <summary>
		/// Determines if a principal can perform a policy
		/// </summary>
		/// <param name="domain">
		/// The domain of the policy to perform the check on
		/// </param>
		/// <param name="policyName">
		/// The name of the policy to perform the check on
		/// </param>
		/// <param name="principal">
		/// Principal of the user to check
		/// </param>
		/// <returns>
		/// True is user is allowed to perform the given
		/// policy, False otherwise
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// Thrown if the domain, policy name or principal
		/// are null
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown if the domain or policy name is an empty
		/// string.
		/// </exception>
		public bool CanUserPerformPolicy( string domain, string policyName, IPrincipal principal)
		{
			if ( domain == null )
			{
				throw new ArgumentNullException("domain");
			}

			if ( domain.Equals(string.Empty) )
			{
				throw new ArgumentException("domain");
			}

			if (policyName == null)
			{
				throw new ArgumentNullException("policyName");
			}

			if (policyName.Equals(string.Empty))
			{
				throw new ArgumentException("policyName");
			}

			if( principal == null )
			{
				throw new ArgumentNullException("principal");
			}

			Policy policy = this._allPolicies.GetPolicy(domain,policyName);
			return CanUserPerformPolicy(policy,principal);
		} //CanUserPerformPolicy

		/// <summary>
		/// Determines if a principal can perform a policy
		/// </summary>
		/// <param name="policy">
		/// The policy to perform the check on
		/// </param>
		/// <param name="principal">
		/// Principal of the user to check
		/// </param>
		/// <returns>
		/// True is user is allowed to perform the given
		/// policy, False otherwise
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// Thrown if the principal object is null.
		/// </exception>
		public bool CanUserPerformPolicy( Policy policy, IPrincipal principal )
		{
			if (policy == null)
			{
				throw new ArgumentNullException("policy");
			}
			
			if( principal == null )
			{
				throw new ArgumentNullException("principal");
			}

			return policy.CanUserPerformPolicy(principal);
		} //CanUserPerformPolicy
		#endregion //Security Management Methods

		#region Configuration Persistence Methods
		/// <summary>
		/// Writes the server configuration to the Configuration Manager section 
		/// specified by the property ConfigurationManagerSectionName
		/// </summary>
		public void WriteConfigurationToDisk()
		{
			try
			{
				// With no section name set, changes stay in memory only, and a warning is traced.
				if( ConfigurationManagerSectionName.Equals(string.Empty) )
				{
					if(WTrace.TraceEnabled){WTrace.TraceWarning( "Configuration", _myType, 
										"Unable to write Configuration Changes out to Disk. No Config Manager Section Name is set");}
				}
				else
				{
					ConfigurationManager.Write( ConfigurationManagerSectionName, Server.Configuration );
				} //if we have a manager section
			}
			catch( Exception e )
			{
				if(WTrace.TraceEnabled){WTrace.TraceError( "Configuration", _myType,
									"Unable to write Configuration Changes out to Disk. Error: {0}", e);}
			}
		}// WriteConfigurationToDisk
		#endregion //Configuration Persistence Methods

		#region Discovery Entity

		public void RegisterDiscoveryEntity( IDiscoveryEntity entity )
		{
			if( entity == null )
			{
				throw new ArgumentNullException( "entity" );
			}

			_discoEntities.Add( entity );
		} //RegisterDiscoveryEntity

		//Given a specific JID, build a DiscoveryEntityCollection that contains
		//a set of entities that should be exposed to a JID.
		//i.e. - 
		//   JID="domainName.com"     - Root domain, this call should
		//                              return all discovery entities.
		//   JID="anotherDomain.com"  - Another root domain - should
		//                              return all discovery
		//                              entities ( currently
		//                              we only support a single root domain )
		//   JID="component1.domainName.com" - a component on root - should
		//                              return only entities exposed by plugin1 component
		//
		//NOTE - The contained collection will hold references to those
		//DiscoveryEntities currently registered with this session manager - you
		//should not add or remove items from the collection
		public DiscoveryEntityCollection BuildDiscoEntityCollectionByJID( JabberID JID )
		{
			JabberID.AssertNotEmpty(JID);
			DiscoveryEntityCollection entityCollection = new DiscoveryEntityCollection();

			string domain = JID.Server;
			// The indexer throws when the JID's domain is not supported at all.
			string rootDomainName = AllSupportedDomains[domain];
			bool isRootDomain = rootDomainName.ToLower().Equals(domain.ToLower());

			lock( _discoEntities.SyncRoot )
			{
				foreach( IDiscoveryEntity entity in _discoEntities )
				{
					// Entities with no prefix are shown only on the root domain. Prefixed ones are
					// shown only on "prefix.root", compared without case and with spaces trimmed.
					if( entity.JIDPrefix.Equals(String.Empty) )
					{
						//For now - we do not allow root level DiscoveryEntities to be
						//visible from sub-domains - only on the root domain.  You could
						//conceivable build your own entity that queries
						//other sub-domains to display on the root domain.
						if( isRootDomain )
						{
							entityCollection.Add(entity);
						}
					}
					else
					{
						string exposedOnServer = entity.JIDPrefix + "." + rootDomainName;
						if( domain.ToLower().Trim().Equals(exposedOnServer.ToLower().Trim()) )
						{
							entityCollection.Add( entity );
						}
					} //is there a JID prefix?
				} //foreach disco entity
			}  //ensure single threaded access
			return entityCollection;
		} //BuildDiscoEntityCollectionByJID

		public DiscoveryEntityCollection DiscoveryEntities
		{
			get { return _discoEntities; }
		} //DiscoveryEntities
		#endregion //Discovery Entities

		#region External Authentication Support
		public ExternalAuthMechanism.IsExternallyAuthenticatedDelegate IsExternallyAuthenticatedDelegate
		{
			get { return _isExternallyAuthenticated; }
		} //IsExternallyAuthenticatedDelegate

		/// <summary>
		/// Returns true if the socket has an active session with a bound resource
		/// </summary>
		/// <param name="socketID">the socket to check</param>
		public bool IsExternallyAuthenticated( long socketID )
		{
			if( !_activeSessions.SocketIDExists(socketID) )
			{
				return false;
			}
			return _activeUsersCache[socketID].IsResourceBound;
		} //IsExternallyAuthenticated

		/// <summary>
		/// Using this version of the delegate - we are told the
		/// authorization ID to veriy that the user has been authenticated
		/// </summary>
		/// <param name="sender">the authentication mechanism asking</param>
		/// <param name="socketID">the socket to check</param>
		/// <param name="jid">authorizationID to check</param>
		/// <param name="saslError">out param on why op failed</param>
		private bool IsExternallyAuthenticatedCallback( ExternalAuthMechanism sender, long socketID, JabberID jid, ref SASLExceptionTypeEnum saslError )
		{
			if( sender == null )
			{
				throw new ArgumentNullException("sender");
			}

			JabberID.AssertNotEmpty(jid);

			//Get active session by socketID
			if( SessionExists(socketID) ) 
			{
				//Ensure that the session is externally authenticated & resource bound
				if( IsExternallyAuthenticated(socketID) )
				{

					//Ok it's externally authenticated - but does that store
					//the authenticationID as the param jid???
					JabberID loginJID = GetJID(socketID);
					if( loginJID.Equals(jid, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource ) )
					{
						saslError = SASLExceptionTypeEnum.None;
						return true;
					}
					else
					{
						saslError = SASLExceptionTypeEnum.InvalidAuthorizationID;
						return false;
					} //if bare jid equal
				}
				else //The user is not externally authenticated
				{
					saslError = SASLExceptionTypeEnum.NotAuthorized;
					return false;
				}
			}
			else //the session does not exist
			{
				saslError = SASLExceptionTypeEnum.NotAuthorized;
			    return false;
			} //Session exists

		} //IsExternallyAuthenticatedCallback
		#endregion //External Authentication Support

		#region Domain Management

		/// <summary>
		/// This is a roll-up collection of domains supported by the server,
		/// indexed by the extended domain name.  Extended domains include
		/// subdomains hosted by a component plugin.
		/// </summary>
		public Dictionary<string,DomainProperties> SupportedDomains
		{
			get { return _supportedDomains; }
		} //SupportedDomains

		/// <summary>
		/// Reader / Writer lock to protect the SupportedDomains collection
		/// </summary>
		public ReaderWriterLock SupportedDomainLock
		{
			get { return _supportedDomainLock; }
		} //SupportedDomainLock

		/// <summary>
		/// Reinitializes the list of supported domains.
		/// </summary>
		/// <param name="domains">
		/// Collection of supported domains.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if domains is null.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown if domains is empty
		/// </exception>
		public void ResetSupportedDomains( DomainProperties[] domains )
		{
			if( domains == null )
			{
				throw new ArgumentNullException("domains");
			}
			if( domains.Length==0 )
			{
				throw new ArgumentException("domains");
			}
			// The dictionary is keyed by the exact ServerDomainName, so a duplicate name in the
			// array throws partway through and leaves the dictionary incomplete.
			using ( new WriterLock(_supportedDomainLock))
			{
				_supportedDomains.Clear();
				foreach(DomainProperties properties in domains)
				{
					if(WTrace.TraceEnabled){WTrace.TraceInfo("Domain Config", _myType, "Adding supported domain '{0}'", properties.ServerDomainName);}
					_supportedDomains.Add( properties.ServerDomainName, properties );
				}
			}
		} //ResetSupportedDomains

		/// <summary>
		/// Determines if a domain is a root domain on this server
		/// or not.
		/// 
		/// Thats to say - the name contains no sub-domains - not even
		/// a node.
		/// </summary>
		/// <param name="domainName">
		/// Name of the domain to look up
		/// </param>
		/// <returns>
		/// True if the domain is a root domain, false otherwise
		/// </returns>
		public bool IsRootDomain( string domainName )
		{
			if ( domainName == null )
			{
				throw new ArgumentNullException("domainName");
			}
			if ( domainName.Equals(string.Empty) )
			{
				throw new ArgumentException("domainname");
			}
			using (new ReaderLock(_supportedDomainLock))
			{
				return _supportedDomains.ContainsKey(domainName);
			}
		} //IsRootDomain

		/// <summary>
		/// Determines if domain is supported by this server. 
		/// 
		/// If a domain is in the supported domains section
		/// then its supported
		/// </summary>
		/// <param name="domainName">
		/// Name of the domain to check
		/// </param>
		/// <returns>
		/// True if the domain is a supported domain, false otherwise
		/// </returns>
		public bool IsDomainSupported( string domainName )
		{
			if (domainName == null)
			{
				throw new ArgumentNullException("domainName");
			}
			if (domainName.Equals(string.Empty))
			{
				throw new ArgumentException("domainname");
			}
			// This lock guards only _supportedDomains. AllSupportedDomains is read from the
			// gateways, and any exception there is reported as "not supported".
			_supportedDomainLock.AcquireReaderLock(-1);
			try
			{
				return AllSupportedDomains.ContainsKey(domainName);
			}
			catch (Exception e)
			{
				if(WTrace.TraceEnabled){WTrace.TraceError("Domain Lookup", _myType, "Exception while looking up Domain {0}: {1}", domainName, e.Message);}
				return false;
			}
			finally
			{
				_supportedDomainLock.ReleaseReaderLock();
			}
		} //IsDomainSupported

		/// <summary>
		/// This method returns a flat collection of all domains that 
		/// are supported, including any root domains and
		/// any extended domains for plugins.
		/// NOTE:
		/// - the returned collection is not read only, but
		/// the member objects are unlikely to change during 
		/// the runtime of this process ( although plugins could
		/// be disabled ).
		/// </summary>
		/// <returns>A collection of the supported domains.</returns>
		public ICollection<string> GetAllDomains()
		{
			return _server.Gateways.GetAllDomains();
		} //GetAllDomains

		/// <summary>
		/// Returns the entire collection of supported domains,
		/// indexed by the extended domain name - keyed to the
		/// root domain name.
		/// </summary>
		public Dictionary<string,string> AllSupportedDomains
		{
			get { return _server.Gateways.SupportedDomains; }
		} //AllSupportedDomains

		/// <summary>
		/// Given an extended domain name, return the 
		/// root domain name that it is associated with.
		/// </summary>
		/// <param name="extendedDomainName">
		/// Extended domain name
		/// </param>
		/// <returns>
		/// Name of the root domain the extended domain
		/// is associated with
		/// </returns>
		public string GetRootDomainName( string extendedDomainName )
		{
			if( extendedDomainName == null )
			{
				throw new ArgumentNullException("extendedDomainName");
			}
			if( extendedDomainName.Equals(string.Empty) )
			{
				throw new ArgumentException("extendedDomainName");
			}
			using( new ReaderLock( _supportedDomainLock) )
			{
				return _server.Gateways.SupportedDomains[extendedDomainName];
			}
		} //GetRootDomainName

        /// <summary>
		/// Returns the DomainProperties for the specified domain.
		/// </summary>
		/// <param name="domain">
		/// The canonical name of the domain to look up the
		/// properties for.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if domain is null
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown if domain is an empty string
		/// </exception>
		public DomainProperties GetDomainProperties(string domain)
		{
			if( domain == null )
			{
				throw new ArgumentNullException("domain");
			}
			if( domain.Equals(string.Empty) )
			{
				throw new ArgumentException("domain");
			}
			_supportedDomainLock.AcquireReaderLock(-1);
			try
			{
                // Keys are looked up in lower case, so domains must be stored lower case. An
                // unknown domain throws KeyNotFoundException.
                return _supportedDomains[domain.ToLower()];
			}
			finally
			{
				_supportedDomainLock.ReleaseReaderLock();
			}
		} //GetDomainProperties
		#endregion //Domain Management

		#region D&D Management

        /// <summary>
        /// Returns the UserManager assigned to the specified domain.
        /// </summary>
        /// <param name="domain">
        /// Name of the domain to look up the UserManager for.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if domain is null
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Thrown if the domain is an empty string
        /// </exception>
		public UserManager GetUserManager( string domain )
		{
			if( domain == null )
			{
				throw new ArgumentNullException("domain");
			}
			if( domain.Equals(string.Empty) )
			{
				throw new ArgumentException("domain");
			}
            return GetDomainProperties(domain).UserManager;
		} //GetUserManager

        /// <summary>
		/// Returns the UserManager assigned to the specified domain.
		/// </summary>
		/// <param name="socketID">
		/// The socket to look up the UserManager for.
		/// </param>
		public UserManager GetUserManager( long socketID )
		{
            return GetUserManager(GetDomain(socketID));
		} //GetUserManager
		
		/// <summary>
		/// Returns the UserManagerConfig object assigned to the specified domain.
		/// </summary>
		/// <param name="domain">
		/// The name of the domain to look up the config for
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if the domain is null</exception>
		/// <exception cref="ArgumentException">
		/// Thrown if the domain is an empty string
		/// </exception>
		public UserManagerConfig GetUserManagerConfig( string domain )
		{
			if( domain == null )
			{
				throw new ArgumentNullException("domain");
			}
			if( domain.Equals(string.Empty) )
			{
				throw new ArgumentException("domain");
			}
			return GetDomainProperties(domain).UserManagerConfig;
		} //GetUserManagerConfig
		
		/// <summary>
		/// Returns the UserManagerConfig object assigned to the specified domain.
		/// </summary>
		public UserManagerConfig GetUserManagerConfig( long socketID )
		{
			return GetDomainProperties(GetDomain(socketID)).UserManagerConfig;
		} //GetUserManagerConfig
		#endregion //D&D Management

		#region Roster Handling

		/// <summary>
		///  Return true if the socket id is signed in and is available, or false otherwise
		/// </summary>
		public bool IsJIDOnlineAndAvailable( JabberID JID )
		{
            JabberID.AssertNotEmpty(JID);
			if( IsJIDOnline( JID ) )
			{
				long socketID = GetSocketID(JID);
				if( socketID != -1 )
				{
					// Online alone is not enough. The socket must also have sent initial presence.
					return InitialPresencePacketRecieved( socketID );
				}
			}
			return false;
		} //IsJIDOnlineAndAvailable

		/// <summary>
		/// Mark the cached roster as valid, which leaves the current
		/// roster dataset as pending - it could be cleared in a future call
		/// </summary>
		public void SetRosterDataset( long socketID, bool hasRequestedRoster )
		{
            ActiveUser activeUser = _activeUsersCache[socketID];
			lock (activeUser.SyncRoot)
			{
				activeUser.IsRosterValid       = true;
				activeUser.HasRequestedRoster  = hasRequestedRoster;
			} //lock
		}

		/// <summary>
		/// Mark the cached roster as valid, which leaves the current
		/// roster dataset as pending - it could be cleared in a future call
		/// </summary>
		public void SetRosterDataset( long socketID )
		{
            ActiveUser activeUser = _activeUsersCache[socketID];
			lock (activeUser.SyncRoot)
			{
				activeUser.IsRosterValid       = true;
			} //lock
		} //SetRosterDataset

        public void SetRosterDataset(JabberID JID, bool hasRequestedRoster)
        {
            JabberID.AssertNotEmpty(JID);
            if (IsJIDLocallyOnline(JID))
            {
                SetRosterDataset(GetSocketID(JID), hasRequestedRoster);
            }
        }

		public void SetRosterDataset( JabberID JID )
		{
            JabberID.AssertNotEmpty(JID);
			if( IsJIDLocallyOnline(JID) )
			{
				SetRosterDataset( GetSocketID(JID) );
			}
		} //SetRosterDataset

		public void InvalidateCachedRoster( JabberID JID )
		{
            JabberID.AssertNotEmpty(JID);
			if( IsJIDLocallyOnline(JID) )
			{
				InvalidateCachedRoster( GetSocketID(JID) );
			}
		} //InvalidateCachedRoster
		
		/// <summary>
		/// Clear the roster cache, invaldating all roster information from the user profile
		/// </summary>
		public void InvalidateCachedRoster( long socketID )
		{
            ActiveUser activeUser = _activeUsersCache[socketID];
			lock (activeUser.SyncRoot)
			{
				activeUser.IsRosterValid = false;
			} //lock
		} //InvalidateCachedRoster

		public bool HasJIDRetrievedRoster( JabberID JID )
		{
            JabberID.AssertNotEmpty(JID);
			return ( IsJIDOnline(JID) &&
                _activeUsersCache[GetSocketID(JID)].HasRequestedRoster );
		} //HasJIDRetrievedRoster

		/// <summary>
		/// Adds a JID to the list of contacts for a directed presence, in cases
		/// where the JID is not on the roster, but the JID has sent a directed presence
		/// packet.
		/// </summary>
		public void AddDirectedPresenceToNonRosterUsers( long socketId, JabberID contact )
		{
            JabberID.AssertNotEmpty(contact);

            ActiveUser activeUser = _activeUsersCache[socketId];
			lock ( activeUser.SyncRoot )
			{
				if( !activeUser.DirectedPresenceEntries.Contains(contact) )
				{
					activeUser.DirectedPresenceEntries.Add(contact);
				}
			} //lock
		} //AddDirectedPresenceToNonRosterUsers

		/// <summary>
		/// Removes a JID from the directied presence list
		/// </summary>
		public void RemoveDirectedPresenceToNonRosterUsers( long socketId, JabberID contact )
		{
            JabberID.AssertNotEmpty(contact);
			ActiveUser activeUser = _activeUsersCache[socketId];
			lock ( activeUser.SyncRoot )
			{
				if( activeUser.DirectedPresenceEntries.Contains(contact) )
				{
					activeUser.DirectedPresenceEntries.Remove(contact);
				}
			} //lock
		} //RemoveDirectedPresenceToNonRosterUsers

		/// <summary>
		/// Stores the fact that a presence error was reecived from a specified JID
		/// </summary>
		public void ReceivedPresenceErrorFromJID( long socketId, JabberID contact )
		{
            JabberID.AssertNotEmpty(contact);
            ActiveUser activeUser = _activeUsersCache[socketId];
            if (activeUser != null)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose("Presence", _myType, "Received Presence Error From JID '{0}' to JID '{1}'.", contact, activeUser.JID);
                }
                lock (activeUser.SyncRoot)
                {
                    if (!activeUser.PresenceErrorFromJID.Contains(contact.BareJID))
                    {
                        activeUser.PresenceErrorFromJID.Add(contact.BareJID);
                    }
                }
            } //activeUser is not null
		} //ReceivedPresenceErrorFromJID

		/// <summary>
		/// Clears a presence error flag for a specified JID
		/// </summary>
		public void ReceivedValidPresenceFromJID( long socketId, JabberID contact )
		{
            JabberID.AssertNotEmpty(contact);
            ActiveUser activeUser = null;
            try
            {
                activeUser = _activeUsersCache[socketId];
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError("Presence", _myType, "Can't find active user by socket. Socket Id is {0} and contact doing request is '{1}'.", socketId, contact);
                }

                // Rethrowing with "throw e" resets the exception's stack trace to this point.
                throw e;
            }

            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("Presence", _myType, "Received Valid Presence From JID '{0}' to JID '{1}'.", contact, activeUser.JID);
            }

			lock ( activeUser.SyncRoot )
			{
				// The contact's bare JID is removed, matching how ReceivedPresenceErrorFromJID
				// adds it.
				activeUser.PresenceErrorFromJID.Remove(contact.BareJID);
			} //lock
		} //ReceivedValidPresenceFromJID

		#endregion //Roster Handling

		#region Authentication Management
		/// <summary>
		/// Returns true if the specified socket is Authenticated and has
		/// a resource bound to it.
		/// </summary>
		public bool IsAuthenticateAndIsResourceBound( long socketId )
		{
			if( _activeSessions.SocketIDExists( socketId ) )
			{
				ActiveUser activeUser = _activeUsersCache[socketId];
				lock (activeUser.SyncRoot)
				{
					if( activeUser.IsAuthenticated && activeUser.IsResourceBound )
					{
						return true;
					} //If Authenticated  
					else
					{
						return false;
					} //if Authenticated
				} //lock
			}//if socketid exists
			return false;
		} //IsAuthenticateAndIsResourceBound


		/// <summary>
		/// Returns true if the specified socket is Authenticated.
		/// </summary>
		public bool IsAuthenticated( long socketId )
		{
			//Possible longer-term looking issue - the socketId is not a reliable
			//long term identifier, its really only good until the socket is closed.			
			if( _activeSessions.SocketIDExists( socketId ) && 
						_activeUsersCache.Contains( socketId ) )
			{
				ActiveUser activeUser = _activeUsersCache[socketId];
				lock (activeUser.SyncRoot)
				{
					return activeUser.IsAuthenticated;
				} //lock
			}
			else
			{
				return false;
			} //if authenticated
		} //IsAuthenticated

		/// <summary>
		/// Returns true if the specified socket has a resource bound to it.
		/// </summary>
		public bool IsResourceBound( long socketId )
		{
			if( _activeSessions.SocketIDExists( socketId ) )
			{
				ActiveUser activeUser = _activeUsersCache[socketId];
				lock (activeUser.SyncRoot)
				{
					return activeUser.IsResourceBound;
				} //lock
			}
			else
			{
				return false;
			}//if session exists
		} //IsResourceBound

		/// <summary>
		/// Returns true if the session is established, false if not.
		/// If false - the session will be flagged as invalid
		/// and packet processing and on this socket will be halted.
		/// </summary>
		public bool AssertSessionEstablished( long socketID ) 
		{
			if( !IsSessionEstablished( socketID ) )
			{
				Server.HandleException( 
					new NotAuthorizedStreamException( socketID, 
					@"Session Not Established" ) );
				CloseClientStream( socketID ) ;
				return false ;
			}
			return true ;
		} //AssertSessionEstablished

		/// <summary>
		/// Returns true if the stream is authenticated, false if not.
		/// If false - stream will be flagged as invalid
		/// and packet processing and send will be halted.
		/// </summary>
		public bool AssertAuthenticated( long socketID ) 
		{
			if( !IsAuthenticated( socketID ) )
			{
				Server.HandleException( 
					new NotAuthorizedStreamException( socketID, 
					@"Stream Not Authenticated" ) );
				CloseClientStream( socketID ) ;
				return false ;
			}
			return true ;
		} //AssertAuthenticated

		/// <summary>
		/// Returns true if the stream is authenticated and resource bound,
		/// false if not.
		/// If false - stream will be flagged as invalid
		/// and packet processing and send will be halted.
		/// </summary>
		public bool AssertAuthenticatedAndResourceBound( long socketID ) 
		{
			if( !IsAuthenticated( socketID ) || !IsResourceBound( socketID ) )
			{
				Server.HandleException( 
					new NotAuthorizedStreamException( socketID, 
					@"Stream Not Authenticated or No Resource Bound" ) );
				CloseClientStream( socketID ) ;
				return false ;
			}
			return true ;
		} //AssertAuthenticatedAndResourceBound

		/// <summary>
		/// Returns true if the stream has a resource bound,
		/// false if not.
		/// If false - stream will be flagged as invalid
		/// and packet processing and send will be halted.
		/// </summary>
		public bool AssertResourceBound( long socketID ) 
		{
			if( !IsResourceBound( socketID )  )
			{
				Server.HandleException( 
					new NotAuthorizedStreamException( socketID, 
					@"Stream Not Resource Bound" ) );
				CloseClientStream( socketID ) ;
				return false ;
			}
			return true ;
		} //AssertResourceBound

		/// <summary>
		/// Marks a socket Authenticated without locking the users DB
		/// </summary>
		public void SetUserAuthenticated( long socketId ) 
		{
			if( _activeUsersCache.Contains(socketId) )
			{
				_activeUsersCache[socketId].IsAuthenticated=true;
			}
		} //SetUserAuthenticated

		/// <summary> 
		/// Binds a user resource to their BareJID.
		/// Lets use /temp to show binding a temporary resource,
		/// though we may opt for automatically generating GUIs. 
		/// </summary>
		public JabberID BindResourceToUser( JabberID BareJID, 
											string resource, 
											long socketID )
		{
            JabberID.AssertNotEmpty(BareJID, "BareJID");

			if( !_activeSessions.SocketIDExists( socketID ) )
			{
				throw new ArgumentException( @"Invalid Socket ID" ) ;
			}

			// Before a resource is bound, LoginUserNoResource caches the user under a placeholder
			// resource made from the socket ID, e.g. "user@host/4711" for socket 4711. Binding
			// requires that placeholder to exist.
			JabberID tmpJID = new JabberID(BareJID.JabberIDNoResource, socketID.ToString() );
			if( !_activeUsersCache.Contains(tmpJID) )
			{
				throw new ArgumentException( @"Bare JID not authenticated" );  
			}
			
			if( resource == null || resource.Equals(string.Empty) )
			{
				throw new ArgumentNullException("resource");
			}

			JabberID JID = new JabberID( 
									BareJID.JabberIDNoResource,
									resource ) ;
			
			//Cache some values for the rebind
			bool isAnonymous = IsStreamAnonymous(socketID);
			IPrincipal principal = _activeUsersCache[socketID].UserPrincipal; 

			//Remove the data for the non-bound userJID
			_activeUsersCache.Remove(tmpJID);
			
			//Add the new user
			LoginUser( JID, principal, socketID, isAnonymous );

			return JID ;
		} //BindResourceToUser

		/// <summary>
		/// Determine if TLS is required for a specified stream with
		/// SocketID socketID
		/// </summary>
		/// <returns>True if required, false otherwise</returns>
		public bool IsTLSRequired( long socketID )
		{
			if( !_activeSessions.SocketIDExists( socketID ) )
			{
				return false;
			}
			return _activeSessions.GetTLSRequiredBySocket( socketID );
		} //IsTLSRequired

		/// <summary>
		/// Returns true if the session is established, false if not.
		/// </summary>
		/// <param name="socketId">
		/// XMPPTCPSocket identifier to check session establishment on
		/// </param>
		public bool IsSessionEstablished( long socketId )
		{
			if( !_activeSessions.SocketIDExists( socketId ) )
			{
				return false;
			}
			return _activeUsersCache[socketId].IsSessionEstablished;
		} //IsSessionEstablished

		/// <summary>
		/// Mark a session as established.  This should only
		/// be done after a successful session negotiation.
		/// </summary>
		public void EstablishSession(long socketId)
		{
			// The Sockets indexer is used without a null check, so the socket must still be
			// registered with the socket manager.
			if(_activeUsersCache.Contains(socketId))
			_activeUsersCache[socketId].IsSessionEstablished=true;
			Server.PacketProcessor.SocketManager.Sockets[socketId].KeepAlives = 
			    Server.Configuration.EnableServerKeepAlives;
			Server.PacketProcessor.SocketManager.Sockets[socketId].KeepAliveFrequency = 
			    Server.Configuration.KeepAliveFrequency;
		} //EstablishSession

		/// <summary>
		/// Removes a user from the active session cache
		/// </summary>
		public void RemoveActiveSession( long socketID )
		{
			_activeSessions.RemoveActiveSession( socketID );
		} //RemoveActiveSession

		/// <summary>
		/// Determines if a user is in the active session cache
		/// </summary>
		public bool SessionExists( long socketID )
		{
			return _activeSessions.SocketIDExists( socketID );
		} //SessionExists

		/// <summary>
		/// Returns the SessionID for the specified socket,
		/// or an empty string if the user doesn't exist
		/// </summary>
		[DebuggerStepThrough]
		public string GetSessionID( long socketID )
		{
			return _activeSessions.GetSessionIDBySocket( socketID );
		} //GetSessionID

		/// <summary>
		/// Adds the specified stream to the list of active sessions.
		/// 
		/// This marks the SessionID in use.
		/// </summary>
		public void AddSession( long socketID, string sessionID, string domainName, CultureInfo culture, bool tlsRequired )
		{
			_activeSessions.AddSession( sessionID, socketID, domainName, culture, tlsRequired );
			// Called only to create the empty feature list for the new socket. The returned list
			// is discarded.
			GetStreamFeaturesCollection(socketID);
		} //AddSession

		public ReadOnlyCollection<string> GetAppliedStreamFeatures( long socketID )
		{
			List<string> features = GetStreamFeaturesCollection(socketID);
			return new ReadOnlyCollection<string>(features);
		} //GetAppliedStreamFeatures

		private List<string> GetStreamFeaturesCollection( long socketID )
		{
			List<string> features;

			_featureLock.AcquireReaderLock(-1);
			try
			{
				// Double-checked creation. The check is repeated after upgrading to a writer lock,
				// because UpgradeToWriterLock can let another writer add the entry first.
				if( !_appliedFeatures.ContainsKey(socketID) )
				{
					LockCookie lockCookie = _featureLock.UpgradeToWriterLock(-1);
					try
					{
						if( !_appliedFeatures.ContainsKey(socketID) )
						{
							features = new List<String>();
							_appliedFeatures.Add(socketID, features);
						}
					}
					finally
					{
						// Downgrading keeps a reader lock held, so the lookup that follows still
						// runs under the lock that the finally block releases.
						_featureLock.DowngradeFromWriterLock(ref lockCookie);
					}
				}
				features = _appliedFeatures[socketID];
			}
			finally
			{
				_featureLock.ReleaseReaderLock();
			}

			return features;
		} //GetStreamFeaturesCollection

		public void StreamFeatureApplied( long socketID, string featureName )
		{
			List<string> features = GetStreamFeaturesCollection(socketID);
			// The returned list is added to outside the feature lock. The lock guards only the
			// dictionary, not the lists it holds.
			features.Add(featureName);
		} //StreamFeatureApplied

		/// <summary>
		/// Returns the number of active sessions.
		/// </summary>
		public int ActiveClientSessionCount
		{
			get { return _activeSessions.Count; }
		} //ActiveClientSessionCount

		public bool IsStreamAnonymous( long socketId )
		{
			if( !_activeSessions.SocketIDExists( socketId ) )
			{
				return false;
			}
			return _activeUsersCache[socketId].IsAnonymous;
		} //IsStreamAnonymous

		/// <summary>
		/// Login a specified user.
		/// 
		/// Note - this method if overloaded to provide some legacy support.
		/// </summary>
		/// <param name="JID"></param>
		/// <param name="principal"></param>
		/// <param name="socketID"></param>
		/// <param name="isAnonymous"></param>
		public void LoginUser( JabberID JID, IPrincipal principal, long socketID, bool isAnonymous )
		{
            JabberID.AssertNotEmpty(JID);
			LoginUser( JID, principal, socketID, isAnonymous, false );
		} //LoginUser

		/// <summary>
		/// Login a specified user.
		/// </summary>
		public void LoginUser( 
			JabberID		JID, 
			IPrincipal		principal, 
			long			socketID, 
			bool			isAnonymous,
			bool			isExternallyAuthenticated )
		{
            JabberID.AssertNotEmpty(JID);
			if( principal == null )
			{
				throw new ArgumentNullException("principal");
			}

			if(WTrace.TraceEnabled){WTrace.TraceInfo("User Login", _myType, "Logging in User {0} on Socket ID {1}", JID, socketID);}

			// if the user already has an active socket
			// we will just boot the session
			if( !_activeSessions.SocketIDExists( socketID ) )
			{
				throw new ArgumentException( @"Invalid Socket ID" );
			}
			// A full JID can be active on only one socket. The older socket is sent a conflict
			// error and closed before the new one is cached.
			if( _activeUsersCache.Contains( JID ) )
			{
				long activeSocket = 0 ;
				activeSocket = _activeUsersCache[JID].SocketId ;
				ActiveUser user = _activeUsersCache[activeSocket] ;

				if(WTrace.TraceEnabled){WTrace.TraceInfo("User Login", _myType, "Resource Conflict for {0} on Socket ID {1} and Socket ID {2}. Punting Socket ID {3}", JID, socketID, activeSocket, activeSocket);}
				Server.HandleException( new ConflictStreamException(activeSocket, @"Resource Conflict") );

				try
				{
					CloseClientStream(activeSocket);
				}
				catch( Exception e )
				{
					if(WTrace.TraceEnabled){WTrace.TraceWarning("User Login", _myType, "Exception while logging out user {0} on Socket ID {1}, the logout was forced. Error: {2}", JID,activeSocket,e);}
				}
				// A logout already under way on another thread ends (and leaves the cache) before this login is cached.
				System.Threading.SpinWait.SpinUntil(() => !_activeUsersCache.Contains( JID ), 5000);
			} //if the JID is already logged in

			UserManagerConfig userManagerConfig = GetUserManagerConfig(socketID);
			if( userManagerConfig.AutoRegister )
			{
				UserManager userManager = GetUserManager( JID.Server );
				userManager.CreateUserIfRequired( JID.UserName, JID.Server, this );
			}

			// The cache entry is added before the database login is recorded. If that record
			// fails, the entry is removed again so the cache and database stay consistent.
			_activeUsersCache.Add(JID, socketID, principal, true, true, isAnonymous, isExternallyAuthenticated);
			
			try
			{
				UserResources.UserResourceLogin(JID, JID.BareJID, _server.ServerID);
			}
			catch(Exception e)
			{
				// flush from cache
				_activeUsersCache.Remove( JID );

				if(WTrace.TraceEnabled){WTrace.TraceError("User Login", _myType, "Database Error on Login: {0}", e);}
				throw;
			}
		} //LoginUser(String, IPrincipal, Long, bool)

		/// <summary>
		/// Verification of active sessions and client
		/// sockets
		/// </summary>
		protected virtual void VerifyActiveUsers()
		{
			List<ActiveUser> lostSockets = new List<ActiveUser>();
			foreach(ActiveUser user in _activeUsersCache.Items)
			{
				if(!Server.PacketProcessor.SocketManager.Sockets.Contains(user.SocketId))
				{
					lostSockets.Add(user);
				}
			}
			foreach(ActiveUser user in lostSockets)
			{
				_activeUsersCache.Remove(user.JID);
			}
		} //VerifyActiveUsers

		/// <summary>
		/// Does everthing the full login does, except that it does not bind a specific resource
		/// to the users ActiveUser cache, NOR does it do any resource management in the database
		/// </summary>
		public void LoginUserNoResource( JabberID JID, IPrincipal principal, long socketID, bool isAnonymous )
		{
            JabberID.AssertNotEmpty(JID);
			if( principal == null )
			{
				throw new ArgumentNullException("principal");
			}
			LoginUserNoResource(JID, socketID, principal, isAnonymous, false);
		} //LoginUserNoResource
		
		/// <summary>
		/// Does everthing the full login does, except that it does not bind a specific resource
		/// to the users ActiveUser cache, NOR does it do any resource management in the database
		/// </summary>
		public void LoginUserNoResource( 
			JabberID		JID, 
			long			socketID, 
			IPrincipal		principal, 
			bool			isAnonymous,
			bool			isExternallyAuthenticated )
		{
            JabberID.AssertNotEmpty(JID);
			if( principal == null )
			{
				throw new ArgumentNullException("principal");
			}

			if( !_activeSessions.SocketIDExists( socketID ) )
			{
				throw new ArgumentException(@"Invalid Socket ID");
			}
			
			//Build the socketID to resource JID
			JabberID tempJID = new JabberID(JID.JabberIDNoResource, socketID.ToString());
			
			UserManagerConfig userManagerConfig = GetUserManagerConfig(socketID);
			if( userManagerConfig.AutoRegister )
			{
				UserManager userManager = GetUserManager( JID.Server );
				userManager.CreateUserIfRequired( JID.UserName, JID.Server, this );
			}
			
			// The fifth argument, false, leaves the resource unbound, so IsResourceBound and
			// AssertResourceBound fail for this socket until binding happens.
			_activeUsersCache.Add(
					tempJID,
					socketID, 
					principal,
					true, 
					false, 
					isAnonymous,
					isExternallyAuthenticated);
		} //LoginUserNoResource(Jabber, IPrincipal, Long, Bool)

		public static IPrincipal BuildAnonymousGenericUserPrincipal( JabberID jid )
		{
            JabberID.AssertNotEmpty(jid);

			// A principal name needs a node. A bare domain JID is rejected.
			if( !jid.HasNode )
			{
				throw new ArgumentException( 
					string.Format( "JID '{0}' has no user name", jid.ToString() ) );
			}

			GenericIdentity identity = new GenericIdentity( jid.UserName );
			return new GenericPrincipal( identity,  new string[]{} );
		} //BuildAnonymousGenericUserPrincipal

		/// <summary>
		/// Should be called once during the Handshake phase (not after the Handshake
		/// has completed), and will close the client stream as long as MaxAuthRetries is >=0, 
		/// and the max number of retries has been hit for the specified connection.
		/// </summary>
		public void AuthFailedCloseStreamIfNecessary( long socketid )
		{
			DomainProperties properties = GetDomainProperties( GetDomain(socketid) );

			//if we have close on on fail, and we have had too many retries
			if( properties.MaxAuthRetries >= 0 &&
				_activeSessions.IncrementAuthRetries(socketid) >= properties.MaxAuthRetries )
			{
				//Close the client stream
				CloseClientStream( socketid );
			} //if max auth retries
		} //AuthFailedCloseStreamIfNecessary

		/// <summary>
		/// Closes a clientStream - thAT INCLUDES    ATTEMPTING TO LOGOUT THE USER / LOG OF
		/// THE STREAM, and then removing the cached data.
		/// 
		/// NOTE - this is called when a handshake has failed to CLOSE THE STREAM!!!!
		/// </summary>
		public bool CloseClientStream( long socketID )
		{
			if(WTrace.TraceEnabled){WTrace.TraceVerbose("Close Stream", _myType, "Closing Client Stream on socket {0}", socketID);}
			if( _activeSessions.SocketIDExists( socketID ) )
			{
                // Only authenticated sockets go through LogoutUser, which broadcasts presence and
                // clears database resources. An unauthenticated socket just has its session
                // removed.
                if (IsAuthenticated(socketID))
                {
                    try
                    {
                        LogoutUser(socketID);
                    }
                    catch (Exception e)
                    {
                        if (WTrace.TraceEnabled) { WTrace.TraceWarning("Close Client Stream", _myType, "Unable to gracefully logout socket {0}. Logout forced. Error: {1}", socketID, e); }
                    } //catch 
                } //if authenticated
                else //not authenticated
                {
                    if (WTrace.TraceEnabled) { WTrace.TraceVerbose("Close Stream", _myType, "Socket {0} is not authenticated. Removing session.", socketID); }

                    try
                    {
                        _activeSessions.RemoveActiveSession(socketID);
                    }
                    catch (Exception e)
                    {
                        if (WTrace.TraceEnabled) { WTrace.TraceWarning("Close Client Stream", _myType, "Remove active session for socket {0} failed. Error: {1}", socketID, e); }
                    }

                    RemoveAppliedFeatures(socketID);
                }

				if(WTrace.TraceEnabled){WTrace.TraceVerbose("Close Stream", _myType, "Server shutting down socket {0}", socketID);}

				try
				{
					XMPPSocket socket = Server.PacketProcessor.SocketManager.Sockets.Remove(socketID);

					//To be safe we use two algorithms to remove the socket since either may catch based on the last close it hit
					if (_activeSessions.SocketIDExists(socketID))
					{
						_activeSessions.RemoveActiveSession(socketID);
					}

					if(socket!=null){
						socket.Dispose();
					}
				}
				catch (ObjectDisposedException)
				{
					//Already removed - let things fall through - do NOT Trace.
				}
				catch( Exception e )
				{
					if(WTrace.TraceEnabled){WTrace.TraceWarning("Close Stream", _myType, "Error closing stream on socket {0}: {1}", socketID, e);}
				}
				return true;
			} //session exists
			else //No session found - check to see
				//if this is a zombied socket - if so - close it.
			{
				//See if this is dead socket from earlier
				XMPPSocket socket = Server.PacketProcessor.SocketManager.Sockets[socketID];
                // With no session, a leftover socket is disposed only if it is not a local
                // client-to-server socket. The method still returns false in that case.
                if (socket != null && socket.Category != SocketCategoryEnum.Client)
				{

					Server.PacketProcessor.SocketManager.Sockets.RemoveIfExists( socket );
					socket.Dispose();
				}
			} //if session exists

			return false;
		} //CloseClientStream

		/// <summary>
		/// Logs out a user from the server.
		/// </summary>
		private void LogoutUser( long socketId )
		{
			ActiveUser activeUser = _activeUsersCache[socketId];
			bool socketDoesNotExist = false;

			// HACK for handling external authentication
			if( activeUser.SocketId == -1 )
				socketDoesNotExist = true;

			try
			{
				if( !socketDoesNotExist )
				{
					JabberID JID = activeUser.JID;

					// IsStreamClosed is tested and set under the user's lock, so concurrent closes
					// of one socket run the logout body only once.
					lock( activeUser.SyncRoot )
					{
						if( activeUser.IsStreamClosed )
						{
							return;
						}
						activeUser.IsStreamClosed = true;
					}
					if(WTrace.TraceEnabled){WTrace.TraceInfo("User Logout", _myType, "Logging out User {0} on Socket ID {1}", JID, socketId);}

					try
					{
						if( IsResourceBound( socketId ) )
						{
							if(WTrace.TraceEnabled){WTrace.TraceVerbose("User Logout", _myType, "Resource was bound on Socket ID {0} for user '{1}'. Processing presence...", socketId, JID);}

							bool skipBroadcast = false;
							//Look up old state - if the user is already offline - do not
							//send a presence packet.
							if( activeUser.IsLastPresenceUnavailable )
							{
								skipBroadcast = true;
								if(WTrace.TraceEnabled){WTrace.TraceVerbose("User Logout", _myType, "User '{0}' already sent unavailable presence. Skipping delegated unavailable presence broadcast.", JID);}
							}

							// Unavailable presence is broadcast only if the user had sent initial
							// presence and had not already gone unavailable.
							if( !skipBroadcast 
								&& activeUser.InitialPresencePacketReceived )
							{
								try
								{
									if(WTrace.TraceEnabled){WTrace.TraceVerbose("User Logout", _myType, "Sending unavailable presence broadcast on behave of user '{0}'", JID);}
									UnavailableRequest p = new UnavailableRequest();
									p.SocketID = activeUser.SocketId;
									p.From					= JID;
									
									DataSet cachedData = UpdateJIDPresenceUnavailable(
										JID,
										socketId,
										p);
									NotifyGenericPresence(
										JID, 
										p, 
										false,
										cachedData);
								}
								catch( Exception e )
								{
									if(WTrace.TraceEnabled){WTrace.TraceWarning("User Logout", _myType, "Notification of presence during logout for user {0} caused exception: {1}", activeUser.JID, e);}
								}
							} //If we should send a broadcast

							try
							{
								// The logout time is recorded even when presence broadcasting
								// failed or was skipped.
								UserResources.UserResourceLogout( JID.BareJID, DateTime.Now, JID );
							}
							catch( Exception e )
							{
								if(WTrace.TraceEnabled){WTrace.TraceWarning("User Logout", _myType, "Setting the last logout date for user {0} caused exception: {1}", activeUser.JID, e);}
							}

							try
							{
								// Anonymous users are removed from the gateway store when they log
								// out.
								if( IsStreamAnonymous(socketId) )
								{
									GatewayXMPPUsers.DestroyGatewayXMPPUser( JID.JabberIDNoResource );
								}
							}
							catch( Exception e )
							{
								if(WTrace.TraceEnabled){WTrace.TraceWarning("User Logout", _myType, "Removing reference to anonymous user {0} caused exception: {1}", activeUser.JID, e);}
							}
						} //Resource is still bound - we want to be able to log out multiple times
							//i.e. - from multiple pieces of code if needed.
					}
					finally //make sure we try and remove the user from the cache - no matter what
					{
						try
						{
							if( _activeUsersCache.Contains( JID ) )
							{
								_activeUsersCache.Remove( JID ) ;
							}
						}
						catch
						{
							//At worst, the object is already removed from the the cache
						}
					} //try remove
				} //socket exists
			}
			finally
			{
				try
				{
					if( _activeSessions.SocketIDExists(socketId) )
					{
						_activeSessions.RemoveActiveSession( socketId );
					}
				}
				catch
				{
					//Do not flag a warning - the session may already be gone
				}
				//Remove the stream featres collection
				RemoveAppliedFeatures(socketId);
			}
		} //LogoutUser

		/// <summary>
		/// Drops the stream features recorded for the socket, for an authenticated user at logout and
		/// for an unauthenticated stream when it closes.
		/// </summary>
		private void RemoveAppliedFeatures(long socketId)
		{
			_featureLock.AcquireWriterLock(-1);
			try
			{
				if(_appliedFeatures.ContainsKey(socketId))
				{
					_appliedFeatures.Remove(socketId);
				}
			}
			finally
			{
				_featureLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Determines if a user is online (either in this cluster, or a connection
		/// has been established to another cluster, a plugin is online, or a JID
		/// is unknown to the server)
		/// </summary>
		/// <param name="JID"></param>
		/// <returns>0 - online in this cluster
		///          1 - online in another cluster
		///          2 - registered user, offline
		///          3 - managed XMPP group
		///          4 - unknown user in supported, root domain
		///          5 - unknown user in supported, component domain
		///          6 - other DrareTro domain, not supported by this server</returns>
		public JIDLoginStatus GetJIDLoginStatus(JabberID JID)
		{
            JabberID.AssertNotEmpty(JID);

			// The checks run from most to least specific. Note that when not clustered,
			// ClusterOnline and ClusterUserButOffline are never returned, and a root-domain JID
			// reports UnknownRootDomain even for a registered user.
			if( _activeUsersCache.Contains( JID ) )
			{
				return JIDLoginStatus.LocallyOnline;
			}
			else if( IsClustered )
			{
				// In a cluster, any login resource row counts as online, even when the user is
				// connected to another server.
				UserResourcesCache.UserResourceLoginInformation[] loginResources =
					UserResourcesCache.ReadUserResourcesByUserJID( JID ).UserResourceArray;
				if( loginResources.Length > 0 )
				{
					return JIDLoginStatus.ClusterOnline;
				}
				else if( Data.Users.UserExists( JID.JabberIDNoResource ) )
				{
					return JIDLoginStatus.ClusterUserButOffline;
				}
				else if( IsDomainSupported( JID.Server ) ) //Fall back to the database check
				{
					if( IsRootDomain( JID.Server ) )
					{
						return JIDLoginStatus.UnknownRootDomain;
					}
					else
					{
						return JIDLoginStatus.UnknownComponentDomain;
					}
				} //subcomponent
				else
				{
					return JIDLoginStatus.UnknownRemoteDomain;
				}
			}
			else //Cluster is turned off, short cut the checks
			{
				if( IsRootDomain(JID.Server) )
				{
                    if (Server.XMPPGatewayConfiguration.RosterSupportEnabled)
					{
						if( ManagedRosterCache.IsGroupJID(JID.BareJID, this) )
						{
							return JIDLoginStatus.ManagedGroup;
						}
						else
						{
							return JIDLoginStatus.UnknownRootDomain;
						}
					}
					else
					{
						return JIDLoginStatus.UnknownRootDomain;
					}

				}
				else if( IsDomainSupported(JID.Server) )
				{
					return JIDLoginStatus.UnknownComponentDomain;
				}
				else
				{
					return JIDLoginStatus.UnknownRemoteDomain;
				}
			} //If is cluster
		} //GetJIDLoginStatus

		/// <summary>
		/// Based on the display Type, find out if they are suppose to reestablish presence
		/// with newly discovered other active resources
		/// </summary>
		private void SendPresenceRequestToAvailableUsers( JabberID OwnerJID, PresencePacket p, DataSet cachedUserInformation )
		{
			UserResourcesCache.UserResourceLoginInformation[] arrayResourcesLHS = 
				UserResourcesCache.ReadUserResourcesByUserJID( OwnerJID.BareJID, cachedUserInformation ).UserResourceArray;

			try
			{
				foreach( UserResourcesCache.UserResourceLoginInformation resourceLHS in arrayResourcesLHS)
				{
					JabberID jidResource = resourceLHS.fullResourceJID;
					try
					{									
						SendPresenceToUser(
							OwnerJID,
							jidResource,
							p,
							true);
					}
					catch( Exception e )
					{
						if(WTrace.TraceEnabled){WTrace.TraceVerbose("Presence", _myType, "Error broadcasting presence from {0} to {1}: {2}", OwnerJID, jidResource, e);}
					}
				}
			}
			finally
			{
				arrayResourcesLHS = null;
			}
		} //SendPresenceRequestToAvailableUsers

		private void SendLastPresenceRequestFromAvailableUsers( JabberID OwnerJID, DataSet cachedUserInformation )
		{
			UserResourcesCache.UserResourceLoginInformation[] arrayResourcesLHS = 
				UserResourcesCache.ReadUserResourcesByUserJID( OwnerJID.BareJID, cachedUserInformation ).UserResourceArray;

			try
			{
				foreach( UserResourcesCache.UserResourceLoginInformation resourceLHS in arrayResourcesLHS)
				{
					if( !String.IsNullOrEmpty(resourceLHS.lastPresenceXML) )
					{
						JabberID jidResource = resourceLHS.fullResourceJID;
						try
						{
							// The owner's own resource is skipped, so a resource never receives
							// its own stored presence.
							if( !jidResource.Equals(OwnerJID, JabberID.JabberIDCompareEnum.JabberIDCompareWithResource) )
							{
								AvailableRequest p = new AvailableRequest();
								p.LoadXML(resourceLHS.lastPresenceXML);
							
								SendPresenceToUser(
									jidResource,
									OwnerJID,
									p,
									true);
							} //if ! is current resource
						}
						catch( Exception e )
						{
							if(WTrace.TraceEnabled){WTrace.TraceVerbose("Presence", _myType, "Error broadcasting presence from {0} to {1}: {2}", jidResource, OwnerJID, e);}
						}
					} //if we have last presence XML
				}
			}
			finally
			{
				arrayResourcesLHS = null;
			}
		} //SendLastPresenceRequestFromAvailableUsers

        /// <summary>
        /// Based on the display Type, find out if they are suppose to reestablish presence
        /// with newly discovered other active resources
        /// </summary>
        private void SendPresenceToSubscribedUsers( JabberID OwnerJID, PresencePacket p, ActiveUser activeUser, DataSet cachedInformation )
		{
			//Make sure we don't send data to the same JID twice - updated multiple tables
			//online all reference the same JID
			 JabberIDDictionary jidsToPresenceBroadcast = new JabberIDDictionary();

            //RHS - right had side of the roster, users that are subscribed to the current OwnerJID
            PresenceSubscribers     rs_Subscribers = GetJIDPresenceSubscriptions(OwnerJID, cachedInformation);
			try
			{
                foreach (PresenceSubscribers.SubscribersRow row in rs_Subscribers.Subscribers.Rows)
                {
                    var jidResource = new JabberID(row.SubscriberJID);

                    try
                    {
                        bool skipSend = false;
                        if (!jidsToPresenceBroadcast.Contains(jidResource))
                        {
                            lock (activeUser.SyncRoot)
                            {
                                // Contacts that last answered with a presence error are skipped
                                // until ReceivedValidPresenceFromJID clears them.
                                skipSend = activeUser.PresenceErrorFromJID.Contains(jidResource.BareJID);
                            } //lock presence error packets
                            if (!skipSend)
                            {
                                SendPresenceToUser(
                                    OwnerJID,
                                    jidResource,
                                    p);
                            }
                            else
                            {
                                if (WTrace.TraceEnabled) { WTrace.TraceVerbose("Presence", _myType, "Not broadcasting presence from {0} to {1} since the last received was an error: {2}", OwnerJID, jidResource, p); }
                            }

                            jidsToPresenceBroadcast.Add(jidResource, null);
                        }
                    }
                    catch (Exception e)
                    {
                        if (WTrace.TraceEnabled) { WTrace.TraceVerbose("Presence", _myType, "Error broadcasting presence from {0} to {1}: {2}", OwnerJID, jidResource, e); }
                    }
                } //while user resources can be sent out
            } //try
			finally
			{
				rs_Subscribers.Dispose();
			} //finally

			if( Server.XMPPGatewayConfiguration.RosterSupportEnabled )
			{
				List<JabberID> jidsForPresenceBroadcast = ManagedRosterCache.GetUsersForPresenceBroadcast( OwnerJID, this, cachedInformation );
				foreach( JabberID jidResource in jidsForPresenceBroadcast )
				{
					try
					{
						if( !jidsToPresenceBroadcast.ContainsKey(jidResource) )
						{
							jidsToPresenceBroadcast.Add( jidResource, null );
							var skipSend = false;
							lock( activeUser.SyncRoot )
							{
								skipSend = activeUser.PresenceErrorFromJID.Contains(jidResource.BareJID);
							} //lock the active user object
							if( !skipSend )
							{
								// A managed-roster entry without a resource is sent to every
								// resource of that contact.
								if( jidResource.HasResource )
								{
									SendPresenceToUser(
										OwnerJID,
										jidResource,
										p);
								}
								else
								{
									SendPresenceToAllUserResources(
										OwnerJID,
										jidResource,
										p);
								}
							} //if not skip send
						} //This jid not already sent
					}
					catch( Exception e )
					{
						if(WTrace.TraceEnabled){WTrace.TraceVerbose("Presence", _myType, "Error broadcasting presence from {0} to {1}: {2}", OwnerJID, jidResource, e);}
					}
				} //Foreach user resource subscribed
			} //If rosters are supported
		} //SendPresenceToSubscribedUsers

		/// <summary>
		/// This is a generalized send presence - it should only be called from the delegate
		/// that is subscribed to the PresenceHandler.OnSend event.
		/// </summary>
		public void NotifyGenericPresence( JabberID OwnerJID, PresencePacket p, bool isInitialPresence, DataSet cachedInformation )
		{
            JabberID.AssertNotEmpty(OwnerJID, "OwnerJID");
            bool isValidInitialPresence = isInitialPresence;
			if( p == null )
			{
				throw new ArgumentNullException("p");
			}

			// The owner must be cached locally. If GetSocketID returns -1, this cache lookup is
			// expected to fail.
			long ownerSocketID = GetSocketID( OwnerJID );
			ActiveUser activeUser = _activeUsersCache[ownerSocketID];

			SendPresenceToSubscribedUsers(OwnerJID, p, activeUser, cachedInformation);            

			SendPresenceRequestToAvailableUsers(
				OwnerJID,
				p,
				cachedInformation);

            if (isInitialPresence)
            {
				// Only on initial presence are the last stored presences of the owner's other
				// resources replayed to the new resource.
				SendLastPresenceRequestFromAvailableUsers(
					OwnerJID,
					cachedInformation);
            } //if initial presence

            if (p is UnavailableRequest)
            {
				List<JabberID> directedPresenceEntries = new List<JabberID>();
				// The directed-presence list is copied and cleared under the lock, so sends happen
				// without holding it and the same entries are not sent to again.
				lock ( activeUser.SyncRoot )
				{
					foreach( JabberID jidResource in activeUser.DirectedPresenceEntries)
					{
						directedPresenceEntries.Add(jidResource);
					}
					activeUser.DirectedPresenceEntries.Clear();
				} //lock

				foreach( JabberID jidResource in directedPresenceEntries )
				{
					try
					{
						if( !activeUser.PresenceErrorFromJID.Contains(jidResource.BareJID) )
						{
							SendPresenceToUser(
								OwnerJID, 
								jidResource,
								p );
						}
					}
					catch( Exception e )
					{
						if(WTrace.TraceEnabled){WTrace.TraceWarning("Presence", _myType, "Error sending directed unavailable presence from {0} to {1}: {2}", OwnerJID, jidResource, e);}
					}
				} //Foreach directed address
			} //If its an unavailable packet

            // On initial presence, pending roster subscriptions are replayed as fresh subscribe
            // requests. A pending-in row sends a subscribe from the roster owner to this user. A
            // pending-out row sends one from this user to the roster owner.
            if (isValidInitialPresence && cachedInformation != null )
            {
                DataTable pendingTable = cachedInformation.Tables["PendingUsers"];
                if (pendingTable != null)
                {
                    if( pendingTable.Rows.Count > 0 )
                    {
                        foreach (DataRow dataRow in pendingTable.Rows)
                        {
                            bool pendingIn = DataAccessHelper.GetNullableBooleanValue( dataRow, "PendingIn");
                            bool pendingOut = DataAccessHelper.GetNullableBooleanValue(dataRow, "PendingOut");
                            string rosterOwnerJID = Convert.ToString(dataRow["RosterOwnerJID"]);
                            JabberID attemptOwnerJID = new JabberID(rosterOwnerJID);
                            //Send subscribe to the request like it has just been sent - this will
                            //bounce back and auto-accept if its a pending presence
                            if (pendingIn)
                            {

                                SubscribeRequest subReq = new SubscribeRequest( attemptOwnerJID, OwnerJID.BareJID );
                                // A request with no socket is given the socket of the triggering
                                // presence.
                                if( subReq.SocketID == -1 )
                                {
                                    subReq.SocketID = p.SocketID;
                                }
                                Server.ProcessPacketHandler( subReq, true );

                            } //if pending in
                            if (pendingOut)
                            {
                                SubscribeRequest subReq = new SubscribeRequest( OwnerJID, attemptOwnerJID );
                                if( subReq.SocketID == -1 )
                                {
                                    subReq.SocketID = p.SocketID;
                                }
                                Server.ProcessPacketHandler( subReq, true );

                            } //if pending out
                        } //for tow for each pending subscribe
                    } //if any pending out/in presence requests
                } //if non null pending table
            } //if valid initial preseence
		} //NotifyGenericPresence

		/// <summary>
		/// Send a presence packet to all of the user's active resources
		/// </summary>
		private void SendPresenceToAllUserResources( 
			JabberID OwnerJID, 
			JabberID ContactJID, 
			PresencePacket p )
		{
			bool isLocal = IsJIDLocalToCluster( ContactJID );
			
			//If local to the cluster - send the packet to each of the contact's resources
			if( isLocal )
			{
				//Get all resources and send to each
				UserResourcesCache.UserResourceLoginInformation[] contactResources  = 
					UserResourcesCache.ReadUserResourcesByUserJID( ContactJID.BareJID ).UserResourceArray;
				try
				{
					foreach( UserResourcesCache.UserResourceLoginInformation resource in contactResources )
					{
						JabberID jidResource = resource.fullResourceJID;
						try
						{
							SendPresenceToUser(
								OwnerJID,
								jidResource,
								p,
								true);
						}
						catch( Exception e )
						{
							if(WTrace.TraceEnabled){WTrace.TraceVerbose("Presence", _myType, "Error broadcasting presence from {0} to {1}: {2}", OwnerJID, jidResource, e);}
						}
					} //foreach resource
				}
				finally
				{
					contactResources = null;
				}
			} //if local to cluster
			else //Send to the "true" ContactJID
			{
				SendPresenceToUser(
					OwnerJID,
					ContactJID,
					p);
			}//if available
		} //SendPresenceToAllUserResources

		/// <summary>
		/// Sends a presence packet to a user.  This routine does not know the socket id used to 
		/// send the packet into the server from the OwnerJID of the packet, so the ownerJID
		/// cannot be used to look up the locale with which to translate the packet.
		/// </summary>
		private void SendPresenceToUser( 
							JabberID OwnerJID, 
							JabberID ContactJID, 
							PresencePacket p )
		{
			SendPresenceToUser( OwnerJID, ContactJID, p, false );
		} //SendPresenceToUser

		/// <summary>
		/// Sends a presence packet to a user.  This routine does not know the socket id used to 
		/// send the packet into the server from the OwnerJID of the packet, so the ownerJID
		/// cannot be used to look up the locale with which to translate the packet.
		/// </summary>
		private void SendPresenceToUser( 
							JabberID OwnerJID, 
							JabberID ContactJID, 
							PresencePacket p,
							bool contactIsDefinatlyLocal )
		{
            JabberID.AssertNotEmpty(OwnerJID, "OwnerJID");
            JabberID.AssertNotEmpty(ContactJID, "ContactJID");
            if (p == null)
			{
				throw new ArgumentNullException("p"); 
			}
			
			PresencePacket sendPresence = null;

			// Only available and unavailable packets may be relayed. The packet is cloned so that
			// setting From and To does not change the caller's packet.
			if( p is AvailableRequest )
			{
				sendPresence = WConvert.ToPresencePacket( p.Clone() );
			}
			else if( p is UnavailableRequest )
			{
				sendPresence = WConvert.ToPresencePacket( p.Clone() );
			}
			else
			{
				if(WTrace.TraceEnabled){WTrace.TraceError("Server", _myType, "Invalid Presence Packet in the NotifyGenericPresence handler: {0}", p.GetType().FullName);}
				throw new ArgumentException("p is not a valid presence packet type");
			} //IsClearType
			
			sendPresence.From = OwnerJID;
			sendPresence.To = ContactJID;
				
			bool attemptSendLocalFromCluster = contactIsDefinatlyLocal;

			if( !attemptSendLocalFromCluster )
			{
				attemptSendLocalFromCluster = IsJIDLocalToCluster(ContactJID);
			}

			// Local delivery needs the contact to be online with initial presence received. The
			// sender's error flag on the contact's side is cleared before the packet is sent.
			if( attemptSendLocalFromCluster && IsJIDOnlineAndAvailable(ContactJID) )
			{
					//Pull the socket id of the LHS user
					long socketID = GetSocketID(ContactJID);
					ReceivedValidPresenceFromJID( socketID, OwnerJID );

					if (this.Server.Translator != null && 
						sendPresence is ITranslatablePacket && 
						this.Server.Translator.TranslationEnabled)
					{
						// translate the packet if we can
						foreach(Dictionary<string,string> translationPath in ((ITranslatablePacket)sendPresence).LanguageElementsToTranslate())
						{
							XMLLangPacketTranslator.TranslateElementsByHashtable(
									this.Server.Translator,
									GetCulture(socketID),
									translationPath, 
									sendPresence);
						}
					}

					SendAndForget( sendPresence, socketID );
			}
			else //If not local, then just route the packet
			{
                // A contact known to be local but not available is dropped silently. Only
                // non-local contacts are routed.
                if (!attemptSendLocalFromCluster)
                {
                    SendAndForget(sendPresence);
                }
			} //If rooted and User is online
		} //SendPresenceToUser

		/// <summary>
		/// Safe way to call the PresenceAvailabilityChange event.
		/// </summary>
		/// <param name="sender">
		/// The object that raises the event.
		/// </param>
		/// <param name="e">
		/// An EventArgs class that holds an IAvailabilityPresence object.
		/// </param>
		protected virtual void OnPresenceAvailabilityChange( object sender, EventArgs<IAvailabilityPresence> e )
		{
			if( PresenceAvailabilityChange != null )
			{
				PresenceAvailabilityChange( sender, e );
			}
		} //OnPresenceAvailabilityChange

		/// <summary>
		/// Updates a user's presence to available - may or may not
		/// return a DataSet of cached information, which is the dataset that was updated.
		/// </summary>
		public DataSet UpdateJIDPresenceAvailable( JabberID JID, long socketID, AvailableRequest available )
		{
            JabberID.AssertNotEmpty(JID);
            if (available == null)
			{
				throw new ArgumentNullException("available");
			}

            OnPresenceAvailabilityChange( this, new EventArgs<IAvailabilityPresence>( available ) );

			// Maps the presence "show" value to the numeric display code stored with the user's
			// resource: Online 102, Away 103, DND 104, XA 105, Unavailable 106. Any other value
			// falls back to 102. The status-change call for an unavailable packet writes 101 for
			// both status and display.
			int display = 102;
			
			switch (available.Show)
			{
				case AvailableRequest.ShowValuesEnum.Online: 
					display = 102;
					break;
				case AvailableRequest.ShowValuesEnum.DND: 
					display = 104;
					break;
				case AvailableRequest.ShowValuesEnum.Away: 
					display = 103;
					break;
				case AvailableRequest.ShowValuesEnum.XA: 
					display = 105;
					break;
				case AvailableRequest.ShowValuesEnum.Unavailable: 
					display = 106;
					break;
				default:
					display = 102;
					break;
			} //switch

            // Throws if the socket has no cached user, so available presence can only be recorded
            // after LoginUser has run for this socket.
            ActiveUser activeUser = _activeUsersCache[socketID];
            PresencePacket avClone = WConvert.ToPresencePacket( available.Clone() );

            // These flags are read under the same lock by LogoutUser and IsJIDOnlineAndAvailable.
            // Setting InitialPresencePacketReceived here is what makes the user count as available
            // to local presence delivery.
            lock (activeUser.SyncRoot)
			{
				activeUser.IsAvailable                 = true;
				activeUser.IsLastPresenceAvailable     = true;
				activeUser.IsLastPresenceUnavailable   = false;
				activeUser.InitialPresencePacketReceived = true;
				activeUser.IsTranslationService        = 
                    avClone is TranslationServiceAvailableRequest;
            } //lock

 			string packetXML = available.GetXML();
			int priority = available.PriorityInt;
			int packetSizeLimit = 10485760;
			List<string> roles = BuildUserRoleList(JID);

            // The fifth argument is the display code computed above. The fourth, 102, marks the
            // resource as logged in. The returned DataSet is what NotifyGenericPresence later
            // reads as cached information, including its "PendingUsers" table.
            DataSet cachedInformation = UserResources.ReadUserDataOnStatusChange(
				JID, 
				JID.BareJID, 
				_server.ServerID, 
				Constants.AvailableResourceStatus, //user is logged in
				display, 
				available.Status, 
				HasJIDRetrievedRoster(JID),
				-1, 
				priority,
				DateTime.Now,
				DateTime.Now, 
				packetXML.Length, 
				packetXML, 
				Convert.ToInt32(packetSizeLimit),
				roles.ToArray()
				);
			
            return cachedInformation;
		} //UpdateJIDPresenceAvailable

        private DataSet UpdateJIDPresenceUnavailable( JabberID JID, long socketID, UnavailableRequest unavailable, 
            ActiveUser activeUser)
        {
            JabberID.AssertNotEmpty(JID);
            if (unavailable == null)
            {
                throw new ArgumentNullException("unavailable");
            }

            OnPresenceAvailabilityChange(this, new EventArgs<IAvailabilityPresence>(unavailable));

            int priority = -1;
            string packetXML = unavailable.GetXML();
            WConvert.ToPresencePacket( unavailable.Clone() );

            // IsLastPresenceUnavailable set here makes a later LogoutUser skip its own unavailable
            // broadcast, so the user is not announced offline twice.
            lock (activeUser.SyncRoot)
            {
                activeUser.IsAvailable = false;
                activeUser.IsLastPresenceUnavailable = true;
                activeUser.IsLastPresenceAvailable = false;
            } //lock

            // A resource that announced itself as a translation service is removed from its
            // domain's translator list once it goes unavailable.
            if (activeUser.IsTranslationService)
            {
                RemoveTranslationServiceFromDomain( new JabberIDDomain( JID.ServerJID ), JID );
            }


            int packetSizeLimit = 10485760;
			List<string> roles = BuildUserRoleList(JID);

			DataSet cachedInformation = UserResources.ReadUserDataOnStatusChange(
				JID, 
				JID.BareJID, 
				_server.ServerID, 
				Constants.UnAvailableResourceStatus, //user is loggged out
				101, 
				unavailable.Status, 
				false, 
				-1, 
				priority,
				DateTime.Now,
				DateTime.Now, 
				packetXML.Length, 
				packetXML, 
				Convert.ToInt32(packetSizeLimit),
				roles.ToArray() );
            return cachedInformation;
        } //UpdateJIDPresenceUnavailable (private)

        public DataSet UpdateJIDPresenceUnavailable(JabberID JID, long socketId, UnavailableRequest unavailable)
        {
            ActiveUser activeUser = _activeUsersCache[socketId];
            return UpdateJIDPresenceUnavailable(JID, socketId, unavailable, activeUser);
        } //UpdateJIDPresenceUnavailable (Public)

		private List<string> BuildUserRoleList( JabberID JID )
		{
				UserManager userManager = GetUserManager( JID.Server );
				UserRoles userRoles = userManager.GetUserRoles( JID.BareJID );
				
				return new List<string>(userRoles.Roles.FriendlyNames);
		} //BuildUserRoleList

		/// <summary>
		/// Returns all of the subscribed parties to a specified user for presence,
		/// through roster, managed roster or by edge presence - may return a DataSet
		/// of cached PresenceSubscriber information
		/// </summary>
		public PresenceSubscribers GetJIDPresenceSubscriptions( JabberID JID, DataSet cachedUserData )
		{
            JabberID.AssertNotEmpty(JID);
            PresenceSubscribers presenceSubscribers = new PresenceSubscribers();
			presenceSubscribers.Subscribers.BeginLoadData();
			bool disposeRosterDataSet=false;
			DataTable rosterUsers;
			DataSet rosterDataSet = null;
			// With no cached data, the roster rows are read and disposed here. Otherwise the
			// "UniqueRosterUsers" table of the caller's DataSet is used and not disposed.
			if( cachedUserData == null )
			{
				rosterDataSet = Rosters.ReadRosterUsersByUserJID(JID.JabberIDNoResource);
				rosterUsers = rosterDataSet.Tables[0];
				disposeRosterDataSet = true;
			}
			else //if cached data is not null
			{
				rosterUsers = cachedUserData.Tables["UniqueRosterUsers"];
				disposeRosterDataSet = false;
			} //if use cachedata
			
			try
			{
				foreach( DataRow dr in rosterUsers.Rows )
				{
					PresenceSubscribers.SubscribersRow row = presenceSubscribers.Subscribers.NewSubscribersRow();
                    row.ServerID = Convert.ToString(dr["ServerID"]);
                    row.SubscriberJID = Convert.ToString(dr["UserResourceJID"]);
					presenceSubscribers.Subscribers.AddSubscribersRow(row);
				}
			} //try
			finally
			{
				if( disposeRosterDataSet && rosterDataSet!=null )
				{
					rosterDataSet.Dispose();
				}
			} //finally
			
			//Only if this user has a managed roster
			if( Server.XMPPGatewayConfiguration.RosterSupportEnabled )
			{
				ManagedRosterItemCollection managedRoster = 
					ManagedRosterCache.LookupManagedRosterForUser(JID, this);
				foreach( ManagedRosterItem item in managedRoster )
				{
                    // Uses the resources so that presence will be addressed correctly.
					UserResourcesCache.UserResourceLoginInformation[] jidResources =
						UserResourcesCache.ReadUserResourcesByUserJID( item.JID ).UserResourceArray;
					foreach(UserResourcesCache.UserResourceLoginInformation jidResource in jidResources)
					{
						PresenceSubscribers.SubscribersRow row = presenceSubscribers.Subscribers.NewSubscribersRow();
                        row.ServerID = Convert.ToString( this.ServerId );
                        row.SubscriberJID = jidResource.fullResourceJID.ToString();
						presenceSubscribers.Subscribers.AddSubscribersRow(row);
					}
				}
			}
							
			presenceSubscribers.Subscribers.EndLoadData();
			presenceSubscribers.AcceptChanges();
			
			return presenceSubscribers;
		} //GetJIDPresenceSubscriptions


		/// <summary>
		/// Determines if the initial presence packet has been received for a user
		/// </summary>
		public bool InitialPresencePacketRecieved( long socketId )
		{
			return _activeUsersCache[socketId].InitialPresencePacketReceived;
		} //InitialPresencePacketRecieved

		public void UpdateInitialPresencePacketRecieved( long socketId, bool hasReceivedPacket )
		{
            ActiveUser activeUser = _activeUsersCache[socketId];
			lock (activeUser.SyncRoot)
			{
				activeUser.InitialPresencePacketReceived = hasReceivedPacket;
			} //lock
		} //UpdateInitialPresencePacketRecieved

		/// <summary>
		/// Not Cluster Ready - This only references users logged into this server instance
		/// </summary>
        [DebuggerStepThrough]
		public bool IsJIDLocallyOnline( JabberID JID )
		{
            JabberID.AssertNotEmpty(JID);
			return _activeUsersCache.Contains( JID );
		} //IsJIDLocallyOnline

        [DebuggerStepThrough]
		public bool IsJIDOnline( JabberID JID )
		{
            JabberID.AssertNotEmpty(JID);
            if (_activeUsersCache.Contains(JID))
			{
				return true;
			}
			return UserResourcesCache.ReadUserResourcesByUserJID(JID).IsUserOnline();
		} //IsJIDOnline

		/// <summary>
		/// In low volume situations, just send queued packets each time a user signs in.
		/// </summary>
		/// <param name="JIDResource">the signed in resource to send the packets to</param>
		/// <param name="cachedUserInformation">cached user data holding the queued packets, or null</param>
		public void SendQueuedPacketsToJID( JabberID JIDResource, DataSet cachedUserInformation )
		{
            JabberID.AssertNotEmpty(JIDResource, "JIDResource");

            // The limit is a total packet size of 1024 × 10 × 1024 = 10,485,760, used only when the
            // queue is read from the database.
            int packetSizeLimit = 1024 * 10 * 1024;
            long socketID = GetSocketID( JIDResource );
			DataTable rows;
			DataSet cachedData = null;
			if( cachedUserInformation == null )
			{
				cachedData = QueuedPackets.ReadQueuedPacketsByToUserJID( JIDResource.JabberIDNoResource, packetSizeLimit );				
				rows = cachedData.Tables[0];
			}
			else //if we have cache Userinformation
			{
				rows = cachedUserInformation.Tables["QueuedPackets"];
			}//if cache user information is null
			
			try
			{
				if(rows.Rows.Count > 0)
				{
					List<string> packedIdsToDelete = new List<string>();
					
					foreach( DataRow r in rows.Rows )
					{
						int packetTypeID = Convert.ToInt32(r["PacketTypeID"]);
						int queuedPacketId = Convert.ToInt32(r["QueuedPacketID"]);
						string packetXml = Convert.ToString(r["PacketXML"]);
						DateTime datestored = Convert.ToDateTime(r["DatePacketQueued"]);
						JabberID from = JabberID.ParseNoStringPrep( Convert.ToString(r["FromUserJID"]) );
					
						Packet packet = null;

						try{
							//Try and find what this payload is
							XmlDocument packetDoc = new XmlDocument();
							using( StringReader strReader = new StringReader( packetXml ) )
							using( XmlTextReader txtReader = new XmlTextReader( strReader ) )
							{
								// A null XmlResolver stops stored packet XML from loading external
								// resources while it is parsed.
								txtReader.XmlResolver = null;
								packetDoc.Load( txtReader );
								// The type IDs are 101 for a message, 102 for presence and 103 for
								// an iq. Any other type leaves packet null, so that row is neither
								// sent nor deleted.
								switch( packetTypeID )
								{
									case Constants.MessagePacketType:
									{
                                        Packet message = null;
                                        packet = _server.MessageFactory.MatchToXML(packetDoc, ref message);
										break;
									} //message
									case Constants.PresencePacketType:
									{
                                        Packet presence = null;
                                        packet = _server.PresenceFactory.MatchToXML(packetDoc, ref presence);
										break;
									} //presence
									case Constants.IQPacketType:
									{
                                        Packet iq = null;
										packet = _server.IQFactory.MatchToXML(packetDoc, ref iq);
										break;
									} //iq
									default:
									{
										if(WTrace.TraceEnabled){WTrace.TraceError(String.Format("Unknown Packet Type ID {0} while parsing Queues Packets for user {1}", packetTypeID, JIDResource), this.GetType());}
										break;
									} //default
								} //switch on packetTypeID
								if( packet != null )
								{
									//This is a validated Server-Stored Packet - send it to
									//the client.
									bool expired = false;
									if( packet.Extensions.Contains(
										_expirationType) )
									{
										PacketExpirationProperties expiration =
											(PacketExpirationProperties)
											packet.Extensions[
											_expirationType];
										// The stored time is taken from the database row, not from
										// the packet. For example, a row stored at 10:00 with
										// Seconds 300 expires at 10:05.
										expiration.Stored = datestored; //Make sure we use the same dateTime
											//stored - important due to the way .NET serailizes & deserializes
											//DataTimes
										DateTime expireStamp =
											datestored.Add(new TimeSpan(0,0,expiration.Seconds));                                        
										if( DateTime.Compare(DateTime.Now, expireStamp) >= 0 )
										{
											expired = true;
											if(WTrace.TraceEnabled){WTrace.TraceVerbose("Server", _myType, "Ignoring Server-Stored Packet '{0}' for user '{1}'. It expired at '{2}'.", packetXml, JIDResource, expireStamp);}
											
										} //If expired
									} //if extensions contains expiration
									
									if( !expired )
									{
                                        PacketDelayProperties delayProps = null;
                                        if (packet.Extensions.Contains(
                                            _delayType))
                                        {
                                            delayProps =
                                                (PacketDelayProperties)
                                                packet.Extensions[
                                                    _delayType];
                                        }
                                        else
                                        {
                                            delayProps =
                                                new PacketDelayProperties();
                                            packet.AddExtension(delayProps);
                                        } //must create packet delay properties
                                        delayProps.Reason = @"Offline Storage";
                                        delayProps.Stamp = datestored;
                                        delayProps.From = from;

                                        packet.SocketID = socketID;
										packet.To=JIDResource;
										if(WTrace.TraceEnabled){WTrace.TraceVerbose(String.Format("Sending Server-Stored Packet '{0}' for user '{1}'", packetXml, JIDResource), this.GetType());}
										SendAndForget( packet );
									} //isExpired

									//Remove this packet
									packedIdsToDelete.Add(queuedPacketId.ToString());
								} //if packet is not null

								//Removed stored packets marked for deletion - these removed packets
								//were successfully transmitted to the user.
								QueuedPackets.DeleteQueuedPackets( packedIdsToDelete.ToArray() );
							} //reader stuff
						} //try
						catch( Exception )
						{
							if(WTrace.TraceEnabled){WTrace.TraceError(String.Format("Exception while sending Queued Packet '{0}' to '{1}'", packetXml, JIDResource), this.GetType());}
						} //catch
					} //foreach
				} //if we have rows
			} //try
			finally
			{
				if(cachedData != null)
				{
					cachedData.Dispose();
				}				
			} //finally
		} //SendQueuedPacketsToJID		

		/// <summary>
		/// Returns the given JID if it has a resource, otherwise the
		/// highest priority resource JID for the user.
		/// </summary>
		public JabberID GetFullyQualifiedJID( JabberID toJID )
		{
            JabberID.AssertNotEmpty(toJID, "toJID");
			if( !toJID.HasResource )
			{
				return PresenceUtilities.GetHighestPriorityJID( WConvert.ToJabberID( toJID.Clone() ) );
			}
			return toJID;
		} //GetFullyQualifiedJID

		/// <summary>
		/// This method really isn't telling you if a JID is
		/// cluster safe - the only reason we use it is to figure out if a JID is unknown
		/// or not so we can keep it on a managed list if need be in the case of incomming/
		/// outgoing pending subscription requests used to handle islands in the cluster presence model
		/// </summary>
		public bool IsJIDLocalToCluster( JabberID JID )
		{
            JabberID.AssertNotEmpty(JID);
            if( IsRootDomain(JID.Server) )
			{
				if( IsJIDOnline(JID) )
				{
					return true;
				}
				return Data.Users.UserExists(JID.JabberIDNoResource);
			}
			return false;
		} //IsJIDLocalToCluster

        [DebuggerStepThrough]
		public JabberID GetJID( long socketId )
		{
			if( ! _activeUsersCache.Contains( socketId ) )
				return JabberID.Empty;
			else
			return _activeUsersCache[socketId].JID;
		}

		public XMPPSocket GetXMPPSocket( long socketID )
		{
			return _server.PacketProcessor.SocketManager.Sockets[socketID];
		}

        [DebuggerStepThrough]
		public long GetSocketID(JabberID JID)
		{
            JabberID.AssertNotEmpty(JID);
			// first we want to check for a fully qualified JID
			// if this is not the case we will grab the highest priority
			// JID for the user
			JabberID fqJID = GetFullyQualifiedJID( JID );
			
			// if this is null it means that the domain requested is 
			// not a DrareTro domain and we want to continue
			if( fqJID == null )
			{
				return -1;
			}

		    long socketId = -1;
            try
            {
                if (_activeUsersCache.Contains(fqJID))
                {
                    socketId = _activeUsersCache[fqJID].SocketId;
                }
            }
            catch(Exception exception)
            {
                if(WTrace.TraceEnabled){WTrace.TraceError(String.Format("The active users cache failed to find the socket Id for the the specified JabberId {0}. Exception: {1}", fqJID.ToString(), exception.ToString()), _myType);}
            }

            // When the socket is not found, the cache state and the call site are traced. This
            // runs on every miss, including expected ones.
            if (socketId == -1 && WTrace.TraceEnabled)
            {
                WTrace.TraceError(String.Format("The active users cache failed to find the socket Id for the the specified JabberId {0}", fqJID.ToString()), _myType);
                StackFrame frame = new StackFrame();
                WTrace.TraceError(frame.ToString(), _myType);
                WTrace.TraceError(_activeUsersCache.GetDebugState(), _myType);
            }

			return socketId;
		} //GetSocketID

        [DebuggerStepThrough]
        public long GetSocketID(string sessionID)
		{
			return _activeSessions.GetSocketIDByStreamKey( sessionID );
		}

        [DebuggerStepThrough]
        public string GetDomain( long socketID )
		{
			return _activeSessions.GetDomainNameBySocket(socketID);
		}

        [DebuggerStepThrough]
        public CultureInfo GetCulture( long socketID )
		{
			return _activeSessions.GetCultureBySocket(socketID);
		}

        [DebuggerStepThrough]
        public CultureInfo GetCulture( JabberID JID )
        {
            JabberID.AssertNotEmpty(JID);
            return _activeSessions.GetCultureBySocket( _activeUsersCache[JID].SocketId );
        }

		/// <summary>
		/// reference to the server object
		/// </summary>
		public Server Server
		{
			[DebuggerStepThrough]
			get {return this._server;}
		} //Server

		/// <summary>
		/// ID of the server hosting this session 
		/// </summary>
		public int ServerId
		{
			[DebuggerStepThrough]
			get {return _server.ServerID;}
		} //serverId

		/// <summary>
		/// Flag indicating if the server is running inside a cluster
		/// or not
		/// </summary>
		public bool IsClustered
		{
			[DebuggerStepThrough]
			get { return _server.IsClustered; }
		} //IsClustered

		/// <summary>
		/// ID of this cluster.  Useful to use in relational database queries
		/// and to help track sockets that are visible to a cluster.
		/// </summary>
		public int ClusterID
		{
			[DebuggerStepThrough]
			get { return _server.ClusterID; }
		} //ClusterId

		/// <summary>
		/// Sends a packet and waits for a response - useful for situations in administration
		/// where data is being pulled off the remote packet.  Should not be used when the remote
		/// side would tie up a thread.  Use fire and forget within an event instead.
		/// </summary>
		public Packet SendAndWaitForResponse( Packet PacketToSend, int maxMSWaitTime )
		{
			if( PacketToSend == null )
			{
				throw new ArgumentNullException("PacketToSend");
			}
			return _server.Send( PacketToSend, maxMSWaitTime );
		} //SendAndWaitForReply

		public void SendPacketSynchronous(Packet packetToSend)
		{
			Server.PacketProcessor.StreamSender.SendPacket(packetToSend);
		} //SendPacketSynchronous

		/// <summary>
		/// ** NOTE **
		/// This communication is send with fire and forget semantics - you probably want
		/// to use the asymetric version to make sure that this is sent and received by the
		/// remote party
		/// </summary>
		public void SendAndForget( Packet PacketToSend )
		{
			if( PacketToSend == null )
			{
				throw new ArgumentNullException("PacketToSend");
			}
			// Packets that arrived over a server-to-server link are not routed back over S2S.
			if( S2SGateway.IsPacketFromS2SConnection( PacketToSend, this ) )
			{
				SendAndForget( PacketToSend, false );
			}
			else
			{
				SendAndForget( PacketToSend, true );
			} //If S2S
		} //SendAndForget - fire and forget - no assymetric

		/// <summary>
		/// Send a packet to the server asymetric - WARNING USE WITH CARE!!
		/// </summary>
		public void RouteAndForget( Packet PacketToSend )
		{
			if( PacketToSend == null )
			{
				throw new ArgumentNullException("PacketToSend");
			}

			_server.RouteAndForget( PacketToSend );
		} //RouteAndForget

		/// <summary>
		/// ** NOTE **
		/// This communication is send with fire and forget semantics - you probably want
		/// to use the asymetric version to make sure that this is sent and received by the
		/// remote party
		/// </summary>
		public void SendAndForget( Packet PacketToSend, long socketID )
		{
			if( PacketToSend == null )
			{
				throw new ArgumentNullException("PacketToSend");
			}
			_server.SendAndForget( PacketToSend, socketID );
		} //SendAndForget

		public void SendAndForget( Packet PacketToSend, bool tryToRoutePacketS2S )
		{
			if( PacketToSend == null )
			{
				throw new ArgumentNullException("PacketToSend");
			}
			_server.SendAndForget( PacketToSend, tryToRoutePacketS2S );
		} //SendAndForget - fire and forget - no assymetric

		public void SendAndForget( string dataToSend, long socketID )
		{
			if( dataToSend == null )
			{
				throw new ArgumentNullException("dataToSend");
			}
			if( dataToSend.Equals(string.Empty) )
			{
				throw new ArgumentException("dataToSend");
			}
			_server.SendAndForget( dataToSend, socketID );
		} //SendAndForget - fire and forget - no assymetric

		public void SendAndForget( byte[] dataToSend, long socketID )
		{
			if( dataToSend == null )
			{
				throw new ArgumentNullException("dataToSend");
			}
			if( dataToSend.Length == 0 )
			{
				throw new ArgumentOutOfRangeException("dataToSend");
			}
			_server.SendAndForget( dataToSend, socketID );
		} //SendAndForget - fire and forget - no assymetric

		/// <summary>
		/// This method should only be called from the XMPPGateway
		/// when sending messages to other locales - i.e. - this only affects
		/// local connections
		/// </summary>
		internal void AddTranslationServiceToDomain( JabberIDDomain domain, TranslatorService service )
		{
			_translatorsByDomain.AddTranslator( domain, service );
		} //AddTranslationServiceToDomain

		/// <summary>
		/// This method should only be called from the XMPPGateway
		/// when sending messages to other locales - i.e. - this only affects
		/// local connections
		/// </summary>
		internal void RemoveTranslationServiceFromDomain( JabberIDDomain domain, JabberID serviceJid )
		{
			_translatorsByDomain.RemoveTranslator( domain, serviceJid );
		} //RemoveTranslationServiceFromDomain

		/// <summary>
		/// Returns a list of locales that can be translated.  This list may very from this server to remote
		/// servers.
		/// </summary>
		internal DiscoveryItems GetTranslationDiscoveryItemsForDomain( JabberIDDomain domain )
		{
			return _translatorsByDomain.GetTranslationDiscoveryItemsForDomain( domain );
		} //GetTranslationDiscoveryItemsForDomain
		#endregion //Authentication Management

		/// <summary>
		/// Where a JID is logged in, or what is known about it
		/// </summary>
		public enum JIDLoginStatus : int
		{
			LocallyOnline = 0,
			ClusterOnline = 1,
			ClusterUserButOffline = 2,
			ManagedGroup = 3,
			UnknownRootDomain = 4,
			UnknownComponentDomain = 5,
			UnknownRemoteDomain = 6,
		} //JIDLoginStatus
	} //SessionManager
}
