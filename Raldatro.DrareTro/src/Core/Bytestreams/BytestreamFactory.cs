namespace Raldatro.DrareTro.Core.Bytestreams
{
	using System;
	using System.Threading;

	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Core.IQ.Bytestreams;

	/// <summary>
	/// Creates bytestreams from supplied transport profiles.  Access through <see cref="Instance"/>.
	/// </summary>
	public class BytestreamFactory
	{
		/// <summary>
		/// Shared by all threads; System.Random is not safe for concurrent use.
		/// </summary>
		static readonly Random _rdm = new Random();

		/// <summary>
		/// Access the singleton, there is only one instance of this factory.
		/// </summary>
		public static BytestreamFactory Instance
		{
			get { return _instance; }
		}

		private static BytestreamFactory _instance = new BytestreamFactory();

		#region Constructor(s)

		/// <summary>
		/// Private so only the static instance exists; it starts with the in-band provider and the
		/// direct-connect profile.
		/// </summary>
		private BytestreamFactory()
		{
			this.Providers = new BytestreamProviderCollection();
			this.Providers.Add(new InbandBytestreamProvider());

			this.Profiles = new BytestreamProfileCollection();
			this.Profiles.Add(new DirectConnectBytestreamProfile());
		}

		#endregion

		/// <summary>
		/// Attempt to open a bytestream via an IQ request.
		/// </summary>
		/// <remarks>The caller does nothing more to the passed request besides creating it with a profile.</remarks>
		/// <param name="request">A filled out request that contains a profile and other required initiation data.</param>
		/// <param name="timeoutMs">How long to wait before timing out the initiation.</param>
		/// <param name="sendingFactory">Used internally to send the request to the other client.  Must not be null.</param>
		/// <param name="callback">An optional callback. For asynchronous operation.</param>
		/// <param name="state">User state passed back through the async result.</param>
		/// <returns>An async result which can optionally be used to determine when this method has successfully initialized.</returns>
		public IAsyncResult BeginOpenBytestream(StreamInitiationRequest request, int timeoutMs, PacketFactory sendingFactory, AsyncCallback callback, object state)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			if (sendingFactory == null)
				throw new ArgumentNullException("sendingFactory");

			// Only profiles already registered with the factory can be opened.
			if (!this.Profiles.Contains(request.Profile))
				throw new ArgumentOutOfRangeException();

			if (this.Providers.Count == 0)
				throw new InvalidOperationException();

			BytestreamProfile profile = this.Profiles[request.Profile];
			// The stream ID comes from the incoming request, not from GetUniqueStreamID.
			OpenBytestreamAsyncResult asyncResult = new OpenBytestreamAsyncResult(state, callback, request.StreamID, profile, sendingFactory, timeoutMs);

			// The profile completes the async result; this method only starts the handling.
			profile.HandleRequestAsync(asyncResult, request);

			return asyncResult;
		}

		/// <summary>
		/// Open a new bytestream.
		/// </summary>
		/// <param name="profileNamespace">Namespace of the profile to use.</param>
		/// <param name="timeoutMs">How long to wait before timing out the initiation.</param>
		/// <param name="sendingFactory">Used to send the request to the other client.</param>
		/// <param name="to">The receiver of the bytestream.</param>
		/// <param name="streamID">The ID of the new stream.</param>
		/// <param name="callback">An optional callback. For asynchronous operation.</param>
		/// <param name="state">User state passed back through the async result.</param>
		/// <returns>An async result for the open operation.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">The profile is not supported.</exception>
		/// <exception cref="System.InvalidOperationException">No providers are available.</exception>
		public IAsyncResult BeginOpenBytestream(string profileNamespace, int timeoutMs, PacketFactory sendingFactory, JabberID to, out string streamID, AsyncCallback callback, object state)
		{
			// Unlike the overload above, sendingFactory is not checked here and a null fails at
			// BeginSend.
			if (!this.Profiles.Contains(profileNamespace))
				throw new ArgumentOutOfRangeException();

			if (this.Providers.Count == 0)
				throw new InvalidOperationException();

			BytestreamProfile profile = this.Profiles[profileNamespace];

			OpenBytestreamAsyncResult asyncResult = new OpenBytestreamAsyncResult(state, callback, this.GetUniqueStreamID(), profile, sendingFactory, timeoutMs);

			// create a request
			StreamInitiationRequest request = profile.CreateRequest(asyncResult.StreamID, profile.FilterSupportedProviders(this.Providers).GetNamespaces(), to);

			sendingFactory.BeginSend(request, timeoutMs, new AsyncCallback(this.OpenBytestreamCallback), asyncResult);

			// Set after BeginSend, but the ID was fixed when the async result was built, so it
			// does not depend on the send finishing.
			streamID = asyncResult.StreamID;

			return asyncResult;
		}

		/// <summary>
		/// End an open bytestream request.
		/// </summary>
		/// <param name="asyncResult">Async result from a BeginOpen call, see interface documentation.</param>
		public Bytestream EndOpenBytestream(IAsyncResult asyncResult)
		{
			OpenBytestreamAsyncResult result = asyncResult as OpenBytestreamAsyncResult;
			if (result == null)
				throw new ArgumentException();

			// Blocks the caller until the profile or callback completes the result.
			if (!asyncResult.IsCompleted)
				asyncResult.AsyncWaitHandle.WaitOne();

			// A failure from the send or the profile is rethrown to the caller here.
			if (result.Error != null)
				throw result.Error;

			return result.Result;
		}

		private static int _streamIdIndex;

		/// <summary>
		/// Generates a unique streamID using a 32bit signed integer.
		/// </summary>
		/// <returns>A unique streamID.</returns>
		private string GetUniqueStreamID()
		{
			// The counter keeps IDs distinct within the process; the random number appended makes
			// collisions across processes unlikely. A counter of 5 and draw -12 gives "5-12".
			int newValue = Interlocked.Increment(ref _streamIdIndex);
			return newValue.ToString() + _rdm.Next(Int32.MinValue, Int32.MaxValue);
		}

		/// <summary>
		/// Called when a stream open call returns asynchronously.
		/// </summary>
		/// <param name="asyncResult">The result of the send operation.</param>
		protected virtual void OpenBytestreamCallback(IAsyncResult asyncResult)
		{
			OpenBytestreamAsyncResult outerAsyncResult = asyncResult.AsyncState as OpenBytestreamAsyncResult;
			if (outerAsyncResult != null)
			{
				try
				{
					// A reply of another type counts as no reply and becomes a timeout.
					StreamInitiationResponse response = outerAsyncResult.SendingFactory.EndSend(asyncResult) as StreamInitiationResponse;
					if (response == null)
						throw new Base.TimeoutException("No stream initiation response received.");

					outerAsyncResult.Profile.HandleResponseAsync(outerAsyncResult, response);
				}
				catch (Exception ex)
				{
					// Any failure completes the result with the error so EndOpenBytestream can
					// rethrow it instead of waiting forever.
					outerAsyncResult.SetComplete(ex, null);
				}
			}
		}

		#region Properties

		/// <summary>
		/// A list of profiles the factory can produce.
		/// </summary>
		public BytestreamProfileCollection Profiles
		{
			get
			{
				return this._streamProfiles;
			}
			private set
			{
				this._streamProfiles = value;
			}
		}

		/// <summary>
		/// All the current supported bytestream transport providers.
		/// </summary>
		public BytestreamProviderCollection Providers
		{
			get
			{
				return this._streamProviders;
			}
			private set
			{
				this._streamProviders = value;
			}
		}

		#endregion Properties

		#region Instance members

		private BytestreamProfileCollection _streamProfiles;
		private BytestreamProviderCollection _streamProviders;

		#endregion Instance members
	}
}
