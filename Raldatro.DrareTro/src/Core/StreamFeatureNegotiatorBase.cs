using System;
using System.Threading;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.Trace;


namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// A base <see cref="IStreamFeatureNegotiator"/> for negotiating a single
	/// stream feature using XMPP stream transactions
	/// </summary>
	public abstract class StreamFeatureNegotiatorBase<T> : IStreamFeatureNegotiator
		where T : StreamFeature
	{
		private bool							_isNegotiationInProgress;
		private T								_localFeature;
		private StreamFeatureAsyncResult		_myAr;
		private readonly System.Type			_myType;
		private StreamFeaturesResponse			_remoteFeatures;
		private object							_syncroot = new object();


		/// <summary>
		/// Creates a new instance of this Stream Feature Negotiator for the provided
		/// stream feature.
		/// </summary>
		/// <param name="localFeature">The feature to be negotiated.</param>
		public  abstract IStreamFeatureNegotiator CreateInstance(T localFeature);

		/// <summary>
		/// Initates protocol-specific negotiation of the local stream feature.  OnBeginNegotitate() is responsible
		/// for complete the async result or the call will timeout.
		/// </summary>
		public abstract void OnBeginNegotiate();

		/// <summary>
		/// Invoked immediately after the async result has completed, allowing subclasses
		/// to clean up their state.
		/// </summary>
		public abstract void OnEndNegotiate();
		
		/// <summary>
		/// Constructs a new instance of the StreamFeatureNegotiatorBase object.
		/// </summary>
		/// <param name="localFeature">The local feature to be negotiated.</param>
		public StreamFeatureNegotiatorBase(T localFeature)
		{
			_localFeature = localFeature;
			_myType = GetType();
		}

		/// <summary>
		/// Sets up the negotiation onto a new instance of the StreamFeatureNegotiatorBase.
		/// </summary>
		/// <param name="connection">The connection on which negotiation is occuring.</param>
		/// <param name="msTimeout">The amount of time to wait for negotiation to complete.</param>
		/// <param name="serverStreamFeatures">The features supported by the remote server.</param>
		/// <param name="callback">The async callback to invoke when the negotiation is complete.</param>
		/// <param name="state">State required by the async callback.</param>
		/// <returns>An IAsyncResult representing the status of the invocation.</returns>
		public IAsyncResult BeginNegotiate(Session connection, int msTimeout, StreamFeaturesResponse serverStreamFeatures, AsyncCallback callback, object state)
		{
			// Allows one negotiation at a time per instance. The flag is cleared only when
			// EndNegotiate runs to its end.
			lock(_syncroot)
			{
				if(_isNegotiationInProgress)
				{
					throw new InvalidOperationException("Stream Feature Negotiation already in progress");
				}
				_isNegotiationInProgress = true;
			}

			// The async result must exist before OnBeginNegotiate, because Connection, MsTimeout
			// and Complete all read it.
			_myAr				= new StreamFeatureAsyncResult(connection, this, msTimeout, 
				callback, state);

			// Set before OnBeginNegotiate so subclasses can read RemoteFeatures while starting.
			_remoteFeatures = serverStreamFeatures;

			// The subclass must call Complete, with or without an exception, or EndNegotiate times
			// out.
			OnBeginNegotiate();
			return _myAr;			
		}

		/// <summary>
		/// Invoked by the subclasses when they have completed their negotiations
		/// </summary>
		protected void Complete()
		{
			_myAr.SetComplete();
		}

		/// <summary>
		/// Invoked by the subclasses when they have completed their negotiations with an exception.
		/// </summary>
		protected void Complete(Exception ex)
		{
			_myAr.SetComplete(ex);
		}

		/// <summary>
		/// Creates a new instance of the negotiator, given a <see cref="StreamFeature"/> that 
		/// was the local server's stream feature.
		/// </summary>
		/// <param name="localFeature"></param>
		/// <returns></returns>
		IStreamFeatureNegotiator IStreamFeatureNegotiator.CreateInstance(StreamFeature localFeature)
		{
			// "as T" gives null for a feature of another type, so the subclass receives null
			// rather than an exception here.
			return CreateInstance(localFeature as T);
		}

		/// <summary>
		/// Waits for negotiation to complete.
		/// </summary>
		/// <param name="ar">The AsyncResult handle returned by the BeginNegotiate method.</param>
		public void EndNegotiate(IAsyncResult ar)
		{
			StreamFeatureAsyncResult AsyncResult = ar as StreamFeatureAsyncResult;

			// Waits only if not yet completed, and then for at most MsTimeout milliseconds.
			if((!AsyncResult.IsCompleted)
				&& (!AsyncResult.AsyncWaitHandle.WaitOne(AsyncResult.MyAsyncState.MsTimeout, false)))
			{
				throw new System.TimeoutException(string.Format("Timeout negotiating {0} stream feature",		_localFeature.FriendlyName));
			}

			if(AsyncResult.AsyncException != null)
			{
				// Rethrowing the stored exception resets its stack trace to this point.
				throw AsyncResult.AsyncException;
			}

			// Reached only on success. A timeout or stored exception skips OnEndNegotiate and
			// leaves the flag set.
			OnEndNegotiate();

			lock(_syncroot)
			{
				_isNegotiationInProgress = false;
			}
		}

		#region Properties
		
		/// <summary>
		/// The session on which negtoiation is occurring.
		/// </summary>
		protected Session Connection
		{
			get{return _myAr.MyAsyncState.Connection;}
		}

		/// <summary>
		/// See <see cref="IStreamFeatureNegotiator.Feature"/>.
		/// </summary>
		StreamFeature IStreamFeatureNegotiator.Feature
		{
			get{return LocalFeature;}
		}

		/// <summary>
		/// The local feature being negotiated.
		/// </summary>
		public T LocalFeature
		{
			get{return _localFeature;}
		}

		/// <summary>
		/// The amount of time to wait for negotiation to complete.
		/// </summary>
		protected int MsTimeout
		{
			get{return _myAr.MyAsyncState.MsTimeout;}
		}

		/// <summary>
		/// The async result... useful for the X-Authentication mechanism that has multiple
		/// begin/end pairs.
		/// </summary>
		internal StreamFeatureAsyncResult MyAr
		{
			get{return _myAr;}
		}

		/// <summary>
		/// The features available to be implemented during negotiation.
		/// </summary>
		protected StreamFeaturesResponse RemoteFeatures
		{
			get{return _remoteFeatures;}
		}		

		#endregion
	
	}
}
