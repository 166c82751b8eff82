using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.ResourceBinding;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	/// A <see cref="IStreamFeatureNegotiator"/> for resource binding using XMPP
	/// stream transactions
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class ResourceBindStreamFeatureNegotiator : StreamFeatureNegotiatorBase<ResourceBindStreamFeature>			
	{		
		private JabberID							_resultJID;
	
/// <summary>
		/// Constructs a new instance of the <see cref="ResourceBindStreamFeatureNegotiator"/>
		/// </summary>
		/// <param name="localFeature">The local feature to be negotiated.</param>
		public ResourceBindStreamFeatureNegotiator(ResourceBindStreamFeature localFeature) : 
			base(localFeature)
		{
		}

		/// <summary>
		/// Creates a new instance of this Stream Feature Negotiator for the provided
		/// stream feature.
		/// </summary>
		/// <param name="localFeature">The feature to be negotiated.</param>
		public override IStreamFeatureNegotiator CreateInstance(ResourceBindStreamFeature localFeature)
		{
			return new ResourceBindStreamFeatureNegotiator(localFeature);
		}

		/// <summary>
		/// Asynchronously sends a request to the server for a resource bind
		/// </summary>
		public override void OnBeginNegotiate()
		{
			// Asks for the resource named by the local feature. The server may bind a different
			// one, so the JID is taken from the reply.
			ResourceBindRequest request		= new ResourceBindRequest(LocalFeature.RequestedResource);			
			Connection.BeginSend(request, ResourceBoundAsyncCallback);
		}

		/// <summary>
		/// See base
		/// </summary>
		public override void OnEndNegotiate()
		{
		}

		private void ResourceBoundAsyncCallback(IAsyncResult ar)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Client Auth", typeof(ResourceBindStreamFeatureNegotiator), 
					"Begin handling resource bind response packet.");
			}

			try
			{
				// Every failure, including a reply of the wrong type, goes to Complete(ex) so
				// EndNegotiate rethrows it instead of waiting for the timeout.
				Packet resp					= Connection.EndSend(ar);
				ResourceBindResponse bindResponse	= resp as ResourceBindResponse;

				if(bindResponse == null)
				{
					if(resp == null)
					{
						throw new InvalidResourceBindingResponseReceivedException("Null");
					}
					// The received XML goes into the exception to show what actually arrived.
					throw new InvalidResourceBindingResponseReceivedException(resp.GetXML());
				}

				_resultJID					= bindResponse.JID;
				
				// The session's JID is updated before Complete, so anyone woken by completion sees
				// the bound JID.
				Connection.ClientJID		= _resultJID;
					
				Complete();
			}
			catch(Exception ex)
			{
				Complete(ex);
			}

			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Client Auth", typeof(ResourceBindStreamFeatureNegotiator), 
					"End handling resource bind response packet.");
			}
			
		}

		#region Properties

		/// <summary>
		/// Once the async operation is complete, the property will contain the resultant
		/// JID bound to the current client session.
		/// </summary>
		public JabberID ResultJID
		{
			get{return _resultJID;}
		}
		#endregion
	}
}
