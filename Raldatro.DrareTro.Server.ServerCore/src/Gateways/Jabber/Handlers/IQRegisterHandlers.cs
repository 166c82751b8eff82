/*
 * Handles in-band registration requests on the Jabber gateway. RegisterRequestHandler passes the
 * transaction to the base class, and the InboundIQRequestToServer override decides between a
 * redirect, a refusal, a password change or a new account. Each refusal is reported through
 * SessionManager.Server.HandleException and signalled by returning null, while success returns an
 * IQ result. New accounts go through the static RegisterUser, which updates four static
 * performance counters that every instance shares and that the static constructor sets up.
 */
using System;
using Raldatro.Net.Security;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Register;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Discovery;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
	[Traceable(TraceLevel.Low)]
	[Feature("jabber:iq:register")]
	public class IQRegisterHandlers : IQPacketHandlerBase
	{
		private JabberGateway _jabberGateway;

		/// <summary>
		/// Shared by all instances and by the static RegisterUser; the two total counters start at
		/// zero when the type is first used, while the per-second counters are left as the monitor
		/// supplies them.
		/// </summary>
		static private SafePerformanceCounter _registrationSuccess;
		static private SafePerformanceCounter _registrationsPerSecond;
		static private SafePerformanceCounter _registrationFailures;
		static private SafePerformanceCounter _registrationFailuresPerSecond;

		static IQRegisterHandlers()
		{
			_registrationSuccess = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Successful Account Creations");
			_registrationFailures = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Account Creation Failures");
			_registrationsPerSecond = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Account Creations / Sec");
			_registrationFailuresPerSecond = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Account Creation Failures / Sec");
			_registrationSuccess.RawValue = 0;
			_registrationFailures.RawValue = 0;
			// RegisterUser is static and has no instance MyType for tracing, so it uses this
			// stored type instead.
			_regType = typeof(IQRegisterHandlers);
		}


		public IQRegisterHandlers(JabberGateway gw) : base(gw)
		{
			_jabberGateway = gw;
		}

        [HandlesPacketOfType(typeof(RegisterRequest), false, false, false)]
        public void RegisterRequestHandler(PacketTransaction pt)
        {
	
            BasicIQRequestHandler(pt);
        }


        protected override Raldatro.DrareTro.Core.IQ.IQResultPacket InboundIQRequestToServer(Raldatro.DrareTro.Core.IQ.IQPacket p)
		{
			RegisterRequest rr = Raldatro.DrareTro.Core.WConvert.ToRegisterRequest(p);

            // The redirect setting is checked before everything else. While it is on, every
            // request is turned away, including password changes from authenticated users and
            // requests on unencrypted streams.
            if (_jabberGateway.Configuration.JEP77RedirectOnRegister)
            {
                // A blank or whitespace-only target raises the redirect without a target.
                // Otherwise the trimmed value is used, so " host " becomes "host".
                if (_jabberGateway.Configuration.JEP77RedirectOnRegisterTarget.Trim().Equals(String.Empty))
                {
                    SessionManager.Server.HandleException(new RedirectPacketException("Registration is not supported on this server", rr));
                }
                else
                {
                    RedirectPacketException ex = new RedirectPacketException("Registration is not supported on this server", rr);
                    ex.RedirectTarget = _jabberGateway.Configuration.JEP77RedirectOnRegisterTarget.Trim();
                    SessionManager.Server.HandleException(ex);
                }

                // Null tells the caller that no result packet is sent; the error has already been
                // raised through HandleException.
                return null;
            }


            XMPPSocket s = SessionManager.GetXMPPSocket(p.SocketID);

			// SecureProtocol None means no TLS has been negotiated on this socket, so registration
			// is refused but the stream continues.
			if (_jabberGateway.Configuration.JEP77StreamEncryptionRequired && (s.NetworkStream.SecureProtocol == SupportedSecureProtocol.None))
			{
				SessionManager.Server.HandleException(new NotAuthorizedPacketException("The stream must be encrypted before registering.", rr, PacketExceptionActionTypeEnum.ContinueStream));
				return null;
			}

			if (!JabberID.ValidateUserText(rr.Username))
			{
				SessionManager.Server.HandleException(new JIDMalformedPacketException("The User Name Failed to pass NodePrep.", rr, PacketExceptionActionTypeEnum.Unrecoverable));
				return null;
			}

			JabberID JID = new JabberID(rr.Username + "@" + SessionManager.GetDomain(rr.SocketID));

			if (rr.Username.Equals(String.Empty))
			{
				SessionManager.Server.HandleException(new BadRequestPacketException("Username must not be empty.", rr, PacketExceptionActionTypeEnum.Unrecoverable));
				return null;
			}

			if (rr.Password.Equals(String.Empty))
			{
				SessionManager.Server.HandleException(new BadRequestPacketException("Password must not be empty.", rr, PacketExceptionActionTypeEnum.Unrecoverable));
				return null;
			}

			// An authenticated socket always takes the password-change path. JEP77Enabled is not
			// consulted here, because it only gates new accounts.
			if (SessionManager.IsAuthenticated(rr.SocketID))
			{
				//this is an exsiting user trying to change their password.
				if (!_jabberGateway.Configuration.JEP77EnablePasswordChange)
				{
					SessionManager.Server.HandleException(new NotAllowedPacketException("Password changing is disabled.", rr, PacketExceptionActionTypeEnum.ContinueStream));
					return null;
				}

				JabberID authenticatedUser = rr.From;
                JabberID jidToChangePasswordOf = null;

                //Check each allowing policy, and if one allows it, grant password change
                if (authenticatedUser.Equals(JID, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
                {
                    jidToChangePasswordOf = authenticatedUser;
                }
                else if (SessionManager.CanUserPerformPolicy(authenticatedUser.Server, "register_change_passwords", p.SocketID))
                {
                    jidToChangePasswordOf = JID;
                }
                else
                {
                    SessionManager.Server.HandleException(new ForbiddenPacketException(String.Format("'{0}' is forbidden to change the pasword of '{1}'.",authenticatedUser.JabberIDNoResource, JID.JabberIDNoResource), rr, PacketExceptionActionTypeEnum.Recoverable));
                    return null;
                }

				try
				{
					// The user manager is chosen by the server of the account being changed, which
					// may differ from the sender's.
					UserManagerConfig umc = SessionManager.GetUserManagerConfig(jidToChangePasswordOf.Server);
					umc.UserManagerInstance.UpdateUserPassword(jidToChangePasswordOf, rr.Password);
					
					return new Raldatro.DrareTro.Core.IQ.IQResultResponse(p.ID, p.SocketID);
				}
				catch (MaintainUserException e)
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceError("IQ:Register", MyType, "Exception while updating user password: {0}", e);
					}

					// A user-store rejection ends the stream, whereas an unsupported operation
					// (next catch) keeps it open; any other exception is traced and rethrown
					// unchanged.
					SessionManager.Server.HandleException(new NotAcceptablePacketException(e.Message, rr, PacketExceptionActionTypeEnum.Unrecoverable));
					return null;
				}
				catch (NotImplementedException e)
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceError("IQ:Register", MyType, "Exception while updating user password: {0}", e);
					}

					SessionManager.Server.HandleException(new NotAcceptablePacketException("This server does not support password changes", rr, PacketExceptionActionTypeEnum.ContinueStream));
					return null;
				}
                catch (Exception e)
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceError("IQ:Register", MyType, "Exception while updating user password: {0}", e);
                    }

                    throw;
                }
            }

			// If we get here, it's a new user
			if (!_jabberGateway.Configuration.JEP77Enabled)
			{
				// Only new-account requests reach this check.
				SessionManager.Server.HandleException(new ForbiddenPacketException("Registration is not allowed on this server.", p));
                return null;
			}
			
			if (RegisterUser(this.SessionManager, rr, rr.Key, JID, rr.Password))
			{
				Raldatro.DrareTro.Core.IQ.IQResultResponse r = new Raldatro.DrareTro.Core.IQ.IQResultResponse(p.ID, rr.SocketID);
				// The result is stamped as coming from the domain served on the requesting socket.
				r.From = new JabberID(this.SessionManager.GetDomain(rr.SocketID));
				return r;
			}
            
			return null;
				
		}

		/// <summary>
		/// Returns true only when the account was created. It returns false when the domain's user
		/// manager lacks user management, and also when the store throws MaintainUserException,
		/// after reporting the error. Other exceptions propagate, and only MaintainUserException
		/// moves the failure counters.
		/// </summary>
		public static bool RegisterUser(SessionManager sm, Packet originalPacket, string userToken, JabberID JID, string password)
		{
			try
			{
				UserManagerConfig umc = sm.GetUserManagerConfig(JID.Server);

				if (umc.SupportsUserManagement)
				{
					//create the user account
				    umc.UserManagerInstance.AddUser(JID, password);

                    // Runs only after AddUser succeeds, so a failed add leaves the role cache
                    // untouched.
                    umc.UserManagerInstance.AppendUserToAllUsersRoleCache(JID);

					_registrationsPerSecond.Increment();
					_registrationSuccess.Increment();

					// Records the open-registration stream feature as applied on the originating
					// socket.
					sm.StreamFeatureApplied(originalPacket.SocketID, OpenRegistrationStreamFeature.Name);

					return true;
				}
				else
				{
					sm.Server.HandleException(new FeatureNotImplementedPacketException("Registration is not implemented by this server", originalPacket, PacketExceptionActionTypeEnum.ContinueStream));
				}
			}
			catch (MaintainUserException e)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError("IQ:Register", _regType, "Register User Failure: {0}", e);
				}
				
				// A JID local to this cluster gets a conflict error; otherwise the error comes
				// from a remote server creating the user over s2s and is reported as not
				// acceptable.
				if (sm.IsJIDLocalToCluster(JID))
				{   //-- this error occurred on the originating server
					sm.Server.HandleException(new ConflictPacketException(e.Message, originalPacket,
						PacketExceptionActionTypeEnum.Unrecoverable));
				}
				else
				{	//-- this error occurred on a destination server we are creating a user for through s2s
					sm.Server.HandleException(new NotAcceptablePacketException(e.Message, originalPacket,
						PacketExceptionActionTypeEnum.Unrecoverable));
				}

				_registrationFailuresPerSecond.Increment();
				_registrationFailures.Increment();
			}

			return false;
		}

		static Type _regType;
	}
}
