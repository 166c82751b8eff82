namespace Raldatro.DrareTro.Core.TLS
{
	using System;
	using Raldatro.Net.Security;
	using Raldatro.DrareTro;
	using Raldatro.Trace;

	/// <summary>
	/// Defines Proceed Negotiation
	/// </summary>
	[Traceable(TraceLevel.Entry)]
	public class TlsStreamFeatureNegotiator : StreamFeatureNegotiatorBase<Core.Stream.StartTLSStreamFeature> 
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TlsStreamFeatureNegotiator"/> class.
		/// </summary>
		/// <param name="localFeature">The local feature.</param>
		public TlsStreamFeatureNegotiator(Core.Stream.StartTLSStreamFeature localFeature) : base(localFeature) 
		{
		}

		#region IStreamFeatureNegotiator Members

		/// <summary>
		/// Creates an instance of IFeatureNegotiator
		/// </summary>
		/// <param name="localFeature">The local instance of the feature</param>
		/// <returns>An instanec of IFeatureNegotiator</returns>
		public override IStreamFeatureNegotiator CreateInstance(Core.Stream.StartTLSStreamFeature localFeature) 
		{
			// Each negotiator instance carries its own local feature, so a fresh one is built
			// rather than sharing this instance across connections.
			return new TlsStreamFeatureNegotiator(localFeature);
		}

		/// <summary>
		/// Called when BeginNegotiate is called
		/// </summary>
		public override void OnBeginNegotiate() 
		{
			// Send StartTLSRequest
			Connection.BeginSend(new StartTLSRequest(), this.MsTimeout, new AsyncCallback(StartTLSSendComplete), null);
		}

		/// <summary>
		/// Callback when exchange is complete
		/// </summary>
		public override void OnEndNegotiate() 
		{
		}

		#endregion

		/// <summary>
		/// The server has accepted the TLS request, convert streams
		/// </summary>
		private void Proceed() 
		{
			// Any failure while switching the stream to TLS is reported through Complete(ex)
			// instead of escaping to the caller.
			try 
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(GetType(), "Changing client security");

				// Switch the NetworkStream to  Secure
				this.Connection.ClientConnection.NetworkStream.ChangeSecurityAsClient(SupportedSecureProtocol.Tls1, this.Connection.ServerInformation.XMPPDomain);

				// Reaching this point means the stream has been switched, so every later read and
				// write on this connection goes over TLS.
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(GetType(), "Changing client security complete");

				// Fire the complete event
				this.Complete();
			}
			catch (Exception ex)
			{
				this.Complete(ex);
			}
		}

		/// <summary>
		/// Callback when StartTLS is sent
		/// </summary>
		/// <param name="ar">Async result</param>
		private void StartTLSSendComplete(IAsyncResult ar) 
		{
			// This runs on the send callback, so exceptions are routed to Complete(ex) because
			// nothing above it could catch them.
			try 
			{
				// Get response
				Base.Packet response = this.Connection.EndSend(ar);

				// Check if response is StartTLSAbortResponse
				if (response is StartTLSAbortResponse) 
				{
					// Server aborted the TLS certificate excahnge
					throw new ClientTLSException("Server aborted TLS negotation");
				}
				else if (response is StartTLSProceedResponse) 
				{
					// Process tls
					this.Proceed();
				}
			}
			catch (Exception ex)
			{
				// Fire complete
				this.Complete(ex);
			}
		}
	}
}
