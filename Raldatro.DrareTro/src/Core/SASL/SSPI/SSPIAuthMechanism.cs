/*
 * Runs SSPI authentication as a SASL mechanism on either the server or the client side, with one
 * state field moving from NotStarted through Negotiating to Completed. On the server,
 * GenerateChallenge(SASLMechanismRequest) resets the state and sends an empty challenge. Each
 * later client response then goes to GenerateChallenge(SASLResponse), which feeds the decoded
 * token to SspiHelper.GenerateServerContext until SSPI is done, then turns the account into a JID
 * and asks the principal delegate for an IPrincipal. On the client, GenerateMechanismRequest
 * resets the state and GenerateResponse feeds each server challenge to GenerateClientContext.
 * Tokens cross the wire base64 encoded in both directions.
 */
using System;
using System.Collections;
using System.Security.Principal;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;

namespace Raldatro.DrareTro.Core.SASL.SSPI
{
	/// <summary>
	/// A SASL authentication mechanism based on Windows SSPI.
	/// </summary>
	public abstract class SSPIAuthMechanism : AuthMechanism
	{
		/// <summary>
		/// The authentication mechanism
		/// </summary>
		public abstract string MechanismName
		{
			// Subclasses supply the SASL mechanism name. Name returns it, and through
			// InternalMechanismName every constructor also hands it to SspiHelper, so an override
			// is read before the subclass constructor body runs and should not depend on subclass
			// fields.
			get;
		}

		/// <summary>
		/// Based at XMPP identity... deprecated.
		/// </summary>
		public JabberID AuthorizationID
		{
			// A new, empty JabberID is built on each read; nothing here stores an authorization
			// identity.
			get{return new JabberID();}
		}

		/// <summary>
		/// Description of this authentication scheme
		/// </summary>
		public override string FriendlyName
		{
			get{return "SSPI NTLM Authentication";}
		}

		/// <summary>
		/// XMPP authentication mechanism name
		/// </summary>
		public override string Name
		{
			get{return MechanismName;}
		}
		
		/// <summary>
		/// Who is attempting authentication
		/// </summary>
		public JabberID User
		{
			get{return _user;}
			// The server side sets this in GenerateChallenge(SASLResponse) once SSPI reports done
			// and the account is not the guest account.
			set{_user = value;}
		}

		/// <summary>
		/// Shared by the server and client paths. GenerateChallenge(SASLMechanismRequest) and
		/// GenerateMechanismRequest reset it to NotStarted, and each round moves it toward
		/// Completed.
		/// </summary>
		private SSPIAuthState					_authState;

		private SspiHelper					_managedSecurityHelpers;

		/// <summary>
		/// Set only by the server constructor, and called once per successful login to turn the
		/// built JID and the socket ID into the Principal.
		/// </summary>
		private CreatePrincipalFromAuthenticatedUserDelegate _principalGenerator;

		private JabberID						_user;

		/// <summary>
		/// Set only by the server constructor and used as the domain part of the JID for an
		/// authenticated account; client-side instances leave it null.
		/// </summary>
		private string							_xmppDomainName;

		/// <summary>
		/// Initialize this instance of SSPI Client Mechanism. This is completely client-side!
		/// </summary>
		public SSPIAuthMechanism()
		{
			//Only perform client-side security!
			_managedSecurityHelpers		= new SspiHelper(InternalMechanismName);
		}

		/// <summary>
		/// Initialize this instance of SSPI Client Mechanism. This is completely client-side!
		/// </summary>
		public SSPIAuthMechanism(int mechanismPriority)
		{
			//Only perform client-side security!
			Priority					= mechanismPriority;
			_managedSecurityHelpers		= new SspiHelper(InternalMechanismName);
			
		}

		/// <summary>
		/// Initialize this instance of SSPI Client Mechanism. This is completely server-side
		/// </summary>
		public SSPIAuthMechanism(string xmppDomain, CreatePrincipalFromAuthenticatedUserDelegate principalGenerator)
		{
			//Only server-side security
			_managedSecurityHelpers		= new SspiHelper(InternalMechanismName);
			_xmppDomainName				= xmppDomain;
			_principalGenerator			= principalGenerator;
		}

		private JabberID DomainNameToJID(string domainUserName, string hostXMPPDomainName)
		{
			// The SSPI account name becomes the node part unchanged and the resource is empty, so
			// the result is a bare JID in the host XMPP domain.
			return new JabberID(domainUserName, hostXMPPDomainName, string.Empty);
		}

		/// <summary>
		/// Server mechanism request
		/// </summary>
		/// <param name="mechReq"></param>
		/// <returns></returns>
		public override SASLPacket GenerateChallenge(SASLMechanismRequest mechReq)
		{
			if(Trace.WTrace.TraceEnabled)
			{
				Trace.WTrace.TraceVerbose("SSPI", MyType, "Generating SSPI challenge");
			}
				
			byte[] clientData			= null;
			try
			{
				//decode the bas64 data.
				clientData				= Convert.FromBase64String(mechReq.CData);
			}
			catch(Exception ex)
			{
				if(Trace.WTrace.TraceEnabled)
				{
					Trace.WTrace.TraceError("SSPI", MyType, "Error decoding base64 from client. Returning bad protocol response: {0}", ex);
				}
				// Malformed base64 in the mechanism request ends negotiation with a bad-protocol
				// failure instead of an exception.
				return new SASLFailureResponse(mechReq.SocketID, SASLExceptionTypeEnum.BadProtocol);
			}
			
			// When the decoded initial data is non-empty, null is returned and the state is left
			// as it was; only an empty initial payload reaches the empty challenge below.
			if(clientData.Length > 0)
			{
				//this is invalid form experience
				if(Trace.WTrace.TraceEnabled)
				{
					Trace.WTrace.TraceVerbose("SSPI", MyType, "Generating challenge against empty byte array. Socket {0}", mechReq.SocketID);	
				}
				return null;
			}
			
			_authState					= SSPIAuthState.NotStarted;
			// The challenge carries no data, so the client's first SSPI token arrives as a SASL
			// response handled by the other GenerateChallenge overload.
			return new SASLChallengeResponse(mechReq.SocketID);
		}
		
		/// <summary>
		/// Server mechanism response
		/// </summary>
		/// <param name="responsePacket"></param>
		/// <returns></returns>
		public override SASLPacket GenerateChallenge(SASLResponse responsePacket)
		{
			SASLPacket challenge;
			// Parsing happens outside the try block, so a parse failure propagates to the caller
			// rather than becoming a temporary-failure response.
			SSPIResponse clientData		= SSPIResponse.Parse(responsePacket);
			
			SSPIChallenge sspiChallenge = null;
			SASLPacket serverResponse	= null;

			try
			{
				switch (_authState)
				{
					case SSPIAuthState.NotStarted:
					{
						if(Trace.WTrace.TraceEnabled)
						{
							Trace.WTrace.TraceVerbose("SSPI", MyType, "Starting SSPI challenge. Socket: {0}", responsePacket.SocketID);
						}
						sspiChallenge	= GenerateServerSSPIChallenge(clientData);

						//Error check the clientside
						if(sspiChallenge.LoginDenied)
						{
							if(Trace.WTrace.TraceEnabled)
							{
								Trace.WTrace.TraceVerbose("SSPI", MyType, "SSPI login denied. Socket: {0}", responsePacket.SocketID);
							}
							serverResponse	= new SASLFailureResponse(responsePacket.SocketID, SASLExceptionTypeEnum.NotAuthorized );
							_managedSecurityHelpers.Dispose();
							break;	
						}
						else
						{
							_authState	= SSPIAuthState.Negotiating;
							if(sspiChallenge.IsDone)
							{
								// When SSPI finishes in a single round, control jumps into the
								// Negotiating case with sspiChallenge already set, so the token is
								// not processed twice and the success path runs at once.
								goto case SSPIAuthState.Negotiating;
							}

							serverResponse	= new SASLChallengeResponse(responsePacket.SocketID, sspiChallenge.Base64EncodedData);
							break;						
						}
					}
					case SSPIAuthState.Negotiating:
					{
						if(sspiChallenge == null)
						{
							sspiChallenge	= GenerateServerSSPIChallenge(clientData);
						}
						if(sspiChallenge.LoginDenied)
						{
							if(Trace.WTrace.TraceEnabled)
							{
								Trace.WTrace.TraceVerbose("SSPI", MyType, "SSPI login denied. Socket: {0}", responsePacket.SocketID);
							}
							serverResponse	= new SASLFailureResponse(responsePacket.SocketID, SASLExceptionTypeEnum.NotAuthorized );
							_managedSecurityHelpers.Dispose();
							break;
						}
						if(sspiChallenge.IsDone)
						{
							_authState		= SSPIAuthState.Completed;
							// The name is read before the helper is disposed at the end of this
							// block. It is compared lower-cased, so guest in any casing is refused
							// with NotAuthorized, while the state is Completed either way.
							string account = _managedSecurityHelpers.GetName();

							//Since we're acting as a domain-level component. If this guest account
							//attempted to login... something is horribly wrong... deny him!
							if(account.ToLower().Equals("guest"))
							{
								if(Trace.WTrace.TraceEnabled)
								{
									Trace.WTrace.TraceWarning("SSPI", MyType, "Rejecting Guest account login. Socket: {0}", responsePacket.SocketID);
								}
								serverResponse	= new SASLFailureResponse(responsePacket.SocketID, SASLExceptionTypeEnum.NotAuthorized);
							}
							else
							{								
								_user			   = DomainNameToJID(account, _xmppDomainName);
								// The delegate receives the JID built from the account, so the
								// principal it returns is tied to the account name within the
								// configured XMPP domain.
								Principal		   = _principalGenerator(_user, responsePacket.SocketID);

								if(Trace.WTrace.TraceEnabled)
								{
									Trace.WTrace.TraceVerbose("SSPI", MyType, "SSPI challenge complete on socket {0} for user {1}. JID: {2}", 
										responsePacket.SocketID, account, _user);
								}
								serverResponse	= new SASLSuccessResponse();
							}
							_managedSecurityHelpers.Dispose();
						}
						else
						{
							serverResponse	= new SASLChallengeResponse(responsePacket.SocketID, sspiChallenge.Base64EncodedData);
						}
						break;
					}
					case SSPIAuthState.Completed:
					{
						if(Trace.WTrace.TraceEnabled)
						{
							Trace.WTrace.TraceWarning("SSPI", MyType, "Received SSPI challenge for completed negotiation. Socket: {0}", responsePacket.SocketID);
						}
						// A response arriving after completion gets no reply: serverResponse stays
						// null and null is returned.
						break;
					}
				}
				challenge		= serverResponse;
			}
			catch(Exception ex)
			{
				if(Trace.WTrace.TraceEnabled)
				{
					Trace.WTrace.TraceError("SSPI", MyType, "Error handling response from client: {0}", ex);
				}
				// Any exception inside the state machine, including one from SSPI or from base64
				// decoding of the token, becomes a temporary authentication failure for that
				// socket.
				serverResponse		= new SASLFailureResponse(responsePacket.SocketID, 
					SASLExceptionTypeEnum.TemporaryAuthenticationFailure );
				challenge			= serverResponse;
			}

			return challenge;
		}

		private SSPIResponse GenerateClientSSPIChallenge(SSPIChallenge dataFromServer)
		{
			if(Trace.WTrace.TraceEnabled)
			{
				Trace.WTrace.TraceVerbose("SSPI", MyType, "Generating Client SSPI Challenge");
			}
			bool done = false;
			byte[] dataToServer;
			// The server's token is decoded and passed to the client context, and SSPI sets done
			// when the client side needs no further rounds.
			_managedSecurityHelpers.GenerateClientContext( Convert.FromBase64String(dataFromServer.Base64EncodedData), out dataToServer, ref done );
			return new SSPIResponse() { IsDone = done, Base64EncodedData = Convert.ToBase64String(dataToServer) };
		}

		/// <summary>
		/// Generates the initial client mechanism request.
		/// </summary>
		/// <returns></returns>
		public override SASLMechanismRequest GenerateMechanismRequest()
		{			
			// Resetting here lets the same instance start a fresh client negotiation, and the
			// first challenge after it is handled by the NotStarted case.
			_authState					= SSPIAuthState.NotStarted;
			return base.GenerateMechanismRequest();
		}

		/// <summary>
		/// Client Challenge Response
		/// </summary>
		/// <param name="challengePacket"></param>
		/// <returns></returns>
		public override SASLPacket GenerateResponse(SASLChallengeResponse challengePacket)
		{
			SSPIChallenge challenge		= SSPIChallenge.Parse(challengePacket);
			SSPIResponse response		= null;
			
			switch (_authState)
			{
				case SSPIAuthState.NotStarted:
				{
					response			= GenerateClientSSPIChallenge(challenge);
					// The first client round moves to Negotiating without checking IsDone, so
					// completion is recorded only from the second challenge onward.
					_authState			= SSPIAuthState.Negotiating;

					break;
				}
				case SSPIAuthState.Negotiating:
				{
					response			= GenerateClientSSPIChallenge(challenge);
					if(response.IsDone)
					{
						if(Trace.WTrace.TraceEnabled)
						{
							Trace.WTrace.TraceVerbose("SSPI", MyType, "SSPI is Client-Side Complete on socket {0}", challengePacket.SocketID);
						}
						_authState					= SSPIAuthState.Completed;
					}
					break;
				}
			}
			
			// The token produced in either case goes back base64 encoded inside a SASL response
			// for the same socket.
			return new SASLResponse(challengePacket.SocketID, response.Base64EncodedData);
		}
		
		private SSPIChallenge GenerateServerSSPIChallenge(SSPIResponse dataFromClient)
		{
			if(Trace.WTrace.TraceEnabled)
			{
				Trace.WTrace.TraceVerbose("SSPI", MyType, "Generating SSPI challenge");
			}
			byte[] dataToClient;
			bool done					= false;
			SSPIChallenge challenge		= new SSPIChallenge();
			
			bool loggedOn = _managedSecurityHelpers.GenerateServerContext(
				Convert.FromBase64String(dataFromClient.Base64EncodedData), out dataToClient, ref done );
			// A false result from GenerateServerContext marks the login as denied and no token is
			// encoded, so callers check LoginDenied before IsDone or the data.
			if(!loggedOn)
			{
				challenge.LoginDenied		= true;
				return challenge;
			}
			
			challenge.IsDone				= done;
			challenge.Base64EncodedData	= Convert.ToBase64String(dataToClient);
			return challenge;
		}

		/// <summary>
		/// A delegate invoked when a login succeeds that returns an IPrincipal that represents the authenticated user.
		/// </summary>
		public delegate IPrincipal CreatePrincipalFromAuthenticatedUserDelegate(JabberID authID, long socketID);
	}
}
