/*
 * Drives client SASL authentication as a stream feature negotiation. OnBeginNegotiate registers
 * handlers on the connection for challenge, success and failure packets, picks the
 * highest-priority client mechanism offered in the remote features and sends its request.
 * Challenges are answered through the current mechanism, a failure moves on to another mechanism,
 * and success marks the connection authenticated. Each path ends through Complete, passing an
 * exception when it fails, and OnEndNegotiate removes the three handlers.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.SASL
{
    /// <summary>
    /// Implements the SASL authentication <see cref="IStreamFeatureNegotiator" />
    /// </summary>
    [Traceable(TraceLevel.Info)]
    public class SASLStreamFeatureNegotiator : StreamFeatureNegotiatorBase<AuthMechanismsStreamFeature>
    {
        /// <summary>
        /// Type passed to the trace calls as the source.
        /// </summary>
        private static readonly Type _myType = typeof(SASLStreamFeatureNegotiator);

        /// <summary>
        /// Mechanism in use; it is replaced on each failure and is used to answer challenges.
        /// </summary>
        private AuthMechanism _currentAuthMechanism;
        /// <summary>
        /// Client mechanisms taken from the local feature; every mechanism selection draws from
        /// this list.
        /// </summary>
        private readonly AuthMechanisms _mechanisms;

        public SASLStreamFeatureNegotiator(AuthMechanismsStreamFeature localFeature)
            : base(localFeature)
        {
            _mechanisms = localFeature.ClientMechanisms;
        }

        /// <summary>
        /// Creates an initialized instance this class (see <see cref="IStreamFeatureNegotiator"/>)
        /// </summary>
        /// <param name="localFeature">The local stream feature modeling this behavior</param>
        /// <returns>An initialized instance of this class</returns>
        public override IStreamFeatureNegotiator CreateInstance(AuthMechanismsStreamFeature localFeature)
        {
            // Each call returns a new negotiator, so the per-negotiation state in
            // _currentAuthMechanism is not shared between negotiations.
            return new SASLStreamFeatureNegotiator(localFeature);
        }

        #region SASL Packet Handlers

        /// <summary>
        /// Receives a SASL challenge
        /// </summary>
        /// <param name="p"></param>
        private void IncomingSASLChallenge(Packet p)
        {
            // Tracing is checked first so the trace call is skipped when tracing is off.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("Client Auth", _myType, "Begin handling of an incoming SASL Challenge.");
            try
            {
                // The current mechanism turns the challenge into its reply packet, which is sent
                // without waiting for a response.
                SASLPacket newp = _currentAuthMechanism.GenerateResponse(WConvert.ToSASLChallengeResponse(p));
                Connection.SendAndForget(newp);
            }
            catch (Exception e)
            {
                // Any failure while answering ends the negotiation with that exception.
                this.Complete(e);
            }

            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("Client Auth", _myType, "End handling of an incoming SASL Challenge.");
        }

        /// <summary>
        /// Receives a response to a failed authentication mechanism
        /// </summary>
        /// <param name="p"></param>
        private void IncomingSASLFailure(Packet p)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("Client Auth", _myType, "Begin handling of an incoming SASL Failure.");
            try
            {
                // Converted first so the server's error value is at hand if no other mechanism can
                // be tried.
                SASLFailureResponse response = WConvert.ToSASLFailureResponse(p);

                bool raiseError = false;
                try
                {
                    // Picks the next mechanism from the remote features, given the one that just
                    // failed, and sends its request.
                    _currentAuthMechanism = _mechanisms.GetHighestPriorityMechanismInStreamFeatures(this.RemoteFeatures, _currentAuthMechanism);
                    this.Connection.SendAndForget(_currentAuthMechanism.GenerateMechanismRequest());
                }
                catch (NoMechanismsLoadedException)
                {
                    raiseError = true;
                }
                catch (NoMatchingMechanismsException)
                {
                    raiseError = true;
                }
                
                // Example: the server rejects the only shared mechanism, so selection throws
                // NoMatchingMechanismsException. The exception built here from the server's error
                // then reaches the outer catch and completes the negotiation with it.
                if ( raiseError )
                {
                    throw SASLException.GetSASLErrorExceptionFromErrorEnum(response.SASLErrorResponse);
                }
            }
            catch (Exception e)
            {
                this.Complete(e);
            }
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("Client Auth", _myType, "End handling of an incoming SASL Failure.");
        }

        /// <summary>
        /// Receives a SASL Success
        /// </summary>
        /// <param name="p"></param>
        private void IncomingSASLSuccess(Packet p)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("Client Auth", _myType, "Begin handling of an incoming SASL Success.");
            try
            {
                // Set before Complete so the connection is already authenticated when completion
                // runs.
                this.Connection.IsAuthenticated = true;
                this.Complete();
            }
            catch (Exception e)
            {
                this.Complete(e);
            }
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("Client Auth", _myType, "End handling of an incoming SASL Success.");
        }

        #endregion

        /// <summary>
        /// Called when the negotiation behavior begins
        /// </summary>
        public override void OnBeginNegotiate()
        {
            // add the handlers
            this.Connection.AddHandler(typeof(SASLChallengeResponse), IncomingSASLChallenge);
            // Handlers are added before the request is sent below, so a reply has a handler
            // waiting.
            this.Connection.AddHandler(typeof(SASLSuccessResponse), IncomingSASLSuccess);
            this.Connection.AddHandler(typeof(SASLFailureResponse), IncomingSASLFailure);

            try
            {
                _currentAuthMechanism = _mechanisms.GetHighestPriorityMechanismInStreamFeatures(this.RemoteFeatures);
                SASLMechanismRequest request = _currentAuthMechanism.GenerateMechanismRequest();

                if (WTrace.TraceEnabled)
                    WTrace.TraceInfo("Client Auth", _myType, "Beginning client authentication on the '{0}' realm with the '{1}' mechanism", Connection.ServerInformation.XMPPDomain, request.Mechanism);

                Connection.SendAndForget(request);
            }
            catch (NoMechanismsLoadedException)
            {
                // When no mechanism is loaded or matches, the negotiation ends without an error
                // and without marking the connection authenticated.
                this.Complete();
            }
            catch (NoMatchingMechanismsException)
            {
                this.Complete();
            }
        }

        /// <summary>
        /// Called when the negotiation behavior ends
        /// </summary>
        public override void OnEndNegotiate()
        {
            // remove our handler
            this.Connection.RemoveHandler(typeof(SASLChallengeResponse), IncomingSASLChallenge);
            // Removes the same three type and handler pairs that OnBeginNegotiate added.
            this.Connection.RemoveHandler(typeof(SASLSuccessResponse), IncomingSASLSuccess);
            this.Connection.RemoveHandler(typeof(SASLFailureResponse), IncomingSASLFailure);
        }

        /// <summary>
        /// Gets the mechanisms held by this object
        /// </summary>
        public AuthMechanisms Mechanisms
        {
            get
            {
                return _mechanisms;
            }
        }
    }
}
