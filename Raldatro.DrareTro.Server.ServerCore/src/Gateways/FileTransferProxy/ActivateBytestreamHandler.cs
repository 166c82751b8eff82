#region using directives

using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Bytestreams;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber;
using Raldatro.DrareTro.Core.IQ;

#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.FileTransferProxy
{
	///<exclude />
	[Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.verbose)]
	public class ActivateBytestreamHandler : IQPacketHandlerBase
	{
		/// <summary>
		/// The gateay..
		/// </summary>
		private FileTransferProxyComponent _gw;
		
		/// <summary>
		/// Creates a new ActivateBytestreamHandler using the component specified.
		/// </summary>
		/// <param name="gw">The <see cref="FileTransferProxyComponent"/></param>
		public ActivateBytestreamHandler (FileTransferProxyComponent gw) : base (gw)
		{
			_gw = gw;
		}


		/// <summary>
		/// Called when activation of the bytestream occurs
		/// </summary>
		/// <param name="pt">The packet that caused this to be called</param>
		[HandlesPacketOfType(typeof(ActivateBytestreamRequest))]
		public void  ActivateByteStreamRequestHandler(PacketTransaction pt)
		{
			BasicIQRequestHandler(pt);
		}

		
		/// <summary>
		/// Handles the packet that comes in to the server and ignores packets that are not for
		/// the proxy it is hosted on
		/// </summary>
		/// <param name="p">The packet to process</param>
		/// <returns>The result response when the stream was activated, otherwise null</returns>
		/// <exclude />
		protected override IQResultPacket InboundIQRequestToServer(IQPacket p)
		{
			// Settings are looked up by the root domain of the addressed server, so a proxy on a
			// subdomain follows its parent domain's file transfer settings.
			DomainProperties
				virtualSettings = SessionManager.GetDomainProperties(SessionManager.GetRootDomainName(p.To.Server));
			ActivateBytestreamRequest actIQBase = WConvert.ToActivateBytestreamRequest (p);
			
			// determine if this is enabled
			if (virtualSettings.FileTransferConfiguration.Enabled && virtualSettings.FileTransferConfiguration.ProxyEnabled)
			{
				// create the initial hash, from first request, second request
				string streamHash = ByteStreamInfo.CreateHostHash(actIQBase.From,actIQBase.TargetJID, actIQBase.StreamID, true);
				// see if hash is the initiator for a byte stream
				if ( _gw.Streams.Contains(streamHash) )
				{
					// A false result falls through to the final null, because ActivateStream has
					// already raised the error.
					if ( ActivateStream(actIQBase, streamHash) == true )
						return new IQResultResponse (actIQBase);
				}
				else
				{
					// The initiator hash was not found, so the request is checked again as the
					// target side of the same stream. Either party's activation request can then
					// find the stream.
					streamHash = ByteStreamInfo.CreateHostHash(actIQBase.From, actIQBase.TargetJID, actIQBase.StreamID, false);
					// see if this is a target for a byte stream
					if ( _gw.Streams.Contains(streamHash ))
					{
						if ( ActivateStream(actIQBase, streamHash) == true )
							return new IQResultResponse (actIQBase);
					}
					else
					{
						// stream does NOT exist
						if ( Raldatro.Trace.WTrace.TraceEnabled)
							Raldatro.Trace.WTrace.TraceInfo("Bytestreams", MyType, "Bytestream between {0} and {1} on the proxy {2} was denied because the stream specified does not exist.  Terminating connections.",
								actIQBase.From, actIQBase.TargetJID, actIQBase.To);
						SessionManager.Server.HandleException(new ItemNotFoundPacketException("The specified stream does not exist", p, actionType:PacketExceptionActionTypeEnum.ScrewClient));
					}
				}
			}
			else
			{
				if ( Raldatro.Trace.WTrace.TraceEnabled)
					Raldatro.Trace.WTrace.TraceInfo("Bytestreams", MyType, "Bytestream between {0} and {1} on the proxy {2} was denied because bytestreams are disabled for this domain.  Terminating connections.",
						actIQBase.From, actIQBase.TargetJID, actIQBase.To);
				SessionManager.Server.HandleException(new NotAuthorizedPacketException("This domain does not support file transfers", p, actionType:PacketExceptionActionTypeEnum.ScrewClient));
			}
			// Null means no result response is sent. Every failure path has already been reported
			// through HandleException.
			return null;
		}

		/// <summary>
		/// Returns true only when Activate completes without throwing. On every false return the
		/// error has already been reported and the stream removed.
		/// </summary>
		private bool ActivateStream(ActivateBytestreamRequest req, string hash)
		{
			ByteStreamInfo stream = _gw.Streams[hash];
			if ( stream.IsReadyToActivate() == true )
			{
				try
				{
					stream.Activate(req);
					if ( Raldatro.Trace.WTrace.TraceEnabled)
						Raldatro.Trace.WTrace.TraceInfo("Bytestreams", MyType, "Activated a bytestream between {0} and {1} on the proxy {2}",
						req.From, req.TargetJID, req.To);
					return true;
				}
				catch (Exception ex)
				{
					if ( Raldatro.Trace.WTrace.TraceEnabled)
						Raldatro.Trace.WTrace.TraceWarning("Bytestreams", MyType, "An error occurred activating a bytestream between {0} and {1} on the proxy {2}: {3}",
							req.From, req.TargetJID, req.To, ex);
					SessionManager.Server.HandleException(new InternalServerErrorPacketException("An error occurred trying to activate the stream", req, actionType:PacketExceptionActionTypeEnum.ScrewClient));
					// A stream that fails to activate is shut down and dropped from the stream
					// list, so a repeated request for this hash finds no stream.
					stream.ShutDown();
					_gw.Streams.Remove(stream);
				}
			}
			else
			{
				// stream cant be activated
				if ( Raldatro.Trace.WTrace.TraceEnabled)
					Raldatro.Trace.WTrace.TraceInfo("Bytestreams", MyType, "Bytestream between {0} and {1} on the proxy {2} is not ready to be activated.  Terminating connections.",
						req.From, req.TargetJID, req.To);
				SessionManager.Server.HandleException(new BadRequestPacketException("The target and initiator streams are not ready to be activated.", req, actionType:PacketExceptionActionTypeEnum.ScrewClient));
				// A stream that is not ready is torn down rather than left waiting, so the pair
				// must start again.
				stream.ShutDown();
				_gw.Streams.Remove(stream);
			}
			return false;
		}
	}
}
