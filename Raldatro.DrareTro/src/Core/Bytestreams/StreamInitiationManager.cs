using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Bytestreams;

namespace Raldatro.DrareTro.Core.Bytestreams
{
	/// <summary>
	/// This class facilitates bytestream streamInitiation on a connected Jabber client
	/// </summary>
	public class StreamInitiationManager
	{

		/// <summary>
		/// Creates an instance of the StreamInitiationManager
		/// </summary>
		/// <param name="session">The session to use in stream initiation.</param>
		public StreamInitiationManager(Session session)
		{
			_session = session;
			// The id prefix is "S" plus this instance's hash code; NextStreamId appends a counter,
			// so a hash of 12345 and a count of 7 give "S123457".
			_streamIdRoot = "S" + GetHashCode();
			Initialize();
		}

		/// <summary>
		/// Each profile namespace maps to exactly one profile. A second registration for the same
		/// namespace throws and keeps the first.
		/// </summary>
		public void AddProfile(string profileNamespace, BytestreamProfile profile)
		{
			if (_profiles.ContainsKey(profileNamespace))
			{
				throw new InvalidOperationException("Duplicate provider namespace");
			}
			_profiles.Add(profileNamespace, profile);
		}

		/// <summary>
		/// The provider is initialised against the session before it is stored. If Initialize
		/// returns false, it is never added and the call throws.
		/// </summary>
		public void AddProvider(string profileNamespace, BytestreamProvider provider)
		{
			if (_providers.ContainsKey(profileNamespace))
			{
				throw new InvalidOperationException("Duplicate profile namespace");
			}
			if (!provider.Initialize(_session))
			{
				throw new InvalidOperationException("Unable initialize provider");
			}
			_providers.Add(profileNamespace, provider);
		}

		/// <summary>
		/// Asynchronously initiates and opens a streamflow with the provided target contact.
		/// </summary>
		/// <param name="options">Negotiation options to use in the request to initiate the stream.</param>
		/// <param name="to">The jid to stream to.</param>
		/// <param name="callback">The application callback to make upon completion of initiation/opening.</param>
		/// <param name="state">The application provided state reference.</param>
		/// <returns>The IAsyncResult representing this operation.</returns>
		public IAsyncResult BeginInitiateAndOpenStream(StreamInitiationOptions options, JabberID to, AsyncCallback callback, object state)
		{
			// This stays null when no profile matches options.Profile, so the caller gets null
			// rather than an exception.
			IAsyncResult result = null;
			// create a new stream IQ request with the specified options
			// generate a new streamID

			if (options == null)
			{
				throw new ArgumentNullException("options");
			}

			BytestreamProfile profile;
			if (_profiles.TryGetValue(options.Profile, out profile))
			{
				string streamID = NextStreamId;

				StreamInitiationRequest siInitReq = profile.CreateRequest(streamID, options, to);

				// The timeout is 1000 * 60 * 10 = 600000 ms, ten minutes. The async result carries
				// the stream id and profile, and EndInitiateStream reads them back from
				// AsyncState.
				result = _session.BeginSend(siInitReq, 1000 * 60 * 10, EndInitiateStream, new OpenBytestreamAsyncResult(state, callback, streamID, profile, _session, 2000));
			}

			return result;
		}

		/// <summary>
		/// Asynchronously initiates an outbound stream with the specified options.
		/// </summary>
		/// <param name="streamMethod">The method to use to negotiate the bytestream.</param>
		/// <param name="to">The JabberID of the remote user.</param>
		/// <param name="streamId">The unique id for the stream.</param>
		/// <param name="callback">A callback method that is called when data arrives.</param>
		/// <param name="state">State information for this asynchronous stream</param>
		/// <returns>An IAsyncResult that represents this asynchronous operation.</returns>
		public IAsyncResult BeginOpenStream(string streamMethod, JabberID to, string streamId, AsyncCallback callback, object state)
		{
			// An unknown stream method does nothing. This method always returns null, so
			// completion is seen only through the callback.
			if (_providers.TryGetValue(streamMethod, out BytestreamProvider provider))
			{
				// The provider will communicate back to the stream Initiation Manager
				// when it has successfully opened a stream
				provider.InitiateBytestreamAsync(to, new OpenBytestreamAsyncResult(state, callback, streamId, null, _session, 2000));
			}
			return null;
		}

		/// <summary>
		/// Ends the asynchronous initiation and opening process for a stream.
		/// </summary>
		/// <param name="result">The IAsyncResult representing the asynchronous call the state of this session.</param>
		/// <returns>The bytestream that the application should use (or null if the stream was not successfully completed.)</returns>
		public Bytestream EndInitiateAndOpenStream(IAsyncResult result)
		{
			// Anything that is not an OpenBytestreamAsyncResult, including null, yields null.
			if (!(result is OpenBytestreamAsyncResult abr))
			{
				return null;
			}
			return abr.Result;
		}

		/// <summary>
		/// Called to complete the initiation request. Checks the status of the SI and attempts to open
		/// a bytestream if the request was accepted.
		/// </summary>
		/// <param name="result">The user provided state that was passed </param>
		private void EndInitiateStream(IAsyncResult result)
		{
			// AsyncState is the OpenBytestreamAsyncResult passed to BeginSend in
			// BeginInitiateAndOpenStream.
			OpenBytestreamAsyncResult abr = result.AsyncState as OpenBytestreamAsyncResult;

			StreamInitiationResponse siResult;
			try
			{
				siResult = _session.EndSend(result) as StreamInitiationResponse;
			}
			catch (Exception ex)
			{
				// An error reply or a timeout completes the open with that error.
				abr.SetComplete(ex, null);
				return;
			}
			if (siResult != null)
			{
				if (_providers.TryGetValue(siResult.ChosenMethod, out BytestreamProvider provider))
				{
					provider.InitiateBytestreamAsync(siResult.From, abr);
					return;
				}
			}
			// The reply is not a stream initiation response, or its chosen method has no provider.
			abr.SetComplete(new InvalidOperationException("The initiation reply names no stream method with a provider."), null);
		}

		/// <summary>
		/// AsyncState must be the BytestreamProvider; any other state makes the cast null.
		/// </summary>
		public void EndOpenStream(IAsyncResult result)
		{
			(result.AsyncState as BytestreamProvider).EndOpenStream(result);
		}

		internal void HandleIncomingStreamRequest(Bytestream bytestream)
		{
			BytestreamTransaction transaction;
			bool found;
			// The lookup and the removal share one lock, so a stream id is handed to at most one
			// incoming bytestream.
			lock (_pendingNegotiations)
			{
				found = _pendingNegotiations.TryGetValue(bytestream.StreamID, out transaction);
				if (found)
				{
					_pendingNegotiations.Remove(bytestream.StreamID);
				}
			}
			// The transaction is initialised outside the lock so its code never runs while the
			// lock is held. Stream ids with no pending negotiation are ignored.
			if (found)
			{
				transaction.InitWithNegotiatedStream(bytestream);
			}
		}

		/// <summary>
		/// Used by the session to handle incoming requests when messages are received
		/// </summary>
		/// <param name="args"></param>
		internal void HandleInitiationRequest(StreamInitiationEventArgs args)
		{
			// A cancelled offer and an unknown profile get the same forbidden/cancel error reply.
			if ((args.Cancel) || !(_profiles.TryGetValue(args.GenericInitiationOptions.Profile, out BytestreamProfile profile)))
			{
				// either the component has attempted to cancel the request, or we have no profile to handle the request
				// either way send the cancel
				_session.SendAndForget(new IQErrorResponse(new ForbiddenPacketException("Offer Declined", args.BaseRequest, PacketExceptionActionTypeEnum.Cancel)));
				return;
			}

			// The transaction is registered before the response is sent, so a bytestream arriving
			// for this id can find it. A repeated stream id makes Add throw.
			BytestreamTransaction transaction = profile.CreateAppInstance(args.GenericInitiationOptions);
			lock (_pendingNegotiations)
			{
				_pendingNegotiations.Add(args.BaseRequest.StreamID, transaction);
			}

			// now we have the transaction marked for future initialization
			// time to answer the initiation
			StreamInitiationResponse resp = profile.CreateResponse(args.BaseRequest, args.GenericInitiationOptions);
			// A null response means the profile found no acceptable stream method.
			if (resp == null)
			{
				// no acceptable stream method, so send the error return
				BadRequestPacketException noValidStreams = new BadRequestPacketException("", args.BaseRequest, PacketExceptionActionTypeEnum.Cancel)
				{
					CustomExceptionInformation = new ApplicationErrorCondition("no-valid-streams", "http://jabber.org/protocol/si")
				};
				_session.SendAndForget(new IQErrorResponse(noValidStreams));
				return;
			}

			// we've created the transport, so we can send the response
			_session.SendAndForget(resp);
		}

		/// <summary>
		/// Initializes the manager
		/// </summary>
		public void Initialize()
		{
		}

		/// <summary>
		/// Initiates a stream Synchronously between two entities and returns a bytestream that can then be used to communication with that remote entity.
		/// </summary>
		/// <param name="options">The options for negotiation.</param>
		/// <param name="to">The remote jabber entity.</param>
		/// <returns>A usable bytestream.</returns>
		public Bytestream InitiateAndOpenStream(StreamInitiationOptions options, JabberID to)
		{
			if (options == null)
			{
				throw new ArgumentNullException("options");
			}
			string streamID;
			// InitiateStream sets streamID. It returns null only when the profile is unknown.
			StreamInitiationResponse resp = InitiateStream(options, to, out streamID);
			if (resp == null)
			{
				return null;
			}

			return OpenStream(resp.ChosenMethod, to, streamID);
		}

		/// <summary>
		/// Negotiates to initiate a bytestream.
		/// </summary>
		/// <param name="options">Negotiation options to use in the request to initiate the stream.</param>
		/// <param name="to">The jabber entity with which to initiate the stream.</param>
		/// <param name="streamId">The unique streamid to use for the stream.</param>
		/// <returns>The bytestream initiation response</returns>
		public StreamInitiationResponse InitiateStream(StreamInitiationOptions options, JabberID to, out string streamId)
		{
			if (options == null)
			{
				throw new ArgumentNullException("options");
			}

			streamId = null;

			StreamInitiationResponse result = null;
			// An unknown profile returns null with streamId null, not an exception.
			if (!_profiles.TryGetValue(options.Profile, out BytestreamProfile profile))
			{
				return result;
			}

			streamId = NextStreamId;

			StreamInitiationRequest siInitReq = profile.CreateRequest(streamId, options, to);

			// This blocks for up to ten minutes waiting for the reply.
			Packet resultPacket = _session.Send(siInitReq, 1000 * 60 * 10);
			result = resultPacket as StreamInitiationResponse;
			if (result != null)
			{
				// successful initiation
				return result;
			}
			// Error packets are turned into their matching packet exception. Any other reply type
			// becomes an undefined-condition exception.
			if (resultPacket.IsErrorPacket)
			{
				throw PacketException.GetPacketErrorExceptionFromErrorPacket(resultPacket.Payload);
			}
			throw new UndefinedConditionPacketException();
		}

		/// <summary>
		/// Opens a stream between two Jabber entities, using the passed negotiation parameters.
		/// </summary>
		/// <param name="streamMethod">The method to use to negotiate the bytestream.</param>
		/// <param name="to">The remote jabber entity.</param>
		/// <param name="streamId">The identifier for the stream.</param>
		/// <returns>A usable Bytestream</returns>
		public Bytestream OpenStream(string streamMethod, JabberID to, string streamId)
		{
			Bytestream bytestream = null;
			// An unknown stream method returns null.
			if (_providers.TryGetValue(streamMethod, out BytestreamProvider provider))
			{
				bytestream = provider.OpenStream(streamId, _session, to);
			}
			return bytestream;
		}

		/// <summary>
		/// Gets a listing of supported stream initiation method namespaces.  Each method (profile) can be used with
		/// ProfileStreamInitiationOptions to initiate a stream negotiation.
		/// </summary>
		public string[] SupportedProviders
		{
			get { return _providers.Keys.ToArray(); }
		}

		/// <summary>
		/// Gets the next stream id that will be used for an outbound stream
		/// </summary>
		public string NextStreamId
		{
			get
			{
				// Interlocked gives concurrent callers distinct values, starting at 1. The counter
				// is static, so numbering is shared by every manager in the process.
				var c = Interlocked.Increment(ref _streamCount);
				return _streamIdRoot + c;
			}
		}

		/// <summary>
		/// RegistersAssembly with this application so that it can load custom services
		/// </summary>
		/// <param name="assemblyName"></param>
		public void ReqisterAssembly(string assemblyName)
		{
		}

		private readonly Session _session;
		private readonly Dictionary<string, BytestreamTransaction> _pendingNegotiations = new Dictionary<string, BytestreamTransaction>();
		private readonly Dictionary<string, BytestreamProfile> _profiles = new Dictionary<string, BytestreamProfile>();
		private readonly Dictionary<string, BytestreamProvider> _providers = new Dictionary<string, BytestreamProvider>();

		#region Local variables
		private static int _streamCount;
		private readonly string _streamIdRoot;
		#endregion
	}
}
