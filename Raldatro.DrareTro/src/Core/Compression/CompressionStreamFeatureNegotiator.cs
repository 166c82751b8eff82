/*
 * Negotiates stream compression. OnBeginNegotiate registers a CompressedResponse handler, picks
 * the highest-priority compressor among the server's advertised methods, remembers it and sends a
 * CompressRequest for it. When the response arrives, the handler switches the client connection to
 * that compressor and completes; a failed send or switch completes with the exception. If no
 * method can be chosen and the feature is optional, negotiation completes at once without
 * requiring a new stream. OnEndNegotiate removes the handler.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.Compression;


namespace Raldatro.DrareTro.Core.Compression
{
	public class CompressionStreamFeatureNegotiator : StreamFeatureNegotiatorBase<CompressionStreamFeature>
	{
		/// <summary>
		/// Written before the request is sent and read by the response handler, which applies it to
		/// the connection.
		/// </summary>
		private ISymmetricBinaryCompressor _chosenMethod;


		public CompressionStreamFeatureNegotiator(CompressionStreamFeature localFeature)
			: base(localFeature)
		{}

		void CompressRequestSentCallback(IAsyncResult ar)
		{
			try
			{
				Connection.EndSend(ar);
			}
			catch(Exception x_ex)
			{
				Complete(x_ex);
			}
		}

		public override IStreamFeatureNegotiator CreateInstance(
			CompressionStreamFeature localFeature)
		{
			return new CompressionStreamFeatureNegotiator(
				localFeature);
		}

		void IncomingCompressedResponse(Packet p)
		{
			WConvert.ToCompressedResponse(p);

			try
			{
				Connection.ClientConnection.ChangeCompression(_chosenMethod);
				Complete();
			}catch(Exception x_ex)
			{
				Complete(x_ex);
			}
		}

		public override void OnBeginNegotiate()
		{
			// Registered before anything is sent, so even a quick reply reaches
			// IncomingCompressedResponse.
			SetupPacketHandlers();

			CompressionStreamFeature x_remote =
				CompressionStreamFeature.CreateFromFeatures(RemoteFeatures);

			try
			{
				if (x_remote.CompressionMethods.Count == 0)
				{
					if (LocalFeature.Required)
						throw new InvalidOperationException(
							"The server advertised compression support but did not provide any compression methods.");
					else
					{
						//we don't need a new stream...we didn't change states...and we're done.
						LocalFeature.NewStreamRequiredAfterFeature = false;
						Complete();
						return;
					}
				}

				ISymmetricBinaryCompressor x_chosen_stream =
						CompressionFactory.GetHighestPriorityCompressor(
						x_remote.CompressionMethods);

				_chosenMethod = x_chosen_stream;

				Connection.BeginSend(
					new CompressRequest(_chosenMethod.Method),
					this.CompressRequestSentCallback);
			}catch(ArgumentException)
			{
				// Reached only through an ArgumentException from the try block; the
				// InvalidOperationException thrown above is not caught and propagates.
				if (LocalFeature.Required)
					throw;
				else
				{
					//we don't need a new stream...we didn't change states...and we're done.
					LocalFeature.NewStreamRequiredAfterFeature = false;
					Complete();
					return;
				}
			}
		}

		public override void OnEndNegotiate()
		{
			TearDownPacketHandlers();
		}

		private void SetupPacketHandlers()
		{
			Connection.AddHandler(typeof(CompressedResponse),
				this.IncomingCompressedResponse);
		}

		private void TearDownPacketHandlers()
		{
			Connection.RemoveHandler(typeof(CompressedResponse),
				this.IncomingCompressedResponse);
		}
	}
}
