/*
 * Base class for a bytestream profile that stores the profile's namespace and the directions for
 * initiator and receiver. It builds stream initiation requests and responses, and it hands the
 * negotiation to a provider taken from the BytestreamFactory singleton. On the receiving side,
 * HandleRequestAsync picks the highest-priority provider among the methods the request offers,
 * starts that provider receiving, then sends the response. On the initiating side,
 * HandleResponseAsync starts the provider that the response names. Subclasses must supply
 * CreateRequest and may override the other steps.
 */
using System;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Bytestreams;

namespace Raldatro.DrareTro.Core.Bytestreams
{
	public abstract class BytestreamProfile
	{
		private BytestreamDirection _initiatorDirection;
		private string _namespace;
		private BytestreamDirection _receiverDirection;

		/// <summary>
		/// The only member a subclass must implement; the options overload forwards here with
		/// options.StreamMethods.
		/// </summary>
		public abstract StreamInitiationRequest CreateRequest(string streamID, string[] streamMethods, JabberID to);

		protected
			BytestreamProfile
			(
			string ns,
			BytestreamDirection receiverDirection,
			BytestreamDirection initiatorDirection
			)
		{
			this.Namespace = ns;
			this.ReceiverDirection = receiverDirection;
			this.InitiatorDirection = initiatorDirection;
		}

		public virtual
			StreamInitiationResponse
			CreateResponse
			(
			StreamInitiationRequest request
			)
		{
			return new StreamInitiationResponse(request);
		}

		public virtual
			BytestreamProviderCollection
			FilterSupportedProviders
			(
			BytestreamProviderCollection originalSet
			)
		{
			// By default every provider in the set is kept.
			return originalSet;
		}

		public virtual
			void
			HandleRequestAsync
			(
			OpenBytestreamAsyncResult internalAr,
			StreamInitiationRequest request
			)
		{
			if (request == null || internalAr == null)
				throw new ArgumentNullException();

			// CreateResponse is virtual, so a subclass can shape the response before the method is
			// chosen.
			StreamInitiationResponse response = this.CreateResponse(request);

			string[] supportedStreamMethods = request.StreamMethods;
			// Chooses only among the methods the requester offered; for example, if two offered
			// methods both have registered providers, the one with the higher priority wins.
			BytestreamProvider selectedProvider = BytestreamFactory.Instance.Providers.GetHighestPriorityProvider(supportedStreamMethods);
			if (selectedProvider == null)
				throw new InvalidOperationException("No matching bytestream providers found.");

			response.ChosenMethod = selectedProvider.Namespace;

			// The provider is told to receive before the response goes out, so it is in place
			// before the peer learns the chosen method.
			BytestreamFactory.Instance.Providers[response.ChosenMethod].ReceiveBytestreamAsync(internalAr,request);

			// Subsequent activity resides in the provider
			internalAr.SendingFactory.SendAndForget(response);
		}

		public virtual
			void
			HandleResponseAsync
			(
			OpenBytestreamAsyncResult internalAr,
			StreamInitiationResponse response
			)
		{
			if (response == null || internalAr == null)
				throw new ArgumentNullException();

			// A method chosen by the peer that has no registered provider raises
			// InvalidOperationException, and the message names that method.
			if (! BytestreamFactory.Instance.Providers.Contains(response.ChosenMethod))
				throw new InvalidOperationException("Unknown bytestream method returned: " + response.ChosenMethod);

			BytestreamFactory.Instance.Providers[response.ChosenMethod].InitiateBytestreamAsync(internalAr,response);
		}

		public virtual BytestreamTransaction CreateAppInstance(StreamInitiationOptions options)
		{
			// Profiles that do not override this method throw here.
			throw new NotSupportedException("This profile has no application transaction.");
		}

		public virtual StreamInitiationRequest CreateRequest(string streamID, StreamInitiationOptions options, JabberID to)
		{
			// A null options argument throws here when StreamMethods is read.
			return this.CreateRequest(streamID, options.StreamMethods, to);
		}

		public virtual StreamInitiationResponse CreateResponse(StreamInitiationRequest request, StreamInitiationOptions options)
		{
			return this.CreateResponse(request);
		}

		public BytestreamDirection InitiatorDirection
		{
			get { return this._initiatorDirection; }
			protected set { this._initiatorDirection = value; }
		}

		public string Namespace
		{
			get { return this._namespace; }
			protected set { this._namespace = value; }
		}

		public BytestreamDirection ReceiverDirection
		{
			get { return this._receiverDirection; }
			protected set { this._receiverDirection = value; }
		}
	}
}
