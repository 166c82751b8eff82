using System;
using Raldatro.Trace;
using System.Threading;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL
{
    /// <summary>
    /// Used to completely negotiate client side authentication.
    /// </summary>
    [Raldatro.Trace.Traceable(TraceLevel.VERBOSE), Obsolete("Authentication should be handled with the Session.Login method or the new SASLStreamFeatureNegotiator and a call to Session.BeginOpenStream")]
    public sealed class ClientAuthenticator
    {
        /// <summary>
        /// Public and mutable static value: changing it changes the timeout for every Auth overload
        /// that does not take one, across all instances.
        /// </summary>
        public static int DEFAULT_TIMEOUT = 20000; // 20 Seconds

        AuthMechanisms _mechanisms = new AuthMechanisms();
        AuthAsyncResult _asyncResult;
        AuthMechanism _currentAuthMechanism;

        Type _myType;
        string _realm;
        Stream.StreamFeaturesResponse _remoteFeatures;
        string _requestedResource;
        JabberID _resultJID;
        Session _session;
        int _timeout = DEFAULT_TIMEOUT;

        /// <summary>
        /// Constructor for this object.
        /// </summary>
        /// <param name="s">Session to use for this objects work.</param>
        public ClientAuthenticator(Session s)
        {
            _session = s;
            // Subscribed once in the constructor and never removed, so the session keeps this
            // authenticator alive for as long as the session lives.
            _session.StreamCloseEvent += new Session.StreamCloseEventEventHandler(_session_StreamCloseEvent);

            _myType = this.GetType();
        }

        /// <summary>
        /// Handle incoming stream close messages asynchronously.
        /// </summary>
        /// <param name="Reason">Why did the stream close?</param>
        private void _session_StreamCloseEvent(ConnectionCloseReason Reason)
        {
            try
            {
                // A close after authentication has finished is ignored. A close while still
                // waiting ends the operation with UnexpectedStreamCloseException. If BeginAuth has
                // never been called, there is no operation to end and the close is ignored.
                if (_asyncResult != null && !_asyncResult.OurWaitHandle.WaitOne(0, false))
                {
                    // stream is closing while we're still waiting on auth to complete?!
                    throw new UnexpectedStreamCloseException();
                }

            }
            catch (Exception ex)
            {
                HandleAsynchronousException(ex);
            }
        }

        private void AfterAuthOpenStreamAsyncCallback(IAsyncResult ar)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("Client Auth", _myType, "Begin handling after auth open stream complete.");
            }

            // Authentication has succeeded by this point, so the stream was reopened and the new
            // feature list replaces the old one. Resource binding is required here: if the server
            // does not offer it, the whole login fails.
            try
            {
                // complete the open stream operation
                _remoteFeatures = this._session.EndOpenStream(ar);

                // resource bind...required per the spec
                Stream.ResourceBindStreamFeature rbsf = new Stream.ResourceBindStreamFeature();
                if (!rbsf.ContainedInFeatures(_remoteFeatures))
                {
                    throw new ServerDoesntSupportResourcesException();
                }

                IQ.ResourceBinding.ResourceBindRequest binding = new IQ.ResourceBinding.ResourceBindRequest(_requestedResource);
                _session.BeginSend(binding, new AsyncCallback(ResourceBoundAsyncCallback));

            }
            catch (Exception ex)
            {
			    HandleAsynchronousException(ex);
            }

            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("Client Auth", _myType, "End handling after auth open stream complete.");
            }
        }



        /// <summary>
        /// Used to begin synchronously executing the client authentication process.
        /// </summary>
        /// <param name="receivedStreamFeatures">The stream features payload received from our peer.</param>
        /// <param name="realm">The remote name space</param>
        /// <returns>The result of authentication.</returns>
        public AuthResult Auth(Stream.StreamFeaturesResponse receivedStreamFeatures, string realm)
        {
            // Each synchronous overload sets _timeout before BeginAuth, because EndAuth reads the
            // field rather than a parameter. An empty string for the resource asks the server to
            // pick one.
            _timeout = DEFAULT_TIMEOUT;

            return EndAuth(BeginAuth(receivedStreamFeatures, string.Empty, realm, null, null));
        }

        /// <summary>
        /// Used to begin a synchronous authentication.
        /// </summary>
        /// <param name="requestedResource">The resource we are logging in with.</param>
        /// <param name="receivedStreamFeatures">The received stream features from the peer.</param>
        /// <param name="realm">The remote namespace.</param>
        /// <returns>The result of authentication.</returns>
        public AuthResult Auth(Stream.StreamFeaturesResponse receivedStreamFeatures, string requestedResource, string realm)
        {
            _timeout = DEFAULT_TIMEOUT;

            return EndAuth(BeginAuth(receivedStreamFeatures, requestedResource, realm, null, null));
        }

        /// <summary>
        /// Used to synchronously execute the client authentication process.
        /// </summary>
        /// <param name="msTimeout">Millisecond timeout for authentication completion.</param>
        /// <param name="receivedStreamFeatures">The stream features payload received from our peer.</param>
        /// <param name="realm">The remote name space</param>
        /// <returns>The result of authentication.</returns>
        public AuthResult Auth(int msTimeout, Stream.StreamFeaturesResponse receivedStreamFeatures, string realm)
        {
            _timeout = msTimeout;

            return EndAuth(BeginAuth(receivedStreamFeatures, string.Empty, realm, null, null));
        }

        /// <summary>
        /// Used to begin a synchronous authentication.
        /// </summary>
        /// <param name="msTimeout">Millisecond timeout for the total operation.</param>
        /// <param name="requestedResource">The resource we are logging in with.</param>
        /// <param name="receivedStreamFeatures">The received stream features from the peer.</param>
        /// <param name="realm">The remote namespace.</param>
        /// <returns>The result of authentication.</returns>
        public AuthResult Auth(int msTimeout, Stream.StreamFeaturesResponse receivedStreamFeatures, string requestedResource, string realm)
        {
            _timeout = msTimeout;

            return EndAuth(BeginAuth(receivedStreamFeatures, requestedResource, realm, null, null));
        }

        /// <summary>
        /// Used to begin the client authentication process.
        /// </summary>
        /// <param name="receivedStreamFeatures">The stream features payload received from our peer.</param>
        /// <param name="requestedResource">The requested resource from the remote peer.</param>
        /// <param name="realm">The remote name space</param>
        /// <param name="callback">Completion callback.</param>
        /// <param name="state">Any user defined state data.</param>
        /// <returns>IAsyncResult for this operation.</returns>
        public IAsyncResult BeginAuth(Stream.StreamFeaturesResponse receivedStreamFeatures, string requestedResource, string realm, AsyncCallback callback, object state)
        {
            // Each check throws before any state changes, so a rejected call leaves a finished
            // earlier result and the session handlers as they were.
            if (_mechanisms.Count == 0)
            {
                throw new NoMechanismsLoadedException();
            }

            if (_asyncResult != null)
            {
                // A zero wait only tests the handle. A previous run that has completed may be
                // replaced, but one still in progress may not.
                if (_asyncResult.OurWaitHandle.WaitOne(0, false) == false)
                {
                    throw new NotSupportedException("This ClientAuthenticator is already processing a request.  Multiple simultaneous requests are not supported.");
                }
            }

            if (receivedStreamFeatures == null)
            {
                throw new ArgumentNullException("receivedStreamFeatures");
            }

            if (requestedResource == null)
            {
                throw new ArgumentNullException("requestedResource");
            }

            if (realm == null)
            {
                throw new ArgumentNullException("realm");
            }

            // get highest priority mechanism allowed by the server
            _currentAuthMechanism = _mechanisms.GetHighestPriorityMechanismInStreamFeatures(receivedStreamFeatures);

            _requestedResource = requestedResource;

            _realm = realm;
            _asyncResult = new AuthAsyncResult(callback, state);
            _remoteFeatures = receivedStreamFeatures;

            // The handlers are added before the mechanism request is sent, so a quick challenge or
            // reply cannot arrive with no handler in place. EndAuth removes them.
            _session.AddHandler(typeof(SASLChallengeResponse), new PacketFactory.PacketReceivedDelegate(IncomingSASLChallenge));
            _session.AddHandler(typeof(SASLSuccessResponse), new PacketFactory.PacketReceivedDelegate(IncomingSASLSuccess));
            _session.AddHandler(typeof(SASLFailureResponse), new PacketFactory.PacketReceivedDelegate(IncomingSASLFailure));

            SASLMechanismRequest submission = _currentAuthMechanism.GenerateMechanismRequest();

            if (WTrace.TraceEnabled == true)
            {
                WTrace.TraceInfo("Client Auth", _myType, "Beginning client authentication on the '{0}' realm with the '{1}' mechanism", realm, submission.Mechanism);
            }

            _session.SendAndForget(submission);

            return _asyncResult;
        }

        /// <summary>
        /// Called to end an authentication operation.
        /// </summary>
        /// <param name="ar">The IAsyncResult returned from the BeginAuth call.</param>
        /// <returns>The result of authentication.</returns>
        public AuthResult EndAuth(IAsyncResult ar)
        {
            try
            {
                // A timeout of zero means wait forever. Otherwise, running out of time throws, and
                // the handlers are still removed in the finally block.
                if (_timeout == 0)
                {
                    _asyncResult.AsyncWaitHandle.WaitOne();
                }
                else
                {
                    if (!_asyncResult.OurWaitHandle.WaitOne(_timeout, false))
                    {
                        throw new Raldatro.DrareTro.Base.TimeoutException("Timeout waiting for auth to complete.");
                    }
                }
            }
            finally
            {
                try
                {
                    // Each removal builds a new delegate for the same instance method; removal
                    // depends on delegate equality, which matches the target and method, not the
                    // object instance. Errors here are ignored so they cannot hide the real
                    // outcome.
                    _session.RemoveHandler(typeof(SASLChallengeResponse), new PacketFactory.PacketReceivedDelegate(IncomingSASLChallenge));
                    _session.RemoveHandler(typeof(SASLSuccessResponse), new PacketFactory.PacketReceivedDelegate(IncomingSASLSuccess));
                    _session.RemoveHandler(typeof(SASLFailureResponse), new PacketFactory.PacketReceivedDelegate(IncomingSASLFailure));
                }
                catch
                {
                }
            }

            // An exception captured on a callback thread is rethrown here on the caller's thread,
            // so a failed Auth call throws instead of returning a failure result.
            if (_asyncResult.AsyncException != null)
            {
                throw _asyncResult.AsyncException;
            }

            if (WTrace.TraceEnabled)
            {
                if (_asyncResult.Result.CompletionType == AuthCompletionTypeEnum.Failure)
                {
                    WTrace.TraceInfo("Client Auth", _myType, "Completed client authentication with the following error type: {0}", _asyncResult.Result.SASLFailureReason);
                }
                else
                {
                    WTrace.TraceInfo("Client Auth", _myType, "Successfully completed client authentication.");
                }
            }

            return _asyncResult.Result;
        }

        /// <summary>
        /// The single path every callback uses to end the run with an error; it records the
        /// exception and releases any waiter.
        /// </summary>
        private void HandleAsynchronousException(Exception ex)
        {
            AuthResult result = new AuthResult(AuthCompletionTypeEnum.Failure, ex, _currentAuthMechanism);
            _asyncResult.AsyncException = ex;
            _asyncResult.SetComplete(result);
         }

        /// <summary>
        /// Receives an incoming challenge from the remote peer.
        /// </summary>
        /// <param name="p"></param>
        private void IncomingSASLChallenge(Packet p)
        {
            if (WTrace.TraceEnabled == true)
            {
                WTrace.TraceVerbose("Client Auth", _myType, "Begin handling of an incoming SASL Challenge.");
            }

            try
            {
                SASLChallengeResponse response = WConvert.ToSASLChallengeResponse(p);
                SASLPacket submission = _currentAuthMechanism.GenerateResponse(response);
                _session.SendAndForget(submission);
            }
            catch (Exception ex)
            {
                HandleAsynchronousException(ex);
            }

            if (WTrace.TraceEnabled == true)
            {
                WTrace.TraceVerbose("Client Auth", _myType, "End handling of an incoming SASL Challenge.");
            }
        }

        /// <summary>
        /// Receives an incoming failure response from the remote peer.
        /// </summary>
        /// <param name="p"></param>
        private void IncomingSASLFailure(Packet p)
        {
            if (WTrace.TraceEnabled == true)
            {
                WTrace.TraceVerbose("Client Auth", _myType, "Begin handling of an incoming SASL Failure.");
            }

            try
            {
                SASLFailureResponse response = WConvert.ToSASLFailureResponse(p);

                // try the next mechanism
                bool bFailedToFindMechanism = false;
                try
                {
                    _currentAuthMechanism = _mechanisms.GetHighestPriorityMechanismInStreamFeatures(_remoteFeatures, _currentAuthMechanism);
                    _session.SendAndForget(_currentAuthMechanism.GenerateMechanismRequest());
                }
                catch (NoMechanismsLoadedException)
                {
                    bFailedToFindMechanism = true;
                }
                catch (NoMatchingMechanismsException)
                {
                    bFailedToFindMechanism = true;
                }

                if (bFailedToFindMechanism == true)
                {
                    AuthResult result = new AuthResult(AuthCompletionTypeEnum.Failure, response.SASLErrorResponse, _currentAuthMechanism);
                    _asyncResult.SetComplete(result);
                }
            }
            catch (Exception ex)
            {
                HandleAsynchronousException(ex);
            }

            if (WTrace.TraceEnabled == true)
            {
                WTrace.TraceVerbose("Client Auth", _myType, "End handling of an incoming SASL Failure.");
            }
        }


        /// <summary>
        /// Receives an incoming success response from the remote peer.
        /// </summary>
        /// <param name="p"></param>
        private void IncomingSASLSuccess(Packet p)
        {
            if (WTrace.TraceEnabled == true)
            {
                WTrace.TraceVerbose("Client Auth", _myType, "Begin handling of an incoming SASL Success.");
            }

            try
            {
                // A successful SASL exchange requires a fresh stream; resource binding goes on in
                // AfterAuthOpenStreamAsyncCallback once the new features arrive.
                _session.BeginOpenStream(_realm, _timeout, new AsyncCallback(AfterAuthOpenStreamAsyncCallback), null);
            }
            catch (Exception ex)
            {
                HandleAsynchronousException(ex);
            }

            if (WTrace.TraceEnabled == true)
            {
                WTrace.TraceVerbose("Client Auth", _myType, "End handling of an incoming SASL Success.");
            }

        }

        void ResourceBoundAsyncCallback(IAsyncResult ar)
        {
            if (WTrace.TraceEnabled == true)
            {
                WTrace.TraceVerbose("Client Auth", _myType, "Begin handling resource bind response packet.");
            }

            try
            {
                Packet packet = _session.EndSend(ar);
                if (packet is IQ.ResourceBinding.ResourceBindResponse)
                {
                    IQ.ResourceBinding.ResourceBindResponse resourceBindResponse = WConvert.ToResourceBindResponse(packet);

                    _resultJID = resourceBindResponse.JID;

                    Stream.SessionStreamFeature sessionStreamFeature = new DrareTro.Core.Stream.SessionStreamFeature();
                    // The session request is sent only when the server advertises it; otherwise
                    // the run succeeds as soon as the resource is bound.
                    if (sessionStreamFeature.ContainedInFeatures(_remoteFeatures) == true)
                    {
                        // session
                        IQ.Session.SessionRequest sessionRequest = new DrareTro.Core.IQ.Session.SessionRequest(new JabberID(resourceBindResponse.JID.Server));
                        _session.BeginSend(sessionRequest, new AsyncCallback(SessionEstablishedAsyncCallback));
                    }
                    else
                    {
                        AuthResult result = new AuthResult(AuthCompletionTypeEnum.Success, _resultJID, _currentAuthMechanism);
                        _asyncResult.SetComplete(result);
                    }
                    
                }
                else
                {
                    if (packet == null)
                    {
                        throw new InvalidResourceBindingResponseReceivedException("Null");
                    }
                    throw new InvalidResourceBindingResponseReceivedException(packet.GetXML());
                }
            }
            catch (Exception ex)
            {
                HandleAsynchronousException(ex);
            }

            if (WTrace.TraceEnabled == true)
            {
                WTrace.TraceVerbose("Client Auth", _myType, "End handling resource bind response packet.");
            }
        }

        void SessionEstablishedAsyncCallback(IAsyncResult ar)
        {
            if (WTrace.TraceEnabled == true)
            {
                WTrace.TraceVerbose("Client Auth", _myType, "Begin handling session response packet.");
            }

            try
            {
                Packet packet = _session.EndSend(ar);

                // A null reply fails the is-check and then throws NullReferenceException on
                // GetXML; HandleAsynchronousException still records it as a failure.
                if (!(packet is IQ.IQResultResponse))
                {
                    throw new InvalidResourceBindingResponseReceivedException(packet.GetXML());
                }

                AuthResult result = new AuthResult(AuthCompletionTypeEnum.Success, _resultJID, _currentAuthMechanism);
                _asyncResult.SetComplete(result);
            }
            catch (Exception ex)
            {
                HandleAsynchronousException(ex);
            }

            if (WTrace.TraceEnabled == true)
            {
                WTrace.TraceVerbose("Client Auth", _myType, "End handling session response packet.");
            }
        }

        /// <summary>
        /// Used to place all possible Authentication methods that we can use.
        /// </summary>
        public AuthMechanisms Mechanisms
        {
            get { return _mechanisms; }
        }

    }
}
