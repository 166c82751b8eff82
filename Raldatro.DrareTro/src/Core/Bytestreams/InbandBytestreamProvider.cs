using System;
using System.Collections.Generic;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Bytestreams;

namespace Raldatro.DrareTro.Core.Bytestreams
{
	/// <summary>
	/// Provides a concrete implementation of the <see cref="BytestreamProvider"/>
	/// for the creating of Packet-based streams that are proxied through the
	/// established peer-to-peer XMPP streams.
	/// </summary>
	public class InbandBytestreamProvider : BytestreamProvider
	{
		/// <summary>
		/// Volatile because BlockSize can be changed from one thread while open requests are built
		/// on another.
		/// </summary>
		private volatile int _blockSize;
		private Dictionary<string, OpenBytestreamAsyncResult> _pendingAwaitingRequests;
		/// <summary>
		/// Reference count per factory, so the open-request handler is added once on the first
		/// pending receive and removed when the count reaches zero.
		/// </summary>
		private Dictionary<PacketFactory, int> _pendingCountPerFactory; //cointains the number of async operations per packet factory
		private Action<Bytestream> _incomingStream;

		/// <summary>
		/// Constructor.
		/// </summary>
		public InbandBytestreamProvider() : base("http://jabber.org/protocol/ibb", 0)
		{
			this._blockSize = 4096;
			this._pendingCountPerFactory = new Dictionary<PacketFactory, int>();
			this._pendingAwaitingRequests = new Dictionary<string, OpenBytestreamAsyncResult>();
		}

		/// <summary>
		/// Decrements the number of pending operations and removes the
		/// OpenInbandBytestreamRequest packet handler if the specified
		/// factory has zero open async operations.
		/// </summary>
		/// <param name="factory">The instance of the <see cref="PacketFactory"/>
		/// to decrement the count for.</param>
		private void DecrementRemoveHandler(PacketFactory factory)
		{
			lock (this._pendingCountPerFactory)
			{
				// Reaching here with an unknown factory records zero, which then removes a handler
				// that was never added.
				if (this._pendingCountPerFactory.ContainsKey(factory))
					this._pendingCountPerFactory[factory] = this._pendingCountPerFactory[factory] - 1;
				else
					this._pendingCountPerFactory.Add(factory, 0);
				
				if (this._pendingCountPerFactory[factory] == 0)
				{
					// No longer need to listen for inbound packages for this factory...
					factory.RemoveHandler(typeof(OpenInbandBytestreamRequest),
						new PacketFactory.PacketReceivedDelegate(this.IncomingOpenBytestreamRequest));
				}
			}
		}

		/// <summary>
		/// A handler for when an <see cref="OpenInbandBytestreamRequest"/> packet
		/// is received from the newly created <see cref="Bytestream"/>'s recipient.
		/// </summary>
		/// <param name="p">A <see cref="Packet"/> instance of type
		/// <see cref="OpenInbandBytestreamRequest"/>.</param>
		private void IncomingOpenBytestreamRequest(Packet p)
		{
			// Packets that are not open requests, or whose stream ID is not pending, are ignored
			// and left unanswered.
			OpenInbandBytestreamRequest packet = p as OpenInbandBytestreamRequest;

			if (packet != null)
			{
				// See if we already have a pending keep-alive connection
				// from the remote peer.
				OpenBytestreamAsyncResult pendingAwaiting;
				lock (this._pendingAwaitingRequests)
				{
					// The entry is removed while the lock is held so that a repeated open request
					// for the same stream ID cannot complete the operation twice.
					if (this._pendingAwaitingRequests.ContainsKey(packet.StreamID))
					{
						pendingAwaiting = this._pendingAwaitingRequests[packet.StreamID];
						this._pendingAwaitingRequests.Remove(packet.StreamID);
					}
					else
					{
						pendingAwaiting = null;
					}
				}
					
				if (pendingAwaiting != null)
				{
					// Get rid off that pending request handler...
					try
					{
						// Decrementing first means that even if building the stream or sending the
						// reply throws, the handler count stays balanced.
						this.DecrementRemoveHandler(pendingAwaiting.SendingFactory);

						// The block size proposed by the peer is used here, not this provider's
						// BlockSize.
						InbandBytestream ibb = new InbandBytestream(packet.BlockSize,
							pendingAwaiting.SendingFactory, packet.StreamID, 
							BytestreamStatus.Open, pendingAwaiting.Profile.ReceiverDirection,
							packet.From);
						pendingAwaiting.SendingFactory.SendAndForget(
							new Raldatro.DrareTro.Core.IQ.IQResultResponse(packet));
						// Completion happens only after the result reply has been sent.
						pendingAwaiting.SetComplete(null, ibb);
					}
					catch (Exception e)
					{
						pendingAwaiting.SetComplete(e, null);
					}
				}
			}
		}
		
		/// <summary>
		/// Increments the number of pending operations and adds the
		/// OpenInbandBytestreamRequest packet handler should the case be.
		/// </summary>
		/// <param name="factory">The <see cref="PacketFactory"/> instance
		/// of which to increment the count for.</param>
		private void IncrementAddHandler(PacketFactory factory)
		{
			lock (this._pendingCountPerFactory)
			{
				if (this._pendingCountPerFactory.ContainsKey(factory))
					this._pendingCountPerFactory[factory] = 
						this._pendingCountPerFactory[factory] + 1;
				else
					this._pendingCountPerFactory.Add(factory, 1);
				
				if (this._pendingCountPerFactory[factory] == 1)
				{
					// Look for inbound packages...
					factory.AddHandler(typeof(OpenInbandBytestreamRequest),
						new PacketFactory.PacketReceivedDelegate(this.IncomingOpenBytestreamRequest));
				}
			}
		}

		/// <summary>
		/// See <see cref="BytestreamProvider.InitiateBytestreamAsync(OpenBytestreamAsyncResult, StreamInitiationResponse)"/>.
		/// </summary>
		/// <param name="internalAr">The state of the pending open operation.</param>
		/// <param name="response">The stream initiation response received from the peer.</param>
		public override void InitiateBytestreamAsync(OpenBytestreamAsyncResult internalAr, StreamInitiationResponse response)
		{
			// Create a new InbandBytestream and send the open request...
			OpenInbandBytestreamRequest openRequest = new OpenInbandBytestreamRequest(
				internalAr.StreamID, this.BlockSize, response.From);
			
			// The callback runs once the request has been answered or has timed out; the async
			// state carries the pending operation through.
			internalAr.SendingFactory.BeginSend(openRequest, internalAr.TimeoutMs,
				this.OpenBytestreamCallback, internalAr);
		}

		/// <summary>
		/// Called when the asynchronous operation created by 
		/// <see cref="InbandBytestreamProvider.InitiateBytestreamAsync(OpenBytestreamAsyncResult, StreamInitiationResponse)"/> 
		/// has completed by sending the OpenInbandBytestreamRequest packet.
		/// </summary>
		/// <param name="asyncResult">The result of the async operation.</param>
		protected virtual void OpenBytestreamCallback(IAsyncResult asyncResult)
		{
			// Get our original state (OpenBytestreamAsyncResult)
			OpenBytestreamAsyncResult originalAsync = asyncResult.AsyncState as OpenBytestreamAsyncResult;
			if (originalAsync != null)
			{
				try
				{
					Packet response = originalAsync.SendingFactory.EndSend(asyncResult);
					// A null reply from EndSend is treated as a timeout rather than a successful
					// open.
					if (response == null)
						throw new Raldatro.DrareTro.Base.TimeoutException("No stream initiation response received.");
					
					// We've got the result...
					InbandBytestream raw = new InbandBytestream(this.BlockSize, 
						originalAsync.SendingFactory, originalAsync.StreamID, 
						BytestreamStatus.Open, originalAsync.Profile.InitiatorDirection,response.From);
					
					originalAsync.SetComplete(null, raw);
				}
				catch (Exception e)
				{
					originalAsync.SetComplete(e, null);
				}
			}
		}

		/// <summary>
		/// See <see cref="BytestreamProvider.ReceiveBytestreamAsync(OpenBytestreamAsyncResult, StreamInitiationRequest)"/>.
		/// </summary>
		public override void ReceiveBytestreamAsync(OpenBytestreamAsyncResult internalAr, StreamInitiationRequest request)
		{
			lock (this._pendingAwaitingRequests)
			{
				// Dictionary.Add throws if the stream ID is already pending, and in that case the
				// handler count is not incremented.
				this._pendingAwaitingRequests.Add(request.StreamID, internalAr);
			}
			this.IncrementAddHandler(internalAr.SendingFactory);
		}

		/// <summary>
		/// The handler receives each stream a peer opens on an initialized session.
		/// </summary>
		public InbandBytestreamProvider(Action<Bytestream> incomingStream) : this()
		{
			this._incomingStream = incomingStream;
		}

		public override bool Initialize(Session session)
		{
			session.AddHandler(typeof(OpenInbandBytestreamRequest), delegate(Packet p)
			{
				OpenInbandBytestreamRequest request = (OpenInbandBytestreamRequest)p;
				InbandBytestream ibb = new InbandBytestream(request.BlockSize, session, request.StreamID,
					BytestreamStatus.Open, BytestreamDirection.Incoming, request.From);
				session.SendAndForget(new Raldatro.DrareTro.Core.IQ.IQResultResponse(request));
				if (this._incomingStream != null)
					this._incomingStream(ibb);
			});
			return true;
		}

		public override void InitiateBytestreamAsync(JabberID to, OpenBytestreamAsyncResult internalAr)
		{
			internalAr.SendingFactory.BeginSend(new OpenInbandBytestreamRequest(internalAr.StreamID, this.BlockSize, to),
				internalAr.TimeoutMs, this.OpenBytestreamCallback, internalAr);
		}

		public override Bytestream OpenStream(string streamId, Session session, JabberID to)
		{
			Packet response = session.Send(new OpenInbandBytestreamRequest(streamId, this.BlockSize, to));
			if (response == null)
				throw new Raldatro.DrareTro.Base.TimeoutException("No response to the in-band bytestream open.");
			if (response.IsErrorPacket)
				throw PacketException.GetPacketErrorExceptionFromErrorPacket(response.Payload);
			return new InbandBytestream(this.BlockSize, session, streamId, BytestreamStatus.Open, BytestreamDirection.Outgoing, to);
		}

		/// <summary>
		/// Access to the block size available for this byte streaming profile.
		/// </summary>
		public int BlockSize
		{
			get { return this._blockSize; }
			set { this._blockSize = value; }
		}
	}
}
